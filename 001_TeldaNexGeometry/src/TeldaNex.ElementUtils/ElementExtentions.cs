using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.Geometry;

namespace TeldaNex.ElementUtils
{
    public static class ElementExtentions
    {
        #region Parameters

        /// <summary>
        /// The element's built-in parameter; null when it has none.
        /// </summary>
        public static Parameter GetParameter(this Element element, BuiltInParameter parameterId)
        {
            return ParameterUtils.GetParameter(element, parameterId);
        }

        /// <summary>
        /// The element's parameter of the name; null when it has none.
        /// </summary>
        public static Parameter GetParameter(this Element element, string parameterName)
        {
            return ParameterUtils.GetParameter(element, parameterName);
        }

        public static Parameter GetMultiLanguageParameter(this Element element, string nameCode)
        {
            return ParameterUtils.GetMultiLanguageParameter(element, nameCode);
        }

        /// <summary>
        /// The value of the element's double parameter; null when it has none or the parameter has no value.
        /// </summary>
        public static double? GetParameterValue(this Element element, BuiltInParameter parameterId)
        {
            Parameter parameter = ParameterUtils.GetParameter(element, parameterId);
            return parameter != null && parameter.HasValue && parameter.StorageType == StorageType.Double ? parameter.AsDouble() : (double?)null;
        }

        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter parameterId)
        {
            return ParameterUtils.GetParameterValueAsDoubleNotNullable(element, parameterId);
        }

        /// <summary>
        /// The value of the double parameter; 0 when it has none.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(this Parameter parameter)
        {
            return parameter != null && parameter.HasValue ? parameter.AsDouble() : 0.0;
        }

        public static bool SetParameterValue(this Element element, BuiltInParameter parameterId, double value)
        {
            return ParameterUtils.SetParameterValue(element, parameterId, value);
        }

        public static bool SetParameterValue(this Element element, string parameterName, double value)
        {
            return ParameterUtils.SetParameterValue(element, parameterName, value);
        }

        /// <summary>
        /// Writes the text into the element's text parameter of the name; false when it has no such parameter it may change.
        /// </summary>
        public static bool SetParameterValue(this Element element, string parameterName, string value)
        {
            Parameter parameter = ParameterUtils.GetParameter(element, parameterName);
            return parameter != null && !parameter.IsReadOnly && parameter.StorageType == StorageType.String && parameter.Set(value);
        }

        public static bool SetParameterValue(this Parameter parameter, double value)
        {
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        #endregion

        #region Placement

        public static XYZ GetLocationPointPoint(this Element element)
        {
            return LocationUtils.GetLocationPointPoint(element);
        }

        /// <summary>
        /// The facing (or hand) orientation of a family instance; null for other elements.
        /// </summary>
        public static XYZ GetFacingOrientation(this Element element)
        {
            return (element as FamilyInstance)?.FacingOrientation;
        }

        public static XYZ GetHandOrientation(this Element element)
        {
            return (element as FamilyInstance)?.HandOrientation;
        }

        /// <summary>
        /// The host of a family instance; null for other elements.
        /// </summary>
        public static Element GetHostElement(this Element element)
        {
            return (element as FamilyInstance)?.Host;
        }

        public static Level GetLevel(this Element element)
        {
            return LevelUtils.GetLevel(element);
        }

        #endregion

        public static ElementType GetObjectTypeAsElement(this Element element)
        {
            return ElementInfoUtils.GetObjectTypeAsElement(element) as ElementType;
        }

        public static double GetFloorThickness(this Floor floor)
        {
            return FloorUtils.GetFloorThickness(floor);
        }

        public static Element GetElement(this UIApplication uiApp, int elementId)
        {
            return CollectorUtils.GetElement(uiApp, elementId);
        }

        public static Element GetElement(this Document doc, int elementId)
        {
            return CollectorUtils.GetElement(doc, elementId);
        }
    }
}
