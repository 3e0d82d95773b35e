/*
 * Static geometry helpers for temporary display objects: a colour override for surfaces and lines,
 * thin extrusions, solids of revolution for a sphere and an arrow head, collection of planar
 * faces, and a test of whether a point lies on a planar face. Solids come from
 * GeometryCreationUtilities and consume no document state.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ZenveRix
{
    /// <summary>
    /// Вспомогательная геометрия и цвета для временных объектов.
    /// </summary>
    static class GeomUtils
    {
        /// <summary>
        /// Цвет заливки поверхности с образцом и прозрачностью, линии того же цвета.
        /// </summary>
        public static OverrideGraphicSettings CreateColorOverride(Color color, int transparency, FillPatternElement pattern)
        {
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            ogs.SetSurfaceForegroundPatternColor(color);
            if (pattern != null)
                ogs.SetSurfaceForegroundPatternId(pattern.Id);
            ogs.SetSurfaceTransparency(transparency);
            ogs.SetProjectionLineColor(color);
            return ogs;
        }

        /// <summary>
        /// Тонкий объем по замкнутому плоскому контуру, выдавленный по его нормали.
        /// </summary>
        public static Solid CreateThinSolid(List<Curve> closedLoop, double thickness)
        {
            // The extrusion direction is the cross product of the first two edges, so the loop
            // needs at least two curves and its first two edges must not be parallel. For a square
            // walked along +X and then +Y the direction is +Z, and the solid grows thickness
            // upward; reversing the loop flips it.
            XYZ a = closedLoop[0].GetEndPoint(1) - closedLoop[0].GetEndPoint(0);
            XYZ b = closedLoop[1].GetEndPoint(1) - closedLoop[1].GetEndPoint(0);
            List<CurveLoop> loops = new List<CurveLoop>();
            loops.Add(CurveLoop.Create(closedLoop));
            return GeometryCreationUtilities.CreateExtrusionGeometry(loops, a.CrossProduct(b).Normalize(), thickness);
        }

        /// <summary>
        /// Шар: полуокружность в плоскости XZ вращается вокруг оси Z центра.
        /// </summary>
        public static Solid CreateSphere(XYZ centre, double r)
        {
            // The frame's Z axis passes through the centre and is the axis of revolution.
            Frame frame = new Frame(centre, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            List<Curve> profile = new List<Curve>();
            XYZ bottom = centre - XYZ.BasisZ * r;
            XYZ top = centre + XYZ.BasisZ * r;
            // The profile is a half circle from bottom through centre + X*r to top, closed by the
            // segment on the axis; with centre at the origin and r = 1 that is (0,0,-1) through
            // (1,0,0) to (0,0,1).
            profile.Add(Arc.Create(bottom, top, centre + XYZ.BasisX * r));
            profile.Add(Line.CreateBound(top, bottom));
            List<CurveLoop> loops = new List<CurveLoop>();
            loops.Add(CurveLoop.Create(profile));
            // A full turn of 0 to 2*pi makes a closed ball.
            return GeometryCreationUtilities.CreateRevolvedGeometry(frame, loops, 0, 2 * Math.PI);
        }

        /// <summary>
        /// Наконечник стрелки: конус с вершиной tip, направленный по dir, радиус основания r, длина len.
        /// </summary>
        public static Solid CreateArrowHead(XYZ tip, XYZ dir, double r, double len)
        {
            XYZ axis = dir.Normalize();
            XYZ perp = axis.CrossProduct(XYZ.BasisZ);
            // When dir is vertical, axis x Z has zero length, so X is used instead; for dir =
            // (0,0,1) perp becomes Z x X = +Y.
            if (perp.GetLength() < 1e-9)
                perp = axis.CrossProduct(XYZ.BasisX);
            perp = perp.Normalize();
            // Frame Z equals the cone axis, so the triangle in the plane of axis and perp spins
            // about the line through the tip.
            Frame frame = new Frame(tip, perp, axis.CrossProduct(perp), axis);
            XYZ baseCentre = tip - axis * len;
            XYZ baseEdge = baseCentre + perp * r;
            List<Curve> profile = new List<Curve>();
            // The triangle tip, base edge, base centre has one side on the axis, as the revolve
            // requires.
            profile.Add(Line.CreateBound(tip, baseEdge));
            profile.Add(Line.CreateBound(baseEdge, baseCentre));
            profile.Add(Line.CreateBound(baseCentre, tip));
            List<CurveLoop> loops = new List<CurveLoop>();
            loops.Add(CurveLoop.Create(profile));
            return GeometryCreationUtilities.CreateRevolvedGeometry(frame, loops, 0, 2 * Math.PI);
        }

        public static void ToList(FaceArray faces, ref List<PlanarFace> list)
        {
            foreach (Face face in faces)
            {
                // Non-planar faces are skipped; the list is appended to and never cleared.
                if (face is PlanarFace)
                    list.Add((PlanarFace)face);
            }
        }

        /// <summary>
        /// True, когда точка задана и лежит на грани.
        /// </summary>
        public static bool IsPointOnFace(PlanarFace face, XYZ point)
        {
            if (point == null)
                return false;
            IntersectionResult projection = face.Project(point);
            // Project gives null when the point does not project onto the face, and the distance
            // limit of 1e-6 feet counts only points on the face itself.
            return projection != null && projection.Distance < 1e-6;
        }
    }
}
