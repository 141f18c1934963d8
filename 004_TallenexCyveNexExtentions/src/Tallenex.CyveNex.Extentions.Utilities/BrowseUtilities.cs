using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    public class BrowseUtilities
    {
        /// <summary>
        /// The file the user picks in the open file dialog, starting at the path; empty when the dialog is cancelled.
        /// </summary>
        public static string BrowseForFilePath(string initialPath, string filter, bool checkFileExists, bool checkPathExists)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { FileName = initialPath, Filter = filter, CheckFileExists = checkFileExists, CheckPathExists = checkPathExists })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }
    }
}
