using System;
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    public class ExceptionHandler
    {
        /// <summary>
        /// Shows an unexpected error with its type, message and where it happened.
        /// </summary>
        public static void Show(Exception exception)
        {
            Exception inner = exception.InnerException ?? exception;
            MessageBox.Show(inner.GetType().Name + ": " + inner.Message + Environment.NewLine + Environment.NewLine + inner.StackTrace,
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
