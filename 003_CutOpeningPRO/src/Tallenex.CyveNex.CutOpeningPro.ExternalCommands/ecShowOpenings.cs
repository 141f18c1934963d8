using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.Forms;

namespace Tallenex.CyveNex.CutOpeningPro.ExternalCommands
{
    /// <summary>
    /// The LIGHT edition's show openings: the openings of the model, to change their cut offset and shape or delete them.
    /// </summary>
    public class ecShowOpenings
    {
        public static Result COExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            using (ModifyOpeningsForm form = new ModifyOpeningsForm(uiApp))
            {
                return form.ShowDialog() == DialogResult.OK ? Result.Succeeded : Result.Cancelled;
            }
        }
    }
}
