/*
 * Text constants shared across the code: web page file extensions, unit library names and the type
 * parameter's name.
 */
namespace TeldaNex.Global
{
    public class GlobalConstants
    {
        public const string FileExtention_HTM = ".htm";
        public const string FileExtention_HTML = ".html";
        public const string MetricLibrary = "Metric Library";
        public const string ImperialLibrary = "Imperial Library";
        public const string ParameterName_Type = "Type";
    }
}
