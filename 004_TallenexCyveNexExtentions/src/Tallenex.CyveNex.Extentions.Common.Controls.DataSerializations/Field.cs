using System.Collections.Generic;

namespace Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// A field (column) the browser can group by, with the parameter groups it belongs to.
    /// </summary>
    public class Field
    {
        public string Name;
        public List<string> GroupCollection = new List<string>();
    }
}
