using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// A panel a form places among its browser's buttons; it keeps the browser's elements, the selected ones and the
    /// grid's sort and filter over a data refresh, so that the reopened form shows them again.
    /// </summary>
    public class MultiConfigurationController2 : UserControl
    {
        protected ElementBrowserModify2 _elementBrowser;
        public List<ElementInfoCS> AllElements;
        public HashSet<ElementInfoCS> SelectedElements;
        public bool IsLoaded;

        /// <summary>The grid's view whose sort and row filter the browser had at the refresh.</summary>
        public DataView SortFilterController;

        public virtual void InitController(ref ElementBrowserModify2 elementBrowser, bool addToBrowserButtons)
        {
            _elementBrowser = elementBrowser;
            if (addToBrowserButtons && !elementBrowser.bidBrowser.tableLayoutPanelButtons.Controls.Contains(this))
            {
                elementBrowser.bidBrowser.tableLayoutPanelButtons.Controls.Add(this);
            }
            IsLoaded = true;
        }

        /// <summary>Keeps the elements of the selected rows and the grid's sort and filter.</summary>
        public void InitSelectedElements()
        {
            SelectedElements = new HashSet<ElementInfoCS>(_elementBrowser.GetSelectedElementInfoCSList().Where(e => e != null));
            SortFilterController = _elementBrowser._dataTable != null ? _elementBrowser._dataTable.DefaultView : null;
        }

        /// <summary>Gives the browser's grid the sort and filter kept at the refresh.</summary>
        public void SetSortFilter()
        {
            DataView view = _elementBrowser._dataTable.DefaultView;
            view.Sort = SortFilterController.Sort;
            view.RowFilter = SortFilterController.RowFilter;
        }
    }
}
