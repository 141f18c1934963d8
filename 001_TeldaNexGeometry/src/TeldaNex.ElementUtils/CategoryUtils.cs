using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class CategoryUtils
    {
        /// <summary>
        /// The distinct categories of the elements, in the order they first appear.
        /// </summary>
        public static List<Category> ExtractAvailableCategoriesFromElements(List<Element> elements)
        {
            return elements.Where(e => e.Category != null).Select(e => e.Category).GroupBy(c => c.Id).Select(g => g.First()).ToList();
        }
    }
}
