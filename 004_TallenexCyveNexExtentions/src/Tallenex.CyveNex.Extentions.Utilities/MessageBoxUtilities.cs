using System.Windows.Forms;
using Tallenex.CyveNex.Extentions.Common;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    public class MessageBoxUtilities
    {
        public static void ShowTextError(string text)
        {
            MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows the text with the icon under the tool's name.
        /// </summary>
        public static void ShowText(string text, MessageBoxIcon icon)
        {
            MessageBox.Show(text, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Shows the message with the icon, under the tool's name when componentCaption is set, on the desktop's top when topMost is.
        /// </summary>
        public static void ShowMessage1(string message, MessageBoxIcon icon, bool componentCaption = false, bool topMost = false)
        {
            MessageBox.Show(message, componentCaption ? ConfigAppDomain.GetComponentDisplayName() : string.Empty, MessageBoxButtons.OK, icon,
                MessageBoxDefaultButton.Button1, topMost ? MessageBoxOptions.DefaultDesktopOnly : 0);
        }
    }
}
