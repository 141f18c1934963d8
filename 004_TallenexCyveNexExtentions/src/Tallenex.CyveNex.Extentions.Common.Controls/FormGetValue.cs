/*
 * Shows a small modal dialog that edits one grid cell's value and returns it as a string. The
 * protected constructor lays out the shared controls and the OK and Cancel buttons. The public
 * constructor uses the cell's value type to choose between the check box and the text box, then
 * fills the chosen control from the cell. ReturnValue reads back whichever of the two is shown.
 * Subclasses use the protected constructor to supply their own input control.
 */
using System;
using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// Asks for a new value for a grid cell: a check box for yes/no cells, a text box otherwise (a fractional length is text too).
    /// </summary>
    public class FormGetValue : Form
    {
        public Label labelValue = new Label { Text = "Value", AutoSize = true, Dock = DockStyle.Top };
        public TextBox tbValue = new TextBox { Dock = DockStyle.Top };
        public CheckBox checkBoxValue = new CheckBox { Dock = DockStyle.Top };
        protected FlowLayoutPanel panelButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
        private readonly Type _valueType;

        protected FormGetValue(string caption, Type valueType)
        {
            Text = caption;
            _valueType = valueType;
            StartPosition = FormStartPosition.CenterParent;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // Cancel is added first, so with right-to-left flow it sits rightmost and OK sits to
            // its left.
            panelButtons.Controls.AddRange(new Control[] { cancel, ok });
            // Top-docked controls stack in reverse of the order they are added, so the label ends
            // up topmost, then the text box, then the check box.
            Controls.AddRange(new Control[] { panelButtons, checkBoxValue, tbValue, labelValue });
            AcceptButton = ok;
            CancelButton = cancel;
            Height = 150;
        }

        public FormGetValue(string caption, DataGridViewCell cell, bool fractional = false)
            : this(caption, fractional ? typeof(string) : cell.ValueType)
        {
            bool yesNo = _valueType == typeof(bool);
            checkBoxValue.Visible = yesNo;
            tbValue.Visible = !yesNo;
            if (yesNo)
            {
                // The is-bool test leaves the box unchecked when the value is null or DBNull.
                checkBoxValue.Checked = cell.Value is bool && (bool)cell.Value;
            }
            else
            {
                tbValue.Text = Convert.ToString(cell.Value);
            }
        }

        /// <summary>The value entered: "True"/"False" for a yes/no cell, the text otherwise.</summary>
        public virtual string ReturnValue
        {
            get { return _valueType == typeof(bool) ? checkBoxValue.Checked.ToString() : tbValue.Text; }
        }
    }
}
