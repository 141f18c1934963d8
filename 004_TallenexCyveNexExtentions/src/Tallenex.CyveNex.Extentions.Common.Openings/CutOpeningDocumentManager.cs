using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// The documents a cut-opening job works on: the project and the models linked into it, and the elements of a pair in them.
    /// </summary>
    public class CutOpeningDocumentManager
    {
        public UIApplication uiApp;

        public CutOpeningDocumentManager(UIApplication uiApp)
        {
            this.uiApp = uiApp;
            CurrentProjectDocument = uiApp.ActiveUIDocument.Document;
            AllDocuments = DocumentUtils.GetAllDocuments(CurrentProjectDocument, true);
        }

        public Document CurrentProjectDocument { get; }

        /// <summary>The project first, then the linked models.</summary>
        public List<Document> AllDocuments { get; }

        /// <summary>The host of the pair, in the linked model its file name names or in the project.</summary>
        public Element GetHost(PelreLiaElementPair pair)
        {
            return CommonCutOpening.FindDocument(pair.Linked.LinkedFileName, AllDocuments).GetElement(new ElementId(pair.Linked.Id));
        }

        public Element GetPipe(PelreLiaElementPair pair)
        {
            return CommonCutOpening.GetPipe(pair, AllDocuments);
        }

        public Element GetOpening(PelreLia_CutOut cutOut)
        {
            return CurrentProjectDocument.GetElement(cutOut.UID);
        }

        public bool IsElementLinked(Element element)
        {
            return element.Document != CurrentProjectDocument;
        }
    }
}
