using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ZenveRix
{
    /// <summary>
    /// Расчет инсоляции: солнце, лучи, сектора диаграммы в точке и значения на сетке грани
    /// </summary>
    partial class Model
    {
        /// <summary>
        /// Шаг по времени, секунды (один луч на точку за шаг)
        /// </summary>
        private const double SUN_STEP = 60.0;

        /// <summary>
        /// Отступ начала луча от грани, футы
        /// </summary>
        private const double RAY_OFFSET = 0.01;

        /// <summary>
        /// Направления на солнце для даты панели и широты вида: north +Y, east +X, up +Z.
        /// </summary>
        /// <param name="sunrise">Солнечное время восхода (полдень 12:00)</param>
        /// <returns>Шаг i начинается в sunrise + i * SUN_STEP; последний вектор - конец последнего шага</returns>
        private List<XYZ> GetSunDirections(out DateTime sunrise)
        {
            DateTime date = info_panel.GetDate().Date;
            double latitude = doc.ActiveView.SunAndShadowSettings.Latitude;
            // Склонение солнца по дню года (формула Купера)
            double declination = 23.45 * Math.PI / 180.0 * Math.Sin(2.0 * Math.PI * (284 + date.DayOfYear) / 365.0);
            // Часовой угол восхода: cos w0 = -tg(широта) * tg(склонение); вне [-1, 1] - полярный
            // день (w0 = pi) или полярная ночь (w0 = 0, шагов нет).
            double cosW0 = -Math.Tan(latitude) * Math.Tan(declination);
            double w0 = Math.Acos(Math.Max(-1.0, Math.Min(1.0, cosW0)));
            // The hour angle turns 2*pi in 86400 s.
            double dayLength = w0 / Math.PI * 86400.0;
            int steps = (int)(dayLength / SUN_STEP);
            sunrise = date.AddSeconds(43200.0 - dayLength / 2.0);

            double sinD = Math.Sin(declination), cosD = Math.Cos(declination);
            double sinL = Math.Sin(latitude), cosL = Math.Cos(latitude);
            List<XYZ> result = new List<XYZ>();
            for (int i = 0; i <= steps; ++i)
            {
                // Hour angle from -w0 (sunrise) to +w0 (sunset); negative in the morning, when the
                // sun is in the east.
                double w = -w0 + i * SUN_STEP * 2.0 * Math.PI / 86400.0;
                double east = -cosD * Math.Sin(w);
                double north = cosL * sinD - sinL * cosD * Math.Cos(w);
                double up = sinL * sinD + cosL * cosD * Math.Cos(w);
                result.Add(new XYZ(east, north, up));
            }
            return result;
        }

        /// <summary>
        /// Количество шагов (лучей на точку) с восхода до заката
        /// </summary>
        public int CalcQLines()
        {
            DateTime sunrise;
            return GetSunDirections(out sunrise).Count - 1;
        }

        /// <summary>
        /// Состояние точки на каждом шаге: Sun - освещена, TempTime - луч перекрыт,
        /// BackHome - солнце за гранью
        /// </summary>
        /// <param name="point">Точка</param>
        /// <param name="normal">Нормаль грани точки</param>
        /// <param name="sun">Направления на солнце</param>
        /// <param name="obstacles">Грани зданий без своей грани</param>
        /// <param name="wnd_solids">Грани откосов окна</param>
        /// <param name="rays">Счетчик пущенных лучей</param>
        private List<SectorType> GetSunStates(XYZ point, XYZ normal, List<XYZ> sun, List<PlanarFace> obstacles, List<PlanarFace> wnd_solids, ref int rays)
        {
            List<SectorType> states = new List<SectorType>();
            XYZ start = point + normal * RAY_OFFSET;
            for (int i = 0; i < sun.Count - 1; ++i)
            {
                if (sun[i].DotProduct(normal) <= 0)
                {
                    states.Add(SectorType.BackHome);
                    continue;
                }
                Line ray = Line.CreateBound(start, start + sun[i] * draw_radius * 2);
                ++rays;
                if (isX(ray, obstacles) || isX(ray, wnd_solids))
                    states.Add(SectorType.TempTime);
                else
                    states.Add(SectorType.Sun);
            }
            return states;
        }

        /// <summary>
        /// Инсоляция в минутах по типу значения панели: 0 - всего, 1 - самый длинный непрерывный период
        /// </summary>
        private double GetInsolMinutes(List<SectorType> states)
        {
            int total = 0, run = 0, longest = 0;
            foreach (SectorType state in states)
            {
                if (state == SectorType.Sun)
                {
                    ++total;
                    ++run;
                    if (run > longest)
                        longest = run;
                }
                else
                    run = 0;
            }
            int steps = info_panel.GetValueType() == 1 ? longest : total;
            return steps * SUN_STEP / 60.0;
        }

        /// <summary>
        /// Грани зданий, которые могут затенить точку грани face
        /// </summary>
        /// <param name="face">Своя грань</param>
        /// <param name="elementFaces">Грани окна и его стены (их заменяют откосы)</param>
        private List<PlanarFace> GetObstacles(PlanarFace face, List<PlanarFace> elementFaces)
        {
            List<PlanarFace> obstacles = new List<PlanarFace>();
            foreach (PlanarFace f in buildingsfaces)
            {
                if (!f.Equals(face) && !elementFaces.Contains(f))
                    obstacles.Add(f);
            }
            return obstacles;
        }

        /// <summary>
        /// Строит откосы окна с центром center на грани и возвращает точку стекла
        /// </summary>
        /// <param name="face">Грань</param>
        /// <param name="center">Центр окна на плоскости грани</param>
        /// <param name="wnd_solids">Сюда добавляются грани откосов</param>
        /// <param name="isDraw">Передается в DrawWnd</param>
        /// <returns>Центр окна, сдвинутый на глубину откоса (для Empty и без размеров - сам центр)</returns>
        private XYZ GetGlassPoint(PlanarFace face, XYZ center, List<PlanarFace> wnd_solids, bool isDraw)
        {
            // ox - нормаль грани, oy - горизонталь вдоль грани, oz - вверх по грани
            XYZ ox = face.FaceNormal;
            XYZ oy = XYZ.BasisZ.CrossProduct(ox);
            // A horizontal face has no horizontal direction of its own; its X vector stands in.
            if (oy.GetLength() < 1e-9)
                oy = face.XVector;
            oy = oy.Normalize();
            XYZ oz = ox.CrossProduct(oy);
            Wnd_type type = info_panel.GetWindowType();
            if (!DrawWnd(center, ox, oy, oz, wnd_solids, isDraw) || type == Wnd_type.Empty)
                return center;
            // DrawWnd builds the opening from the face plane to the depth D (the other way for
            // ExitLeft); the glass sits at its far end.
            double dw = UnitUtils.ConvertToInternalUnits(info_panel.GetD(), DisplayUnitType.DUT_METERS);
            if (type == Wnd_type.ExitLeft)
                dw = -dw;
            return center - ox * dw;
        }

        /// <summary>
        /// Выбранная грань принадлежит аналитическому окну (форма, родитель которой - окно в стене)
        /// </summary>
        private bool IsAnalyticalWindow(ElementId id)
        {
            DirectShape shape = id == null ? null : doc.GetElement(id) as DirectShape;
            if (shape == null)
                return false;
            ElementId parentId = AnalyticalObjectEntityManager.GetParent(shape);
            FamilyInstance window = parentId == null ? null : doc.GetElement(parentId) as FamilyInstance;
            return window != null && window.Host is Wall;
        }

        /// <summary>
        /// Диаграмма солнца в выбранной точке: компас, оси грани и сектора по времени
        /// </summary>
        /// <returns>Инсоляция точки в минутах</returns>
        public int DrawInsol()
        {
            if (BeforeDrawInsol() != 0)
                return 0;

            PlanarFace pickedFace = selectAnalyseFace.face;
            List<PlanarFace> elementFaces = new List<PlanarFace>();
            if (IsAnalyticalWindow(selectAnalyseFace.id))
            {
                double w = 0, h = 0, d = 0;
                XYZ center = selectAnalyseFace.point;
                unsafe
                {
                    // Sets the window face and its centre on the wall face in selectAnalyseFace.
                    GetWindowSize(&w, &h, &d, ref center, ref elementFaces);
                }
                if (selectAnalyseFace.face == null)
                    selectAnalyseFace.face = pickedFace;
                // DrawWnd reads the sizes from the panel, so the window's own sizes go there.
                info_panel.SetB(UnitUtils.ConvertFromInternalUnits(w, DisplayUnitType.DUT_METERS));
                info_panel.SetH(UnitUtils.ConvertFromInternalUnits(h, DisplayUnitType.DUT_METERS));
                info_panel.SetD(UnitUtils.ConvertFromInternalUnits(d, DisplayUnitType.DUT_METERS));
            }

            PlanarFace face = selectAnalyseFace.face;
            List<PlanarFace> wnd_solids = new List<PlanarFace>();
            XYZ point = GetGlassPoint(face, selectAnalyseFace.point, wnd_solids, true);

            DateTime sunrise;
            List<XYZ> sun = GetSunDirections(out sunrise);
            int rays = 0;
            List<SectorType> states = GetSunStates(point, face.FaceNormal, sun, GetObstacles(face, elementFaces), wnd_solids, ref rays);

            List<ElementId> ids = new List<ElementId>();
            ids.AddRange(CreateCompass());
            ids.AddRange(CreateCoord());

            // Один сектор на серию шагов одного состояния; точки дуги на 0.9 радиуса компаса
            XYZ offset = selectAnalyseFace.point;
            double radius = draw_radius * 0.9;
            List<Sector> sectors = new List<Sector>();
            Sector longest = null;
            for (int i = 0; i < states.Count; )
            {
                SectorType type = states[i];
                DateTime startTime = sunrise.AddSeconds(i * SUN_STEP);
                Sector sector = new Sector(startTime, offset + sun[i] * radius, type);
                sector.startStr = startTime.ToString("HH:mm");
                int j = i + 1;
                for (; j < states.Count && states[j] == type; ++j)
                    sector.Add(offset + sun[j] * radius, SUN_STEP);
                // The sector ends where the next one starts (sun has one direction more than
                // states).
                DateTime endTime = sunrise.AddSeconds(j * SUN_STEP);
                sector.End(endTime, offset + sun[j] * radius);
                sector.endStr = endTime.ToString("HH:mm");
                sectors.Add(sector);
                if (type == SectorType.Sun && (longest == null || sector.GetLength() > longest.GetLength()))
                    longest = sector;
                i = j;
            }

            // Время конца пишется только у последнего сектора: у остальных его пишет следующий
            for (int i = 0; i < sectors.Count; ++i)
            {
                Sector sector = sectors[i];
                ids.AddRange(DrawSector(offset, sector, i == sectors.Count - 1, sector == longest, sector.GetLength() >= TimeSpan.FromHours(1)));
            }

            Draw(ids);
            AfterDrawInsol();
            return (int)GetInsolMinutes(states);
        }

        /// <summary>
        /// Считает инсоляцию на сетке грани selectAnalyseFace.face (для faceCycle)
        /// </summary>
        public void CalcOneFace()
        {
            try
            {
                PlanarFace face = selectAnalyseFace.face;
                double step = info_panel.GetGreedStep();
                // The filters of GetQGreedPoints (window type, minimal area) decide whether the
                // face is calculated at all.
                if (GetQGreedPoints(step, new List<PlanarFace> { face }) == 0)
                    return;

                double dist = UnitUtils.ConvertToInternalUnits(step, DisplayUnitType.DUT_METERS);
                DateTime sunrise;
                List<XYZ> sun = GetSunDirections(out sunrise);
                List<PlanarFace> obstacles = GetObstacles(face, new List<PlanarFace>());
                IDictionary<UV, double> values = new Dictionary<UV, double>();
                int rays = 0;

                // Та же сетка, что в GetQGreedPoints: шаг dist, последний шаг прижат к краю
                BoundingBoxUV Box = face.GetBoundingBox();
                for (double pos_u = Box.Min.U; pos_u <= Box.Max.U; )
                {
                    for (double pos_v = Box.Min.V; pos_v <= Box.Max.V; )
                    {
                        UV uv = new UV(pos_u, pos_v);
                        if (!face.IsInside(uv))
                        {
                            pos_v += dist;
                            continue;
                        }
                        List<PlanarFace> wnd_solids = new List<PlanarFace>();
                        XYZ point = GetGlassPoint(face, face.Evaluate(uv), wnd_solids, false);
                        List<SectorType> states = GetSunStates(point, face.FaceNormal, sun, obstacles, wnd_solids, ref rays);
                        // Значение в часах
                        values.Add(uv, GetInsolMinutes(states) / 60.0);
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

                DrawInsol(face, values);
                diagrammDATA[faces.IndexOf(face)] = values;
                qPoints += values.Count;
                qRays += rays;
            }
            finally
            {
                // faceCycle waits for this flag before it hands over the next face.
                RayTrace2IsDone = true;
            }
        }

        /// <summary>
        /// Замер скорости: миллисекунды на одну проверку луча по граням зданий
        /// </summary>
        public void TestComputerCharacteristics()
        {
            const int qTestRays = 50;
            Stopwatch timer = new Stopwatch();
            for (int i = 0; i < qTestRays; ++i)
            {
                // Rays fan out around the analysed faces, tilted 30 degrees up like a daytime sun.
                double angle = 2.0 * Math.PI * i / qTestRays;
                XYZ dir = new XYZ(Math.Cos(angle), Math.Sin(angle), Math.Tan(Math.PI / 6.0)).Normalize();
                XYZ origin = faces.Count > 0 ? faces[i % faces.Count].Origin : XYZ.Zero;
                XYZ start = origin + dir * RAY_OFFSET;
                Line ray = Line.CreateBound(start, start + dir * draw_radius * 2);
                timer.Start();
                isX(ray, buildingsfaces);
                timer.Stop();
            }
            COMPCHARACTER = timer.Elapsed.TotalMilliseconds / qTestRays;
        }

        /// <summary>
        /// Выбор объектов (граней при типе расчета 2) для расчета диаграммы
        /// </summary>
        public void OnClickSelectObjectsContent()
        {
            Selection selection = uiapp.ActiveUIDocument.Selection;
            ObjectType objectType = info_panel.GetCalcType() == 2 ? ObjectType.Face : ObjectType.Element;
            if (pickedRefSelectedElements == null)
                pickedRefSelectedElements = new List<Reference>();
            try
            {
                // Earlier picks are preselected, so picks add up until the selection is reset.
                pickedRefSelectedElements = selection.PickObjects(objectType, new NoTempPickObjectFilter(), "Выберите объекты", pickedRefSelectedElements);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
            AddPickObjectsInSelectedObjects();
        }

        /// <summary>
        /// Пишет текст линиями модели по штрихам шрифта
        /// </summary>
        /// <param name="position">Начало текста и опорная точка для ChangeTextSize</param>
        /// <param name="direction">Направление строки</param>
        /// <param name="up">Верх символов</param>
        /// <param name="text">Текст</param>
        /// <param name="size">Множитель высоты к размеру шрифта панели</param>
        private void AddNewTextNote(XYZ position, XYZ direction, XYZ up, string text, int size)
        {
            XYZ dx = direction.Normalize();
            // Верх делается перпендикулярным строке
            XYZ dy = (up - dx * up.DotProduct(dx)).Normalize();
            double height = info_panel.GetFontSize() * size;
            double x = 0.0;
            foreach (char c in text)
            {
                double width;
                List<UV> strokes = font.GetSymbolLines(c, height, new UV(x, 0.0), out width);
                for (int i = 0; i + 1 < strokes.Count; i += 2)
                {
                    XYZ p0 = position + dx * strokes[i].U + dy * strokes[i].V;
                    XYZ p1 = position + dx * strokes[i + 1].U + dy * strokes[i + 1].V;
                    ElementId id = CreateLine(Line.CreateBound(p0, p1));
                    doc.ActiveView.SetElementOverrides(id, color_black_text);
                    text_line.Add(id, position);
                }
                x += width;
            }
        }

        /// <summary>
        /// Тонкий объем четырехугольника p1-p2-p3-p4, выдавленный по dir
        /// </summary>
        private Solid CreateRect(XYZ p1, XYZ p2, XYZ p3, XYZ p4, XYZ dir)
        {
            List<Curve> list = new List<Curve>();
            list.Add(Line.CreateBound(p1, p2));
            list.Add(Line.CreateBound(p2, p3));
            list.Add(Line.CreateBound(p3, p4));
            list.Add(Line.CreateBound(p4, p1));
            List<CurveLoop> loops = new List<CurveLoop>();
            loops.Add(CurveLoop.Create(list));
            return GeometryCreationUtilities.CreateExtrusionGeometry(loops, dir.Normalize(), 0.001);
        }

        /// <summary>
        /// Глубина окна от грани стены до плоскости стекла
        /// </summary>
        /// <param name="wallFace">Грань стены</param>
        /// <param name="glassPlane">Плоскость стекла или null</param>
        /// <param name="wallWidth">Толщина стены (если глубину не найти)</param>
        /// <param name="center">Центр окна, переносится на плоскость грани стены</param>
        private double GetDistanse(PlanarFace wallFace, Plane glassPlane, double wallWidth, ref XYZ center)
        {
            if (wallFace == null)
                return wallWidth;
            XYZ normal = wallFace.FaceNormal;
            // A line through the centre along the wall normal, long enough to reach both planes.
            double half = wallWidth + draw_radius;
            Line line = Line.CreateBound(center + normal * half, center - normal * half);
            XYZ onWall;
            XYZ onGlass = null;
            unsafe
            {
                double parameter;
                onWall = LinePlaneIntersection(line, Plane.CreateByNormalAndOrigin(normal, wallFace.Origin), &parameter);
                if (onWall != null && glassPlane != null)
                    onGlass = LinePlaneIntersection(line, glassPlane, &parameter);
            }
            if (onWall == null)
                return wallWidth;
            center = onWall;
            if (onGlass == null)
                return wallWidth;
            return onWall.DistanceTo(onGlass);
        }
    }
}
