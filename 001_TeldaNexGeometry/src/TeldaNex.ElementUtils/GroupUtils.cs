using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class GroupUtils
    {
        /// <summary>
        /// The id of the group the element is a member of; InvalidElementId when it is in none.
        /// </summary>
        public static ElementId GetGroupID(Element element)
        {
            return element.GroupId;
        }
    }
}
