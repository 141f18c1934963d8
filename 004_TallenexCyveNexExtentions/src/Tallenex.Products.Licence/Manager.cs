using System;
using System.Windows.Forms;
using Slps.Engine.Execution.Internal;

namespace Tallenex.Products.Licence
{
    /// <summary>
    /// The licence of an installed package, as the licence server grants it.
    /// </summary>
    public class Manager
    {
        public static bool CheckLicence(Package package, InstalledPackageBase installedPackage, string componentId)
        {
            return installedPackage.InstalledComponents.GetInstalledComponent(componentId) != null
                && LicenceServer.RequestLicence(package.Definition.Id, componentId);
        }

        /// <summary>
        /// Shows the product, its version, the component's text and, when asked, the state of its licence.
        /// </summary>
        public static void ShowAboutInfo(InstalledPackageBase installedPackage, Package package, string componentId, string customText, bool showLicenceState)
        {
            string text = package.DisplayName + Environment.NewLine
                + "Version " + package.Definition.VersionMajor + "." + package.VersionMinor + "." + package.VersionBuild + Environment.NewLine
                + (package.Components.GetComponent(componentId)?.DisplayName ?? componentId) + Environment.NewLine + Environment.NewLine
                + customText;
            if (showLicenceState)
            {
                text += Environment.NewLine + Environment.NewLine + "Licence: "
                    + (CheckLicence(package, installedPackage, componentId) ? "valid" : LicenceServer.Refusal(package.Definition.Id));
            }
            MessageBox.Show(text, "About " + package.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
