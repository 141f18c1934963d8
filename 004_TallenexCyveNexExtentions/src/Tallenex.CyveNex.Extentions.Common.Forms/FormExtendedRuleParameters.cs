using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Controls.Element;
using Tallenex.CyveNex.Extentions.Common.Serializations.RuleParameters;
using Tallenex.CyveNex.UnitUtilities;
using Tallenex.Mui;

namespace Tallenex.CyveNex.Extentions.Common.Forms
{
    /// <summary>
    /// Lists a rule parameter set one row each (caption, value, description) for editing, bound when the form loads; OK keeps the edits.
    /// </summary>
    public class FormExtendedRuleParameters : Form
    {
        public DataGridView dgData;
        private readonly Document _doc;
        private readonly bool _readOnly;
        private readonly Func<string, double, bool> _checkRule;

        /// <summary>Raised, after the grid's own handling, when the user changed a value.</summary>
        public event DataGridViewCellEventHandler ExternalCellValueChangedEventHandler;

        /// <summary>Called after each binding, to adjust the grid.</summary>
        public Action<FormExtendedRuleParameters> ExternalBindDataCallback;

        public RuleParameterSet ParameterSet { get; private set; }

        /// <summary>Opens the form at the mouse pointer instead of the screen's centre.</summary>
        public bool LocateOnMousePoint { get; set; }

        /// <summary>
        /// The form over the set; checkRule, when given, is asked about each measured value typed (in Revit's internal unit) and refuses it by returning false.
        /// </summary>
        public FormExtendedRuleParameters(RuleParameterSet parameterSet, string caption, bool readOnly, Document doc, Func<string, double, bool> checkRule)
        {
            _doc = doc;
            _readOnly = readOnly;
            _checkRule = checkRule;
            Text = caption;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(560, 320);

            dgData = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                ColumnHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                BackgroundColor = SystemColors.Window,
            };
            dgData.Columns.Add("RuleParameter", string.Empty);
            dgData.Columns.Add("Caption", string.Empty);
            dgData.Columns.Add("Value", string.Empty);
            dgData.Columns.Add("Description", string.Empty);
            dgData.CurrentCellDirtyStateChanged += dgData_CurrentCellDirtyStateChanged;
            dgData.CellValidating += dgData_CellValidating;
            dgData.CellValueChanged += dgData_CellValueChanged;

            Button buttonOk = new Button { Text = Localization.GetString("buttonOk"), DialogResult = DialogResult.OK };
            Button buttonCancel = new Button { Text = Localization.GetString("buttonCancel"), DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOk);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            Controls.Add(dgData);
            Controls.Add(buttons);
            ParameterSet = parameterSet;
        }

        /// <summary>
        /// Hides the window's minimize and maximize buttons.
        /// </summary>
        public void HideButtons()
        {
            MinimizeBox = false;
            MaximizeBox = false;
        }

        /// <summary>
        /// Fills the grid with the set's rule parameters; a boolean one gets a check box.
        /// </summary>
        public void BindData(RuleParameterSet parameterSet)
        {
            ParameterSet = parameterSet;
            dgData.Rows.Clear();
            foreach (RuleParameter ruleParameter in parameterSet.RuleParameters)
            {
                DataGridViewCell valueCell = ruleParameter.DataType == typeof(bool) ? new DataGridViewDisabledCheckBoxCell() : (DataGridViewCell)new DataGridViewTextBoxCell();
                valueCell.Value = ruleParameter.DataType == typeof(bool) ? (object)bool.Parse(ruleParameter.ValueString) : ruleParameter.ValueString;
                DataGridViewRow row = new DataGridViewRow();
                row.Cells.AddRange(new DataGridViewTextBoxCell { Value = ruleParameter }, new DataGridViewTextBoxCell { Value = ruleParameter.Caption }, valueCell,
                    new DataGridViewTextBoxCell { Value = ruleParameter.Description });
                row.ReadOnly = _readOnly || ruleParameter.ReadOnly;
                row.Cells[1].ReadOnly = true;
                row.Cells[3].ReadOnly = true;
                dgData.Rows.Add(row);
            }
            ExternalBindDataCallback?.Invoke(this);
        }

        /// <summary>
        /// Sets the captions' width, hides the parameters' column, and heads separator rows in bold.
        /// </summary>
        public void InitalizeGridLook()
        {
            dgData.Columns["RuleParameter"].Visible = false;
            dgData.Columns["Caption"].Width = ParameterSet.CaptionWidth;
            dgData.Columns["Description"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            foreach (DataGridViewRow row in dgData.Rows)
            {
                RuleParameter ruleParameter = (RuleParameter)row.Cells["RuleParameter"].Value;
                row.DefaultCellStyle.BackColor = ruleParameter.Separtator ? SystemColors.Control : SystemColors.Window;
                row.DefaultCellStyle.Font = ruleParameter.Separtator ? new System.Drawing.Font(dgData.Font, FontStyle.Bold) : dgData.Font;
                row.DefaultCellStyle.ForeColor = row.ReadOnly && !ruleParameter.Separtator ? SystemColors.GrayText : SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Takes the values in the grid back into the set's rule parameters.
        /// </summary>
        public void RefreshParameterSet()
        {
            dgData.EndEdit();
            foreach (DataGridViewRow row in dgData.Rows)
            {
                ((RuleParameter)row.Cells["RuleParameter"].Value).ValueString = Convert.ToString(row.Cells["Value"].Value);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            BindData(ParameterSet);
            InitalizeGridLook();
            if (LocateOnMousePoint)
            {
                Location = Cursor.Position;
            }
            base.OnLoad(e);
        }

        private void dgData_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgData.IsCurrentCellDirty && dgData.CurrentCell is DataGridViewCheckBoxCell)
            {
                dgData.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void dgData_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            RuleParameter ruleParameter = (RuleParameter)dgData.Rows[e.RowIndex].Cells["RuleParameter"].Value;
            double value;
            if (e.ColumnIndex == dgData.Columns["Value"].Index && ruleParameter.UnitType != UnitType.UT_Undefined && _checkRule != null
                && double.TryParse(Convert.ToString(e.FormattedValue), out value))
            {
                e.Cancel = !_checkRule(ruleParameter.Name, MyUnit.CovertToAPI(value, _doc, ruleParameter.UnitType));
            }
        }

        private void dgData_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Later, so that a handler may bind the grid anew outside the grid's own event.
            if (e.RowIndex >= 0 && ExternalCellValueChangedEventHandler != null)
            {
                BeginInvoke(new Action(() => ExternalCellValueChangedEventHandler(dgData, e)));
            }
        }
    }
}
