/*
 * Builds a table with one row per element type of the predefined categories from the listed
 * documents, plus one string column for each grouping field, default parameter and mapping column.
 * Each row is filled from the element and from the mapping saved in the document. The table is
 * shown in a BidBrowser, where each mapping column becomes a drop-down. On OK, the rows' choices
 * are written back as a new mapping. That write goes through MappingProjectInfoPersistance, so a
 * transaction must already be open.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.Extentions.Common.Controls;
using Tallenex.CyveNex.Extentions.MappingUtilities.Persistance;
using TeldaNex.ElementExtentions;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.MappingUtilities
{
    /// <summary>
    /// Maps element types (the host types) to the types of each mapping column: shows them in a browser, grouped by the grouping
    /// fields, with the default parameters, and a choice per column; OK saves the mapping in the document.
    /// </summary>
    public class MappingManager
    {
        public string Mapping_SchemaName;
        public string Mapping_FieldName;
        public string Mapping_Documentation;
        public string Mapping_Persistance_GUID;
        public List<ElementInfoCS> AllElements;
        public List<Document> AllDocuments;
        public HashSet<int> PredefinedCategories;
        public string File_SelectedParametersFile;
        public List<ParameterInfo> DefaultParameterColumns;
        public List<string> DefaulGroupingFields;
        public List<MappingColumnData> mappingColumnData;

        private readonly UIApplication _uiApp;

        public MappingManager(UIApplication uiApp)
        {
            _uiApp = uiApp;
        }

        /// <summary>
        /// Shows the mapping of the element types of the predefined categories (from all documents), the saved choices filled in;
        /// on OK saves the rows with a choice as the mapping (inside the caller's transaction).
        /// </summary>
        public DialogResult ShowMappingForm(string title)
        {
            Document doc = _uiApp.ActiveUIDocument.Document;
            MappingProjectInfoPersistance persistance = MappingProjectInfoPersistance.InitPersistance(doc, Mapping_SchemaName, Mapping_FieldName, Mapping_Documentation, Mapping_Persistance_GUID);
            // Saved entries are keyed by "family: type". When a key repeats, the first entry wins,
            // since ToDictionary would otherwise throw.
            Dictionary<string, MappingElementInfo> saved = persistance.GetMappingInfo().MappingElementsInfo.GroupBy(m => m.FamilyAndType).ToDictionary(g => g.Key, g => g.First());

            DataTable table = new DataTable();
            // All column names share one table, so a grouping field, parameter and mapping column
            // must not share a name.
            DefaulGroupingFields.ForEach(f => table.Columns.Add(f, typeof(string)));
            DefaultParameterColumns.ForEach(p => table.Columns.Add(p.Name, typeof(string)));
            mappingColumnData.ForEach(c => table.Columns.Add(c.Column.ColumnName, typeof(string)));
            List<ElementInfoCS> hostTypes = AllElements.Where(e => e.Element.Category != null && PredefinedCategories.Contains(e.Element.Category.Id.IntegerValue)
                && AllDocuments.Contains(e.Document)).ToList();
            // The hosts are built from hostTypes in the same order, so hosts[i], hostTypes[i] and
            // table.Rows[i] describe one type.
            List<MappingElementInfo> hosts = MappingElementInfo.CreateMappingElementsInfo(hostTypes);
            for (int i = 0; i < hostTypes.Count; i++)
            {
                DataRow row = table.NewRow();
                // Grouping field names are looked up by reflection as public fields of
                // ElementInfoCS. A name with no such field yields null.
                DefaulGroupingFields.ForEach(f => row[f] = typeof(ElementInfoCS).GetField(f)?.GetValue(hostTypes[i]));
                DefaultParameterColumns.ForEach(p => row[p.Name] = ParameterUtils.GetParameterValueString(hostTypes[i].Element, (BuiltInParameter)p.ParameterId));
                foreach (MappingColumnData column in mappingColumnData)
                {
                    // Only a saved choice that this column also offers is filled in. This keeps
                    // the cell's value among the drop-down's items.
                    row[column.Column.ColumnName] = saved.TryGetValue(hosts[i].FamilyAndType, out MappingElementInfo mapped)
                        ? mapped.mappedTo.Where(m => column.MappingElementsInfo.Any(c => c.FamilyAndType == m.FamilyAndType)).Select(m => m.FamilyAndType).FirstOrDefault() : null;
                }
                table.Rows.Add(row);
            }

            BidBrowser browser = new BidBrowser { Dock = DockStyle.Fill };
            browser.Init(_uiApp, table, new BidBrowserControler { serializationName = File_SelectedParametersFile });
            // The defaults apply only when the browser comes with no grouping fields of its own.
            if (browser.GroupFields.Count == 0)
            {
                browser.GroupFields = DefaulGroupingFields;
                browser.UpdateTree();
            }
            foreach (MappingColumnData column in mappingColumnData)
            {
                DataGridViewColumn text = browser.dataGridView.Columns[column.Column.ColumnName];
                // The drop-down keeps the text column's name and binding, so it reads and writes
                // the same table column.
                DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn { Name = text.Name, HeaderText = text.HeaderText, DataPropertyName = text.DataPropertyName };
                // The empty item lets the user clear a choice.
                combo.Items.Add(string.Empty);
                combo.Items.AddRange(column.MappingElementsInfo.Select(m => m.FamilyAndType).Distinct().ToArray());
                browser.dataGridView.Columns.Remove(text);
                browser.dataGridView.Columns.Add(combo);
            }
            Button ok = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            using (Form form = new Form { Name = "MappingForm", Text = title, Width = 900, Height = 500, ShowIcon = false, AcceptButton = ok })
            {
                form.Controls.Add(browser);
                form.Controls.Add(new Panel { Dock = DockStyle.Bottom, Height = 30, Controls = { ok } });
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // This commits a cell still being edited, so its choice reaches the table
                    // before it is read.
                    browser.dataGridView.EndEdit();
                    MappingInfo mappingInfo = new MappingInfo();
                    for (int i = 0; i < hosts.Count; i++)
                    {
                        // For each column, the first offered type whose name equals the cell is
                        // taken. An empty or null cell matches nothing and is dropped. Example:
                        // with two columns, "F: T" chosen in one and the other left blank,
                        // mappedTo holds one entry.
                        hosts[i].mappedTo = mappingColumnData.Select(c => c.MappingElementsInfo.FirstOrDefault(m => m.FamilyAndType == table.Rows[i][c.Column.ColumnName] as string))
                            .Where(m => m != null).ToList();
                        // Rows left without any choice are not saved. Because the mapping is built
                        // anew, they are dropped from the document's mapping.
                        if (hosts[i].mappedTo.Count > 0)
                        {
                            mappingInfo.MappingElementsInfo.Add(hosts[i]);
                        }
                    }
                    persistance.SetMappingInfo(mappingInfo);
                }
                return result;
            }
        }
    }
}
