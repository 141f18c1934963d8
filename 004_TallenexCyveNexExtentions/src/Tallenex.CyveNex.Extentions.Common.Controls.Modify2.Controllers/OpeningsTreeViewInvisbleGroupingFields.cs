using System.Collections.Generic;
using Tallenex.CyveNex.Extentions.Common.Openings;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The fields the openings tree groups by that the grid does not show: the change type and the opening.
    /// </summary>
    public class OpeningsTreeViewInvisbleGroupingFields
    {
        public List<string> InvisibleGroupingFields = new List<string> { GlobalParametersOpenings.ChangeTypeOpeningFiledName, "OpeningUID" };
    }
}
