using System.Collections.Generic;

namespace Tallenex.Products.Licence
{
    public class InstalledComponentCollection : List<InstalledComponent>
    {
        /// <summary>
        /// The installed component with the given id; null when it is not installed.
        /// </summary>
        public InstalledComponent GetInstalledComponent(string id)
        {
            return Find(component => component.Id == id);
        }
    }
}
