// Stand-in for Autodesk Revit's API (RevitAPIUI): the UI application, the active document and its selection.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application) { Application = application; }

        public ApplicationServices.Application Application { get; }

        /// <summary>The document open in the active view; the host sets it when it opens one.</summary>
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection();
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView { get { return Document.ActiveView; } set { Document.ActiveView = value; } }
        public void RefreshActiveView() { }
        public void ShowElements(ICollection<ElementId> elementIds) { }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
        public IDictionary<string, string> JournalData { get; } = new Dictionary<string, string>();
    }

    namespace Selection
    {
        public class Selection
        {
            private List<ElementId> _ids = new List<ElementId>();

            public ICollection<ElementId> GetElementIds() { return _ids.ToList(); }
            public void SetElementIds(ICollection<ElementId> elementIds) { _ids = elementIds.ToList(); }
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class ElementSet : List<Element>
    {
        public int Size => Count;
        public bool IsEmpty => Count == 0;
        public bool Insert(Element element) { if (Contains(element)) { return false; } Add(element); return true; }
    }
}
