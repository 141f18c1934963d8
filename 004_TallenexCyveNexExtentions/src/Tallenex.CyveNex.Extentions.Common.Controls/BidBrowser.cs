/*
 * Binds a DataTable's DefaultView to the grid and builds a tree that groups the same rows by the
 * grouping fields the controller has stored. UpdateTree records, for each deepest group node, the
 * rows that fall under it, and GetNodeRows and SelectNodeRows use that map to turn a tree
 * selection into a grid selection. Deleting rows or changing the grouping rebuilds the tree from
 * the table. The grid's sort and row filter live on the table's DefaultView, so filtering here and
 * the controllers' saved sort and filter act on what the grid shows. Init must run before the
 * tree, menu or filters are used, since they all read _dataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// A tree of groups beside a grid of rows bound to a DataTable: the tree groups the rows by the chosen fields,
    /// selecting a node selects its rows; the grid's context menu changes, selects, filters and deletes them.
    /// </summary>
    public class BidBrowser : UserControl
    {
        #region controls

        public SplitContainer splitContainer = new SplitContainer { Dock = DockStyle.Fill };
        public TreeView treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        public DataGridView dataGridView = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.CellSelect };
        public TableLayoutPanel tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2 };
        /// <summary>
        /// Holds the browser's own buttons; controllers may add their panels here as well.
        /// </summary>
        public FlowLayoutPanel tableLayoutPanelButtons = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
        /// <summary>The row under the grid: the browser's buttons first, a form's own buttons in its last column (5).</summary>
        public TableLayoutPanel tableLayoutPanel4 = new TableLayoutPanel { Dock = DockStyle.Fill, AutoSize = true, ColumnCount = 6, RowCount = 1 };
        public Button buttonConfigureGrouping = new Button { Name = "buttonConfigureGrouping", Text = "Grouping...", AutoSize = true };
        public Button buttonExport2Excel = new Button { Name = "buttonExport2Excel", Text = "Export...", AutoSize = true };
        /// <summary>
        /// Menu order after construction: change value, select column, separator, delete rows,
        /// separator, filter, remove filter; controllers insert items by index into this order.
        /// </summary>
        public ContextMenuStrip cmGrid = new ContextMenuStrip();
        public ToolStripMenuItem menuItemChangeValue = new ToolStripMenuItem { Name = "menuItemChangeValue", Text = "Change value..." };
        public ToolStripMenuItem menuItemSelectColumn = new ToolStripMenuItem { Name = "menuItemSelectColumn", Text = "Select column" };
        public ToolStripMenuItem menuItemFilterBySelectedData = new ToolStripMenuItem { Name = "menuItemFilterBySelectedData", Text = "Filter by selected value" };
        public ToolStripMenuItem menuItemRemoveFilter = new ToolStripMenuItem { Name = "menuItemRemoveFilter", Text = "Remove filter" };
        public ToolStripMenuItem menuItemDeleteRows = new ToolStripMenuItem { Name = "menuItemDeleteRows", Text = "Delete rows" };

        #endregion

        public UIApplication _uiApp;
        public UIDocument _uidoc;
        public DataTable _dataTable;
        public BidBrowserControler _controler;
        public List<string> GroupFields = new List<string>();
        /// <summary>
        /// Only nodes that are the last group of at least one row are keys, so an inner or empty
        /// node has no entry and GetNodeRows collects its rows from its children.
        /// </summary>
        public Dictionary<TreeNode, List<DataRow>> _treeRows = new Dictionary<TreeNode, List<DataRow>>();
        public bool ConfigureGroupingOK;
        /// <summary>
        /// When set, UpdateTree sorts the nodes by their text once all rows have been placed.
        /// </summary>
        public bool SortTreeView;
        /// <summary>
        /// When false, picking a tree node only scrolls to its first row and makes that row's first
        /// visible cell current, without selecting the other rows.
        /// </summary>
        public bool SelectAllRowsAfterTreeViewSelectionChanged = true;

        /// <summary>Raised before and after the grid menu deletes the selected rows.</summary>
        public event EventHandler BeforeDelete;
        public event EventHandler AfterDelete;

        public BidBrowser()
        {
            tableLayoutPanelButtons.Controls.AddRange(new Control[] { buttonConfigureGrouping, buttonExport2Excel });
            tableLayoutPanel.Controls.Add(dataGridView, 0, 0);
            tableLayoutPanel4.Controls.Add(tableLayoutPanelButtons, 0, 0);
            tableLayoutPanel.Controls.Add(tableLayoutPanel4, 0, 1);
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // The grid takes all the height the button row, sized to its content, leaves.
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            splitContainer.Panel1.Controls.Add(treeView);
            splitContainer.Panel2.Controls.Add(tableLayoutPanel);
            Controls.Add(splitContainer);

            // the controllers put their commands two places after "delete rows", before the filters
            cmGrid.Items.AddRange(new ToolStripItem[] { menuItemChangeValue, menuItemSelectColumn, new ToolStripSeparator(), menuItemDeleteRows, new ToolStripSeparator(), menuItemFilterBySelectedData, menuItemRemoveFilter });
            dataGridView.ContextMenuStrip = cmGrid;
            menuItemChangeValue.Click += miChangeValue_Click;
            menuItemSelectColumn.Click += (s, e) => SelectColumn();
            menuItemFilterBySelectedData.Click += (s, e) => FilterBySelectedData();
            // An empty filter shows every row of the table again.
            menuItemRemoveFilter.Click += (s, e) => _dataTable.DefaultView.RowFilter = "";
            menuItemDeleteRows.Click += (s, e) => DeleteSelectedRows();
            buttonConfigureGrouping.Click += buttonConfigureGrouping_Click;
            treeView.AfterSelect += (s, e) => SelectNodeRows(e.Node);
            dataGridView.CellBeginEdit += dataGridView_CellBeginEdit;
            dataGridView.CurrentCellDirtyStateChanged += dataGridView_CurrentCellDirtyStateChanged;
            dataGridView.CellDoubleClick += dataGridView_CellDoubleClick;
        }

        public TreeView TreeView
        {
            get { return treeView; }
        }

        public DataGridView DataGridView
        {
            get { return dataGridView; }
        }

        public DataTable DataTable
        {
            get { return _dataTable; }
            set { _dataTable = value; }
        }

        /// <summary>Shows the rows and groups them by the fields the controller has stored.</summary>
        public void Init(UIApplication uiApp, DataTable dataTable, BidBrowserControler controler)
        {
            _uiApp = uiApp;
            _uidoc = uiApp != null ? uiApp.ActiveUIDocument : null;
            _dataTable = dataTable;
            _controler = controler;
            // The controller gets the table before GetFilter is asked for the stored grouping.
            controler.DataTable = dataTable;
            controler.GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected);
            GroupFields = filterSelected.Fields;
            // Binding to DefaultView lets its Sort and RowFilter decide which rows the grid shows
            // and in what order.
            dataGridView.DataSource = dataTable.DefaultView;
            UpdateTree();
        }

        /// <summary>Shows the rows with only the visible columns (all when none are given) and groups them by the controller's fields.</summary>
        public void Init(UIApplication uiApp, DataTable dataTable, List<string> visibleColumns, BidBrowserControler controler)
        {
            Init(uiApp, dataTable, controler);
            // The columns exist once the grid is bound, so their visibility can be set only after
            // Init.
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Columns are matched by DataPropertyName, the table column they show, not by
                // their header text.
                column.Visible = visibleColumns == null || visibleColumns.Count == 0 || visibleColumns.Contains(column.DataPropertyName);
            }
        }

        #region tree

        /// <summary>Rebuilds the tree: a node per value of each grouping field in turn, the rows under their last group.</summary>
        public virtual void UpdateTree()
        {
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            _treeRows.Clear();
            // The root is titled with the active document, or a localized caption when there is no
            // UI document, and every row sits somewhere beneath it.
            TreeNode rootNode = treeView.Nodes.Add(_uidoc != null ? _uidoc.Document.Title : Tallenex.Mui.Localization.GetString("globalCaptionDocument"));
            foreach (DataRow row in _dataTable.Rows)
            {
                TreeNode parent = rootNode;
                // Fields the table lacks are skipped, so a stale grouping field adds no level.
                // Example: fields [Level, Type] with a row Level "L1", Type "Wall" place the row
                // under root > L1 > Wall.
                foreach (string field in GroupFields.Where(f => _dataTable.Columns.Contains(f)))
                {
                    object value = row[field];
                    // Child nodes are matched by value, not text, so equal values share one node;
                    // every child here carries a BidBrowserTreeViewTag since only this loop adds
                    // them.
                    TreeNode match = parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => Equals(((BidBrowserTreeViewTag)n.Tag).FieldValue, value));
                    if (match == null)
                    {
                        match = parent.Nodes.Add(value.ToString());
                        match.Tag = new BidBrowserTreeViewTag(field, value);
                    }
                    parent = match;
                }
                // With no usable grouping field, parent is still the root, so the row is kept
                // under the root node.
                if (!_treeRows.ContainsKey(parent))
                {
                    _treeRows.Add(parent, new List<DataRow>());
                }
                _treeRows[parent].Add(row);
            }
            if (SortTreeView)
            {
                treeView.Sort();
            }
            rootNode.Expand();
            treeView.EndUpdate();
            // Selecting the root raises AfterSelect, which puts all the root's rows into the grid
            // selection.
            treeView.SelectedNode = rootNode;
        }

        /// <summary>The rows under the node and its child nodes.</summary>
        public List<DataRow> GetNodeRows(TreeNode node)
        {
            // The stored list is copied, so the AddRange calls below never grow the map's own
            // lists; the node's own rows come first, then each child's in tree order.
            List<DataRow> rows = _treeRows.ContainsKey(node) ? new List<DataRow>(_treeRows[node]) : new List<DataRow>();
            foreach (TreeNode child in node.Nodes)
            {
                rows.AddRange(GetNodeRows(child));
            }
            return rows;
        }

        /// <summary>Makes the node's rows the grid's selection (or, when SelectAllRowsAfterTreeViewSelectionChanged is off, its first row current).</summary>
        public void SelectNodeRows(TreeNode node)
        {
            // A set makes the membership test for each grid row constant-time.
            HashSet<DataRow> rows = new HashSet<DataRow>(GetNodeRows(node));
            dataGridView.ClearSelection();
            DataGridViewRow first = null;
            foreach (DataGridViewRow gridRow in dataGridView.Rows)
            {
                if (rows.Contains(((DataRowView)gridRow.DataBoundItem).Row))
                {
                    first = first ?? gridRow;
                    if (SelectAllRowsAfterTreeViewSelectionChanged)
                    {
                        foreach (DataGridViewCell cell in gridRow.Cells)
                        {
                            // Only visible cells are selected, so hidden columns do not add to the
                            // selection the commands read.
                            cell.Selected = cell.Visible;
                        }
                    }
                }
            }
            if (first != null)
            {
                // Scrolls the grid so the first matching row is at the top.
                dataGridView.FirstDisplayedScrollingRowIndex = first.Index;
                if (!SelectAllRowsAfterTreeViewSelectionChanged)
                {
                    SelectFirstCell(first);
                }
            }
        }

        public void SelectFirstCellOfGrid()
        {
            if (dataGridView.Rows.Count > 0)
            {
                dataGridView.ClearSelection();
                SelectFirstCell(dataGridView.Rows[0]);
            }
        }

        private void SelectFirstCell(DataGridViewRow row)
        {
            // Picks the first visible cell, because a hidden cell cannot become the current cell.
            DataGridViewCell cell = row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
            if (cell != null)
            {
                dataGridView.CurrentCell = cell;
                cell.Selected = true;
            }
        }

        #endregion

        #region grid

        public List<DataGridViewColumn> GetSelectedColumns()
        {
            // Distinct columns of the selection in the order the cells are listed; a count of one
            // is what the controllers check before enabling the one-column commands.
            return dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningColumn).Distinct().ToList();
        }

        private void SelectColumn()
        {
            foreach (DataGridViewColumn column in GetSelectedColumns())
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    // Adds the whole column to the current selection; cells already selected in
                    // other columns stay selected.
                    row.Cells[column.Index].Selected = true;
                }
            }
        }

        private void FilterBySelectedData()
        {
            DataGridViewCell cell = dataGridView.SelectedCells[0];
            // Both sides compare as text, so numeric and date columns filter too; brackets allow
            // spaces in the column name and quotes are doubled for the filter syntax. Example: a
            // value it's becomes the literal 'it''s'.
            _dataTable.DefaultView.RowFilter = string.Format("Convert([{0}], 'System.String') = '{1}'", cell.OwningColumn.DataPropertyName, Convert.ToString(cell.Value).Replace("'", "''"));
        }

        protected virtual void DeleteSelectedRows()
        {
            // Raised before the selection is read, so a handler still sees the rows that are about
            // to go.
            BeforeDelete?.Invoke(this, EventArgs.Empty);
            // The rows are gathered first and made distinct, because several selected cells may
            // share a row and deleting changes the grid's rows.
            List<DataRow> rows = dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => ((DataRowView)c.OwningRow.DataBoundItem).Row).Distinct().ToList();
            foreach (DataRow row in rows)
            {
                row.Delete();
            }
            // AcceptChanges removes the deleted rows from the table for good, so they leave the
            // view and the rebuilt tree, whose map still held them.
            _dataTable.AcceptChanges();
            UpdateTree();
            AfterDelete?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void miChangeValue_Click(object sender, EventArgs e)
        {
            // The first selected cell is passed to the dialog; its answer then goes to every
            // selected cell.
            FormGetValue frmGetValue = new FormGetValue(Tallenex.Mui.Localization.GetString("ChangeValueForm"), dataGridView.SelectedCells[0]);
            if (frmGetValue.ShowDialog() == DialogResult.OK)
            {
                foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                {
                    // Read-only cells keep their value; the others write through to their bound
                    // rows.
                    if (!cell.ReadOnly)
                    {
                        cell.Value = frmGetValue.ReturnValue;
                    }
                }
            }
        }

        /// <summary>Lets the user choose the grouping fields, stores them and regroups the tree.</summary>
        protected virtual void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            // Cleared first, so closing the dialog without OK leaves it false for the caller.
            ConfigureGroupingOK = false;
            _controler.GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected);
            using (Form form = new Form { Text = buttonConfigureGrouping.Text, StartPosition = FormStartPosition.CenterParent })
            {
                CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                foreach (Field field in filter.Fields)
                {
                    // Items follow the order of the filter's fields, so the new grouping order is
                    // that order and not the order of clicking.
                    list.Items.Add(field.Name, filterSelected.Fields.Contains(field.Name));
                }
                form.Controls.AddRange(new Control[] { list, ok });
                form.AcceptButton = ok;
                if (form.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    return;
                }
                // Names and indexes are read while the dialog still exists, and both follow the
                // filter's field order.
                filterSelected.Fields = list.CheckedItems.Cast<string>().ToList();
                filterSelected.Indexes = list.CheckedIndices.Cast<int>().ToList();
            }
            // Stores the choice so that the next Init, via GetFilter, groups by the same fields.
            filter.SerializeSelected(filterSelected);
            GroupFields = filterSelected.Fields;
            UpdateTree();
            ConfigureGroupingOK = true;
        }

        protected virtual void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Cancels an edit the grid would otherwise start on a read-only cell.
            e.Cancel = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly;
        }

        /// <summary>Commits a check box at once, so that its row takes the value.</summary>
        protected virtual void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dataGridView.CurrentCell is DataGridViewCheckBoxCell)
            {
                // Other cell types keep the usual behaviour and commit when the user leaves the
                // cell.
                dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        protected virtual void dataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row or column index of -1 means a header was clicked, and a header has no cell to
            // edit.
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // Passing true selects the cell's whole content as editing starts.
                dataGridView.BeginEdit(true);
            }
        }

        #endregion
    }
}
