using System.Collections.Generic;

namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// A ribbon panel of the tool, as MenuCreator builds it.
    /// </summary>
    public class Panel
    {
        public Panel(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; }
        public string DisplayName { get; }
        public List<MenuEntry> Items { get; } = new List<MenuEntry>();
    }
}
