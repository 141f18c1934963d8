using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// A line of a saved cut-out (the location line of the cut element, an edge), kept as its end points' coordinates.
    /// </summary>
    public class CORvtCutLine
    {
        public double X0;
        public double Y0;
        public double Z0;
        public double X1;
        public double Y1;
        public double Z1;

        public CORvtCutLine()
        {
        }

        public CORvtCutLine(XYZ start, XYZ end)
        {
            X0 = start.X;
            Y0 = start.Y;
            Z0 = start.Z;
            X1 = end.X;
            Y1 = end.Y;
            Z1 = end.Z;
        }

        public Line GetGeometryLine(Document doc)
        {
            return Line.CreateBound(new XYZ(X0, Y0, Z0), new XYZ(X1, Y1, Z1));
        }

        public Line GetGeometryLine(UIApplication uiApp)
        {
            return GetGeometryLine(uiApp.ActiveUIDocument.Document);
        }

        public XYZ GetP0()
        {
            return new XYZ(X0, Y0, Z0);
        }

        public XYZ GetP1()
        {
            return new XYZ(X1, Y1, Z1);
        }

        /// <summary>
        /// The line between the two points, running upwards (from the lower point to the higher one).
        /// </summary>
        public Line ToLinePositiveZ(Document doc)
        {
            return Z1 < Z0 ? Line.CreateBound(GetP1(), GetP0()) : Line.CreateBound(GetP0(), GetP1());
        }
    }
}
