using System.Collections.Generic;
using System.Data;
using Tallenex.CyveNex.Extentions.MappingUtilities.Persistance;

namespace Tallenex.CyveNex.Extentions.MappingUtilities
{
    /// <summary>
    /// A column of the mapping form (the damper types of one connector shape) and the types it offers.
    /// </summary>
    public class MappingColumnData
    {
        public DataColumn Column;
        public List<MappingElementInfo> MappingElementsInfo;

        public MappingColumnData(DataColumn column, List<MappingElementInfo> mappingElementsInfo)
        {
            Column = column;
            MappingElementsInfo = mappingElementsInfo;
        }
    }
}
