using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.InsertElements.InsertElements
{
    /// <summary>
    /// The directions of an MEP curve's width and height, across its axis.
    /// </summary>
    public class MepCurveWHVectors
    {
        public XYZ WidthVector;
        public XYZ HeigthVector;
        public Connector Connector;
    }
}
