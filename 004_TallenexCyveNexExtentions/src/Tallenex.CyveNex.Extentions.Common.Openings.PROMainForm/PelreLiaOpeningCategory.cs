namespace Tallenex.CyveNex.Extentions.Common.Openings.PROMainForm
{
    /// <summary>
    /// The category of a cut element: its id and name.
    /// </summary>
    public class PelreLiaOpeningCategory
    {
        public int Id;
        public string Name;
    }
}
