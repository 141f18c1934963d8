using System.Windows.Forms;
using rece = Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    class Modify2Designer
    {
        public Modify2Designer()
        {

        }
    }
}
