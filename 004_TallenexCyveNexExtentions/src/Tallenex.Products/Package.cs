using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tallenex.Products
{
    /// <summary>
    /// A product package as its definition file describes it: the file ships next to the add-in's assembly,
    /// named after it (e.g. Tallenex.CyveNex.CutOpeningPro.product.xml).
    /// </summary>
    public class Package
    {
        #region Properties

        public ProductDefinition Definition { get; private set; }
        public int VersionMinor { get; private set; }
        public int VersionBuild { get; private set; }
        public string DisplayName { get; private set; }
        public ComponentCollection Components { get; } = new ComponentCollection();
        public ParameterCollection Parameters { get; private set; }

        #endregion

        #region Load

        /// <summary>
        /// Loads the package of the calling add-in; null when its definition file is missing or unreadable.
        /// </summary>
        public static Package Load()
        {
            XElement root = ReadDefinitionFile(typeof(Package).Assembly.Location);
            if (root == null)
            {
                return null;
            }

            Package package = new Package
            {
                Definition = new ProductDefinition((string)root.Attribute("Id"), (string)root.Attribute("Name"), (int?)root.Attribute("VersionMajor") ?? 0),
                VersionMinor = (int?)root.Attribute("VersionMinor") ?? 0,
                VersionBuild = (int?)root.Attribute("VersionBuild") ?? 0,
                DisplayName = (string)root.Attribute("DisplayName") ?? (string)root.Attribute("Name"),
                Parameters = new ParameterCollection(root),
            };
            foreach (XElement component in root.Elements("Component"))
            {
                package.Components.Add(new Component(new ProductDefinition((string)component.Attribute("Id"), (string)component.Attribute("Name"), package.Definition.VersionMajor),
                    (string)component.Attribute("DisplayName") ?? (string)component.Attribute("Name"), new ParameterCollection(component)));
            }
            return package;
        }

        /// <summary>
        /// The root of the definition file that stands next to the given assembly; null when there is none or it does not read.
        /// </summary>
        public static XElement ReadDefinitionFile(string assemblyPath)
        {
            string fileName = Path.ChangeExtension(assemblyPath, ".product.xml");
            try
            {
                XElement root = File.Exists(fileName) ? XDocument.Load(fileName).Root : null;
                return root != null && root.Name == "Package" && root.Attribute("Id") != null ? root : null;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        #endregion
    }
}
