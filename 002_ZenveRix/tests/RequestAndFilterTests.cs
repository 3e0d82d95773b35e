/*
 * Checks two parts of the add-in with xUnit. A Request hands over only the last id made and resets
 * after it is taken. The pick filter turns away shapes by their name, along with topography, sun
 * settings and levels, and lets other elements through. Every element is built in memory in one
 * Document.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Xunit;
using ZenveRix;

public class RequestAndFilterTests
{
    [Fact]
    public void RequestHandsOverOnlyTheLatestAndTakeClearsIt()
    {
        Request request = new Request();
        request.Make(RequestId.Diagramm);
        // This replaces the Diagramm request, so the first Take gives CalcOneFace and leaves None
        // behind for the second.
        request.Make(RequestId.CalcOneFace);

        Assert.Equal(RequestId.CalcOneFace, request.Take());
        Assert.Equal(RequestId.None, request.Take());
    }

    [Fact]
    public void FilterRefusesOwnTempAndResultElementsTopographySunAndLevels()
    {
        Document doc = new Document();
        View3D view = View3D.CreateIsometric(doc, ElementId.InvalidElementId);
        DirectShape temp = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        temp.Name = "alviria_insolation_temp";
        DirectShape result = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        result.Name = "Результаты расчета";
        DirectShape building = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        building.Name = "Здание";
        NoTempPickObjectFilter filter = new NoTempPickObjectFilter();

        Assert.False(filter.AllowElement(temp));
        Assert.False(filter.AllowElement(result));
        Assert.False(filter.AllowElement(TopographySurface.Create(doc, new List<XYZ> { XYZ.Zero, XYZ.BasisX, XYZ.BasisY })));
        Assert.False(filter.AllowElement(view.SunAndShadowSettings));
        Assert.False(filter.AllowElement(Level.Create(doc, 0)));
        // This shape has the same category as the refused temp and result shapes and differs only
        // in its name, so those refusals turn on the name.
        Assert.True(filter.AllowElement(building));
        Assert.True(filter.AllowElement(view));
    }
}
