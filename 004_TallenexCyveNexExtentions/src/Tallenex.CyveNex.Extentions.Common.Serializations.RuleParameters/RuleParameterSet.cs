using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.UnitUtilities;

namespace Tallenex.CyveNex.Extentions.Common.Serializations.RuleParameters
{
    /// <summary>
    /// The rule parameters a form lists, one row each.
    /// </summary>
    public class RuleParameterSet
    {
        public List<RuleParameter> RuleParameters { get; set; } = new List<RuleParameter>();

        /// <summary>The width of the captions' column.</summary>
        public int CaptionWidth { get; set; }

        public RuleParameter GetRuleParameter(string name)
        {
            return RuleParameters.FirstOrDefault(r => r.Name == name);
        }

        /// <summary>
        /// Adds a measured value, given in Revit's internal unit, as text in the document's display unit in the given format.
        /// </summary>
        public void AddRuleParameter(Document doc, string name, string caption, UnitType unitType, double value, string unitFormat, bool readOnly, bool separator, string description)
        {
            RuleParameter ruleParameter = new RuleParameter();
            ruleParameter.Name = name;
            ruleParameter.Caption = caption;
            ruleParameter.SetDataType(typeof(double));
            ruleParameter.UnitType = unitType;
            ruleParameter.ValueString = string.Format(unitFormat, MyUnit.CovertFromAPI(doc, unitType, value));
            ruleParameter.ReadOnly = readOnly;
            ruleParameter.Separtator = separator;
            ruleParameter.Description = description;
            RuleParameters.Add(ruleParameter);
        }

        public bool GetValueBoolean(string name)
        {
            return bool.Parse(GetRuleParameter(name).ValueString);
        }

        /// <summary>
        /// The measured value, typed in the document's display unit, in Revit's internal unit; defaultValue when it is not a number.
        /// </summary>
        public double GetValueDouble(Document doc, UnitType unitType, string name, double defaultValue)
        {
            double value;
            if (!double.TryParse(GetRuleParameter(name).ValueString, out value))
            {
                return defaultValue;
            }
            return MyUnit.CovertToAPI(value, doc, unitType);
        }
    }
}
