using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.Extentions.Common;

namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    public class CutOpeningLogUtility
    {
        /// <summary>
        /// Selects in Revit the elements of the log's selected rows.
        /// </summary>
        public static void LoggerDataGrid_SelectionChanged(object sender, EventArgs e)
        {
            Element[] elements = ((DataGridView)sender).SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow.Cells[Logger.ElementColumnName].Value)
                .OfType<Element>().Distinct().ToArray();
            if (elements.Length > 0)
            {
                new UIDocument(elements[0].Document).Selection.SetElementIds(elements.Select(x => x.Id).ToList());
            }
        }
    }
}
