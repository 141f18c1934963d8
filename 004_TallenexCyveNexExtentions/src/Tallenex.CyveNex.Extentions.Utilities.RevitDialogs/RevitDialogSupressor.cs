using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Tallenex.CyveNex.Extentions.Utilities.RevitDialogs
{
    /// <summary>Answers Revit's dialogs that would stop a modeless form's work.</summary>
    public static class RevitDialogSupressor
    {
        public const string DialogId_NoGoodViewFound = "TaskDialog_No_Good_View_Found";

        /// <summary>"No good view found" (showing elements that no open view shows) is answered OK, so that Revit searches the views.</summary>
        public static void Application_DialogBoxShowing_NoGoodViewFound(object sender, DialogBoxShowingEventArgs e)
        {
            if (e.DialogId == DialogId_NoGoodViewFound)
            {
                e.OverrideResult((int)TaskDialogResult.Ok);
            }
        }
    }
}
