using Tallenex.CyveNex.Extentions.Common.Controls;

namespace Tallenex.CyveNex.Extentions.Common.Interfaces
{
    /// <summary>
    /// A controller that takes over a form's element browser (its menu commands).
    /// </summary>
    public interface IModifyElementsController2
    {
        void InitController(ref ElementBrowserModify2 elementBrowser);
    }
}
