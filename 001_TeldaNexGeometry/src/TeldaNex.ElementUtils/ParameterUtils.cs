using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class ParameterUtils
    {
        #region Get

        /// <summary>
        /// The element's built-in parameter; null when it has none.
        /// </summary>
        public static Parameter GetParameter(Element element, BuiltInParameter parameterId)
        {
            return element?.get_Parameter(parameterId);
        }

        /// <summary>
        /// The element's parameter of the name; null when it has none.
        /// </summary>
        public static Parameter GetParameter(Element element, string parameterName)
        {
            return string.IsNullOrEmpty(parameterName) ? null : element?.LookupParameter(parameterName);
        }

        /// <summary>
        /// The element's parameter whose name is the text of the code in the current language, or the code itself; null when it has neither.
        /// </summary>
        public static Parameter GetMultiLanguageParameter(Element element, string nameCode)
        {
            return GetParameter(element, Tallenex.Mui.Localization.GetString(nameCode)) ?? GetParameter(element, nameCode);
        }

        /// <summary>
        /// The value of the element's double parameter; 0 when it has none.
        /// </summary>
        public static double GetParameterValueAsDoubleNotNullable(Element element, BuiltInParameter parameterId)
        {
            Parameter parameter = GetParameter(element, parameterId);
            return parameter != null && parameter.HasValue ? parameter.AsDouble() : 0.0;
        }

        /// <summary>
        /// The value of the element's parameter as text (its string, or its value as Revit shows it); null when it has none.
        /// </summary>
        public static string GetParameterValueString(Element element, BuiltInParameter parameterId)
        {
            Parameter parameter = GetParameter(element, parameterId);
            if (parameter == null)
            {
                return null;
            }
            return parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
        }

        public static ParameterSet ParametersSet(Element element)
        {
            return new ParameterSet(element.Parameters);
        }

        /// <summary>
        /// Whether the parameter is a shared parameter the user may not see.
        /// </summary>
        public static bool IsParameterHidden(Definition definition)
        {
            return definition is ExternalDefinition external && !external.Visible;
        }

        #endregion

        #region Set

        public static bool SetParameterValue(Element element, BuiltInParameter parameterId, double value)
        {
            return SetParameterValue(GetParameter(element, parameterId), value);
        }

        public static bool SetParameterValue(Element element, string parameterName, double value)
        {
            return SetParameterValue(GetParameter(element, parameterName), value);
        }

        private static bool SetParameterValue(Parameter parameter, double value)
        {
            return parameter != null && !parameter.IsReadOnly && parameter.Set(value);
        }

        #endregion
    }
}
