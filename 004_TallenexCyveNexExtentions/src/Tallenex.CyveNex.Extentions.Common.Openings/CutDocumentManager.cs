using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// The documents a cut-opening job works on: the project and the models linked into it.
    /// </summary>
    public class CutDocumentManager
    {
        public UIApplication uiApp;

        public CutDocumentManager(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            CurrentProjectDocument = uiApp.ActiveUIDocument.Document;
            AllDocuments = DocumentUtils.GetAllDocuments(CurrentProjectDocument, true);
        }

        public Document CurrentProjectDocument { get; }

        /// <summary>The project first, then the linked models.</summary>
        public List<Document> AllDocuments { get; }
    }
}
