// Stand-in for the Revit 2020 API (RevitAPIUI.dll), not Autodesk's code: ribbon panels and
// buttons. They keep what is set on them; nothing is shown.
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Every item data becomes a PushButton here, and duplicate names are accepted, while
            // Revit creates the item type that matches the data and rejects a name already in the
            // panel.
            RibbonItem item = new PushButton(itemData.Name);
            items.Add(item);
            return item;
        }
    }

    public class RibbonItem
    {
        internal RibbonItem(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class RibbonButton : RibbonItem
    {
        internal RibbonButton(string name) : base(name) { }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(string name) : base(name) { }
    }

    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal ButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }
}
