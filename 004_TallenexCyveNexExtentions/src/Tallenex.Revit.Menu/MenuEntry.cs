namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// An entry of a ribbon panel or of a drop-down button.
    /// </summary>
    public abstract class MenuEntry
    {
    }
}
