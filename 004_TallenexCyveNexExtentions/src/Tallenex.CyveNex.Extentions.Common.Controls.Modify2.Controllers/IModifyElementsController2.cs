namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// A controller that takes over a form's element browser (its menu commands).
    /// </summary>
    public interface IModifyElementsController2
    {
        void InitController(ref ElementBrowserModify2 elementBrowser);
    }
}
