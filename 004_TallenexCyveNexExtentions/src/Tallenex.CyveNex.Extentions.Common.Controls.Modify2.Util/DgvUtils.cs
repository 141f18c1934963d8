using System.Linq;
using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Util
{
    /// <summary>
    /// Helpers for the browser's grid.
    /// </summary>
    public static class DgvUtils
    {
        /// <summary>Whether all the selected cells are of one column.</summary>
        public static bool IsSelectedCellsOnSameColumn(DataGridViewSelectedCellCollection selectedCells)
        {
            return selectedCells.Cast<DataGridViewCell>().Select(c => c.ColumnIndex).Distinct().Count() == 1;
        }
    }
}
