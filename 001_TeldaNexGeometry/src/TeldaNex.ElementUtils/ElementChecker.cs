using System.Collections.Generic;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;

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

        /// <summary>
        /// Whether the element comes from an IFC model: it has an IFC GUID but no location curve. The pair then keeps its GUID
        /// and the data read from it.
        /// </summary>
        public static bool IsElementIFCElement(Element element, PelreLiaElementPair pair)
        {
            string guid = ParameterUtils.GetParameterValueString(element, BuiltInParameter.IFC_GUID);
            if (string.IsNullOrEmpty(guid) || element.Location is LocationCurve)
            {
                return false;
            }
            pair.IsIFCElement = true;
            pair.IFC_GUID = guid;
            pair.IFCElementData = new IFCElementData(element);
            return true;
        }

        private static bool IsOfCategory(Element element, HashSet<BuiltInCategory> categories)
        {
            return element?.Category != null && categories.Contains((BuiltInCategory)element.Category.Id.IntegerValue);
        }
    }
}
