namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// How the openings browser shows its table: with the openings' host rows or without them.
    /// </summary>
    public class ShowDataTableOpenings
    {
        public bool showHostRows;
    }
}
