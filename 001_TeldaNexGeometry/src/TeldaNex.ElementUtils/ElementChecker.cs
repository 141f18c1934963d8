using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class ElementChecker
    {
        private static readonly HashSet<BuiltInCategory> HorizontalHostCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_Floors, BuiltInCategory.OST_Ceilings, BuiltInCategory.OST_Roofs
        };

        private static readonly HashSet<BuiltInCategory> SupportedCategories = new HashSet<BuiltInCategory>
        {
            BuiltInCategory.OST_PipeCurves, BuiltInCategory.OST_DuctCurves, BuiltInCategory.OST_FlexDuctCurves,
            BuiltInCategory.OST_CableTray, BuiltInCategory.OST_Conduit
        };

        /// <summary>
        /// Whether the element is a host lying flat (floor, ceiling or roof), which a vertical element crosses.
        /// </summary>
        public static bool IsHostHorizontalCategory(Element element)
        {
            return IsOfCategory(element, HorizontalHostCategories);
        }

        /// <summary>
        /// Whether the element is of a kind openings are cut for: a pipe, duct, flexible duct, cable tray or conduit.
        /// </summary>
        public static bool IsTypeSupported(Element element)
        {
            return IsOfCategory(element, SupportedCategories);
        }

        /// <summary>
        /// Whether the opening is a round one: its family has a diameter parameter.
        /// </summary>
        public static bool IsOpeningRound(Element opening)
        {
            return ParameterUtils.GetMultiLanguageParameter(opening, "D_ParameterName") != null;
        }

        private static bool IsOfCategory(Element element, HashSet<BuiltInCategory> categories)
        {
            return element?.Category != null && categories.Contains((BuiltInCategory)element.Category.Id.IntegerValue);
        }
    }
}
