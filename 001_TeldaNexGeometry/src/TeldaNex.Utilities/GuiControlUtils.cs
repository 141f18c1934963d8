using System.Linq;
using System.Windows.Forms;

namespace TeldaNex.Utilities
{
    public class GuiControlUtils
    {
        /// <summary>
        /// The menu item of the name among the items or their sub-items; null when there is none.
        /// </summary>
        public static ToolStripMenuItem GetToolStripMenuItemByName(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = item.Name == name ? item : GetToolStripMenuItemByName(item.DropDownItems, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Enables or disables the menu item, if there is one.
        /// </summary>
        public static void SetMenuItemEnabled(ref ToolStripMenuItem menuItem, bool enabled)
        {
            if (menuItem != null)
            {
                menuItem.Enabled = enabled;
            }
        }
    }
}
