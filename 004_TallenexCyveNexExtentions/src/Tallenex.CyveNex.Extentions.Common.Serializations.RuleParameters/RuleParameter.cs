using System;
using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common.Serializations.RuleParameters
{
    /// <summary>
    /// One named value of a rule set, kept as text, with the caption a form shows it under.
    /// </summary>
    public class RuleParameter
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public string ValueString { get; set; }
        public bool ReadOnly { get; set; }

        /// <summary>A row that only heads the rows below it.</summary>
        public bool Separtator { get; set; }

        internal Type DataType { get; private set; } = typeof(string);

        /// <summary>The unit type of a measured value; UT_Undefined for others.</summary>
        internal UnitType UnitType { get; set; } = UnitType.UT_Undefined;

        internal string Description { get; set; }

        public void SetDataType(Type dataType)
        {
            DataType = dataType;
        }
    }
}
