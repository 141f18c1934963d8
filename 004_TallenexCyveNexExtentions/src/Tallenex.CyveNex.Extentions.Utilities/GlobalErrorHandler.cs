namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// Remembers the errors that make the tool unusable for the rest of the session.
    /// </summary>
    public class GlobalErrorHandler
    {
        private static bool _serializationError;

        public static void SetLastSerializationError()
        {
            _serializationError = true;
        }

        public static bool HaveGlobalErrors()
        {
            return _serializationError;
        }
    }
}
