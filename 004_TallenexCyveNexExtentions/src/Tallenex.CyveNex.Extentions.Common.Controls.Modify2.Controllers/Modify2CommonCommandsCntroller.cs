using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Interfaces;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The menu commands every element browser shares, wired to the browser's grid context menu; the forms' controllers
    /// add their own in InitalizeMenuCommands and enable them in cmGrid_Opening.
    /// </summary>
    public class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        protected ElementBrowserModify2 _elementBrowser;
        private Transaction _modelessTransaction;

        protected ContextMenuStrip GridContextMenu
        {
            get { return _elementBrowser.bidBrowser.cmGrid; }
        }

        public void InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            DataTable = elementBrowser._dataTable;
            InitalizeMenuCommands();
        }

        /// <summary>Shows the browser's "copy value" when the browser includes it, and enables the commands as the menu opens.</summary>
        public virtual void InitalizeMenuCommands()
        {
            _elementBrowser.menuItemCopyValue.Visible = _elementBrowser.IncludeCopyValue;
            GridContextMenu.Opening += cmGrid_Opening;
        }

        /// <summary>Enables the commands for the selection: change value and select column for cells of one column, delete for any rows.</summary>
        public virtual void cmGrid_Opening(object sender, EventArgs e)
        {
            BidBrowser browser = _elementBrowser.bidBrowser;
            bool oneColumn = browser.GetSelectedColumns().Count == 1;
            browser.menuItemChangeValue.Enabled = oneColumn;
            browser.menuItemSelectColumn.Enabled = oneColumn;
            browser.menuItemDeleteRows.Enabled = browser.dataGridView.SelectedCells.Count > 0;
        }

        /// <summary>Moves the browser's "copy value" (the current cell's value into the other selected cells) after the item and shows it.</summary>
        protected void AddCopyValueItemAfterItem(ToolStripItem item)
        {
            GridContextMenu.Items.Remove(_elementBrowser.menuItemCopyValue);
            GridContextMenu.Items.Insert(GridContextMenu.Items.IndexOf(item) + 1, _elementBrowser.menuItemCopyValue);
            _elementBrowser.menuItemCopyValue.Visible = true;
        }

        #region modeless transaction

        /// <summary>Starts a transaction of the given name on the browser's document, unless one is already running.</summary>
        protected void StartTransactionForModeless(string name)
        {
            if (_modelessTransaction == null || !_modelessTransaction.HasStarted())
            {
                _modelessTransaction = new Transaction(_elementBrowser.uiApp.ActiveUIDocument.Document, name);
                _modelessTransaction.Start();
            }
        }

        /// <summary>Commits (or rolls back) the transaction StartTransactionForModeless started.</summary>
        protected void CommitModelessTransaction(bool rollBack)
        {
            if (_modelessTransaction != null && _modelessTransaction.HasStarted())
            {
                if (rollBack)
                {
                    _modelessTransaction.RollBack();
                }
                else
                {
                    _modelessTransaction.Commit();
                }
            }
            _modelessTransaction = null;
        }

        #endregion

        /// <summary>Removes the separators that stand first, last or next to another one.</summary>
        protected void RemoveDoubleSeparators()
        {
            ToolStripItemCollection items = GridContextMenu.Items;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i] is ToolStripSeparator && (i == 0 || i == items.Count - 1 || items[i - 1] is ToolStripSeparator))
                {
                    items.RemoveAt(i);
                }
            }
        }
    }
}
