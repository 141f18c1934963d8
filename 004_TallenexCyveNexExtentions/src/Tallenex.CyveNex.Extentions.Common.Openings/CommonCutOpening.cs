using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// Finds the elements of a saved cut-out: its opening and the element that cuts.
    /// </summary>
    public static class CommonCutOpening
    {
        /// <summary>The opening of the cut-out, by its unique id, in the first of the documents that holds it.</summary>
        public static Element GetOpening(PelreLia_CutOut cutOut, List<Document> documents)
        {
            return documents.Select(d => d.GetElement(cutOut.UID)).FirstOrDefault(e => e != null);
        }

        /// <summary>The opening of the cut-out in the document; with searchLinked, also in the documents linked into it.</summary>
        public static Element GetOpening(PelreLia_CutOut cutOut, Document doc, bool searchLinked)
        {
            return GetOpening(cutOut, searchLinked ? DocumentUtils.GetAllDocuments(doc, true) : new List<Document> { doc });
        }

        /// <summary>The cutting element of the pair: by unique id (or id) in the document its file name names, the first document otherwise.</summary>
        public static Element GetPipe(PelreLiaElementPair pair, List<Document> documents)
        {
            Document doc = FindDocument(pair.Main.LinkedFileName, documents);
            Element element = string.IsNullOrEmpty(pair.Main.uId) ? null : doc.GetElement(pair.Main.uId);
            return element ?? doc.GetElement(new ElementId(pair.Main.Id));
        }

        internal static Document FindDocument(string fileName, List<Document> documents)
        {
            return string.IsNullOrEmpty(fileName) ? documents[0] : documents.FirstOrDefault(d => d.Title == fileName) ?? documents[0];
        }
    }
}
