using System.Globalization;
using System.Threading;

namespace Tallenex.Mui.Utils
{
    /// <summary>
    /// The culture of the current thread: the host may change it, the tool puts it back.
    /// </summary>
    public class Culture
    {
        private static readonly CultureInfo OriginalCulture = CultureInfo.InstalledUICulture;

        /// <summary>
        /// Gives the thread back the culture of the computer's installation.
        /// </summary>
        public static void ResetCurrentCultureToOriginal()
        {
            Thread.CurrentThread.CurrentCulture = OriginalCulture;
        }

        /// <summary>
        /// Keeps the thread's culture but writes and reads numbers with a decimal point.
        /// </summary>
        public static void SetEnglishDecimalNumberFormat()
        {
            CultureInfo culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = ",";
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
