using Autodesk.Revit.DB;
using TeldaNex.Geometry;

namespace Tallenex.CyveNex.Extentions.InsertElements.InsertElements
{
    public class MepCurveWidthHeightVectors
    {
        /// <summary>
        /// The width of an MEP curve lies level across its axis (along X for a vertical one), its height across both; null without a location line.
        /// </summary>
        public static MepCurveWHVectors GetMepCurveWHVectors(MEPCurve mepCurve)
        {
            Line line = LocationUtils.GetLocationCurveCurve(mepCurve) as Line;
            if (line == null)
            {
                return null;
            }
            XYZ width = VectorUtils.IsVertical(line.Direction) ? XYZ.BasisX : line.Direction.CrossProduct(XYZ.BasisZ).Normalize();
            return new MepCurveWHVectors { WidthVector = width, HeightVector = width.CrossProduct(line.Direction).Normalize() };
        }
    }
}
