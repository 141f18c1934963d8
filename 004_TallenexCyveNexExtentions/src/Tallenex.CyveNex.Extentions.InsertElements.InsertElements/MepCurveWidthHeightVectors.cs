using Autodesk.Revit.DB;
using TeldaNex.Geometry;
using TeldaNex.MepUtils;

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
            return new MepCurveWHVectors { WidthVector = width, HeigthVector = width.CrossProduct(line.Direction).Normalize() };
        }

        /// <summary>
        /// The width and height of the MEP curve turned to point up or along the positive axes, with the connector that gives its size.
        /// </summary>
        public static MepCurveWHVectors GetMepCurveWHVectorsByPositiveDirection(MEPCurve mepCurve)
        {
            MepCurveWHVectors vectors = GetMepCurveWHVectors(mepCurve);
            if (vectors.WidthVector.X + vectors.WidthVector.Y + vectors.WidthVector.Z < 0)
            {
                vectors.WidthVector = -vectors.WidthVector;
            }
            if (vectors.HeigthVector.Z < 0)
            {
                vectors.HeigthVector = -vectors.HeigthVector;
            }
            vectors.Connector = ConnectorUtils.GetConnectors(mepCurve)[0];
            return vectors;
        }
    }
}
