using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class SubComponentsUtils
    {
        /// <summary>
        /// How deep the element is nested in other family instances: 0 for an element placed in the model itself.
        /// </summary>
        public static int GetNestLevel(Element element)
        {
            int level = 0;
            for (Element parent = (element as FamilyInstance)?.SuperComponent; parent != null; parent = (parent as FamilyInstance)?.SuperComponent)
            {
                level++;
            }
            return level;
        }
    }
}
