using Autodesk.Revit.DB;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.CutOpening
{
    /// <summary>
    /// Sizes read from the cut elements of the documents.
    /// </summary>
    public class CutDocumentManager
    {
        /// <summary>The outer diameter of a pipe; 0 for other elements.</summary>
        public static double GetPipeOuterDiameter(Element element)
        {
            return ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.RBS_PIPE_OUTER_DIAMETER);
        }

        /// <summary>The inner diameter of a pipe; 0 for other elements.</summary>
        public static double GetPipeInnerDiameter(Element element)
        {
            return ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM);
        }
    }
}
