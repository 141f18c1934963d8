using Autodesk.Revit.DB;
using TeldaNex.MepUtils;

namespace Tallenex.CyveNex.Extentions.MEP.Common
{
    public class HangersManager
    {
        /// <summary>The profile of the element's biggest connector; Invalid when it has none.</summary>
        public static ConnectorProfileType GetShape(Element element)
        {
            Connector connector = ConnectorUtils.GetBiggestConnectorByArea(ConnectorUtils.GetConnectors(element));
            return connector == null ? ConnectorProfileType.Invalid : connector.Shape;
        }
    }
}
