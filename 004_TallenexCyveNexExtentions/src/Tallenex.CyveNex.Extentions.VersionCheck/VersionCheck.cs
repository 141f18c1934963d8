using System;
using Tallenex.Mui;
using Tallenex.Products;

namespace Tallenex.CyveNex.Extentions.VersionCheck
{
    /// <summary>
    /// Tells whether a newer version of a package is known. There is no update server: the newest version is the
    /// LatestVersion parameter of the package's definition; none given, no update.
    /// </summary>
    public class VersionCheck
    {
        public static bool IsUpdateRequiredForCurrentBuild(string packageId, int versionMinor, int versionMajor, int versionBuild)
        {
            Package package = Package.Load();
            string latestVersion = package != null && package.Definition.Id == packageId ? package.Parameters.GetValue("LatestVersion") : null;
            return Version.TryParse(latestVersion, out Version latest)
                && latest > new Version(versionMajor, versionMinor, Math.Max(versionBuild, 0));
        }

        /// <summary>
        /// The text of the update command: the package's name is added when it holds more than one component.
        /// </summary>
        public static string GetUpdateFunctionName(int componentsCount, string displayName)
        {
            string text = Localization.GetString("commandUpdate");
            return componentsCount > 1 ? text + " " + displayName : text;
        }
    }
}
