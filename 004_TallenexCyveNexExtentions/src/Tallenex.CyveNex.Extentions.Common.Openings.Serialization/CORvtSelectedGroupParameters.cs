using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// A grouping parameter of a cut element with the value it had when read.
    /// </summary>
    public class CORvtSelectedGroupParameters
    {
        public string ParameterName;
        public string ParameterValue;
        public BuiltInParameter oBuiltInParameter = BuiltInParameter.INVALID;
    }
}
