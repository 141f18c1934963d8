using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using TeldaNex.ElementExtentions;
using TeldaNex.ElementUtils;
using TeldaNex.Geometry;
using CutOpeningSizes = Tallenex.CyveNex.Extentions.CutOpening.CutDocumentManager;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// The crossings read from the model (or an interference report), one pair each.
    /// </summary>
    public class CORvtCut
    {
        public List<PelreLiaElementPair> Elements = new List<PelreLiaElementPair>();
        public bool isLinkedInverseDoc;

        /// <summary>The documents the pairs' elements are looked up in.</summary>
        [XmlIgnore]
        public CutOpeningDocumentManager CutDocumentsManager;

        #region Read from the model

        /// <summary>
        /// Reads each pair's cutting element from the model: its location line (or spline), width and height directions, category,
        /// shape and size; the size's thickness is the length of its run through the host. With check4Joined a joined pair gives way
        /// to the crossings it was made of; with overideElementForm the shape read also becomes the opening's shape. Pairs whose element
        /// is gone or not of a kind cut, whose host is gone, or whose line does not pass through the host (or is not upright in a
        /// floor, ceiling or roof) are left out.
        /// </summary>
        public void GetModelData(bool check4Joined, bool overideElementForm)
        {
            if (check4Joined)
            {
                Elements = Elements.SelectMany(p => p != null && CutOutComparer.IsOpeningJoined(p) ? CutOutComparer.GetLowestLevelOpenings(p) : new List<PelreLiaElementPair> { p }).ToList();
            }
            List<Element> ifcElements = null;
            Elements.RemoveAll(pair =>
            {
                Element element = pair == null ? null : CutDocumentsManager.GetPipe(pair);
                if (element == null && pair != null && pair.IsIFCElement)
                {
                    ifcElements = ifcElements ?? CutDocumentsManager.GetIfcElements();
                    element = ifcElements.FirstOrDefault(e => ParameterUtils.GetParameterValueString(e, BuiltInParameter.IFC_GUID) == pair.IFC_GUID);
                }
                return element == null || !ElementChecker.IsTypeSupported(element) || !ReadElement(pair, element, overideElementForm);
            });
        }

        private bool ReadElement(PelreLiaElementPair pair, Element element, bool overideElementForm)
        {
            PelreLiaCutElement main = pair.Main;
            main.InitCategory(element.Category.Id.IntegerValue, element.Category.Name);
            CORvtCutElementForm form;
            Curve curve = (element.Location as LocationCurve)?.Curve;
            if (ElementChecker.IsElementIFCElement(element, pair))
            {
                main.LocationLine = ToCutLine(pair.IFCElementData.LocationPoints.ToLinePositiveZ(element.Document));
                form = pair.IFCElementData.Shape;
                main.InitDimentions(pair.IFCElementData);
            }
            else
            {
                MEPCurve mepCurve = element as MEPCurve;
                if (mepCurve == null || curve == null)
                {
                    return false;
                }
                if (curve is HermiteSpline spline)
                {
                    main.HermiteSpline = new PelreLiaHermiteSpline(spline);
                }
                main.LocationLine = ToCutLine(curve);
                main.uId = element.UniqueId;
                form = ReadShapeAndSize(main, mepCurve);
                if (curve is Line)
                {
                    InsertElements.InsertElements.MepCurveWHVectors vectors = InsertElements.InsertElements.MepCurveWidthHeightVectors.GetMepCurveWHVectors(mepCurve);
                    main.WidthVector = new PelreLiaCutPoint(vectors.WidthVector);
                    main.HeightVector = new PelreLiaCutPoint(vectors.HeigthVector);
                }
            }
            if (main.ElementForm == CORvtCutElementForm.NotAvailable || overideElementForm)
            {
                main.ElementForm = form;
                if (overideElementForm)
                {
                    main.CurrentElementForm = form;
                }
            }

            Element host = CutDocumentsManager.GetHost(pair);
            Line line = main.LocationLine.GetGeometryLine(element.Document);
            if (host == null || (ElementChecker.IsHostHorizontalCategory(host) && !VectorUtils.IsVertical(line.Direction)))
            {
                return false;
            }
            List<XYZ> crossing = CommonOpening.GetCrossing(host, line);
            if (crossing.Count != 2)
            {
                return false;
            }
            main.Dimentions.Thickness = crossing[0].DistanceTo(crossing[1]);
            return true;
        }

        /// <summary>
        /// The shape of an MEP curve (round or rectangular, as its connectors are) with its size kept on main: the diameter (a
        /// pipe's outer one), or height and width.
        /// </summary>
        internal static CORvtCutElementForm ReadShapeAndSize(PelreLiaCutElement main, MEPCurve mepCurve)
        {
            if (GetShape(mepCurve) == ConnectorProfileType.Round)
            {
                double diameter = CutOpeningSizes.GetPipeOuterDiameter(mepCurve) ?? mepCurve.Diameter;
                main.InitDimentions(diameter, diameter, 0);
                return CORvtCutElementForm.Round;
            }
            main.InitDimentions(mepCurve.Height, mepCurve.Width, 0);
            return CORvtCutElementForm.Rectangular;
        }

        private static CORvtCutLine ToCutLine(Curve curve)
        {
            return new CORvtCutLine(curve.GetEndPoint(0), curve.GetEndPoint(1));
        }

        private static ConnectorProfileType GetShape(Element element)
        {
            Connector connector = (element as MEPCurve)?.ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault();
            return connector == null ? ConnectorProfileType.Invalid : connector.Shape;
        }

        /// <summary>
        /// Keeps with each pair what its cutting element carries: level, insulation and the values of the parameters read for elements
        /// (those it has a value for: a cable tray has no system, the forms show each value kept).
        /// </summary>
        public void GetModelDataForElements()
        {
            foreach (PelreLiaElementPair pair in Elements)
            {
                Element element = CutDocumentsManager.GetPipe(pair);
                if (element == null)
                {
                    continue;
                }
                if (element.Document.GetElement(element.LevelId) is Level level)
                {
                    pair.Main.LevelName = level.Name;
                    pair.Main.LevelElementElevetion = level.Elevation;
                }
                pair.Main.InsulationThickness = ParameterUtils.GetParameterValueAsDoubleNotNullable(element, BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS);
                pair.Main.InsulationType = ParameterUtils.GetParameterValueString(element, BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE);
                pair.Main.Parameters = GlobalParametersOpenings.builtinForReadElements.Select(p => new CORvtSelectedGroupParameters
                {
                    oBuiltInParameter = p, ParameterName = LabelUtils.GetLabelFor(p), ParameterValue = ParameterUtils.GetParameterValueString(element, p)
                }).Where(p => p.ParameterValue != null).ToList();
            }
        }

        /// <summary>
        /// Keeps the profile of each pair's cutting element (its connectors' shape: round, rectangular, oval; -1 without connectors).
        /// </summary>
        public void GetProfileShapesForElements()
        {
            foreach (PelreLiaElementPair pair in Elements)
            {
                Element element = CutDocumentsManager.GetPipe(pair);
                pair.Main.ProfileShape = element == null ? -1 : (int)GetShape(element);
            }
        }

        /// <summary>
        /// Sets where each pair's cutting element passes its host: the middle of its run through the host (inHostMiddle) or the
        /// point where it enters it; left unset where it does not pass through.
        /// </summary>
        public void CalculateInsertionPoints(bool inHostMiddle)
        {
            foreach (PelreLiaElementPair pair in Elements.Where(p => p.Main.LocationLine != null))
            {
                Element host = CutDocumentsManager.GetHost(pair);
                List<XYZ> crossing = host == null ? new List<XYZ>() : CommonOpening.GetCrossing(host, pair.Main.LocationLine.GetGeometryLine(host.Document));
                if (crossing.Count == 2)
                {
                    pair.Main.CalculatedInsertPoint = new PelreLiaCutPoint(inHostMiddle ? (crossing[0] + crossing[1]) / 2 : crossing[0]);
                }
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Keeps the pairs whose cutting element is of one of the categories and whose host of one of the host categories (null: any).
        /// </summary>
        public void FilterCuttingElements(List<int> cuttingCategories, List<int> hostCategories)
        {
            Elements.RemoveAll(p => (cuttingCategories != null && (p.Main.Category == null || !cuttingCategories.Contains(p.Main.Category.Id)))
                || (hostCategories != null && (p.Linked.Category == null || !hostCategories.Contains(p.Linked.Category.Id))));
        }

        /// <summary>Leaves out the pairs whose cutting element lies in a linked model.</summary>
        public void FilterOutLinkedElements()
        {
            Elements.RemoveAll(p => CutDocumentsManager.IsElementLinked(CutDocumentsManager.GetPipe(p)));
        }

        /// <summary>Leaves out the pairs whose cutting element is of one of the types named "Family: Type".</summary>
        public void FilterOutElementTypesByFamilyAndTypeName(List<string> familyAndTypeNames)
        {
            Elements.RemoveAll(p =>
            {
                ElementInfoUtils.GetFamilyAndTypeInfo(CutDocumentsManager.GetPipe(p), out _, out _, out string familyAndType, out _);
                return familyAndTypeNames.Contains(familyAndType);
            });
        }

        public void RemoveElementsByMainId(PelreLiaElementPair pair)
        {
            Elements.RemoveAll(p => p != null && p.Main.Id == pair.Main.Id);
        }

        #endregion

        #region Choose pairs

        /// <summary>
        /// Adds to cut the pairs of these whose cutting element (of the category) and host (of the category named) are those of the ids,
        /// with the cut offset, insulation and opening shape chosen.
        /// </summary>
        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId, string cutCategoryName, double offset, double insulationThickness,
            string insulationType, int hostId, int mainId, CORvtCutElementForm elementForm)
        {
            foreach (PelreLiaElementPair pair in Elements.Where(p => p != null && p.Main.Category?.Id == categoryId && p.Main.CutCategoryName == cutCategoryName
                && p.Linked.Id == hostId && p.Main.Id == mainId).ToList())
            {
                pair.Main.Offset = offset;
                pair.Main.InsulationThickness = insulationThickness;
                pair.Main.InsulationType = insulationType;
                pair.Main.CurrentElementForm = elementForm;
                cut.Elements.Add(pair);
            }
        }

        public void AddElementsByMainCategoryIdNew(ref CORvtCut cut, int categoryId, string cutCategoryName, double offset, int hostId, int mainId,
            CORvtCutElementForm elementForm, double insulationThickness)
        {
            PelreLiaElementPair first = Elements.FirstOrDefault(p => p != null && p.Main.Id == mainId && p.Linked.Id == hostId);
            AddElementsByMainCategoryIdNew(ref cut, categoryId, cutCategoryName, offset, insulationThickness, first?.Main.InsulationType, hostId, mainId, elementForm);
        }

        /// <summary>
        /// Adds to cut the pair of these with the pseudo id, with the parameters to export, the cut offset and opening shape chosen.
        /// </summary>
        public void AddReadElementsByPseudoId(ref CORvtCut cut, string pseudoUid, List<ParameterInfo> parameters, double offset, CORvtCutElementForm elementForm)
        {
            foreach (PelreLiaElementPair pair in Elements.Where(p => p != null && p.PseudoUID == pseudoUid).ToList())
            {
                pair.Main.ExportParameters = parameters;
                pair.Main.Offset = offset;
                pair.Main.CurrentElementForm = elementForm;
                cut.Elements.Add(pair);
            }
        }

        #endregion
    }
}
