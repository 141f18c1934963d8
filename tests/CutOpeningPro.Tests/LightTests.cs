using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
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
        private readonly Wall _wall;
        private readonly Floor _floor;
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        /// <summary>A pipe through a wall and a duct through a floor.</summary>
        public LightTests()
        {
            _uiApp = new UIApplication(_doc.Application) { ActiveUIDocument = new UIDocument(_doc) };
            CompoundStructureLayer[] layers = { new CompoundStructureLayer(1.0, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) };
            _wall = new Wall(_doc, Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0)), new WallType(_doc, "W", layers), new Level(_doc, 0.0) { Name = "L1" }, 8);
            _floor = new Floor(_doc, new FloorType(_doc, "F", layers), new Level(_doc, 10) { Name = "L2" }, new XYZ(0, 2, 0), new XYZ(10, 10, 0));
            foreach (Element mep in new Element[] { new Pipe(_doc, Line.CreateBound(new XYZ(5, -3, 3), new XYZ(5, 3, 3)), 0.5), new Duct(_doc, Line.CreateBound(new XYZ(2, 5, 8), new XYZ(2, 5, 12)), 1.0, 0.5) })
            {
                foreach (BuiltInParameter p in GlobalParametersOpenings.builtinForReadElements.Where(p => mep.get_Parameter(p) == null && p != BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS))
                    mep.AddParameter(LabelUtils.GetLabelFor(p), StorageType.String, p).Set("");
            }
        }

        /// <summary>Opens the file named in the file dialog (its Open button).</summary>
        private static readonly (Type, Action<Form>) OpenFile = (typeof(FileDialog), f => f.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick());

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
            using (Timer timer = new Timer { Interval = 100 })
            using (Transaction transaction = new Transaction(_doc, "command"))
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !driven.Contains(f)).ToList())
                    {
                        var driver = drivers.FirstOrDefault(d => d.type.IsInstanceOfType(form) || (d.type == typeof(FileDialog) && form.GetType().Name == "DialogForm"));
                        if (driver.act != null && driven.Add(form))
                            form.BeginInvoke(new Action(() =>
                            {
                                try { driver.act(form); }
                                catch (Exception ex) { failure = failure ?? ex; form.Close(); }
                            }));
                    }
                };
                timer.Start();
                transaction.Start();
                List<string> texts = Dialogs.Capture(() => r = command());
                transaction.Commit();
                result = r;
                if (failure != null)
                    throw new Exception("driving " + failure.Message, failure);
                return texts;
            }
        }

        private string msg = string.Empty;

        private List<string> ReadElements(out Result result)
        {
            return Run(() => ecReadElements.COExecute(_uiApp, ref msg, null), out result, (typeof(ReadElementsForm), f =>
            {
                ((ReadElementsForm)f).textBoxFileName.Text = _file;
                ((ReadElementsForm)f).buttonOk.PerformClick();
            }));
        }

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

        [Fact]
        public void Read_elements_writes_the_crossings_of_walls_and_floors_to_a_cut_outs_XML()
        {
            List<string> texts = ReadElements(out Result result);

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains(texts, t => t.EndsWith("Save completed successfully."));
            CORvtCut cut = (CORvtCut)WelvoDex.CORvtUtilities.DeserializeXml(typeof(CORvtCut), _file);
            Assert.Equal(new[] { _wall.Id.IntegerValue, _floor.Id.IntegerValue }.OrderBy(i => i), cut.Elements.Select(p => p.Linked.Id).OrderBy(i => i));
            Assert.All(cut.Elements, p => Assert.NotNull(p.Main.CalculatedInsertPoint));
        }

        [Fact]
        public void Add_openings_inserts_the_openings_of_the_XML_in_their_hosts_and_show_openings_modifies_them()
        {
            ReadElements(out _);
            DataTable listed = null;
            List<string> texts = AddOpenings(_file, t => listed = t);

            Assert.Equal(2, listed.Rows.Count);
            Assert.Contains(texts, t => t.EndsWith("2/2"));
            List<FamilyInstance> openings = new FilteredElementCollector(_doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            Assert.Equal(new[] { _wall.Id, _floor.Id }.OrderBy(i => i.IntegerValue), openings.Select(o => o.Host.Id).OrderBy(i => i.IntegerValue));
            Assert.Equal(2, PelreLia_CutOuts.Deserialize(_doc.ProjectInformation.LookupParameter(GlobalParameters.PelreLia_Openings_ParameterName)).CutOuts.Count);

            DataTable shown = null;
            Run(() => ecShowOpenings.COExecute(_uiApp, ref msg, null), out Result result, (typeof(ModifyOpeningsForm), f =>
            {
                shown = Field<DataTable>(f, "_dataTable");
                shown.Rows[0][GlobalParameters.CutOffset_ColumnName] = 50.0;
                Field<Button>(f, "buttonOk").PerformClick();
            }));

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(2, shown.Rows.Count);
            FamilyInstance changed = openings.Single(o => o.Host.Id.IntegerValue == (int)shown.Rows[0][GlobalParameters.ObjectID_ColumnName]);
            Assert.Equal(50.0 / 304.8, changed.LookupParameter(Tallenex.Mui.Localization.GetString(GlobalParametersOpenings.ParameterName_CutOffset)).AsDouble(), 9);
        }

        [Fact]
        public void An_XML_that_is_no_cut_outs_file_is_refused_and_nothing_is_added()
        {
            File.WriteAllText(_file, "<Openings/>");
            List<string> texts = Run(() => ecAddOpenings.COExecute(_uiApp, ref msg, null), out Result result,
                (typeof(AddOpeningsForm), f =>
                {
                    Field<OpenFileDialog>(f, "dOpenFile").FileName = _file;
                    Field<Button>(f, "buttonBrowse").PerformClick();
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
