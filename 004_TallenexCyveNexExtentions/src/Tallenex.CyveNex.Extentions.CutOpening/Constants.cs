namespace Tallenex.CyveNex.Extentions.CutOpening
{
    public class Constants
    {
        /// <summary>The opening families' parameter that turns the opening on its host face, in radians.</summary>
        public static string ParameterName_Rotate = "Rotate";
    }
}
