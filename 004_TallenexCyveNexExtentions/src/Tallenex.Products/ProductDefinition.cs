namespace Tallenex.Products
{
    /// <summary>
    /// The identity of a package or of one of its components.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, string name, int versionMajor)
        {
            Id = id;
            Name = name;
            VersionMajor = versionMajor;
        }

        public string Id { get; }
        public string Name { get; }
        public int VersionMajor { get; }
    }
}
