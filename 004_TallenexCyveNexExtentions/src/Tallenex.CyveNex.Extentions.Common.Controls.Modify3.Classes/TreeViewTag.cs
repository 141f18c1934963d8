using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify3.Classes
{
    /// <summary>
    /// The tag of a grouping node of the browser's tree, with the style the node is drawn in.
    /// </summary>
    public class TreeViewTag : BidBrowserTreeViewTag
    {
        public TreeViewNodeStyle Style;

        public TreeViewTag(string fieldName, object fieldValue, string caption, TreeViewNodeStyle style = null)
            : base(fieldName, fieldValue, caption)
        {
            Style = style ?? new TreeViewNodeStyle();
        }

        public void ApplyStyleToNode(TreeNode node)
        {
            node.ForeColor = Style.ForeColor;
            node.BackColor = Style.BackColor;
        }
    }
}
