/*
 * Lists, for choosing their openings, the crossings of the model's cutting elements with the host
 * elements their straight location lines meet, and saves the chosen ones as an XML file. On Load,
 * ReadElements pairs each cutting element with each host it crosses, fills _cut and has it compute
 * sizes, profiles and insertion points; RefreshData then turns the pairs into a DataTable bound to
 * the grid, where only the selected, cut offset and shape columns are editable.
 * RememberSelectedItems and RememberRows keep the user's choices and the shown rows so that the
 * next RefreshData can restore them. OK builds a new CORvtCut from the checked rows and serializes
 * it to the named file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.Common;
using Tallenex.CyveNex.CutOpeningPro.FormControls;
using Tallenex.CyveNex.Extentions.Common;
using Tallenex.CyveNex.Extentions.Common.Openings;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using Tallenex.CyveNex.UnitUtilities;
using Tallenex.Mui;
using TeldaNex.Geometry;
using WelvoDex;

namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    /// <summary>
    /// The LIGHT edition's read: the pipes, ducts, cable trays and conduits of the model crossing its walls, floors, ceilings and roofs,
    /// listed to choose the cut offset and shape of their openings and saved as a cut-outs XML file.
    /// </summary>
    public class ReadElementsForm : System.Windows.Forms.Form
    {
        #region Variables

        private UIApplication _uiApp;
        /// <summary>
        /// Every pair read on Load; RefreshData lists it again on each refresh, and buttonOk_Click
        /// looks up each saved row's insulation thickness in it.
        /// </summary>
        private CORvtCut _cut;
        /// <summary>
        /// Rebuilt by each RefreshData and null until the first one; buttonOk_Click reads the
        /// checked rows from it.
        /// </summary>
        private DataTable _dataTable;
        /// <summary>
        /// Choices carried into every later refresh: this list is only replaced by the next
        /// RememberSelectedItems, never cleared.
        /// </summary>
        private List<SelectedItemsInDataGrid> _selectedItemsToRemember;
        /// <summary>
        /// A one-shot row filter: RefreshData shows only the rows matching it and then sets it back
        /// to null.
        /// </summary>
        private List<SelectedItemsInDataGrid> _selectedRows;

        internal CutOutControl cutOutControlRead = new CutOutControl { Name = "cutOutControlRead", Dock = DockStyle.Fill };
        internal Label labelFileName = new Label { Name = "labelFileName", AutoSize = true, Anchor = AnchorStyles.Left };
        internal TextBox textBoxFileName = new TextBox { Name = "textBoxFileName", Dock = DockStyle.Fill };
        internal Button buttonBrowse = new Button { Name = "buttonBrowse", AutoSize = true };
        internal Button buttonOk = new Button { Name = "buttonOk", AutoSize = true };
        /// <summary>
        /// Together with CancelButton, this closes the form with Cancel, whether by click or by
        /// Escape, with no handler.
        /// </summary>
        internal Button buttonCancel = new Button { Name = "buttonCancel", AutoSize = true, DialogResult = DialogResult.Cancel };

        #endregion

        public ReadElementsForm(UIApplication uiApp)
        {
            _uiApp = uiApp;
            Name = "ReadElementsForm";
            Size = new System.Drawing.Size(740, 500);
            TableLayoutPanel file = new TableLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, ColumnCount = 5 };
            file.ColumnStyles.Add(new ColumnStyle());
            // Only the text box's column gets a percent style, so the text box stretches and the
            // label and buttons keep their own sizes.
            file.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            file.Controls.AddRange(new Control[] { labelFileName, textBoxFileName, buttonBrowse, buttonOk, buttonCancel });
            // The fill control is added before the bottom-docked panel, so the panel is laid out
            // first and the grid takes only the space left above it.
            Controls.Add(cutOutControlRead);
            Controls.Add(file);
            CancelButton = buttonCancel;

            Tallenex.Gui.Forms.Utils.TextRendering.Set(this);
            Localization.SetControlsText(this);
            cutOutControlRead.checkBoxMechanicalGrouping.Visible = false;
            cutOutControlRead.checkBoxFaceObject.Visible = false;
            // Each time the grid is bound to a new table, its columns are hidden and locked again.
            cutOutControlRead.bidBrowser.DataGridView.DataSourceChanged += (s, e) => HideColumns();
            buttonBrowse.Click += buttonBrowse_Click;
            buttonOk.Click += buttonOk_Click;
            // The model is read on Load, when the form's controls already exist.
            Load += (s, e) => ReadElements();
        }

        #region Read

        /// <summary>
        /// Pairs each cutting element of the model with each host its location line crosses and reads the pairs' sizes and insertion points.
        /// </summary>
        private void ReadElements()
        {
            Document doc = _uiApp.ActiveUIDocument.Document;
            // Element types and elements with no category are left out; a category must be in the
            // cutting list here and in the host list below.
            List<Element> elements = new FilteredElementCollector(doc).WhereElementIsNotElementType()
                .Where(e => e.Category != null && GlobalParametersOpenings.predefinedCategoriesCutting.Contains(e.Category.Id.IntegerValue)).ToList();
            List<Element> hosts = new FilteredElementCollector(doc).WhereElementIsNotElementType()
                .Where(e => e.Category != null && GlobalParametersOpenings.PredefinedHostCategoriesToCut().Contains(e.Category.Id.IntegerValue)).ToList();

            _cut = new CORvtCut { CutDocumentsManager = new CutOpeningDocumentManager(_uiApp) };
            foreach (Element element in elements)
            {
                // Null for elements without a straight location curve; the line != null test below
                // then gives them no hosts, so they get no rows.
                Line line = (element.Location as LocationCurve)?.Curve as Line;
                // Reset for each element and passed by ref to every host test of that element.
                List<Face> faces = null;
                // One pair per crossed host: a duct through two walls gives two pairs and so two
                // grid rows.
                foreach (Element host in hosts.Where(h => line != null && IntersectionUtils.FindIntersectionsMethod(line, h, ref faces, _uiApp).Count > 0))
                {
                    PelreLiaElementPair pair = new PelreLiaElementPair(element, host);
                    // The host's category name is one of the keys IsItem matches on, and
                    // buttonOk_Click passes it on to the saved cut.
                    pair.Main.CutCategoryName = host.Category.Name;
                    _cut.Elements.Add(pair);
                }
            }
            // These steps run over every pair before the grid is filled.
            _cut.GetModelData(false, true);
            _cut.GetModelDataForElements();
            _cut.GetProfileShapesForElements();
            _cut.CalculateInsertionPoints(true);
            RefreshData();
        }

        private void RefreshData()
        {
            Document doc = _uiApp.ActiveUIDocument.Document;
            _dataTable = new DataTable();
            // The column order must match the value order in Rows.Add below; a new column needs
            // its value at the same position.
            _dataTable.Columns.Add(GlobalParameters.CategoryId_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.Selected_ColumnName, typeof(bool));
            _dataTable.Columns.Add(GlobalParameters.Category_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.OpeningShape_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.CutOffset_ColumnName, typeof(double));
            _dataTable.Columns.Add(GlobalParameters.Category_To_Cut_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.ObjectID_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.ElementID_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.ID_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.Size_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.Thickness_ColumnName, typeof(double));
            _dataTable.Columns.Add(GlobalParameters.HostObject_ColumnName, typeof(Element));
            _dataTable.Columns.Add(GlobalParameters.OriginalOpeningShape_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.ShapeLock_ColumnName, typeof(bool));

            foreach (PelreLiaElementPair pair in _cut.Elements.OrderBy(p => p.Main.Category.Name))
            {
                // The saved choice for this pair, if any, matched on the four keys of IsItem.
                SelectedItemsInDataGrid remembered = _selectedItemsToRemember?.FirstOrDefault(s => IsItem(s, pair));
                // While a row filter is set, pairs outside it are left out.
                if (_selectedRows != null && !_selectedRows.Any(s => IsItem(s, pair)))
                    continue;

                // Without a saved choice the row starts checked, with the model's offset converted
                // to display units and rounded to 3 places; a saved offset is already in display
                // units and is used as it is. Thickness is rounded to 1 place. The ID and
                // ElementID columns both get pair.Main.Id.
                _dataTable.Rows.Add(pair.Main.Category.Id, remembered == null || remembered.selected, pair.Main.Category.Name,
                    GetOpeningsFormName(pair.Main.CurrentElementForm),
                    remembered != null ? remembered.cutOffset : Math.Round(MyUnit.CovertFromAPI(doc, UnitType.UT_Length, pair.Main.Offset), 3),
                    pair.Main.CutCategoryName, pair.Linked.Id, pair.Main.Id, pair.Main.Id,
                    pair.Main.Parameters?.FirstOrDefault(p => p.ParameterName == GlobalParameters.Size_ColumnName)?.ParameterValue,
                    Math.Round(MyUnit.CovertFromAPI(doc, UnitType.UT_Length, pair.Main.Dimentions.Thickness), 1),
                    _cut.CutDocumentsManager.GetPipe(pair), GetOpeningsFormName(pair.Main.ElementForm), pair.Main.ShapeLock);
            }
            _selectedRows = null;

            // A new controller is made on each refresh.
            cutOutControlRead.bidBrowser.Init(_uiApp, _dataTable, new ReadElementsControler());
            SetDataGridViewHeaderText(cutOutControlRead.bidBrowser.dataGridView);
        }

        /// <summary>
        /// A row and a pair match only when both category names and both ids are equal.
        /// </summary>
        private static bool IsItem(SelectedItemsInDataGrid item, PelreLiaElementPair pair)
        {
            return item.categoryName == pair.Main.Category.Name && item.categoryToCutName == pair.Main.CutCategoryName
                && item.objectID == pair.Linked.Id && item.elementID == pair.Main.Id;
        }

        private void HideColumns()
        {
            DataGridView dataGridView = cutOutControlRead.bidBrowser.dataGridView;
            foreach (string name in new[] { GlobalParameters.CategoryId_ColumnName, GlobalParameters.ObjectID_ColumnName, GlobalParameters.ElementID_ColumnName,
                GlobalParameters.HostObject_ColumnName, GlobalParameters.OriginalOpeningShape_ColumnName, GlobalParameters.ShapeLock_ColumnName })
            {
                // The grid may not have every column yet, so only the columns it has are hidden.
                if (dataGridView.Columns.Contains(name))
                    dataGridView.Columns[name].Visible = false;
            }
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                // Every column except selected, cut offset and opening shape is made read-only.
                column.ReadOnly = column.Name != GlobalParameters.Selected_ColumnName && column.Name != GlobalParameters.CutOffset_ColumnName
                    && column.Name != GlobalParameters.OpeningShape_ColumnName;
            }
        }

        #endregion

        #region Selection remembering

        /// <summary>Keeps the choice (selected, cut offset) of every row, to give it back to the rows read again.</summary>
        internal void RememberSelectedItems()
        {
            // Null when nothing has been listed yet. The casts need the column types set in
            // RefreshData; offsets are kept in display units.
            _selectedItemsToRemember = _dataTable == null ? null : _dataTable.Rows.Cast<DataRow>().Select(r => new SelectedItemsInDataGrid(
                (string)r[GlobalParameters.Category_ColumnName], (string)r[GlobalParameters.Category_To_Cut_ColumnName], (int)r[GlobalParameters.ObjectID_ColumnName],
                (int)r[GlobalParameters.ElementID_ColumnName], (bool)r[GlobalParameters.Selected_ColumnName], (double)r[GlobalParameters.CutOffset_ColumnName])).ToList();
        }

        /// <summary>Keeps the rows the grid shows, to show only those again.</summary>
        internal void RememberRows()
        {
            // Only the rows the grid has at this moment are kept, with the four keys and offset
            // that IsItem and RefreshData use.
            _selectedRows = cutOutControlRead.bidBrowser.dataGridView.Rows.Cast<DataGridViewRow>().Select(r => ((DataRowView)r.DataBoundItem).Row)
                .Select(r => new SelectedItemsInDataGrid((string)r[GlobalParameters.Category_ColumnName], (string)r[GlobalParameters.Category_To_Cut_ColumnName],
                    (int)r[GlobalParameters.ObjectID_ColumnName], (int)r[GlobalParameters.ElementID_ColumnName], (double)r[GlobalParameters.CutOffset_ColumnName])).ToList();
        }

        /// <summary>Lists the rows again in the grouping just chosen.</summary>
        internal void SelectedGroupScan()
        {
            // The grid is rebuilt from the pairs read on Load; the model is not read again.
            RefreshData();
        }

        #endregion

        #region Save

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            // The dialog starts from the name already typed.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "XML|*.xml", FileName = textBoxFileName.Text })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    textBoxFileName.Text = dialog.FileName;
            }
        }

        /// <summary>Saves the selected crossings with the cut offset and shape chosen to the file named, as a cut-outs XML.</summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // With no file name a warning is shown and the form stays open.
            if (string.IsNullOrWhiteSpace(textBoxFileName.Text))
            {
                MessageBox.Show(Localization.GetString("messageSelectFileOrElements"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Document doc = _uiApp.ActiveUIDocument.Document;
            CORvtCut saveCut = new CORvtCut();
            // Only checked rows are saved.
            foreach (DataRow row in _dataTable.Rows.Cast<DataRow>().Where(r => (bool)r[GlobalParameters.Selected_ColumnName]))
            {
                // The offset goes back to API length units. The insulation thickness comes from
                // the pair in _cut with this row's element and object ids; every row was made from
                // such a pair.
                _cut.AddElementsByMainCategoryIdNew(ref saveCut, (int)row[GlobalParameters.CategoryId_ColumnName], (string)row[GlobalParameters.Category_To_Cut_ColumnName],
                    MyUnit.CovertToAPI((double)row[GlobalParameters.CutOffset_ColumnName], doc, UnitType.UT_Length), (int)row[GlobalParameters.ObjectID_ColumnName],
                    (int)row[GlobalParameters.ElementID_ColumnName], Common.CommonMain.GetCORvtCutElementFormByInt((string)row[GlobalParameters.OpeningShape_ColumnName]),
                    _cut.Elements.First(p => p.Main.Id == (int)row[GlobalParameters.ElementID_ColumnName] && p.Linked.Id == (int)row[GlobalParameters.ObjectID_ColumnName]).Main.InsulationThickness);
            }
            // After writing, the form reports success and closes with OK.
            CORvtUtilities.SerializeXml(saveCut, textBoxFileName.Text);
            MessageBox.Show(Localization.GetString("messageSaveSuccessful"), ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region Captions

        /// <summary>The caption of an opening shape, as the shape column shows it.</summary>
        public static string GetOpeningsFormName(CORvtCutElementForm form)
        {
            // Any shape other than rectangular or round gets the undefined caption.
            switch (form)
            {
                case CORvtCutElementForm.Rectangular: return Localization.GetString("globalCaptionRectangleOpening");
                case CORvtCutElementForm.Round: return Localization.GetString("globalCaptionRoundOpening");
                default: return Localization.GetString("globalCaptionUndefinedOpening");
            }
        }

        /// <summary>The opening shape of its number among the shape captions (1 rectangular, 2 round).</summary>
        public static CORvtCutElementForm GetOpeningsFormName(int number)
        {
            return Common.CommonMain.GetCORvtCutElementFormByInt(number);
        }

        /// <summary>Gives the grid's columns of the crossings their header texts.</summary>
        public static void SetDataGridViewHeaderText(DataGridView dataGridView)
        {
            // Keys are localization string names; grid columns missing from this map keep their
            // header, and map entries with no matching column are ignored.
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                [GlobalParameters.Selected_ColumnName] = "columnHeaderSelected", [GlobalParameters.Category_ColumnName] = "columnHeaderCategory",
                [GlobalParameters.Category_To_Cut_ColumnName] = "columnHeaderCategoryToCut", [GlobalParameters.CutOffset_ColumnName] = "columnHeaderCutOffset",
                [GlobalParameters.OpeningShape_ColumnName] = "columnHeaderOpeningShape", [GlobalParameters.ID_ColumnName] = "columnHeaderID",
                [GlobalParameters.Type_ColumnName] = "columnHeaderType", [GlobalParameters.Family_ColumnName] = "columnHeaderFamily",
                [GlobalParameters.SystemName_ColumnName] = "columnHeaderSystemName", [GlobalParameters.SystemType_ColumnName] = "columnHeaderSystemType",
                [GlobalParameters.Level_ColumnName] = "columnHeaderLevel", [GlobalParameters.Size_ColumnName] = "columnHeaderSize",
                [GlobalParameters.Thickness_ColumnName] = "columnHeaderThickness", [GlobalParameters.InsulationThickness_ColumnName] = "columnHeaderInsulationThickness",
                [GlobalParameters.InsulationType_ColumnName] = "columnHeaderInsulationType"
            };
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (headers.TryGetValue(column.Name, out string key))
                    column.HeaderText = Localization.GetString(key);
            }
        }

        #endregion
    }
}
