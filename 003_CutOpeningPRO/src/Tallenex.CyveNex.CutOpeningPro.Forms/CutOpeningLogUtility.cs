using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.Extentions.Common;
using Tallenex.CyveNex.Extentions.Common.Openings;
using Tallenex.Mui;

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
    

        /// <summary>
        /// Logs the element with the reason it was left out, when there is one.
        /// </summary>
        public static void WriteLineIfNeeded(GlobalParametersOpenings.ExcludeReason excludeReason, Element element)
        {
            if (excludeReason != GlobalParametersOpenings.ExcludeReason.None)
            {
                Logger.WriteLine(Localization.GetString("excludeReason" + excludeReason, excludeReason.ToString()), element);
            }
        }

        /// <summary>
        /// Shows the log (under the title, the message when it is empty), whose rows select their elements in Revit, and forgets its messages.
        /// </summary>
        public static void ShowLogger(IWin32Window owner, string message, string title)
        {
            Logger.ShowLoggerWithElementSelection(string.IsNullOrEmpty(title) ? message : title, LoggerDataGrid_SelectionChanged);
            Logger.Dispose();
        }

        /// <summary>
        /// After reading the interference report: shows the elements left out, when some were; the import goes on when any element is left.
        /// </summary>
        public static bool ShowLoggerFromReadHTML(IWin32Window owner, int elementsCount, bool excludedElementsFound, string title)
        {
            if (excludedElementsFound && Logger.HasEntries())
            {
                ShowLogger(owner, Localization.GetString("messageExcludedElemenetsFoundReport"), title);
            }
            return elementsCount > 0;
        }
    }
}
