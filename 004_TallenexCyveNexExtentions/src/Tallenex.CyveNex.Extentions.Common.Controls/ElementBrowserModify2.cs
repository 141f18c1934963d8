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
    /// The element browser the forms show: a BidBrowserModify2 whose rows hold their elements (ElementInfoCS in
    /// the hidden BidBrowserField_AGAElementHid column), with the controller of its menu commands.
    /// </summary>
    public class ElementBrowserModify2 : UserControl
    {
        public BidBrowserModify2 bidBrowser = new BidBrowserModify2 { Dock = DockStyle.Fill };
        public BidBrowserControler controler;
        public BidBrowserElementManager _bem;
        public bool IncludeCopyValue = true;

        public ElementBrowserModify2()
        {
            Controls.Add(bidBrowser);
        }

        public BidBrowserModify2 BidBrowser
        {
            get { return bidBrowser; }
        }

        public DataTable _dataTable
        {
            get { return bidBrowser._dataTable; }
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
        public List<Element> GetSelectedElements()
        {
            return GetSelectedElementInfoCSList().Where(e => e != null && e.Element != null).Select(e => e.Element).Distinct().ToList();
        }

        /// <summary>The elements of all rows.</summary>
        public List<ElementInfoCS> GetAllElements()
        {
            return _dataTable.AsEnumerable().Where(r => r.RowState != DataRowState.Deleted).Select(r => r[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS).Where(e => e != null).ToList();
        }

        /// <summary>The Revit elements of the rows the grid shows.</summary>
        public List<Element> GetGridViewElements()
        {
            return bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem).Row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS)
                .Where(e => e != null && e.Element != null).Select(e => e.Element).ToList();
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
