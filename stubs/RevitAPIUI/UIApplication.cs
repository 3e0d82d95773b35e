// Stand-in for the Revit 2020 API (RevitAPIUI.dll), not Autodesk's code: the UI application, the
// UI document, external commands, applications and events.
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Succeeded = 0
    }

    public class UIApplication
    {
        // Stand-in only: Revit makes the UI application itself. activeUIDocument may be null.
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        public UIDocument ActiveUIDocument { get; }

        public DockablePane GetDockablePane(DockablePaneId id) => new DockablePane(id);
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection();
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }

        // Setting it makes the view the document's active view.
        public View ActiveView
        {
            get { return Document.ActiveView; }
            set { Document.ActiveView = value; }
        }
    }

    public class UIControlledApplication
    {
        internal UIControlledApplication() { }

        /// <summary>
        /// These events are never raised here, while Revit raises them when a view is activated or
        /// a dockable frame is shown or hidden.
        /// </summary>
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            // Title and provider are ignored, so SetupDockablePane is never called here, while
            // Revit calls it to build the pane.
            DockablePane.Register(id);
        }

        public RibbonPanel CreateRibbonPanel(string panelName) => new RibbonPanel(panelName);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        internal ExternalCommandData() { }

        public UIApplication Application { get; set; }
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public enum ExternalEventRequest
    {
        Accepted
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    // Revit runs the handler later, in its API context; the stand-in has no such loop.
    public class ExternalEvent
    {
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            this.handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>
        /// The handler is never run here, while Revit queues it and later calls its Execute.
        /// </summary>
        public ExternalEventRequest Raise() => ExternalEventRequest.Accepted;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs() { }
    }

    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        internal DockableFrameVisibilityChangedEventArgs() { }

        public DockablePaneId PaneId { get; }
    }
}
