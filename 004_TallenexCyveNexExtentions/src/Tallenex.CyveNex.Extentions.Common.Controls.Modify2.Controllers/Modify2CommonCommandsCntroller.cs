using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Controls.Modify2MenuCommands;
using Tallenex.CyveNex.Extentions.Common.Interfaces;
using Tallenex.Mui;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    using Element = Autodesk.Revit.DB.Element;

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

        /// <summary>Moves the browser's "calculate value" after the item and shows it when the browser includes it.</summary>
        protected void AddCalculateValueItemAfterItem(ToolStripItem item)
        {
            bool include = _elementBrowser.IncludeCalculateValue;
            GridContextMenu.Items.Remove(_elementBrowser.miCalculateValue);
            GridContextMenu.Items.Insert(GridContextMenu.Items.IndexOf(item) + 1, _elementBrowser.miCalculateValue);
            _elementBrowser.IncludeCalculateValue = include;
        }

        #region element value commands

        protected ToolStripMenuItem menuItemCalculateElevations;

        /// <summary>Adds the hidden "calculate elevations" item at the index; it calls RecalculateElevations.</summary>
        protected void InitalizeCalculateElevationsMenuItem(int index = 0)
        {
            menuItemCalculateElevations = AddCommandItem(index, "menuItemCalculateElevations", "Calculate elevations", RecalculateElevations);
        }

        /// <summary>Adds the hidden "calculate coordinates" item at the index; it calls RecalculateCoordinates.</summary>
        protected void InitalizeCalculateCoordinatesMenuItem(int index = 0)
        {
            AddCommandItem(index, "menuItemCalculateCoordinates", "Calculate coordinates", RecalculateCoordinates);
        }

        /// <summary>Adds the hidden "copy host element mark" item at the index and gives it; it calls CopyHostElementMark.</summary>
        protected ToolStripMenuItem InitalizeCopyHostElementMark(int index)
        {
            return AddCommandItem(index, "menuItemCopyHostElementMark", "Copy host element mark", CopyHostElementMark);
        }

        private ToolStripMenuItem AddCommandItem(int index, string name, string text, Action<string> command)
        {
            ToolStripMenuItem item = new ToolStripMenuItem { Name = name, Text = Localization.GetString(name, text), Visible = false };
            item.Click += (s, e) => command(item.Text);
            GridContextMenu.Items.Insert(Math.Min(index, GridContextMenu.Items.Count), item);
            return item;
        }

        /// <summary>
        /// Asks for a parameter of the type of the selected rows' elements of the first one's category; those elements and the
        /// parameter, or null when there is none or the user cancels.
        /// </summary>
        private List<Element> GetSelectedElementsAndParameter(string code, ParameterType parameterType, out string parameterName)
        {
            parameterName = null;
            List<Element> elements = _elementBrowser.GetSelectedElements();
            if (elements.Count == 0 || elements[0].Category == null)
            {
                return null;
            }
            Category category = elements[0].Category;
            parameterName = InstaceTextParametersGetter.GetParameter(_elementBrowser.uiApp.ActiveUIDocument.Document, category, "", parameterType, code, 0, 0, false, false);
            return string.IsNullOrWhiteSpace(parameterName) ? null : _elementBrowser.GetSelectedElementsCategory(category.Id.IntegerValue);
        }

        /// <summary>Shows the parameter's new values in its column.</summary>
        private void ShowParameter(string parameterName, List<Element> elements)
        {
            _elementBrowser.AddToAllParametersIfNeeded(parameterName, elements);
            _elementBrowser.AddToSelectedParameters(parameterName);
            _elementBrowser.RefreshDataLIGHT(parameterName, elements);
        }

        /// <summary>Writes the selected elements' elevations into a length parameter chosen for them.</summary>
        public virtual void RecalculateElevations(string code)
        {
            List<Element> elements = GetSelectedElementsAndParameter(code, ParameterType.Length, out string parameterName);
            if (elements != null)
            {
                CalculateElevations.CalculateElevationss(code, elements, parameterName, _elementBrowser.uiApp, false);
                ShowParameter(parameterName, elements);
            }
        }

        /// <summary>Writes the selected elements' coordinates into a text parameter chosen for them.</summary>
        public virtual void RecalculateCoordinates(string code)
        {
            List<Element> elements = GetSelectedElementsAndParameter(code, ParameterType.Text, out string parameterName);
            if (elements != null)
            {
                new CalculateCoordinates(_elementBrowser.uiApp, false).Calculate(code, elements, parameterName);
                ShowParameter(parameterName, elements);
            }
        }

        /// <summary>Writes the Mark of the selected elements' hosts into a text parameter chosen for them.</summary>
        public virtual void CopyHostElementMark(string code)
        {
            List<Element> elements = GetSelectedElementsAndParameter(code, ParameterType.Text, out string parameterName);
            if (elements != null)
            {
                StartTransactionForModeless(code);
                CopyHostElementMarkCommand.CopyHostElementMark(elements, parameterName);
                CommitModelessTransaction(false);
                ShowParameter(parameterName, elements);
            }
        }

        #endregion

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
