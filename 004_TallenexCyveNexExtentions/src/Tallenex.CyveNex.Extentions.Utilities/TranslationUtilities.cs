using Tallenex.Mui;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// The texts of messages and captions in the installed language.
    /// </summary>
    public class TranslationUtilities
    {
        public static string GetMessageText(string key)
        {
            return Localization.GetString(key);
        }
    }
}
