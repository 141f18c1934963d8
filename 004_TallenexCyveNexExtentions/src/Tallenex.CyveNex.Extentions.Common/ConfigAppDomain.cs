using Tallenex.Gui.Controls;
using Tallenex.Products;

namespace Tallenex.CyveNex.Extentions.Common
{
    /// <summary>
    /// The settings of the running tool that the maker's libraries share: its language, product folders, help address and names.
    /// </summary>
    public class ConfigAppDomain
    {
        private static string _helpAddress;
        private static string _componentName = string.Empty;
        private static string _componentDisplayName;

        internal static string Product { get; private set; }
        internal static string SubProduct { get; private set; }

        public static void InitAppDomain(string language, string product, string subProduct, string helpAddress, string componentDisplayName = null)
        {
            Tallenex.Mui.Localization.Language = language;
            Product = product;
            SubProduct = subProduct;
            _helpAddress = helpAddress;
            if (componentDisplayName != null)
            {
                _componentDisplayName = componentDisplayName;
            }
        }

        public static void SetComponentName(string componentName)
        {
            _componentName = componentName;
        }

        public static string GetComponentName()
        {
            return _componentName;
        }

        public static string GetComponentDisplayName()
        {
            return _componentDisplayName ?? _componentName;
        }

        /// <summary>
        /// The help address the tool was set up with, when it was set up for this component; otherwise null.
        /// </summary>
        public static string GetHelpAdress(Component component)
        {
            return component != null && component.DisplayName == _componentDisplayName ? _helpAddress : null;
        }

        public static void ShowHelp()
        {
            HttpLinkLauncher.OpenLink(_helpAddress);
        }
    }
}
