/*
 * Runs an insolation analysis in a Revit document. It gathers planar faces of analytical
 * DirectShapes and building elements in the active view, lets the user pick faces, points or
 * elements, and shows results as spatial-field colouring plus temporary model lines, solids,
 * groups and text. Most document edits go through the shared field t, and several methods roll
 * back any transaction still open on it before starting their own. DrawInsolFaces prepares the
 * spatial field manager and result schema, then hands the face list to faceCycle on a background
 * thread, which feeds each face through selectAnalyseFace and waits for RayTrace2IsDone. Temporary
 * objects are found again only by names containing alviria_insolation_temp, which DeleteAllTemp
 * and ClearAll (run from Dispose) remove.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using View = Autodesk.Revit.DB.View;

namespace ZenveRix
{
    partial class Model : IDisposable
    {
        private Document doc;
        private UIApplication uiapp;
        /// <summary>
        /// Static, so every Model instance shares one panel, and each new Model replaces the panel
        /// that faceCycle and all other instances report to.
        /// </summary>
        private static InsolPanel info_panel;

        /// <summary>
        /// Текущая транзакция
        /// </summary>
        private Autodesk.Revit.DB.Transaction t;

        /// <summary>
        /// Максимальный радиус мира. Для создания окружностей
        /// </summary>
        private double draw_radius;

        /// <summary>
        /// Коэффициент для расчета времени
        /// </summary>
        private double COMPCHARACTER;

        //Analys
        /// <summary>
        /// Менеджер результатов
        /// </summary>
        private SpatialFieldManager sfm;

        /// <summary>
        /// Схема для учета времени инсоляции
        /// </summary>
        private int schemaIndex;

        /// <summary>
        /// Стиль визуального отображения результата инсоляции
        /// </summary>
        private AnalysisDisplayStyle displayStyle;

        /// <summary>
        /// Цвета для учета сколько инсоляции
        /// </summary>
        private AnalysisDisplayColorSettings colorSettings;

        /// <summary>
        /// Настройка отображения окрашенной поверхности
        /// </summary>
        private AnalysisDisplayColoredSurfaceSettings coloredSurfaceSettings;

        /// <summary>
        /// Настройка отображения легенды инсоляции
        /// </summary>
        private AnalysisDisplayLegendSettings legendSettings;

        /// <summary>
        /// Все фейсы
        /// </summary>
        private List<PlanarFace> faces;

        /// <summary>
        /// Все фейсы id
        /// </summary>
        private List<ElementId> faces_elementid;

        /// <summary>
        /// Все фейсы у зданий
        /// </summary>
        private List<PlanarFace> buildingsfaces;

        /// <summary>
        /// Все фейсы у зданий id
        /// </summary>
        private List<ElementId> buildingsfaces_elementid;

        /// <summary>
        /// Все id зданий
        /// </summary>
        private IList<ElementId> elementForIntersect;

        /// <summary>
        /// Выбранные элементы
        /// </summary>
        private IList<Reference> pickedRefSelectedElements;

        /// <summary>
        /// Количество элементов
        /// </summary>
        private int qEl;

        /// <summary>
        /// Количество посчитанных точек
        /// </summary>
        private int qPoints;

        /// <summary>
        /// Количество лучей
        /// </summary>
        private int qRays;

        //Цвета
        /// <summary>
        /// Розовый
        /// </summary>
        private OverrideGraphicSettings color_pink;

        /// <summary>
        /// Синий
        /// </summary>
        private OverrideGraphicSettings color_blue;

        /// <summary>
        /// Красный
        /// </summary>
        private OverrideGraphicSettings color_red;

        /// <summary>
        /// Темно-красный
        /// </summary>
        private OverrideGraphicSettings color_darkred;

        /// <summary>
        /// Зеленый
        /// </summary>
        private OverrideGraphicSettings color_green;

        /// <summary>
        /// Темно-зеленый
        /// </summary>
        private OverrideGraphicSettings color_darkgreen;

        /// <summary>
        /// Светло-синий
        /// </summary>
        private OverrideGraphicSettings color_lightblue;

        /// <summary>
        /// Желтый
        /// </summary>
        private OverrideGraphicSettings color_yellow;

        /// <summary>
        /// Серый
        /// </summary>
        private OverrideGraphicSettings color_gray;

        /// <summary>
        /// Черный шрифт
        /// </summary>
        private OverrideGraphicSettings color_black_text;
        /// <summary>
        /// Черный
        /// </summary>
        private OverrideGraphicSettings color_black;

        /// <summary>
        /// Словарь несколько цветов сразу (от 0 до 100)
        /// </summary>
        private Dictionary<double, OverrideGraphicSettings> other_colors;

        /// <summary>
        /// Шрифт
        /// </summary>
        private VFont font;

        /// <summary>
        /// Группа текста
        /// </summary>
        private Group textGroup;

        /// <summary>
        /// Группа линий
        /// </summary>
        private Group lineGroup;

        /// <summary>
        /// Линии текста и их опорные точки
        /// </summary>
        private Dictionary<ElementId, XYZ> text_line;

        /// <summary>
        /// Insolation values per face. The key is an index into faces, and the value maps UV points
        /// on that face to a value. faceCycle resets it to empty, OpenDiagrammData fills it from
        /// the view's stored entity, and SaveDiagrammData writes it back.
        /// </summary>
        private IDictionary<int, IDictionary<UV, double>> diagrammDATA;

        /// <summary>
        /// Ids hidden in the active view through OnDeleteObjectsContent, which ClearAll unhides on
        /// disposal.
        /// </summary>
        private List<ElementId> invise_obj;

        /// <summary>
        /// The face being analysed, with its point and element id. SelectFace and SelectFacePoint
        /// set it, or leave it null when the pick is not a planar face. faceCycle replaces it for
        /// each face, GetWindowSize rewrites its face and point, and CreateCompass and CreateCoord
        /// draw around it.
        /// </summary>
        private SelectFacePointInfo selectAnalyseFace;

        //Для диаграммы
        private bool RayTrace2IsDone = false;

        /// <summary>
        /// Создает линию по кривой
        /// </summary>
        /// <param name="curve">Линия</param>
        /// <returns>Id новой линии</returns>
        private ElementId CreateLine(Curve curve)
        {
            // The sketch plane's normal is the cross product of the two endpoint position vectors,
            // so the plane holds the world origin and both endpoints, which puts the curve on it.
            // This needs the endpoints not to be collinear with the world origin, since that would
            // make the normal zero.
            XYZ vector = curve.GetEndPoint(0);
            Plane plane = Plane.CreateByNormalAndOrigin(curve.GetEndPoint(1).CrossProduct(vector), vector);
            SketchPlane sketch = SketchPlane.Create(doc, plane);
            // The result is cast to ModelLine, so curve is expected to be a straight line. The
            // black override applies only in the active view.
            ModelCurve modelcurve = doc.Create.NewModelCurve(curve, sketch) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelcurve.Id, color_black);
            return modelcurve.Id;
        }

        /// <summary>
        /// Все линки документа
        /// </summary>
        /// <returns>Все линки документа</returns>
        private IEnumerable<ExternalFileReference> GetLinkedFileReferences()
        {
            // Link types belong to no view, so they are collected over the whole document.
            IList<Element> collector = new FilteredElementCollector(doc).OfClass(typeof(RevitLinkType)).ToElements();
            List<ExternalFileReference> result = new List<ExternalFileReference>();
            foreach (Element e in collector)
                result.Add(e.GetExternalFileReference());
            return result;
        }

        /// <summary>
        /// Все линки документа
        /// </summary>
        /// <returns>Все линки документа</returns>
        private IEnumerable<Document> GetLinkedDocuments()
        {
            // Absolute link paths are turned into user-visible strings so that they can be
            // compared with Document.PathName below.
            var linkedFileRefs = GetLinkedFileReferences();
            var referencedPaths = new List<String>();
            foreach (var fileRef in linkedFileRefs)
                referencedPaths.Add(
                    ModelPathUtils.ConvertModelPathToUserVisiblePath(
                      fileRef.GetAbsolutePath()));

            var linkedDocs = new List<Document>();
            // A linked document counts only if it is open in the session and its path equals,
            // character for character, the user-visible path of a link type of the document.
            foreach (Document linkedDoc in doc.Application.Documents)
            {
                foreach (var path in referencedPaths)
                {
                    if (linkedDoc.PathName.Equals(path))
                    {
                        linkedDocs.Add(linkedDoc);
                        // The break stops at the first matching path, so a document is added at
                        // most once even when several link types point to it.
                        break;
                    }
                }
            }
            return linkedDocs;
        }

        /// <summary>
        /// Цикл диаграммы
        /// </summary>
        /// <param name="obj">входящий параметр</param>
        private void faceCycle(Object obj)
        {
            // obj must be a ParamOfCycle; DrawInsolFaces passes one holding the faces to process
            // and the object count qO.
            ParamOfCycle param = (ParamOfCycle)obj;

            //Запоминаем таймер
            Stopwatch timer = new Stopwatch();
            timer.Start();

            // The counters are reset before the loop and reported to the panel after it, together
            // with the elapsed time.
            qPoints = 0;

            //Запускаем все фейсы
            qRays = 0;
            // A fresh dictionary, so values from an earlier run are dropped before the new faces
            // are processed.
            diagrammDATA = new Dictionary<int, IDictionary<UV, double>>();

            if (info_panel.IsDiagramCreating())
            {
                int percentOlvPr = 0;
                // Each face of sel_faces must be an item of faces, because its element id is
                // looked up through faces.IndexOf. Both case 0 of DrawInsolFaces and
                // getSelectedFaces give such faces.
                for (int i = 0; i < param.sel_faces.Count; ++i)
                {
                    PlanarFace face = param.sel_faces[i];
                    // IsDiagramCreating is checked before the loop, before each face and after
                    // each face, so a stop from the panel ends the run without processing the
                    // remaining faces.
                    if (!info_panel.IsDiagramCreating()) break;
                    selectAnalyseFace = new SelectFacePointInfo();
                    selectAnalyseFace.face = face;
                    selectAnalyseFace.id = faces_elementid[faces.IndexOf(face)];
                    RayTrace2IsDone = false;
                    // The panel is asked to process the face now held in selectAnalyseFace; the
                    // wait below moves on only once RayTrace2IsDone becomes true.
                    info_panel.CalcOneFaceFromOutside();

                    // Busy wait, polling every 10 ms with no timeout, so faces are handled
                    // strictly one at a time in list order.
                    if (!RayTrace2IsDone)
                        while (!RayTrace2IsDone)
                            Thread.Sleep(10);

                    // Progress grows by 100 per finished face and is divided by the face count
                    // with integer division. With 3 faces the panel sees 33, 66 and then 100.
                    percentOlvPr += 100;
                    info_panel.SetProgressFromOutside(percentOlvPr / param.sel_faces.Count);
                    if (!info_panel.IsDiagramCreating()) break;
                }
            }

            timer.Stop();
            TimeSpan time = timer.Elapsed;

            // This report is sent whether the loop ran to the end or was stopped early.
            info_panel.SetInfo_DiagrammFromOutside(param.qO, param.sel_faces.Count, qPoints, qRays, time);

            info_panel.SetTimeFromOutside(timer.Elapsed);
            info_panel.LoadingFromOutside(false);
            info_panel.CreateDiagramEnding();
            // After the panel has been told the diagram is finished, the worker thread ends itself
            // here; nothing after this line runs.
            Thread.CurrentThread.Abort();
        }

        /// <summary>
        /// Создает геометрию и передает ее в менеджер результатов, чтобы потом отобразить
        /// </summary>
        /// <param name="list">Лист объектов GeometryObject</param>
        /// <returns>id созданной геометрии</returns>
        private ElementId CreateElement(IList<GeometryObject> list)
        {
            // Every temporary solid is a Generic Models DirectShape named alviria_insolation_temp.
            // fillFaces skips solids of elements with that name, and DeleteAllTemp deletes
            // DirectShapes whose name contains it.
            ElementId directId = new ElementId(BuiltInCategory.OST_GenericModel);
            DirectShape directshape = DirectShape.CreateElement(doc, directId);
            directshape.SetShape(list);
            directshape.Name = "alviria_insolation_temp";
            return directshape.Id;
        }

        /// <summary>
        /// Проверка пересекает ли линия объекты
        /// </summary>
        /// <param name="line">Линия проверки</param>
        /// <param name="wnd_solids">Проверяемые объекты</param>
        /// <returns>True - если пересекает</returns>
        private bool isX(Autodesk.Revit.DB.Curve line, List<PlanarFace> wnd_solids)
        {
            // Returns at the first face the curve overlaps, so an empty list gives false.
            foreach (PlanarFace geomObj in wnd_solids)
            {
                if (geomObj.Intersect(line) == SetComparisonResult.Overlap)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Пересечения линии и плоскости. 
        /// </summary>
        /// <param name="line">Проверяемая линия</param>
        /// <param name="plane">Проверяемая Плоскость</param> 
        /// <param name="lineParameter">В переменную запишется параметр, где пересекло. Если линия параллельна плоскости, запишется NaN.</param>
        /// <returns>Точка пересечения или null</returns>
        private unsafe XYZ LinePlaneIntersection(Autodesk.Revit.DB.Line line, Plane plane, double* lineParameter)
        {
            //Назначаем линии и плоскости необходимые переменные
            XYZ linePointOne = line.GetEndPoint(1);
            // The direction runs from end 1 toward end 0 and is normalised. lineParameter is
            // therefore measured in length units from end 1, with end 0 at parameter line.Length.
            XYZ lineDirection = (line.GetEndPoint(0) - linePointOne).Normalize();
            XYZ result_point;

            XYZ planeNormal = plane.Normal;

            //проверяем параллельны ли линия и плоскость, если да то возвращаем пустоту, если нет то сохраняем параметры в переменную lineParameter
            if (planeNormal.DotProduct(lineDirection) == 0)
            {
                *lineParameter = Double.NaN;
                return null;
            }
            else
            {
                // Solves n·(P1 + s·d) = n·O for s. Example: ends (0,0,2) and (0,0,-2) with the
                // plane z = 0 give d = (0,0,1), a numerator of 0 - (-2) = 2 and a denominator of
                // 1. So s = 2 and the point is (0,0,0).
                double Numarator = ((plane.Normal).DotProduct(plane.Origin)) - ((plane.Normal).DotProduct(linePointOne));
                double Denumarator = ((plane.Normal).DotProduct(lineDirection));
                *lineParameter = Numarator / Denumarator;
                result_point = linePointOne + ((*lineParameter) * (lineDirection));

                // A parameter that rounds to zero at ten decimals means end 1 lies on the plane,
                // so that point is returned at once.
                if (Math.Round(*lineParameter, 10) == 0)
                {
                    return result_point;
                }
            }

            // A point that matches either endpoint within the tolerance of IsAlmostEqualTo counts
            // as lying on the segment.
            if (result_point.IsAlmostEqualTo(line.GetEndPoint(0)) || result_point.IsAlmostEqualTo(line.GetEndPoint(1)))
                return result_point;

            // The point lies inside the segment when its distances to the two ends add up to the
            // segment length. In the example above, 2 + 2 = 4 equals the length, so (0,0,0) is
            // returned. Rounding to ten decimals absorbs floating error.
            double fullLocation = line.Length;
            double firstPartLocation = Autodesk.Revit.DB.Line.CreateBound(result_point, line.GetEndPoint(0)).Length;
            double secondPartLocation = Autodesk.Revit.DB.Line.CreateBound(result_point, line.GetEndPoint(1)).Length;
            if (Math.Round(fullLocation, 10) == Math.Round(secondPartLocation + firstPartLocation, 10))
                return result_point;

            // When the point lies beyond the segment, a second segment is drawn from end 0 to the
            // point one unit along the normal from the plane origin, and that segment is
            // intersected with the plane the same way. It crosses the plane roughly when end 0
            // lies on or behind the plane, opposite the normal.
            XYZ plus_norm = plane.Origin + plane.Normal;
            Autodesk.Revit.DB.Line lineNN = Autodesk.Revit.DB.Line.CreateBound(line.GetEndPoint(0), plus_norm);

            XYZ lineDirectionPlus = (lineNN.GetEndPoint(0) - plus_norm).Normalize();

            if (plane.Normal.DotProduct(lineDirectionPlus) == 0)
            {
                // This case arises when end 0 also lies one unit in front of the plane, which
                // makes the second segment parallel to it.
                return null;
            }
            else
            {
                double protoNumarator = ((plane.Normal).DotProduct(plane.Origin)) - ((plane.Normal).DotProduct(plus_norm));
                double protoDenumarator = ((plane.Normal).DotProduct(lineDirectionPlus));
                double protoLineParam = protoNumarator / protoDenumarator;
                XYZ protoResult = plus_norm + (protoLineParam * (lineDirectionPlus));

                double lengthOrigin = lineNN.Length;
                double firstPartLengthOrigin = Autodesk.Revit.DB.Line.CreateBound(protoResult, lineNN.GetEndPoint(0)).Length;
                double secondPartLengthOrigin = Autodesk.Revit.DB.Line.CreateBound(protoResult, plus_norm).Length;
                // When that second segment is crossed, result_point is returned, which is the hit
                // on the infinite line through the original segment; otherwise the method returns
                // null.
                if (Math.Round(lengthOrigin, 10) == Math.Round(secondPartLengthOrigin + firstPartLengthOrigin, 10))
                    return result_point;
            }

            return null;
        }

        /// <summary>
        /// Adds face as a new primitive of sfm and stores one value per UV point under schemaIndex,
        /// so sfm and schemaIndex must already be set, as DrawInsolFaces and OpenDiagrammData do.
        /// Points and values are filled in the same loop, so the n-th value belongs to the n-th
        /// point. Any exception is caught and dropped, which leaves that face without values.
        /// </summary>
        public void DrawInsol(Autodesk.Revit.DB.Face face, IDictionary<UV, double> qInsols)
        {
            try
            {
                int idx = sfm.AddSpatialFieldPrimitive(face.Reference);
                IList<UV> UVList = new List<UV>();
                IList<ValueAtPoint> values = new List<ValueAtPoint>();
                foreach (KeyValuePair<UV, double> kvp in qInsols)
                {
                    UVList.Add(kvp.Key);
                    IList<double> valList = new List<double>();
                    valList.Add(kvp.Value);
                    values.Add(new ValueAtPoint(valList));
                }
                FieldDomainPointsByUV pnts = new FieldDomainPointsByUV(UVList);
                FieldValues valueSetCol = new FieldValues(values);
                sfm.UpdateSpatialFieldPrimitive(idx, pnts, valueSetCol, schemaIndex);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Скрывает объекты в других видах
        /// </summary>
        /// <param name="ids">Скрывает объекты в других видах</param>
        private void HideFromOtherView(ICollection<ElementId> ids)
        {
            FilteredElementCollector vieww = new FilteredElementCollector(doc);
            using (IEnumerator<Element> enumerator = (vieww.OfClass(typeof(View)).ToElements().GetEnumerator()))
            {
                while (enumerator.MoveNext())
                {
                    View item = (View)enumerator.Current;
                    // Views are skipped by name, so every view sharing the active view's name also
                    // keeps the elements visible.
                    if (item.Name == doc.ActiveView.Name)
                        continue;
                    // Only the first id is checked with CanBeHidden, and the answer is applied to
                    // the whole collection, so ids must not be empty.
                    if (doc.GetElement(ids.First()).CanBeHidden(item))
                        item.HideElements(ids);
                }
            }
        }

        /// <summary>
        /// Starts the Draw Insol transaction that AfterDrawInsol later commits, with
        /// WinOffInfoFailure as its failure preprocessor. It also resets text_line, so that Draw
        /// groups only the text lines of this drawing.
        /// </summary>
        private int BeforeDrawInsol()
        {
            text_line = new Dictionary<ElementId, XYZ>();

            t = new Transaction(doc, "Draw Insol");
            FailureHandlingOptions failureHandlingOptions = t.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new
                 WinOffInfoFailure());
            t.SetFailureHandlingOptions(failureHandlingOptions);

            // status starts at -1 and becomes ~(-1) = 0 once the transaction starts. The caller
            // therefore gets 0 on success and -1 when the transaction did not start.
            int status = -1;
            if (t.Start() == TransactionStatus.Started)
                status = ~status;
            return status;
        }

        /// <summary>
        /// Draws a pink marker on the face at selectAnalyseFace.point, and a dark green compass in
        /// the horizontal plane through that point. The compass has lines of length draw_radius
        /// toward -Y, +Y, +X and -X, a small square at the -Y end, and a circle. Only the ids of
        /// the model lines and arc are returned. The marker is a DirectShape named
        /// alviria_insolation_temp, so Draw does not group it, but DeleteAllTemp still finds it.
        /// </summary>
        private List<ElementId> CreateCompass()
        {
            XYZ offset = selectAnalyseFace.point;
            List<Curve> list = new List<Curve>();
            PlanarFace face = selectAnalyseFace.face;

            // The pink marker is a square set on its corners, with a half-diagonal of draw_radius
            // / 512, extruded by draw_radius / 512 as well. With draw_radius = 50 both are about
            // 0.098.
            XYZ halfX = face.XVector * this.draw_radius / 512.0;
            XYZ halfY = face.YVector * this.draw_radius / 512.0;
            XYZ p2 = offset + halfY;
            XYZ xyz2 = offset + halfX;
            // The four lines join offset+halfX, offset+halfY, offset-halfX and offset-halfY in
            // turn, each starting where the previous one ended, so CurveLoop.Create gets a closed
            // four-sided loop.
            list.Add(Autodesk.Revit.DB.Line.CreateBound(xyz2, p2));
            xyz2 = offset.Subtract(halfX);
            p2 = offset + halfY;
            list.Add(Autodesk.Revit.DB.Line.CreateBound(p2, xyz2));
            xyz2 = offset.Subtract(halfY);
            p2 = offset.Subtract(halfX);
            list.Add(Autodesk.Revit.DB.Line.CreateBound(p2, xyz2));
            xyz2 = offset + halfX;
            p2 = offset.Subtract(halfY);
            list.Add(Autodesk.Revit.DB.Line.CreateBound(p2, xyz2));
            CurveLoop loop = CurveLoop.Create(list);
            List<CurveLoop> curveLoops = new List<CurveLoop>();
            curveLoops.Add(loop);
            IList<GeometryObject> markerGeometry = new List<GeometryObject>();
            // The square is extruded along the face normal, so the marker stands out of the face
            // on the side the normal points to.
            Solid item = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoops, face.FaceNormal, this.draw_radius / 512.0);
            markerGeometry.Add(item);
            ElementId e = CreateElement(markerGeometry);
            doc.ActiveView.SetElementOverrides(e, color_pink);
            List<ElementId> result = new List<ElementId>();
            Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, offset);
            SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
            // Directions use the world axes as they stand: -Y for the line ending in the small
            // square, and +Y, +X and -X for the other three.
            XYZ south = offset - XYZ.BasisY * this.draw_radius;
            Autodesk.Revit.DB.Line curve = Autodesk.Revit.DB.Line.CreateBound(offset, south);
            ModelLine modelLine = doc.Create.NewModelCurve(curve, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine.Id, color_darkgreen);
            result.Add(modelLine.Id);
            // The small square at the -Y end has corners at ±0.01·draw_radius in X and Y. With
            // draw_radius = 50 that is ±0.5, a 1 by 1 square.
            XYZ coord = new XYZ(0.01, 0.01, 0.0);
            XYZ origin = south + coord * this.draw_radius;
            coord = new XYZ(0.01, -0.01, 0.0);
            XYZ origin2 = south + coord * this.draw_radius;
            coord = new XYZ(-0.01, -0.01, 0.0);
            XYZ origin3 = south + coord * this.draw_radius;
            coord = new XYZ(-0.01, 0.01, 0.0);
            XYZ origin4 = south + coord * this.draw_radius;
            Autodesk.Revit.DB.Line curve_t = Autodesk.Revit.DB.Line.CreateBound(origin, origin2);
            ModelLine modelLine_t = doc.Create.NewModelCurve(curve_t, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine_t.Id, color_darkgreen);
            result.Add(modelLine_t.Id);
            Autodesk.Revit.DB.Line curve_t2 = Autodesk.Revit.DB.Line.CreateBound(origin2, origin3);
            ModelLine modelLine_t2 = doc.Create.NewModelCurve(curve_t2, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine_t2.Id, color_darkgreen);
            result.Add(modelLine_t2.Id);
            Autodesk.Revit.DB.Line curve_t3 = Autodesk.Revit.DB.Line.CreateBound(origin3, origin4);
            ModelLine modelLine_t3 = doc.Create.NewModelCurve(curve_t3, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine_t3.Id, color_darkgreen);
            result.Add(modelLine_t3.Id);
            Autodesk.Revit.DB.Line curve_t4 = Autodesk.Revit.DB.Line.CreateBound(origin4, origin);
            ModelLine modelLine_t4 = doc.Create.NewModelCurve(curve_t4, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine_t4.Id, color_darkgreen);
            result.Add(modelLine_t4.Id);
            Autodesk.Revit.DB.Line curve2 = Autodesk.Revit.DB.Line.CreateBound(offset, offset + XYZ.BasisY * this.draw_radius);
            ModelLine modelLine2 = doc.Create.NewModelCurve(curve2, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine2.Id, color_darkgreen);
            result.Add(modelLine2.Id);
            Autodesk.Revit.DB.Line curve3 = Autodesk.Revit.DB.Line.CreateBound(offset, offset + XYZ.BasisX * this.draw_radius);
            ModelLine modelLine3 = doc.Create.NewModelCurve(curve3, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine3.Id, color_darkgreen);
            result.Add(modelLine3.Id);
            Autodesk.Revit.DB.Line curve4 = Autodesk.Revit.DB.Line.CreateBound(offset, offset - XYZ.BasisX * this.draw_radius);
            ModelLine modelLine4 = doc.Create.NewModelCurve(curve4, sketchPlane) as ModelLine;
            doc.ActiveView.SetElementOverrides(modelLine4.Id, color_darkgreen);
            result.Add(modelLine4.Id);
            // A full circle at 0.9 of draw_radius, lying on the horizontal plane through the
            // picked point.
            Autodesk.Revit.DB.Arc curve5 = Autodesk.Revit.DB.Arc.Create(plane, this.draw_radius * 0.9, 0.0, 2 * Math.PI);
            ModelArc modelArc = doc.Create.NewModelCurve(curve5, sketchPlane) as ModelArc;
            doc.ActiveView.SetElementOverrides(modelArc.Id, color_darkgreen);
            result.Add(modelArc.Id);
            return result;
        }

        /// <summary>
        /// Создает координатную сетку
        /// </summary>
        /// <returns>Возвращает id созданных объектов</returns>
        private List<ElementId> CreateCoord()
        {
            // Draws the face's UV frame: a light blue slab 0.001 thick over the face's edge loops,
            // a red line and arrowhead along U, a blue line and arrowhead along V, and a red
            // sphere of radius 0.1 at UV(0,0). Only the two line ids are returned. The solids are
            // DirectShapes named alviria_insolation_temp, which DeleteAllTemp removes.
            PlanarFace face = selectAnalyseFace.face;
            XYZ xyz = face.FaceNormal;
            IList<GeometryObject> ge = new List<GeometryObject>();
            Solid geometryObject = GeometryCreationUtilities.CreateExtrusionGeometry(face.GetEdgesAsCurveLoops(), xyz, 0.001);
            ge.Add(geometryObject);
            ElementId coord_elementId = CreateElement(ge);
            doc.ActiveView.SetElementOverrides(coord_elementId, color_lightblue);
            // Each axis ends 3 parameter units from the UV origin, whatever the size of the face.
            XYZ p1 = face.Evaluate(new UV(0, 0));
            XYZ p2 = face.Evaluate(new UV(3, 0));
            XYZ p3 = face.Evaluate(new UV(0, 3));
            Plane plane = Plane.CreateByNormalAndOrigin(face.FaceNormal, face.Evaluate(new UV(0, 0)));
            SketchPlane sketch = SketchPlane.Create(doc, plane);
            List<ElementId> ids = new List<ElementId>();
            Autodesk.Revit.DB.Line line1 = Autodesk.Revit.DB.Line.CreateBound(p1, p2);
            ModelLine curve1 = doc.Create.NewModelCurve(line1, sketch) as ModelLine;
            doc.ActiveView.SetElementOverrides(curve1.Id, color_red);
            ids.Add(curve1.Id);
            Autodesk.Revit.DB.Line line2 = Autodesk.Revit.DB.Line.CreateBound(p1, p3);
            ModelLine curve2 = doc.Create.NewModelCurve(line2, sketch) as ModelLine;
            doc.ActiveView.SetElementOverrides(curve2.Id, color_blue);
            ids.Add(curve2.Id);
            Solid originSphere = GeomUtils.CreateSphere(face.Evaluate(new UV(0, 0)), 0.1);
            // ge is reused for every DirectShape, so it is cleared before each new solid is added.
            ge.Clear();
            ge.Add(originSphere);
            ElementId originSphere_elementId = CreateElement(ge);
            doc.ActiveView.SetElementOverrides(originSphere_elementId, color_red);
            // Each arrowhead sits at the far end of its axis line and aims along p2 - p1 or p3 -
            // p1; the 0.5 and 1 are passed to GeomUtils.CreateArrowHead as they stand.
            Solid arrowU = GeomUtils.CreateArrowHead(p2, p2.Subtract(p1), 0.5, 1);
            ge.Clear();
            ge.Add(arrowU);
            ElementId arrowU_elementId = CreateElement(ge);
            doc.ActiveView.SetElementOverrides(arrowU_elementId, color_red);
            Solid arrowV = GeomUtils.CreateArrowHead(p3, p3.Subtract(p1), 0.5, 1);
            ge.Clear();
            ge.Add(arrowV);
            ElementId arrowV_elementId = CreateElement(ge);
            doc.ActiveView.SetElementOverrides(arrowV_elementId, color_blue);
            return ids;
        }

        /// <summary>
        /// Рисует сектор по дуге
        /// </summary>
        /// <param name="center">Центр окружности</param>
        /// <param name="sector">Сектор для рисования</param>
        /// <param name="writeBeginAndEndTime">Написать время начала и конца</param>
        /// <param name="isBig">Рисовать максимальную контурную линию</param>
        /// <param name="isMid">Рисовать часовую контурную линию</param>
        /// <returns>Возвращает id созданных объектов</returns>
        private List<ElementId> DrawSector(XYZ center, Sector sector, bool writeBeginAndEndTime, bool isBig, bool isMid)
        {
            int i;
            OverrideGraphicSettings color;
            // The colour is looked up in other_colors by key: 0 for TempTime, 1 for BackHome, 2
            // for Compas, and for any other type 3 when isBig, else 4 when isMid, else 5. The
            // SCALES[0] palette must therefore hold keys 0 to 5, or the dictionary lookup throws.
            SectorType color_type = sector.type;
            if (color_type == SectorType.TempTime)
                color = other_colors[0];
            else if (color_type == SectorType.BackHome)
                color = other_colors[1];
            else if (color_type == SectorType.Compas)
                color = other_colors[2];
            else
                color = isBig ? other_colors[3] : (isMid ? other_colors[4] : other_colors[5]);
            List<ElementId> result = new List<ElementId>();
            List<ElementId> invise_solids = new List<ElementId>();
            List<Curve> curveList = new List<Curve>();
            // Walks sectorArc in order. The first point draws only a radial tick and the start
            // label. Each later point draws the chord from the previous point, a grid line
            // projected to center's height, and a thin filled wedge center-previous-current.
            for (i = 0; i < sector.sectorArc.Count; ++i)
            {
                XYZ txt_Sector = sector.sectorArc[i].Subtract(center);
                txt_Sector = txt_Sector.Normalize();
                // txt_Sector is the point 5 units from center toward the arc point, and the radial
                // tick runs from there to the arc point.
                txt_Sector = center + txt_Sector * 5;
                if (sector.sectorArc[i] != null)
                {
                    if (i == 0)
                    {
                        curveList.Add(Autodesk.Revit.DB.Line.CreateBound(center, sector.sectorArc[0]));
                        ElementId lineId = CreateLine(Autodesk.Revit.DB.Line.CreateBound(txt_Sector, sector.sectorArc[0]));
                        doc.ActiveView.SetElementOverrides(lineId, color);
                        result.Add(lineId);
                        XYZ compass = sector.sectorArc[0].Subtract(txt_Sector);
                        // The label direction is -a×(a×b), with a the tick direction and b the
                        // first chord. This equals b·|a|² - a·(a·b), the part of the chord across
                        // the tick, so the text runs sideways to the radius.
                        this.AddNewTextNote(compass.Normalize() + sector.sectorArc[0], -compass.CrossProduct(compass.CrossProduct(sector.sectorArc[1] - sector.sectorArc[0])), compass, sector.startStr, 1);
                    }
                    else
                    {
                        curveList.Add(Autodesk.Revit.DB.Line.CreateBound(sector.sectorArc[i - 1], sector.sectorArc[i]));
                        ElementId lineId = CreateLine(Autodesk.Revit.DB.Line.CreateBound(sector.sectorArc[i - 1], sector.sectorArc[i]));
                        doc.ActiveView.SetElementOverrides(lineId, color);
                        result.Add(lineId);
                        Autodesk.Revit.DB.Line KoordLine = Autodesk.Revit.DB.Line.CreateBound(new XYZ(sector.sectorArc[i - 1].X, sector.sectorArc[i - 1].Y, center.Z), new XYZ(sector.sectorArc[i].X, sector.sectorArc[i].Y, center.Z)); //сетка
                        // The projected grid line gets no override here, so it keeps the black
                        // that CreateLine gave it.
                        result.Add(CreateLine(KoordLine));
                        curveList.Add(Autodesk.Revit.DB.Line.CreateBound(sector.sectorArc[i], center));
                        IList<GeometryObject> geometri = new List<GeometryObject>();
                        // curveList now holds center→previous, previous→current and
                        // current→center, a closed triangle for GeomUtils.CreateThinSolid. It is
                        // then restarted with center→current, so the next wedge shares this edge.
                        Solid arc = GeomUtils.CreateThinSolid(curveList, 0.001);
                        geometri.Add(arc);
                        ElementId arcid = CreateElement(geometri);
                        doc.ActiveView.SetElementOverrides(arcid, color);
                        // Wedge solids go only into invise_solids and not into result, so they are
                        // hidden in other views here but are not grouped by Draw.
                        invise_solids.Add(arcid);
                        curveList.Clear();
                        curveList.Add(Autodesk.Revit.DB.Line.CreateBound(center, sector.sectorArc[i]));
                    }
                }
            }

            // The duration is formatted as colon-separated hours, minutes and seconds; for
            // example, a 90-minute sector reads 01:30:00.
            string time2str = sector.GetLength().ToString("hh\\:mm\\:ss");
            // The duration label sits at the middle of the arc. With 4 points, vector is arc[1],
            // direction is arc[2], and the label goes at their midpoint. With 5 points, vector is
            // arc[1], the label goes at arc[2], and direction is arc[3]. sectorArc needs at least
            // two points, both here and for the start label.
            XYZ vector = sector.sectorArc[sector.sectorArc.Count / 2 - 1];
            XYZ direction;
            XYZ textLoc;
            if ((sector.sectorArc.Count & 1) == 0)
            {
                direction = sector.sectorArc[sector.sectorArc.Count / 2];
                textLoc = (vector + (direction - vector) / 2);
            }
            else
            {
                direction = sector.sectorArc[sector.sectorArc.Count / 2 + 1];
                textLoc = sector.sectorArc[sector.sectorArc.Count / 2];
            }
            XYZ txt_dicerction = textLoc.Subtract(center);
            XYZ subDirection = -txt_dicerction.CrossProduct(txt_dicerction.CrossProduct(direction.Subtract(vector)));

            // The label is pushed 6 units outward past the arc, along the radius through textLoc.
            AddNewTextNote(textLoc + txt_dicerction.Normalize() * 6, subDirection, txt_dicerction, time2str, 1);

            // A closing radial line from the last arc point back to center completes the sector
            // outline.
            ElementId closeLine = CreateLine(Autodesk.Revit.DB.Line.CreateBound(sector.sectorArc[sector.sectorArc.Count - 1], center));
            doc.ActiveView.SetElementOverrides(closeLine, color);
            result.Add(closeLine);
            if (writeBeginAndEndTime)
            {
                XYZ compass = sector.sectorArc[sector.sectorArc.Count - 1].Subtract(center);
                // The end label sits one unit beyond the last point along its radius and, like the
                // start label, runs across the radius, using the last chord.
                this.AddNewTextNote(compass.Normalize() + sector.sectorArc.Last(), -compass.CrossProduct(compass.CrossProduct(sector.sectorArc[sector.sectorArc.Count - 1] - sector.sectorArc[sector.sectorArc.Count - 2])), compass, sector.endStr, 1);
            }
            HideFromOtherView(invise_solids);
            return result;
        }

        /// <summary>
        /// Делает группы из всех созданных объектов и скрывает их в других видах
        /// </summary>
        /// <param name="ids">Список для хранения id созданных объектов</param>
        private void Draw(List<ElementId> ids)
        {
            // A group is made only when there is something in it. Text lines get their own group,
            // kept in textGroup so that ChangeTextSize can delete and rebuild it.
            if (ids.Count > 0)
            {
                // Both group type names contain "alviria_insolation_temp", which is what
                // DeleteAllTemp matches on.
                doc.Create.NewGroup(ids).GroupType.Name = "alviria_insolation_temp";
            }

            if (text_line.Keys.Count > 0)
            {
                textGroup = doc.Create.NewGroup(text_line.Keys);
                textGroup.GroupType.Name = "alviria_insolation_temp_text";

                // The text ids are appended to the caller's list, so after the call ids holds them
                // too, and all of them are hidden in the other views.
                foreach (ElementId id in text_line.Keys)
                    ids.Add(id);

            }
            HideFromOtherView(ids);
        }

        private void AfterDrawInsol()
        {
            // Must follow BeforeDrawInsol, since t is then the open Draw Insol transaction.
            // GetWindowSize may have swapped it for an equivalent one that is also open.
            t.Commit();
        }

        /// <summary>
        /// Собирает фейсы оболочки и считает количество элементов
        /// </summary>
        private void fillFaces()
        {
            // Both lists are rebuilt from scratch and kept parallel: the id at index i is the
            // element that owns face i, which faceCycle and getSelectedFaces rely on.
            if (faces != null)
            {
                faces.Clear();
                faces = null;
            }
            if (faces_elementid != null)
            {
                faces_elementid.Clear();
                faces_elementid = null;
            }

            qEl = 0;
            faces = new List<PlanarFace>();
            faces_elementid = new List<ElementId>();

            // Only DirectShapes of the Generic Models category that are visible in the active view
            // are read.
            FilteredElementCollector fc = new FilteredElementCollector(doc, doc.ActiveView.Id);

            fc = fc.OfCategory(BuiltInCategory.OST_GenericModel);

            IList<Element> elementIterator = fc.OfClass(typeof(DirectShape)).ToElements();
            foreach (Element element in elementIterator)
            {
                if (AnalyticalObjectEntityManager.GetObjectType((DirectShape)element) != 10)
                    continue;

                // ComputeReferences gives each face a reference, which DrawInsol needs for
                // AddSpatialFieldPrimitive(face.Reference).
                Autodesk.Revit.DB.Options opt = new Autodesk.Revit.DB.Options();
                opt.ComputeReferences = true;

                GeometryElement geometryElement = element.get_Geometry(opt);
                if (geometryElement == null)
                    continue;

                bool isAdd = false;
                IEnumerator<GeometryObject> geometryEnumerator = geometryElement.GetEnumerator();
                while (geometryEnumerator.MoveNext())
                {
                    GeometryObject geometryItem = geometryEnumerator.Current;

                    if (geometryItem.GetType() == typeof(PlanarFace))
                    {
                        PlanarFace face = (PlanarFace)geometryItem;

                        faces.Add(face);
                        faces_elementid.Add(element.Id);
                        isAdd = true;
                    }
                    else if (geometryItem.GetType() == typeof(Solid))
                    {
                        Solid item = geometryItem as Solid;
                        // Temporary solids made by CreateElement are skipped. This continue moves
                        // on to the element's next geometry object, not to the next element.
                        if (element.Name == "alviria_insolation_temp")
                            continue;
                        foreach (Face solidFace in item.Faces)
                        {
                            if (solidFace.GetType() == typeof(PlanarFace))
                            {
                                PlanarFace face = (PlanarFace)solidFace;

                                faces.Add(face);
                                faces_elementid.Add(element.Id);
                                isAdd = true;
                            }
                        }
                        // elementForIntersect must already exist, so fillSolids has to run before
                        // fillFaces, as it does in both the constructor and TimePrediction.
                        if (!elementForIntersect.Contains(element.Id))
                            elementForIntersect.Add(element.Id);
                    }
                }
                // qEl counts elements that added at least one face, not faces, so an element with
                // two solids counts once.
                if (isAdd) ++qEl;
            }
        }

        /// <summary>
        /// Пополняет списки элементов зданий для расчетов
        /// </summary>
        private void fillSolids()
        {
            // Resets elementForIntersect and the parallel lists buildingsfaces and
            // buildingsfaces_elementid. The id list is cleared under the face list's null check
            // because the two are created together below.
            if (elementForIntersect != null)
            {
                elementForIntersect.Clear();
                elementForIntersect = null;
            }
            if (buildingsfaces != null)
            {
                buildingsfaces.Clear();
                buildingsfaces = null;
                buildingsfaces_elementid.Clear();
                buildingsfaces_elementid = null;
            }
            elementForIntersect = new List<ElementId>();
            buildingsfaces = new List<PlanarFace>();
            buildingsfaces_elementid = new List<ElementId>();

            // Only the active view's analytical groups of type Wall, Space or Building are read;
            // members of all other groups are ignored.
            List<DataStorage> analyticalGroups = AnalyticalGroupManager.GetAnalyticalGroups(doc, doc.ActiveView.Id);
            AnalyticalGroup spaceGroup = AnalyticalGroup.Space;
            AnalyticalGroup wallGroup = AnalyticalGroup.Wall;
            AnalyticalGroup buildingGroup = AnalyticalGroup.Building;
            foreach (DataStorage analyticalGroupEntry in analyticalGroups)
            {
                if (AnalyticalGroupEntityManager.GetType(analyticalGroupEntry) != wallGroup &&
                        AnalyticalGroupEntityManager.GetType(analyticalGroupEntry) != spaceGroup &&
                       AnalyticalGroupEntityManager.GetType(analyticalGroupEntry) != buildingGroup)
                    continue;
                IList<ElementId> groupMemberElementIds = AnalyticalGroupEntityManager.GetMembers(analyticalGroupEntry);
                foreach (ElementId elementId in groupMemberElementIds)
                {
                    Element element = doc.GetElement(elementId);
                    Autodesk.Revit.DB.Options opt = new Autodesk.Revit.DB.Options();
                    opt.ComputeReferences = true;

                    GeometryElement geomElement = element.get_Geometry(opt);
                    if (geomElement == null)
                        continue;
                    foreach (GeometryObject geomObject in geomElement)
                    {
                        if (geomObject.GetType() != typeof(Solid))
                            continue;
                        Solid geomSolid = geomObject as Solid;
                        if (null == geomSolid)
                            continue;
                        // An element is recorded once even when it has several solids, but every
                        // planar face of every solid is added, with its owner's id at the same
                        // index.
                        if (!elementForIntersect.Contains(element.Id))
                            elementForIntersect.Add(element.Id);
                        foreach (Face geomFace in geomSolid.Faces)
                        {
                            if (geomFace.GetType() != typeof(PlanarFace))
                                continue;
                            PlanarFace geomPlanarFace = (PlanarFace)geomFace;
                            buildingsfaces.Add(geomPlanarFace);
                            buildingsfaces_elementid.Add(element.Id);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pauses 10 ms, then calls the panel's ESC.
        /// </summary>
        private void tempfunc()
        {
            Thread.Sleep(10);
            info_panel.ESC();
        }

        private void Wait()
        {
            uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Nothing);
        }

        /// <summary>
        /// Строит грани откосов окна
        /// </summary>
        /// <param name="win_center">Центр объема</param>
        /// <param name="ox">Направление глубины</param>
        /// <param name="oy">Направление ширины</param>
        /// <param name="oz">Направление высоты</param>
        /// <param name="wnd_solids">В этот лист будут добавлены грани созданных объемов</param>
        /// <param name="isDraw">Рисовать объекты для вспомогательных кубов</param>
        /// <returns>False, если размеры окна не заданы</returns>
        private bool DrawWnd(XYZ win_center, XYZ ox, XYZ oy, XYZ oz, List<PlanarFace> wnd_solids, bool isDraw)
        {
            // Empty means no window geometry at all and counts as success, so wnd_solids is left
            // unchanged.
            Wnd_type type = info_panel.GetWindowType();
            if (type == Wnd_type.Empty) return true;
            ox = ox.Normalize();
            oy = oy.Normalize();
            oz = oz.Normalize();

            // Panel values are in metres and are converted to Revit internal units before use.
            double ww = UnitUtils.ConvertToInternalUnits(info_panel.GetB(), DisplayUnitType.DUT_METERS); //width_full
            double hw = UnitUtils.ConvertToInternalUnits(info_panel.GetH(), DisplayUnitType.DUT_METERS); //height_full
            double dw = UnitUtils.ConvertToInternalUnits(info_panel.GetD(), DisplayUnitType.DUT_METERS); //depth_full
            double th = UnitUtils.ConvertToInternalUnits(info_panel.GetTh(), DisplayUnitType.DUT_METERS);
            double bl = UnitUtils.ConvertToInternalUnits(info_panel.GetBl(), DisplayUnitType.DUT_METERS);
            double br = UnitUtils.ConvertToInternalUnits(info_panel.GetBr(), DisplayUnitType.DUT_METERS);
            double tl = UnitUtils.ConvertToInternalUnits(info_panel.GetTl(), DisplayUnitType.DUT_METERS);
            double tr = UnitUtils.ConvertToInternalUnits(info_panel.GetTr(), DisplayUnitType.DUT_METERS);
            double pl = UnitUtils.ConvertToInternalUnits(info_panel.GetPl(), DisplayUnitType.DUT_METERS);
            double pr = UnitUtils.ConvertToInternalUnits(info_panel.GetPr(), DisplayUnitType.DUT_METERS);
            double tw = UnitUtils.ConvertToInternalUnits(info_panel.GetTw(), DisplayUnitType.DUT_METERS);
            double tb = UnitUtils.ConvertToInternalUnits(info_panel.GetTb(), DisplayUnitType.DUT_METERS);
            // A zero width, height or depth is taken as not set, and the method returns false
            // without adding any faces.
            if (ww != 0 && hw != 0 && dw != 0)
            {
                // For ExitLeft the depth is negated, so the dark volume below is built on the +ox
                // side instead of the -ox side.
                if (type == Wnd_type.ExitLeft)
                    dw = -dw;

                //Дальше темный объем
                double step_x = ww * 0.5;

                XYZ step_y_oy = oy * step_x;

                double step_h = hw * 0.5;
                // The dark volume is the window opening: a ww by hw rectangle centred on
                // win_center, with corners P1 (top, +oy), P2 (bottom, +oy), P3 (bottom, -oy) and
                // P4 (top, -oy), copied dw back along -ox. Only its four side faces are added, not
                // its ends.
                XYZ MainDarkSubSolidP1 = win_center + oz * step_h + step_y_oy;
                XYZ MainDarkSubSolidP2 = MainDarkSubSolidP1.Subtract(oz * hw);
                XYZ MainDarkSubSolidP3 = MainDarkSubSolidP2.Subtract(oy * ww);
                XYZ MainDarkSubSolidP4 = MainDarkSubSolidP3 + oz * hw;
                XYZ p_others_solid_1 = MainDarkSubSolidP1.Subtract(ox * dw);
                XYZ p_others_solid_2 = MainDarkSubSolidP2.Subtract(ox * dw);
                XYZ p_others_solid_3 = MainDarkSubSolidP3.Subtract(ox * dw);
                XYZ p_others_solid_4 = MainDarkSubSolidP4.Subtract(ox * dw);

                GeomUtils.ToList(CreateRect(MainDarkSubSolidP1, MainDarkSubSolidP2, p_others_solid_2, p_others_solid_1, oy).Faces, ref wnd_solids);   //+oy
                GeomUtils.ToList(CreateRect(MainDarkSubSolidP2, MainDarkSubSolidP3, p_others_solid_3, p_others_solid_2, -oz).Faces, ref wnd_solids); //-oz
                GeomUtils.ToList(CreateRect(MainDarkSubSolidP3, MainDarkSubSolidP4, p_others_solid_4, p_others_solid_3, -oy).Faces, ref wnd_solids); //-oy
                GeomUtils.ToList(CreateRect(MainDarkSubSolidP4, MainDarkSubSolidP1, p_others_solid_1, p_others_solid_4, oz).Faces, ref wnd_solids);  //+oz

                // The exit types need only the sides of the opening, so they stop here, before any
                // outer reveals or sill.
                if (type == Wnd_type.ExitLeftRight || type == Wnd_type.ExitLeft || type == Wnd_type.ExitRight)
                {
                    return true;
                }

                //Наружный контур с откосами и подоконником
                XYZ step_outer_oy = oy * (step_x + bl);
                // The outer contour is widened by bl on the +oy side and br on the -oy side, and
                // raised th above the opening. OuterP1 is top +oy; OuterP2 and OuterP3 run down
                // the +oy side; OuterP4 and OuterP5 come back up the -oy side; OuterP6 is top -oy.
                XYZ OuterP1 = win_center + oz * (step_h + th) + step_outer_oy;
                // fullHeight spans the top band, the opening and the lower band. With th = 0.2, hw
                // = 1.5, tw = 0.3 and tb = 0.1 (metres before conversion), it is 2.0. OuterP2 is
                // 1.9 below OuterP1, OuterP3 is another 0.1 below, and OuterP6 climbs the full 2.0
                // back up from OuterP4.
                double fullHeight = th + hw + tw;
                XYZ OuterP2 = OuterP1.Subtract(oz * (fullHeight - tb));
                XYZ OuterP3 = OuterP2.Subtract(oz * tb);
                XYZ OuterP4 = OuterP3.Subtract(oy * (bl + ww + br));
                XYZ OuterP5 = OuterP4 + oz * tb;
                XYZ OuterP6 = OuterP4 + oz * fullHeight;

                // The side reveals reach pl and pr along +ox and are added only for WindowIsland.
                XYZ LeftSideP1 = OuterP1 + ox * pl;
                XYZ LeftSideP2 = OuterP2 + ox * pl;
                if (type == Wnd_type.WindowIsland)
                    GeomUtils.ToList(CreateRect(OuterP1, OuterP2, LeftSideP2, LeftSideP1, oy).Faces, ref wnd_solids);

                // The sill pieces use depth tl on the +oy side and tr on the -oy side, and are
                // skipped for WindowDependent.
                XYZ SillP1 = OuterP2 + ox * tl;
                XYZ SillP2 = OuterP3 + ox * tl;
                if (type != Wnd_type.WindowDependent)
                    GeomUtils.ToList(CreateRect(OuterP2, OuterP3, SillP2, SillP1, oy).Faces, ref wnd_solids);

                XYZ SillP3 = OuterP4 + ox * tr;
                if (type != Wnd_type.WindowDependent)
                    GeomUtils.ToList(CreateRect(OuterP3, OuterP4, SillP3, SillP2, -oz).Faces, ref wnd_solids);

                XYZ SillP4 = OuterP5 + ox * tr;
                if (type != Wnd_type.WindowDependent)
                    GeomUtils.ToList(CreateRect(OuterP4, OuterP5, SillP4, SillP3, -oy).Faces, ref wnd_solids);

                XYZ RightSideP1 = OuterP5 + ox * pr;
                XYZ RightSideP2 = OuterP6 + ox * pr;
                if (type == Wnd_type.WindowIsland)
                    GeomUtils.ToList(CreateRect(OuterP5, OuterP6, RightSideP2, RightSideP1, -oy).Faces, ref wnd_solids);

                XYZ TopP1 = OuterP6 + ox * tr;
                XYZ TopP2 = OuterP1 + ox * tl;
                // The top face, from OuterP6 to OuterP1 with depths tr and tl, is added for every
                // window type that reaches this point.
                GeomUtils.ToList(CreateRect(OuterP6, OuterP1, TopP2, TopP1, oz).Faces, ref wnd_solids);

                // SillTopP1 and SillTopP2 rise tb above SillP2 and SillP3. The face between them
                // faces +ox and closes the front of the sill.
                XYZ SillTopP1 = SillP2 + oz * tb;
                XYZ SillTopP2 = SillP3 + oz * tb;
                if (type != Wnd_type.WindowDependent)
                    GeomUtils.ToList(CreateRect(SillP2, SillP3, SillTopP2, SillTopP1, ox).Faces, ref wnd_solids);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Получает плоскость стекла окна, которая смотрит внутрь
        /// </summary>
        /// <param name="window">Окно</param>
        /// <returns>null если не нашло плоскость</returns>
        private Autodesk.Revit.DB.Plane GetPlaneOfGlassInside(Autodesk.Revit.DB.FamilyInstance window)
        {
            // Only elements of the Windows category are searched; any other element returns null.
            if (window.Category != null && window.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
            {
                Autodesk.Revit.DB.Options geoOptions = new Autodesk.Revit.DB.Options();
                List<ElementId> ListMaterials = new List<ElementId>();

                IList<Element> familyElements;
                // EditFamily opens the family as a separate document. The Revit API refuses this
                // while a transaction is open in doc, which is why GetWindowSize commits t before
                // calling here.
                Document familyDoc = doc.EditFamily(window.Symbol.Family);
                using (FilteredElementCollector vievF = new FilteredElementCollector(familyDoc))
                {
                    // Faces of family elements in category id -2000016 supply the material ids
                    // that the instance's faces are matched against below.
                    familyElements = vievF.OfCategoryId(new ElementId(-2000016)).ToElements();
                }

                foreach (Element geometryElement in familyElements)
                {
                    GeometryElement geoElement = geometryElement.get_Geometry(geoOptions);
                    foreach (GeometryObject geomObject in geoElement)
                    {
                        if (geomObject.GetType() != typeof(Autodesk.Revit.DB.Solid)) continue;
                        foreach (Autodesk.Revit.DB.Face geomFace in ((Solid)geomObject).Faces)
                        {
                            ElementId materielId = geomFace.MaterialElementId;
                            if (materielId != ElementId.InvalidElementId && !ListMaterials.Contains(materielId))
                                ListMaterials.Add(materielId);
                        }
                    }
                }
                // The family document is only read, so it is closed without saving.
                familyDoc.Close(false);

                if (ListMaterials.Count > 0)
                {
                    // The host is cast to Wall, so the window must be hosted by a wall.
                    Wall wall = (Wall)window.Host;
                    GeometryElement geomEl = window.get_Geometry(geoOptions);
                    foreach (GeometryObject geomObject in geomEl)
                    {
                        // A GeometryInstance is searched through GetInstanceGeometry, whose
                        // geometry is placed at the instance's position in the project. Bare
                        // solids are searched directly.
                        if (geomObject.GetType() == typeof(GeometryInstance))
                        {
                            GeometryInstance geometryFamily = (GeometryInstance)geomObject;
                            foreach (GeometryObject geomObjectF in geometryFamily.GetInstanceGeometry())
                            {
                                if (geomObjectF.GetType() != typeof(Solid)) continue;
                                foreach (PlanarFace vPlanarFace in ((Solid)geomObjectF).Faces.OfType<PlanarFace>())
                                {
                                    ElementId materielId = vPlanarFace.MaterialElementId;
                                    // The first planar face that has a collected material and a
                                    // normal pointing opposite the wall's orientation wins, and
                                    // its plane is returned.
                                    if (ListMaterials.Contains(materielId) && vPlanarFace.FaceNormal.IsAlmostEqualTo(wall.Orientation.Negate()))
                                        return Plane.CreateByNormalAndOrigin(vPlanarFace.FaceNormal, vPlanarFace.Origin);
                                }
                            }
                        }
                        else
                        {
                            if (geomObject.GetType() != typeof(Solid)) continue;
                            foreach (PlanarFace vPlanarFace in ((Solid)geomObject).Faces.OfType<PlanarFace>())
                            {
                                ElementId materielId = vPlanarFace.MaterialElementId;
                                if (ListMaterials.Contains(materielId) && vPlanarFace.FaceNormal.IsAlmostEqualTo(wall.Orientation.Negate()))
                                    return Plane.CreateByNormalAndOrigin(vPlanarFace.FaceNormal, vPlanarFace.Origin);
                            }
                        }
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Получает размеры окна, к которому относится выбранный фейс
        /// </summary>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="d">Depth</param>
        /// <param name="center">Center</param>
        /// <param name="this_elementFace">Фейсы окна и стены</param>
        private unsafe void GetWindowSize(double* w, double* h, double* d, ref XYZ center, ref List<PlanarFace> this_elementFace)
        {
            // Follows selectAnalyseFace.id to a DirectShape and then to its analytical parent. The
            // parent is cast to FamilyInstance and its host to Wall, so the parent must be a
            // wall-hosted family instance. Any null along the way leaves every output untouched.
            if (selectAnalyseFace != null)
            {
                ElementId directId = selectAnalyseFace.id;
                if (directId != null)
                {
                    Element directS = doc.GetElement(directId);

                    if (directS != null)
                    {
                        if (directS.GetType() == typeof(DirectShape))
                        {
                            DirectShape directShape = (DirectShape)directS;
                            ElementId parentId = AnalyticalObjectEntityManager.GetParent(directShape);
                            if (parentId != null)
                            {
                                Element parentElement = doc.GetElement(parentId);
                                if (parentElement != null)
                                {
                                    FamilyInstance windowInstance = (FamilyInstance)parentElement;
                                    Wall wall = (Wall)windowInstance.Host;
                                    FamilySymbol symbol = windowInstance.Symbol;
                                    PlanarFace counting_face = null;
                                    PlanarFace searching_face = null;
                                    // connected_face is rebuilt on every call. It holds only the
                                    // parent's faces that point along the wall orientation.
                                    selectAnalyseFace.connected_face.Clear();

                                    // Scans every building face. Faces of DirectShapes with the
                                    // same parent are collected into this_elementFace, and the
                                    // last one facing along wall.Orientation becomes
                                    // counting_face. Faces of DirectShapes whose parent is the
                                    // wall are collected too, and the last one facing either way
                                    // along the orientation becomes searching_face.
                                    for (int i = 0; i < buildingsfaces_elementid.Count; ++i)
                                    {
                                        ElementId elementid = buildingsfaces_elementid[i];
                                        Element anyBuildingElement = doc.GetElement(elementid);
                                        if (anyBuildingElement != null)
                                        {
                                            if (anyBuildingElement.GetType() == typeof(DirectShape))
                                            {
                                                ElementId anyParentId = AnalyticalObjectEntityManager.GetParent((DirectShape)anyBuildingElement);
                                                if (parentId == anyParentId)
                                                {
                                                    PlanarFace anyFace = buildingsfaces[i];
                                                    if (anyFace.FaceNormal.IsAlmostEqualTo(wall.Orientation))
                                                        counting_face = anyFace;
                                                    // The Contains check keeps this_elementFace free of
                                                    // duplicates when the same list is passed again.
                                                    if (!this_elementFace.Contains(anyFace))
                                                    {
                                                        this_elementFace.Add(anyFace);
                                                        if (anyFace.FaceNormal.IsAlmostEqualTo(wall.Orientation))
                                                            selectAnalyseFace.connected_face.Add(anyFace);
                                                    }
                                                }
                                                else if (wall.Id == anyParentId)
                                                {
                                                    PlanarFace anyFace = buildingsfaces[i];
                                                    if ((anyFace.FaceNormal.IsAlmostEqualTo(wall.Orientation) || anyFace.FaceNormal.IsAlmostEqualTo(wall.Orientation.Negate())))
                                                        searching_face = anyFace;

                                                    if (!this_elementFace.Contains(anyFace))
                                                        this_elementFace.Add(anyFace);
                                                }
                                            }
                                        }
                                    }
                                    AnalyticalObjectEntityManager.GetDoubleProperties(directShape);
                                    *w = symbol.get_Parameter(BuiltInParameter.GENERIC_WIDTH).AsDouble();
                                    *h = symbol.get_Parameter(BuiltInParameter.GENERIC_HEIGHT).AsDouble();

                                    // w and h come from the type's width and height parameters, in
                                    // internal units. The centre is the middle of the window's
                                    // bounding box in the active view, and GetDistanse receives it
                                    // by ref.
                                    BoundingBoxXYZ box = parentElement.get_BoundingBox(doc.ActiveView);
                                    center = (box.Min + box.Max) / 2;

                                    // An open t is committed here because GetPlaneOfGlassInside
                                    // calls EditFamily. Afterwards an equivalent Draw Insol
                                    // transaction, with the same failure preprocessor, is started
                                    // again; d_remember records whether that restart is needed.
                                    bool d_remember = false;
                                    if (t.HasStarted())
                                    {
                                        t.Commit();
                                        d_remember = true;
                                    }

                                    Plane glassPlane = GetPlaneOfGlassInside(windowInstance);

                                    *d = GetDistanse(searching_face, glassPlane, wall.Width, ref center);

                                    if (d_remember)
                                    {
                                        t = new Transaction(doc, "Draw Insol");
                                        FailureHandlingOptions fho = t.GetFailureHandlingOptions();
                                        fho.SetFailuresPreprocessor(new WinOffInfoFailure());
                                        t.SetFailureHandlingOptions(fho);
                                        t.Start();
                                    }

                                    // counting_face replaces the picked face, so later steps work
                                    // on the window's face that points along the wall orientation.
                                    // If no such face was found, the face becomes null.
                                    selectAnalyseFace.face = counting_face;
                                    selectAnalyseFace.point = center;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Начинает первоначальные настройки перед запуском.
        /// </summary>
        /// <param name="document">Активный документ</param>
        /// <param name="uiapp">Активное приложение</param>
        /// <param name="f">Шрифт</param>
        /// <param name="info">Панель информации</param>
        public Model(Document document, UIApplication uiapp, VFont f, InsolPanel info)
        {
            // The order matters: colours and palettes first, then fillSolids before fillFaces,
            // then draw_radius from the crop box, then a short transaction that turns off sun and
            // shadows in the active view.
            doc = document;
            this.uiapp = uiapp;
            t = null;
            font = f;
            diagrammDATA = new Dictionary<int, IDictionary<UV, double>>();

            info_panel = info;

            FilteredElementCollector collectorFillPat = new FilteredElementCollector(doc);

            // The last fill pattern whose name contains either the English or the Russian
            // solid-fill name is used. If none matches, solidFill stays null and is passed as null
            // to every colour override.
            FillPatternElement solidFill = null;
            foreach (Element pattern in collectorFillPat.OfClass(typeof(FillPatternElement)).ToElements())
            {
                FillPatternElement fillPatternElem = (FillPatternElement)pattern;
                if (fillPatternElem.Name.Contains("Solid fill") || fillPatternElem.Name.Contains("Сплошная заливка"))
                    solidFill = fillPatternElem;
            }

            // The second argument is the transparency passed to GeomUtils.CreateColorOverride: 0
            // for black and pink, 50 for most colours, and 80 for light blue.
            color_gray = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(100, 100, 100), 50, solidFill);
            color_black = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(0, 0, 0), 0, solidFill);
            color_darkgreen = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(0, 100, 0), 50, solidFill);
            color_darkred = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(100, 0, 0), 50, solidFill);
            color_blue = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(0, 0, 255), 50, solidFill);
            color_green = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(0, 255, 0), 50, solidFill);
            color_lightblue = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(0, 191, 255), 80, solidFill);
            color_pink = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(255, 0, 255), 0, solidFill);
            color_red = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(255, 0, 0), 50, solidFill);
            color_yellow = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(255, 255, 0), 50, solidFill);

            // The same colour as color_black, but a separate override with projection and cut line
            // weight 7.
            color_black_text = GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(0, 0, 0), 0, solidFill);
            color_black_text.SetProjectionLineWeight(7);
            color_black_text.SetCutLineWeight(7);

            other_colors = new Dictionary<double, OverrideGraphicSettings>();
            // other_colors is built from SCALES[0]; DrawSector looks up keys 0 to 5 in it.
            foreach (KeyValuePair<double, System.Windows.Media.Color> pair in Resourse.SCALES[0].getPallete())
            {
                System.Windows.Media.Color color = pair.Value;
                // 255 - A turns the palette alpha into the transparency passed to
                // GeomUtils.CreateColorOverride, so an opaque colour (A = 255) passes 0.
                other_colors.Add(pair.Key, GeomUtils.CreateColorOverride(new Autodesk.Revit.DB.Color(color.R, color.G, color.B), 255 - color.A, solidFill));
            }

            colorSettings = new AnalysisDisplayColorSettings();
            List<AnalysisDisplayColorEntry> colors = new List<AnalysisDisplayColorEntry>();
            // SCALES[1] feeds the analysis colour entries, and each palette key becomes the value
            // at which its colour applies.
            foreach (KeyValuePair<double, System.Windows.Media.Color> p in Resourse.SCALES[1].getPallete())
            {
                System.Windows.Media.Color c = p.Value;
                colors.Add(new AnalysisDisplayColorEntry(new Autodesk.Revit.DB.Color(c.R, c.G, c.B), p.Key));
            }

            colorSettings.SetIntermediateColors(colors);

            coloredSurfaceSettings = new AnalysisDisplayColoredSurfaceSettings();
            coloredSurfaceSettings.ShowContourLines = true;

            legendSettings = new AnalysisDisplayLegendSettings();
            // The legend has 3 steps, rounding 2.0, a height of 200 and a width of 20, but is not
            // shown. These settings reach the view only when UpdateView builds the display style.
            legendSettings.NumberOfSteps = 3;
            legendSettings.Rounding = 2.0;
            legendSettings.ScaleHeight = 200;
            legendSettings.ColorRangeWidth = 20;
            legendSettings.ShowDataDescription = false;
            legendSettings.ShowLegend = false;

            fillSolids();
            fillFaces();

            XYZ rend_min = doc.ActiveView.CropBox.Min;
            XYZ rend_max = doc.ActiveView.CropBox.Max;

            // draw_radius is half the crop box diagonal: a crop box from (0,0,0) to (60,80,0) has
            // a diagonal of 100, giving a radius of 50. The compass and marker sizes in
            // CreateCompass scale with it.
            draw_radius = rend_max.Subtract(rend_min).GetLength() * 0.5;
            if (t != null && t.HasStarted())
                t.RollBack();
            t = new Transaction(doc, "TEST");
            if (t.Start() != TransactionStatus.Started)
            {
                return;
            }
            doc.ActiveView.SunAndShadowSettings.Visible = false;
            t.Commit();

            invise_obj = new List<ElementId>();
        }

        /// <summary>
        /// Удаляет все временные объекты и диаграмму
        /// </summary>
        private void ClearAll()
        {
            // DeleteDiagramm clears displayStyle and sfm once its transaction starts, so the
            // transaction below usually only unhides the objects hidden by OnDeleteObjectsContent.
            DeleteAllTemp();
            DeleteDiagramm();
            if (t != null && t.HasStarted())
                t.RollBack();
            t = new Transaction(doc, "Clear");
            if (t.Start() == TransactionStatus.Started)
            {
                if (displayStyle != null)
                    doc.Delete(displayStyle.Id);
                if (sfm != null)
                    doc.Delete(sfm.Id);
                displayStyle = null;
                sfm = null;
                // Only ids that OnDeleteObjectsContent stored with isInvis set are unhidden;
                // elements it hid without isInvis stay hidden.
                if (invise_obj.Count > 0)
                    doc.ActiveView.UnhideElements(invise_obj);
                t.Commit();
            }
        }

        public void SelectFace()
        {
            // selectAnalyseFace is cleared first, so a pick that is not a planar face leaves it
            // null, and CreateInsolFace then returns -1.
            selectAnalyseFace = null;
            IEnumerable<Document> linkedDocs = GetLinkedDocuments();
            Selection selection = uiapp.ActiveUIDocument.Selection;
            // NoTempPickObjectFilter decides which elements can be picked. Pressing Escape makes
            // PickObject throw, and this method lets that exception pass to its caller.
            Reference reference = selection.PickObject(ObjectType.Face, new NoTempPickObjectFilter(), "Выберите грань");
            if (reference != null)
            {
                Element pickedElement = doc.GetElement(reference.ElementId);
                Type pickedType = pickedElement.GetType();
                Element element = null;
                GeometryObject geometryObject = null;
                // A pick whose element type is RevitLinkType, RevitLinkInstance or Instance is
                // resolved in the first linked document whose Title appears in the picked
                // element's name.
                if (typeof(RevitLinkType) != pickedType && typeof(RevitLinkInstance) != pickedType && typeof(Instance) != pickedType)
                {
                    element = doc.GetElement(reference.ElementId);
                    geometryObject = element.GetGeometryObjectFromReference(reference);
                }
                else
                {
                    foreach (Document linkedDoc in linkedDocs)
                    {
                        if (pickedElement.Name.Contains(linkedDoc.Title))
                        {
                            // CreateReferenceInLink turns the host reference into one that is
                            // valid inside the linked document, so the element and face are read
                            // from there.
                            Reference linkedReference = reference.CreateReferenceInLink();
                            element = linkedDoc.GetElement(linkedReference.ElementId);
                            geometryObject = element.GetGeometryObjectFromReference(linkedReference);
                            break;
                        }
                    }
                }

                if (geometryObject != null && geometryObject.GetType() == typeof(PlanarFace))
                {
                    PlanarFace geometryPlanarFace = (PlanarFace)geometryObject;

                    BoundingBoxUV boundUV = geometryPlanarFace.GetBoundingBox();
                    // The analysed point is the face evaluated at the middle of its UV bounding
                    // box.
                    XYZ faceCenter = geometryPlanarFace.Evaluate((boundUV.Min + boundUV.Max) / 2);
                    selectAnalyseFace = new SelectFacePointInfo();
                    selectAnalyseFace.face = geometryPlanarFace;
                    selectAnalyseFace.point = faceCenter;
                    // The stored id is the picked element in the host document, which is a link
                    // instance when the face is linked. SelectFacePoint instead stores the element
                    // found in the linked document.
                    selectAnalyseFace.id = pickedElement.Id;
                }
            }
        }

        public void SelectFacePoint()
        {
            selectAnalyseFace = null;
            IEnumerable<Document> linkedDocs = GetLinkedDocuments();
            Selection selection = uiapp.ActiveUIDocument.Selection;
            Reference reference = selection.PickObject(ObjectType.Face, new NoTempPickObjectFilter(), "Выберите грань");
            if (reference != null)
            {
                Element pickedElement = doc.GetElement(reference.ElementId);
                Type pickedType = pickedElement.GetType();
                Element element = null;
                GeometryObject geometryObject = null;
                if (typeof(RevitLinkType) != pickedType && typeof(RevitLinkInstance) != pickedType && typeof(Instance) != pickedType)
                {
                    element = doc.GetElement(reference.ElementId);
                    geometryObject = element.GetGeometryObjectFromReference(reference);
                }
                else
                {
                    foreach (Document linkedDoc in linkedDocs)
                    {
                        if (pickedElement.Name.Contains(linkedDoc.Title))
                        {
                            Reference linkedReference = reference.CreateReferenceInLink();
                            element = linkedDoc.GetElement(linkedReference.ElementId);
                            geometryObject = element.GetGeometryObjectFromReference(linkedReference);
                            break;
                        }
                    }
                }

                if (geometryObject != null && geometryObject.GetType() == typeof(PlanarFace))
                {
                    PlanarFace geometryPlanarFace = (PlanarFace)geometryObject;
                    // The plane through the face origin with the face normal becomes the active
                    // view's work plane, so PickPoint returns points in the face's plane.
                    Autodesk.Revit.DB.Plane plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(geometryPlanarFace.FaceNormal, geometryPlanarFace.Origin);

                    // The work-plane change is only temporary, and the transaction is rolled back
                    // after the pick.
                    t = new Transaction(doc);
                    t.Start("Temporarily set work plane to pick point in 3D");
                    SketchPlane stepSkPlane = SketchPlane.Create(doc, plane);
                    uiapp.ActiveUIDocument.ActiveView.SketchPlane = stepSkPlane;
                    uiapp.ActiveUIDocument.ActiveView.ShowActiveWorkPlane();
                    XYZ xyz = null;
                    // xyz starts as null, so the user is asked at least once, and again until
                    // GeomUtils.IsPointOnFace accepts the point.
                    // Escape ends the pick with an exception; the temporary work plane is rolled
                    // back either way.
                    try
                    {
                        while (!GeomUtils.IsPointOnFace(geometryPlanarFace, xyz))
                        {
                            xyz = uiapp.ActiveUIDocument.Selection.PickPoint(ObjectSnapTypes.WorkPlaneGrid, "Please pick a point on the plane defined by the selected face");
                        }
                    }
                    finally
                    {
                        t.RollBack();
                    }
                    selectAnalyseFace = new SelectFacePointInfo();
                    selectAnalyseFace.face = geometryPlanarFace;
                    selectAnalyseFace.point = xyz;
                    // Unlike SelectFace, this id belongs to the element that owns the face, which
                    // is in the linked document when the pick was in a link.
                    selectAnalyseFace.id = element.Id;
                }
            }
        }

        public int CreateInsolFace()
        {
            // Returns -1 when no face is selected and 0 otherwise. DrawInsol's status is only
            // passed to the panel, as the fourth value of SetInfo_Analys.
            if (selectAnalyseFace == null)
                return -1;

            Stopwatch timer = new Stopwatch();
            timer.Start();
            int status = DrawInsol();
            timer.Stop();

            info_panel.SetInfo_Analys(1, 1, 1, status);
            return 0;
        }

        /// <summary>
        /// Изменяет размер текста под текущий масштаб
        /// </summary>
        public void ChangeTextSize()
        {
            // Rebuilds every text line at the panel's font size factor inside one Draw Insol
            // transaction, then replaces textGroup. textGroup must exist, so Draw must have
            // grouped text lines beforehand.
            t = new Transaction(doc, "Draw Insol");
            FailureHandlingOptions failureHandlingOptions = t.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new
                 WinOffInfoFailure());
            t.SetFailureHandlingOptions(failureHandlingOptions);
            t.Start();

            Dictionary<ElementId, XYZ> new_text_line = new Dictionary<ElementId, XYZ>();
            double size_scale = info_panel.GetFontSizeKoef();
            // Each line is moved so that its anchor sits at the origin, scaled, and moved back, so
            // it grows or shrinks about its anchor. Example: anchor (10,0,0), a line from (10,0,0)
            // to (12,0,0) and factor 1.5 give a line from (10,0,0) to (13,0,0).
            Transform scale = Transform.Identity.ScaleBasis(size_scale);
            foreach (KeyValuePair<ElementId, XYZ> line_key in this.text_line)
            {
                Element element = doc.GetElement(line_key.Key);
                // Entries whose element is not a ModelLine are dropped from the new map.
                if (element.GetType() != typeof(ModelLine)) continue;
                ModelLine model = (ModelLine)element;

                Transform move = Transform.CreateTranslation(-line_key.Value);
                Transform back = Transform.CreateTranslation(line_key.Value);
                Autodesk.Revit.DB.Curve curve = model.GeometryCurve.CreateTransformed(move).CreateTransformed(scale);
                ElementId newLineId = CreateLine(curve.CreateTransformed(back));
                // The new line keeps the old anchor and starts from the current geometry, so
                // repeated calls compound: two calls at 1.5 give 2.25 times the first size.
                new_text_line.Add(newLineId, line_key.Value);
            }
            this.text_line = new_text_line;

            // The old group is deleted, and a new group named alviria_insolation_temp_text is made
            // from the new ids.
            doc.Delete(textGroup.Id);

            Group newTextGroup = doc.Create.NewGroup(text_line.Keys);
            this.textGroup = newTextGroup;
            newTextGroup.GroupType.Name = "alviria_insolation_temp_text";
            t.Commit();
        }

        /// <summary>
        /// Удаляет все созданные временные объекты
        /// </summary>
        public void DeleteAllTemp()
        {
            // Any transaction still open on t is rolled back first, which discards its uncommitted
            // changes.
            if (t != null && t.HasStarted())
                t.RollBack();
            t = new Transaction(doc, "Clear");
            if (t.Start() == TransactionStatus.Started)
            {
                FilteredElementCollector items = new FilteredElementCollector(doc);
                // Group types are matched by name, which catches both alviria_insolation_temp and
                // alviria_insolation_temp_text.
                using (IEnumerator<ElementId> enumerator = items.OfClass(typeof(GroupType)).ToElementIds().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ElementId item = enumerator.Current;
                        if (doc.GetElement(item) != null)
                        {
                            if (doc.GetElement(item).Name.Contains("alviria_insolation_temp"))
                            {
                                doc.Delete(item);
                            }
                        }
                    }
                }
                FilteredElementCollector items2 = new FilteredElementCollector(doc);

                // The temporary DirectShapes from CreateElement are matched by the same name test.
                using (IEnumerator<ElementId> enumerator = items2.OfClass(typeof(DirectShape)).ToElementIds().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ElementId item = enumerator.Current;
                        if (doc.GetElement(item) != null)
                        {
                            if (doc.GetElement(item).Name.Contains("alviria_insolation_temp"))
                            {
                                doc.Delete(item);
                            }
                        }
                    }
                }
                t.Commit();
                // text_line is emptied only when the transaction started, after the commit.
                if (text_line != null)
                    text_line.Clear();
            }
        }

        /// <summary>
        /// Удаляет диаграмму
        /// </summary>
        public void DeleteDiagramm()
        {
            // Removes the diagram's display style and spatial field manager in a transaction of
            // its own, then zeroes the panel's diagram and analysis info. If the transaction
            // cannot start, nothing changes.
            if (t != null && t.HasStarted())
                t.RollBack();
            t = new Transaction(doc, "Clear");
            if (t.Start() == TransactionStatus.Started)
            {
                if (displayStyle != null)
                    doc.Delete(displayStyle.Id);
                displayStyle = null;

                if (sfm != null)
                    doc.Delete(sfm.Id);
                sfm = null;

                t.Commit();

                info_panel.SetInfo_Diagramm(0, 0, 0, 0, TimeSpan.Zero, TimeSpan.Zero);
                info_panel.SetInfo_Analys(0, 0, 0, 0);
            }
        }

        public void DrawInsolFaces()
        {
            IEnumerator<int> resultEnumerator;

            int qO = 0;
            IList<PlanarFace> selFaces = null;
            // Calc type 0 takes every face, with qEl as the object count. Types 1 and 2 take the
            // faces of the picked elements, with qO counted by getSelectedFaces. Any other value
            // leaves selFaces null and qO at 0.
            switch (info_panel.GetCalcType())
            {
                //Все
                case 0:
                    qO = qEl;
                    selFaces = faces;
                    break;
                case 1:
                case 2:
                    selFaces = getSelectedFaces(ref qO);
                    break;
                default: break;
            }

            info_panel.Loading(true);

            // The view's existing spatial field manager is reused. Otherwise one is created with
            // one measurement per point, which matches the single value DrawInsol stores.
            sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.GetSpatialFieldManager(doc.ActiveView);
            if (sfm == null)
                sfm = Autodesk.Revit.DB.Analysis.SpatialFieldManager.CreateSpatialFieldManager(doc.ActiveView, 1);
            string string_resSchema = "Продолжительность инсоляции";
            // The result schema is looked up by name and the first match is reused. A new schema
            // is registered only when none exists, so repeated runs add no duplicates.
            IList<int> results = sfm.GetRegisteredResults();
            schemaIndex = -1;
            using (resultEnumerator = results.GetEnumerator())
            {
                while (resultEnumerator.MoveNext())
                {
                    int idx = resultEnumerator.Current;
                    if (sfm.GetResultSchema(idx).Name == string_resSchema)
                    {
                        schemaIndex = idx;
                        break;
                    }
                }
            }

            if (schemaIndex == -1)
            {
                // The schema wasn't found, so create a new one.
                AnalysisResultSchema resultSchema = new AnalysisResultSchema(string_resSchema, "Description");
                schemaIndex = sfm.RegisterResult(resultSchema);

            }

            ParamOfCycle par = new ParamOfCycle();
            par.sel_faces = selFaces;
            par.qO = qO;

            // The face loop runs on a background thread, so this method returns at once; faceCycle
            // reports completion to the panel.
            Thread myThread = new Thread(new ParameterizedThreadStart(faceCycle));
            myThread.IsBackground = true;
            myThread.Start(par);
        }

        public void UpdateView()
        {
            // Deletes every AnalysisDisplayStyle that carries the result schema's name, so the
            // name is free. It then creates a new style from the settings prepared in the
            // constructor and assigns it to the active view.
            Transaction pTrans = new Transaction(doc, "color change");
            pTrans.Start();

            FilteredElementCollector pDisplayStyleFilter = new FilteredElementCollector(doc);
            IEnumerator<Element> pDisplayStyleFilterIter = (pDisplayStyleFilter.OfClass(typeof(AnalysisDisplayStyle))).ToElements().GetEnumerator();

            while (pDisplayStyleFilterIter.MoveNext())
            {
                Element pCurrentElem = pDisplayStyleFilterIter.Current;
                if (pCurrentElem.Name == "Продолжительность инсоляции")
                    doc.Delete(pCurrentElem.Id);
            }

            displayStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(doc, "Продолжительность инсоляции", coloredSurfaceSettings, colorSettings, legendSettings);

            doc.ActiveView.AnalysisDisplayStyleId = displayStyle.Id;

            pTrans.Commit();
        }

        public void AddPickObjectsInSelectedObjects()
        {
            // Replaces the UI selection with the elements of pickedRefSelectedElements, which must
            // not be null.
            Selection s_element = uiapp.ActiveUIDocument.Selection;
            List<Autodesk.Revit.DB.ElementId> idlist = new List<Autodesk.Revit.DB.ElementId>();

            foreach (Autodesk.Revit.DB.Reference r in this.pickedRefSelectedElements)
                idlist.Add(r.ElementId);

            s_element.SetElementIds(idlist);
        }

        public IList<PlanarFace> getSelectedFaces(ref int qO)
        {
            // qO is reset to 0 and then counts solids that have at least one face in the picked
            // elements. A direct face pick adds its face but does not raise qO.
            qO = 0;
            if (pickedRefSelectedElements == null)
                return new List<PlanarFace>();
            List<PlanarFace> Selected_Faces = new List<PlanarFace>();
            foreach (Autodesk.Revit.DB.Reference r in pickedRefSelectedElements)
            {
                Element E_element = doc.GetElement(r.ElementId);
                // A reference that yields a PlanarFace is used directly; for any other result, the
                // element's own geometry is walked instead.
                GeometryObject geo_element = E_element.GetGeometryObjectFromReference(r);

                if (geo_element.GetType() == typeof(PlanarFace))
                {
                    PlanarFace planar_Face = (PlanarFace)geo_element;
                    if (planar_Face == null)
                        continue;
                    // Only faces found in faces are returned, so the result lines up with
                    // faces_elementid for faceCycle; no duplicate check is made.
                    int index = faces.IndexOf(planar_Face);
                    if (index >= 0)
                        Selected_Faces.Add(faces[index]);
                }
                else
                {
                    Autodesk.Revit.DB.Options opt = new Autodesk.Revit.DB.Options();
                    opt.ComputeReferences = true;

                    GeometryElement geometryElement = E_element.get_Geometry(opt);
                    if (geometryElement == null)
                        continue;

                    foreach (GeometryObject geometryObject in geometryElement)
                    {
                        // A bare planar face in the element geometry is added only if it is an
                        // item of faces, like the faces of solids.
                        if (geometryObject.GetType() == typeof(PlanarFace))
                        {
                            PlanarFace planar = (PlanarFace)geometryObject;
                            if (faces.IndexOf(planar) >= 0)
                                Selected_Faces.Add(planar);
                            continue;
                        }

                        if (geometryObject.GetType() != typeof(Solid))
                            continue;

                        Solid geomSolid = geometryObject as Solid;
                        if (null == geomSolid)
                            continue;
                        if (geomSolid.Faces.Size > 0)
                            ++qO;

                        foreach (Face geomFace in geomSolid.Faces)
                        {
                            if (geomFace.GetType() != typeof(PlanarFace))
                                continue;
                            PlanarFace geomPlanarFace = (PlanarFace)geomFace;
                            int index = faces.IndexOf(geomPlanarFace);
                            if (index >= 0)
                                Selected_Faces.Add(faces[index]);
                        }
                    }
                }
            }
            return Selected_Faces;
        }

        //зачистить выбранные элементы
        public void ClearSelectedElements()
        {
            // Forgets the stored picks and empties the UI selection, after which getSelectedFaces
            // returns an empty list.
            if (pickedRefSelectedElements != null)
            {
                pickedRefSelectedElements.Clear();
                pickedRefSelectedElements = null;
            }

            Selection s_element = uiapp.ActiveUIDocument.Selection;
            List<Autodesk.Revit.DB.ElementId> idlist = new List<Autodesk.Revit.DB.ElementId>();
            s_element.SetElementIds(idlist);
        }

        //запись выбранных элементов в переменную
        public void OnDeleteObjectsContent(bool isInvis)
        {
            IList<Reference> pickedRef = null;
            List<ElementId> id_remember = null;
            IEnumerator<Reference> enumer = null;
            Reference reference = null;
            Selection selection = uiapp.ActiveUIDocument.Selection;
            // With calc type 2, every call starts from an empty list. Otherwise the existing list
            // is passed to PickObjects as the preselection.
            if (pickedRefSelectedElements == null || info_panel.GetCalcType() == 2)
                pickedRefSelectedElements = new List<Reference>();
            try
            {
                // Escape raises OperationCanceledException, which is caught below, so nothing is
                // hidden.
                pickedRef = selection.PickObjects(ObjectType.Element, new NoTempPickObjectFilter(), "Выберите объекты", pickedRefSelectedElements);
                id_remember = new List<ElementId>();
                using (enumer = pickedRef.GetEnumerator())
                {
                    while (enumer.MoveNext())
                    {
                        reference = enumer.Current;
                        Element element = doc.GetElement(reference.ElementId);
                        View aview = doc.ActiveView;
                        // Only elements that can be hidden in the active view are collected.
                        if (element.CanBeHidden(aview))
                            id_remember.Add(reference.ElementId);
                    }
                }

                t = new Transaction(doc, "SaveEntity");

                if (t.Start() != TransactionStatus.Started)
                    return;
                // The collected elements are hidden only in the active view.
                doc.ActiveView.HideElements(id_remember);
                t.Commit();
                // Only when isInvis is set are the ids remembered in invise_obj, so that ClearAll
                // unhides them on disposal.
                if (isInvis) invise_obj.AddRange(id_remember);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
            catch (Exception) { }
            // Runs after every outcome, including a cancelled pick, except a transaction that
            // fails to start; it re-enables the panel's controls.
            info_panel.EnabledControls_BlockAll(true);
        }

        /// <summary>
        /// Количество точек сетки на выбранных фейсах
        /// </summary>
        /// <param name="dist">Шаг сетки в метрах</param>
        /// <param name="selectFaces">Фейсы для расчета</param>
        /// <returns>Получить количество точек</returns>
        public int GetQGreedPoints(double dist, IList<PlanarFace> selectFaces)
        {
            int q = 0;

            // dist is given in metres and converted to internal units; the grid then steps by it
            // in the face's UV parameters.
            dist = UnitUtils.ConvertToInternalUnits(dist, DisplayUnitType.DUT_METERS);

            Wnd_type win_type = info_panel.GetWindowType();
            foreach (PlanarFace geom in selectFaces)
            {
                XYZ face_normal = geom.FaceNormal;
                XYZ xyz = new XYZ(geom.FaceNormal.X, geom.FaceNormal.Y, 0.0);
                // angle lies between the normal and its horizontal projection, so it is the
                // normal's tilt from horizontal, 0 for a vertical wall. Horizontal faces are
                // flagged by isHorizontal, because their projection is the zero vector.
                double angle = face_normal.AngleTo(xyz);
                bool isHorizontal = geom.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ) || geom.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate());
                // ExitLeft drops near-vertical faces (tilt under 0.0349066 rad) and keeps the
                // rest. Empty and ExitLeftRight keep every face. All other types keep only
                // near-vertical, non-horizontal faces.
                if (win_type == Wnd_type.ExitLeft)
                {
                    if (!isHorizontal && angle < 0.0349066)
                        continue;
                }
                else if (win_type != Wnd_type.Empty && win_type != Wnd_type.ExitLeftRight)
                {
                    if (isHorizontal || angle >= 0.0349066)
                        continue;
                }

                double min_edge = UnitUtils.ConvertToInternalUnits(info_panel.GetMinEdge(), DisplayUnitType.DUT_METERS);

                // Faces smaller than a min_edge square are skipped; a min_edge of 0.5 m needs at
                // least 0.25 m², compared in internal units.
                if (geom.Area < min_edge * min_edge)
                    continue;
                BoundingBoxUV Box = geom.GetBoundingBox();
                // Each axis steps by dist. When the next step would pass the box maximum, it lands
                // exactly on the maximum once. With U from 0 to 5 and dist 2, pos_u takes 0, 2, 4
                // and 5.
                for (double pos_u = Box.Min.U; pos_u <= Box.Max.U; )
                {
                    for (double pos_v = Box.Min.V; pos_v <= Box.Max.V; )
                    {
                        // Points outside the face are not counted, and they advance by a plain
                        // step without the snap to the maximum.
                        if (!geom.IsInside(new UV(pos_u, pos_v)))
                        {
                            pos_v += dist;
                            continue;
                        }
                        ++q;
                        if (pos_v < Box.Max.V && pos_v + dist > Box.Max.V)
                            pos_v = Box.Max.V;
                        else
                            pos_v += dist;
                    }
                    if (pos_u < Box.Max.U && pos_u + dist > Box.Max.U)
                        pos_u = Box.Max.U;
                    else
                        pos_u += dist;
                }
            }
            return q;
        }

        public void PropertyPrediction()
        {
            // This local list hides the faces field inside the method. Case 0 copies the field
            // into it; every other calc type uses the picked faces.
            IList<PlanarFace> faces;
            switch (info_panel.GetCalcType())
            {
                case 0:
                    faces = this.faces;
                    break;
                default:
                    int e = 0;
                    faces = getSelectedFaces(ref e);
                    break;
            }

            if (faces == null || faces.Count <= 0)
                return;

            //Фактическое время
            TimeSpan time = info_panel.GetTimeWorking();
            double qActualMilliseconds;

            qActualMilliseconds = time.TotalMilliseconds;

            int qLines = CalcQLines();
            // qMillisecondsTranspose is the measured time per unit of COMPCHARACTER × CalcQLines,
            // the same product that TimePrediction multiplies by the grid point count.
            double qMillisecondsTranspose = qActualMilliseconds / (COMPCHARACTER * qLines);

            //количество точек при шаге 2
            double qUserDistance = GetQGreedPoints(2, faces);

            // The new step is the step-2 point count times 2, divided by that rate, rounded to one
            // decimal and floored at 0.1. Example: 50 points at a rate of 100 give 50 × 2 / 100 =
            // 1.0.
            double value = Math.Round(qUserDistance * 2 / qMillisecondsTranspose, 1);
            if (value < 0.1)
                value = 0.1;

            info_panel.SetGreedStep(value);
        }

        public void TimePrediction()
        {
            // Rebuilds the building and analysis face lists first, in the order fillFaces needs,
            // so the estimate reflects the current view.
            fillSolids();
            fillFaces();
            DirectShapeHelper directShapeHelper = new DirectShapeHelper(doc);
            IList<PlanarFace> calcul_face;
            // The envelope is the element behind the view's parent view id. Its name and the
            // view's creation stamp go to the panel, with an empty name when there is no envelope.
            Element envelope = doc.GetElement(AnalyticalViewEntityManager.GetParentViewId(doc.ActiveView));

            string creationDateTime = AnalyticalViewEntityManager.GetCreationDateTime(doc.ActiveView);
            string str = "";
            if (envelope != null)
                str = envelope.Name;
            info_panel.UpdateModelInfo(str, creationDateTime);

            info_panel.SetTime(TimeSpan.Zero, 0);
            int qO = 0;

            double value = info_panel.GetGreedStep();
            if (info_panel.GetCalcType() == 0)
                calcul_face = faces;
            else
                calcul_face = getSelectedFaces(ref qO);

            int q_lines = CalcQLines();
            // q_lines / 300 is integer division: 650 lines give 2, and fewer than 300 lines give
            // 0, so rays is 0 then.
            int rays = GetQGreedPoints(value, faces) * (q_lines / 300);

            // The scene info always uses all faces, whatever the calc type.
            info_panel.SetInfo_Scene(qEl, faces.Count, rays);

            if (calcul_face == null)
                calcul_face = new List<PlanarFace>();
            int result = GetQGreedPoints(value, calcul_face);

            // The predicted time is COMPCHARACTER × line count × points on the chosen faces,
            // rounded up to whole milliseconds.
            double predictedMilliseconds = Math.Ceiling(COMPCHARACTER * q_lines * result);

            info_panel.SetTime(TimeSpan.FromMilliseconds(predictedMilliseconds), 0);
        }

        public void SaveDiagrammData()
        {
            // Captures the panel settings and diagrammDATA in one entity before the transaction.
            // The window values are stored in a fixed order, which OpenDiagrammData reads back by
            // index.
            InsolParam param = new InsolParam();
            DirectShapeHelper dsh = new DirectShapeHelper(doc);
            param.date = info_panel.GetDate();
            param.font_size = info_panel.GetFontSize();
            param.min_edge = info_panel.GetMinEdge();
            param.param_wnd.Add(info_panel.GetB());
            param.param_wnd.Add(info_panel.GetH());
            param.param_wnd.Add(info_panel.GetD());
            param.param_wnd.Add(info_panel.GetTh());
            param.param_wnd.Add(info_panel.GetBl());
            param.param_wnd.Add(info_panel.GetBr());
            param.param_wnd.Add(info_panel.GetTl());
            param.param_wnd.Add(info_panel.GetTr());
            param.param_wnd.Add(info_panel.GetPl());
            param.param_wnd.Add(info_panel.GetPr());
            param.param_wnd.Add(info_panel.GetTw());
            param.param_wnd.Add(info_panel.GetTb());
            param.step_grid = info_panel.GetGreedStep();
            param.type_calc = info_panel.GetCalcType();
            param.type_norm = 0;
            param.type_val = info_panel.GetValueType();
            param.type_wnd = (int)info_panel.GetWindowType();
            Entity entity = dsh.CreateIncolationValueData(param, diagrammDATA);

            t = new Transaction(doc, "SaveEntity");
            if (t.Start() != TransactionStatus.Started)
                return;
            // The entities of both schemas are removed from the view before the new entity is set,
            // so only the latest save remains.
            View view = doc.ActiveView;
            view.DeleteEntity(dsh.GetInsolationValueDataSchema());
            view.DeleteEntity(dsh.GetInsolationDataSchema());
            view.SetEntity(entity);
            t.Commit();
        }

        public void DeleteDiagrammData()
        {
            // Removes both stored entities from the active view; the drawn diagram itself is left
            // in place.
            DirectShapeHelper dsh = new DirectShapeHelper(doc);

            t = new Transaction(doc, "SaveEntity");
            if (t.Start() != TransactionStatus.Started)
                return;
            View view = doc.ActiveView;
            view.DeleteEntity(dsh.GetInsolationValueDataSchema());
            view.DeleteEntity(dsh.GetInsolationDataSchema());
            t.Commit();
        }

        public void OpenDiagrammData()
        {
            InsolParam param = new InsolParam();
            DirectShapeHelper dsh = new DirectShapeHelper(doc);
            View activeView = doc.ActiveView;

            // diagrammDATA and param are filled from the entity of the view's insolation data
            // schema.
            diagrammDATA = new Dictionary<int, IDictionary<UV, double>>();
            dsh.GetIncolationValueData(activeView.GetEntity(dsh.GetInsolationDataSchema()), param, diagrammDATA);

            // The old diagram is removed, and a new spatial field manager with one measurement is
            // created for the active view.
            DeleteDiagramm();
            sfm = SpatialFieldManager.CreateSpatialFieldManager(doc.ActiveView, 1);

            string string_resSchema = "Продолжительность инсоляции";
            IList<int> results = sfm.GetRegisteredResults();
            schemaIndex = -1;
            IEnumerator<int> resultEnumerator;
            using (resultEnumerator = results.GetEnumerator())
            {
                while (resultEnumerator.MoveNext())
                {
                    int idx = resultEnumerator.Current;
                    if (sfm.GetResultSchema(idx).Name == string_resSchema)
                    {
                        schemaIndex = idx;
                        break;
                    }
                }
            }

            if (schemaIndex == -1)
            {
                // The schema wasn't found, so create a new one.
                AnalysisResultSchema resultSchema = new AnalysisResultSchema(string_resSchema, "Description");
                schemaIndex = sfm.RegisterResult(resultSchema);

            }

            // Each stored key is used as an index into faces, so faces must be in the same order
            // as when the data was saved; fillFaces builds that order from the active view's
            // elements.
            foreach (KeyValuePair<int, IDictionary<UV, double>> faceValues in diagrammDATA)
                DrawInsol(faces[faceValues.Key], faceValues.Value);
            info_panel.SetDate(param.date);
            info_panel.SetWindowType((Wnd_type)param.type_wnd);
            info_panel.SetFontSize(param.font_size);
            info_panel.SetMinEdge(param.min_edge);
            // Indices follow the write order in SaveDiagrammData, from 0 for B to 11 for Tb.
            info_panel.SetB(param.param_wnd[0]);
            info_panel.SetH(param.param_wnd[1]);
            info_panel.SetD(param.param_wnd[2]);
            info_panel.SetTh(param.param_wnd[3]);
            info_panel.SetBl(param.param_wnd[4]);
            info_panel.SetBr(param.param_wnd[5]);
            info_panel.SetTl(param.param_wnd[6]);
            info_panel.SetTr(param.param_wnd[7]);
            info_panel.SetPl(param.param_wnd[8]);
            info_panel.SetPr(param.param_wnd[9]);
            info_panel.SetTw(param.param_wnd[10]);
            info_panel.SetTb(param.param_wnd[11]);
            info_panel.SetCalcType(param.type_calc);
            info_panel.SetGreedStep(param.step_grid);
            info_panel.SetValueType(param.type_val);

            // The display style is rebuilt last, after the values are back in sfm.
            UpdateView();
        }

        public bool IsEntity()
        {
            // True only when the active view holds a valid entity of the insolation data schema,
            // the one OpenDiagrammData reads.
            DirectShapeHelper dsh = new DirectShapeHelper(doc);
            Entity entity = doc.ActiveView.GetEntity(dsh.GetInsolationDataSchema());
            return entity != null && entity.IsValid();
        }

        //выключение
        protected virtual void Dispose(bool isDisposing)
        {
            // Only an explicit Dispose clears the document objects; with isDisposing false,
            // nothing is done.
            if (isDisposing)
            {
                ClearAll();
            }
        }

        public void Dispose()
        {
            Dispose(isDisposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
