using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.CyveNex.Extentions.Common;
using Tallenex.CyveNex.Extentions.Common.Openings;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using Tallenex.Mui;
using Tallenex.CyveNex.Extentions.Common.Controls;
using Element = Autodesk.Revit.DB.Element;
using Form = System.Windows.Forms.Form;
using ElementFilter = Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations.ElementFilter;
using Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations;
using Tallenex.CyveNex.CutOpeningPro.Common;
using Tallenex.CyveNex.CutOpeningPro.FormControls;
using GlobalParameters = Tallenex.CyveNex.CutOpeningPro.Common.GlobalParameters;
using OpeningsCommon = Tallenex.CyveNex.Extentions.Common.Openings.CommonForPROandSimple;
using ProCommon = Tallenex.CyveNex.CutOpeningPro.Common.CommonForPROandSimple;

using Tallenex.CyveNex.UnitUtilities;
using WelvoDex;

using TeldaNex.ElementUtils;
using TeldaNex.Geometry;


namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    public partial class AddOpeningsForm : Form, Tallenex.CyveNex.Extentions.Utilities.F1Help
    {
        /// <summary>
        /// Builds the form without a UIApplication. AddOpeningRemake uses this constructor and
        /// assigns _uiApp afterwards, so such an instance only serves as a holder for the geometry
        /// methods. SetControls still runs here, and with _cut null it leaves the Add button
        /// disabled.
        /// </summary>
        public AddOpeningsForm()
        {
            InitializeComponent();
            SetControls();
        }

        /// <summary>
        /// Main constructor for the interactive dialog. The order matters: _uiApp is assigned
        /// before the project-information lookup and before ElementSelectionMenu is built, because
        /// both read it.
        /// </summary>
        public AddOpeningsForm(UIApplication uiApp)
        {
            InitializeComponent();

            _uiApp = uiApp; 
            SetControls();
            Tallenex.Gui.Forms.Utils.TextRendering.Set(this);
            Localization.SetControlsText(this);
            Localization.SetControlText(cutOutControlAdd.bidBrowser);

            // These button captions are set one by one after SetControlsText has run over the
            // whole form, so they take their text from these explicit keys.
            buttonAddOpenings.Text = Localization.GetString("buttonAddOpenings");
            buttonOk.Text = Localization.GetString("buttonOk");
            buttonCancel.Text = Localization.GetString("buttonCancel");
            buttonBrowse.Text = Localization.GetString("buttonBrowse");

            // Reads the project-information parameter that holds the serialized openings record.
            // Any exception, for example when the parameter does not exist yet, leaves
            // _cutOutsParameter null, and CheckCutOuts then treats the project as having no stored
            // openings.
            try
            {
                _cutOutsParameter = ParameterUtils.GetParameter(_uiApp.ActiveUIDocument.Document.ProjectInformation, CutOpeningPro.Common.GlobalParameters.PelreLia_Openings_ParameterName);
            }
            catch
            {
                _cutOutsParameter = null;
            }

            // The ElementSelectionMenu receives the dynamic box panel only when the control has
            // one; otherwise it is built with null for that argument. In both cases it is bound to
            // the bidBrowser grid and to the host-object column.
            if (cutOutControlAdd.tableLayoutPanelDynamicBox == null)
                _elementSelectionMenuClass = new ElementSelectionMenu(cutOutControlAdd.bidBrowser, GlobalParameters.HostObject_ColumnName,
                    _uiApp, null);
            else
            _elementSelectionMenuClass = new ElementSelectionMenu(cutOutControlAdd.bidBrowser, GlobalParameters.HostObject_ColumnName,
                        _uiApp, cutOutControlAdd.tableLayoutPanelDynamicBox);
            // GenerateElementSelectionFunction is called once, right after the menu object exists
            // and before any data is loaded.
            _elementSelectionMenuClass.GenerateElementSelectionFunction();

            // Hides the grid context-menu entry for deleting rows. Rows are still removed from the
            // grid in DataGridView_DataSourceChanged, but through the remembered row filter, not
            // through this menu.
            cutOutControlAdd.bidBrowser.cmGrid.Items["menuItemDeleteRows"].Visible = false;
        }


        #region Variables


        #region Globals variables for ALL Generated openings - MF, Walls, Beam etc

        /// <summary>
        /// Defaults to the Z axis. AddOpeningInFloorCeilingRoof overwrites it for each opening with
        /// the normal of the face the opening is placed on.
        /// </summary>
        XYZ _faceNormal = new XYZ(0, 0, 1);
        /// <summary>
        /// Read by the caller after the dialog closes. The load handler sets it to "ShowOpenings"
        /// when the user chooses the stored openings in OpeningDeleteForm; otherwise it stays
        /// empty.
        /// </summary>
        public string ExitCode = string.Empty;

        /// <summary>
        /// Scratch values shared between the wall, floor and framing insertion methods. Each
        /// opening writes them before its family instance is sized, and SetOpeningDimmensions or
        /// AddOpeningWall resets all of them to zero afterwards, so the values never carry over
        /// from one opening to the next.
        /// </summary>
        double _pointsLineLength;
        double _wallThickness;
        /// <summary>
        /// Plan (XY) distance between the two points where the location line enters and leaves the
        /// host. The Z coordinates are dropped before measuring.
        /// </summary>
        double _horizontal_d;
        /// <summary>
        /// Absolute Z difference between the two intersection points; it is non-zero when the
        /// crossing element slopes through the host.
        /// </summary>
        double _vertical_d;
        /// <summary>
        /// Extra plan length caused by crossing the host at an angle: sqrt(_horizontal_d² −
        /// thickness²) when _horizontal_d exceeds the thickness by more than 0.001, else 0.
        /// Example: plan distance 1.0 through a 0.6 wall gives sqrt(1 − 0.36) = 0.8.
        /// </summary>
        double _horizontal_delta;
        /// <summary>
        /// Half sizes of the crossing element. Height is taken from Dimentions.Dim1 / 2 and width
        /// from Dim2 / 2; for a round-to-round slanted crossing the width is also taken from Dim1.
        /// </summary>
        double _object_height;
        double _object_width;
        #endregion

        /// <summary>
        /// One row per pair in _cut.Elements, in the same order. Both RefreshData loops and
        /// btAddOpenings_Click rely on row i matching _cut.Elements[i].
        /// </summary>
        DataTable _dataTable;

        public UIApplication _uiApp;
        /// <summary>
        /// The deserialized file content. It is null until a file is read successfully, and
        /// SetControls enables the Add button only when it is non-null.
        /// </summary>
        CORvtCut _cut;
        /// <summary>
        /// Pairs from the file whose host element (Linked.Id) could not be found in the model. They
        /// are removed from _cut and only their count is reported.
        /// </summary>
        List<PelreLiaElementPair> _itemsNotInModel;

        bool _FaceObject = true;
        bool _mechanicalGrouping = true; //if false - Structural Grouping
        /// <summary>
        /// Length display unit of the document, read in the load handler. Only fractional-inch
        /// units switch _isFraction on.
        /// </summary>
        DisplayUnitType _dut;

        /// <summary>
        /// The project-information parameter whose text holds the serialized openings record.
        /// CheckCutOuts reads it once when the form loads.
        /// </summary>
        Parameter _cutOutsParameter;
        /// <summary>
        /// In-memory copy of the openings record stored in the project. RefreshData reloads it,
        /// AddOpening appends to it, the replace path removes from it, and it is serialized back
        /// after each insert batch.
        /// </summary>
        PelreLia_CutOuts _PelreLia_CutOuts;

        /// <summary>
        /// Both filters are filled by ReadElementsControler.GetFilter in the group scans. Only
        /// filterSelected.Groups is used to decide between mechanical and structural grouping.
        /// </summary>
        ElementFilter filter;
        ElementFilterSelected filterSelected;

        /// <summary>
        /// Snapshot of each table row's Selected flag, keyed by category, category to cut, object
        /// id and element id. DataGridView_DataSourceChanged reapplies it after the grid is
        /// rebound.
        /// </summary>
        List<SelectedItemsInDataGrid> _selectedItemsToRemember;
        /// <summary>
        /// Key list of rows to keep in the grid. When it holds entries,
        /// DataGridView_DataSourceChanged removes every grid row whose key is absent from it. The
        /// grid menu and tree click handlers set it to null, which turns that filtering off.
        /// </summary>
        List<SelectedItemsInDataGrid> _selectedRows;

        ElementSelectionMenu _elementSelectionMenuClass;
        #endregion

        /// <summary>
        /// Loads a new cut file. All state from the previous file is cleared first. Then the XML is
        /// deserialized, pairs whose hosts are missing are removed, the grouping mode is read, and
        /// the grid is rebuilt.
        /// </summary>
        private void btBrowse_Click(object sender, EventArgs e)
        {
            // Clears the remembered selections and row filter so that keys from the previous file
            // are not reapplied to the new grid.
            if (_selectedItemsToRemember != null)
                _selectedItemsToRemember.Clear();
            if (_selectedRows != null && _selectedRows.Count > 0)
                _selectedRows.Clear();

            // Reset before the dialog opens, so that a cancelled or failed load leaves the Add
            // button disabled through SetControls.
            _cut = null;
            textBoxInFileName.Text = string.Empty;
            SetControls();

            DialogResult result = dOpenFile.ShowDialog();
            if (result == DialogResult.OK)
            {
                string file = dOpenFile.FileName;
                textBoxInFileName.Text = file;
                try
                {
                    // Any exception from XML deserialization is turned into null, and the same
                    // wrong-format warning is shown as when the file deserializes to something
                    // other than CORvtCut.
                    _cut =
                        WelvoDex.CORvtUtilities.DeserializeXml(typeof(CORvtCut),
                            textBoxInFileName.Text) as CORvtCut;
                }
                catch
                {
                    _cut = null;
                }
                    
                if ((_cut == null))
                {
                    MessageBox.Show(Localization.GetString("messageWrongFormat"),
                        ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                _itemsNotInModel = new List<PelreLiaElementPair>();

                foreach (PelreLiaElementPair oCutOut in _cut.Elements)
                    if (oCutOut != null)
                        if (oCutOut.Main.FaceObject)
                        {
                            break;
                        }

                // If any pair in the file has LockCutOffset set, the checkbox is ticked.
                // DataGridView_DataSourceChanged then makes the cut-offset column read-only for
                // all rows.
                foreach (PelreLiaElementPair oCutOut in _cut.Elements)
                    if (oCutOut != null)
                        if (oCutOut.Main.LockCutOffset)
                        {
                            cutOutControlAdd.checkBoxLockCutOffset.Checked = true;
                            break;
                        }

                // Same rule for the shape lock: one locked pair is enough to make the
                // opening-shape column read-only in the grid.
                foreach (PelreLiaElementPair oCutOut in _cut.Elements)
                    if (oCutOut != null)
                        if (oCutOut.Main.LockOpeningShape)
                        {
                            cutOutControlAdd.checkBoxLockOpeningShape.Checked = true;
                            break;
                        }

                // Looks up each pair's host by Linked.Id through the UIApplication. A pair whose
                // host lookup returns null is recorded so it can be removed from _cut before the
                // grid is built.
                foreach (PelreLiaElementPair oCutOut in _cut.Elements)
                {
                    if (oCutOut != null)
                    {
                        Element oHostElement = CollectorUtils.GetElement(_uiApp, oCutOut.Linked.Id);
                        if (oHostElement == null)
                        {
                            _itemsNotInModel.Add(oCutOut);
                            continue;
                        }
                    }
                }

                if (_itemsNotInModel != null)
                {
                    // Removal happens after the scan rather than inside it, because removing from
                    // _cut.Elements during the foreach over it would break the enumeration. The
                    // warning shows only the count, e.g. "3" when three hosts are missing.
                    foreach (PelreLiaElementPair item in _itemsNotInModel)
                        _cut.RemoveElementsByMainId(item);

                    if (_itemsNotInModel.Count > 0)
                    {
                        string message = string.Format(Localization.GetString("message002"),
                            _itemsNotInModel.Count.ToString());
                        MessageBox.Show(message, ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                }

                // Must run before RefreshData: it sets _mechanicalGrouping, and that flag decides
                // whether RefreshData fills each row from the element being cut or from its host.
                LastSelectedGroupScan();

                RefreshData();
                SetControls();
            }
        }


        /// <summary>
        /// Rebuilds _dataTable from _cut and binds it to the grid. The steps run in this order:
        /// sort the pairs, add one row per pair, attach the Revit element to each row, fill the
        /// descriptive columns, mark rows that already have stored openings, and bind. Every later
        /// step relies on row i matching _cut.Elements[i].
        /// </summary>
        void RefreshData()
        {
            // LINQ OrderBy is a stable sort, and the query below sorts again by the same key. So
            // after this line the table rows come out in exactly the order of _cut.Elements, which
            // the index-based loops further down depend on.
            _cut.Elements = _cut.Elements.OrderBy(o => o.Main.Category.Name).ToList();
            // Projects each pair onto the values shown in the grid. Shapes and offsets come from
            // the Main element; objectID comes from the Linked element.
            var cut = from o in _cut.Elements
                      let categoryName = o.Main.Category.Name
                      let offset = o.Main.Offset
                      let insulationThickness = o.Main.InsulationThickness
                      let insulationType = o.Main.InsulationType
                      let categoryId = o.Main.Category.Id
                      let cutCategoryName = o.Main.CutCategoryName
                      let cutElementId = o.Main.Id
                      let objectID = o.Linked.Id
                      let openingShape = o.Main.ElementForm
                      let openingCurretnShape = o.Main.CurrentElementForm
                      let lockShape = o.Main.ShapeLock
                      orderby categoryName
                      select new
                      {
                          categoryId, categoryName, offset, insulationThickness, insulationType, cutCategoryName,
                          objectID, cutElementId, openingShape, openingCurretnShape, lockShape
                      };

            // Column order is significant: Rows.Add below passes values by position, filling
            // CategoryId, Selected, Category, OpeningShape, CutOffset, InsulationThickness,
            // InsulationType, Category_To_Cut, ObjectID and ElementID. Later columns stay empty
            // until set by name.
            _dataTable = new DataTable();
            _dataTable.Columns.Add(GlobalParameters.CategoryId_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.Selected_ColumnName, typeof(bool));
            _dataTable.Columns.Add(GlobalParameters.Category_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.OpeningShape_ColumnName);

            // Length columns are typed double for decimal units and string for fractional-inch
            // units. Every reader of these columns (RememberSelectedItems, RememberRows,
            // btAddOpenings_Click, MechanicalGroupingChange) casts according to _isFraction, so
            // the two must stay in step.
            if (!_isFraction)
                _dataTable.Columns.Add(GlobalParameters.CutOffset_ColumnName, typeof(double));
            else
                _dataTable.Columns.Add(GlobalParameters.CutOffset_ColumnName, typeof(string));

            if (!_isFraction)
                _dataTable.Columns.Add(GlobalParameters.InsulationThickness_ColumnName, typeof(double));
            else
                _dataTable.Columns.Add(GlobalParameters.InsulationThickness_ColumnName, typeof(string));

            _dataTable.Columns.Add(GlobalParameters.InsulationType_ColumnName, typeof(string));

            _dataTable.Columns.Add(GlobalParameters.Category_To_Cut_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.ObjectID_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.ElementID_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.ID_ColumnName, typeof(int));
            _dataTable.Columns.Add(GlobalParameters.Type_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.Family_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.SystemName_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.SystemType_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.Level_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.Size_ColumnName);

            if (!_isFraction)
                _dataTable.Columns.Add(GlobalParameters.Thickness_ColumnName, typeof(double));
            else
                _dataTable.Columns.Add(GlobalParameters.Thickness_ColumnName, typeof(string));

            // Hidden object columns. CutOutCheck holds the CO_CutOutCheck for rows whose stored
            // opening moved, and HostObject holds the Revit Element that the row resolves to.
            _dataTable.Columns.Add(GlobalParameters.CutOutCheck_ColumnName, typeof (CO_CutOutCheck));
            _dataTable.Columns.Add(GlobalParameters.HostObject_ColumnName, typeof (Element));

            // OriginalOpeningShape keeps the shape read from the file next to the editable
            // OpeningShape column, and ShapeLock keeps the per-pair lock flag.
            _dataTable.Columns.Add(GlobalParameters.OriginalOpeningShape_ColumnName);
            _dataTable.Columns.Add(GlobalParameters.ShapeLock_ColumnName, typeof(bool));

            foreach (var item in cut)
            {
                // New rows start with Selected set to true. Only the stored-opening comparison
                // further down can clear it.
                if (item != null)
                {
                    string strFormName = ReadElementsForm.GetOpeningsFormName(item.openingCurretnShape);
                    DataRow dr = null;

                    if (!_isFraction)
                    {
                        // Offset and insulation thickness are converted from API units to display
                        // units. The offset is rounded to 1 decimal and the insulation thickness
                        // to 3 decimals before being stored in the double columns.
                        double doubleCutOffset = MyUnit.CovertFromAPI(_uiApp.ActiveUIDocument.Document,
                            UnitType.UT_Length, item.offset);
                        double dSCutOffset = Math.Round(doubleCutOffset, 1);

                        double doubleInsulationThickness = MyUnit.CovertFromAPI(_uiApp.ActiveUIDocument.Document,
                            UnitType.UT_Length, item.insulationThickness);
                        double dSInsulationThickness = Math.Round(doubleInsulationThickness, 3);

                        dr = _dataTable.Rows.Add(item.categoryId, true, item.categoryName,
                            strFormName, dSCutOffset, dSInsulationThickness,
                            item.insulationType,
                            item.cutCategoryName, item.objectID, item.cutElementId);
                    }
                    else
                    {
                        // In fractional mode both values are stored as formatted fractional text
                        // instead of numbers, which is why those columns are typed string.
                        string strCutOffset = MyUnit.CovertFromAPI_Fractional(_uiApp.ActiveUIDocument.Document,
                            UnitType.UT_Length, item.offset, false, 3);
                        string strInsulationThickness = MyUnit.CovertFromAPI_Fractional(_uiApp.ActiveUIDocument.Document, 
                            UnitType.UT_Length, item.insulationThickness, false, 3);

                        dr = _dataTable.Rows.Add(item.categoryId, true, item.categoryName,
                            strFormName, strCutOffset, strInsulationThickness,
                            item.insulationType,
                            item.cutCategoryName, item.objectID, item.cutElementId);
                    }

                    string openingShape = ReadElementsForm.GetOpeningsFormName(item.openingShape);
                    // Any exception while setting the original shape or the lock flag is ignored,
                    // so a row can lack these two values without stopping the rebuild.
                    try
                    {
                        dr.SetField(GlobalParameters.OriginalOpeningShape_ColumnName, openingShape);
                        dr.SetField(GlobalParameters.ShapeLock_ColumnName, item.lockShape);
                    }
                    catch
                    {

                    }
                }
            }


            // For each row, the documents returned by DocumentUtils.GetAllDocuments are searched
            // in list order until the row's element is found.
            List<Document> uiDocuments = new List<Document>();
            uiDocuments = DocumentUtils.GetAllDocuments(_uiApp.ActiveUIDocument.Document);

            for (int i = 0; i < _dataTable.Rows.Count; i++)
            {
                // Mechanical grouping: the row is keyed by the element being cut (ElementID copied
                // into ID). Only cable trays, ducts, pipes and conduits take their insulation
                // thickness and type from RBS_REFERENCE_INSULATION_THICKNESS and
                // RBS_REFERENCE_INSULATION_TYPE.
                if (_mechanicalGrouping)
                {
                    // Resets the selection menu's linked-file flag for every row in this mode. The
                    // structural branch sets it to true only when a row is matched inside a named
                    // linked document.
                    _elementSelectionMenuClass.LinkedFile(false);
                    int iCutElementId = (int) _dataTable.Rows[i][GlobalParameters.ElementID_ColumnName];
                    _dataTable.Rows[i].SetField(GlobalParameters.ID_ColumnName, iCutElementId);
                    ElementId id = new ElementId(iCutElementId);

                    foreach (Document oDoc in uiDocuments)
                    {
                        if (oDoc != null)
                        {
                            Element oElement = CollectorUtils.GetElement(oDoc, id);
                            if (oElement != null)
                            {
                                // Elements without a category, or outside the four MEP categories,
                                // skip to the next document without touching the row.
                                if (oElement.Category == null)
                                    continue;

                                if (oElement.Category.Id.IntegerValue != (int) BuiltInCategory.OST_CableTray &&
                                    oElement.Category.Id.IntegerValue != (int) BuiltInCategory.OST_DuctCurves &&
                                    oElement.Category.Id.IntegerValue != (int) BuiltInCategory.OST_PipeCurves &&
                                    oElement.Category.Id.IntegerValue != (int) BuiltInCategory.OST_Conduit)
                                    continue;

                                Parameter mOffsetParameter = ParameterUtils.GetParameter(oElement,
                                    BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS);
                                Parameter mOffsetType = ParameterUtils.GetParameter(oElement, BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE);


                                // Thickness is converted with the parameter's own DisplayUnitType
                                // and rounded to 3 decimals. In fractional mode it goes through
                                // the document units instead, as text.
                                if (mOffsetParameter != null && mOffsetParameter.StorageType == StorageType.Double)
                                {
                                    if (!_isFraction)
                                    {
                                        double dOffset = MyUnit.CovertFromAPI(mOffsetParameter.DisplayUnitType,
                                            mOffsetParameter.AsDouble());
                                        dOffset = Math.Round(dOffset, 3);
                                        _dataTable.Rows[i].SetField(GlobalParameters.InsulationThickness_ColumnName,
                                            dOffset);
                                    }
                                    else
                                    {
                                        _dataTable.Rows[i].SetField(GlobalParameters.InsulationThickness_ColumnName,
                                            MyUnit.CovertFromAPI_Fractional(_uiApp.ActiveUIDocument.Document,
                                                UnitType.UT_Length, mOffsetParameter.AsDouble(), false, 3));
                                    }
                                }
                                if (mOffsetType != null)
                                {
                                    if (mOffsetType.StorageType == StorageType.String)
                                        _dataTable.Rows[i].SetField(GlobalParameters.InsulationType_ColumnName,
                                            mOffsetType.AsString());
                                }

                                // The found element is stored as the row's host object and the
                                // document search stops.
                                _dataTable.Rows[i].SetField(GlobalParameters.HostObject_ColumnName, oElement);

                                break;
                            }
                            // Reached only when this document does not contain the id: the host
                            // column is cleared, since oElement is null here, and the next
                            // document is tried. A later document can still fill it.
                            _dataTable.Rows[i].SetField(GlobalParameters.HostObject_ColumnName, oElement);
                            continue;
                        }
                    }
                }
                else
                {
                    // Structural grouping: the row is keyed by the host object (ObjectID copied
                    // into ID). Only floors, ceilings, walls and roofs are accepted as hosts.
                    bool found = false;
                    int iCutElementId = (int)_dataTable.Rows[i][GlobalParameters.ObjectID_ColumnName];
                    _dataTable.Rows[i].SetField(GlobalParameters.ID_ColumnName, iCutElementId);
                    ElementId id = new ElementId(iCutElementId);
                    // Reads the pair by the row index, which is valid only because rows were
                    // created in _cut.Elements order.
                    string linkedFileName = _cut.Elements[i].Linked.LinkedFileName.Trim();

                    foreach (Document oDoc in uiDocuments)
                    {
                        if (oDoc != null)
                        {
                            Element oElement = CollectorUtils.GetElement(oDoc, id);
                            // When the pair names a linked file, only a document whose Title
                            // equals that trimmed name is accepted, and found becomes true.
                            // Without a file name, the first document holding an accepted element
                            // wins and found stays false.
                            if (!string.IsNullOrEmpty(linkedFileName))
                            {
                                if (oElement != null && oDoc.Title == linkedFileName)
                                {
                                    if (oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
                                        oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings
                                        || oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                                        oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
                                    {
                                        found = true;
                                        _dataTable.Rows[i].SetField(GlobalParameters.HostObject_ColumnName, oElement);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                if (oElement != null)
                                {
                                    if (oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors || 
                                        oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings
                                        || oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                                        oElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
                                    {
                                        found = false;
                                        _dataTable.Rows[i].SetField(GlobalParameters.HostObject_ColumnName, oElement);
                                        break;
                                    }
                               }  
                            }
                        }
                    }

                    // The linked-file flag is set to true only for a match inside a named
                    // document; otherwise it is left as it was.
                    if(found)
                        _elementSelectionMenuClass.LinkedFile(found);
                }
            }

            // Second pass: fills the descriptive columns once every row has its host object, using
            // the same index alignment with _cut.Elements.
            for (int i = 0; i < _dataTable.Rows.Count; i++)
            {
                if (_mechanicalGrouping)
                {
                    // Mechanical grouping copies the pair's stored group parameters into the
                    // columns of the same name. It skips ID, Category, Category_To_Cut and the two
                    // insulation columns, which were already filled from the model, and any name
                    // with no matching column.
                    for (int j = 0; j < _cut.Elements[i].Main.Parameters.Count; j++)
                    {
                        CORvtSelectedGroupParameters groupParameter = _cut.Elements[i].Main.Parameters[j];
                        if (groupParameter.ParameterName != GlobalParameters.ID_ColumnName &&
                            groupParameter.ParameterName != GlobalParameters.Category_ColumnName &&
                            groupParameter.ParameterName != GlobalParameters.Category_To_Cut_ColumnName &&
                            groupParameter.ParameterName != GlobalParameters.InsulationThickness_ColumnName &&
                            groupParameter.ParameterName != GlobalParameters.InsulationType_ColumnName &&
                            _dataTable.Columns.Contains(groupParameter.ParameterName.ToString()))
                        {
                            // Thickness is stored in API units. TryParse leaves 0 on bad text, and
                            // the value is then converted to display units and rounded to 1
                            // decimal, or formatted as fractional text.
                            if (groupParameter.ParameterName.Equals(GlobalParameters.Thickness_ColumnName))
                            {
                                double thickness = 0;
                                try
                                {
                                    double.TryParse(groupParameter.ParameterValue, out thickness);
                                }
                                catch
                                {
                                }

                                if (!_isFraction)
                                {
                                    double doubleThickness = MyUnit.CovertFromAPI(_uiApp.ActiveUIDocument.Document,
                                        UnitType.UT_Length, thickness);
                                    double dSThickness = Math.Round(doubleThickness, 1);
                                    _dataTable.Rows[i].SetField(GlobalParameters.Thickness_ColumnName, dSThickness.ToString());
                                }
                                else
                                {
                                    _dataTable.Rows[i].SetField(GlobalParameters.Thickness_ColumnName,
                                        MyUnit.CovertFromAPI_Fractional(_uiApp.ActiveUIDocument.Document,
                                            UnitType.UT_Length, thickness, false, 3));
                                }
                            }
                            else
                                _dataTable.Rows[i].SetField(groupParameter.ParameterName.ToString(),
                                    groupParameter.ParameterValue.ToString());
                        }
                    }
                }
                else
                {
                    // Structural grouping reads type, family, system name, system type, level and
                    // thickness from the host element through ElementInfoCS1. A failing
                    // system-type lookup is ignored and leaves that cell empty.
                    Element hostElement = _dataTable.Rows[i][GlobalParameters.HostObject_ColumnName] as Element;
                    ElementInfoCS1 elementInfo = new ElementInfoCS1(hostElement, true);
                    _dataTable.Rows[i].SetField(GlobalParameters.Type_ColumnName, elementInfo.Type.ToString());
                    _dataTable.Rows[i].SetField(GlobalParameters.Family_ColumnName, elementInfo.Family.ToString());
                    if (elementInfo.SystemName != null)
                        _dataTable.Rows[i].SetField(GlobalParameters.SystemName_ColumnName, elementInfo.SystemName.ToString());
                    try
                    {
                        _dataTable.Rows[i].SetField(GlobalParameters.SystemType_ColumnName,
                            ElementInfoUtils.GetSystemTypeName(elementInfo.Element));
                    }
                    catch
                    {
                    }
                    if (elementInfo.Level != null)
                        _dataTable.Rows[i].SetField(GlobalParameters.Level_ColumnName, elementInfo.Level.ToString());

                    // Host thickness is converted and rounded to 1 decimal, like the mechanical
                    // thickness above.
                    if (!_isFraction)
                    {
                        double doubleThickness = MyUnit.CovertFromAPI(_uiApp.ActiveUIDocument.Document,
                            UnitType.UT_Length, elementInfo.ElementThickness);
                        double dSThickness = Math.Round(doubleThickness, 1);
                        _dataTable.Rows[i].SetField(GlobalParameters.Thickness_ColumnName, dSThickness.ToString());
                    }
                    else
                    {
                        _dataTable.Rows[i].SetField(GlobalParameters.Thickness_ColumnName,
                            MyUnit.CovertFromAPI_Fractional(_uiApp.ActiveUIDocument.Document,
                                UnitType.UT_Length, elementInfo.ElementThickness, false, 3));
                    }
                }
            }

            // Reloads the openings record stored in the project. A missing or unreadable record
            // leaves the field null, and then every row stays selected with no check object.
            _PelreLia_CutOuts = null;
            try
            {
                _PelreLia_CutOuts = PelreLia_CutOuts.Deserialize(_uiApp);
            }
            catch
            {
                _PelreLia_CutOuts = null;
            }

            if (_PelreLia_CutOuts != null)
            {
                // Each stored opening is reduced to the same four-part key the grid uses: category
                // name, category to cut, linked object id and main element id.
                var tuples = from o in _PelreLia_CutOuts.CutOuts
                             let categoryName = o.ElementPair.Main.Category.Name
                             let categoryId = o.ElementPair.Main.Category.Id
                             let cutCategoryName = o.ElementPair.Main.CutCategoryName
                             let cutElementID = o.ElementPair.Main.Id
                             let cutObjectId = o.ElementPair.Linked.Id
                             orderby categoryName, cutCategoryName
                             select new { categoryId, categoryName, cutCategoryName, cutObjectId, cutElementID };

                if (tuples != null)
                {
                    foreach (var item in tuples)
                    {
                        if (item != null)
                        {
                            string categoryName = item.categoryName;
                            string cutCategoryName = item.cutCategoryName;

                            int cutElementId = item.cutElementID;
                            int cutObjectId = item.cutObjectId;
                            // A row matching a stored opening is either given the CO_CutOutCheck
                            // from NeedProceeding, which marks it for replacement because its
                            // location changed, or unselected when NeedProceeding returns null
                            // because the stored opening still matches.
                            for (int i = 0; i < _dataTable.Rows.Count; i++)
                            {
                                if (_dataTable.Rows[i][GlobalParameters.Category_ColumnName].ToString() == categoryName &&
                                    _dataTable.Rows[i][GlobalParameters.Category_To_Cut_ColumnName].ToString() ==
                                    cutCategoryName
                                    && (int) _dataTable.Rows[i][GlobalParameters.ObjectID_ColumnName] == cutObjectId &&
                                    (int) _dataTable.Rows[i][GlobalParameters.ElementID_ColumnName] == cutElementId)
                                {
                                    CO_CutOutCheck oCutOutCheck = null;
                                    oCutOutCheck = NeedProceeding(categoryName, cutCategoryName, cutObjectId,
                                        cutElementId);

                                    if (oCutOutCheck != null)
                                        _dataTable.Rows[i][GlobalParameters.CutOutCheck_ColumnName] = oCutOutCheck;
                                    else
                                        _dataTable.Rows[i].SetField(GlobalParameters.Selected_ColumnName, false);
                                }
                            }
                        }
                    }
                }
            }

            // Binds the finished table to the bidBrowser grid through a fresh
            // ReadElementsControler. Header texts are applied after binding so they override the
            // raw column names.
            ReadElementsControler oReadElementsControler = new ReadElementsControler();
            cutOutControlAdd.bidBrowser.Init(_uiApp, _dataTable, oReadElementsControler );
            ReadElementsForm.SetDataGridViewHeaderText(cutOutControlAdd.bidBrowser.dataGridView);
        }

        /// <summary>
        /// Decides whether an existing opening must be redone. It finds the pairs in _cut with this
        /// key, then looks in _PelreLia_CutOuts for stored openings with the same Main.uId and
        /// Linked.Id. It returns a check holding old and new entries, or null when nothing needs
        /// doing. It reads both _cut and _PelreLia_CutOuts, so both must be loaded first.
        /// </summary>
        private CO_CutOutCheck NeedProceeding(string categoryName, string cutCategoryName, int cutObjectID, int cutElementId)
        {
            CO_CutOutCheck oCutOutCheck = new CO_CutOutCheck();
            // The category to cut is resolved through Linked.GetCategory on the active document,
            // not taken from Main.CutCategoryName, before it is compared with cutCategoryName.
            IEnumerable<PelreLiaElementPair> oResult =
                _cut.Elements.Where(oCutOut => oCutOut.Main.Category.Name == categoryName &&
                                               oCutOut.Linked.GetCategory(_uiApp.ActiveUIDocument.Document).Name == cutCategoryName &&
                                               oCutOut.Linked.Id == cutObjectID &&
                                               oCutOut.Main.Id == cutElementId);
            foreach (PelreLiaElementPair item in oResult)
            {
                if (item != null)
                {
                    try
                    {
                        string mainUid = item.Main.uId;
                        int linkedId = item.Linked.Id;
                        IEnumerable<PelreLia_CutOut> oResult1 =
                            _PelreLia_CutOuts.CutOuts.Where(oCutOut => oCutOut.ElementPair.Main.uId == mainUid &&
                                                       oCutOut.ElementPair.Linked.Id == linkedId);

                        // A pair with no stored opening is added only as new, with nothing to
                        // delete. A pair with stored openings is added only if at least one of
                        // them moved.
                        if (oResult1.Count() > 0)
                        {
                            foreach (PelreLia_CutOut item1 in oResult1)
                            {
                                if (item1 != null)
                                {
                                    // A stored opening counts as moved when any of the six
                                    // location-line coordinates differs by more than 0.0001.
                                    // Example: stored X0 10.0 and file X0 10.0002 differ by
                                    // 0.0002, so the old opening is queued for deletion and the
                                    // pair for reinsertion.
                                    if (Math.Abs(item1.ElementPair.Main.LocationLine.X0 - item.Main.LocationLine.X0) > 0.0001 ||
                                        Math.Abs(item1.ElementPair.Main.LocationLine.Y0 - item.Main.LocationLine.Y0) > 0.0001 ||
                                        Math.Abs(item1.ElementPair.Main.LocationLine.Z0 - item.Main.LocationLine.Z0) > 0.0001 ||
                                        Math.Abs(item1.ElementPair.Main.LocationLine.X1 - item.Main.LocationLine.X1) > 0.0001 ||
                                        Math.Abs(item1.ElementPair.Main.LocationLine.Y1 - item.Main.LocationLine.Y1) > 0.0001 ||
                                        Math.Abs(item1.ElementPair.Main.LocationLine.Z1 - item.Main.LocationLine.Z1) > 0.0001)
                                    {
                                        oCutOutCheck.AddOld(item1);
                                        oCutOutCheck.AddNew(item);
                                    }
                                }
                            }
                        }
                        else
                            oCutOutCheck.AddNew(item);
                    }
                    catch { }
                }
            }
            // Empty New and Old lists mean every stored opening still matches, and null tells the
            // caller the row needs no work.
            try
            {
                if (oCutOutCheck.New.Count == 0 && oCutOutCheck.Old.Count == 0)
                {
                    oCutOutCheck = null;
                    return null;
                }
                else
                    return oCutOutCheck;
            }
            catch
            {
                oCutOutCheck = null;
                return null;
            }
        }

        /// <summary>
        /// Loads a family from the installed library only when no Family with this name is already
        /// in the document. Loading an already present family is therefore skipped rather than
        /// repeated.
        /// </summary>
        private void LoadFamilyFromTemplates(string name)
        {
            Element loadedFamily = CORvtElement.GetElementByTypeAndNameFirst(_uiApp, typeof(Family), name);
            if(loadedFamily == null)
            {
                // The library subfolder follows the document's display unit system: "Metric
                // Library" for metric documents, otherwise "Imperial Library". The file path is
                // <LibraryLocation>/<subfolder>/<name>.rfa.
                string unitStyle = "Imperial Library";
                if (_uiApp.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.METRIC)
                    unitStyle = "Metric Library";
                string strUnitStylePath = System.IO.Path.Combine(CurrentComponent.InstalledComponent.LibraryLocation, unitStyle);
                string strFileMetricPath = System.IO.Path.Combine(strUnitStylePath, name + ".rfa");
                // An exception during loading shows a warning with the full path and lets the
                // caller carry on. Insertion then fails later only for openings that need this
                // family.
                try
                {
                    _uiApp.ActiveUIDocument.Document.LoadFamily(strFileMetricPath);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageFileNotFound"), strFileMetricPath), 
                        ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        /// <summary>
        /// Prepares the project before insertion. It makes sure the text parameter that stores the
        /// openings record exists, bound to the Project Information category. Then it loads the
        /// round and rectangular face-opening families that match the document's unit system. It
        /// modifies the document, so it runs under the caller's transaction.
        /// </summary>
        private void CheckOrCreateAddingElements()
        {
            Parameter oParameter = null;
            try
            {
                oParameter = ParameterUtils.GetParameter(_uiApp.ActiveUIDocument.Document.ProjectInformation, GlobalParameters.PelreLia_Openings_ParameterName);
            }
            catch
            {
                oParameter = null;
            }
            // A missing parameter is created from the shared parameter file named in
            // GlobalParameters, as a text parameter bound only to Project Information.
            if (oParameter == null)
            {
                
                CategorySet oCategorySet = _uiApp.Application.Create.NewCategorySet();
                Category oCategory = _uiApp.ActiveUIDocument.Document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation);
                oCategorySet.Insert(oCategory);
                CORvtParameter.CreateSharedWithFileRestore(_uiApp, GlobalParameters.PelreLia_Openings_SharedParameterTxtFile, true, GlobalParameters.PelreLia_Openings_ParameterName, GlobalParameters.PelreLia_Openings_ParameterName, ParameterType.Text, false, oCategorySet);
            } 

            if(_uiApp.ActiveUIDocument.Document.DisplayUnitSystem == DisplayUnit.METRIC)
            {
                LoadFamilyFromTemplates(GlobalParameters.M_Round_Face_Opening_RFA);
                LoadFamilyFromTemplates(GlobalParameters.M_Rectangular_Face_Opening_RFA);
            }
            else
            {
                LoadFamilyFromTemplates(GlobalParameters.I_Round_Face_Opening_RFA);
                LoadFamilyFromTemplates(GlobalParameters.I_Rectangular_Face_Opening_RFA);

            }

        }

        /// <summary>
        /// Processes every selected row. Rows carrying a CO_CutOutCheck replace their moved
        /// openings straight away, each in its own SubTransaction. All other selected rows are
        /// turned back into element pairs, collected in oCut, and inserted together in one
        /// SubTransaction. The grid is rebuilt at the end.
        /// </summary>
        private void btAddOpenings_Click(object sender, EventArgs e)
        {
            CORvtCut oCut = new CORvtCut();
            oCut.Elements = new List<PelreLiaElementPair>();

            // Runs before any SubTransaction starts, so the parameter and families exist for both
            // the replacement path and the batch path.
            CheckOrCreateAddingElements();

            foreach (DataRow row in _dataTable.Rows)
            {
                // Every row is created with a boolean Selected value, so this cast does not meet
                // DBNull for rows built by RefreshData.
                bool selected = (bool) row[GlobalParameters.Selected_ColumnName];
                if (selected)
                {
                    if (row[GlobalParameters.CutOutCheck_ColumnName] is CO_CutOutCheck)
                    {

                        // Each replacement gets its own SubTransaction, so a failure rolls back
                        // only that row's deletions and insertions.
                        SubTransaction oSubTransaction = new SubTransaction(_uiApp.ActiveUIDocument.Document);
                        try
                        {
                            oSubTransaction.Start();

                            AddOpenings(
                                (CO_CutOutCheck)row[GlobalParameters.CutOutCheck_ColumnName]);

                            oSubTransaction.Commit();


                        }
                        catch (Exception ex)
                        {

                            MessageBox.Show(Localization.GetString("messageUnexpectedError") + ex.GetType().Name + ": " + ex.Message,
                                ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // After a rollback, the in-memory record may still list deletions or
                            // additions that no longer exist, so it is reloaded from the project
                            // to match the rolled-back state.
                            if (oSubTransaction.HasStarted())
                                oSubTransaction.RollBack();
                            _PelreLia_CutOuts = PelreLia_CutOuts.Deserialize(_uiApp);
                        }
                        
                        // Replacement rows skip the batch below, so their pairs are never inserted
                        // twice.
                        continue;
                    }

                    // The row's edited values are read back. Length values are converted from
                    // display units or fractional text to API units, using the same _isFraction
                    // switch that typed the columns.
                    int category_Id_ColumnValue = (int)row[GlobalParameters.CategoryId_ColumnName];

                    double CutOffset_ColumnValue = 0;
                    if (!_isFraction)
                        CutOffset_ColumnValue = MyUnit.CovertToAPI((double)row[GlobalParameters.CutOffset_ColumnName], _uiApp.ActiveUIDocument.Document, UnitType.UT_Length);
                    else
                        CutOffset_ColumnValue = MyUnit.ConvertFractionalStringToApi((string)row[GlobalParameters.CutOffset_ColumnName]);

                    double InsulationThickness_ColumnValue = 0;
                    if (!_isFraction)
                        InsulationThickness_ColumnValue = MyUnit.CovertToAPI((double)row[GlobalParameters.InsulationThickness_ColumnName], _uiApp.ActiveUIDocument.Document, UnitType.UT_Length);
                    else
                        InsulationThickness_ColumnValue = MyUnit.ConvertFractionalStringToApi((string)row[GlobalParameters.InsulationThickness_ColumnName]);

                    int ID_ColumnValue = (int)row[GlobalParameters.ElementID_ColumnName];

                    // The opening shape chosen in the grid is turned back into a
                    // CORvtCutElementForm, so a shape edited by the user is honoured here.
                    CORvtCutElementForm ElementForm_ColumnValue = Forms.Common.CommonMain.GetCORvtCutElementFormByInt((string)row[GlobalParameters.OpeningShape_ColumnName]);

                    string cutCategoryName = row[GlobalParameters.Category_To_Cut_ColumnName].ToString();
                    string insulationType = row[GlobalParameters.InsulationType_ColumnName].ToString();
                    int objectID = (int) row[GlobalParameters.ObjectID_ColumnName];

                    // Builds the pair for this row from _cut's data combined with the edited
                    // offset, insulation and shape, and appends it to oCut, which is passed by
                    // ref.
                    _cut.AddElementsByMainCategoryIdNew(ref oCut, category_Id_ColumnValue, cutCategoryName , CutOffset_ColumnValue, InsulationThickness_ColumnValue, insulationType, objectID, ID_ColumnValue, ElementForm_ColumnValue);
                }
            }

            // All new openings share one SubTransaction, so an exception rolls back the whole
            // batch.
            SubTransaction oSubTransaction1 = new SubTransaction(_uiApp.ActiveUIDocument.Document);
            try
            {
                oSubTransaction1.Start();

                AddOpenings(oCut);

                oSubTransaction1.Commit();
                this.Focus();
            }
            catch (Exception ex)
            {
                // AddOpenings(CORvtCut) shows the progress window; it is hidden here in case the
                // exception interrupted it before its own Hide.
                if(Gui.Forms.Progress.IsShown)
                    Gui.Forms.Progress.Hide(true);
                MessageBox.Show(Localization.GetString("messageUnexpectedError") + ex.GetType().Name + ": " + ex.Message, 
                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);

                if (oSubTransaction1.HasStarted())
                    oSubTransaction1.RollBack();
            }

            // The rebuild re-reads the stored record. Openings just inserted now match their rows,
            // so those rows come back unselected.
            RefreshData();
        }


        private void SetMultilanguage()
        {
            Localization.SetControlText(cutOutControlAdd.checkBoxFaceObject);
            Localization.SetControlText(cutOutControlAdd.checkBoxLockCutOffset);
            Localization.SetControlText(cutOutControlAdd.checkBoxLockOpeningShape);
            Localization.SetControlText(cutOutControlAdd.checkBoxMechanicalGrouping);
        }

        /// <summary>
        /// The Add button is enabled only while a file is loaded. The mechanical-grouping checkbox
        /// is always hidden, and grouping is decided by the filter instead. The grid, menu,
        /// checkbox and tree event handlers are attached here as well.
        /// </summary>
        private void SetControls()
        {
            if (_cut == null)
                buttonAddOpenings.Enabled = false;
            else
                buttonAddOpenings.Enabled = true;

            cutOutControlAdd.checkBoxMechanicalGrouping.Visible = false;
            cutOutControlAdd.bidBrowser.DataGridView.DataSourceChanged += DataGridView_DataSourceChanged;
            cutOutControlAdd.bidBrowser.cmGrid.ItemClicked += cmGrid_ItemClicked;

            cutOutControlAdd.checkBoxFaceObject.CheckedChanged += CheckBoxFaceObjectRead_CheckedChanged;

            cutOutControlAdd.bidBrowser.TreeView.Click += bidBrowser_TreeAfterClick;
        }

        /// <summary>
        /// Before the grid menu acts, the current Selected flags are remembered so they can be
        /// restored after the grid is rebound. Clearing _selectedRows stops the next rebind from
        /// removing rows.
        /// </summary>
        void cmGrid_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            RememberSelectedItems();
            _selectedRows = null;
        }

        /// <summary>
        /// Same as the menu handler, for clicks in the grouping tree.
        /// </summary>
        void bidBrowser_TreeAfterClick(object sender, EventArgs e)
        {
            RememberSelectedItems();
            _selectedRows = null;
        }

        void CheckBoxFaceObjectRead_CheckedChanged(object sender, EventArgs e)
        {
 
        }
       
        
        private void btClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Any grid data error, such as text typed into a numeric cell, shows the wrong-format
        /// warning. The handler does not change the cell.
        /// </summary>
        private void dgData_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(Localization.GetString("messageWrongFormat"),
                ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Returns true only when the project already holds a non-empty, readable openings record
        /// and the user answers OK in OpeningDeleteForm. A Yes answer deletes every stored opening
        /// and returns false. Any other answer, an empty value, or any exception also returns
        /// false.
        /// </summary>
        private bool CheckCutOuts()
        {
            try
            {
                if (_cutOutsParameter != null)
                {
                    string strCutOutValue = _cutOutsParameter.AsString();
                    // A null value means the parameter has no value at all, and it is handled by
                    // the final return false, like the empty-string case just below.
                    if(strCutOutValue != null)
                    {
                        if (String.IsNullOrEmpty(strCutOutValue))
                            return false;
                        _PelreLia_CutOuts = null;
                        try
                        {
                            _PelreLia_CutOuts = PelreLia_CutOuts.Deserialize(_cutOutsParameter);
                        }
                        catch
                        {
                            _PelreLia_CutOuts = null;
                        }
                
                        if (_PelreLia_CutOuts != null)
                        {
                            Form fo = new OpeningDeleteForm();
                            DialogResult result = fo.ShowDialog();

                            if (result == DialogResult.OK)
                                return true;
                            if (result == DialogResult.Yes)
                            {
                                DeleteAllOpenings();
                                return false;
                            }
                        }
                        else
                            return false;
                    }
                }
            }
            catch { }


            return false;
        }

        /// <summary>
        /// Deletes every opening listed in the record and empties the record. UIDs are copied to a
        /// separate list first, because DeleteCutOut changes the CutOuts collection during the
        /// loop. The result is reported as deleted/total; e.g. 5 stored openings with 3 still in
        /// the model show "3/5". The record is then saved back.
        /// </summary>
        private void DeleteAllOpenings()
        {
            int iCount = 0;
            List<string> uIDs = new List<string>();
            for (int i = 0; i < _PelreLia_CutOuts.CutOuts.Count; i++)
            {
                uIDs.Add(_PelreLia_CutOuts.CutOuts[i].UID);
            }
            if (uIDs.Count > 0)
            {
                Gui.Forms.Progress.Show(true);
                Gui.Forms.Progress.SetStatus(Localization.GetString("messageProcesingFormTitle"));
                Gui.Forms.Progress.ProgressInit(uIDs.Count);
                foreach (string item in uIDs)
                {
                    Element oElement = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, item);
                    // Only openings found in the model are deleted and counted, and the progress
                    // bar advances only for those. The record entry is removed in every case, so
                    // stale entries disappear too.
                    if (oElement != null)
                    {
                        DocumentUtils.DeleteElement(_uiApp.ActiveUIDocument.Document, oElement);
                        iCount++;
                        Gui.Forms.Progress.ProgressNext();
                    }
                    _PelreLia_CutOuts.DeleteCutOut(item);
                }
                Gui.Forms.Progress.Hide();
                // Regenerates and refreshes the active view so the deletions are visible before
                // the message box appears.
                _uiApp.ActiveUIDocument.Document.Regenerate();
                _uiApp.ActiveUIDocument.RefreshActiveView();
                MessageBox.Show(Localization.GetString("messageDeletedOpenings") + iCount.ToString() + "/" + uIDs.Count.ToString(),
                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);

                try
                {
                    _PelreLia_CutOuts.Serialize(_uiApp);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message,
                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// True when lengths are shown in feet-fractional-inches or fractional inches. It decides
        /// the type of the length columns and how they are converted, so it must be set before the
        /// first RefreshData.
        /// </summary>
        bool _isFraction = false;
        /// <summary>
        /// The load handler reads units first, then fixes the checkbox states. It may close the
        /// dialog at once when the user chooses the stored openings, and finally restores the
        /// window position and localized checkbox texts.
        /// </summary>
        private void fAddOpenings_Load(object sender, EventArgs e)
        {
            try
            {
                // Any exception while reading the format options leaves _isFraction false, so the
                // grid falls back to numeric columns.
                FormatOptions fo = _uiApp.ActiveUIDocument.Document.GetUnits().GetFormatOptions(UnitType.UT_Length);
                _dut = fo.DisplayUnits;

                if (_dut == DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES || _dut == DisplayUnitType.DUT_FRACTIONAL_INCHES)
                {
                    _isFraction = true;
                }

            }
            catch { }

            // Face-based placement is forced on and its checkbox hidden. The two lock boxes are
            // disabled, so they only reflect the values read from the file.
            cutOutControlAdd.checkBoxFaceObject.Checked = true;
            cutOutControlAdd.checkBoxFaceObject.Enabled = false;
            cutOutControlAdd.checkBoxFaceObject.Visible = false;
            cutOutControlAdd.checkBoxLockCutOffset.Enabled = false;
            cutOutControlAdd.checkBoxLockOpeningShape.Enabled = false;
           
            // When CheckCutOuts returns true, the dialog ends with OK and ExitCode "ShowOpenings"
            // for the caller to act on.
            if (CheckCutOuts())
            {
                ExitCode = "ShowOpenings";
                DialogResult = DialogResult.OK;
                Close();
            }

            SetPosition();
            SetMultilanguage();
        }

        private void btDeleteOpenings_Click(object sender, EventArgs e)
        {
        }

        private void btHelp_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs each time the grid gets a new data source. It fixes visibility and read-only state
        /// of the columns, restores remembered Selected flags, removes rows outside the remembered
        /// row list, hides columns that are not grouping fields, and locks selection on rows whose
        /// stored openings are unchanged.
        /// </summary>
        private void DataGridView_DataSourceChanged(object sender, System.EventArgs e)
        {
            DataGridView dgData = (DataGridView)sender;
            if (dgData.Columns.Count > 0)
            {
                dgData.Columns[GlobalParameters.CategoryId_ColumnName].Visible = false;
                dgData.Columns[GlobalParameters.CategoryId_ColumnName].ReadOnly = true;

                dgData.Columns[GlobalParameters.ID_ColumnName].ReadOnly = true;

                dgData.Columns[GlobalParameters.ObjectID_ColumnName].Visible = false;
                dgData.Columns[GlobalParameters.ObjectID_ColumnName].ReadOnly = true;

                dgData.Columns[GlobalParameters.ElementID_ColumnName].Visible = false;
                dgData.Columns[GlobalParameters.ElementID_ColumnName].ReadOnly = true;
                
                dgData.Columns[GlobalParameters.Category_ColumnName].ReadOnly = true;
                dgData.Columns[GlobalParameters.Category_To_Cut_ColumnName].ReadOnly = true;

                // The cut-offset and opening-shape columns become read-only only when the file
                // locked them. Otherwise they stay editable and btAddOpenings_Click uses the
                // edited values.
                if (cutOutControlAdd.checkBoxLockCutOffset.Checked)
                    dgData.Columns[GlobalParameters.CutOffset_ColumnName].ReadOnly = true;

                dgData.Columns[GlobalParameters.Type_ColumnName].ReadOnly = true;
                dgData.Columns[GlobalParameters.Family_ColumnName].ReadOnly = true;

                dgData.Columns[GlobalParameters.ObjectID_ColumnName].ReadOnly = true;
                dgData.Columns[GlobalParameters.Size_ColumnName].ReadOnly = true;

                dgData.Columns[GlobalParameters.Thickness_ColumnName].ReadOnly = true;
                dgData.Columns[GlobalParameters.Size_ColumnName].Width = 100;
                dgData.Columns[GlobalParameters.HostObject_ColumnName].Visible = false;
                dgData.Columns[GlobalParameters.HostObject_ColumnName].ReadOnly = true;

                dgData.Columns[GlobalParameters.CutOutCheck_ColumnName].Visible = false;
                dgData.Columns[GlobalParameters.CutOutCheck_ColumnName].ReadOnly = true;

                if (cutOutControlAdd.checkBoxLockOpeningShape.Checked)
                    dgData.Columns[GlobalParameters.OpeningShape_ColumnName].ReadOnly = true;
                ReadElementsForm.SetDataGridViewHeaderText(cutOutControlAdd.bidBrowser.dataGridView);
            }

            // Selected flags are matched back by the four-part key rather than by index, because
            // regrouping can reorder the grid rows.
            if (_selectedItemsToRemember != null && _selectedItemsToRemember.Count > 0)
            {
                foreach (SelectedItemsInDataGrid item in _selectedItemsToRemember)
                {
                    foreach (DataGridViewRow row in dgData.Rows)
                    {
                        if (row.Cells[GlobalParameters.Category_ColumnName].Value.ToString() == item.categoryName &&
                            row.Cells[GlobalParameters.Category_To_Cut_ColumnName].Value.ToString() ==
                            item.categoryToCutName
                            && (int) row.Cells[GlobalParameters.ObjectID_ColumnName].Value == item.objectID &&
                            (int) row.Cells[GlobalParameters.ElementID_ColumnName].Value == item.elementID)
                            row.Cells[GlobalParameters.Selected_ColumnName].Value = item.selected;
                    }
                }
            }

            // Keeps only the grid rows listed in _selectedRows. All grid keys are collected, keys
            // present in _selectedRows are removed from that list, and the remaining rows are
            // deleted from the grid. Example: grid rows A, B and C with A and C remembered leave
            // [B], so row B is removed.
            if (dgData.Rows.Count > 0 && _selectedRows != null && _selectedRows.Count > 0)
            {
                List<SelectedItemsInDataGrid> _selectedRowsinGrid = new List<SelectedItemsInDataGrid>();
                foreach (DataGridViewRow row in dgData.Rows)
                {
                    SelectedItemsInDataGrid _newlySeleced = null;

                    if (!_isFraction)
                    {
                        _newlySeleced = new SelectedItemsInDataGrid(row.Cells[GlobalParameters.Category_ColumnName].Value.ToString(),
                        row.Cells[GlobalParameters.Category_To_Cut_ColumnName].Value.ToString(),
                        (int) row.Cells[GlobalParameters.ObjectID_ColumnName].Value,
                        (int) row.Cells[GlobalParameters.ElementID_ColumnName].Value,
                        (bool) row.Cells[GlobalParameters.Selected_ColumnName].Value,
                        (double) row.Cells[GlobalParameters.CutOffset_ColumnName].Value);
                    }
                    else
                    {
                        _newlySeleced = new SelectedItemsInDataGrid(row.Cells[GlobalParameters.Category_ColumnName].Value.ToString(),
                        row.Cells[GlobalParameters.Category_To_Cut_ColumnName].Value.ToString(),
                        (int)row.Cells[GlobalParameters.ObjectID_ColumnName].Value,
                        (int)row.Cells[GlobalParameters.ElementID_ColumnName].Value,
                        (bool)row.Cells[GlobalParameters.Selected_ColumnName].Value,
                        (string) row.Cells[GlobalParameters.CutOffset_ColumnName].Value);
                    }

                    _selectedRowsinGrid.Add(_newlySeleced);
                }

                for (int i = 0; i < _selectedRowsinGrid.Count; i++)
                {
                    foreach (SelectedItemsInDataGrid item in _selectedRows)
                    {
                        if (_selectedRowsinGrid[i].categoryName == item.categoryName &&
                            _selectedRowsinGrid[i].categoryToCutName == item.categoryToCutName
                            && _selectedRowsinGrid[i].objectID == item.objectID &&
                            _selectedRowsinGrid[i].elementID == item.elementID)
                        {
                            _selectedRowsinGrid.Remove(_selectedRowsinGrid[i]);
                            // After a removal the scan restarts from index 0 (i = -1, then the
                            // loop increments it), so no entry is skipped when the list shifts
                            // left.
                            i = -1;
                            break;
                        }
                    }
                }

                for (int i = 0; i < dgData.Rows.Count; i++)
                {
                    for (int j = 0; j < _selectedRowsinGrid.Count; j++)
                    {
                        if (dgData.Rows[i].Cells[GlobalParameters.Category_ColumnName].Value.ToString() ==
                            _selectedRowsinGrid[j].categoryName &&
                            dgData.Rows[i].Cells[GlobalParameters.Category_To_Cut_ColumnName].Value.ToString() ==
                            _selectedRowsinGrid[j].categoryToCutName
                            && (int) dgData.Rows[i].Cells[GlobalParameters.ObjectID_ColumnName].Value ==
                            _selectedRowsinGrid[j].objectID &&
                            (int) dgData.Rows[i].Cells[GlobalParameters.ElementID_ColumnName].Value ==
                            _selectedRowsinGrid[j].elementID)
                        {
                            dgData.Rows.Remove(dgData.Rows[i]);
                            // Stepping back keeps the row that moved into position i from being
                            // skipped after the removal.
                            i--;
                            break;
                        }
                    }
                }
            }
            

            // When grouping fields exist, every column that is not a grouping field is hidden,
            // except Cut offset, Selected and Opening shape, which stay visible for editing. An
            // empty grouping list leaves only those three visible.
            if(cutOutControlAdd.bidBrowser.GroupFields != null && dgData.Columns.Count > 0)
            {
                List<String> oList = cutOutControlAdd.bidBrowser.GroupFields;

                if (oList.Count > 0)
                {
                    for (int i = 0; i < dgData.Columns.Count; i++)
                    {
                        bool bHide = true;
                        foreach (string item in oList)
                        {
                            if (dgData.Columns[i].Name == item)
                            {
                                bHide = false;
                                break;
                            }
                        }

                        if (bHide)
                            if (dgData.Columns[i].Name != GlobalParameters.CutOffset_ColumnName &&
                                dgData.Columns[i].Name != GlobalParameters.Selected_ColumnName &&
                                dgData.Columns[i].Name != GlobalParameters.OpeningShape_ColumnName)
                                dgData.Columns[i].Visible = false;
                    }

                }
                else
                {
                    for (int i = 0; i < dgData.Columns.Count; i++)
                    {
                        if (dgData.Columns[i].Name != GlobalParameters.CutOffset_ColumnName &&
                            dgData.Columns[i].Name != GlobalParameters.Selected_ColumnName &&
                            dgData.Columns[i].Name != GlobalParameters.OpeningShape_ColumnName)
                            dgData.Columns[i].Visible = false;
                    }
                }
            }

            DisableAddedOpeningsSelection(dgData);
        }

        #region Selection remmebering
        /// <summary>
        /// Snapshots the Selected flag of every table row together with its key and cut offset. It
        /// reads from _dataTable rather than from the grid, so rows hidden by the grid's filtering
        /// are included. The offset cast follows _isFraction.
        /// </summary>
        internal void RememberSelectedItems()
        {
            _selectedItemsToRemember = new List<SelectedItemsInDataGrid>();
            if (_dataTable != null && _dataTable.Rows.Count > 0)
            {
                for (int i = 0; i < _dataTable.Rows.Count; i++)
                {
                    SelectedItemsInDataGrid _newlySeleced = null;
                    if (!_isFraction)
                    {
                        _newlySeleced = new SelectedItemsInDataGrid(_dataTable.Rows[i][GlobalParameters.Category_ColumnName].ToString(),
                        _dataTable.Rows[i][GlobalParameters.Category_To_Cut_ColumnName].ToString(),
                        (int) _dataTable.Rows[i][GlobalParameters.ObjectID_ColumnName],
                        (int) _dataTable.Rows[i][GlobalParameters.ElementID_ColumnName],
                        (bool) _dataTable.Rows[i][GlobalParameters.Selected_ColumnName],
                        (double) _dataTable.Rows[i][GlobalParameters.CutOffset_ColumnName]);
                    }
                    else
                    {
                        _newlySeleced = new SelectedItemsInDataGrid(_dataTable.Rows[i][GlobalParameters.Category_ColumnName].ToString(),
                        _dataTable.Rows[i][GlobalParameters.Category_To_Cut_ColumnName].ToString(),
                        (int)_dataTable.Rows[i][GlobalParameters.ObjectID_ColumnName],
                        (int)_dataTable.Rows[i][GlobalParameters.ElementID_ColumnName],
                        (bool)_dataTable.Rows[i][GlobalParameters.Selected_ColumnName],
                        (string) _dataTable.Rows[i][GlobalParameters.CutOffset_ColumnName]);

                    }
                    _selectedItemsToRemember.Add(_newlySeleced);
                }
            }
        }
        /// <summary>
        /// Snapshots the key and Selected flag of every row currently in the grid. The resulting
        /// list acts as the filter that DataGridView_DataSourceChanged applies after the next
        /// rebind.
        /// </summary>
        internal void RememberRows()
        {
            _selectedRows = new List<SelectedItemsInDataGrid>();
            if (cutOutControlAdd.bidBrowser.dataGridView != null && cutOutControlAdd.bidBrowser.dataGridView.Rows.Count > 0)
            {
                foreach (DataGridViewRow row in cutOutControlAdd.bidBrowser.dataGridView.Rows)
                {
                    SelectedItemsInDataGrid _newlySeleced = null;

                    if (!_isFraction)
                    {
                        _newlySeleced =
                        new SelectedItemsInDataGrid(row.Cells[GlobalParameters.Category_ColumnName].Value.ToString(),
                        row.Cells[GlobalParameters.Category_To_Cut_ColumnName].Value.ToString(),
                        (int)row.Cells[GlobalParameters.ObjectID_ColumnName].Value,
                        (int)row.Cells[GlobalParameters.ElementID_ColumnName].Value,
                        (bool)row.Cells[GlobalParameters.Selected_ColumnName].Value,
                        (double)row.Cells[GlobalParameters.CutOffset_ColumnName].Value);
                    }
                    else
                    {
                        _newlySeleced =
                        new SelectedItemsInDataGrid(row.Cells[GlobalParameters.Category_ColumnName].Value.ToString(),
                        row.Cells[GlobalParameters.Category_To_Cut_ColumnName].Value.ToString(),
                        (int)row.Cells[GlobalParameters.ObjectID_ColumnName].Value,
                        (int)row.Cells[GlobalParameters.ElementID_ColumnName].Value,
                        (bool)row.Cells[GlobalParameters.Selected_ColumnName].Value,
                        (string)row.Cells[GlobalParameters.CutOffset_ColumnName].Value);
                    }

                    _selectedRows.Add(_newlySeleced);
                }
            }
        }
        #endregion

        /// <summary>
        /// Makes the Selected cell read-only on grid rows whose stored opening is unchanged, so
        /// they cannot be picked for insertion again. The record is deserialized only to find the
        /// keys; NeedProceeding itself compares against the _PelreLia_CutOuts field loaded in
        /// RefreshData.
        /// </summary>
        private void DisableAddedOpeningsSelection(DataGridView dataGridView)
        {
            if (dataGridView.Columns.Count > 0)
            {
                PelreLia_CutOuts oPelreLia_CutOuts = null;
                try
                {
                    oPelreLia_CutOuts = PelreLia_CutOuts.Deserialize(_uiApp);
                }
                catch
                {
                    oPelreLia_CutOuts = null;
                }

                if (oPelreLia_CutOuts != null)
                {
                    var tuples = from o in oPelreLia_CutOuts.CutOuts
                                 let categoryName = o.ElementPair.Main.Category.Name
                                 let categoryId = o.ElementPair.Main.Category.Id
                                 let cutCategoryName = o.ElementPair.Main.CutCategoryName
                                 let cutElementID = o.ElementPair.Main.Id
                                 let cutObjectId = o.ElementPair.Linked.Id
                                 orderby categoryName, cutCategoryName
                                 select new { categoryId, categoryName, cutCategoryName, cutObjectId, cutElementID };

                    if (tuples != null)
                    {
                        foreach (var item in tuples)
                        {
                            if (item != null)
                            {
                                string categoryName = item.categoryName;
                                string cutCategoryName = item.cutCategoryName;

                                int cutElementId = item.cutElementID;
                                int cutObjectId = item.cutObjectId;
                                foreach (DataGridViewRow row in dataGridView.Rows)
                                    if (row.Cells[GlobalParameters.Category_ColumnName].Value.ToString() == categoryName &&
                                        row.Cells[GlobalParameters.Category_To_Cut_ColumnName].Value.ToString() == cutCategoryName
                                        && (int)row.Cells[GlobalParameters.ObjectID_ColumnName].Value == cutObjectId &&
                                        (int)row.Cells[GlobalParameters.ElementID_ColumnName].Value == cutElementId)
                                    {
                                        CO_CutOutCheck oCutOutCheck = null;
                                        oCutOutCheck =
                                            NeedProceeding(categoryName, cutCategoryName, cutObjectId, cutElementId);
                                        if (oCutOutCheck == null)
                                        {
                                            row.Cells[GlobalParameters.Selected_ColumnName].ReadOnly = true;
                                        }
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies offsets edited in the grid back into _cut before the rebuild, because RefreshData
        /// refills the offset column from _cut. A pair matches a row by category id and name,
        /// category to cut, linked id and main id. For each row, at most the first matching pair
        /// with a different offset is updated.
        /// </summary>
        private void MechanicalGroupingChange()
        {
            if (_dataTable != null && _dataTable.Rows.Count > 0)
            {
                for (int i = 0; i < _dataTable.Rows.Count; i++)
                {
                    for (int j = 0; j < _cut.Elements.Count; j++)
                    {
                        if (_cut.Elements[j].Main.Category.Id == (int)_dataTable.Rows[i][GlobalParameters.CategoryId_ColumnName] &&
                            _cut.Elements[j].Main.CutCategoryName.ToString() == _dataTable.Rows[i][GlobalParameters.Category_To_Cut_ColumnName].ToString()
                            && _cut.Elements[j].Linked.Id == (int)_dataTable.Rows[i][GlobalParameters.ObjectID_ColumnName] &&
                            _cut.Elements[j].Main.Id == (int)_dataTable.Rows[i][GlobalParameters.ElementID_ColumnName] &&
                            _cut.Elements[j].Main.Category.Name.ToString() == _dataTable.Rows[i][GlobalParameters.Category_ColumnName].ToString())
                        {

                            double CutOffset_ColumnValue = 0;
                            if (!_isFraction)
                                CutOffset_ColumnValue = MyUnit.CovertToAPI((double)_dataTable.Rows[i][GlobalParameters.CutOffset_ColumnName], _uiApp.ActiveUIDocument.Document, UnitType.UT_Length);
                            else
                                CutOffset_ColumnValue = MyUnit.ConvertFractionalStringToApi((string)_dataTable.Rows[i][GlobalParameters.CutOffset_ColumnName]);

                            if (_cut.Elements[j].Main.Offset != CutOffset_ColumnValue)
                            {
                                _cut.Elements[j].Main.Offset = CutOffset_ColumnValue;
                                break;
                            }
                        }
                    }
                }

                RefreshData();
            }
        }

        /// <summary>
        /// Sets _mechanicalGrouping from the selected filter groups, compared case-insensitively.
        /// One group: "MechanicalGrouping" means mechanical and "StructuralGrouping" means
        /// structural; any other name leaves the flag unchanged. Two groups: the first decides,
        /// with anything but "MechanicalGrouping" meaning structural. No groups means mechanical.
        /// More than two leave the flag unchanged.
        /// </summary>
        internal void LastSelectedGroupScan()
        {
            ReadElementsControler oReadElementsControler = new ReadElementsControler();
            oReadElementsControler.GetFilter(out filter, out filterSelected);

            if (filterSelected.Groups.Count == 1)
            {
                if (filterSelected.Groups[0].ToString().ToLower().Equals("MechanicalGrouping".ToLower()))
                {
                    _mechanicalGrouping = true;
                }
                else
                    if (filterSelected.Groups[0].ToString().ToLower().Equals("StructuralGrouping".ToLower()))
                    {
                        _mechanicalGrouping = false;
                    }
            }
            else
                if (filterSelected.Groups.Count == 2)
                {
                    if (filterSelected.Groups[0].ToString().ToLower().Equals("MechanicalGrouping".ToLower()))
                    {
                        _mechanicalGrouping = true;
                        return;
                    }

                    _mechanicalGrouping = false;
                }
                else
                    if (filterSelected.Groups.Count == 0)
                    {
                        _mechanicalGrouping = true;
                    }
        }

        /// <summary>
        /// Applies the same rules as LastSelectedGroupScan and then rebuilds through
        /// MechanicalGroupingChange. A single group with an unknown name, or more than two groups,
        /// changes nothing and does not rebuild.
        /// </summary>
        internal void SelectedGroupScan()
        {
            ReadElementsControler oReadElementsControler = new ReadElementsControler();
            oReadElementsControler.GetFilter(out filter, out filterSelected);

            if (filterSelected.Groups.Count == 1)
            {
                if (filterSelected.Groups[0].ToString().ToLower().Equals("MechanicalGrouping".ToLower()))
                {
                    _mechanicalGrouping = true;
                    MechanicalGroupingChange();
                    return;
                }
                else
                    if (filterSelected.Groups[0].ToString().ToLower().Equals("StructuralGrouping".ToLower()))
                    {
                        _mechanicalGrouping = false;
                        MechanicalGroupingChange();
                        return;
                    }
            }
            else
                if (filterSelected.Groups.Count == 2)
                {
                    if (filterSelected.Groups[0].ToString().ToLower().Equals("MechanicalGrouping".ToLower()))
                    {
                        _mechanicalGrouping = true;
                        MechanicalGroupingChange();
                        return;
                    }

                    _mechanicalGrouping = false;
                    MechanicalGroupingChange();
                    return;
                }
                else
                    if (filterSelected.Groups.Count == 0)
                    {
                        _mechanicalGrouping = true;
                        MechanicalGroupingChange();
                    }
        }

        /// <summary>
        /// Static fields, so the window position and size survive between instances of the form
        /// within the same running session.
        /// </summary>
        static int locationX;
        static int locationY;
        static int height;
        static int width;

        /// <summary>
        /// Saves the position and size on closing, so SetPosition can restore them the next time
        /// the dialog opens.
        /// </summary>
        private void fAddOpenings_FormClosing(object sender, FormClosingEventArgs e)
        {
            System.Drawing.Point _currentLocation = this.Location;
            locationX = _currentLocation.X;
            locationY = this.Location.Y;
            height = this.Height;
            width = this.Width;
        }

        /// <summary>
        /// A saved X of 0 is treated as "nothing saved". In that case the window goes to (100, 100)
        /// and keeps its designed size.
        /// </summary>
        private void SetPosition()
        {
            if (locationX != 0 )
            {
                Location = new System.Drawing.Point(locationX, locationY);
                this.Size = new System.Drawing.Size(width, height);
            }
            else
                this.Location = new System.Drawing.Point(100, 100);
        }

        private void cutOutControlAdd_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// F1 help handler required by the F1Help interface; it opens the component's help.
        /// </summary>
        public void OpenHelp(object sender, HelpEventArgs hlpevent)
        {
            ConfigAppDomain.ShowHelp();
        }

        #region Structural framing openings

        /// <summary>
        /// Opens a beam or column along the crossing element's stored location line. Nothing is
        /// inserted when the line runs along the beam axis, or when the outer intersection search
        /// does not return exactly two points and two faces.
        /// </summary>
        private Element AddOpeningInStructuralFraming(PelreLiaElementPair oElementPair, Element oHostElement)
        {
            XYZ startPoint = new XYZ(oElementPair.Main.LocationLine.X0, oElementPair.Main.LocationLine.Y0, oElementPair.Main.LocationLine.Z0);
            XYZ endPoint = new XYZ(oElementPair.Main.LocationLine.X1, oElementPair.Main.LocationLine.Y1, oElementPair.Main.LocationLine.Z1);
            Line locationLine = LineUtils.NewLine(startPoint, endPoint, true);

            if (!OpeningsCommon.CheckLocationLineColinearityWithBeamLocationLine(locationLine, oHostElement))
            {
                List<XYZ> intersections = new List<XYZ>();
                List<Tuple<Face, Transform>> intersectedFaces = new List<Tuple<Face, Transform>>();
                OpeningsCommon.GetOuterIntersectionDataFromBeam(_uiApp, oHostElement, locationLine, ref intersections, ref intersectedFaces);

                if (intersections != null && intersections.Count == 2 && intersectedFaces != null && intersectedFaces.Count == 2)
                    return AddOpeningInStructuralFraming(oElementPair, oHostElement, intersections, intersectedFaces);
            }

            return null;
        }

        /// <summary>
        /// Sizes and places an opening on the first intersected face at the first intersection
        /// point. The steps are: compute the shared thickness and offsets, maybe widen a round
        /// opening, pick the family symbol, insert it, set its dimensions, then shift it by the
        /// transition vector and rotate it if needed. Any exception returns null, even when an
        /// instance was already created.
        /// </summary>
        private Element AddOpeningInStructuralFraming(PelreLiaElementPair oElementPair, Element oHostElement, List<XYZ> l, List<Tuple<Face, Transform>> lFace)
        {
            FamilyInstance oFamilyInstance = null;
            try
            {
                XYZ transitionVector = null;
                PrecalculateInitialDimmensionsData(oElementPair, l, lFace, ref transitionVector, oHostElement);
                DefineIfRoundOpeningShouldBeReplacedByRectangular(ref oElementPair);

                FamilySymbol oFamilySymbol = COWallCutouts.GetFamilySymbolFromRvt(_uiApp, oElementPair.Main.CurrentElementForm, null, true);
                if (oFamilySymbol != null)
                {
                    XYZ insertionPoint = l[0];
                    // Records the computed insertion point on the pair; it is saved with the
                    // record when the opening is added.
                    oElementPair.Main.CalculatedInsertPoint = new PelreLiaCutPoint(insertionPoint);
                    oFamilyInstance = InsertOpeningFaceBasedOpening(lFace[0].Item1, oFamilyInstance, oFamilySymbol, insertionPoint, transitionVector);

                    if (oFamilyInstance != null)
                    {
                        SetOpeningDimmensions(l, lFace, oElementPair, oFamilyInstance);
                        CorrectOpeningsPossition(oFamilyInstance, oHostElement, transitionVector, oElementPair);
                    }
                }
            }
            catch
            {
                return null;
            }

            return oFamilyInstance;
        }

        /// <summary>
        /// Fills the shared fields for a beam opening. Thickness is the distance from the first
        /// point to the bottom face plane. The transition vector runs from the first point to the
        /// midpoint projected onto the top face plane. Example: face normal (1,0,0), top plane x =
        /// 0, bottom plane x = −1, points (0,0,0) and (−1,2,0). This gives thickness 1, transition
        /// (0,1,0), _horizontal_d √5 ≈ 2.236, _vertical_d 0 and _horizontal_delta √(5−1) = 2.
        /// </summary>
        private void PrecalculateInitialDimmensionsData(PelreLiaElementPair oElementPair, List<XYZ> l, List<Tuple<Face, Transform>> lFace, ref XYZ transitionVector, Element beam)
        {
            XYZ firstPoint = new XYZ(l[0].X, l[0].Y, l[0].Z);
            XYZ secondPoint = new XYZ(l[1].X, l[1].Y, l[1].Z);
            XYZ originTop = null;
            XYZ originBottom = null;
            XYZ insertionFaceNormal = null;

            ExtractTopBottomFacesForPlaneCreation(lFace, ref originTop, ref originBottom, ref insertionFaceNormal);

            if (originBottom != null && insertionFaceNormal != null)
            {
                try
                {
                    Plane topPlane = _uiApp.ActiveUIDocument.Document.Application.Create.NewPlane(insertionFaceNormal, originTop);
                    Plane bottomPlane = _uiApp.ActiveUIDocument.Document.Application.Create.NewPlane(insertionFaceNormal, originBottom);

                    if (bottomPlane != null)
                    {
                        XYZ bottomProjection = ProjectionUtils.PointProjectionOnPlane(bottomPlane, l[0]);
                        if (bottomProjection != null)
                        {
                            XYZ middleProjection = ProjectionUtils.PointProjectionOnPlane(topPlane, PointUtils.GetMiddlePoint(firstPoint, secondPoint));
                            // The transition vector stays null when the projected midpoint is
                            // within 0.001 of the first point; the opening is then not moved.
                            if (middleProjection != null && middleProjection.DistanceTo(firstPoint) > 0.001)
                                transitionVector = middleProjection - firstPoint;

                            _wallThickness = bottomProjection.DistanceTo(firstPoint);
                            _object_height = oElementPair.Main.Dimentions.Dim1 / 2;
                            _object_width = oElementPair.Main.Dimentions.Dim2 / 2;

                            RotatePointsOfIntersectionIfNormalOfPlaneIsRotated(beam, ref firstPoint, ref secondPoint, insertionFaceNormal);

                            XYZ firstFlatPoint = new XYZ(firstPoint.X, firstPoint.Y, 0);
                            XYZ secondFlatPoint = new XYZ(secondPoint.X, secondPoint.Y, 0);
                            _horizontal_d = firstFlatPoint.DistanceTo(secondFlatPoint);
                            _vertical_d = Math.Abs(firstPoint.Z - secondPoint.Z);

                            // Without an angled crossing, plan distance and thickness are nearly
                            // equal and no extra width is added. The 0.001 margin also keeps the
                            // square root argument from going negative.
                            if (_horizontal_d - _wallThickness > 0.001)
                                _horizontal_delta = Math.Sqrt(Math.Pow(_horizontal_d, 2) - Math.Pow(_wallThickness, 2));
                            else
                                _horizontal_delta = 0;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// When the insertion face normal has a vertical component, both intersection points are
        /// rotated about the beam axis, around their midpoint, by the angle between the normal and
        /// its horizontal projection. This happens before the plan and vertical distances are
        /// taken. Below 0.0001 rad the points are left as they are.
        /// </summary>
        private void RotatePointsOfIntersectionIfNormalOfPlaneIsRotated(Element beam, ref XYZ l0, ref XYZ l1, XYZ insertionFaceNormal)
        {
            XYZ flatNormal = new XYZ(insertionFaceNormal.X, insertionFaceNormal.Y, 0);
            double angle = insertionFaceNormal.AngleTo(flatNormal);
            if (angle > 0.0001)
            {
                XYZ middlePoint = PointUtils.GetMiddlePoint(l0, l1);
                XYZ beamVector = GetBeamLocationLineVector(beam);
                l0 = TransformUtils.GetPointRotated(l0, middlePoint, beamVector, angle);
                l1 = TransformUtils.GetPointRotated(l1, middlePoint, beamVector, angle);
            }
        }

        /// <summary>
        /// Reads the normal and origin of the first face and the origin of the second face, for
        /// planar or cylindrical faces. A cylindrical normal is taken at UV (0,0). Points and the
        /// normal are mapped through the first tuple's transform when it has one. Any exception
        /// leaves the ref values unchanged, so the caller checks them for null.
        /// </summary>
        private static void ExtractTopBottomFacesForPlaneCreation(List<Tuple<Face, Transform>> lFace, ref XYZ originTop, ref XYZ originBottom, ref XYZ insertionFaceNormal)
        {
            try
            {
                PlanarFace topPlanarFace = lFace[0].Item1 as PlanarFace;
                PlanarFace bottomPlanarFace = lFace[1].Item1 as PlanarFace;
                CylindricalFace topCylindricalFace = lFace[0].Item1 as CylindricalFace;
                CylindricalFace bottomCylindricalFace = lFace[1].Item1 as CylindricalFace;

                if (topPlanarFace != null || topCylindricalFace != null)
                {
                    insertionFaceNormal = topPlanarFace != null ? topPlanarFace.Normal : topCylindricalFace.ComputeNormal(new UV());
                    if (lFace[0].Item2 != null)
                        insertionFaceNormal = lFace[0].Item2.OfVector(insertionFaceNormal);

                    originTop = topPlanarFace != null ? topPlanarFace.Origin : topCylindricalFace.Origin;
                    originTop = lFace[0].Item2 != null ? lFace[0].Item2.OfPoint(originTop) : originTop;
                }

                if (bottomPlanarFace != null || bottomCylindricalFace != null)
                {
                    originBottom = bottomPlanarFace != null ? bottomPlanarFace.Origin : bottomCylindricalFace.Origin;
                    originBottom = lFace[0].Item2 != null ? lFace[0].Item2.OfPoint(originBottom) : originBottom;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For a slanted crossing between a round element and a round opening, the width half is
        /// also taken from Dim1. Both base half-sizes then start from the same diameter before the
        /// slant is added.
        /// </summary>
        private void DefineIfRoundOpeningShouldBeReplacedByRectangular(ref PelreLiaElementPair oElementPair)
        {
            if (_horizontal_delta > 0.001 || _vertical_d > 0.001)
            {
                if (oElementPair.Main.CurrentElementForm == CORvtCutElementForm.CylindricalFace &&
                    oElementPair.Main.ElementForm == CORvtCutElementForm.CylindricalFace)
                    _object_width = oElementPair.Main.Dimentions.Dim1 / 2;
            }
        }

        /// <summary>
        /// The opening is first moved by the transition vector. Only rectangular (PlanarFace)
        /// openings are then rotated toward the stored width or height direction.
        /// </summary>
        private void CorrectOpeningsPossition(FamilyInstance oFamilyInstance, Element oHostElement, XYZ transitionVector, PelreLiaElementPair oElementPair)
        {
            CorrectInsertionPositionByTransitionVector(oFamilyInstance.Id, transitionVector);
            if (oElementPair.Main.CurrentElementForm == CORvtCutElementForm.PlanarFace)
                CorrectRotationForOpeningIfNeeded(oHostElement, oFamilyInstance, oElementPair);
        }

        private void CorrectInsertionPositionByTransitionVector(ElementId openingId, XYZ transitionVector)
        {
            if (transitionVector != null)
                ElementTransformUtils.MoveElement(_uiApp.ActiveUIDocument.Document, openingId, transitionVector);

            // Regenerates even when no move happened, so later reads of location and orientation
            // see current values.
            _uiApp.ActiveUIDocument.Document.Regenerate();
        }

        /// <summary>
        /// Places a face-based instance with a zero reference direction. The Face overload is used
        /// when the face has no Reference, and the Reference overload otherwise. The document is
        /// regenerated afterwards so the new instance's geometry can be read.
        /// </summary>
        private FamilyInstance InsertOpeningFaceBasedOpening(Face face, FamilyInstance oFamilyInstance, FamilySymbol oFamilySymbol, XYZ insertionPoint, XYZ transitionVector)
        {
            XYZ referenceDirection = new XYZ(0, 0, 0);
            Reference faceReference = face.Reference;
            if (faceReference == null)
                oFamilyInstance = _uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(face, insertionPoint, referenceDirection, oFamilySymbol);
            else
                oFamilyInstance = _uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(faceReference, insertionPoint, referenceDirection, oFamilySymbol);

            _uiApp.ActiveUIDocument.Document.Regenerate();
            return oFamilyInstance;
        }

        /// <summary>
        /// Turns a rectangular opening about its own face normal (facing × hand). It uses the
        /// stored WidthVector, or HeightVector when there is no width vector. The angle is measured
        /// from the hand (or facing) orientation to that vector on the plane of the normal.
        /// Example: a width vector 90° from the hand orientation rotates the opening by π/2. Angles
        /// of 0.0001 rad or less are skipped, and any exception leaves the opening as placed.
        /// </summary>
        private void CorrectRotationForOpeningIfNeeded(Element beam, FamilyInstance oFamilyInstance, PelreLiaElementPair oElementPair)
        {
            try
            {
                if (oElementPair.Main.WidthVector != null || oElementPair.Main.HeightVector != null)
                {
                    XYZ location = (oFamilyInstance.Location as LocationPoint).Point;
                    XYZ handOrientation = oFamilyInstance.HandOrientation;
                    XYZ facingOrientation = oFamilyInstance.FacingOrientation;
                    XYZ rotationNormal = facingOrientation.CrossProduct(handOrientation);
                    // The rotation axis is a bound line starting at the opening's location and
                    // extending 3 units along the rotation normal.
                    XYZ axisEndPoint = rotationNormal * 3 + location;

                    double angle = 0;
                    bool hasVector = false;
                    if (oElementPair.Main.WidthVector != null)
                    {
                        angle = handOrientation.AngleOnPlaneTo(oElementPair.Main.WidthVector.GetXYZ().Normalize(), rotationNormal);
                        hasVector = true;
                    }
                    else if (oElementPair.Main.HeightVector != null)
                    {
                        angle = facingOrientation.AngleOnPlaneTo(oElementPair.Main.HeightVector.GetXYZ().Normalize(), rotationNormal);
                        hasVector = true;
                    }

                    if (hasVector && angle > 0.0001)
                    {
                        Line rotationAxis = LineUtils.NewLineBound(location, axisEndPoint);
                        ElementTransformUtils.RotateElement(_uiApp.ActiveUIDocument.Document, oFamilyInstance.Id, rotationAxis, angle);
                        _uiApp.ActiveUIDocument.Document.Regenerate();
                    }
                }
            }
            catch
            {
            }
        }

        private XYZ GetBeamLocationLineVector(Element beam)
        {
            Line beamLine = OpeningsCommon.GetLocationCurveForBeam(beam);
            return VectorUtils.GetVectorOfCurve(beamLine);
        }

        /// <summary>
        /// Writes the opening's size parameters from the shared fields and records the values in
        /// InsertedDimentions. Depth is set to the computed thickness. Every shared field is reset
        /// at the end, so this must be the last step that reads them.
        /// </summary>
        private void SetOpeningDimmensions(List<XYZ> l, List<Tuple<Face, Transform>> lFace, PelreLiaElementPair oElementPair, FamilyInstance oFamilyInstance)
        {
            switch (oElementPair.Main.CurrentElementForm)
            {
                case CORvtCutElementForm.PlanarFace:
                {
                    // A round element cut by a rectangular opening uses the height half for both
                    // directions, making the base opening square.
                    if (oElementPair.Main.ElementForm == CORvtCutElementForm.CylindricalFace)
                        _object_width = _object_height;

                    // The half sizes grow with the slant. Example: width half 0.25,
                    // _horizontal_delta 2 and thickness 1 give a projection of 0.5 and a half
                    // width of √(0.0625 + 0.25) ≈ 0.559. The stored width is then 2 × 0.559 + 2 ≈
                    // 3.118.
                    double widthProjection = _object_width * _horizontal_delta / _wallThickness;
                    double halfWidth = Math.Sqrt(Math.Pow(_object_width, 2) + Math.Pow(widthProjection, 2));
                    double halfHeight = 0;
                    // The height follows the same rule with _vertical_d. Without vertical slope
                    // (0.001 or less) the half height is left as it is.
                    double heightProjection = _object_height * _vertical_d / _wallThickness;
                    if (_vertical_d > 0.001)
                        halfHeight = Math.Sqrt(Math.Pow(_object_height, 2) + Math.Pow(heightProjection, 2));
                    else
                        halfHeight = _object_height;

                    Parameter cutOffsetParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_CutOffset);
                    if (cutOffsetParameter != null && cutOffsetParameter.StorageType == StorageType.Double)
                        cutOffsetParameter.Set(oElementPair.Main.Offset);

                    Parameter widthParameter = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.b_ParameterName);
                    if (widthParameter != null && widthParameter.StorageType == StorageType.Double)
                    {
                        double openingWidth = halfWidth * 2 + _horizontal_delta;
                        widthParameter.Set(openingWidth);
                        if (oElementPair.Main.InsertedDimentions == null)
                            oElementPair.Main.InsertedDimentions = new PelreLiaOpeningDimentions();
                        oElementPair.Main.InsertedDimentions.Dim2 = openingWidth;
                    }

                    Parameter heightParameter = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.h_ParameterName);
                    if (heightParameter != null && heightParameter.StorageType == StorageType.Double)
                    {
                        double openingHeight = halfHeight * 2 + _vertical_d;
                        heightParameter.Set(openingHeight);
                        if (oElementPair.Main.InsertedDimentions == null)
                            oElementPair.Main.InsertedDimentions = new PelreLiaOpeningDimentions();
                        oElementPair.Main.InsertedDimentions.Dim1 = openingHeight;
                    }

                    Parameter depthParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_Depth);
                    if (depthParameter != null)
                        depthParameter.Set(_wallThickness);
                    break;
                }
                case CORvtCutElementForm.CylindricalFace:
                {
                    double recalculatedWidth, recalculatedHeight;
                    // For a round opening, OpeningsCommon.GetWHRecalculated gives the
                    // slant-adjusted width and height. The diameter is then derived from them
                    // below.
                    OpeningsCommon.GetWHRecalculated(_object_width, _object_height, _horizontal_delta, _vertical_d, _wallThickness, out recalculatedWidth, out recalculatedHeight);

                    Parameter cutOffsetParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_CutOffset);
                    if (cutOffsetParameter != null && cutOffsetParameter.StorageType == StorageType.Double)
                        cutOffsetParameter.Set(oElementPair.Main.Offset);

                    Parameter diameterParameter = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.D_ParameterName);
                    if (diameterParameter != null && diameterParameter.StorageType == StorageType.Double)
                    {
                        double diameter;
                        // A rectangular element is enclosed by the circle around its offset
                        // rectangle, minus the offset again. Example: 0.4 × 0.3 with offset 0.05
                        // gives √(0.5² + 0.4²) ≈ 0.640, then 0.640 − 0.1 = 0.540. A round element
                        // simply takes the larger of the two recalculated sizes.
                        if (oElementPair.Main.ElementForm == CORvtCutElementForm.PlanarFace)
                        {
                            diameter = Math.Sqrt(Math.Pow(recalculatedWidth + oElementPair.Main.Offset * 2, 2) +
                                                 Math.Pow(recalculatedHeight + oElementPair.Main.Offset * 2, 2));
                            diameter -= oElementPair.Main.Offset * 2;
                        }
                        else
                            diameter = Math.Max(recalculatedWidth, recalculatedHeight);

                        diameterParameter.Set(diameter);
                        if (oElementPair.Main.InsertedDimentions == null)
                            oElementPair.Main.InsertedDimentions = new PelreLiaOpeningDimentions();
                        oElementPair.Main.InsertedDimentions.Dim1 = diameter;
                    }

                    Parameter depthParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_Depth);
                    if (depthParameter != null)
                        depthParameter.Set(_wallThickness);
                    break;
                }
            }

            // Resets the shared fields so that values from this opening are not used to size the
            // next one.
            _pointsLineLength = 0;
            _wallThickness = 0;
            _horizontal_d = 0;
            _vertical_d = 0;
            _horizontal_delta = 0;
            _object_height = 0;
            _object_width = 0;
        }

        /// <summary>
        /// Draws the edges of each face in the list into the active document through DrawUtils.
        /// </summary>
        private static void DrawFaces(UIApplication uiApp, List<Tuple<Face, XYZ>> intersectingFaces, Transform tr)
        {
            foreach (Tuple<Face, XYZ> item in intersectingFaces)
                DrawUtils.DrawFaceEadges(uiApp.ActiveUIDocument.Document, item.Item1, false, 1);
        }

        /// <summary>
        /// Keeps only the beam faces that the line crosses in exactly one point, each paired with
        /// that point. Faces with no intersection or with several are dropped.
        /// </summary>
        private static List<Tuple<Face, XYZ>> GetIntersectingFaces(Document doc, Line oLine, List<Tuple<Face, Transform>> beamFaces)
        {
            List<Tuple<Face, XYZ>> intersectingFaces = new List<Tuple<Face, XYZ>>();
            foreach (Tuple<Face, Transform> beamFace in beamFaces)
            {
                List<XYZ> intersections = IntersectionUtils.GetIntersections(doc, beamFace.Item2, oLine, beamFace.Item1);
                if (intersections != null && intersections.Count == 1)
                    intersectingFaces.Add(new Tuple<Face, XYZ>(beamFace.Item1, intersections[0]));
            }
            return intersectingFaces;
        }

        #endregion

        #region Floor, ceiling and roof openings

        /// <summary>
        /// Opens a floor, ceiling, roof or structural foundation. It intersects the stored location
        /// line with the host and needs exactly two points. It places the opening at their midpoint
        /// projected onto the chosen face, orients it up the slope, and sets the rotation
        /// parameter. Exceptions are swallowed, and the instance created so far, if any, is
        /// returned.
        /// </summary>
        private FamilyInstance AddOpeningInFloorCeilingRoof(PelreLiaElementPair oElementPair, Element oHostElement)
        {
            FamilyInstance oFamilyInstance = null;
            try
            {
                List<Face> lFace = null;
                XYZ startPoint = new XYZ(oElementPair.Main.LocationLine.X0, oElementPair.Main.LocationLine.Y0, oElementPair.Main.LocationLine.Z0);
                XYZ endPoint = new XYZ(oElementPair.Main.LocationLine.X1, oElementPair.Main.LocationLine.Y1, oElementPair.Main.LocationLine.Z1);
                Line locationLine = LineUtils.NewLine(startPoint, endPoint, true);
                List<XYZ> intersections = IntersectionUtils.FindIntersectionsMethod(locationLine, oHostElement, ref lFace, _uiApp);

                // Unless the LIGHT flag is set, a second search through FindOpeningInsertionData
                // runs when the first one returns fewer than two points.
                if (!GlobalParametersOpenings.LIGHT)
                {
                    if (intersections == null || intersections.Count == 0 || intersections.Count == 1)
                        OpeningsCommon.FindOpeningInsertionData(oHostElement, ref lFace, locationLine, ref intersections);
                }

                if (intersections.Count == 2)
                {
                    PlanarFace planarFace = lFace[0] as PlanarFace;
                    // The face normal starts as the zero vector. It comes from a planar face
                    // directly, or from a cylindrical face at UV (0,0); any other face type leaves
                    // it zero.
                    _faceNormal = new XYZ(0, 0, 0);
                    if (planarFace == null)
                    {
                        CylindricalFace cylindricalFace = lFace[0] as CylindricalFace;
                        if (cylindricalFace != null)
                            _faceNormal = cylindricalFace.ComputeNormal(new UV());
                    }
                    else
                        _faceNormal = planarFace.Normal;

                    // Example: intersections (0,0,0) and (0,0,−0.8) give the midpoint (0,0,−0.4).
                    // That point is then projected onto the first face when a projection exists.
                    XYZ insertionPoint = (intersections[0] + intersections[1]) / 2;
                    XYZ projectedPoint = ProjectionUtils.GetPointProjected(lFace[0], insertionPoint);
                    if (projectedPoint != null)
                        insertionPoint = projectedPoint;

                    // GetPointAndFaceForRoofFloor may switch to another face and move the
                    // insertion point. A planar result face also replaces the normal.
                    Face neededFace = OpeningsCommon.GetPointAndFaceForRoofFloor(lFace, intersections, ref insertionPoint);
                    if (neededFace != null && neededFace is PlanarFace)
                        _faceNormal = ((PlanarFace)neededFace).Normal;

                    FamilySymbol oFamilySymbol = null;
                    int categoryId = oHostElement.Category.Id.IntegerValue;
                    // A family symbol is looked up only for ceilings, floors, structural
                    // foundations and roofs. For any other category the method returns null
                    // without inserting anything.
                    if (categoryId == (int)BuiltInCategory.OST_Ceilings ||
                        categoryId == (int)BuiltInCategory.OST_Floors ||
                        categoryId == (int)BuiltInCategory.OST_StructuralFoundation ||
                        categoryId == (int)BuiltInCategory.OST_Roofs)
                        oFamilySymbol = COWallCutouts.GetFamilySymbolFromRvt(_uiApp, oElementPair.Main.CurrentElementForm, oHostElement, oElementPair.Main.FaceObject);

                    if (oFamilySymbol == null)
                        return null;

                    _object_height = oElementPair.Main.Dimentions.Dim1 / 2;
                    _object_width = oElementPair.Main.Dimentions.Dim2 / 2;

                    oElementPair.Main.CalculatedInsertPoint = new PelreLiaCutPoint(insertionPoint);
                    // The slope-up vector is derived from the insertion point and face normal. On
                    // sloped faces, AddOpeningFloorCeilingRoof turns the opening so that it faces
                    // this way.
                    XYZ slopeUpVector = VectorUtils.GetSlopeVector(insertionPoint, _faceNormal);
                    oFamilyInstance = AddOpeningFloorCeilingRoof(insertionPoint, intersections, oFamilySymbol, oHostElement, oElementPair.Main, lFace, neededFace, slopeUpVector);
                    ProCommon.SetRotateParameter(oElementPair, oFamilyInstance, _faceNormal, new CutOpeningDocumentManager(_uiApp));
                }
            }
            catch
            {
            }
            return oFamilyInstance;
        }

        /// <summary>
        /// Creates the floor, ceiling or roof opening and sets its size. Host thickness is read per
        /// category, with failures leaving 0. The instance is either level-based at the stored
        /// level or face-based on the chosen face. It is moved back onto the requested point if
        /// placement shifted it by more than 0.001, and then sized by shape.
        /// </summary>
        private FamilyInstance AddOpeningFloorCeilingRoof(XYZ point, List<XYZ> l, FamilySymbol oFamilySymbol, Element oHostElement, PelreLiaCutElement mainElement, List<Face> lFace, Face neededFace, XYZ slopeUpVector)
        {
            XYZ referenceDirection = new XYZ(0, 0, 0);
            FamilyInstance oFamilyInstance = null;
            double hostThickness = 0;
            int categoryId = oHostElement.Category.Id.IntegerValue;

            if (categoryId == (int)BuiltInCategory.OST_Ceilings)
            {
                try
                {
                    hostThickness = FloorUtils.GetCeilingThickness(oHostElement);
                }
                catch
                {
                }
            }
            else if (categoryId == (int)BuiltInCategory.OST_Floors || categoryId == (int)BuiltInCategory.OST_StructuralFoundation)
            {
                try
                {
                    hostThickness = FloorUtils.GetFloorThickness(oHostElement as Floor);
                }
                catch
                {
                }
            }
            else if (oHostElement is RoofBase)
                hostThickness = ParameterUtils.GetParameterValueAsDoubleNotNullable(oHostElement, BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM);

            // Level-based placement first looks for a level matching the stored elevation and
            // name, then falls back to the host's level. Elevation is point Z minus level
            // elevation; e.g. Z 12.0 on a level at 10.0 gives 2.0.
            if (!mainElement.FaceObject)
            {
                Level level = null;
                List<Level> levels = LevelUtils.GetDocumentLevels(oHostElement.Document);
                if (levels != null)
                    level = LevelUtils.GetLevelByElevation(levels, mainElement.LevelElementElevetion, mainElement.LevelName);
                if (level == null)
                    level = LevelUtils.Level(oHostElement);

                oFamilyInstance = _uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(point, oFamilySymbol, oHostElement, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (oFamilyInstance != null)
                    ParameterUtils.SetParameterValue(oFamilyInstance, BuiltInParameter.INSTANCE_ELEVATION_PARAM, point.Z - level.Elevation);
            }
            else
            {
                // The face chosen by GetPointAndFaceForRoofFloor takes precedence over the first
                // intersected face. The Face overload is used only when no reference is available.
                Reference faceReference = lFace[0].Reference;
                if (neededFace != null)
                    faceReference = neededFace.Reference;

                if (faceReference == null)
                    oFamilyInstance = _uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(lFace[0], point, referenceDirection, oFamilySymbol);
                else
                {
                    Document document = _uiApp.ActiveUIDocument.Document;
                    XYZ faceNormal = XYZ.Zero;
                    try
                    {
                        faceNormal = (neededFace as PlanarFace).Normal;
                    }
                    catch
                    {
                    }

                    // After placement and regeneration, a planar face turns the opening about its
                    // normal. The angle is the one from its facing orientation to the slope-up
                    // vector, measured on that face. Failures keep the unrotated placement.
                    oFamilyInstance = document.Create.NewFamilyInstance(faceReference, point, referenceDirection, oFamilySymbol);
                    DocumentRefreshUtils.RegenerateDocument(document);
                    try
                    {
                        if (neededFace != null && neededFace is PlanarFace && slopeUpVector != null)
                        {
                            DocumentRefreshUtils.RegenerateDocument(document);
                            Line rotationAxis = LineUtils.NewLineUnbound(point, faceNormal);
                            double angle = oFamilyInstance.FacingOrientation.AngleOnPlaneTo(slopeUpVector, faceNormal);
                            ElementTransformUtils.RotateElement(document, oFamilyInstance.Id, rotationAxis, angle);
                        }
                    }
                    catch
                    {
                    }
                }
            }

            _uiApp.ActiveUIDocument.Document.Regenerate();

            // Face placement can move the instance away from the requested point. Any shift larger
            // than 0.001 is undone by moving the instance back by the difference.
            if (oFamilyInstance.Location != null && oFamilyInstance.Location is LocationPoint)
            {
                XYZ currentPoint = (oFamilyInstance.Location as LocationPoint).Point;
                if (currentPoint.DistanceTo(point) > 0.001)
                    ElementTransformUtils.MoveElement(_uiApp.ActiveUIDocument.Document, oFamilyInstance.Id, point - currentPoint);
            }

            switch (mainElement.CurrentElementForm)
            {
                case CORvtCutElementForm.PlanarFace:
                {
                    if (mainElement.ElementForm == CORvtCutElementForm.CylindricalFace)
                        _object_width = _object_height;

                    Parameter cutOffsetParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_CutOffset);
                    if (cutOffsetParameter != null && cutOffsetParameter.StorageType == StorageType.Double)
                        cutOffsetParameter.Set(mainElement.Offset);

                    Parameter widthParameter = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.b_ParameterName);
                    if (widthParameter != null && widthParameter.StorageType == StorageType.Double)
                    {
                        // Rectangular size is twice each half size plus _horizontal_delta; e.g.
                        // Dim2 0.6 gives a width of 0.6 + _horizontal_delta. No slant is computed
                        // on this path, so the added term is whatever the shared field holds.
                        double openingWidth = _object_width * 2 + _horizontal_delta;
                        widthParameter.Set(openingWidth);
                        if (mainElement.InsertedDimentions == null)
                            mainElement.InsertedDimentions = new PelreLiaOpeningDimentions();
                        mainElement.InsertedDimentions.Dim2 = openingWidth;
                    }

                    Parameter heightParameter = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.h_ParameterName);
                    if (heightParameter != null && heightParameter.StorageType == StorageType.Double)
                    {
                        double openingHeight = _object_height * 2 + _horizontal_delta;
                        heightParameter.Set(openingHeight);
                        if (mainElement.InsertedDimentions == null)
                            mainElement.InsertedDimentions = new PelreLiaOpeningDimentions();
                        mainElement.InsertedDimentions.Dim1 = openingHeight;
                    }

                    // For rectangular openings, depth is set to the host thickness only for
                    // floors, ceilings and roofs, not for structural foundations.
                    if (categoryId == (int)BuiltInCategory.OST_Floors ||
                        categoryId == (int)BuiltInCategory.OST_Ceilings ||
                        categoryId == (int)BuiltInCategory.OST_Roofs)
                    {
                        Parameter depthParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_Depth);
                        if (depthParameter != null)
                            depthParameter.Set(hostThickness);
                    }
                    break;
                }
                case CORvtCutElementForm.CylindricalFace:
                {
                    Parameter cutOffsetParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_CutOffset);
                    if (cutOffsetParameter != null && cutOffsetParameter.StorageType == StorageType.Double)
                        cutOffsetParameter.Set(mainElement.Offset);

                    Parameter diameterParameter = ParameterUtils.GetParameter(oFamilyInstance, GlobalParametersOpenings.D_ParameterName);
                    if (diameterParameter != null)
                    {
                        if (diameterParameter.StorageType == StorageType.Double)
                        {
                            double diameter;
                            // A round opening for a rectangular element uses the enclosing circle
                            // of the offset rectangle, minus twice the offset. Example: Dim1 0.3,
                            // Dim2 0.4, offset 0.05 gives √(0.4² + 0.5²) ≈ 0.640, then 0.640 − 0.1
                            // = 0.540. A round element keeps Dim1 as the diameter.
                            if (mainElement.ElementForm == CORvtCutElementForm.PlanarFace)
                            {
                                diameter = Math.Sqrt(Math.Pow(mainElement.Dimentions.Dim1 + mainElement.Offset * 2, 2) +
                                                     Math.Pow(mainElement.Dimentions.Dim2 + mainElement.Offset * 2, 2));
                                diameter -= mainElement.Offset * 2;
                            }
                            else
                                diameter = mainElement.Dimentions.Dim1;

                            diameterParameter.Set(diameter);
                            if (mainElement.InsertedDimentions == null)
                                mainElement.InsertedDimentions = new PelreLiaOpeningDimentions();
                            mainElement.InsertedDimentions.Dim1 = diameter;
                        }

                        Parameter depthParameter = ParameterUtils.GetMultiLanguageParameter(oFamilyInstance, GlobalParametersOpenings.ParameterName_Depth);
                        if (depthParameter != null)
                            depthParameter.Set(hostThickness);
                    }
                    break;
                }
            }

            return oFamilyInstance;
        }

        #endregion

        #region Wall openings

        /// <summary>
        /// Opens a wall. It intersects the stored location line with the wall, and with exactly two
        /// points computes thickness and slant into the shared fields. It then picks the family
        /// symbol and places and sizes the opening in AddOpeningWall. Fewer or more intersections
        /// return null.
        /// </summary>
        private FamilyInstance AddOpeningInWall(PelreLiaElementPair oElementPair, Element oHostElement)
        {
            FamilyInstance oFamilyInstance = null;
            List<Face> lFace = null;

            if (oElementPair.Main.LocationLine == null && oElementPair.Linked.CutPoint != null)
            {
                Wall wall = oHostElement as Wall;
                XYZ cutPoint = new XYZ(oElementPair.Linked.CutPoint.X, oElementPair.Linked.CutPoint.Y, oElementPair.Linked.CutPoint.Z);
                XYZ lineStart = cutPoint + wall.Orientation * wall.Width * 2;
                XYZ lineEnd = cutPoint - wall.Orientation * wall.Width * 2;
                if (wall != null)
                    oElementPair.Main.LocationLine = new CORvtCutLine(lineStart, lineEnd);
            }

            XYZ startPoint = new XYZ(oElementPair.Main.LocationLine.X0, oElementPair.Main.LocationLine.Y0, oElementPair.Main.LocationLine.Z0);
            XYZ endPoint = new XYZ(oElementPair.Main.LocationLine.X1, oElementPair.Main.LocationLine.Y1, oElementPair.Main.LocationLine.Z1);
            Line locationLine = LineUtils.NewLine(startPoint, endPoint, true);
            List<XYZ> intersections = IntersectionUtils.FindIntersectionsMethod(locationLine, oHostElement, ref lFace, _uiApp);

            if (!GlobalParametersOpenings.LIGHT)
            {
                if (intersections == null || intersections.Count == 0 || intersections.Count == 1)
                    OpeningsCommon.FindOpeningInsertionData(oHostElement, ref lFace, locationLine, ref intersections);
            }

            if (intersections.Count == 2)
            {
                XYZ insertionPoint = (intersections[0] + intersections[1]) / 2;
                Wall hostWall = oHostElement as Wall;
                // Thickness is the sum of the compound structure layer widths, e.g. 0.05 + 0.3 +
                // 0.05 = 0.4. Walls without a compound structure use Width instead.
                _wallThickness = 0;
                CompoundStructure compoundStructure = hostWall.WallType.GetCompoundStructure();
                if (compoundStructure == null)
                    _wallThickness = hostWall.Width;
                else
                foreach (CompoundStructureLayer layer in compoundStructure.GetLayers())
                {
                    if (layer != null)
                        _wallThickness += layer.Width;
                }

                _pointsLineLength = intersections[0].DistanceTo(intersections[1]);

                // Same slant split as for beams. Example: plan distance 1.0 through a 0.6 wall
                // gives _horizontal_delta √(1 − 0.36) = 0.8, and a Z difference of 0.3 gives
                // _vertical_d 0.3.
                XYZ firstFlatPoint = new XYZ(intersections[0].X, intersections[0].Y, 0);
                XYZ secondFlatPoint = new XYZ(intersections[1].X, intersections[1].Y, 0);
                _horizontal_d = firstFlatPoint.DistanceTo(secondFlatPoint);
                _vertical_d = Math.Abs(intersections[0].Z - intersections[1].Z);

                if (_horizontal_d - _wallThickness > 0.001)
                    _horizontal_delta = Math.Sqrt(Math.Pow(_horizontal_d, 2) - Math.Pow(_wallThickness, 2));
                else
                    _horizontal_delta = 0;

                _object_height = oElementPair.Main.Dimentions.Dim1 / 2;
                _object_width = oElementPair.Main.Dimentions.Dim2 / 2;

                // For a slanted crossing, a round element with a round opening takes its width
                // half from Dim1 as well, matching the beam path.
                if (_horizontal_delta > 0.001 || _vertical_d > 0.001)
                {
                    if (oElementPair.Main.CurrentElementForm == CORvtCutElementForm.CylindricalFace &&
                        oElementPair.Main.ElementForm == CORvtCutElementForm.CylindricalFace)
                        _object_width = oElementPair.Main.Dimentions.Dim1 / 2;
                }

                FamilySymbol oFamilySymbol = COWallCutouts.GetFamilySymbolFromRvt(_uiApp, oElementPair.Main.CurrentElementForm, oHostElement, oElementPair.Main.FaceObject);
                if (oFamilySymbol == null)
                    return null;

                oElementPair.Main.CalculatedInsertPoint = new PelreLiaCutPoint(insertionPoint);
                oFamilyInstance = AddOpeningWall(insertionPoint, intersections, oFamilySymbol, oHostElement, oElementPair.Main, lFace);
            }

            return oFamilyInstance;
        }

        /// <summary>
        /// Places the wall opening either at the stored level with an elevation offset or on the
        /// first intersected face. It regenerates, then passes the shared fields to OpeningsCommon
        /// for sizing and parameters. The shared fields are reset afterwards.
        /// </summary>
        private FamilyInstance AddOpeningWall(XYZ point, List<XYZ> l, FamilySymbol oFamilySymbol, Element oHostElement, PelreLiaCutElement mainElement, List<Face> lFace)
        {
            XYZ referenceDirection = new XYZ(0, 0, 0);
            FamilyInstance oFamilyInstance = null;

            if (!mainElement.FaceObject)
            {
                Level level = null;
                List<Level> levels = LevelUtils.GetDocumentLevels(oHostElement.Document);
                if (levels != null)
                    level = LevelUtils.GetLevelByElevation(levels, mainElement.LevelElementElevetion, mainElement.LevelName);
                if (level == null)
                    level = LevelUtils.Level(oHostElement);

                oFamilyInstance = _uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(point, oFamilySymbol, oHostElement, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (oFamilyInstance != null)
                    ParameterUtils.SetParameterValue(oFamilyInstance, BuiltInParameter.INSTANCE_ELEVATION_PARAM, point.Z - level.Elevation);
            }
            else
                oFamilyInstance = _uiApp.ActiveUIDocument.Document.Create.NewFamilyInstance(lFace[0], point, referenceDirection, oFamilySymbol);

            DocumentRefreshUtils.RegenerateDocument(_uiApp.ActiveUIDocument.Document);
            OpeningsCommon.SetOpeningDimmensionsAndParametersPro(mainElement, oFamilyInstance, _object_width, _object_height, _horizontal_delta, _vertical_d, _wallThickness);

            _pointsLineLength = 0;
            _wallThickness = 0;
            _horizontal_d = 0;
            _vertical_d = 0;
            _horizontal_delta = 0;
            _object_height = 0;
            _object_width = 0;

            return oFamilyInstance;
        }

        #endregion

        /// <summary>
        /// Replaces the openings that changed position and inserts the new ones
        /// </summary>
        /// <param name="oCut">Old and new openings of one grid row</param>
        private void AddOpenings(CO_CutOutCheck oCut)
        {
            // Replaces the openings of one grid row. Each old opening's element is deleted and its
            // record entry removed, with a failure on one entry skipping only that entry. New
            // pairs are then inserted and the record is saved. A CO_CutOutCheck exists only when
            // RefreshData loaded _PelreLia_CutOuts, so the record is not null here.
            if (oCut == null) return;

            foreach (PelreLia_CutOut oldCutOut in oCut.Old)
            {
                if (oldCutOut != null)
                {
                    try
                    {
                        Element oElement = CollectorUtils.GetElement(_uiApp.ActiveUIDocument.Document, oldCutOut.UID);
                        DocumentUtils.DeleteElement(_uiApp.ActiveUIDocument.Document, oElement);
                        _PelreLia_CutOuts.RemoveCutOut(oldCutOut.UID);
                    }
                    catch
                    {
                    }
                }
            }

            int proceededElements = 0;
            int addedElements = 0;
            foreach (PelreLiaElementPair item in oCut.New)
            {
                if (item != null)
                {
                    PelreLiaElementPair oElementPair = item;
                    AddOpening(ref oElementPair, ref proceededElements, ref addedElements);
                }
            }

            // Saving the record is part of the row's SubTransaction. A save failure shows the
            // message but does not throw, so the row's changes are still committed.
            try
            {
                _PelreLia_CutOuts.Serialize(_uiApp);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,
                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Create new openings in the model 
        /// categories to cut - Walls, floors, ceilings, roofs or structural framing
        /// </summary>
        /// <param name="oCut">Class containing the dimmensions for the cut outs</param>
        private void AddOpenings(CORvtCut oCut)
        {
            // Inserts every pair of oCut and reports added/processed; e.g. 8 pairs with 6 openings
            // created shows "6/8". An empty record is created when the project has none yet, so
            // AddOpening always has a record to append to.
            if (oCut == null) return;

            if (_PelreLia_CutOuts == null)
                _PelreLia_CutOuts = new PelreLia_CutOuts(true);

            int proceededElements = 0;
            int addedElements = 0;

            Gui.Forms.Progress.Show(true);
            Gui.Forms.Progress.SetStatus(Localization.GetString("messageProcesingFormTitle"));
            Gui.Forms.Progress.ProgressInit(oCut.Elements.Count);
            foreach (PelreLiaElementPair item in oCut.Elements)
            {
                if (item != null)
                {
                    PelreLiaElementPair oElementPair = item;

                    AddOpening(ref oElementPair, ref proceededElements, ref addedElements);

                    Gui.Forms.Progress.ProgressNext();
                }
            }
            // The record is serialized before regeneration and the report. A serialization
            // exception is shown, and the openings already created stay in the SubTransaction,
            // which the caller commits.
            try
            {
                _PelreLia_CutOuts.Serialize(_uiApp);
                Gui.Forms.Progress.Hide();

                MessageBox.Show(Localization.GetString("messageInsertOpeningsSimple") + addedElements.ToString() + "/" + proceededElements.ToString(),
                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Information);

                _uiApp.ActiveUIDocument.Document.Regenerate();
                _uiApp.ActiveUIDocument.RefreshActiveView();
            }
            catch (Exception ex)
            {
                Gui.Forms.Progress.Hide();
                MessageBox.Show(ex.Message, 
                    ConfigAppDomain.GetComponentName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Inserts one opening, choosing the method by host. Walls use the wall path. Floors,
        /// ceilings and roofs use the floor/ceiling/roof path. Structural framing and columns use
        /// the beam path. Other hosts create nothing, but every call still counts as processed.
        /// </summary>
        private void AddOpening(ref PelreLiaElementPair oElementPair, ref int proceededElements, ref int addedElements)
        {
            proceededElements++;
            Element oOpening = null;
            Element oHostElement = CollectorUtils.GetElement(_uiApp, oElementPair.Linked.Id);
            if (oHostElement is Wall)
                oOpening = AddOpeningInWall(oElementPair, oHostElement);
            else if (oHostElement is CeilingAndFloor || oHostElement is Floor)
                oOpening = AddOpeningInFloorCeilingRoof(oElementPair, oHostElement);
            else
            {
                if(oHostElement.Category != null)
                {
                    if (oHostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings || 
                        oHostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
                        oOpening = AddOpeningInFloorCeilingRoof(oElementPair, oHostElement);
                    else 
                        if (oHostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming || 
                        oHostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
                        oOpening = AddOpeningInStructuralFraming(oElementPair, oHostElement);
                }

                
            }
            if (oOpening != null)
            {
                if (oElementPair != null)
                {
                    try
                    {
                        // After a successful insert, TransformationUtils.MoveElement is called
                        // with a zero vector, and the pair's InsertPoint is set to the opening's
                        // actual location. Exceptions here are ignored, so the record entry is
                        // still added.
                        TransformationUtils.MoveElement(oOpening, XYZ.Zero, true);
                        oElementPair.Main.InsertPoint = new PelreLiaCutPoint(LocationUtils.GetLocationPointPoint(oOpening));
                    }
                    catch { }
                }
                // The record entry stores the new element's UniqueId, integer id and the pair,
                // which later lets NeedProceeding and DeleteAllOpenings find it.
                _PelreLia_CutOuts.AddCutOut(new PelreLia_CutOut(oOpening.UniqueId, oOpening.Id.IntegerValue, oElementPair));
                addedElements++;
            }
        }

        /// <summary>
        /// Inserts a new opening for the element pair and replaces the stored opening with the given uID by it
        /// </summary>
        public static void AddOpeningRemake(ref PelreLiaElementPair oElementPair, ref PelreLia_CutOuts PelreLia_CutOuts, UIApplication uiApp, string UIDForRemove)
        {
            Element oOpening = null;
            Element oHostElement = CollectorUtils.GetElement(uiApp, oElementPair.Linked.Id);
            AddOpeningsForm oForm = new AddOpeningsForm();

            oForm._uiApp = uiApp;

            if (oHostElement is Wall)
                oOpening = oForm.AddOpeningInWall(oElementPair, oHostElement);
            else if (oHostElement is CeilingAndFloor || oHostElement is Floor)
                oOpening = oForm.AddOpeningInFloorCeilingRoof(oElementPair, oHostElement);
            else
            {
                if (oHostElement.Category != null)
                {
                    if (oHostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings || 
                        oHostElement.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs)
                        oOpening = oForm.AddOpeningInFloorCeilingRoof(oElementPair, oHostElement);
                }
            }

            // The entry for UIDForRemove is removed from the record only after a new opening
            // exists, so a failed insert keeps the old entry.
            if (oOpening != null)
            {
                PelreLia_CutOuts.RemoveCutOut(UIDForRemove);
                if (oElementPair != null)
                {
                    try
                    {
                        TransformationUtils.MoveElement(oOpening, XYZ.Zero, true);
                        oElementPair.Main.InsertPoint = new PelreLiaCutPoint(LocationUtils.GetLocationPointPoint(oOpening));
                    }
                    catch { }
                }
                PelreLia_CutOuts.AddCutOut(new PelreLia_CutOut(oOpening.UniqueId, oOpening.Id.IntegerValue, oElementPair));
            }
        }

        /// <summary>
        /// Returns an unbound line parallel to oL1, through oL1's start point shifted by offset
        /// along oL4's direction. Example: oL1 from (0,0,0) to (4,0,0), oL4 pointing along +Y and
        /// offset 0.5 give a line through (0,0.5,0) along X. The ref arguments are only read.
        /// </summary>
        private Line GetOffsetUnboundLine(ref Line oL1, ref Line oL4, ref double offset)
        {
            XYZ pt = CurveUtils.GetEndPoint(oL1, 0) + (CurveUtils.GetEndPoint(oL4, 1) - CurveUtils.GetEndPoint(oL4, 0)).Normalize() * offset;

            Line lineOffset = LineUtils.NewLineUnbound(pt, (CurveUtils.GetEndPoint(oL1, 1) - CurveUtils.GetEndPoint(oL1, 0)).Normalize());

            return lineOffset;

        }

    }
}
