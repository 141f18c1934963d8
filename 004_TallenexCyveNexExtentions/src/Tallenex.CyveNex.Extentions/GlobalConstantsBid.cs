namespace Tallenex.CyveNex.Extentions
{
    /// <summary>
    /// The names of the element browser's own columns and of its default grouping fields.
    /// </summary>
    public class GlobalConstantsBid
    {
        public static string ColumnName_UNIQUE_ID = "UNIQUE_ID";
        public static string ColumnName_JoinsToElementID = "JoinsToElementID";
        public static string ColumnName_IS_VIRTUAL_ROW = "IS_VIRTUAL_ROW";
        /// <summary>The same column as ColumnName_IS_VIRTUAL_ROW: the files add it under one name and fill or read it under the other.</summary>
        public static string VIRTUAL_ROW = "IS_VIRTUAL_ROW";
        public static string BidBrowserField_AGAElementHid = "AGAElementHid";
        public static string AGAElementHIDParameters_ParameterName = "AGAElementHIDParameters";
        public static string AGAElementHID_All_Parameters_ParameterName = "AGAElementHID_All_Parameters";
        public static string AGARowVisible_ParameterName = "AGARowVisible";
        /// <summary>The same columns as the AGA ones: the browser's table adds them under the AGA names, the forms read them under these.</summary>
        public static string BidBrowserField_ZALTEZAElementHid = "AGAElementHid";
        public static string ZALTEZAElementHIDParameters_ParameterName = "AGAElementHIDParameters";
        public static string ZALTEZAElementHID_All_Parameters_ParameterName = "AGAElementHID_All_Parameters";
        public static string ZALTEZARowVisible_ParameterName = "AGARowVisible";
        public static string ColumnName_PelreLiaElementPair = "PelreLiaElementPair";

        public static string GroupingParameter_Category = "Category";
        public static string ParameterName_Category = "Category";
        public static string ParameterName_Family = "Family";
        public static string GroupingParameter_Level = "Level";
        public static string GroupingParameter_Family = "Family";
        public static string GroupingParameter_Type = "Type";
        public static string GroupingParameter_DamperUID = "DamperUID";

        /// <summary>The open file dialog's filter of interference reports.</summary>
        public static string Filter_HTML_HTM = "HTML (*.html;*.htm)|*.html;*.htm|All files (*.*)|*.*";
    }
}
