// Stand-in for Autodesk Revit's API (RevitAPIUI): the ribbon that an external application fills at start-up.
// Images are System.Drawing images here (Revit's are WPF ImageSources, which Mono does not have).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication
    {
        private const string AddInsTab = "Add-Ins";
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>> { { AddInsTab, new List<RibbonPanel>() } };

        /// <summary>Stand-in only: the tabs in the order they were made, for the host to show.</summary>
        public IEnumerable<string> RibbonTabNames => _tabs.Keys;

        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName))
            {
                throw new Exceptions.ArgumentException("Tab '" + tabName + "' already exists.");
            }
            _tabs[tabName] = new List<RibbonPanel>();
        }

        public RibbonPanel CreateRibbonPanel(string panelName) { return CreateRibbonPanel(AddInsTab, panelName); }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!_tabs.TryGetValue(tabName, out List<RibbonPanel> panels))
            {
                throw new Exceptions.ArgumentException("Tab '" + tabName + "' does not exist.");
            }
            if (panels.Any(p => p.Name == panelName))
            {
                throw new Exceptions.ArgumentException("Panel '" + panelName + "' already exists.");
            }
            RibbonPanel panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// An unknown tab name throws KeyNotFoundException from the dictionary lookup in this stub,
        /// whereas Revit reports it as an ArgumentException.
        /// </summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName) { return _tabs[tabName].ToList(); }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name) { Name = name; }

        public string Name { get; }

        /// <summary>
        /// A name already used by an item in this panel is not checked: this stub adds the
        /// duplicate, whereas Revit throws an ArgumentException for it.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData.CreateItem();
            _items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() { return _items.ToList(); }
    }

    public enum ContextualHelpType { None, Url, ContextId, ChmFile }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        internal abstract RibbonItem CreateItem();
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name, text) { }
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
        internal override RibbonItem CreateItem() { return new PushButton(this); }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
        internal override RibbonItem CreateItem() { return new PulldownButton(this); }
    }

    public abstract class RibbonItem
    {
        private ContextualHelp _contextualHelp;

        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
        }

        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) { _contextualHelp = contextualHelp; }
        public ContextualHelp GetContextualHelp() { return _contextualHelp; }
    }

    public abstract class RibbonButton : RibbonItem
    {
        protected RibbonButton(ButtonData data) : base(data)
        {
            Image = data.Image;
            LargeImage = data.LargeImage;
        }

        public Image Image { get; set; }
        public Image LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _items = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            PushButton button = new PushButton(buttonData);
            _items.Add(button);
            return button;
        }

        /// <summary>Stand-in only: how many of the buttons come before each separator.</summary>
        public IList<int> SeparatorPositions { get; } = new List<int>();

        public void AddSeparator() { SeparatorPositions.Add(_items.Count); }

        public IList<PushButton> GetItems() { return _items.ToList(); }
    }
}
