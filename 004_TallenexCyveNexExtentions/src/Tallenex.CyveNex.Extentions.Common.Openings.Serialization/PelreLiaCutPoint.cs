using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// A point (or vector) of a saved cut-out, kept as its three coordinates in feet.
    /// </summary>
    public class PelreLiaCutPoint
    {
        public double X;
        public double Y;
        public double Z;

        public PelreLiaCutPoint()
        {
        }

        public PelreLiaCutPoint(XYZ point)
        {
            X = point.X;
            Y = point.Y;
            Z = point.Z;
        }

        public XYZ GetXYZ()
        {
            return new XYZ(X, Y, Z);
        }
    }
}
