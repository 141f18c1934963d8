// Stand-in for the licence server that grants licences and network seats. No server can be reached here: it always refuses.
namespace Slps.Engine.Execution.Internal
{
    public static class LicenceServer
    {
        /// <summary>Asks for a licence (or a network seat) for the product's component; always refused.</summary>
        public static bool RequestLicence(string productId, string componentId)
        {
            return false;
        }

        /// <summary>Why the licence was refused.</summary>
        public static string Refusal(string productId)
        {
            return "No valid licence was found for '" + productId + "' on this computer.";
        }
    }
}
