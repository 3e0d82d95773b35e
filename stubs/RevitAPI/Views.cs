// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: views, graphic overrides
// and colours. A view keeps what is set on it.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private readonly HashSet<ElementId> hidden = new HashSet<ElementId>();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        // Each view gets its own sun settings element.
        internal View(Document document) : base(document)
        {
            SunAndShadowSettings = new SunAndShadowSettings(document);
            CropBox = new BoundingBoxXYZ();
            AnalysisDisplayStyleId = ElementId.InvalidElementId;
        }

        public SunAndShadowSettings SunAndShadowSettings { get; }
        public BoundingBoxXYZ CropBox { get; set; }
        public ElementId AnalysisDisplayStyleId { get; set; }
        public SketchPlane SketchPlane { get; set; }

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            // Only the ids are stored, with no check for an open transaction or for elements that
            // cannot be hidden, both of which Revit rejects with an exception.
            hidden.UnionWith(elementIdSet);
        }

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            hidden.ExceptWith(elementIdSet);
        }

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            overrides[elementId] = overrideGraphicSettings;
        }

        /// <summary>
        /// Empty body here, while Revit displays the view's active work plane.
        /// </summary>
        public void ShowActiveWorkPlane() { }

        internal bool IsHidden(ElementId id) => hidden.Contains(id);
    }

    public class View3D : View
    {
        private View3D(Document document) : base(document) { }

        /// <summary>
        /// The view family type id is ignored here, while Revit uses it as the new view's type.
        /// </summary>
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) => new View3D(document);
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
    }

    public class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }

        public Color SurfaceForegroundPatternColor { get; private set; }
        public ElementId SurfaceForegroundPatternId { get; private set; }
        public int Transparency { get; private set; }
        public Color ProjectionLineColor { get; private set; }
        public int ProjectionLineWeight { get; private set; }
        public int CutLineWeight { get; private set; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color)
        {
            SurfaceForegroundPatternColor = color;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId)
        {
            SurfaceForegroundPatternId = fillPatternId;
            return this;
        }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            // No range check here, while Revit accepts only 0 to 100.
            Transparency = transparency;
            return this;
        }

        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            ProjectionLineColor = color;
            return this;
        }

        public OverrideGraphicSettings SetProjectionLineWeight(int lineWeight)
        {
            ProjectionLineWeight = lineWeight;
            return this;
        }

        public OverrideGraphicSettings SetCutLineWeight(int lineWeight)
        {
            CutLineWeight = lineWeight;
            return this;
        }
    }
}
