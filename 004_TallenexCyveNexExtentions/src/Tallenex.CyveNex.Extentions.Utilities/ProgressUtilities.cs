using Tallenex.Gui.Forms;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>The tool's progress window with a title, over other windows.</summary>
    public static class ProgressUtilities
    {
        public static void Show(string title)
        {
            Progress.Show(title, true);
        }

        public static void Hide()
        {
            Progress.Hide();
        }
    }
}
