// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: element ids, the Element
// base class and the element kinds the add-in touches.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        OST_GenericModel = -2000151,
        OST_Windows = -2000014
    }

    public enum BuiltInParameter
    {
        GENERIC_WIDTH,
        GENERIC_HEIGHT
    }

    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }
        public ElementId(BuiltInCategory id) : this((int)id) { }
        public ElementId(BuiltInParameter id) : this((int)id) { }

        public int IntegerValue { get; }

        public static ElementId InvalidElementId => new ElementId(-1);

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();

        public static bool operator ==(ElementId first, ElementId second)
        {
            if (ReferenceEquals(first, null))
                return ReferenceEquals(second, null);
            return first.Equals(second);
        }

        public static bool operator !=(ElementId first, ElementId second) => !(first == second);
    }

    public class Category
    {
        internal Category(ElementId id)
        {
            Id = id;
        }

        public ElementId Id { get; }
    }

    public class Parameter
    {
        private readonly double value;

        internal Parameter(double value)
        {
            this.value = value;
        }

        public double AsDouble() => value;
    }

    public class Element
    {
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal readonly Dictionary<BuiltInParameter, Parameter> parameters = new Dictionary<BuiltInParameter, Parameter>();

        // An element outside any document.
        internal Element()
        {
            Id = ElementId.InvalidElementId;
            Name = string.Empty;
        }

        // Registers the element in the document under a new id.
        internal Element(Document document)
        {
            Document = document;
            Name = string.Empty;
            Id = document.AddElement(this);
        }

        public ElementId Id { get; }
        public Document Document { get; }
        public string Name { get; set; }
        public Category Category { get; internal set; }

        public Entity GetEntity(Schema schema)
        {
            Entity entity;
            // No entity of that schema gives an invalid one.
            return entities.TryGetValue(schema.GUID, out entity) ? entity : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            entities[entity.Schema.GUID] = entity;
        }

        public bool DeleteEntity(Schema schema) => entities.Remove(schema.GUID);

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            Parameter parameter;
            return parameters.TryGetValue(parameterId, out parameter) ? parameter : null;
        }

        public GeometryElement get_Geometry(Options options) => GetGeometry();

        // Elements without geometry give null.
        internal virtual GeometryElement GetGeometry() => null;

        /// <summary>
        /// The view argument is ignored, unlike Revit, which answers for the given view.
        /// </summary>
        public bool CanBeHidden(View view) => !(this is View) && !(this is ElementType);

        // These need the element's geometry from Revit's geometry kernel.
        public GeometryObject GetGeometryObjectFromReference(Reference reference) => throw new NotSupportedException();
        public BoundingBoxXYZ get_BoundingBox(View view) => throw new NotSupportedException();

        public ExternalFileReference GetExternalFileReference() => externalFileReference;
        internal ExternalFileReference externalFileReference;
    }

    public class ElementType : Element
    {
        internal ElementType(Document document) : base(document) { }
    }

    public class Family : Element
    {
        internal Family(Document document) : base(document) { }
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Document document) : base(document) { }

        public Family Family { get; internal set; }
    }

    public class Instance : Element
    {
        internal Instance(Document document) : base(document) { }
    }

    public class FamilyInstance : Instance
    {
        internal FamilyInstance(Document document) : base(document) { }

        public Element Host { get; internal set; }
        public FamilySymbol Symbol { get; internal set; }
    }

    public class HostObject : Element
    {
        internal HostObject(Document document) : base(document) { }
    }

    public class Wall : HostObject
    {
        internal Wall(Document document) : base(document) { }

        public XYZ Orientation { get; internal set; }
        public double Width { get; internal set; }
    }

    public class Level : Element
    {
        private Level(Document document) : base(document) { }

        /// <summary>
        /// The elevation is dropped, unlike Revit, where the new level sits at that height.
        /// </summary>
        public static Level Create(Document document, double elevation) => new Level(document);
    }

    public class DirectShape : Element
    {
        private readonly List<GeometryObject> shape = new List<GeometryObject>();

        private DirectShape(Document document, ElementId categoryId) : base(document)
        {
            Category = new Category(categoryId);
        }

        /// <summary>
        /// Any category id is accepted here, while Revit throws for a category that is not valid
        /// for a direct shape.
        /// </summary>
        public static DirectShape CreateElement(Document document, ElementId categoryId) => new DirectShape(document, categoryId);

        public void SetShape(IList<GeometryObject> shape)
        {
            // The geometry is kept without checks, while Revit rejects geometry it cannot accept
            // for a direct shape.
            this.shape.Clear();
            this.shape.AddRange(shape);
        }

        internal override GeometryElement GetGeometry() => new GeometryElement(shape);
    }

    public class SketchPlane : Element
    {
        private readonly Plane plane;

        private SketchPlane(Document document, Plane plane) : base(document)
        {
            this.plane = plane;
        }

        public static SketchPlane Create(Document document, Plane plane) => new SketchPlane(document, plane);
    }

    public class CurveElement : Element
    {
        internal CurveElement(Document document, Curve curve, SketchPlane sketchPlane) : base(document)
        {
            GeometryCurve = curve;
            SketchPlane = sketchPlane;
        }

        public Curve GeometryCurve { get; set; }
        public SketchPlane SketchPlane { get; set; }
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve(Document document, Curve curve, SketchPlane sketchPlane) : base(document, curve, sketchPlane) { }
    }

    public class ModelLine : ModelCurve
    {
        internal ModelLine(Document document, Curve curve, SketchPlane sketchPlane) : base(document, curve, sketchPlane) { }
    }

    public class ModelArc : ModelCurve
    {
        internal ModelArc(Document document, Curve curve, SketchPlane sketchPlane) : base(document, curve, sketchPlane) { }
    }

    public class GroupType : ElementType
    {
        internal GroupType(Document document) : base(document) { }
    }

    public class Group : Element
    {
        private readonly List<ElementId> members;

        internal Group(Document document, GroupType groupType, ICollection<ElementId> members) : base(document)
        {
            GroupType = groupType;
            this.members = new List<ElementId>(members);
        }

        public GroupType GroupType { get; set; }
    }

    public class FillPatternElement : Element
    {
        internal FillPatternElement(Document document) : base(document) { }
    }

    public class SunAndShadowSettings : Element
    {
        internal SunAndShadowSettings(Document document) : base(document)
        {
            ProjectLocationName = string.Empty;
            Visible = true;
        }

        // Radians.
        public double Latitude { get; internal set; }
        public string ProjectLocationName { get; internal set; }
        public bool Visible { get; set; }
    }

    public class RevitLinkType : ElementType
    {
        internal RevitLinkType(Document document) : base(document) { }
    }

    public class RevitLinkInstance : Instance
    {
        internal RevitLinkInstance(Document document) : base(document) { }
    }

    public class ModelPath
    {
        internal ModelPath(string path)
        {
            this.path = path;
        }

        internal readonly string path;
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.path;
    }

    public class ExternalFileReference
    {
        private readonly ModelPath path;

        internal ExternalFileReference(ModelPath path)
        {
            this.path = path;
        }

        public ModelPath GetAbsolutePath() => path;
    }

    /// <summary>
    /// This set has no Insert, so it stays empty with Size 0, whereas Revit's ElementSet can be
    /// filled.
    /// </summary>
    public class ElementSet : IEnumerable
    {
        private readonly List<Element> items = new List<Element>();

        public ElementSet() { }

        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>
    /// This set is always empty, like the element set here, whereas Revit's CategorySet takes
    /// categories through Insert.
    /// </summary>
    public class CategorySet : IEnumerable
    {
        private readonly List<Category> items = new List<Category>();

        public CategorySet() { }

        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
