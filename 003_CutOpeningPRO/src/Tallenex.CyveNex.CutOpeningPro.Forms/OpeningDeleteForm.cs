using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    /// <summary>
    /// Asks what to do with the openings the model already has: show them (OK), delete them all (Yes) or add openings beside them (No).
    /// </summary>
    public class OpeningDeleteForm : Form
    {
        public OpeningDeleteForm()
        {
            Name = "OpeningDeleteForm";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
            panel.Controls.AddRange(new Control[]
            {
                new Label { Name = "labelDeleteOpenings", AutoSize = true, Anchor = AnchorStyles.Left },
                new Button { Name = "buttonOk", DialogResult = DialogResult.OK, AutoSize = true },
                new Button { Name = "buttonDeleteAll", DialogResult = DialogResult.Yes, AutoSize = true },
                new Button { Name = "buttonSkip", DialogResult = DialogResult.No, AutoSize = true }
            });
            Controls.Add(panel);
            Tallenex.Gui.Forms.Utils.TextRendering.Set(this);
            Localization.SetControlsText(this);
        }
    }
}
