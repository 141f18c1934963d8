using System.Collections.Generic;

namespace Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// A field (column) the browser can group by, with its caption and the parameter groups it belongs to.
    /// </summary>
    public class Field
    {
        public string Name;
        /// <summary>The caption shown for the field; else the text of its language code (mlCode); else its name.</summary>
        public string Caption;
        public string mlCode;
        public List<string> GroupCollection = new List<string>();
    }
}
