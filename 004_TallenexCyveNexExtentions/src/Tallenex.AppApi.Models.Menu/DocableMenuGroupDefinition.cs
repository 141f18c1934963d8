/*
 * The caption shown for a docked menu group.
 */
namespace Tallenex.AppApi.Models.Menu
{
    public class DocableMenuGroupDefinition
    {
        public string Text { get; set; }
    }
}
