/*
 * Tests the fire damper workflow on a model built for each test: a wall of type EI 90, a duct
 * crossing it at x 5, and a rectangular damper type whose family has two connector elements. The
 * mapping from wall types to damper types is either made through the mapping form or written
 * directly by SaveMapping. A WinForms timer drives the form: once it shows, the timer edits its
 * grid and clicks OK. InsertAndRecord places a damper and records it. The update tests then move
 * the wall or delete elements, and check what the manager reports and what it changes. Document
 * changes run inside transactions through InTransaction.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.DucktMapping;
using Tallenex.CyveNex.CutOpeningPro.DucktMapping.Forms;
using Tallenex.CyveNex.CutOpeningPro.Forms;
using Tallenex.CyveNex.Extentions;
using Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using Tallenex.CyveNex.Extentions.Common.Openings;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using Tallenex.CyveNex.Extentions.Common.Persistence;
using Tallenex.CyveNex.Extentions.MappingUtilities;
using Tallenex.CyveNex.Extentions.MappingUtilities.Persistance;
using TeldaNex.ElementExtentions;
using TeldaNex.MepUtils;
using Xunit;
using Utilities = Tallenex.CyveNex.Extentions.Common.Utilities;
using GlobalParameters = Tallenex.CyveNex.CutOpeningPro.Common.GlobalParameters;

namespace CutOpeningPro.Tests
{
    public class FireDamperTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own document, wall,
        /// duct and damper type.
        /// </summary>
        private readonly Document _doc = new Document();
        private readonly UIApplication _uiApp;
        private readonly Wall _wall;
        private readonly Duct _duct;
        private readonly FamilySymbol _damper;

        /// <summary>A fire-rated wall along X, 1 ft thick, a 1 x 0.5 ft duct crossing it along Y, and a rectangular damper type 1 ft long.</summary>
        public FireDamperTests()
        {
            _uiApp = new UIApplication(_doc.Application) { ActiveUIDocument = new UIDocument(_doc) };
            _wall = NewWall("EI 90", XYZ.Zero);
            // The duct runs from y -10 to 10 at x 5, z 3, so it crosses the wall's line at y 0.
            _duct = new Duct(_doc, Line.CreateBound(new XYZ(5, -10, 3), new XYZ(5, 10, 3)), 1.0, 0.5);
            _damper = LoadDamperType("Fire Damper", "Rectangular", ConnectorProfileType.Rectangular);
        }

        private Wall NewWall(string type, XYZ start)
        {
            // Each wall type has one structural layer of thickness 1. The wall runs 20 along X
            // from start, 10 high, on a level at elevation 0.
            WallType wallType = new WallType(_doc, type, new[] { new CompoundStructureLayer(1.0, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) });
            return new Wall(_doc, Line.CreateBound(start, start + new XYZ(20, 0, 0)), wallType, new Level(_doc, 0.0), 10);
        }

        /// <summary>A damper type of a family loaded from its family document, whose two connector elements of the shape stand 1 ft apart.</summary>
        private FamilySymbol LoadDamperType(string family, string type, ConnectorProfileType shape)
        {
            Document familyDocument = new Document(family) { IsFamilyDocument = true };
            // The connectors at x -0.5 and 0.5 make the family 1 long, and their shape is the
            // shape the type is grouped under. The symbol goes into the duct accessory category.
            new ConnectorElement(familyDocument, new XYZ(-0.5, 0, 0), shape, 0.8, 0.8);
            new ConnectorElement(familyDocument, new XYZ(0.5, 0, 0), shape, 0.8, 0.8);
            return new FamilySymbol(_doc, new Family(_doc, familyDocument) { Name = family }) { Name = type, Category = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_DuctAccessory) };
        }

        private static void InTransaction(Document doc, System.Action action)
        {
            // If the action throws, Commit is skipped and the transaction is disposed without
            // being committed.
            using (Transaction transaction = new Transaction(doc, "test"))
            {
                transaction.Start();
                action();
                transaction.Commit();
            }
        }

        /// <summary>Runs the action while a timer works the mapping form (once it shows) and clicks its OK.</summary>
        private static void OnMappingForm(System.Action<DataGridView> work, System.Action action)
        {
            // The timer ticks on the UI thread while action shows the modal form, polling every 50
            // ms for a visible form named MappingForm. It stops itself first, so the form is
            // worked only once.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "MappingForm" && f.Visible);
                    if (form != null)
                    {
                        timer.Stop();
                        // The form's BidBrowser grid goes to work, and clicking OK then ends the
                        // modal call inside action.
                        work(form.Controls.OfType<Tallenex.CyveNex.Extentions.Common.Controls.BidBrowser>().Single().dataGridView);
                        form.Controls.Find("buttonOK", true).OfType<Button>().Single().PerformClick();
                    }
                };
                timer.Start();
                action();
            }
        }

        [Fact]
        public void Map_types_lists_the_host_types_against_the_damper_types_by_the_shape_of_their_families_and_keeps_the_mapping_in_the_document()
        {
            // A second, round damper type adds a second shape. Reflection reaches Core's
            // non-public static GroupDampersByShape, which groups the damper types by shape.
            LoadDamperType("Fire Damper Round", "Round", ConnectorProfileType.Round);
            // Core's map types groups the damper types by shape (GroupDampersByShape, behind the licence gate in Core)
            var dampers = (Dictionary<ConnectorProfileType, List<ElementInfoCS>>)typeof(GlobalParameters).Assembly.GetType("Tallenex.CyveNex.CutOpeningPro.Core")
                .GetMethod("GroupDampersByShape", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { _doc, DamperUtils.GetDamperElementTypes(_doc) });
            // Only walls are a predefined category, so the grid lists one row, the EI 90 wall
            // type. Each shape group becomes a column of MappingElementInfo whose choices are that
            // shape's damper types.
            MappingManager manager = new MappingManager(_uiApp)
            {
                Mapping_SchemaName = GlobalParametersOpenings.Mapping_SchemaName, Mapping_FieldName = GlobalParametersOpenings.Mapping_FieldName,
                Mapping_Documentation = GlobalParametersOpenings.Mapping_Documentation, Mapping_Persistance_GUID = GlobalParametersOpenings.Mapping_Persistance_GUID,
                AllElements = ElementInfoCS.ConvertElementsToElementInfoCSList(_doc, ElementTypeCollector.GetElementTypesOfPredefinedCategoriesFromAllDocuments(_doc), true),
                AllDocuments = new List<Document> { _doc }, PredefinedCategories = new HashSet<int> { (int)BuiltInCategory.OST_Walls },
                File_SelectedParametersFile = "DamperMappingTest.xml", DefaultParameterColumns = new List<ParameterInfo>(),
                DefaulGroupingFields = new List<string> { "Category", "Family", "Type" },
                mappingColumnData = dampers.Select(g => new MappingColumnData(new DataColumn(g.Key.ToString(), typeof(MappingElementInfo)), MappingElementInfo.CreateMappingElementsInfo(g.Value))).ToList()
            };
            // header collects, in one array: the sorted column names, then the choices of the
            // Rectangular and Round combo columns, then each row's family and type.
            string[] header = null;
            DialogResult result = DialogResult.None;
            using (Transaction transaction = new Transaction(_doc, "map"))
            {
                // ShowMappingForm runs inside a started transaction that is committed afterwards.
                // The mapping is then read back from the document.
                transaction.Start();
                OnMappingForm(grid =>
                {
                    header = grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).OrderBy(n => n).Concat(new[] { "Rectangular", "Round" }.SelectMany(n => ((DataGridViewComboBoxColumn)grid.Columns[n]).Items.Cast<string>()))
                        .Concat(grid.Rows.Cast<DataGridViewRow>().SelectMany(r => new[] { (string)r.Cells["Family"].Value, (string)r.Cells["Type"].Value })).ToArray();
                    grid.Rows[0].Cells["Rectangular"].Value = "Fire Damper: Rectangular";
                    grid.Rows[0].Cells["Round"].Value = "Fire Damper Round: Round";
                }, () => result = manager.ShowMappingForm("Map"));
                transaction.Commit();
            }
            Assert.Equal(DialogResult.OK, result);
            // Each combo column's choices are an empty entry followed by its single damper type,
            // and the one row is Basic Wall / EI 90.
            Assert.Equal(new[] { "Category", "Family", "Rectangular", "Round", "Type", "", "Fire Damper: Rectangular", "", "Fire Damper Round: Round", "Basic Wall", "EI 90" }, header);
            // The saved mapping has one wall entry mapped to both damper types, each with its
            // shape stored as an int. The expected pairs are ordered by that int, as is the actual
            // list.
            MappingElementInfo saved = MappingProjectInfoPersistance.InitIfExists(_doc, GlobalParametersOpenings.Mapping_SchemaName, GlobalParametersOpenings.Mapping_FieldName,
                GlobalParametersOpenings.Mapping_Documentation, GlobalParametersOpenings.Mapping_Persistance_GUID).GetMappingInfo().MappingElementsInfo.Single();
            Assert.Equal("Basic Wall: EI 90", saved.FamilyAndType);
            Assert.Equal(new[] { ("Fire Damper Round: Round", (int)ConnectorProfileType.Round), ("Fire Damper: Rectangular", (int)ConnectorProfileType.Rectangular) },
                saved.mappedTo.Select(m => (m.FamilyAndType, m.connectorProfileType)).OrderBy(m => m.connectorProfileType));

            object shown = null;
            // Showing the form a second time fills the Rectangular cell from the saved mapping.
            InTransaction(_doc, () => OnMappingForm(grid => shown = grid.Rows[0].Cells["Rectangular"].Value, () => manager.ShowMappingForm("Map")));
            Assert.Equal("Fire Damper: Rectangular", shown);
        }

        /// <summary>Saves the mapping of the wall types to the rectangular damper type (its shape read from its family, as the map types does).</summary>
        private void SaveMapping()
        {
            // The stored mapping links only Basic Wall: EI 90 to Fire Damper: Rectangular.
            int shape = (int)ConnectorUtils.GetShape(_damper);
            InTransaction(_doc, () => MappingProjectInfoPersistance.InitPersistance(_doc, GlobalParametersOpenings.Mapping_SchemaName, GlobalParametersOpenings.Mapping_FieldName,
                GlobalParametersOpenings.Mapping_Documentation, GlobalParametersOpenings.Mapping_Persistance_GUID).SetMappingInfo(new MappingInfo { MappingElementsInfo = {
                    new MappingElementInfo { Family = "Basic Wall", Type = "EI 90", mappedTo = { new MappingElementInfo { Family = "Fire Damper", Type = "Rectangular", connectorProfileType = shape } } } } }));
        }

        /// <summary>Inserts the damper where the duct (the fixture's, at x = 5) crosses the wall (the fixture's) and records it, as the insertion does with a mapping saved.</summary>
        private FamilyInstance InsertAndRecord(Duct duct = null, double x = 5, Wall wall = null)
        {
            FamilyInstance damper = null;
            SaveMapping();
            wall = wall ?? _wall;
            // The point takes its y from the wall's start point, so a wall placed at y 20 gets its
            // damper on its own line, at z 3.
            XYZ origin = ((LocationCurve)wall.Location).Curve.GetEndPoint(0), at = new XYZ(x, origin.Y, 3);
            InTransaction(_doc, () =>
            {
                MEPCurve split = null;
                damper = Utilities.InsertAccesory(_doc, _damper, at, duct ?? _duct, ref split);
                // The damper records are created when none exist yet. Each damper is keyed by its
                // unique ID and stored with its wall, duct, insert point and the wall's start as
                // hostOrigin. The update test expects hostOrigin to follow a moved wall.
                DampersProjectInfoPersistence records = DampersProjectInfoPersistence.InitIfExists(_doc) ?? DampersProjectInfoPersistence.Init(_doc, true);
                records.SetDamperInfo(damper.UniqueId, new DamperInfo(damper, wall, duct ?? _duct, new PelreLiaCutPoint(at)) { hostOrigin = new PelreLiaCutPoint(origin) });
                records.Serialize(false);
            });
            return damper;
        }

        [Fact]
        public void Insert_reads_the_interference_report_and_puts_the_mapped_damper_in_the_duct_at_the_crossing_splits_and_joins_the_duct_and_records_it()
        {
            string report = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".html");
            // A minimal HTML interference table that names the duct and the wall by their integer
            // IDs. It is written to a temp file and deleted after the run.
            File.WriteAllText(report, "<html><head><title>Interference Report</title></head><body><table><tr><td></td><td><b>A</b></td><td><b>B</b></td></tr>"
                + $"<tr><td>1</td><td>Ducts : Rectangular Duct : Default : id {_duct.Id.IntegerValue}</td><td>Walls : Basic Wall : EI 90 : id {_wall.Id.IntegerValue}</td></tr>"
                + "<tr><td>End of Report</td></tr></table></body></html>");
            Result result = Result.Failed;
            List<string> texts = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible);
                    if (dialog != null)
                    {
                        timer.Stop();
                        // Once a visible DialogForm appears, typing the report path and clicking
                        // Open are posted with BeginInvoke, so they run after the current tick
                        // returns.
                        dialog.BeginInvoke(new System.Action(() =>
                        {
                            dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = report;
                            dialog.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
                        }));
                    }
                };
                timer.Start();
                // A mapping is saved first. Insertion then runs inside a transaction and is
                // expected to raise no dialogs.
                SaveMapping();
                InTransaction(_doc, () => texts = Dialogs.Capture(() => result = new FireDamperManager(_uiApp).InsertDuctAccesories()));
            }
            File.Delete(report);
            Assert.Equal(Result.Succeeded, result);
            Assert.Empty(texts);
            FamilyInstance damper = (FamilyInstance)_doc.GetElement(new ElementId(DampersProjectInfoPersistence.InitIfExists(_doc).GetAllDamperInfo().Single().damperID));
            Assert.Equal(_damper.Id, damper.Symbol.Id);
            List<Connector> ends = ConnectorUtils.GetConnectors(damper);
            // The damper's connectors are expected at y -0.5 and 0.5 around the crossing at (5, 0,
            // 3). They are 1 apart, as in the family, and take the duct's 1 x 0.5 size.
            Assert.True(ends.OrderBy(c => c.Origin.Y).Zip(new[] { new XYZ(5, -0.5, 3), new XYZ(5, 0.5, 3) }, (c, p) => c.Origin.IsAlmostEqualTo(p)).All(b => b));
            Assert.All(ends, c => Assert.Equal((1.0, 0.5), (c.Width, c.Height)));
            Duct rest = (Duct)ConnectorUtils.GetConnectedElements(ends.Single(c => c.Origin.Y > 0), (BuiltInCategory?)null).Single();
            // The 20-long duct minus the 1-long damper leaves two pieces of 9.5 each: y -10 to
            // -0.5 and y 0.5 to 10.
            Assert.All(new[] { _duct, rest }, d => Assert.Equal(9.5, ((LocationCurve)d.Location).Curve.Length, 9));
            // Both duct pieces are connected to the damper.
            Assert.Equal(new[] { _duct.Id, rest.Id }, ConnectorUtils.GetConnectedElementsByPointConnectorElement(damper).Select(p => p.element.Id).OrderBy(i => i.IntegerValue));
        }

        [Fact]
        public void Update_lists_a_damper_whose_wall_moved_and_moves_it_and_forgets_a_deleted_damper()
        {
            FamilyInstance damper = InsertAndRecord();
            // Moving the wall 2 along Y takes it off the damper, and the analysis reports a single
            // PositionChange.
            ElementTransformUtils.MoveElement(_doc, _wall.Id, new XYZ(0, 2, 0));
            FireDamperManager manager = new FireDamperManager(_uiApp);
            // The saved damper records are loaded before the analysis.
            manager.GetSavedProjectDamepersInfo();
            List<DamperInfoWithChanges> changes = null;
            InTransaction(_doc, () => changes = manager.AnalyzeInsertedFireDampers());
            Assert.Equal(ElementChangeType.PositionChange, changes.Single().ElementChangeTypeList.Single());
            Assert.True(changes.Single().ChangesExist());
            InTransaction(_doc, () =>
            {
                // UpdateDamper moves the damper to the new crossing (5, 2, 3). The record's
                // hostOrigin becomes the wall's new start (0, 2, 0) and is saved.
                manager.UpdateDamper(changes.Single());
                manager.UpdateDamperInfoPersistance(changes.Single());
                manager.SaveDamperInfoPersistance();
            });
            Assert.True(((LocationPoint)damper.Location).Point.IsAlmostEqualTo(new XYZ(5, 2, 3)));
            Assert.True(DampersProjectInfoPersistence.InitIfExists(_doc).GetAllDamperInfo().Single().hostOrigin.GetXYZ().IsAlmostEqualTo(new XYZ(0, 2, 0)));

            // After the damper itself is deleted, a fresh manager reports no changes and its
            // record is removed from the persistence.
            _doc.Delete(damper.Id);
            manager = new FireDamperManager(_uiApp);
            InTransaction(_doc, () => Assert.Empty(manager.AnalyzeInsertedFireDampers()));
            Assert.Empty(DampersProjectInfoPersistence.InitIfExists(_doc).GetAllDamperInfo());
        }

        [Fact]
        public void The_update_form_lists_the_changed_dampers_moves_the_one_whose_wall_moved_removes_the_one_whose_duct_was_deleted_and_leaves_the_unchanged_one()
        {
            // Three dampers: moved, on the fixture wall at x 5; orphan, at x 12, whose duct pieces
            // are then deleted; and unchanged, at x 8 on a second wall (type EI 60) at y 20 that
            // never moves.
            FamilyInstance moved = InsertAndRecord();
            FamilyInstance orphan = InsertAndRecord(new Duct(_doc, Line.CreateBound(new XYZ(12, -10, 3), new XYZ(12, 10, 3)), 1.0, 0.5), 12);
            FamilyInstance unchanged = InsertAndRecord(new Duct(_doc, Line.CreateBound(new XYZ(8, 10, 3), new XYZ(8, 30, 3)), 1.0, 0.5), 8, NewWall("EI 60", new XYZ(0, 20, 0)));
            ConnectorUtils.GetConnectedElementsByPointConnectorElement(orphan).ForEach(p => _doc.Delete(p.element.Id));
            ElementTransformUtils.MoveElement(_doc, _wall.Id, new XYZ(0, 2, 0));
            UpdateFireDampersModeless updater = new UpdateFireDampersModeless { uiApp = _uiApp };
            // Form tasks are queued to UpdateFireDampersModeless, and the finally block resets the
            // executor so later tests do not inherit it.
            TaskExecutor.SetModellesTaskExecutor(UpdateFireDampersModeless.EnqueueTask, "Tallenex.CyveNex.Extentions.Modeless_Task_Executor");
            try
            {
                Assert.Empty(Dialogs.Capture(() => InTransaction(_doc, () => updater.ModifyElementsModless(GlobalParameters.File_SelectedParameterDampers))));
                FormUpdateDamperMODIFY2 form = updater.modifyFormModless;
                form.Show(); // Mono's Form.Show(owner) finds no WinForms control for Revit's window (FormWrapper), so the form is shown here as the Idling handler would
                _uiApp.RaiseIdling();
                // AdditionalInfo holds one row per recorded damper, with its unique ID and change
                // type, in the order the dampers were inserted.
                Assert.Equal(new[] { (moved.UniqueId, ElementChangeType.PositionChange), (orphan.UniqueId, ElementChangeType.ConnectedElementNotFound),
                    (unchanged.UniqueId, ElementChangeType.NONE) },
                    form.elementBrowser.bidBrowser.AdditionalInfo.Rows.Cast<DataRow>().Select(r => ((string)r[0], (ElementChangeType)r[1])));

                ((DampersMenuCommandController)form.FormController).DeleteDampersFunction(form.elementBrowser._dataTable.Rows.Cast<DataRow>().Where(r => (string)r[GlobalConstantsBid.ColumnName_UNIQUE_ID] == orphan.UniqueId).ToList());
                // The orphan's rows go to the delete function. OK then applies the changes, and
                // the next Idling closes the form.
                form.buttonOK.PerformClick();
                _uiApp.RaiseIdling();
                Assert.True(form.IsDisposed);
            }
            finally
            {
                TaskExecutor.SetModellesTaskExecutor(null, "Tallenex.CyveNex.Extentions.Modeless_Task_Executor");
            }
            // The moved damper follows its wall to y 2, the unchanged one stays at (8, 20, 3), the
            // orphan is deleted, and only the other two records remain.
            Assert.True(((LocationPoint)moved.Location).Point.IsAlmostEqualTo(new XYZ(5, 2, 3)));
            Assert.True(((LocationPoint)unchanged.Location).Point.IsAlmostEqualTo(new XYZ(8, 20, 3)));
            Assert.Null(_doc.GetElement(orphan.Id));
            Assert.Equal(new[] { moved.UniqueId, unchanged.UniqueId }.OrderBy(u => u), DampersProjectInfoPersistence.InitIfExists(_doc).GetAllDamperInfo().Select(d => d.damperUID).OrderBy(u => u));
        }

        [Fact]
        public void Inserting_without_a_saved_mapping_says_so()
        {
            // result starts as Succeeded, so the Cancelled assertion shows the call itself set it.
            Result result = Result.Succeeded;
            List<string> texts = Dialogs.Capture(() => result = new FireDamperManager(_uiApp).InsertDuctAccesories());
            Assert.Equal(Result.Cancelled, result);
            // No mapping has been saved, so the single dialog text starts with the localised
            // command name, followed by the not-found message.
            Assert.StartsWith(Tallenex.Mui.Localization.GetString("commandInsertDuctAccesories") + ": Mapping elements not found", texts.Single());
        }
    }
}
