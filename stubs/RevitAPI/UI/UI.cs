// Stand-in for Autodesk Revit's API (RevitAPIUI): the UI application, the active document and its selection.
// No user clicks in a model here: a pick (Selection.PickObject) is answered from the document's current selection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class UIApplication
    {
        public UIApplication(ApplicationServices.Application application) { Application = application; }

        public ApplicationServices.Application Application { get; }

        /// <summary>The document open in the active view; the host sets it when it opens one.</summary>
        public UIDocument ActiveUIDocument { get; set; }

        public AddInId ActiveAddInId { get; set; } = new AddInId(Guid.Empty);

        /// <summary>Raised when Revit is idle; the session keeps the handlers, as every UIApplication of it shares them.</summary>
        public event EventHandler<Events.IdlingEventArgs> Idling
        {
            add { Application.IdlingHandlers += value; }
            remove { Application.IdlingHandlers -= value; }
        }

        public event EventHandler<Events.DialogBoxShowingEventArgs> DialogBoxShowing
        {
            add { Application.DialogBoxShowingHandlers += value; }
            remove { Application.DialogBoxShowingHandlers -= value; }
        }

        /// <summary>Stand-in only: the host says Revit is idle, and the Idling handlers run.</summary>
        public void RaiseIdling()
        {
            Application.IdlingHandlers?.Invoke(this, new Events.IdlingEventArgs());
        }

        /// <summary>Stand-in only: Revit is about to show the dialog; the answer a handler overrode it with, or 0.</summary>
        public int RaiseDialogBoxShowing(string dialogId)
        {
            Events.DialogBoxShowingEventArgs args = new Events.DialogBoxShowingEventArgs(dialogId);
            Application.DialogBoxShowingHandlers?.Invoke(this, args);
            return args.OverriddenResult;
        }
    }

    public class UIDocument
    {
        private static readonly ConditionalWeakTable<Document, Selection.Selection> Selections = new ConditionalWeakTable<Document, Selection.Selection>();

        /// <summary>Stand-in: every UIDocument of a document shares the document's one selection, as in Revit.</summary>
        public UIDocument(Document document)
        {
            Document = document;
            Selection = Selections.GetValue(document, d => new Selection.Selection(d));
        }

        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView { get { return Document.ActiveView; } set { Document.ActiveView = value; } }
        public void RefreshActiveView() { }
        public void ShowElements(ICollection<ElementId> elementIds) { }
        public void ShowElements(Element element) { }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
        public IDictionary<string, string> JournalData { get; } = new Dictionary<string, string>();
    }

    namespace Selection
    {
        public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

        public interface ISelectionFilter
        {
            bool AllowElement(Element elem);
            bool AllowReference(Reference reference, XYZ position);
        }

        public class Selection
        {
            private readonly Document _document;
            private List<ElementId> _ids = new List<ElementId>();

            internal Selection(Document document) { _document = document; }

            public ICollection<ElementId> GetElementIds() { return _ids.ToList(); }
            public void SetElementIds(ICollection<ElementId> elementIds) { _ids = elementIds.ToList(); }

            /// <summary>The selected elements (Revit's older API).</summary>
            public SelElementSet Elements
            {
                get
                {
                    SelElementSet set = new SelElementSet();
                    set.AddRange(_ids.Select(_document.GetElement).Where(e => e != null));
                    return set;
                }
            }

            /// <summary>Stand-in: the user's pick is the first selected element the filter allows; none is a cancelled pick.</summary>
            public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
            {
                Element picked = _ids.Select(_document.GetElement).FirstOrDefault(e => e != null && selectionFilter.AllowElement(e));
                return picked == null ? throw new Exceptions.OperationCanceledException(statusPrompt) : new Reference(picked);
            }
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

    public class SelElementSet : ElementSet
    {
    }
}
