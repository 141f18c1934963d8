using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.Forms;

namespace Tallenex.CyveNex.CutOpeningPro.ExternalCommands
{
    /// <summary>
    /// The LIGHT edition's add openings: the openings of a cut-outs XML file, inserted in their hosts; when the model has openings
    /// and the user chose to see them, the show openings command follows.
    /// </summary>
    public class ecAddOpenings
    {
        public static Result COExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            using (AddOpeningsForm form = new AddOpeningsForm(uiApp))
            {
                DialogResult result = form.ShowDialog();
                if (form.ExitCode == "ShowOpenings")
                    return ecShowOpenings.COExecute(uiApp, ref message, elements);
                return result == DialogResult.OK ? Result.Succeeded : Result.Cancelled;
            }
        }
    }
}
