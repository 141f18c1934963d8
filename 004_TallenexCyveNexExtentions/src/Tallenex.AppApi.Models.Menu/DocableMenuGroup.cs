/*
 * A group of the docked menu: its caption and its commands in order.
 */
using System.Collections.Generic;

namespace Tallenex.AppApi.Models.Menu
{
    public class DocableMenuGroup
    {
        public DocableMenuGroupDefinition Definition { get; } = new DocableMenuGroupDefinition();
        public List<DockableMenuItem> MenuItems { get; } = new List<DockableMenuItem>();
    }
}
