using System.IO;
using System.Xml.Linq;

namespace Tallenex.Products.Licence
{
    public class InstalledPackageAnalizer
    {
        /// <summary>
        /// Reads what of the package is installed beside the given assembly (the Installed element of its definition file):
        /// the language and the components with their library folders. Null when the file is not the package's.
        /// </summary>
        public static InstalledPackageBase GetInstalledPackage(Package package, string assemblyPath)
        {
            XElement root = Package.ReadDefinitionFile(assemblyPath);
            XElement installed = root?.Element("Installed");
            if (installed == null || (string)root.Attribute("Id") != package.Definition.Id)
            {
                return null;
            }

            InstalledPackageBase installedPackage = new InstalledPackageBase(package.Definition.Id, (string)installed.Attribute("Language") ?? string.Empty);
            string folder = Path.GetDirectoryName(assemblyPath);
            foreach (XElement component in installed.Elements("Component"))
            {
                string library = Path.Combine(folder, (string)component.Attribute("LibraryLocation") ?? string.Empty);
                installedPackage.InstalledComponents.Add(new InstalledComponent((string)component.Attribute("Id"), library));
            }
            return installedPackage;
        }
    }
}
