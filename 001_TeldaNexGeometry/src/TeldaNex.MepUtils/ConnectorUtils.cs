using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TeldaNex.MepUtils
{
    public class ConnectorUtils
    {
        #region Connectors

        /// <summary>
        /// The connectors of an MEP curve or of an MEP family instance; none for other elements.
        /// </summary>
        public static List<Connector> GetConnectors(Element element)
        {
            ConnectorManager manager = (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel?.ConnectorManager;
            return manager == null ? new List<Connector>() : manager.Connectors.Cast<Connector>().ToList();
        }

        /// <summary>
        /// The element's connector nearest to the point.
        /// </summary>
        public static Connector GetConnectorNearest(Element element, XYZ point)
        {
            return GetConnectors(element).OrderBy(c => c.Origin.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>
        /// The connector of the list farthest from the point.
        /// </summary>
        public static Connector GetConnectorFarthest(List<Connector> connectors, XYZ point)
        {
            return connectors.OrderByDescending(c => c.Origin.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>
        /// The connector of the list with the largest cross-section.
        /// </summary>
        public static Connector GetBiggestConnectorByArea(List<Connector> connectors)
        {
            return connectors.OrderByDescending(GetArea).FirstOrDefault();
        }

        /// <summary>
        /// The profile of the symbol's connectors, as its family defines them: the first connector element with a profile in the family's
        /// document (opened with EditFamily, outside a transaction, and closed); Invalid when it has none.
        /// </summary>
        public static ConnectorProfileType GetShape(FamilySymbol symbol)
        {
            Document familyDocument = symbol.Document.EditFamily(symbol.Family);
            try
            {
                return new FilteredElementCollector(familyDocument).OfClass(typeof(ConnectorElement)).Cast<ConnectorElement>()
                    .FirstOrDefault(c => c.Shape != ConnectorProfileType.Invalid)?.Shape ?? ConnectorProfileType.Invalid;
            }
            finally
            {
                familyDocument.Close(false);
            }
        }

        /// <summary>
        /// Whether every connector of the list has the size of the MEP curve's connector (its radius, or its width and height).
        /// </summary>
        public static bool AreDimentionsEqualByMepCurveConnector(Connector mepCurveConnector, List<Connector> connectors)
        {
            const double tolerance = 1.0e-6;
            return connectors.All(c => mepCurveConnector.Shape == ConnectorProfileType.Round
                ? System.Math.Abs(c.Radius - mepCurveConnector.Radius) < tolerance
                : System.Math.Abs(c.Width - mepCurveConnector.Width) < tolerance && System.Math.Abs(c.Height - mepCurveConnector.Height) < tolerance);
        }

        /// <summary>
        /// Gives every connector of the list the size of the MEP curve's connector; whether they all have it afterwards.
        /// </summary>
        public static bool SetDimmensionsByMepCurveConnector(Connector mepCurveConnector, List<Connector> connectors)
        {
            foreach (Connector connector in connectors)
            {
                if (mepCurveConnector.Shape == ConnectorProfileType.Round)
                {
                    connector.Radius = mepCurveConnector.Radius;
                }
                else
                {
                    connector.Width = mepCurveConnector.Width;
                    connector.Height = mepCurveConnector.Height;
                }
            }
            return AreDimentionsEqualByMepCurveConnector(mepCurveConnector, connectors);
        }

        /// <summary>
        /// Gives the connectors of the family instance the size of the MEP curve's connector.
        /// </summary>
        public static void SetDimentionsByMepCurveConnector(FamilyInstance instance, Connector mepCurveConnector)
        {
            SetDimmensionsByMepCurveConnector(mepCurveConnector, GetConnectors(instance));
        }

        private static double GetArea(Connector connector)
        {
            return connector.Shape == ConnectorProfileType.Round ? System.Math.PI * connector.Radius * connector.Radius : connector.Width * connector.Height;
        }

        #endregion

        #region Connected elements

        /// <summary>
        /// The elements connected to the connector; only those of the category when one is given.
        /// </summary>
        public static List<Element> GetConnectedElements(Connector connector, BuiltInCategory? category)
        {
            return GetConnectedOwners(connector)
                .Where(e => category == null || (e.Category != null && e.Category.Id.IntegerValue == (int)category.Value)).ToList();
        }

        /// <summary>
        /// The elements connected to the connector, but for those of the unique ids.
        /// </summary>
        public static List<Element> GetConnectedElements(Connector connector, HashSet<string> excludedUniqueIds)
        {
            return GetConnectedOwners(connector).Where(e => !excludedUniqueIds.Contains(e.UniqueId)).ToList();
        }

        /// <summary>
        /// The elements connected to the element's connectors, each with the point where it connects.
        /// </summary>
        public static List<PointConnectorElement> GetConnectedElementsByPointConnectorElement(Element element)
        {
            return GetConnectors(element).SelectMany(c => GetConnectedOwners(c).Select(o => new PointConnectorElement(c.Origin, o))).ToList();
        }

        private static IEnumerable<Element> GetConnectedOwners(Connector connector)
        {
            return connector.AllRefs.Cast<Connector>().Select(c => c.Owner).Where(o => o != null && o.Id != connector.Owner.Id).Distinct();
        }

        #endregion
    }
}
