using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TeldaNex.ElementUtils;
using TeldaNex.Geometry;
using TeldaNex.MepUtils;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// The crossings read from the model (or an interference report), one pair each.
    /// </summary>
    public class CORvtCut
    {
        public List<PelreLiaElementPair> Elements = new List<PelreLiaElementPair>();
        public CutOpeningDocumentManager CutDocumentsManager;
        public bool isLinkedInverseDoc;

        #region Model data

        /// <summary>
        /// Keeps the pairs whose cutting element and host are found in the documents; removeIfc also drops the IFC elements,
        /// keepDuplicates keeps a crossing of the same element and host read twice.
        /// </summary>
        public void GetModelData(bool removeIfc, bool keepDuplicates)
        {
            Elements.RemoveAll(p => (removeIfc && p.IsIFCElement) || CutDocumentsManager.GetPipe(p) == null || CutDocumentsManager.GetHost(p) == null);
            if (!keepDuplicates)
            {
                Elements = Elements.GroupBy(p => p.Main.uId + ";" + p.Linked.uId).Select(g => g.First()).ToList();
            }
        }

        /// <summary>Reads each cutting element's location line.</summary>
        public void GetModelDataForElements()
        {
            foreach (PelreLiaElementPair pair in Elements)
            {
                Curve curve = LocationUtils.GetLocationCurveCurve(CutDocumentsManager.GetPipe(pair));
                pair.Main.LocationLine = curve == null ? null : new CORvtCutLine(curve.GetEndPoint(0), curve.GetEndPoint(1));
            }
        }

        /// <summary>Reads each cutting element's profile (the connector shape, as its number).</summary>
        public void GetProfileShapesForElements()
        {
            foreach (PelreLiaElementPair pair in Elements)
            {
                Connector connector = ConnectorUtils.GetBiggestConnectorByArea(ConnectorUtils.GetConnectors(CutDocumentsManager.GetPipe(pair)));
                pair.Main.ProfileShape = connector == null ? -1 : (int)connector.Shape;
            }
        }

        #endregion

        #region Filters

        /// <summary>Keeps the pairs whose cutting element is of the categories and, when given, whose host is of the host categories.</summary>
        public void FilterCuttingElements(List<int> cuttingCategories, List<int> hostCategories)
        {
            Elements.RemoveAll(p => !cuttingCategories.Contains(p.Main.Category.Id)
                || (hostCategories != null && !hostCategories.Contains(CutDocumentsManager.GetHost(p).Category.Id.IntegerValue)));
        }

        /// <summary>Drops the pairs whose cutting element lies in a linked model.</summary>
        public void FilterOutLinkedElements()
        {
            Elements.RemoveAll(p => CutDocumentsManager.IsElementLinked(CutDocumentsManager.GetPipe(p)));
        }

        /// <summary>Keeps the pairs whose host is of one of the types (as "family: type").</summary>
        public void FilterOutElementTypesByFamilyAndTypeName(List<string> familyAndTypeNames)
        {
            Elements.RemoveAll(p => !familyAndTypeNames.Contains(ElementInfoUtils.GetFamilyAndTypeName(CutDocumentsManager.GetHost(p))));
        }

        #endregion

        /// <summary>
        /// The point where each cutting element's location line crosses its host: the middle between the host's faces, or with
        /// middle off the first face crossed.
        /// </summary>
        public void CalculateInsertionPoints(bool middle)
        {
            foreach (PelreLiaElementPair pair in Elements.Where(p => p.Main.LocationLine != null))
            {
                List<Face> faces = new List<Face>();
                List<XYZ> points = new List<XYZ>();
                Line line = LineUtils.LengthenLine(pair.Main.LocationLine.GetGeometryLine(CutDocumentsManager.CurrentProjectDocument), 1000);
                CommonForPROandSimple.FindOpeningInsertionData(CutDocumentsManager.GetHost(pair), ref faces, line, ref points);
                if (points.Count == 2)
                {
                    pair.Main.CalculatedInsertPoint = new PelreLiaCutPoint(middle ? PointUtils.GetMiddlePoint(points[0], points[1]) : points[0]);
                }
            }
        }
    }
}
