using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TeldaNex.MepUtils
{
    public class MepCurveUtils
    {
        /// <summary>
        /// The MEP curves (pipes, ducts) joined to the instance at its connectors.
        /// </summary>
        public static List<MEPCurve> GetPipesOnConnectorsOFMepInstanceEnds(FamilyInstance instance, List<Connector> connectors)
        {
            return connectors.SelectMany(c => ConnectorUtils.GetConnectedElements(c, new HashSet<string> { instance.UniqueId }))
                .OfType<MEPCurve>().Distinct().ToList();
        }
    }
}
