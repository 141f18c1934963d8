namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// An opening found under a node of the openings tree (the callers only name the type).
    /// </summary>
    public class OpeningInfo
    {
    }
}
