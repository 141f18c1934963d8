namespace Tallenex.Products.Licence
{
    /// <summary>
    /// A package as it is installed on this computer: its id, language and installed components.
    /// </summary>
    public class InstalledPackageBase
    {
        public InstalledPackageBase(string id, string language)
        {
            Id = id;
            Language = language;
        }

        public string Id { get; }
        public string Language { get; }
        public InstalledComponentCollection InstalledComponents { get; } = new InstalledComponentCollection();
    }
}
