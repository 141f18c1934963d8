namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    public class GlobalParametersOpenings
    {
        #region Edition

        /// <summary>The PRO edition: openings form, configuration, join / unjoin, check for deleted, fire dampers.</summary>
        public static bool PRO = true;

        /// <summary>The LIGHT edition of the PRO tools, offered the upgrade to PRO.</summary>
        public static bool LIGHT = false;

        /// <summary>The Cut Opening LT application, on the ribbon tab of its own.</summary>
        public static bool AppCutLT = false;

        #endregion

        /// <summary>The column (and grouping field) of an opening's or damper's change type.</summary>
        public static string ChangeTypeOpeningFiledName = "ChangeType";
    }
}
