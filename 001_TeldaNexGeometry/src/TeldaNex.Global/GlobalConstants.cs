namespace TeldaNex.Global
{
    public class GlobalConstants
    {
        public const string FileExtention_HTM = ".htm";
        public const string FileExtention_HTML = ".html";
        public const string MetricLibrary = "Metric";
        public const string ImperialLibrary = "Imperial";
        public const string ParameterName_Type = "Type";
    }
}
