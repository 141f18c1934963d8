/*
 * Has no members; MenuCreator adds a ribbon separator for each non-Command drop-down entry.
 */
namespace Tallenex.Revit.Menu
{
    public class Separator : MenuEntry
    {
    }
}
