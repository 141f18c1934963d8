using Autodesk.Revit.DB;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.CutOpening.PersistenceData
{
    public class ElementPair
    {
        private const string ParameterName_Slope = "Slope";

        /// <summary>
        /// Writes the slope of the host face (the angle of its normal to the vertical, in radians) into the opening and returns it.
        /// </summary>
        public static double SetSlope(FamilyInstance opening, XYZ faceNormal)
        {
            double slope = faceNormal.AngleTo(XYZ.BasisZ);
            opening.SetParameterValue(ParameterName_Slope, slope);
            return slope;
        }
    }
}
