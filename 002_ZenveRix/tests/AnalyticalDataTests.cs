using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Xunit;

namespace ZenveRix.Tests
{
    // The dockable pane state is process-wide: tests that show or hide it share this collection.
    [Collection("DockablePane")]
    public class AnalyticalDataTests
    {
        /// <summary>
        /// A new view of doc carrying the analytical view data of that model type and name.
        /// </summary>
        private static View NewAnalyticalView(Document doc, int modelType, string modelName)
        {
            View view = View3D.CreateIsometric(doc, ElementId.InvalidElementId);
            Entity entity = new Entity(AnalyticalViewEntityManager.GetSchema());
            entity.Set("ModelType", modelType);
            entity.Set("ModelName", modelName);
            view.SetEntity(entity);
            return view;
        }

        [Fact]
        public void SavedDiagramDataReadsBackAsSaved()
        {
            Document doc = new Document();
            View view = NewAnalyticalView(doc, 1, "[mini]");
            DirectShapeHelper dsh = new DirectShapeHelper(doc);
            InsolParam saved = new InsolParam
            {
                date = new DateTime(2020, 3, 21, 9, 30, 15).AddTicks(1234567),
                font_size = 2.5,
                min_edge = 0.3,
                step_grid = 0.75,
                type_calc = 2,
                type_norm = 1,
                type_val = 1,
                type_wnd = (int)Wnd_type.WindowIsland
            };
            for (int i = 0; i < 12; ++i)
                saved.param_wnd.Add(1.0 + 0.1 * i);
            Dictionary<int, IDictionary<UV, double>> data = new Dictionary<int, IDictionary<UV, double>>
            {
                [0] = new Dictionary<UV, double> { [new UV(0.5, 1.0)] = 120, [new UV(1.5, 1.0)] = 95.5, [new UV(2.5, 2.0)] = 0 },
                [3] = new Dictionary<UV, double> { [new UV(-1.0, 0.25)] = 300, [new UV(-2.0, 0.75)] = 15 }
            };
            view.SetEntity(dsh.CreateIncolationValueData(saved, data));

            InsolParam read = new InsolParam();
            Dictionary<int, IDictionary<UV, double>> readData = new Dictionary<int, IDictionary<UV, double>>();
            dsh.GetIncolationValueData(view.GetEntity(dsh.GetInsolationDataSchema()), read, readData);

            Assert.Equal(saved.date, read.date);
            Assert.Equal(saved.font_size, read.font_size);
            Assert.Equal(saved.min_edge, read.min_edge);
            Assert.Equal(saved.step_grid, read.step_grid);
            Assert.Equal(saved.param_wnd, read.param_wnd);
            Assert.Equal(
                new[] { saved.type_calc, saved.type_norm, saved.type_val, saved.type_wnd },
                new[] { read.type_calc, read.type_norm, read.type_val, read.type_wnd });
            Assert.Equal(data.Keys, readData.Keys);
            foreach (int face in data.Keys)
                Assert.Equal(
                    data[face].Select(p => (p.Key.U, p.Key.V, p.Value)),
                    readData[face].Select(p => (p.Key.U, p.Key.V, p.Value)));
        }

        [Fact]
        public void DiagramCommandOnlyWithHiddenPaneOnMiniViewOfType1Or2()
        {
            Document doc = new Document();
            UIDocument uidoc = new UIDocument(doc);
            UIApplication uiApp = new UIApplication(uidoc);
            DockablePane pane = uiApp.GetDockablePane(new DockablePaneId(new Guid("{6FFBF500-905D-4D6B-8094-034273E097CE}")));
            CommandAvailDiagram diagram = new CommandAvailDiagram();
            pane.Hide();

            Assert.False(diagram.IsCommandAvailable(uiApp, null));

            uidoc.ActiveView = NewAnalyticalView(doc, 1, "Дом [mini]");
            Assert.True(diagram.IsCommandAvailable(uiApp, null));
            uidoc.ActiveView = NewAnalyticalView(doc, 2, "[mini] квартал");
            Assert.True(diagram.IsCommandAvailable(uiApp, null));

            uidoc.ActiveView = NewAnalyticalView(doc, 3, "Дом [mini]");
            Assert.False(diagram.IsCommandAvailable(uiApp, null));
            uidoc.ActiveView = NewAnalyticalView(doc, 1, "Дом");
            Assert.False(diagram.IsCommandAvailable(uiApp, null));
            uidoc.ActiveView = View3D.CreateIsometric(doc, ElementId.InvalidElementId);
            Assert.False(diagram.IsCommandAvailable(uiApp, null));

            uidoc.ActiveView = NewAnalyticalView(doc, 1, "Дом [mini]");
            pane.Show();
            try
            {
                Assert.False(diagram.IsCommandAvailable(uiApp, null));
            }
            finally
            {
                pane.Hide();
            }

            Assert.False(new CommandAvailAnalyse().IsCommandAvailable(uiApp, null));
        }

        [Fact]
        public void GroupReadersGiveMembersOfTheViewGroups()
        {
            Document doc = new Document();
            View view = NewAnalyticalView(doc, 1, "[mini]");
            View other = NewAnalyticalView(doc, 1, "[mini]");
            void AddGroup(View owner, AnalyticalGroup type, params int[] members)
            {
                Entity entity = new Entity(AnalyticalGroupEntityManager.GetSchema());
                entity.Set("Type", (int)type);
                entity.Set<IList<ElementId>>("Members", members.Select(m => new ElementId(m)).ToList());
                entity.Set("ViewId", owner.Id);
                DataStorage.Create(doc).SetEntity(entity);
            }
            AddGroup(view, AnalyticalGroup.Wall, 11, 12);
            AddGroup(view, AnalyticalGroup.Space, 21);
            AddGroup(view, AnalyticalGroup.Building, 31, 32, 33);
            AddGroup(other, AnalyticalGroup.Wall, 41);
            DataStorage.Create(doc);

            Dictionary<AnalyticalGroup, int[]> members = AnalyticalGroupManager.GetAnalyticalGroups(doc, view.Id).ToDictionary(
                g => AnalyticalGroupEntityManager.GetType(g),
                g => AnalyticalGroupEntityManager.GetMembers(g).Select(id => id.IntegerValue).ToArray());

            Assert.Equal(3, members.Count);
            Assert.Equal(new[] { 11, 12 }, members[AnalyticalGroup.Wall]);
            Assert.Equal(new[] { 21 }, members[AnalyticalGroup.Space]);
            Assert.Equal(new[] { 31, 32, 33 }, members[AnalyticalGroup.Building]);
        }
    }
}
