using System;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.CyveNex.Extentions.Utilities.RevitDialogs;

namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    public partial class InsertModifyOpeningsModless
    {
        /// <summary>
        /// Revit is idle: shows the modeless form the first time; once it is closed, lets go of it and of Revit's events;
        /// and runs the work the form queued for Revit.
        /// </summary>
        private void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            if (modifyFormModless != null && !modifyFormModless.Visible)
            {
                if (CanShowForm)
                {
                    CanShowForm = false;
                    modifyFormModless.Show(new FormWrapper());
                }
                else
                {
                    modifyFormModless = null;
                    revitApp.Idling -= revitApp_Idling;
                    revitApp.DialogBoxShowing -= RevitDialogSupressor.Application_DialogBoxShowing_NoGoodViewFound;
                    revitApp.Application.DocumentClosing -= Application_DocumentClosing;
                    revitApp.Application.DocumentClosed -= Application_DocumentClosed;
                }
            }
            lock (ModlessInsertUpdate.Tasks)
            {
                try
                {
                    while (ModlessInsertUpdate.Tasks.Count > 0)
                    {
                        ModlessInsertUpdate.Tasks.Dequeue()();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
