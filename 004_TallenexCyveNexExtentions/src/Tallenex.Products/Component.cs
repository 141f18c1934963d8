namespace Tallenex.Products
{
    /// <summary>
    /// A software component of a package (an add-in), with its parameters.
    /// </summary>
    public class Component
    {
        public Component(ProductDefinition definition, string displayName, ParameterCollection parameters)
        {
            Definition = definition;
            DisplayName = displayName;
            Parameters = parameters;
        }

        public ProductDefinition Definition { get; }
        public string DisplayName { get; }
        public ParameterCollection Parameters { get; }
    }
}
