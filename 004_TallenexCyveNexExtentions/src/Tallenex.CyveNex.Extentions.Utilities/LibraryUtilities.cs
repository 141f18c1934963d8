using System.IO;
using Autodesk.Revit.DB;
using TeldaNex.Global;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// The folders of the installed component's library.
    /// </summary>
    public class LibraryUtilities
    {
        /// <summary>
        /// The library folder for the document's unit system (metric or imperial) under the component's library location.
        /// </summary>
        public static string GetLibraryLocation(DisplayUnit displayUnitSystem, string libraryLocation, bool create)
        {
            string folder = Path.Combine(libraryLocation, displayUnitSystem == DisplayUnit.IMPERIAL ? GlobalConstants.ImperialLibrary : GlobalConstants.MetricLibrary);
            if (create)
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }
    }
}
