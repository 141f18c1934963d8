namespace Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// A named set of grouping fields (mechanical, structural grouping...).
    /// </summary>
    public class Group
    {
        public string Name;
    }
}
