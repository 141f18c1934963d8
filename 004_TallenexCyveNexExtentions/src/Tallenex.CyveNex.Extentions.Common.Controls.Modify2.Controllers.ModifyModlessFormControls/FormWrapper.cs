using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>Revit's main window as the owner of the forms the tools show.</summary>
    public class FormWrapper : IWin32Window
    {
        public IntPtr Handle
        {
            get { return Process.GetCurrentProcess().MainWindowHandle; }
        }
    }
}
