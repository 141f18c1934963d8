namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// The size of a cut element or opening: height (or diameter) Dim1, width Dim2 and the host's thickness, in feet.
    /// </summary>
    public class PelreLiaOpeningDimentions
    {
        public double Dim1;
        public double Dim2;
        public double Thickness;
    }
}
