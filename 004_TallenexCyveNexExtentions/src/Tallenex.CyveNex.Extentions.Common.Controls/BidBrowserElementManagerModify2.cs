using System.Windows.Forms;
using Autodesk.Revit.UI;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// The element manager of the modify forms, its dynamic section box check box in the given panel.
    /// </summary>
    public class BidBrowserElementManagerModify2 : BidBrowserElementManager
    {
        public BidBrowserElementManagerModify2(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, UIApplication uiApp, Panel panel)
        {
            _panel = panel;
            Init(formBidBrowser, elementObjectColumnName, uiApp);
        }
    }
}
