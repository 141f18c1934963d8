using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace TeldaNex.ElementUtils
{
    public class ElementInfoUtils
    {
        /// <summary>
        /// The element's type; looked up in doc, or in the element's own document when doc is null.
        /// </summary>
        public static Element GetObjectTypeAsElement(Element element, Document doc = null)
        {
            return (doc ?? element.Document).GetElement(element.GetTypeId());
        }

        /// <summary>
        /// The element's family and type names (an element type's own), the two as "family: type", and the space a family instance stands in.
        /// </summary>
        public static void GetFamilyAndTypeInfo(Element element, out string family, out string type, out string familyAndType, out Space space)
        {
            ElementType elementType = element as ElementType ?? GetObjectTypeAsElement(element) as ElementType;
            family = elementType?.FamilyName ?? element.Category?.Name ?? string.Empty;
            type = elementType?.Name ?? element.Name;
            familyAndType = family + ": " + type;
            space = (element as FamilyInstance)?.Space;
        }

        /// <summary>
        /// The element's family and type as "family: type".
        /// </summary>
        public static string GetFamilyAndTypeName(Element element)
        {
            GetFamilyAndTypeInfo(element, out string family, out string type, out string familyAndType, out Space space);
            return familyAndType;
        }

        /// <summary>
        /// The name of the MEP system type of the element (duct or piping system); its system classification when it has no such type.
        /// </summary>
        public static string GetSystemTypeName(Element element)
        {
            Parameter systemType = ParameterUtils.GetParameter(element, BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM)
                ?? ParameterUtils.GetParameter(element, BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
            Element systemTypeElement = systemType == null ? null : element.Document.GetElement(systemType.AsElementId());
            return systemTypeElement?.Name ?? ParameterUtils.GetParameterValueString(element, BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM) ?? string.Empty;
        }

        /// <summary>
        /// Gives the element the type; success tells whether the element now has it.
        /// </summary>
        public static ElementId ChangeTypeId(ref Element element, ElementId typeId, ref bool success)
        {
            ElementId result = element.ChangeTypeId(typeId);
            success = element.GetTypeId() == typeId;
            return result;
        }
    }
}
