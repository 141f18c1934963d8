using System;
using System.Windows.Forms;
using Tallenex.CyveNex.Extentions.Common;

namespace Tallenex.CyveNex.Extentions.Licencing
{
    public class LicencingManager
    {
        /// <summary>Whether the About box shows the state of the licence.</summary>
        public static bool ShowLicButton { get; set; } = true;

        /// <summary>
        /// Runs a tool whose code the protection engine guards; when the engine refuses it for want of a licence,
        /// the refusal is shown to the user and the tool ends.
        /// </summary>
        public static void LaunchProtectedTool(Action protectedTool)
        {
            try
            {
                protectedTool();
            }
            catch (UnauthorizedAccessException ex)
            {
                MessageBox.Show(ex.Message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
