using System.Collections.Generic;

namespace Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// The grouping the user chose: the fields in their order, the groups, and the fields' indexes in the filter.
    /// </summary>
    public class ElementFilterSelected
    {
        public List<string> Fields = new List<string>();
        public List<string> Groups = new List<string>();
        public List<int> Indexes = new List<int>();
    }
}
