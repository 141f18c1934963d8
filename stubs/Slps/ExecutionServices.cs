// Stand-in for the code-protection engine (SLPS) that runs a protected method only under a valid licence.
// No licence can be had here: every protected method is refused.
using System;

namespace Slps.Engine.Execution.Internal
{
    public static class ExecutionServices
    {
        /// <summary>Runs the protected method of the instance when its licence allows; this stand-in always refuses.</summary>
        public static object ExecuteMethod(object instance, string productId, string methodId, object[] arguments)
        {
            throw new UnauthorizedAccessException(LicenceServer.Refusal(productId));
        }
    }
}
