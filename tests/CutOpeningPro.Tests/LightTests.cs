/*
 * Tests three commands end to end against a model built in code. The constructor places walls, a
 * floor and a roof, plus MEP elements that cross them. ReadElements writes the crossings to a temp
 * XML file, AddOpenings reads that file back and inserts openings, and the show command edits
 * those openings, so most tests run ReadElements first. Run executes each command inside a
 * transaction. A UI timer drives every form the command opens with an action the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.ExternalCommands;
using Tallenex.CyveNex.CutOpeningPro.Forms;
using Tallenex.CyveNex.Extentions.Common.Openings;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using Xunit;
using Form = System.Windows.Forms.Form;
using GlobalParameters = Tallenex.CyveNex.CutOpeningPro.Common.GlobalParameters;

namespace CutOpeningPro.Tests
{
    /// <summary>The LIGHT edition's commands: read elements, add openings, show openings.</summary>
    public class LightTests
    {
        private readonly Document _doc = new Document();
        private readonly UIApplication _uiApp;
        private readonly Wall _wall, _wall2;
        private readonly Floor _floor;
        private readonly RoofBase _roof;
        /// <summary>
        /// A fresh temp path per instance, so tests never share the XML file; xUnit creates a new
        /// instance for each test.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        /// <summary>Two walls, a floor and a roof: pipe P1 and duct D1 through the first wall, upright pipe P2 through the floor and the roof,
        /// cable tray CT1 through the second wall, and a pipe that crosses nothing (sizes in mm).</summary>
        public LightTests()
        {
            _uiApp = new UIApplication(_doc.Application) { ActiveUIDocument = new UIDocument(_doc) };
            CompoundStructureLayer[] layers = { new CompoundStructureLayer(1.0, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) };
            Level level = new Level(_doc, 0.0) { Name = "L1" };
            _wall = new Wall(_doc, Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0)), new WallType(_doc, "W", layers), level, 8);
            _wall2 = new Wall(_doc, Line.CreateBound(new XYZ(30, 5, 0), new XYZ(30, 25, 0)), new WallType(_doc, "W2", layers), level, 8);
            _floor = new Floor(_doc, new FloorType(_doc, "F", layers), new Level(_doc, 10) { Name = "L2" }, new XYZ(0, 2, 0), new XYZ(10, 10, 0));
            _roof = new RoofBase(_doc, new RoofType(_doc, "R", new[] { new CompoundStructureLayer(1.5, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) }),
                new Level(_doc, 20) { Name = "L3" }, new XYZ(0, 2, 0), new XYZ(10, 10, 0));
            // Sizes are given in mm and divided by 304.8 to get feet, so 100 mm becomes about
            // 0.328 ft.
            new Pipe(_doc, Line.CreateBound(new XYZ(5, -3, 3), new XYZ(5, 3, 3)), 100 / 304.8);
            new Duct(_doc, Line.CreateBound(new XYZ(12, -3, 4), new XYZ(12, 3, 4)), 600 / 304.8, 300 / 304.8);
            // Runs upright from z 8 to z 23, so it passes the floor's level at 10 and the roof's
            // level at 20.
            new Pipe(_doc, Line.CreateBound(new XYZ(5, 5, 8), new XYZ(5, 5, 23)), 50 / 304.8);
            new CableTray(_doc, Line.CreateBound(new XYZ(27, 10, 3), new XYZ(33, 10, 3)), 300 / 304.8, 100 / 304.8);
            // Lies at x 40 to 45 and y 40, clear of every host, so it adds no crossing.
            new Pipe(_doc, Line.CreateBound(new XYZ(40, 40, 3), new XYZ(45, 40, 3)), 0.5);
        }

        /// <summary>Opens the file named in the file dialog (its Open button).</summary>
        private static readonly (Type, Action<Form>) OpenFile = (typeof(FileDialog), f => f.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick());

        /// <summary>
        /// Reads a private instance field by reflection. If the name is wrong, GetField returns
        /// null and the call throws a NullReferenceException.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Runs the command in a transaction, as Core does; each form it opens is driven by the action given for its type.</summary>
        private List<string> Run(Func<Result> command, out Result result, params (Type type, Action<Form> act)[] drivers)
        {
            Result r = Result.Failed;
            Exception failure = null;
            HashSet<Form> driven = new HashSet<Form>();
            // A Windows Forms timer ticks on the UI thread, so it keeps firing while a modal
            // dialog runs its own message loop inside the command.
            using (Timer timer = new Timer { Interval = 100 })
            using (Transaction transaction = new Transaction(_doc, "command"))
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !driven.Contains(f)).ToList())
                    {
                        // A FileDialog is not a Form, so the OpenFile driver is matched by the
                        // window's runtime type name instead.
                        var driver = drivers.FirstOrDefault(d => d.type.IsInstanceOfType(form) || (d.type == typeof(FileDialog) && form.GetType().Name == "DialogForm"));
                        // driven.Add returns false for a form that is already queued, so each form
                        // is driven once. A form with no matching driver gets the default tuple
                        // with a null act, so it is skipped and checked again on later ticks.
                        if (driver.act != null && driven.Add(form))
                            form.BeginInvoke(new Action(() =>
                            {
                                // BeginInvoke defers the action to the form's message loop. The
                                // first exception is kept and the form is closed so the command
                                // can return.
                                try { driver.act(form); }
                                catch (Exception ex) { failure = failure ?? ex; form.Close(); }
                            }));
                    }
                };
                timer.Start();
                // The command runs between Start and Commit, so the elements it creates are
                // committed before the assertions read them.
                transaction.Start();
                List<string> texts = Dialogs.Capture(() => r = command());
                transaction.Commit();
                result = r;
                // A driver exception is rethrown only after the commit, so a failed Assert inside
                // a form still fails the test.
                if (failure != null)
                    throw new Exception("driving " + failure.Message, failure);
                return texts;
            }
        }

        private string msg = string.Empty;

        private List<string> ReadElements(out Result result)
        {
            // Fills in the temp path and confirms, so the command writes the crossings to _file.
            return Run(() => ecReadElements.COExecute(_uiApp, ref msg, null), out result, (typeof(ReadElementsForm), f =>
            {
                ((ReadElementsForm)f).textBoxFileName.Text = _file;
                ((ReadElementsForm)f).buttonOk.PerformClick();
            }));
        }

        /// <summary>
        /// Loads the file through the form's open dialog, which the OpenFile driver answers when
        /// Browse shows it. The form's table is passed to check before anything is added, then the
        /// action clicks Add and OK.
        /// </summary>
        private List<string> AddOpenings(string file, Action<DataTable> check)
        {
            return Run(() => ecAddOpenings.COExecute(_uiApp, ref msg, null), out _,
                (typeof(AddOpeningsForm), f =>
                {
                    Field<OpenFileDialog>(f, "dOpenFile").FileName = file;
                    Field<Button>(f, "buttonBrowse").PerformClick();
                    check(Field<DataTable>(f, "_dataTable"));
                    Field<Button>(f, "buttonAddOpenings").PerformClick();
                    Field<Button>(f, "buttonOk").PerformClick();
                }),
                OpenFile);
        }

        /// <summary>The hosts of the five crossings (ids in order).</summary>
        private IEnumerable<int> Hosts => new Element[] { _wall, _wall, _floor, _roof, _wall2 }.Select(h => h.Id.IntegerValue).OrderBy(i => i);

        /// <summary>
        /// Takes every FamilyInstance in the model as an opening.
        /// </summary>
        private List<FamilyInstance> Openings()
        {
            return new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
        }

        /// <summary>
        /// Looks up the parameter by its localized name and converts its value from feet to mm, so
        /// 1.5 becomes 457.2.
        /// </summary>
        private static double Value(Element element, string name)
        {
            return element.LookupParameter(Tallenex.Mui.Localization.GetString(name)).AsDouble() * 304.8;
        }

        [Fact]
        public void Read_elements_writes_the_crossings_of_walls_floors_and_roofs_to_a_cut_outs_XML()
        {
            List<string> texts = ReadElements(out Result result);

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains(texts, t => t.EndsWith("Save completed successfully."));
            CORvtCut cut = (CORvtCut)WelvoDex.CORvtUtilities.DeserializeXml(typeof(CORvtCut), _file);
            // There are five crossings. P1 and D1 share the first wall, so its id appears twice,
            // and sorting both sides makes order irrelevant.
            Assert.Equal(Hosts, cut.Elements.Select(p => p.Linked.Id).OrderBy(i => i));
            Assert.All(cut.Elements, p => Assert.NotNull(p.Main.CalculatedInsertPoint));
        }

        [Fact]
        public void Add_openings_inserts_an_opening_at_each_crossing_of_the_XML_the_cable_trays_of_its_size_the_roofs_of_its_depth()
        {
            ReadElements(out _);
            DataTable listed = null;
            List<string> texts = AddOpenings(_file, t => listed = t);

            // The check callback sees the table before Add is clicked, and the stray pipe
            // contributes no row.
            Assert.Equal(5, listed.Rows.Count);
            Assert.Contains(texts, t => t.EndsWith("5/5"));
            List<FamilyInstance> openings = Openings();
            Assert.Equal(Hosts, openings.Select(o => o.Host.Id.IntegerValue).OrderBy(i => i));
            FamilyInstance tray = openings.Single(o => o.Host.Id.IntegerValue == _wall2.Id.IntegerValue);
            // Rounding to 6 places absorbs the error from converting 300 and 100 mm to feet and
            // back.
            Assert.Equal(new[] { 300.0, 100.0 }, new[] { "b_ParameterName", "h_ParameterName" }.Select(n => Math.Round(Value(tray, n), 6)));
            // The roof type's single layer is 1.5 ft thick, so the expected depth is 457.2 mm.
            Assert.Equal(1.5 * 304.8, Value(openings.Single(o => o.Host.Id.IntegerValue == _roof.Id.IntegerValue), GlobalParametersOpenings.ParameterName_Depth), 6);
        }

        [Fact]
        public void Add_openings_with_a_linked_model_loaded_finds_each_crossing_element_in_the_project()
        {
            ReadElements(out _);
            // The linked model is added after the XML is written, and every listed row must still
            // resolve to an Element.
            Document linked = new Document("Structure.rvt", _doc.Application);
            new RevitLinkInstance(_doc, new RevitLinkType(_doc, "Structure.rvt"), linked);
            DataTable listed = null;
            AddOpenings(_file, t => listed = t);

            Assert.All(listed.Rows.Cast<DataRow>(), r => Assert.NotNull(r[GlobalParameters.HostObject_ColumnName] as Element));
        }

        [Fact]
        public void Show_openings_lists_each_opening_with_its_own_values_and_sets_a_changed_cut_offset()
        {
            ReadElements(out _);
            AddOpenings(_file, t => { });
            DataTable shown = null;
            Run(() => ecShowOpenings.COExecute(_uiApp, ref msg, null), out Result result, (typeof(ModifyOpeningsForm), f =>
            {
                shown = Field<DataTable>(f, "_dataTable");
                // Finds the floor's opening row by its ObjectID and sets a 50 mm cut offset before
                // OK.
                shown.Rows.Cast<DataRow>().Single(r => (int)r[GlobalParameters.ObjectID_ColumnName] == _floor.Id.IntegerValue)[GlobalParameters.CutOffset_ColumnName] = 50.0;
                Field<Button>(f, "buttonOk").PerformClick();
            }));

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(5, shown.Rows.Count);
            // Each row's size must equal the calculated size string of the element in its
            // ElementID column.
            Assert.All(shown.Rows.Cast<DataRow>(), r => Assert.Equal(_doc.GetElement(new ElementId((int)r[GlobalParameters.ElementID_ColumnName]))
                .get_Parameter(BuiltInParameter.RBS_CALCULATED_SIZE).AsString(), r[GlobalParameters.Size_ColumnName]));
            Assert.Equal(50.0, Value(Openings().Single(o => o.Host.Id.IntegerValue == _floor.Id.IntegerValue), GlobalParametersOpenings.ParameterName_CutOffset), 6);
        }

        [Fact]
        public void An_XML_that_is_no_cut_outs_file_is_refused_and_nothing_is_added()
        {
            // The file is well-formed XML but not a cut-outs document.
            File.WriteAllText(_file, "<Openings/>");
            List<string> texts = Run(() => ecAddOpenings.COExecute(_uiApp, ref msg, null), out Result result,
                (typeof(AddOpeningsForm), f =>
                {
                    Field<OpenFileDialog>(f, "dOpenFile").FileName = _file;
                    Field<Button>(f, "buttonBrowse").PerformClick();
                    // Add stays disabled after this file is loaded, and Cancel then ends the
                    // command.
                    Assert.False(Field<Button>(f, "buttonAddOpenings").Enabled);
                    Field<Button>(f, "buttonCancel").PerformClick();
                }),
                OpenFile);

            Assert.Equal(Result.Cancelled, result);
            Assert.Contains(texts, t => t.EndsWith("Wrong file format. Only csv supported."));
            Assert.Empty(new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)));
        }
    }
}
