using System.Windows.Forms;

namespace Tallenex.Gui.Forms.Utils
{
    public static class TextRendering
    {
        /// <summary>
        /// Makes the buttons, check boxes and labels of the control and of all it holds draw their text with GDI (TextRenderer).
        /// </summary>
        public static void Set(Control control)
        {
            if (control is ButtonBase)
                ((ButtonBase)control).UseCompatibleTextRendering = false;
            else if (control is Label)
                ((Label)control).UseCompatibleTextRendering = false;

            foreach (Control child in control.Controls)
                Set(child);
        }
    }
}
