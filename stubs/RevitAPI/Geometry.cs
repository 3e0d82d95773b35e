// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: vectors, transforms,
// curves and the geometry objects the add-in uses. Plain vector arithmetic is real; answers that
// need Revit's geometry kernel throw NotSupportedException.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double DistanceTo(XYZ source) => Subtract(source).GetLength();
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source)
        {
            return new XYZ(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        }

        public XYZ Normalize()
        {
            double length = GetLength();
            // A zero vector stays zero.
            return length == 0 ? new XYZ(0, 0, 0) : Divide(length);
        }

        // Angle in [0, PI].
        public double AngleTo(XYZ source)
        {
            return Math.Atan2(CrossProduct(source).GetLength(), DotProduct(source));
        }

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1.0e-9);

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            return Math.Abs(X - source.X) <= tolerance && Math.Abs(Y - source.Y) <= tolerance && Math.Abs(Z - source.Z) <= tolerance;
        }

        public static XYZ operator +(XYZ left, XYZ right) => left.Add(right);
        public static XYZ operator -(XYZ left, XYZ right) => left.Subtract(right);
        public static XYZ operator -(XYZ source) => source.Negate();
        public static XYZ operator *(XYZ left, double value) => left.Multiply(value);
        public static XYZ operator *(double value, XYZ right) => right.Multiply(value);
        public static XYZ operator /(XYZ left, double value) => left.Divide(value);
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }

        public static UV Zero => new UV(0, 0);

        public UV Add(UV source) => new UV(U + source.U, V + source.V);
        public UV Subtract(UV source) => new UV(U - source.U, V - source.V);
        public UV Multiply(double value) => new UV(U * value, V * value);
        public UV Divide(double value) => new UV(U / value, V / value);
        public UV Negate() => new UV(-U, -V);

        public double GetLength() => Math.Sqrt(U * U + V * V);
        public double DistanceTo(UV source) => Subtract(source).GetLength();
        public double DotProduct(UV source) => U * source.U + V * source.V;
        public double CrossProduct(UV source) => U * source.V - V * source.U;

        public UV Normalize()
        {
            double length = GetLength();
            return length == 0 ? new UV(0, 0) : Divide(length);
        }

        public bool IsAlmostEqualTo(UV source) => IsAlmostEqualTo(source, 1.0e-9);

        public bool IsAlmostEqualTo(UV source, double tolerance)
        {
            return Math.Abs(U - source.U) <= tolerance && Math.Abs(V - source.V) <= tolerance;
        }

        public static UV operator +(UV left, UV right) => left.Add(right);
        public static UV operator -(UV left, UV right) => left.Subtract(right);
        public static UV operator -(UV source) => source.Negate();
        public static UV operator *(UV left, double value) => left.Multiply(value);
        public static UV operator *(double value, UV right) => right.Multiply(value);
        public static UV operator /(UV left, double value) => left.Divide(value);
    }

    public class Transform
    {
        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }

        public Transform ScaleBasis(double scale)
        {
            return new Transform(Origin, BasisX * scale, BasisY * scale, BasisZ * scale);
        }

        public XYZ OfVector(XYZ vec) => BasisX * vec.X + BasisY * vec.Y + BasisZ * vec.Z;
        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            // Any right-handed unit basis in the plane.
            XYZ seed = Math.Abs(Normal.X) < 0.9 ? XYZ.BasisX : XYZ.BasisY;
            XVec = (seed - Normal * seed.DotProduct(Normal)).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);
    }

    public class Frame
    {
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
    }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ()
        {
            Min = XYZ.Zero;
            Max = XYZ.Zero;
        }

        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class BoundingBoxUV
    {
        public BoundingBoxUV() : this(0, 0, 0, 0) { }
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public enum SetComparisonResult
    {
        Overlap = 8
    }

    public class IntersectionResult
    {
        public IntersectionResult() { }

        public double Distance { get; set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public IntersectionResultArray() { }

        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Options
    {
        public Options() { }

        public bool ComputeReferences { get; set; }
    }

    public class Reference
    {
        internal Reference(ElementId elementId)
        {
            ElementId = elementId;
        }

        public ElementId ElementId { get; }

        // Resolving a link reference needs the linked model.
        public Reference CreateReferenceInLink() => throw new NotSupportedException();
    }

    public class GeometryObject
    {
        internal GeometryObject() { }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        internal GeometryElement(IEnumerable<GeometryObject> objects)
        {
            this.objects = new List<GeometryObject>(objects);
        }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        internal GeometryInstance() { }

        public GeometryElement GetInstanceGeometry() => throw new NotSupportedException();
    }

    public class Solid : GeometryObject
    {
        private readonly FaceArray faces = new FaceArray();

        internal Solid() { }

        public FaceArray Faces => faces;
    }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> items = new List<Face>();

        public FaceArray() { }

        public int Size => items.Count;
        internal void Append(Face item) => items.Add(item);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Face : GeometryObject
    {
        internal Face()
        {
            MaterialElementId = ElementId.InvalidElementId;
        }

        public Reference Reference { get; internal set; }
        public ElementId MaterialElementId { get; internal set; }

        // Everything below needs the face's boundary from Revit's geometry kernel.
        public double Area => throw new NotSupportedException();
        public SetComparisonResult Intersect(Curve curve) => throw new NotSupportedException();
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results) => throw new NotSupportedException();
        public IntersectionResult Project(XYZ point) => throw new NotSupportedException();
        public bool IsInside(UV point) => throw new NotSupportedException();
        public XYZ Evaluate(UV params0) => throw new NotSupportedException();
        public BoundingBoxUV GetBoundingBox() => throw new NotSupportedException();
        public IList<CurveLoop> GetEdgesAsCurveLoops() => throw new NotSupportedException();
    }

    public class PlanarFace : Face
    {
        internal PlanarFace() { }

        public XYZ FaceNormal { get; internal set; }
        public XYZ Origin { get; internal set; }
        public XYZ XVector { get; internal set; }
        public XYZ YVector { get; internal set; }
    }

    public abstract class Curve : GeometryObject
    {
        internal Curve() { }

        public double Length => GetLength();
        /// <summary>
        /// Any index other than 0 returns the second end in the stub, while Revit throws for an
        /// index that is not 0 or 1.
        /// </summary>
        public abstract XYZ GetEndPoint(int index);
        public Curve CreateTransformed(Transform transform) => Transformed(transform);

        internal abstract double GetLength();
        internal abstract Curve Transformed(Transform transform);
    }

    public class Line : Curve
    {
        private readonly XYZ end0;
        private readonly XYZ end1;

        private Line(XYZ end0, XYZ end1)
        {
            this.end0 = end0;
            this.end1 = end1;
        }

        /// <summary>
        /// The stub accepts any two points, even equal ones, while Revit throws when the points are
        /// closer than its short-curve tolerance.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);

        public override XYZ GetEndPoint(int index) => index == 0 ? end0 : end1;
        internal override double GetLength() => end0.DistanceTo(end1);
        internal override Curve Transformed(Transform transform) => new Line(transform.OfPoint(end0), transform.OfPoint(end1));
    }

    public class Arc : Curve
    {
        private readonly XYZ center;
        private readonly double radius;
        private readonly XYZ xDirection;
        private readonly XYZ yDirection;
        private readonly double startAngle;
        private readonly double endAngle;

        private Arc(XYZ center, double radius, XYZ xDirection, XYZ yDirection, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.xDirection = xDirection;
            this.yDirection = yDirection;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            return new Arc(plane.Origin, radius, plane.XVec, plane.YVec, startAngle, endAngle);
        }

        // The circle through the three points, running from end0 through pointOnArc to end1.
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0 - pointOnArc;
            XYZ b = end1 - pointOnArc;
            XYZ axb = a.CrossProduct(b);
            double denom = 2 * axb.DotProduct(axb);
            XYZ center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(axb) / denom;
            XYZ normal = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            XYZ x = (end0 - center).Normalize();
            XYZ y = normal.CrossProduct(x);
            XYZ r1 = end1 - center;
            double end = Math.Atan2(r1.DotProduct(y), r1.DotProduct(x));
            if (end <= 0)
                end += 2 * Math.PI;
            return new Arc(center, end0.DistanceTo(center), x, y, 0, end);
        }

        public override XYZ GetEndPoint(int index) => PointAt(index == 0 ? startAngle : endAngle);
        internal override double GetLength() => radius * Math.Abs(endAngle - startAngle);

        internal override Curve Transformed(Transform transform)
        {
            XYZ x = transform.OfVector(xDirection);
            XYZ y = transform.OfVector(yDirection);
            return new Arc(transform.OfPoint(center), radius * x.GetLength(), x.Normalize(), y.Normalize(), startAngle, endAngle);
        }

        private XYZ PointAt(double angle) => center + xDirection * (radius * Math.Cos(angle)) + yDirection * (radius * Math.Sin(angle));
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        private CurveLoop() { }

        /// <summary>
        /// The curves are taken as given, while Revit checks that they join end to end and throws
        /// when they do not.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves)
        {
            CurveLoop loop = new CurveLoop();
            loop.curves.AddRange(curves);
            return loop;
        }

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }

    // Solid modelling is Revit's geometry kernel.
    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            throw new NotSupportedException();
        }

        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle)
        {
            throw new NotSupportedException();
        }
    }
}
