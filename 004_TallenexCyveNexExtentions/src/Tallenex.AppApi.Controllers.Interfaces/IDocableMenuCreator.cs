using Autodesk.Revit.UI;
using Tallenex.AppApi.Models.Menu;

namespace Tallenex.AppApi.Controllers.Interfaces
{
    /// <summary>
    /// An add-in that lists its commands in the docked menu.
    /// </summary>
    public interface IDocableMenuCreator
    {
        DocableMenu CreateDocableAplicationMenus(UIApplication uiApp);
    }
}
