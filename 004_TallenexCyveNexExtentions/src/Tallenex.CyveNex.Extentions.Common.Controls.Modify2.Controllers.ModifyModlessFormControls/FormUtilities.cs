using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    public static class FormUtilities
    {
        /// <summary>Whether a form of the name is open; if so, it is brought to the front.</summary>
        public static bool CheckIfFormIsAlreadyOpenAndBringToFron(string formName)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name == formName)
                {
                    form.WindowState = form.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : form.WindowState;
                    form.BringToFront();
                    form.Activate();
                    return true;
                }
            }
            return false;
        }
    }
}
