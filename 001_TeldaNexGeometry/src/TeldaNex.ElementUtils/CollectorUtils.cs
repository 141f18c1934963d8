using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TeldaNex.ElementUtils
{
    public class CollectorUtils
    {
        #region Elements

        public static Element GetElement(Document doc, ElementId elementId)
        {
            return doc.GetElement(elementId);
        }

        public static Element GetElement(Document doc, int elementId)
        {
            return doc.GetElement(new ElementId(elementId));
        }

        public static Element GetElement(Document doc, string uniqueId)
        {
            return string.IsNullOrEmpty(uniqueId) ? null : doc.GetElement(uniqueId);
        }

        /// <summary>
        /// The element of the id in the first of the documents that holds one.
        /// </summary>
        public static Element GetElement(List<Document> documents, int elementId)
        {
            return documents.Select(d => GetElement(d, elementId)).FirstOrDefault(e => e != null);
        }

        /// <summary>
        /// The element of the id in the active document or, failing that, in one of its linked documents.
        /// </summary>
        public static Element GetElement(UIApplication uiApp, int elementId)
        {
            return GetElement(DocumentUtils.GetAllDocuments(uiApp.ActiveUIDocument.Document, true), elementId);
        }

        #endregion

        #region Types

        /// <summary>
        /// The element types of the document that pass the filter.
        /// </summary>
        public static List<Element> GetElementTypes(Document doc, ElementFilter filter)
        {
            return new FilteredElementCollector(doc).WhereElementIsElementType().WherePasses(filter).ToElements().ToList();
        }

        /// <summary>
        /// The family symbol of the given name in the family of the given name; null when there is none.
        /// </summary>
        public static FamilySymbol GetFamilySymbolBySymbolNameAndFamilyName(Document doc, string symbolName, string familyName)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.Name == symbolName && s.FamilyName == familyName);
        }

        #endregion
    }
}
