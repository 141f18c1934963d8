using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common
{
    /// <summary>
    /// The messages a job writes about elements, shown to the user when it ends.
    /// </summary>
    public class Logger
    {
        /// <summary>The column of the log's grid that holds each message's element.</summary>
        public const string ElementColumnName = "Element";

        private static readonly List<Tuple<string, Element>> _entries = new List<Tuple<string, Element>>();

        public static void WriteLine(string message, Element element)
        {
            _entries.Add(Tuple.Create(message, element));
        }

        public static bool HasEntries()
        {
            return _entries.Count > 0;
        }

        /// <summary>
        /// Shows the messages written, when there are any, in a window of their own whose grid calls selectionChanged as rows are selected.
        /// </summary>
        public static void ShowLoggerWithElementSelection(string title, EventHandler selectionChanged)
        {
            if (!HasEntries())
            {
                return;
            }
            DataTable table = new DataTable();
            table.Columns.Add("Message", typeof(string));
            table.Columns.Add(ElementColumnName, typeof(Element));
            _entries.ForEach(e => table.Rows.Add(e.Item1, e.Item2));
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = table };
            grid.DataBindingComplete += (s, e) => grid.Columns[ElementColumnName].Visible = false;
            grid.SelectionChanged += selectionChanged;
            Form form = new Form { Text = title, Width = 700, Height = 300, ShowIcon = false };
            form.Controls.Add(grid);
            form.Show();
        }

        /// <summary>Forgets the messages written.</summary>
        public static void Dispose()
        {
            _entries.Clear();
        }
    }
}
