using System;
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    public class ExceptionHandler
    {
        /// <summary>
        /// Shows an unexpected error: its message and those of its causes, with where the first cause happened.
        /// </summary>
        public static void Show(Exception exception)
        {
            string text = exception.GetType().Name + ": " + exception.Message;
            Exception cause = exception;
            for (; cause.InnerException != null; cause = cause.InnerException)
            {
                text += Environment.NewLine + cause.InnerException.GetType().Name + ": " + cause.InnerException.Message;
            }
            MessageBox.Show(text + Environment.NewLine + Environment.NewLine + cause.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
