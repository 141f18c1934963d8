using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.Forms;

namespace Tallenex.CyveNex.CutOpeningPro.ExternalCommands
{
    /// <summary>
    /// The LIGHT edition's read elements: the crossings of the model, saved to a cut-outs XML file.
    /// </summary>
    public class ecReadElements
    {
        public static Result COExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            using (ReadElementsForm form = new ReadElementsForm(uiApp))
            {
                return form.ShowDialog() == DialogResult.OK ? Result.Succeeded : Result.Cancelled;
            }
        }
    }
}
