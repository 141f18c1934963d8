using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace TeldaNex.ElementUtils.SelectionFilter
{
    /// <summary>
    /// Lets the user pick only elements of the categories (with allow false: only elements of other categories).
    /// </summary>
    public class ElementCategoryFilter : ISelectionFilter
    {
        private readonly BuiltInCategory[] _categories;
        private readonly bool _allow;

        public ElementCategoryFilter(BuiltInCategory[] categories, bool allow)
        {
            _categories = categories;
            _allow = allow;
        }

        public bool AllowElement(Element elem)
        {
            return elem.Category != null && _categories.Contains((BuiltInCategory)elem.Category.Id.IntegerValue) == _allow;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
