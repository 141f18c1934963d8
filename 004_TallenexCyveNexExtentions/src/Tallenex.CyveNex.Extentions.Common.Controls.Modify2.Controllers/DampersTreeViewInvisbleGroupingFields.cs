using System.Collections.Generic;
using Tallenex.CyveNex.Extentions.Common.Openings;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The fields the dampers tree groups by that the grid does not show: the change type and the damper.
    /// </summary>
    public class DampersTreeViewInvisbleGroupingFields
    {
        public List<string> InvisibleGroupingFields = new List<string> { GlobalParametersOpenings.ChangeTypeOpeningFiledName, GlobalConstantsBid.GroupingParameter_DamperUID };
    }
}
