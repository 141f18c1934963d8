using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Tallenex.CyveNex.CutOpeningPro.Common;
using Tallenex.CyveNex.CutOpeningPro.Forms;
using Tallenex.Mui;
using TeldaNex.ElementExtentions;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// The modeless openings forms' work for Revit: queued while a form is open and run by the form's manager in Revit's
    /// Idling event, where the API may be called. An instance shows the openings form for inspecting changes.
    /// </summary>
    public partial class ModlessInsertUpdate
    {
        public static Queue<Action> Tasks = new Queue<Action>();

        private readonly UIApplication _uiApp;
        private MODIFY2_TEST _form;
        private bool _canShowForm;
        public bool UseModelessDialog = true;

        public ModlessInsertUpdate(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        public static void EnqueueTask(Action task)
        {
            lock (Tasks)
            {
                Tasks.Enqueue(task);
            }
        }

        /// <summary>
        /// Inspect changes: the openings form on the model's saved openings, each compared with its element and host (the
        /// changed ones marked), with or without the hosts' rows; modeless, it is shown when Revit is next idle.
        /// </summary>
        public Result InspectStructuralOpeningsChanges(bool showHost)
        {
            _form = new MODIFY2_TEST { Name = GlobalParameters.FormName_InsertModifyOpeningsModless, Text = Localization.GetString("commandInspectChanges") };
            CutOpeningMenuCommandController controller = new CutOpeningMenuCommandController();
            controller.proccesChanges = _form.btAddOpeningsSelectedRowsClickMoveElements;
            controller.agreeWithChangesCallback = _form.miAgreeWithChangesSelectedRowsClick;
            controller.refreshAfterJoinUnjoinCallback = _form.RefreshAfterJoinUnjoin;
            controller.isCutoUtsFromLinkedFile = _form.IsAllCutOutsFromLinkedFile;
            _form.FormController = controller;
            _form.elementBrowser.bidBrowser.SelectAllRowsAfterTreeViewSelectionChanged = true;
            _form.Size = new System.Drawing.Size(1090, 450);
            _canShowForm = _form.ShowDialogCutOutInsertModeless(_uiApp, new List<ElementInfoCS>(), "CutOpenig.XML", "", false, UseModelessDialog);
            if (_canShowForm)
            {
                ((BrowseForFileControl)_form.FormMultiConfigurationController)._checkBoxShowHideHost.Checked = showHost;
            }
            if (!UseModelessDialog)
            {
                return _form.ShowDialog(new FormWrapper()) == DialogResult.OK ? Result.Succeeded : Result.Cancelled;
            }
            _uiApp.Idling += Idling;
            _uiApp.Application.DocumentClosing += DocumentClosing;
            return Result.Succeeded;
        }

        private void DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            if (_form != null)
            {
                _form.Close();
            }
        }

        /// <summary>Shows the form the first time Revit is idle, lets it go once closed, and runs the queued work.</summary>
        private void Idling(object sender, IdlingEventArgs e)
        {
            if (_form != null && !_form.Visible)
            {
                if (_canShowForm)
                {
                    _canShowForm = false;
                    _form.Show(new FormWrapper());
                }
                else
                {
                    _form = null;
                    _uiApp.Idling -= Idling;
                    _uiApp.Application.DocumentClosing -= DocumentClosing;
                }
            }
            lock (Tasks)
            {
                try
                {
                    while (Tasks.Count > 0)
                    {
                        Tasks.Dequeue()();
                    }
                }
                catch
                {
                }
            }
        }
    }
}
