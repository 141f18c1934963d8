namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// A form that opens the product's help when F1 is pressed (its HelpRequested handler).
    /// </summary>
    public interface F1Help
    {
    }
}
