using Tallenex.CyveNex.Extentions.Common.Controls;
using Tallenex.CyveNex.Extentions.Common.Controls.Modify3.Interfaces;

namespace Tallenex.CyveNex.CutOpeningPro.Forms.Interfaces
{
    /// <summary>
    /// A tree controller of the openings and dampers forms, working on the browser it is given.
    /// </summary>
    public interface ICutOpeningTreeViewController : ITreeViewController
    {
        BidBrowserModify2 BidBrowser { get; set; }
    }
}
