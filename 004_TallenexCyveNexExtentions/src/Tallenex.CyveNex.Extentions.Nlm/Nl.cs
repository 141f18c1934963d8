using System.Windows.Forms;
using Slps.Engine.Execution.Internal;
using Tallenex.Products;
using Tallenex.Products.Licence;

namespace Tallenex.CyveNex.Extentions.Nlm
{
    /// <summary>
    /// Licences of a package: a single-seat licence of this computer, or a seat of a network licence.
    /// </summary>
    public class Nl
    {
        /// <summary>
        /// A package is licensed per computer unless its definition names a network licence (parameter LicenceType = Network).
        /// </summary>
        public static bool IsSingle(Package package)
        {
            return package.Parameters.GetValue("LicenceType") != "Network";
        }

        /// <summary>
        /// Checks the component's licence (single or network seat); a refusal is shown to the user.
        /// </summary>
        public static bool CheckLicence(Package package, InstalledPackageBase installedPackage, Component component, string componentId)
        {
            bool licensed = IsSingle(package)
                ? Manager.CheckLicence(package, installedPackage, componentId)
                : LicenceServer.RequestLicence(package.Definition.Id, componentId);
            if (!licensed)
            {
                MessageBox.Show(LicenceServer.Refusal(package.Definition.Id), component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return licensed;
        }

        /// <summary>
        /// Keeps the network seat of the package in use (asks the server again), so that it is not given to another user.
        /// </summary>
        public static void ResetTimer(Package package)
        {
            if (!IsSingle(package))
            {
                LicenceServer.RequestLicence(package.Definition.Id, package.Definition.Id);
            }
        }
    }
}
