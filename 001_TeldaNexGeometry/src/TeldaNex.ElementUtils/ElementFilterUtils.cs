using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class ElementFilterUtils
    {
        /// <summary>
        /// A category filter for each of the categories given by their integer ids (to be joined, e.g. by a LogicalOrFilter).
        /// </summary>
        public static IList<ElementFilter> GetCategoryFilter(List<int> categories)
        {
            return categories.Select(c => (ElementFilter)new ElementCategoryFilter((BuiltInCategory)c)).ToList();
        }
    }
}
