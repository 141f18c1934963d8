using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.MappingUtilities.Persistance;
using TeldaNex.MepUtils;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// A saved fire damper as found in the model now: the damper, its connectors and the elements joined to them, its host, and what
    /// changed (with the new position or type it needs).
    /// </summary>
    public class DamperInfoWithChanges
    {
        public DamperInfo damperInfo;
        public FamilyInstance damperElement;
        public List<Connector> damperConnectors;
        public Element oHostElement;
        public List<PointConnectorElement> connectedElements;
        public List<ElementChangeType> ElementChangeTypeList = new List<ElementChangeType>();
        public int ProfileShape = -1;
        public FamilySymbol newDamperSymbol;
        public MappingElementInfo newDamperMappingInfo;
        public XYZ newInsertionPoint;
        public XYZ translation;

        /// <summary>Whether the damper has a change that updating makes (a new position, size or type).</summary>
        public bool ChangesExist()
        {
            return ElementChangeTypeList.Any(c => ElementChangeTypeUtils.NodesWithChangesForDampers.Contains(ElementChangeTypeUtils.GetName(c)));
        }
    }
}
