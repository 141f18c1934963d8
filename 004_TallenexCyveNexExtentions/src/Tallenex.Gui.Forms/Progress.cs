/*
 * Keeps one static progress window for the whole tool, built on the first Show and reused after
 * each Hide. Show must come first: until a window exists, SetStatus, ProgressInit, ProgressNext
 * and ProgressMargue do nothing. Most calls pump messages so the window repaints while long work
 * holds the UI thread. Hide(true) disposes the window and the next Show builds a new one.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Tallenex.Gui.Forms
{
    /// <summary>
    /// The one progress window of the tool: a status text over a progress bar, shown while long work runs.
    /// </summary>
    public class Progress
    {
        private static Form _form;
        private static Label _status;
        private static ProgressBar _bar;

        /// <summary>
        /// False both after Hide(), when the window is kept but invisible, and after Hide(true),
        /// when it is gone.
        /// </summary>
        public static bool IsShown => _form != null && _form.Visible;

        public static void Show(bool topMost)
        {
            // A window closed by Hide(true) is null, and one disposed in any other way is rebuilt
            // too; either way the status label and bar are made anew.
            if (_form == null || _form.IsDisposed)
            {
                _status = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
                _bar = new ProgressBar { Dock = DockStyle.Bottom, Height = 20 };
                _form = new Form
                {
                    FormBorderStyle = FormBorderStyle.FixedToolWindow,
                    StartPosition = FormStartPosition.CenterScreen,
                    ShowInTaskbar = false,
                    ClientSize = new Size(360, 56),
                    ControlBox = false,
                };
                _form.Controls.Add(_status);
                _form.Controls.Add(_bar);
            }
            _form.TopMost = topMost;
            _form.Show();
            // Lets the window paint before the caller's work blocks the thread.
            Application.DoEvents();
        }

        public static void Show(string status, bool topMost)
        {
            // Show comes first so that SetStatus finds a window to write to.
            Show(topMost);
            SetStatus(status);
        }

        public static void SetStatus(string status)
        {
            if (_form != null && !_form.IsDisposed)
            {
                _status.Text = status;
                _form.Text = status;
                Application.DoEvents();
            }
        }

        /// <summary>Counts the work to come: the bar fills by one step for each ProgressNext.</summary>
        public static void ProgressInit(int count)
        {
            if (_form != null && !_form.IsDisposed)
            {
                _bar.Style = ProgressBarStyle.Continuous;
                // A count of 0 or less gives Maximum 1, so the range is never empty or negative.
                _bar.Maximum = System.Math.Max(count, 1);
                _bar.Value = 0;
            }
        }

        public static void ProgressNext()
        {
            // Calls beyond the count leave the bar full instead of going past Maximum; with a
            // count of 3 and 5 calls, Value stops at 3.
            if (_form != null && !_form.IsDisposed && _bar.Value < _bar.Maximum)
            {
                _bar.Value++;
                Application.DoEvents();
            }
        }

        /// <summary>Work of unknown length: the bar runs as a marquee.</summary>
        public static void ProgressMargue()
        {
            if (_form != null && !_form.IsDisposed)
            {
                // Stays a marquee until ProgressInit sets the continuous style again.
                _bar.Style = ProgressBarStyle.Marquee;
            }
        }

        public static void Hide()
        {
            Hide(false);
        }

        /// <summary>Hides the window; closes it for good when asked to.</summary>
        public static void Hide(bool close)
        {
            if (_form == null || _form.IsDisposed)
            {
                return;
            }
            // Closing drops the window so the next Show rebuilds it; plain hiding keeps it with
            // its last text and bar value.
            if (close)
            {
                _form.Close();
                _form.Dispose();
                _form = null;
            }
            else
            {
                _form.Hide();
            }
        }
    }
}
