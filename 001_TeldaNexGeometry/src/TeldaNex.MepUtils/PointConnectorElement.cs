using Autodesk.Revit.DB;

namespace TeldaNex.MepUtils
{
    /// <summary>
    /// An element connected at a point (the connector's origin).
    /// </summary>
    public class PointConnectorElement
    {
        public XYZ Origin;
        public Element element;

        public PointConnectorElement(XYZ origin, Element element)
        {
            Origin = origin;
            this.element = element;
        }
    }
}
