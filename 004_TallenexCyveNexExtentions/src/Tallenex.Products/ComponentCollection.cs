using System.Collections.Generic;

namespace Tallenex.Products
{
    public class ComponentCollection : List<Component>
    {
        /// <summary>
        /// The component with the given id; null when the package has none.
        /// </summary>
        public Component GetComponent(string id)
        {
            return Find(component => component.Definition.Id == id);
        }
    }
}
