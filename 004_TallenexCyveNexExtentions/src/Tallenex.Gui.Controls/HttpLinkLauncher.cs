/*
 * Opens an address through the operating system's shell; a failure is shown in an error box, not
 * thrown to the caller.
 */
using System;
using System.Diagnostics;
using Tallenex.Gui.Forms;

namespace Tallenex.Gui.Controls
{
    public class HttpLinkLauncher
    {
        /// <summary>
        /// Opens the address in the user's web browser.
        /// </summary>
        public static void OpenLink(string address)
        {
            try
            {
                // Without UseShellExecute, a web address could not be started as a process.
                Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ExceptionHandler.Show(new InvalidOperationException("Unable to open " + address, ex));
            }
        }
    }
}
