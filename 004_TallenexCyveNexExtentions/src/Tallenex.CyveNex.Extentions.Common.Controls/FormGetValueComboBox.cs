/*
 * Keeps the base dialog's buttons but hides its label, text box and check box and shows a
 * drop-down list instead. ReturnValue is the list's selected text, which is empty while nothing is
 * picked.
 */
using System;
using System.Windows.Forms;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// Asks for a value picked from a list (the caller fills comboBoxValues).
    /// </summary>
    public class FormGetValueComboBox : FormGetValue
    {
        public Label labelValueSelectComboBox = new Label { AutoSize = true, Dock = DockStyle.Top };
        public ComboBox comboBoxValues = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

        public FormGetValueComboBox(string caption, Type valueType)
            : base(caption, valueType)
        {
            Controls.Add(comboBoxValues);
            Controls.Add(labelValueSelectComboBox);
            // Brought to the front, the combo box docks last and so sits below its label.
            comboBoxValues.BringToFront();
            labelValue.Visible = tbValue.Visible = checkBoxValue.Visible = false;
        }

        /// <summary>The item picked.</summary>
        public override string ReturnValue
        {
            get { return comboBoxValues.Text; }
        }
    }
}
