using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    public static class FailureHandlingUtilities
    {
        /// <summary>
        /// Hands the transaction's failures to the preprocessor and clears them when it rolls back.
        /// </summary>
        public static void SetFailureHandling(ref Transaction transaction, IFailuresPreprocessor preprocessor)
        {
            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(preprocessor);
            options.SetClearAfterRollback(true);
            transaction.SetFailureHandlingOptions(options);
        }
    }
}
