using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// The openings forms' configuration panel: the file the cut-outs come from (a text box and a browse button) and
    /// the check box that shows the openings' hosts; the file and check state are kept for the session under its name.
    /// </summary>
    public class BrowseForFileControl : MultiConfigurationController2
    {
        private static readonly Dictionary<string, Tuple<string, bool>> _savedConfigurations = new Dictionary<string, Tuple<string, bool>>();
        private readonly string _configurationName;
        private readonly Label _labelFile;
        public TextBox _tbBrowse = new TextBox { ReadOnly = true, Width = 250 };
        public Button _buttonBrowse;
        public CheckBox _checkBoxShowHideHost;

        /// <summary>Opens the chosen file (its path; true when it comes straight from the read elements form).</summary>
        public Func<string, bool, bool> buttonBrowseClick;

        /// <summary>Asks for the file to open (its path, empty when none is chosen): a cut-outs XML unless the form asks otherwise.</summary>
        public Func<string> promptForFile = PromptToOpenXmlFile;

        /// <summary>Shows the data again after the configuration changed (the file's path).</summary>
        public Func<string, bool> refreshCallback;

        public BrowseForFileControl(string configurationName, string caption, string fileLabel, string browseButtonText, string showHostText)
        {
            _configurationName = configurationName;
            Text = caption;
            AutoSize = true;
            _labelFile = new Label { Text = fileLabel, AutoSize = true, Anchor = AnchorStyles.Left };
            _buttonBrowse = new Button { Text = browseButtonText, AutoSize = true };
            _checkBoxShowHideHost = new CheckBox { Text = showHostText, AutoSize = true, Anchor = AnchorStyles.Left };
            FlowLayoutPanel panel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill, WrapContents = false };
            panel.Controls.AddRange(new Control[] { _labelFile, _tbBrowse, _buttonBrowse, _checkBoxShowHideHost });
            Controls.Add(panel);
            _buttonBrowse.Click += buttonBrowse_Click;
            _checkBoxShowHideHost.CheckedChanged += (s, e) => SetSavedConfiguration(null, null);
        }

        public bool ShowBrowseForFile
        {
            get { return _buttonBrowse.Visible; }
            set { _labelFile.Visible = _tbBrowse.Visible = _buttonBrowse.Visible = value; }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            string fileName = promptForFile();
            if (!string.IsNullOrEmpty(fileName) && buttonBrowseClick != null && buttonBrowseClick(fileName, false))
            {
                SetSavedConfiguration(fileName, null);
            }
        }

        private static string PromptToOpenXmlFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "XML (*.xml)|*.xml" })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }

        /// <summary>Keeps the file and the show host state for the session; a null value keeps the one the controls show.</summary>
        public void SetSavedConfiguration(string fileName, bool? showHost)
        {
            _savedConfigurations[_configurationName] = Tuple.Create(fileName ?? _tbBrowse.Text, showHost ?? _checkBoxShowHideHost.Checked);
        }

        /// <summary>Shows the kept file and show host state in the controls, and the data again when they differ from those shown.</summary>
        public void SetConfigurationControls()
        {
            Tuple<string, bool> saved;
            if (_savedConfigurations.TryGetValue(_configurationName, out saved) && (saved.Item1 != _tbBrowse.Text || saved.Item2 != _checkBoxShowHideHost.Checked))
            {
                _tbBrowse.Text = saved.Item1;
                _checkBoxShowHideHost.Checked = saved.Item2;
                if (refreshCallback != null)
                {
                    refreshCallback(saved.Item1);
                }
            }
        }
    }
}
