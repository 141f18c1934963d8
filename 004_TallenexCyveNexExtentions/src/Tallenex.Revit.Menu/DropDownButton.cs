using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// A large button that drops down the tool's commands.
    /// </summary>
    public class DropDownButton : MenuEntry
    {
        public DropDownButton(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; }
        public string DisplayName { get; }
        public Image LargeImage { get; set; }
        public List<MenuEntry> Items { get; } = new List<MenuEntry>();

        /// <summary>The button made on the ribbon, once MenuCreator has made it.</summary>
        public PulldownButton CreatedButton { get; internal set; }
    }
}
