using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// Shows in Revit the elements of the rows selected in a browser.
    /// </summary>
    public class BidBrowserElementManager
    {
        protected BidBrowser _formBidBrowser;
        protected string _elementObjectColumnName;
        protected UIDocument _uidoc;

        public void Init(BidBrowser browser, string elementObjectColumnName, UIApplication uiApp)
        {
            _formBidBrowser = browser;
            _elementObjectColumnName = elementObjectColumnName;
            _uidoc = uiApp.ActiveUIDocument;
        }

        /// <summary>Selects the elements of the selected rows in Revit and shows them.</summary>
        public void ShowElement()
        {
            List<ElementId> ids = _formBidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>()
                .Select(c => ((DataRowView)c.OwningRow.DataBoundItem).Row[_elementObjectColumnName] as ElementInfoCS)
                .Where(e => e != null && e.Element != null).Select(e => e.Element.Id).Distinct().ToList();
            _uidoc.Selection.SetElementIds(ids);
            if (ids.Count > 0)
            {
                _uidoc.ShowElements(ids);
            }
        }
    }
}
