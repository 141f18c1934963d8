using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public static class ElementExtentions
    {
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
    }
}
