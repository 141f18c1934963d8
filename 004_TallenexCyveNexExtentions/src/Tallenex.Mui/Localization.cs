using System.Globalization;
using System.Windows.Forms;
using Tallenex.CyveNex.CutOpeningPro.Resources.Ac.CyveNex.CutOpeningPro;

namespace Tallenex.Mui
{
    /// <summary>
    /// The add-in's texts in the installed language, read from its multi-language resource.
    /// </summary>
    public class Localization
    {
        private static string _language = string.Empty;
        private static CultureInfo _culture = CultureInfo.InvariantCulture;

        /// <summary>The installed language (a culture name such as "en" or "pl"); an unknown one falls back to the neutral texts.</summary>
        public static string Language
        {
            get { return _language; }
            set
            {
                _language = value ?? string.Empty;
                try
                {
                    _culture = CultureInfo.GetCultureInfo(_language);
                }
                catch (CultureNotFoundException)
                {
                    _culture = CultureInfo.InvariantCulture;
                }
            }
        }

        /// <summary>When set, a key that has no text is shown in brackets so that it can be found.</summary>
        public static bool DebugMode { get; set; }

        public static string GetString(string key)
        {
            return GetText(key) ?? (DebugMode ? "[" + key + "]" : key);
        }

        public static string GetString(string key, string defaultValue)
        {
            return GetText(key) ?? defaultValue;
        }

        /// <summary>
        /// Gives the control and all controls inside it the text kept under their names, where there is one.
        /// </summary>
        public static void SetControlsText(Control control)
        {
            string text = GetText(control.Name);
            if (text != null)
            {
                control.Text = text;
            }
            foreach (Control child in control.Controls)
            {
                SetControlsText(child);
            }
        }

        /// <summary>The same as SetControlsText, for one control (a user control and its parts).</summary>
        public static void SetControlText(Control control)
        {
            SetControlsText(control);
        }

        private static string GetText(string key)
        {
            return Ac_Revit_CutOpening_MuiResource.ResourceManager.GetString(key, _culture);
        }
    }
}
