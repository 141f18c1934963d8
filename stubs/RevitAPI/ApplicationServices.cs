// Stand-in for Autodesk Revit's API: the session-level application and its creation object.
using System.IO;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        private DefinitionFile _sharedParameterFile;

        public Creation.Application Create { get; } = new Creation.Application();
        public DocumentSet Documents { get; } = new DocumentSet();
        /// <summary>
        /// A settable value with a fixed default stands in for the running host's version, which
        /// Revit's Application only reports and does not let callers set.
        /// </summary>
        public string VersionNumber { get; set; } = "2022";
        public string SharedParametersFilename { get; set; } = string.Empty;

        internal System.EventHandler<UI.Events.IdlingEventArgs> IdlingHandlers;
        internal System.EventHandler<UI.Events.DialogBoxShowingEventArgs> DialogBoxShowingHandlers;

        public event System.EventHandler<DB.Events.DocumentClosingEventArgs> DocumentClosing;
        public event System.EventHandler<DB.Events.DocumentClosedEventArgs> DocumentClosed;

        /// <summary>Stand-in only: the host closes the document, raising DocumentClosing and DocumentClosed.</summary>
        public void CloseDocument(Document document)
        {
            DocumentClosing?.Invoke(this, new DB.Events.DocumentClosingEventArgs(document));
            Documents.Remove(document);
            DocumentClosed?.Invoke(this, new DB.Events.DocumentClosedEventArgs(document.GetHashCode()));
        }

        /// <summary>Opens the shared parameter file that SharedParametersFilename names; null when there is none.</summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename))
            {
                return null;
            }
            if (_sharedParameterFile == null || _sharedParameterFile.Filename != SharedParametersFilename)
            {
                _sharedParameterFile = new DefinitionFile(SharedParametersFilename);
            }
            return _sharedParameterFile;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class DocumentSet : System.Collections.Generic.List<Document>
    {
        public bool Insert(Document document) { if (Contains(document)) { return false; } Add(document); return true; }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) { return new InstanceBinding(categorySet); }
        public CategorySet NewCategorySet() { return new CategorySet(); }
        public Plane NewPlane(XYZ normal, XYZ origin) { return new Plane(normal, origin); }
    }
}
