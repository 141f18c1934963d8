using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Controls.SortMark;

namespace Tallenex.CyveNex.Extentions.Common.ParametersLogics
{
    /// <summary>
    /// Checks the parameter that a level or elevation is written into before the command writes it.
    /// </summary>
    public static class ParametersViewForHangersLevel
    {
        /// <summary>
        /// Whether the command can write the parameter: each element (on its own, openings in and out: the one way the options
        /// give) has it and may change it; the parameters to show then in parameters.
        /// </summary>
        public static bool ControlIfExtendableAndCanBeExecuted(ref string parameterName, Document document, List<Element> elements, SortMarkOption sortMarkOption, SortMarkOptionOpening sortMarkOptionOpening, out List<string> parameters)
        {
            string name = parameterName;
            bool canBeExecuted = elements.Count > 0 && elements.All(e => e.Document == document && e.LookupParameter(name) != null && !e.LookupParameter(name).IsReadOnly);
            parameters = canBeExecuted ? new List<string> { parameterName } : new List<string>();
            return canBeExecuted;
        }
    }
}
