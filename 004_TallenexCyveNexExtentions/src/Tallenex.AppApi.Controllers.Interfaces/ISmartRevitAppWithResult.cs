using Autodesk.Revit.UI;

namespace Tallenex.AppApi.Controllers.Interfaces
{
    /// <summary>
    /// A tool that can be started from Revit's ribbon or from the docked menu.
    /// </summary>
    public interface ISmartRevitAppWithResult
    {
        Result Start(UIApplication UiApp);
    }
}
