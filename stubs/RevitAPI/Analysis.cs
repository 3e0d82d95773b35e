// Stand-in for the Revit 2020 API (RevitAPI.dll), not Autodesk's code: the analysis display
// classes. They keep what is given to them; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class SpatialFieldManager : Element
    {
        private readonly View view;
        private readonly List<AnalysisResultSchema> results = new List<AnalysisResultSchema>();
        private readonly List<Reference> primitives = new List<Reference>();

        private SpatialFieldManager(View view) : base(view.Document)
        {
            this.view = view;
        }

        // The manager of the view, or null while the view has none.
        public static SpatialFieldManager GetSpatialFieldManager(View view)
        {
            return view.Document.Elements.OfType<SpatialFieldManager>().FirstOrDefault(m => m.view == view);
        }

        public static SpatialFieldManager CreateSpatialFieldManager(View view, int numberOfMeasurements)
        {
            // numberOfMeasurements is ignored here, while in Revit it sets how many values each
            // point holds.
            return new SpatialFieldManager(view);
        }

        public int RegisterResult(AnalysisResultSchema resultSchema)
        {
            results.Add(resultSchema);
            return results.Count - 1;
        }

        public IList<int> GetRegisteredResults() => Enumerable.Range(0, results.Count).ToList();

        public AnalysisResultSchema GetResultSchema(int idx) => results[idx];

        public int AddSpatialFieldPrimitive(Reference reference)
        {
            primitives.Add(reference);
            return primitives.Count - 1;
        }

        /// <summary>
        /// This stores and shows nothing, unlike Revit, which puts the points and values on the
        /// primitive for display.
        /// </summary>
        public void UpdateSpatialFieldPrimitive(int idx, FieldDomainPoints fieldDomainPoints, FieldValues fieldValues, int resultIndex) { }
    }

    public class AnalysisResultSchema
    {
        public AnalysisResultSchema(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class FieldDomainPoints
    {
        internal FieldDomainPoints() { }
    }

    public class FieldDomainPointsByUV : FieldDomainPoints
    {
        private readonly List<UV> points;

        public FieldDomainPointsByUV(IList<UV> points)
        {
            this.points = new List<UV>(points);
        }
    }

    public class ValueAtPoint
    {
        private readonly List<double> values;

        public ValueAtPoint(IList<double> values)
        {
            this.values = new List<double>(values);
        }
    }

    public class FieldValues
    {
        private readonly List<ValueAtPoint> values;

        public FieldValues(IList<ValueAtPoint> values)
        {
            this.values = new List<ValueAtPoint>(values);
        }
    }

    public class AnalysisDisplayStyle : Element
    {
        private AnalysisDisplayStyle(Document document, string name) : base(document)
        {
            Name = name;
        }

        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayColoredSurfaceSettings coloredSurfaceSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
        {
            // The three settings objects are dropped here, while Revit builds the style from them.
            return new AnalysisDisplayStyle(document, name);
        }
    }

    public class AnalysisDisplayColorEntry
    {
        public AnalysisDisplayColorEntry(Color color, double value)
        {
            Color = color;
            Value = value;
        }

        public Color Color { get; set; }
        public double Value { get; set; }
    }

    public class AnalysisDisplayColorSettings
    {
        private List<AnalysisDisplayColorEntry> intermediateColors = new List<AnalysisDisplayColorEntry>();

        public AnalysisDisplayColorSettings() { }

        public void SetIntermediateColors(IList<AnalysisDisplayColorEntry> map)
        {
            intermediateColors = new List<AnalysisDisplayColorEntry>(map);
        }
    }

    public class AnalysisDisplayColoredSurfaceSettings
    {
        public AnalysisDisplayColoredSurfaceSettings() { }

        public bool ShowContourLines { get; set; }
    }

    public class AnalysisDisplayLegendSettings
    {
        public AnalysisDisplayLegendSettings() { }

        public int NumberOfSteps { get; set; }
        public double Rounding { get; set; }
        public int ScaleHeight { get; set; }
        public int ColorRangeWidth { get; set; }
        public bool ShowDataDescription { get; set; }
        public bool ShowLegend { get; set; }
    }
}
