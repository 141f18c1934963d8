using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.Extentions.Common.Controls;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// The element manager of a modeless form: its changes of the view are handed to Revit as tasks (enqueTasksModeless)
    /// and run in transactions named transactionName.
    /// </summary>
    public class InterFerenceCheck_BidBrowserElementManager : BidBrowserElementManagerModify2
    {
        protected Action<Action> _enqueTasksModeless;

        public InterFerenceCheck_BidBrowserElementManager(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, UIApplication uiApp, Panel panel, string transactionName, Action<Action> enqueTasksModeless)
            : base(formBidBrowser, elementObjectColumnName, uiApp, panel)
        {
            _transactionName = transactionName;
            _enqueTasksModeless = enqueTasksModeless;
        }

        protected override void RunInTransaction(Action action)
        {
            if (_enqueTasksModeless != null)
            {
                _enqueTasksModeless(() => base.RunInTransaction(action));
            }
            else
            {
                base.RunInTransaction(action);
            }
        }
    }
}
