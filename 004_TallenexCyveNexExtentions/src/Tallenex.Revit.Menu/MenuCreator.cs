using System.Linq;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// Builds a panel on Revit's ribbon.
    /// </summary>
    public class MenuCreator
    {
        /// <summary>
        /// Builds the panel on the Add-Ins tab.
        /// </summary>
        public static void Create(UIControlledApplication application, Panel panel)
        {
            Fill(application.CreateRibbonPanel(panel.DisplayName), panel);
        }

        /// <summary>
        /// Builds the panel on the component's own tab, else on the package's tab, else on the Add-Ins tab.
        /// </summary>
        public static void Create(UIControlledApplication application, Panel panel, string tabName, string componentTabName)
        {
            string tab = string.IsNullOrEmpty(componentTabName) ? tabName : componentTabName;
            if (string.IsNullOrEmpty(tab))
            {
                Create(application, panel);
                return;
            }

            try
            {
                application.CreateRibbonTab(tab);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                // the tab is shared with the package's other tools
            }
            Fill(application.CreateRibbonPanel(tab, panel.DisplayName), panel);
        }

        private static void Fill(RibbonPanel ribbonPanel, Panel panel)
        {
            foreach (DropDownButton dropDown in panel.Items.OfType<DropDownButton>())
            {
                PulldownButton pulldown = (PulldownButton)ribbonPanel.AddItem(new PulldownButtonData(dropDown.Id, dropDown.DisplayName) { LargeImage = dropDown.LargeImage });
                foreach (MenuEntry item in dropDown.Items)
                {
                    if (item is Command command)
                    {
                        pulldown.AddPushButton(NewButtonData(command));
                    }
                    else
                    {
                        pulldown.AddSeparator();
                    }
                }
                dropDown.CreatedButton = pulldown;
            }
        }

        private static PushButtonData NewButtonData(Command command)
        {
            return new PushButtonData(command.Name, command.Text, command.AssemblyPath, command.ClassName) { Image = command.Image, LargeImage = command.Image };
        }
    }
}
