/*
 * Builds the insolation dockable pane in code and connects the user to the model. Clicks and
 * parameter edits become requests: MakeRequest records a RequestId on the handler and raises the
 * external event, which the handler then serves. The handler and the calculation call back through
 * the public getters and setters; the FromOutside methods post to the dispatcher so controls
 * change only on the UI thread. Shared flags link the calls: m_Silent mutes change handlers while
 * setters run, m_Blocked and m_Entity decide which buttons are on, and m_Norm and
 * m_KeepDiagrammScale are each consumed once by the next reader. SetRequest must run before any
 * request is made.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using garroNex_Insolation_Mini;
using ComboBox = System.Windows.Controls.ComboBox;

namespace ZenveRix
{
    /// <summary>
    /// Панель инсоляции. Built in code; every action goes to the model through the request
    /// handler and the external event, so model work runs in Revit's API context.
    /// </summary>
    class InsolPanel : Page, IDockablePaneProvider
    {
        /// <summary>
        /// Win32 key-down and key-up message codes and the Escape virtual key, used by ESC to fake
        /// one Escape keystroke.
        /// </summary>
        private const uint WM_KEYDOWN = 0x0100;
        private const uint WM_KEYUP = 0x0101;
        private const int VK_ESCAPE = 0x1B;
        /// <summary>
        /// Also the smallest size FontOnClick accepts: from 1 the size steps 0.75, 0.5, 0.25, and
        /// the next step to 0 is refused.
        /// </summary>
        private const double FONT_STEP = 0.25;

        /// <summary>
        /// PostMessage only queues the message and returns, so ESC does not wait for Revit's window
        /// to handle it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Both are null until SetRequest; for that reason ParamOnChanged and ToDefault check
        /// m_Handler before calling MakeRequest.
        /// </summary>
        private RequestHandler m_Handler;
        private ExternalEvent m_ExEvent;

        // Read by Model.faceCycle on its worker thread
        private volatile bool m_DiagramCreating;
        /// <summary>
        /// True while EnabledControls_BlockAll has switched controls off; SetEntityEnabled reads it
        /// so open and delete stay off during a block.
        /// </summary>
        private bool m_Blocked;
        /// <summary>
        /// Last value given to SetEntityEnabled, so unblocking restores open and delete to match
        /// whether a saved calculation exists.
        /// </summary>
        private bool m_Entity;
        // true while a setter changes a control, so its change handler makes no request
        private bool m_Silent;
        // The next HiddenDiagrammScale keeps the legend of the diagram being made or opened
        private bool m_KeepDiagrammScale;
        /// <summary>
        /// Starts true, so the analysis legend stays empty until a diagram is made or opened.
        /// </summary>
        private bool m_DiagrammScaleHidden = true;

        /// <summary>
        /// Set by FontOnClick, cleared by InsolateOnClick, ToDefault and the read in IsNorm.
        /// </summary>
        private bool m_Norm;
        private double m_FontSize;
        /// <summary>
        /// Size before the last font click; GetFontSizeKoef divides by it.
        /// </summary>
        private double m_OldFontSize;
        private TimeSpan m_TimeWorking;
        /// <summary>
        /// Last prediction given to SetTime; SetInfo_DiagrammFromOutside shows it as the forecast
        /// beside the real time.
        /// </summary>
        private TimeSpan m_Predicted;

        private TextBlock m_Location;
        private TextBlock m_ModelInfo;
        private DatePicker m_Date;
        private ComboBox m_CalcType;
        private ComboBox m_ValueType;
        private TextBoxToWPF m_GreedStep;
        private TextBoxToWPF m_MinEdge;
        private TextBlock m_FontSizeText;
        private GroupBox m_WindowGroup;
        private ComboBox m_WindowType;
        private TextBoxToWPF m_B, m_H, m_D, m_Th, m_Bl, m_Br, m_Tl, m_Tr, m_Pl, m_Pr, m_Tw, m_Tb;
        private TextBlock m_InfoScene;
        private TextBlock m_InfoAnalys;
        private TextBlock m_InfoDiagramm;
        private TextBlock m_Time;
        private TextBlock m_WorkTime;
        private ProgressBar m_Progress;
        private TextBlock m_Loading;
        private ContentControl m_Scale0;
        private ContentControl m_Scale1;

        private ImageButton m_Insolate, m_Dgrm, m_SelObj, m_SelFaces, m_DelEdge, m_InvisEdge;
        private ImageButton m_SaveCalc, m_OpenCalc, m_DeleteCalc, m_FontUp, m_FontDown;
        /// <summary>
        /// Every image button, toggled together by EnabledControls_BlockAll.
        /// </summary>
        private List<ImageButton> m_Buttons = new List<ImageButton>();
        /// <summary>
        /// Date picker, combo boxes, text buttons and the hosts of the number fields; the hosts,
        /// not the WinForms boxes, are what get disabled.
        /// </summary>
        private List<UIElement> m_Inputs = new List<UIElement>();

        public InsolPanel()
        {
            // Sections are added top to bottom to one StackPanel, which is finally wrapped in a
            // scroll viewer.
            StackPanel root = new StackPanel();
            root.Margin = new Thickness(4);

            //Местоположение и модель
            StackPanel g = AddGroup(root, "Проект");
            m_Location = AddText(g);
            m_ModelInfo = AddText(g);

            //Кнопки
            g = AddGroup(root, "Действия");
            WrapPanel wp = new WrapPanel();
            m_Insolate = AddButton(wp, Resourse.INSOLATE, "Инсоляция в точке", InsolateOnClick);
            m_Dgrm = AddButton(wp, Resourse.DGRM, "Диаграмма", (s, e) => DiagrammOnClick());
            m_SelObj = AddButton(wp, Resourse.SEL_OBJ, "Выбрать объекты", (s, e) => SelectOnClick(1));
            m_SelFaces = AddButton(wp, Resourse.SEL_FACES, "Выбрать грани", (s, e) => SelectOnClick(2));
            // The two hide buttons differ only in the request sent; HideRequest blocks the
            // controls before sending either.
            m_DelEdge = AddButton(wp, Resourse.DEL_EDGE, "Скрыть объекты в виде", (s, e) => HideRequest(RequestId.DeleteSelectedObjectsContent2));
            m_InvisEdge = AddButton(wp, Resourse.INVIS_EDGE, "Скрыть объекты временно", (s, e) => HideRequest(RequestId.DeleteSelectedObjectsContent3));
            m_SaveCalc = AddButton(wp, Resourse.SAVECALC, "Сохранить расчет", (s, e) => MakeRequest(RequestId.SaveDiagrammData));
            m_OpenCalc = AddButton(wp, Resourse.OPENCALC, "Открыть расчет", OpenOnClick);
            m_DeleteCalc = AddButton(wp, Resourse.DELETECALC, "Удалить сохраненный расчет", (s, e) => MakeRequest(RequestId.DeleteDiagrammData));
            g.Children.Add(wp);
            wp = new WrapPanel();
            // Text buttons go into m_Inputs, not m_Buttons, so they are switched like plain inputs
            // and keep no image state.
            AddTextButton(wp, "Сбросить выбор", RequestId.SelectObjectsContent);
            AddTextButton(wp, "Удалить диаграмму", RequestId.DeleteDiagramm);
            AddTextButton(wp, "Подобрать шаг", RequestId.PropertyPrediction);
            g.Children.Add(wp);

            //Параметры расчета
            g = AddGroup(root, "Параметры");
            m_Date = new DatePicker();
            m_Date.SelectedDateChanged += ParamOnChanged;
            m_Inputs.Add(m_Date);
            AddRow(g, "Дата", m_Date);
            m_CalcType = AddCombo(g, "Расчет", new string[] { "Все грани", "Выбранные объекты", "Выбранные грани" });
            m_CalcType.SelectionChanged += ParamOnChanged;
            // No change handler is attached here, so switching the value type sends no request.
            m_ValueType = AddCombo(g, "Значение", new string[] { "Сумма инсоляции", "Непрерывная инсоляция" });
            m_GreedStep = AddNumber(g, "Шаг сетки, м");
            // Leave and KeyDown are WinForms events of the hosted box; both end in
            // NumberOnChanged.
            m_GreedStep.Leave += NumberOnChanged;
            m_GreedStep.KeyDown += NumberOnEnter;
            m_MinEdge = AddNumber(g, "Мин. грань, м");
            m_MinEdge.Leave += NumberOnChanged;
            m_MinEdge.KeyDown += NumberOnEnter;

            StackPanel fp = new StackPanel();
            fp.Orientation = Orientation.Horizontal;
            m_FontSizeText = new TextBlock();
            m_FontSizeText.Width = 40;
            m_FontSizeText.VerticalAlignment = VerticalAlignment.Center;
            fp.Children.Add(m_FontSizeText);
            m_FontUp = AddButton(fp, Resourse.FONT_UP, "Увеличить текст", (s, e) => FontOnClick(FONT_STEP));
            m_FontDown = AddButton(fp, Resourse.FONT_DOWN, "Уменьшить текст", (s, e) => FontOnClick(-FONT_STEP));
            AddRow(g, "Размер текста", fp);

            //Окно
            m_WindowGroup = new GroupBox();
            m_WindowGroup.Header = "Окно";
            g = new StackPanel();
            m_WindowGroup.Content = g;
            root.Children.Add(m_WindowGroup);
            // Items are null here because ItemsSource is filled from the Wnd_type values on the
            // next line.
            m_WindowType = AddCombo(g, "Тип окна", null);
            m_WindowType.ItemsSource = Enum.GetValues(typeof(Wnd_type));
            m_WindowType.SelectionChanged += ParamOnChanged;
            m_B = AddNumber(g, "B, м");
            m_H = AddNumber(g, "H, м");
            m_D = AddNumber(g, "D, м");
            m_Th = AddNumber(g, "Th, м");
            m_Bl = AddNumber(g, "Bl, м");
            m_Br = AddNumber(g, "Br, м");
            m_Tl = AddNumber(g, "Tl, м");
            m_Tr = AddNumber(g, "Tr, м");
            m_Pl = AddNumber(g, "Pl, м");
            m_Pr = AddNumber(g, "Pr, м");
            m_Tw = AddNumber(g, "Tw, м");
            m_Tb = AddNumber(g, "Tb, м");

            //Информация
            g = AddGroup(root, "Информация");
            m_InfoScene = AddText(g);
            m_InfoAnalys = AddText(g);
            m_InfoDiagramm = AddText(g);
            m_Time = AddText(g);
            m_WorkTime = AddText(g);
            m_Progress = new ProgressBar();
            m_Progress.Minimum = 0;
            m_Progress.Maximum = 100;
            m_Progress.Height = 12;
            g.Children.Add(m_Progress);
            m_Loading = AddText(g);
            m_Loading.Text = "Идет расчет...";
            m_Loading.Visibility = Visibility.Collapsed;

            //Легенды
            g = AddGroup(root, "Легенда");
            m_Scale0 = new ContentControl();
            m_Scale1 = new ContentControl();
            g.Children.Add(m_Scale0);
            g.Children.Add(m_Scale1);

            ScrollViewer sv = new ScrollViewer();
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            sv.Content = root;
            // The page content is the scroll viewer, so a tall pane scrolls instead of being cut
            // off.
            this.Content = sv;

            // Runs last because it sets every control created above; m_Handler is still null here,
            // so no request is sent.
            ToDefault();
        }

        #region Построение
        private StackPanel AddGroup(Panel parent, string header)
        {
            GroupBox gb = new GroupBox();
            gb.Header = header;
            StackPanel sp = new StackPanel();
            gb.Content = sp;
            parent.Children.Add(gb);
            // The inner StackPanel is returned, so callers add their rows to the group body and
            // not beside the GroupBox.
            return sp;
        }

        private TextBlock AddText(Panel parent)
        {
            TextBlock tb = new TextBlock();
            tb.TextWrapping = TextWrapping.Wrap;
            parent.Children.Add(tb);
            return tb;
        }

        /// <summary>
        /// Подпись слева, элемент справа
        /// </summary>
        private void AddRow(Panel parent, string text, UIElement control)
        {
            Grid row = new Grid();
            row.Margin = new Thickness(0, 2, 0, 2);
            row.ColumnDefinitions.Add(new ColumnDefinition());
            // The label column takes the remaining width and the control column is fixed at 150,
            // lining up all controls of a group.
            row.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(150) });
            TextBlock label = new TextBlock();
            label.Text = text;
            label.VerticalAlignment = VerticalAlignment.Center;
            // The label keeps the default column 0.
            Grid.SetColumn(control, 1);
            row.Children.Add(label);
            row.Children.Add(control);
            parent.Children.Add(row);
        }

        private ComboBox AddCombo(Panel parent, string text, string[] items)
        {
            ComboBox cb = new ComboBox();
            if (items != null)
                cb.ItemsSource = items;
            AddRow(parent, text, cb);
            m_Inputs.Add(cb);
            return cb;
        }

        private TextBoxToWPF AddNumber(Panel parent, string text)
        {
            TextBoxToWPF tb = new TextBoxToWPF();
            // The WinForms box is shown through its WindowsFormsHost; the host goes into the
            // layout and m_Inputs, while the returned box is kept for its Text and Modified.
            System.Windows.Forms.Integration.WindowsFormsHost host = tb.ToWPF();
            AddRow(parent, text, host);
            m_Inputs.Add(host);
            return tb;
        }

        private ImageButton AddButton(Panel parent, Dictionary<bool, BitmapImage> imgs, string tip, MouseButtonEventHandler click)
        {
            ImageButton b = new ImageButton();
            b.Width = 32;
            b.Height = 32;
            b.Margin = new Thickness(2);
            b.ToolTip = tip;
            b.Cursor = Cursors.Hand;
            b.SetIMG(imgs);
            // SetEnabled switches the button's image state; callers that enable or disable a
            // button also set IsEnabled alongside it.
            b.SetEnabled(true);
            b.MouseLeftButtonUp += click;
            parent.Children.Add(b);
            m_Buttons.Add(b);
            return b;
        }

        private void AddTextButton(Panel parent, string text, RequestId id)
        {
            Button b = new Button();
            b.Content = text;
            b.Margin = new Thickness(2);
            // Each lambda captures its own id, so each text button sends the request it was built
            // with.
            b.Click += (s, e) => MakeRequest(id);
            parent.Children.Add(b);
            m_Inputs.Add(b);
        }
        #endregion

        #region Запросы
        public void SetRequest(RequestHandler handler, ExternalEvent exEvent)
        {
            m_Handler = handler;
            m_ExEvent = exEvent;
            // The handler gets a back-reference to this panel, through which it reads the
            // parameters and reports results.
            handler.Parent = this;
        }

        private void MakeRequest(RequestId request)
        {
            // The request is recorded before Raise, so the handler finds it when the external
            // event runs.
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
        }

        private void InsolateOnClick(object sender, MouseButtonEventArgs e)
        {
            // A new pick loop starts, so an old font-size flag must not end it
            m_Norm = false;
            MakeRequest(RequestId.insolation_in_point);
        }

        private void SelectOnClick(int calcType)
        {
            // SetCalcType runs silently, so ParamOnChanged sends nothing; calcType 1 and 2 are the
            // indexes of "Выбранные объекты" and "Выбранные грани".
            SetCalcType(calcType);
            MakeRequest(RequestId.OnClickSelectObjectsContent);
        }

        /// <summary>
        /// Controls stay blocked during the pick; Model.OnDeleteObjectsContent unblocks them
        /// </summary>
        private void HideRequest(RequestId request)
        {
            EnabledControls_BlockAll(false);
            MakeRequest(request);
        }

        private void OpenOnClick(object sender, MouseButtonEventArgs e)
        {
            // The next HiddenDiagrammScale then keeps the analysis legend for the opened
            // calculation.
            m_KeepDiagrammScale = true;
            MakeRequest(RequestId.OpenDiagrammData);
        }

        /// <summary>
        /// Дата, тип расчета, шаг сетки, мин. грань и тип окна меняют прогноз времени
        /// </summary>
        private void ParamOnChanged(object sender, EventArgs e)
        {
            // m_Silent drops changes made by the setters, and the null check drops changes before
            // SetRequest, ToDefault's among them.
            if (m_Silent || m_Handler == null)
                return;
            // Every parameter change, whichever control it came from, sends this one request.
            MakeRequest(RequestId.DeleteSelectedObjectsContent);
        }

        /// <summary>
        /// Number field left or confirmed with Enter: only a value the user changed counts
        /// </summary>
        private void NumberOnChanged(object sender, EventArgs e)
        {
            TextBoxToWPF tb = (TextBoxToWPF)sender;
            // Modified is cleared before the request, so leaving the field again or pressing Enter
            // again without editing sends nothing more.
            if (!tb.Modified)
                return;
            tb.Modified = false;
            ParamOnChanged(sender, e);
        }

        private void NumberOnEnter(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Other keys are ignored; the text is only read when a request asks for it.
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                NumberOnChanged(sender, e);
        }

        /// <summary>
        /// Changes the text size and cancels the current pick; InsolationInPoint then asks IsNorm
        /// and rescales the drawn text instead of ending the loop.
        /// </summary>
        private void FontOnClick(double step)
        {
            double size = m_FontSize + step;
            // Example: at size 0.25 a decrease gives 0, which is below FONT_STEP, so nothing
            // changes and no Escape is sent.
            if (size < FONT_STEP)
                return;
            // The old size is saved before the new one is set, so the ratio is new over old: 1 to
            // 1.25 gives 1.25.
            m_OldFontSize = m_FontSize;
            SetFontSize(size);
            // The flag is set before Escape is posted, so the cancelled pick already sees it when
            // it asks IsNorm.
            m_Norm = true;
            ESC();
        }

        public bool IsNorm()
        {
            // Read and clear: one font click affects only the one cancellation it caused.
            bool norm = m_Norm;
            m_Norm = false;
            return norm;
        }

        /// <summary>
        /// Отмена текущего выбора в Revit: Escape в главное окно
        /// </summary>
        public void ESC()
        {
            // Key down and key up are posted to the process's main window as one full Escape
            // keystroke.
            IntPtr main = Process.GetCurrentProcess().MainWindowHandle;
            PostMessage(main, WM_KEYDOWN, (IntPtr)VK_ESCAPE, IntPtr.Zero);
            PostMessage(main, WM_KEYUP, (IntPtr)VK_ESCAPE, IntPtr.Zero);
        }

        public bool IsDiagramCreating()
        {
            return m_DiagramCreating;
        }

        /// <summary>
        /// Starts the diagram, or stops it while it is being created.
        /// </summary>
        public void DiagrammOnClick()
        {
            if (!m_DiagramCreating)
            {
                // The flag is set before the request, so it is already true when the diagram work
                // reads it.
                m_DiagramCreating = true;
                m_KeepDiagrammScale = true;
                m_Progress.Value = 0;
                // Everything is blocked, then only the diagram button is switched back on with the
                // stop image, so the running diagram can be stopped.
                EnabledControls_BlockAll(false);
                m_Dgrm.SetIMG(Resourse.STOP);
                m_Dgrm.SetEnabled(true);
                m_Dgrm.IsEnabled = true;
                MakeRequest(RequestId.Diagramm);
            }
            else
            {
                // Stopping sends no request; it clears the flag that the running calculation
                // reads, and restores the image and the controls.
                m_DiagramCreating = false;
                m_Dgrm.SetIMG(Resourse.DGRM);
                EnabledControls_BlockAll(true);
            }
        }

        public void CreateDiagramEnding()
        {
            // Called off the UI thread; BeginInvoke runs MakeRequest on the dispatcher thread
            // without waiting for it.
            Dispatcher.BeginInvoke(new Action(() => MakeRequest(RequestId.AfterDiagramm)));
        }

        public void CalcOneFaceFromOutside()
        {
            Dispatcher.BeginInvoke(new Action(() => MakeRequest(RequestId.CalcOneFace)));
        }
        #endregion

        #region Состояние
        /// <summary>
        /// Значения по умолчанию; the model then re-predicts the time.
        /// </summary>
        public void ToDefault()
        {
            // Date and combo setters would fire change handlers, so they run muted; the number
            // setters only clear Modified and need no muting.
            m_Silent = true;
            // 22 April of the current year, the same date GetDate falls back to when the picker is
            // empty.
            m_Date.SelectedDate = new DateTime(DateTime.Now.Year, 4, 22);
            m_CalcType.SelectedIndex = 0;
            m_ValueType.SelectedIndex = 0;
            m_WindowType.SelectedItem = Wnd_type.create_faces;
            m_Silent = false;
            SetGreedStep(1);
            SetMinEdge(1);
            SetFontSize(1);
            m_OldFontSize = 1;
            m_Norm = false;
            SetB(1.5);
            SetH(1.5);
            SetD(0.5);
            SetTh(0.1);
            SetBl(0);
            SetBr(0);
            SetTl(0);
            SetTr(0);
            SetPl(0);
            SetPr(0);
            SetTw(0);
            SetTb(0);
            m_DiagramCreating = false;
            m_Dgrm.SetIMG(Resourse.DGRM);
            ClearInfo();
            Loading(false);
            // The keep flag is cleared first, so HiddenDiagrammScale always hides the analysis
            // legend on reset.
            m_KeepDiagrammScale = false;
            HiddenDiagrammScale();
            UpdateColorScales();
            // Unblocks the controls and reapplies m_Entity to open and delete.
            EnabledControls_BlockAll(true);
            // One request after all values are set, where the muted setters sent none of their
            // own.
            if (m_Handler != null)
                MakeRequest(RequestId.SelectObjectsContent);
        }

        /// <summary>
        /// Generalized model: the window section is shown
        /// </summary>
        public void VisibleGeneralized(bool isGeneralized)
        {
            m_WindowGroup.Visibility = isGeneralized ? Visibility.Visible : Visibility.Collapsed;
        }

        public void Loading(bool isLoading)
        {
            m_Loading.Visibility = isLoading ? Visibility.Visible : Visibility.Collapsed;
        }

        public void LoadingFromOutside(bool isLoading)
        {
            Dispatcher.BeginInvoke(new Action(() => Loading(isLoading)));
        }

        public void EnabledControls_BlockAll(bool isEnabled)
        {
            // m_Blocked is updated before SetEntityEnabled reads it at the end.
            m_Blocked = !isEnabled;
            foreach (ImageButton b in m_Buttons)
            {
                b.SetEnabled(isEnabled);
                b.IsEnabled = isEnabled;
            }
            foreach (UIElement c in m_Inputs)
                c.IsEnabled = isEnabled;
            // Reapplies the stored flag, so unblocking with a saved calculation turns open and
            // delete back on, while blocking turns them off.
            SetEntityEnabled(m_Entity);
        }

        /// <summary>
        /// Open/delete of the saved calculation, only while the controls are not blocked
        /// </summary>
        public void SetEntityEnabled(bool isEntity)
        {
            m_Entity = isEntity;
            // Example: a saved calculation while blocked gives false; after
            // EnabledControls_BlockAll(true) the same stored flag gives true.
            bool enabled = isEntity && !m_Blocked;
            m_OpenCalc.SetEnabled(enabled);
            m_OpenCalc.IsEnabled = enabled;
            m_DeleteCalc.SetEnabled(enabled);
            m_DeleteCalc.IsEnabled = enabled;
        }

        public void UpdateColorScales()
        {
            m_Scale0.Content = Resourse.SCALES[0].GetColorScale();
            // While hidden, the second legend slot shows an empty scale instead of the analysis
            // legend.
            m_Scale1.Content = m_DiagrammScaleHidden ? ColorScale.GetEmptyColorScale() : Resourse.SCALES[1].GetColorScale();
        }

        /// <summary>
        /// Hides the analysis legend, except once for a diagram being made or opened
        /// </summary>
        public void HiddenDiagrammScale()
        {
            // One-shot keep: after OpenOnClick the legend stays and the flag is reset, so the
            // following call hides it.
            m_DiagrammScaleHidden = !m_KeepDiagrammScale;
            m_KeepDiagrammScale = false;
            if (m_DiagrammScaleHidden)
                m_Scale1.Content = ColorScale.GetEmptyColorScale();
        }
        #endregion

        #region Информация
        public void SetProjLocations(double latitude, string name)
        {
            // Latitude comes in radians: 0.9599 rad × 180 / π shows as 55.00°.
            m_Location.Text = string.Format("{0}, широта {1:0.00}°", name, latitude * 180.0 / Math.PI);
        }

        public void UpdateModelInfo(string envelopeName, string creationDateTime)
        {
            m_ModelInfo.Text = string.Format("Модель: {0} ({1})", envelopeName, creationDateTime);
        }

        public void ClearInfo()
        {
            m_InfoAnalys.Text = "";
            m_InfoDiagramm.Text = "";
            m_Progress.Value = 0;
        }

        public void SetInfo_Analys(int objects, int faces, int points, int insolationMinutes)
        {
            // Minutes are turned into a TimeSpan so they print in the same hh:mm:ss form as the
            // other times.
            m_InfoAnalys.Text = string.Format("Анализ: объектов {0}, граней {1}, точек {2}, инсоляция {3}",
                objects, faces, points, TimeStr(TimeSpan.FromMinutes(insolationMinutes)));
        }

        public void SetInfo_Diagramm(int objects, int faces, int points, int rays, TimeSpan time, TimeSpan ctime)
        {
            m_InfoDiagramm.Text = string.Format("Диаграмма: объектов {0}, граней {1}, точек {2}, лучей {3}, время {4} (прогноз {5})",
                objects, faces, points, rays, TimeStr(time), TimeStr(ctime));
        }

        public void SetInfo_DiagrammFromOutside(int objects, int faces, int points, int rays, TimeSpan time)
        {
            // m_Predicted is read when the dispatcher runs the action, so it is the latest
            // prediction at that moment.
            Dispatcher.BeginInvoke(new Action(() => SetInfo_Diagramm(objects, faces, points, rays, time, m_Predicted)));
        }

        public void SetInfo_Scene(int objects, int faces, int rays)
        {
            m_InfoScene.Text = string.Format("Сцена: объектов {0}, граней {1}, лучей {2}", objects, faces, rays);
        }

        /// <summary>
        /// Прогноз времени расчета и процент выполнения
        /// </summary>
        public void SetTime(TimeSpan predicted, int percent)
        {
            m_Predicted = predicted;
            m_Time.Text = "Прогноз времени: " + TimeStr(predicted);
            // ProgressBar keeps its value within 0 to 100, its Minimum and Maximum set in the
            // constructor.
            m_Progress.Value = percent;
        }

        public void SetProgressFromOutside(int percent)
        {
            Dispatcher.BeginInvoke(new Action(() => m_Progress.Value = percent));
        }

        public void SetTimeFromOutside(TimeSpan workTime)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Written on the UI thread; GetTimeWorking returns the last value posted here.
                m_TimeWorking = workTime;
                m_WorkTime.Text = "Время расчета: " + TimeStr(workTime);
            }));
        }

        public TimeSpan GetTimeWorking()
        {
            return m_TimeWorking;
        }

        private static string TimeStr(TimeSpan time)
        {
            // Whole hours come from TotalHours, so days roll into the hours: 1 day 2 h 5 min 3 s
            // prints as "26:05:03".
            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }
        #endregion

        #region Значения
        /// <summary>
        /// Число в метрах; пустое или неверное поле дает значение по умолчанию
        /// </summary>
        private static double GetNumber(TextBoxToWPF tb, double def)
        {
            double value;
            // The comma is turned into a dot and parsed with the invariant culture, so "1,5" and
            // "1.5" both give 1.5; "1 000" or "" fails and yields def.
            if (double.TryParse(tb.Text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return def;
        }

        private static void SetNumber(TextBoxToWPF tb, double value)
        {
            // Written with the invariant culture, so GetNumber reads the same value back.
            tb.Text = value.ToString(CultureInfo.InvariantCulture);
            // Cleared so a value set in code is not taken as a user edit on the next Leave or
            // Enter.
            tb.Modified = false;
        }

        public Wnd_type GetWindowType()
        {
            // With no selection the result is create_faces, the default that ToDefault selects.
            return m_WindowType.SelectedItem == null ? Wnd_type.create_faces : (Wnd_type)m_WindowType.SelectedItem;
        }

        public void SetWindowType(Wnd_type type)
        {
            m_Silent = true;
            m_WindowType.SelectedItem = type;
            m_Silent = false;
        }

        public int GetCalcType()
        {
            // 0 all faces, 1 selected objects, 2 selected faces, following the combo's item order;
            // -1 when nothing is selected.
            return m_CalcType.SelectedIndex;
        }

        public void SetCalcType(int type)
        {
            m_Silent = true;
            m_CalcType.SelectedIndex = type;
            m_Silent = false;
        }

        public int GetValueType()
        {
            return m_ValueType.SelectedIndex;
        }

        public void SetValueType(int type)
        {
            // Not muted like the other setters; m_ValueType has no change handler, so no request
            // follows.
            m_ValueType.SelectedIndex = type;
        }

        public DateTime GetDate()
        {
            // An empty picker yields 22 April of the current year, the same default as ToDefault.
            return m_Date.SelectedDate ?? new DateTime(DateTime.Now.Year, 4, 22);
        }

        public void SetDate(DateTime date)
        {
            m_Silent = true;
            m_Date.SelectedDate = date;
            m_Silent = false;
        }

        public double GetFontSize()
        {
            return m_FontSize;
        }

        public void SetFontSize(double size)
        {
            m_FontSize = size;
            // Only the shown size changes; m_OldFontSize is left alone, so callers that need the
            // ratio save it first, as FontOnClick does.
            m_FontSizeText.Text = size.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Новый размер текста к старому
        /// </summary>
        public double GetFontSizeKoef()
        {
            // After ToDefault both sizes are 1 and the ratio is 1; one increase then gives 1.25 /
            // 1 = 1.25.
            return m_FontSize / m_OldFontSize;
        }

        /// <summary>
        /// Fallbacks for empty or unreadable fields are the same values ToDefault writes.
        /// </summary>
        public double GetGreedStep() { return GetNumber(m_GreedStep, 1); }
        public void SetGreedStep(double value) { SetNumber(m_GreedStep, value); }
        public double GetMinEdge() { return GetNumber(m_MinEdge, 1); }
        public void SetMinEdge(double value) { SetNumber(m_MinEdge, value); }

        //Размеры окна, м
        public double GetB() { return GetNumber(m_B, 1.5); }
        public void SetB(double value) { SetNumber(m_B, value); }
        public double GetH() { return GetNumber(m_H, 1.5); }
        public void SetH(double value) { SetNumber(m_H, value); }
        public double GetD() { return GetNumber(m_D, 0.5); }
        public void SetD(double value) { SetNumber(m_D, value); }
        public double GetTh() { return GetNumber(m_Th, 0.1); }
        public void SetTh(double value) { SetNumber(m_Th, value); }
        public double GetBl() { return GetNumber(m_Bl, 0); }
        public void SetBl(double value) { SetNumber(m_Bl, value); }
        public double GetBr() { return GetNumber(m_Br, 0); }
        public void SetBr(double value) { SetNumber(m_Br, value); }
        public double GetTl() { return GetNumber(m_Tl, 0); }
        public void SetTl(double value) { SetNumber(m_Tl, value); }
        public double GetTr() { return GetNumber(m_Tr, 0); }
        public void SetTr(double value) { SetNumber(m_Tr, value); }
        public double GetPl() { return GetNumber(m_Pl, 0); }
        public void SetPl(double value) { SetNumber(m_Pl, value); }
        public double GetPr() { return GetNumber(m_Pr, 0); }
        public void SetPr(double value) { SetNumber(m_Pr, value); }
        public double GetTw() { return GetNumber(m_Tw, 0); }
        public void SetTw(double value) { SetNumber(m_Tw, value); }
        public double GetTb() { return GetNumber(m_Tb, 0); }
        public void SetTb(double value) { SetNumber(m_Tb, value); }
        #endregion

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // The page itself is the pane's content, docked on the right when first shown.
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Right;
        }
    }
}
