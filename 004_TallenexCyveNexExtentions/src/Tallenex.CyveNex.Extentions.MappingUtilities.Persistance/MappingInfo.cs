using System.Collections.Generic;

namespace Tallenex.CyveNex.Extentions.MappingUtilities.Persistance
{
    /// <summary>
    /// A saved mapping: the host types, each with the damper types mapped to it.
    /// </summary>
    public class MappingInfo
    {
        public List<MappingElementInfo> MappingElementsInfo = new List<MappingElementInfo>();
    }
}
