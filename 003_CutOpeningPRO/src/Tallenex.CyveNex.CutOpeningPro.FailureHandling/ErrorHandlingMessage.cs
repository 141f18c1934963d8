/*
 * Builds a failure dialog in code: the label fills the form above a bottom row of Skip and OK
 * buttons.
 */
using System.Windows.Forms;
using Tallenex.Mui;

namespace Tallenex.CyveNex.CutOpeningPro.FailureHandling
{
    /// <summary>
    /// Shows a failure that Revit met while cutting: OK goes on, Skip (DialogResult.Ignore) goes on without showing such failures again.
    /// </summary>
    public class ErrorHandlingMessage : Form
    {
        public Label labelErrorMessage = new Label { Name = "labelErrorMessage", Dock = DockStyle.Fill, AutoSize = false };
        private Button buttonOk = new Button { Name = "buttonOk", DialogResult = DialogResult.OK };
        private Button buttonSkip = new Button { Name = "buttonSkip", DialogResult = DialogResult.Ignore };

        public ErrorHandlingMessage()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // RightToLeft flow puts the first control rightmost, so Skip sits at the right edge
            // and OK to its left.
            buttons.Controls.AddRange(new Control[] { buttonSkip, buttonOk });
            // Added before the panel, the filling label is docked after it and takes only the
            // space above the buttons.
            Controls.Add(labelErrorMessage);
            Controls.Add(buttons);
            Text = Extentions.Common.ConfigAppDomain.GetComponentName();
            AcceptButton = buttonOk;
            StartPosition = FormStartPosition.CenterScreen;
            Localization.SetControlsText(this);
        }
    }
}
