using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// The modeless openings forms' work for Revit: queued while a form is open and run by the form's manager in Revit's
    /// Idling event, where the API may be called.
    /// </summary>
    public partial class ModlessInsertUpdate
    {
        public static Queue<Action> Tasks = new Queue<Action>();

        public static void EnqueueTask(Action task)
        {
            lock (Tasks)
            {
                Tasks.Enqueue(task);
            }
        }
    }
}
