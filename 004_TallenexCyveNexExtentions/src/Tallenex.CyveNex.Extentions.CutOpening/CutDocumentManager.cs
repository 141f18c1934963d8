using Autodesk.Revit.DB;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.CutOpening
{
    /// <summary>
    /// Sizes read from the cut elements of the documents.
    /// </summary>
    public class CutDocumentManager
    {
        /// <summary>The outer diameter of a pipe; null for other elements.</summary>
        public static double? GetPipeOuterDiameter(Element element)
        {
            return GetValue(element, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);
        }

        /// <summary>The inner diameter of a pipe; null for other elements.</summary>
        public static double? GetPipeInnerDiameter(Element element)
        {
            return GetValue(element, BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
        }

        private static double? GetValue(Element element, BuiltInParameter parameterId)
        {
            Parameter parameter = ParameterUtils.GetParameter(element, parameterId);
            return parameter != null && parameter.HasValue ? parameter.AsDouble() : (double?)null;
        }
    }
}
