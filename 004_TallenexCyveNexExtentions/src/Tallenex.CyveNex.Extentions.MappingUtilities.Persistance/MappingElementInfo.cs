using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.MappingUtilities.Persistance
{
    /// <summary>
    /// An element type of a mapping (a host type, or a damper type of a connector shape) and the types mapped to it.
    /// </summary>
    public class MappingElementInfo
    {
        public string Family;
        public string Type;
        public int connectorProfileType = (int)ConnectorProfileType.Invalid;
        public List<MappingElementInfo> mappedTo = new List<MappingElementInfo>();

        /// <summary>"family: type", as ElementInfoUtils.GetFamilyAndTypeName names an element of the type.</summary>
        [XmlIgnore]
        public string FamilyAndType
        {
            get { return Family + ": " + Type; }
        }

        /// <summary>
        /// The element types as mapping entries, each with the connector shape read for it; a type's family is its own family name.
        /// </summary>
        public static List<MappingElementInfo> CreateMappingElementsInfo(List<ElementInfoCS> elements)
        {
            return elements.Select(e => new MappingElementInfo
            {
                Family = (e.Element as ElementType)?.FamilyName ?? e.Family,
                Type = e.Type,
                connectorProfileType = (int)e.connectorProfileType
            }).ToList();
        }
    }
}
