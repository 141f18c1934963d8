namespace Tallenex.Products
{
    /// <summary>
    /// A component as it is installed: its id and the folder of its library.
    /// </summary>
    public class InstalledComponent
    {
        public InstalledComponent(string id, string libraryLocation)
        {
            Id = id;
            LibraryLocation = libraryLocation;
        }

        public string Id { get; }
        public string LibraryLocation { get; }
    }
}
