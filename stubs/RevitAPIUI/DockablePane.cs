// Stand-in for the Revit 2020 API (RevitAPIUI.dll), not Autodesk's code: dockable panes. Each
// pane id has one shown state for the whole process.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Autodesk.Revit.UI
{
    public class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }

    public class DockablePane
    {
        private static readonly Dictionary<Guid, bool> shown = new Dictionary<Guid, bool>();
        private readonly Guid guid;

        internal DockablePane(DockablePaneId id)
        {
            guid = id.Guid;
            // Any id is registered here, so an unregistered pane is accepted, while Revit's
            // GetDockablePane throws for a pane that was never registered.
            Register(id);
        }

        public void Show() => SetShown(true);
        public void Hide() => SetShown(false);

        public bool IsShown()
        {
            lock (shown)
                return shown[guid];
        }

        internal static void Register(DockablePaneId id)
        {
            lock (shown)
            {
                if (!shown.ContainsKey(id.Guid))
                    shown.Add(id.Guid, false);
            }
        }

        private void SetShown(bool value)
        {
            lock (shown)
                shown[guid] = value;
        }
    }

    public enum DockPosition
    {
        Right = 59421
    }

    public class DockablePaneState
    {
        public DockablePaneState() { }

        public DockPosition DockPosition { get; set; }
    }

    public class DockablePaneProviderData
    {
        public DockablePaneProviderData() { }

        public FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
}
