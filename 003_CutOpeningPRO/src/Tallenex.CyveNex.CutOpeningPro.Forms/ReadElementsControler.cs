using Tallenex.CyveNex.Extentions.Common.Controls;
using Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations;

namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    /// <summary>
    /// The grouping of the crossings' grid (read elements, add and modify openings): by the cutting elements (mechanical) or by their hosts (structural).
    /// </summary>
    public class ReadElementsControler : BidBrowserControler
    {
        public ReadElementsControler()
        {
            serializationName = "ReadElementsGrouping.XML";
        }

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            base.GetFilter(out filter, out filterSelected);
            filter.Groups.Add(new Group { Name = "MechanicalGrouping" });
            filter.Groups.Add(new Group { Name = "StructuralGrouping" });
        }
    }
}
