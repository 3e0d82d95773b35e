/*
 * Revit add-in entry point for the insolation tool. OnStartup loads the shape font, builds the
 * sector and hour color scales, loads icons into the static Resourse holder, registers the
 * dockable pane and adds one ribbon button. Each view change hides the pane, rebuilds the Model
 * for the new view, and hands the panel a RequestHandler plus an ExternalEvent for running its
 * work. The button shows the pane. CommandAvailDiagram enables the button only while the pane is
 * hidden and the active view is a "[mini]" model of type 1 or 2. The handlers read Resourse, so
 * OnStartup must fill it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI.Events;


namespace ZenveRix
{
    /// <summary>
    /// Static state shared by the application class, the view handler and the panel. It is filled
    /// in OnStartup and LoadRes and replaced in OnViewActivated. In each bool-keyed icon
    /// dictionary, true maps to the plain image and false to its "_tr" variant.
    /// </summary>
    class Resourse
    {
        public static VFont font;
        public static InsolPanel info;
        public static BitmapImage CLOSE_WIN;
        public static BitmapImage SHOW;
        public static BitmapImage HIDE;
        public static BitmapImage POPUP;
        public static Dictionary <Boolean, BitmapImage> SEL_OBJ = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> SEL_FACES = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> FONT_UP = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> FONT_DOWN = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> DGRM = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> INSOLATE = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> SAVECALC = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> OPENCALC = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> DELETECALC = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> STOP = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> DEL_EDGE = new Dictionary<bool, BitmapImage>();
        public static Dictionary<Boolean, BitmapImage> INVIS_EDGE = new Dictionary<bool, BitmapImage>();
        /// <summary>
        /// Replaced on each activation of a view that has sun settings; the previous instance is
        /// disposed first.
        /// </summary>
        public static Model model;
        /// <summary>
        /// OnStartup puts the sector scale at index 0 and the hour scale at index 1.
        /// </summary>
        public static List<ColorScale> SCALES;
    }

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class Insolation : IExternalApplication
    {
        /// <summary>
        /// Prefix of every PushButtonData name built by CreateButton.
        /// </summary>
        string m_ClassName = "CalcInsolBldg";
        string m_Version = "2020";
        string m_AssemblyPath = typeof(Insolation).Assembly.Location;
        /// <summary>
        /// Base directory for every resource path, so the res folder must sit next to the add-in
        /// assembly.
        /// </summary>
        string m_AssemblyDirectory = System.IO.Path.GetDirectoryName(typeof(Insolation).Assembly.Location);
        static Boolean isFree = true;

        /// <summary>
        /// Scales and icons are stored in Resourse before the panel is constructed. The event
        /// handlers are attached only after Resourse.info exists.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            // Resolves to <assembly dir>\res\symbols.shp.
            Resourse.font = new VFont(System.IO.Path.Combine(m_AssemblyDirectory, "res", "symbols.shp"));

            // Ключи 0-5 читает Model.DrawSector: тень, солнце за фасадом, компас, затем солнце
            // максимального, часового и прочего сектора.
            ColorScale sectors = new ColorScale(0, FTypes.DISCRET_BASE_VALUES, "Секторы");
            sectors.AddColor(0, System.Windows.Media.Color.FromRgb(128, 128, 128), "тень");
            sectors.AddColor(1, System.Windows.Media.Color.FromRgb(0, 0, 139), "за фасадом");
            sectors.AddColor(2, System.Windows.Media.Color.FromRgb(0, 100, 0), "компас");
            sectors.AddColor(3, System.Windows.Media.Color.FromRgb(255, 0, 0), "максимум");
            sectors.AddColor(4, System.Windows.Media.Color.FromRgb(255, 140, 0), "от 1 ч");
            sectors.AddColor(5, System.Windows.Media.Color.FromRgb(255, 215, 0), "до 1 ч");
            // Цвета диаграммы по часам инсоляции.
            ColorScale hours = new ColorScale(1, FTypes.BEGIN_END_INTERVAL, "Инсоляция, ч");
            // The FTypes value is BEGIN_END_INTERVAL, so GetColorScale draws this scale with
            // SpecialGradient, not as discrete bands.
            hours.AddColor(0, System.Windows.Media.Color.FromRgb(0, 0, 255), "0");
            hours.AddColor(1, System.Windows.Media.Color.FromRgb(255, 0, 0), "1");
            hours.AddColor(2, System.Windows.Media.Color.FromRgb(255, 255, 0), "2");
            hours.AddColor(3, System.Windows.Media.Color.FromRgb(0, 255, 0), "3");
            Resourse.SCALES = new List<ColorScale>();
            Resourse.SCALES.Add(sectors);
            Resourse.SCALES.Add(hours);

            LoadRes("res");
            Resourse.info = new InsolPanel();
            // This GUID is repeated in OnViewActivated, OnDockableFrameVisibilityChanged,
            // Insolation_Command.Execute and CommandAvailDiagram; all copies must match, or those
            // lookups reach a different pane.
            application.RegisterDockablePane(new DockablePaneId(new Guid("{6FFBF500-905D-4D6B-8094-034273E097CE}")), "Инсоляция", Resourse.info);

            RibbonPanel panel = application.CreateRibbonPanel("Инсоляция");
            // With id 0 the button is named "CalcInsolBldg.PushButtonData.0", and its availability
            // class resolves to "ZenveRix.CommandAvailDiagram".
            CreateButton(panel, 0, "Инсоляция", "res\\insolation.png", "CommandAvailDiagram");

            application.ViewActivated += OnViewActivated;
            application.DockableFrameVisibilityChanged += OnDockableFrameVisibilityChanged;
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// Every button runs ZenveRix.Insolation_Command. Only the id, caption, icon and availability
        /// class differ, and the id keeps the PushButtonData names unique.
        /// </summary>
        public RibbonItem CreateButton(RibbonPanel plugins_manager_panel, int id, string m_ButtonName, string pathIco, string commandAvail)
        {
            // The icon file is loaded twice through Module1.GetIcon, once for Image and once for
            // LargeImage.
            PushButtonData btnData = new PushButtonData(
                string.Format("{0}.PushButtonData.{1}", m_ClassName, id),
                m_ButtonName,
                typeof(Insolation).Assembly.Location,
                string.Format("{0}.{1}", "ZenveRix", "Insolation_Command"))
            {
                Image = Module1.GetIcon(System.IO.Path.Combine(m_AssemblyDirectory, pathIco)),
                LargeImage = Module1.GetIcon(System.IO.Path.Combine(m_AssemblyDirectory, pathIco))
            };
            // Revit resolves this class by name from the assembly, so commandAvail must name a
            // public IExternalCommandAvailability type in the ZenveRix namespace.
            btnData.AvailabilityClassName = string.Format("{0}.{1}", "ZenveRix", commandAvail);
            return plugins_manager_panel.AddItem(btnData);
        }

        

        /// <summary>
        /// Runs on every view activation. It updates the panel, hides the pane and, only for views
        /// with sun settings, replaces the model and the request wiring. On the early return, the
        /// previous Model, handler and event stay in Resourse and the panel.
        /// </summary>
        public void OnViewActivated(object sender, ViewActivatedEventArgs e)  
        {
            UIApplication uiapp = (UIApplication)sender;
            Document document = uiapp.ActiveUIDocument.Document;
            // The generalized mode is shown only when the view's model type property equals 2.
            Resourse.info.VisibleGeneralized(AnalyticalViewEntityManager.GetModelTypeProperty(document.ActiveView) == 2);
            
            Guid guid = new Guid("{6FFBF500-905D-4D6B-8094-034273E097CE}");
            DockablePaneId dpId = new DockablePaneId(guid);
            // Hiding the pane on every view change means the user reopens it with the button,
            // which CommandAvailDiagram enables only while the pane is hidden.
            uiapp.GetDockablePane(dpId).Hide();
            // Schedules and sheets have no sun settings; no model is built for them, and the pane
            // cannot be shown there.
            if (document.ActiveView.SunAndShadowSettings == null)
                return;

            String locationName = document.ActiveView.SunAndShadowSettings.ProjectLocationName;
            double latitude = document.ActiveView.SunAndShadowSettings.Latitude;
            // Latitude and location name are read from the newly active view each time, so the
            // panel always reflects the current view.
            Resourse.info.SetProjLocations(latitude, locationName);


            if (Resourse.model!=null) 
            {
                // Disposing before replacing keeps a single live Model across view changes.
                Resourse.model.Dispose();
            }

           

            Resourse.model = new Model(document, uiapp, Resourse.font, Resourse.info);
            // Called on each new Model before it is handed to the request handler.
            Resourse.model.TestComputerCharacteristics();

            RequestHandler handler = new RequestHandler();
            handler.Model = Resourse.model;

            // ExternalEvent lets the modeless panel ask Revit to run the handler in a valid API
            // context, since the panel cannot call the API directly from its own events.
            ExternalEvent exEvent = ExternalEvent.Create(handler);


            // The panel gets a new handler and event on each activation, both bound to the new
            // Model.
            Resourse.info.SetRequest(handler, exEvent);
            

            // Reset last, after the location and request wiring are in place.
            Resourse.info.ToDefault();

        }
        /// <summary>
        /// Any pane's visibility change raises this event, so the GUID is checked first.
        /// </summary>
        public void OnDockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e) 
        {
            UIApplication uiapp = (UIApplication)sender;
            Guid guid = new Guid("{6FFBF500-905D-4D6B-8094-034273E097CE}");
            DockablePaneId dpId = new DockablePaneId(guid);
            // Resets the panel only when this pane becomes shown; hiding it, or another pane,
            // leaves the panel state as it is.
            if (e.PaneId.Guid == guid && uiapp.GetDockablePane(dpId).IsShown())
            {
                Resourse.info.ToDefault();
            }
        }

        

        public void ControlledApplication_ApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
        {
        }

       

        /// <summary>
        /// Each image path is the assembly directory combined with path plus the file name. For
        /// path "res" the first is &lt;assembly dir&gt;\res\close_win.png. The icon dictionaries
        /// are filled with Add, so a second call throws on the existing keys.
        /// </summary>
        public void LoadRes(string path) 
        {
            Resourse.CLOSE_WIN = new BitmapImage();
            Resourse.CLOSE_WIN.BeginInit();
            string fileName = path + "\\close_win.png";
            Resourse.CLOSE_WIN.UriSource = new Uri(
              System.IO.Path.Combine(m_AssemblyDirectory,fileName));
            // EndInit completes setup of the BitmapImage after UriSource is set between BeginInit
            // and EndInit.
            Resourse.CLOSE_WIN.EndInit();


            Resourse.POPUP = new BitmapImage();
            Resourse.POPUP.BeginInit();
            fileName = path + "\\popup.png";
            Resourse.POPUP.UriSource = new Uri(
              System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            Resourse.POPUP.EndInit();


            Resourse.SHOW = new BitmapImage();
            Resourse.SHOW.BeginInit();
            fileName = path + "\\show.png";
            Resourse.SHOW.UriSource = new Uri(
              System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            Resourse.SHOW.EndInit();


            Resourse.HIDE = new BitmapImage();
            Resourse.HIDE.BeginInit();
            fileName = path + "\\hide.png";
            Resourse.HIDE.UriSource = new Uri(
              System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            Resourse.HIDE.EndInit();

            // From here each icon is a pair: the plain file under key true and the "_tr" file
            // under key false.
            BitmapImage img; 
            img=new BitmapImage();
            img.BeginInit();
             fileName = path + "\\objects.png";
            img.UriSource = new Uri(    System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.SEL_OBJ.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\objects_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.SEL_OBJ.Add(false, img);

            

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\faces.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.SEL_FACES.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\faces_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.SEL_FACES.Add(false, img);


            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\FontUp.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.FONT_UP.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\FontUp_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.FONT_UP.Add(false, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\FontDown.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.FONT_DOWN.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\FontDown_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.FONT_DOWN.Add(false, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\diagramma.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.DGRM.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\diagramma_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.DGRM.Add(false, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\analise.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.INSOLATE.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\analise_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.INSOLATE.Add(false, img);


            // Both STOP entries load stop.png, so the true and false keys give the same image.
            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\stop.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.STOP.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\stop.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.STOP.Add(false, img);


            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\save.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.SAVECALC.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\save_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.SAVECALC.Add(false, img);


            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\open.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.OPENCALC.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\open_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.OPENCALC.Add(false, img);


            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\delete.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.DELETECALC.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\delete_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.DELETECALC.Add(false, img);


            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\del.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.DEL_EDGE.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\del_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.DEL_EDGE.Add(false, img);


            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\invis.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.INVIS_EDGE.Add(true, img);

            img = new BitmapImage();
            img.BeginInit();
            fileName =  path + "\\invis_tr.png";
            img.UriSource = new Uri(System.IO.Path.Combine(m_AssemblyDirectory, fileName));
            img.EndInit();
            Resourse.INVIS_EDGE.Add(false, img);
        }
    }


    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class Insolation_Command : IExternalCommand
    {
        /// <summary>
        /// Overwritten on each Execute with the application from the command data.
        /// </summary>
        private static UIApplication _uiapp;
        private Element sel = null;
        static Boolean _subscribed = false;
        

        public Insolation_Command()
        {
        }

        /// <summary>
        /// Показывает панель; OnViewActivated прячет ее при каждой смене вида.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            _uiapp = commandData.Application;
            _uiapp.GetDockablePane(new DockablePaneId(new Guid("{6FFBF500-905D-4D6B-8094-034273E097CE}"))).Show();
            return Result.Succeeded;
        }
    }

    
    

    /// <summary>
    /// Named by CreateButton as the availability class, so Revit asks it whether the ribbon button
    /// is enabled.
    /// </summary>
    public class CommandAvailDiagram : IExternalCommandAvailability
    {
        public CommandAvailDiagram()
        {
        }
        /// <summary>
        /// Returns false while the pane is shown or when there is no active document or view.
        /// Otherwise it returns true only for a "[mini]" model name with type 1 or 2. For example,
        /// type 2 with "Site [mini]" gives true; type 2 with "Site" gives false; type 0 with
        /// "[mini]" gives false.
        /// </summary>
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            int result;
            

            Guid docPanelId = new Guid("{6FFBF500-905D-4D6B-8094-034273E097CE}");
            DockablePaneId dpId = new DockablePaneId(docPanelId);
            if (uiApp.GetDockablePane(dpId).IsShown())
            {
                return false;
            }

            if (uiApp.ActiveUIDocument != null && uiApp.ActiveUIDocument.Document != null && uiApp.ActiveUIDocument.Document.ActiveView != null)
            {
                int mType = AnalyticalViewEntityManager.GetModelTypeProperty(uiApp.ActiveUIDocument.Document.ActiveView);
                Boolean isAnalyticalType = mType== 2||  mType==1;
                
                string modelName = AnalyticalViewEntityManager.GetModelName(uiApp.ActiveUIDocument.Document.ActiveView);

                // Contains is an ordinal, case-sensitive match, so "[MINI]" does not qualify.
                if (modelName.Contains("[mini]") && isAnalyticalType)
                {
                    result = 1;
                }
                else
                {
                    result = 0;
                }
            }
            else 
            {
                return false;
            }
            return result != 0;
        }
    }


    /// <summary>
    /// Availability class whose check always returns false, so any button that names it stays
    /// disabled.
    /// </summary>
    public class CommandAvailAnalyse : IExternalCommandAvailability
    {
        public CommandAvailAnalyse()
        {
        }
        public bool IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            return false;
        }
    }
}
