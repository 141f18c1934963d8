using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.Forms;
using Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.CyveNex.Extentions.Utilities;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// The element browser the forms show: a BidBrowserModify2 whose rows hold their elements (ElementInfoCS in
    /// the hidden BidBrowserField_AGAElementHid column), with the controller of its menu commands.
    /// </summary>
    public class ElementBrowserModify2 : UserControl
    {
        public BidBrowserModify2 bidBrowser = new BidBrowserModify2 { Dock = DockStyle.Fill };
        public BidBrowserControler controler;
        public BidBrowserElementManager _bem;
        public bool IncludeCopyValue = true;

        /// <summary>Whether the browser's table is built of the selected parameters only; the dampers' form builds its own.</summary>
        public bool useCreateTableBySelectedParameters = true;

        #region columns and parameters

        /// <summary>The file (in the tool's folder) of the parameters chosen for the columns.</summary>
        private string _selectedParametersFile;
        public List<string> selectedParameters = new List<string>();
        public List<ParameterInfo> SelectedParametersInfoList;
        public HashSet<string> hiddenColumns = new HashSet<string>();
        public HashSet<string> HiddenParameters = new HashSet<string>();
        public Dictionary<string, ParameterInfo> allParameters = new Dictionary<string, ParameterInfo>();
        public List<ElementInfoCS> _allElements;

        #endregion

        /// <summary>The panel of the dynamic section box check box.</summary>
        public Panel pnDynamicSection = new Panel { AutoSize = true };
        public ToolStripMenuItem menuItemCopyValue = new ToolStripMenuItem { Name = "menuItemCopyValue" };
        public ToolStripMenuItem miCalculateValue = new ToolStripMenuItem { Name = "miCalculateValue" };

        /// <summary>Whether the forms offer to create shared parameters from the browser; the forms turn it off.</summary>
        public bool IncludeSharedParametersCreationMenuItem = true;

        /// <summary>Whether the grid menu offers "calculate value".</summary>
        public bool IncludeCalculateValue
        {
            get { return miCalculateValue.Available; }
            set { miCalculateValue.Available = value; }
        }

        /// <summary>The parameters that all the browser's elements have.</summary>
        public HashSet<string> commonParameters = new HashSet<string>();

        /// <summary>Raised, with the categories' text as sender, when the browser's categories change.</summary>
        public event EventHandler SelectedCategoriesChanged;

        /// <summary>The tree's expanded nodes and selected node (their paths) when a browser of the parameters file was last hidden, for the session.</summary>
        private static readonly Dictionary<string, Tuple<List<string>, string>> _formStates = new Dictionary<string, Tuple<List<string>, string>>();

        /// <summary>Raised when the user has chosen the parameters for the columns.</summary>
        public event EventHandler AfterSelectParameters;

        /// <summary>The grid's cell formatting, for the forms that color their cells.</summary>
        public event DataGridViewCellFormattingEventHandler CellFormatting
        {
            add { bidBrowser.dataGridView.CellFormatting += value; }
            remove { bidBrowser.dataGridView.CellFormatting -= value; }
        }

        public ElementBrowserModify2()
        {
            Controls.Add(bidBrowser);
            bidBrowser.tableLayoutPanelButtons.Controls.Add(pnDynamicSection);
            menuItemCopyValue.Text = Tallenex.Mui.Localization.GetString("menuItemCopyValue");
            menuItemCopyValue.Click += new EventHandler(menuItemCopyValue_Click);
            bidBrowser.cmGrid.Items.Insert(bidBrowser.cmGrid.Items.IndexOf(bidBrowser.menuItemChangeValue) + 1, menuItemCopyValue);
            miCalculateValue.Text = Tallenex.Mui.Localization.GetString("miCalculateValue", "Calculate value...");
            miCalculateValue.Click += miCalculateValue_Click;
            bidBrowser.cmGrid.Items.Insert(bidBrowser.cmGrid.Items.IndexOf(menuItemCopyValue) + 1, miCalculateValue);
            bidBrowser.dataGridView.CellBeginEdit += DataGridView_CellBeginEdit;
            VisibleChanged += ElementBrowserModify2_VisibleChanged;
        }

        private void ElementBrowserModify2_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible && bidBrowser.treeView.Nodes.Count > 0)
            {
                bidBrowser.CollectUiData();
                _formStates[_selectedParametersFile ?? ""] = Tuple.Create(bidBrowser._expandedNodes, bidBrowser._selectedNode);
            }
        }

        /// <summary>Expands and selects the tree's nodes again as they were when a browser of the same parameters file was last hidden.</summary>
        public void RestoreFormState()
        {
            Tuple<List<string>, string> state;
            if (_formStates.TryGetValue(_selectedParametersFile ?? "", out state))
            {
                bidBrowser._expandedNodes = state.Item1;
                bidBrowser._selectedNode = state.Item2;
                bidBrowser.SetUiData();
            }
        }

        /// <summary>
        /// Shows the elements (of the categories, when given) a row each, with their parameters and, with bidGroupingInTable, their
        /// grouping fields, the columns of the stored selected parameters (all when none are stored), the rows of the selected
        /// elements selected; names the elements' categories in categoriesName when it is empty. False when there is no element.
        /// Modeless, the element manager hands its view changes to Revit as queued tasks.
        /// </summary>
        public bool Init(UIApplication uiApp, List<Document> documents, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, HashSet<int> categoryIds, bool bidGroupingInTable, ref string categoriesName, bool modeless = false)
        {
            List<ElementInfoCS> shown = elements.Where(e => e.Element != null && e.Element.Category != null && (categoryIds == null || categoryIds.Contains(e.Element.Category.Id.IntegerValue))).ToList();
            if (shown.Count == 0)
            {
                return false;
            }
            _allElements = shown;
            ElementsToDataTableCutOpenig builder = new ElementsToDataTableCutOpenig();
            DataTable table = builder.BuildDataTableForCutOpening(shown, new List<ElementInfoCS>(), shown, bidGroupingInTable);
            allParameters = builder.allParameters;
            HiddenParameters = builder.hiddenParameters;
            hiddenColumns.UnionWith(builder.hiddenColumns);
            SelectedParametersInfoList = LoadSelectedParameters() ?? DefaultColumnsInitialization(null);
            selectedParameters = SelectedParametersInfoList.Select(p => p.Name).ToList();
            bidBrowser.Init(uiApp, table, selectedParameters, controler);
            _bem = modeless
                ? new InterFerenceCheck_BidBrowserElementManager(bidBrowser, GlobalConstantsBid.BidBrowserField_AGAElementHid, uiApp, pnDynamicSection, ConfigAppDomain.GetComponentDisplayName(), TaskExecutor.ExecuteTaskModalOrModless)
                : new BidBrowserElementManagerModify2(bidBrowser, GlobalConstantsBid.BidBrowserField_AGAElementHid, uiApp, pnDynamicSection);
            _bem.GenerateElementSelectionFunction();
            HashSet<ElementId> selectedIds = new HashSet<ElementId>(selectedElements.Where(e => e.Element != null).Select(e => e.Element.Id));
            bidBrowser.dataGridView.ClearSelection();
            foreach (DataGridViewRow row in bidBrowser.dataGridView.Rows)
            {
                ElementInfoCS info = ((DataRowView)row.DataBoundItem).Row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                row.Selected = info != null && selectedIds.Contains(info.Element.Id);
            }
            if (string.IsNullOrEmpty(categoriesName))
            {
                categoriesName = string.Join(", ", shown.Select(e => e.Element.Category.Name).Distinct());
            }
            return true;
        }

        /// <summary>
        /// Prepares the browser for the openings, whose rows the form builds from the cut-outs: the elements, the columns of the
        /// stored selected parameters after the default visible ones; its grid takes the controller. False when a document is a family
        /// document, where no opening is cut.
        /// </summary>
        public bool InitCutOpening(UIApplication uiApp, List<Document> documents, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements, List<string> defaultVisibleColumns)
        {
            bidBrowser._controler = controler;
            bidBrowser._uiApp = uiApp;
            bidBrowser._uidoc = uiApp.ActiveUIDocument;
            _allElements = elements;
            SelectedParametersInfoList = LoadSelectedParameters();
            selectedParameters = defaultVisibleColumns.Union(SelectedParametersInfoList != null ? SelectedParametersInfoList.Select(p => p.Name) : new string[0]).ToList();
            return !documents.Any(d => d.IsFamilyDocument);
        }

        /// <summary>Prepares the browser for the dampers, whose rows the form builds from the dampers' records, as InitCutOpening.</summary>
        public bool InitCutOpeningDampers(UIApplication uiApp, List<Document> documents, List<string> defaultVisibleColumns)
        {
            return InitCutOpening(uiApp, documents, new List<ElementInfoCS>(), new HashSet<ElementInfoCS>(), defaultVisibleColumns);
        }

        /// <summary>Sets the file of the parameters chosen for the columns.</summary>
        public void Init(string selectedParametersFile)
        {
            _selectedParametersFile = selectedParametersFile;
        }

        /// <summary>The parameters stored for the columns; null when none were stored.</summary>
        public List<ParameterInfo> LoadSelectedParameters()
        {
            string fileName = ApplicationData.GetFileName(_selectedParametersFile, false);
            if (!File.Exists(fileName))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (List<ParameterInfo>)new XmlSerializer(typeof(List<ParameterInfo>)).Deserialize(stream);
            }
        }

        public void SaveSelectedParameters(List<ParameterInfo> parameters)
        {
            using (FileStream stream = File.Create(ApplicationData.GetFileName(_selectedParametersFile, true)))
            {
                new XmlSerializer(typeof(List<ParameterInfo>)).Serialize(stream, parameters);
            }
            if (AfterSelectParameters != null)
            {
                AfterSelectParameters(this, EventArgs.Empty);
            }
        }

        public bool IsAfterSelectParametersDefined()
        {
            return AfterSelectParameters != null;
        }

        /// <summary>The columns shown when none were chosen: the known parameters that are not hidden.</summary>
        public List<ParameterInfo> DefaultColumnsInitialization(List<ParameterInfo> parameters)
        {
            return (parameters ?? new List<ParameterInfo>()).Concat(allParameters.Values.Where(p => !HiddenParameters.Contains(p.Name))).ToList();
        }

        /// <summary>Copies the current cell's value into the other selected cells of its column.</summary>
        public void menuItemCopyValue_Click(object sender, EventArgs e)
        {
            DataGridView grid = bidBrowser.dataGridView;
            foreach (DataGridViewCell cell in grid.SelectedCells.Cast<DataGridViewCell>().Where(c => !c.ReadOnly && c.OwningColumn == grid.CurrentCell.OwningColumn))
            {
                cell.Value = grid.CurrentCell.Value;
            }
        }

        /// <summary>Copy value for the openings: the grid keeps its sort and selection while the values change.</summary>
        public void menuItemCopyValue_ClickCutOpening(object sender, EventArgs e)
        {
            string sortedColumn = "";
            List<Tuple<DataRow, string>> selectedCells = new List<Tuple<DataRow, string>>();
            BidBrowserModify2.IfColumnSortedBeforeChange(bidBrowser.dataGridView, ref sortedColumn, ref selectedCells);
            menuItemCopyValue_Click(sender, e);
            BidBrowserModify2.IfColumnSortedAfterChange(bidBrowser.dataGridView, sortedColumn, selectedCells);
        }

        /// <summary>Sets each selected number cell that may change to the expression's value, where x stands for the cell's value.</summary>
        public void miCalculateValue_Click(object sender, EventArgs e)
        {
            DataGridView grid = bidBrowser.dataGridView;
            using (FormGetValue form = new FormGetValue(miCalculateValue.Text, grid.CurrentCell, true))
            {
                form.tbValue.Text = "x";
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                foreach (DataGridViewCell cell in grid.SelectedCells.Cast<DataGridViewCell>().Where(c => !c.ReadOnly && c.Value is IConvertible && !(c.Value is string) && !(c.Value is bool)))
                {
                    string value = Convert.ToDouble(cell.Value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    cell.Value = Convert.ChangeType(new DataTable().Compute(form.ReturnValue.Replace("x", "(" + value + ")"), ""), cell.ValueType);
                }
            }
        }

        public void DataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = bidBrowser.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly;
        }

        public BidBrowserModify2 BidBrowser
        {
            get { return bidBrowser; }
        }

        public DataTable _dataTable
        {
            get { return bidBrowser._dataTable; }
            set { bidBrowser._dataTable = value; }
        }

        public UIApplication uiApp
        {
            get { return bidBrowser._uiApp; }
        }

        public bool MultiSelect
        {
            get { return bidBrowser.dataGridView.MultiSelect; }
            set { bidBrowser.dataGridView.MultiSelect = value; }
        }

        /// <summary>The rows of the selected cells.</summary>
        public List<DataGridViewRow> GetSelectedRows()
        {
            return bidBrowser.dataGridView.SelectedCells.Cast<DataGridViewCell>().Select(c => c.OwningRow).Distinct().OrderBy(r => r.Index).ToList();
        }

        /// <summary>The elements of the selected rows (null for a row without one).</summary>
        public List<ElementInfoCS> GetSelectedElementInfoCSList()
        {
            return GetSelectedRows().Select(r => ((DataRowView)r.DataBoundItem).Row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS).ToList();
        }

        /// <summary>The Revit elements of the selected rows.</summary>
        public List<Autodesk.Revit.DB.Element> GetSelectedElements()
        {
            return GetSelectedElementInfoCSList().Where(e => e != null && e.Element != null).Select(e => e.Element).Distinct().ToList();
        }

        /// <summary>The elements of all rows.</summary>
        public List<ElementInfoCS> GetAllElements()
        {
            return _dataTable.AsEnumerable().Where(r => r.RowState != DataRowState.Deleted).Select(r => r[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS).Where(e => e != null).ToList();
        }

        /// <summary>The Revit elements of the rows the grid shows.</summary>
        public List<Autodesk.Revit.DB.Element> GetGridViewElements()
        {
            return bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem).Row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS)
                .Where(e => e != null && e.Element != null).Select(e => e.Element).ToList();
        }

        /// <summary>The elements of the rows the grid shows.</summary>
        public HashSet<ElementInfoCS> GetCurrentGridViewRows()
        {
            return new HashSet<ElementInfoCS>(bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Where(r => r.Visible)
                .Select(r => ((DataRowView)r.DataBoundItem).Row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS).Where(e => e != null));
        }

        /// <summary>The Revit elements of the category among those of the selected rows.</summary>
        public List<Autodesk.Revit.DB.Element> GetSelectedElementsCategory(int categoryId)
        {
            return GetSelectedElements().Where(e => e.Category != null && e.Category.Id.IntegerValue == categoryId).ToList();
        }

        /// <summary>The Revit elements of the category among those of all rows.</summary>
        public List<Autodesk.Revit.DB.Element> GetAllElementsAsElementsForCategory(int categoryId)
        {
            return GetAllElements().Where(e => e.Element != null && e.Element.Category != null && e.Element.Category.Id.IntegerValue == categoryId).Select(e => e.Element).Distinct().ToList();
        }

        /// <summary>Makes the parameter (of one of the elements) known to the browser, if it is not yet.</summary>
        public void AddToAllParametersIfNeeded(string parameterName, List<Autodesk.Revit.DB.Element> elements)
        {
            Parameter parameter = allParameters.ContainsKey(parameterName) ? null : elements.Select(e => e.LookupParameter(parameterName)).FirstOrDefault(p => p != null);
            if (parameter != null)
            {
                allParameters.Add(parameterName, new ParameterInfo(parameter, true));
            }
        }

        /// <summary>Adds the parameter to the columns shown.</summary>
        public void AddToSelectedParameters(string parameterName)
        {
            if (!selectedParameters.Contains(parameterName))
            {
                selectedParameters.Add(parameterName);
            }
            if (SelectedParametersInfoList != null && allParameters.ContainsKey(parameterName) && !SelectedParametersInfoList.Any(p => p.Name == parameterName))
            {
                SelectedParametersInfoList.Add(allParameters[parameterName]);
            }
        }

        /// <summary>
        /// Reads the parameter's value of the rows' elements (of the given ones, or all) again into its column, added when missing
        /// (unless addColumn is off); with regenerateTree, rebuilds the tree too.
        /// </summary>
        public void RefreshDataLIGHT(string parameterName, List<Autodesk.Revit.DB.Element> elements = null, bool addColumn = true, bool keepSelectedNode = true, bool regenerateTree = false)
        {
            if (!_dataTable.Columns.Contains(parameterName))
            {
                if (!addColumn)
                {
                    return;
                }
                _dataTable.Columns.Add(parameterName, typeof(string));
            }
            foreach (DataRow row in _dataTable.AsEnumerable().Where(r => r.RowState != DataRowState.Deleted))
            {
                ElementInfoCS info = row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                Parameter parameter = info == null || info.Element == null || (elements != null && !elements.Contains(info.Element)) ? null : info.Element.LookupParameter(parameterName);
                if (parameter != null)
                {
                    row[parameterName] = parameter.AsValueString() ?? parameter.AsString() ?? "";
                }
            }
            if (regenerateTree)
            {
                RegenerateTree(keepSelectedNode);
            }
        }

        /// <summary>After the data were read again: groups the tree by the grouping the controller has stored now.</summary>
        public void RefreshConfiguration()
        {
            controler.GetFilter(out DataSerializations.ElementFilter filter, out DataSerializations.ElementFilterSelected filterSelected);
            bidBrowser.GroupFields = filterSelected.Fields;
            RegenerateTree(true);
        }

        /// <summary>Rebuilds the tree; with keepSelectedNode, selects again the node of the same path.</summary>
        public void RegenerateTree(bool keepSelectedNode)
        {
            string path = bidBrowser.treeView.SelectedNode != null ? bidBrowser.treeView.SelectedNode.FullPath : null;
            bidBrowser.UpdateTree();
            if (keepSelectedNode && path != null)
            {
                TreeNode node = bidBrowser.treeView.Nodes.Cast<TreeNode>().Select(n => FindNode(n, path)).FirstOrDefault(n => n != null);
                if (node != null)
                {
                    bidBrowser.treeView.SelectedNode = node;
                }
            }
        }

        private static TreeNode FindNode(TreeNode node, string path)
        {
            return node.FullPath == path ? node : node.Nodes.Cast<TreeNode>().Select(n => FindNode(n, path)).FirstOrDefault(n => n != null);
        }
    }
}
