using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Tallenex.CyveNex.Extentions.InsertElements.VirtualGrid.Grouping
{
    /// <summary>
    /// Revit groups of the elements inserted by the virtual grid.
    /// </summary>
    public class RvtGroup
    {
        /// <summary>
        /// The family instances in the space that belong to the Revit group with the given id.
        /// </summary>
        public static List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            return new FilteredElementCollector(space.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(instance => instance.Space != null && instance.Space.Id == space.Id && instance.GroupId.IntegerValue.ToString() == groupID)
                .ToList();
        }
    }
}
