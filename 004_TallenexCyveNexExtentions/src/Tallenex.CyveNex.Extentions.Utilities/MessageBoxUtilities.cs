using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    public class MessageBoxUtilities
    {
        public static void ShowTextError(string text)
        {
            MessageBox.Show(text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
