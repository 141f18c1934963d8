/*
 * The docked menu of an add-in: its groups in order.
 */
using System.Collections.Generic;

namespace Tallenex.AppApi.Models.Menu
{
    public class DocableMenu
    {
        public List<DocableMenuGroup> MenuGroups { get; } = new List<DocableMenuGroup>();
    }
}
