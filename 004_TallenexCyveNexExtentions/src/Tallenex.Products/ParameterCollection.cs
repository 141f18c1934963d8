using System.Collections.Generic;
using System.Xml.Linq;

namespace Tallenex.Products
{
    /// <summary>
    /// The named values (Parameter elements) of a package or component.
    /// </summary>
    public class ParameterCollection
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public ParameterCollection(XElement owner)
        {
            foreach (XElement parameter in owner.Elements("Parameter"))
            {
                _values[(string)parameter.Attribute("Name")] = (string)parameter.Attribute("Value");
            }
        }

        /// <summary>
        /// The value of the named parameter; null when it is not given.
        /// </summary>
        public string GetValue(string name)
        {
            return _values.TryGetValue(name, out string value) ? value : null;
        }
    }
}
