using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>Revit's main window as the owner of the forms the tools show.</summary>
    public class FormWrapper : IWin32Window
    {
        /// <summary>
        /// The process's main window; where the platform does not tell it (Mono), the first window the host opened.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
                return handle == IntPtr.Zero && Application.OpenForms.Count > 0 ? Application.OpenForms[0].Handle : handle;
            }
        }
    }
}
