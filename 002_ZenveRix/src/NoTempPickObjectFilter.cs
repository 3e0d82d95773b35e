/*
 * Revit pick filter that rejects elements by exact name (the temporary insolation element and the
 * results element) and by runtime class name (topography, sun settings, levels); every reference
 * passes.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

class NoTempPickObjectFilter : ISelectionFilter
{
    public bool AllowElement(Element elem)
    {
        if (elem.Name=="alviria_insolation_temp") return false;
        if (elem.Name=="Результаты расчета") return false;
        // GetType().Name is the simple class name, so only classes with exactly these names are
        // rejected.
        if (elem.GetType().Name== "TopographySurface")return false;

        if (elem.GetType().Name == "SunAndShadowSettings") return false;
        if (elem.GetType().Name == "Level") return false;

        return true;
    }
    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
