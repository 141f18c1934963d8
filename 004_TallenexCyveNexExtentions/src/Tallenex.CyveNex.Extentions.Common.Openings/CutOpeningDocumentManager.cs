using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// The elements of a pair in the documents of a cut-opening job.
    /// </summary>
    public class CutOpeningDocumentManager : CutDocumentManager
    {
        public CutOpeningDocumentManager(UIApplication uiApp) : base(uiApp)
        {
        }

        /// <summary>The host of the pair, in the linked model its file name names or in the project.</summary>
        public Element GetHost(PelreLiaElementPair pair)
        {
            return CommonCutOpening.FindDocument(pair.Linked.LinkedFileName, AllDocuments).GetElement(new ElementId(pair.Linked.Id));
        }

        public Element GetPipe(PelreLiaElementPair pair)
        {
            return CommonCutOpening.GetPipe(pair, AllDocuments);
        }

        /// <summary>The element of the id in the project; null when there is none.</summary>
        public Element GetHost(int id)
        {
            return CurrentProjectDocument.GetElement(new ElementId(id));
        }

        public Element GetPipe(int id)
        {
            return CurrentProjectDocument.GetElement(new ElementId(id));
        }

        public Element GetOpening(PelreLia_CutOut cutOut)
        {
            return CurrentProjectDocument.GetElement(cutOut.UID);
        }

        /// <summary>The elements of the cut categories in all the documents that carry an IFC GUID and no location curve.</summary>
        public List<Element> GetIfcElements()
        {
            return AllDocuments.SelectMany(d => new FilteredElementCollector(d).WhereElementIsNotElementType())
                .Where(e => ElementChecker.IsTypeSupported(e) && !(e.Location is LocationCurve)
                    && !string.IsNullOrEmpty(ParameterUtils.GetParameterValueString(e, BuiltInParameter.IFC_GUID))).ToList();
        }

        public bool IsElementLinked(Element element)
        {
            return element.Document != CurrentProjectDocument;
        }
    }
}
