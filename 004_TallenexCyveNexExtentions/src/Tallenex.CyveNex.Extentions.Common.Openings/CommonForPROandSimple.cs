using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.CyveNex.CutOpeningPro.Forms.ItemsToCut.Cifshort;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using Tallenex.CyveNex.Extentions.ExplodeWall;
using Tallenex.CyveNex.Extentions.InsertElements.InsertElements;
using TeldaNex.ElementUtils;
using TeldaNex.Geometry;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// Where an opening goes in its host and how big it is, shared by the PRO and the simple tools.
    /// </summary>
    public static class CommonForPROandSimple
    {
        #region Insertion

        /// <summary>
        /// For a line that does not cross the host's solid twice (it ends in the host or passes its edge): the points where it meets
        /// the planes of the host's two opposite faces that face it most, and those faces, in order along the line; none when a
        /// point falls outside its face (the line does not reach the host).
        /// </summary>
        public static void FindOpeningInsertionData(Element host, ref List<Face> faces, Line line, ref List<XYZ> points)
        {
            GeometryElement geometry = host.get_Geometry(new Options { ComputeReferences = true });
            if (geometry == null)
            {
                return;
            }
            List<PlanarFace> planarFaces = geometry.OfType<Solid>().SelectMany(s => s.Faces.OfType<PlanarFace>()).ToList();
            PlanarFace first = planarFaces.OrderByDescending(f => Math.Abs(f.Normal.DotProduct(line.Direction))).FirstOrDefault();
            PlanarFace second = first == null ? null : planarFaces.FirstOrDefault(f => f.Normal.DotProduct(first.Normal) < -1 + 1.0e-9);
            if (second == null || Math.Abs(first.Normal.DotProduct(line.Direction)) < 1.0e-9)
            {
                return;
            }
            List<Tuple<Face, XYZ>> hits = new[] { first, second }
                .Select(f => new Tuple<Face, XYZ>(f, IntersectionUtils.LinePlaneIntersection(new Plane(f.Normal, f.Origin), line)))
                .OrderBy(h => (h.Item2 - line.Origin).DotProduct(line.Direction)).ToList();
            if (hits.Any(h => h.Item1.Project(h.Item2) == null))
            {
                return;
            }
            faces = hits.Select(h => h.Item1).ToList();
            points = hits.Select(h => h.Item2).ToList();
        }

        /// <summary>
        /// The face whose crossing point is nearest to the point, leaving out the face ommitFace.
        /// </summary>
        public static Tuple<Face, XYZ> GetFaceNearestToPoint(XYZ point, List<Tuple<Face, XYZ>> facesWithIntersectionPoints, Face ommitFace)
        {
            return facesWithIntersectionPoints.Where(f => ommitFace == null || !NewWallInformation.IsFacesEqual(ommitFace, f.Item1))
                .OrderBy(f => f.Item2.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>
        /// The face of a floor or roof an opening is placed on: the upper of the faces crossed; point becomes the crossing on it.
        /// </summary>
        public static Face GetPointAndFaceForRoofFloor(List<Face> faces, List<XYZ> points, ref XYZ point)
        {
            int top = 0;
            for (int i = 1; i < faces.Count && i < points.Count; i++)
            {
                if (GetNormal(faces[i]).Z > GetNormal(faces[top]).Z)
                {
                    top = i;
                }
            }
            point = points[top];
            return faces[top];
        }

        private static XYZ GetNormal(Face face)
        {
            return face is PlanarFace planar ? planar.Normal : ((CylindricalFace)face).ComputeNormal(new UV());
        }

        #endregion

        #region Size

        /// <summary>
        /// The width and height of the opening for an element of half width w and half height h crossing a host of the thickness
        /// askew: each half grows by the slant of the crossing, and the opening by how far the crossing runs sideways (horizontalDelta)
        /// and up (verticalDelta) within the host.
        /// </summary>
        public static void GetWHRecalculated(double w, double h, double horizontalDelta, double verticalDelta, double thickness, out double width, out double height)
        {
            double halfWidth = Math.Sqrt(Math.Pow(w, 2) + Math.Pow(w * horizontalDelta / thickness, 2));
            double halfHeight = verticalDelta > 0.001 ? Math.Sqrt(Math.Pow(h, 2) + Math.Pow(h * verticalDelta / thickness, 2)) : h;
            width = halfWidth * 2 + horizontalDelta;
            height = halfHeight * 2 + verticalDelta;
        }

        /// <summary>
        /// Writes the cut offset, the size (width and height, or diameter) and the depth into a new opening and keeps the size inserted.
        /// </summary>
        public static void SetOpeningDimmensionsAndParametersPro(PelreLiaCutElement main, FamilyInstance opening, double w, double h, double horizontalDelta, double verticalDelta, double thickness)
        {
            if (opening == null)
            {
                return;
            }
            if (main.InsertedDimentions == null)
            {
                main.InsertedDimentions = new PelreLiaOpeningDimentions();
            }
            opening.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_CutOffset).SetParameterValue(main.Offset);
            if (main.CurrentElementForm == CORvtCutElementForm.Rectangular)
            {
                GetWHRecalculated(main.ElementForm == CORvtCutElementForm.Round ? h : w, h, horizontalDelta, verticalDelta, thickness, out double width, out double height);
                if (opening.SetParameterValue(GlobalParametersOpenings.b_ParameterName, width))
                {
                    main.InsertedDimentions.Dim2 = width;
                }
                if (opening.SetParameterValue(GlobalParametersOpenings.h_ParameterName, height))
                {
                    main.InsertedDimentions.Dim1 = height;
                }
            }
            else if (main.CurrentElementForm == CORvtCutElementForm.Round)
            {
                GetWHRecalculated(w, h, horizontalDelta, verticalDelta, thickness, out double width, out double height);
                double offsets = main.Offset * 2;
                double diameter = main.ElementForm == CORvtCutElementForm.Rectangular
                    ? Math.Sqrt(Math.Pow(height + offsets, 2) + Math.Pow(width + offsets, 2)) - offsets
                    : Math.Max(width, height);
                if (opening.SetParameterValue(GlobalParametersOpenings.D_ParameterName, diameter))
                {
                    main.InsertedDimentions.Dim1 = diameter;
                }
            }
            opening.GetMultiLanguageParameter(GlobalParametersOpenings.ParameterName_Depth).SetParameterValue(thickness);
        }

        #endregion

        #region Rotation

        /// <summary>
        /// The angle to turn the opening about its facing so that its width runs along widthVector.
        /// </summary>
        public static double GetFamilyRotateAngle(XYZ widthVector, FamilyInstance opening)
        {
            return opening.HandOrientation.AngleOnPlaneTo(widthVector, opening.FacingOrientation);
        }

        public static double GetFamilyRotateAngle(MepCurveWHVectors vectors, FamilyInstance opening)
        {
            return GetFamilyRotateAngle(vectors.WidthVector, opening);
        }

        #endregion

        #region Beams

        public static Line GetLocationCurveForBeam(Element beam)
        {
            return LocationUtils.GetLocationCurveCurve(beam) as Line;
        }

        public static bool CheckLocationLineColinearityWithBeamLocationLine(Line line, Element beam)
        {
            return BeamUtils.CheckLocationLineColinearityWithBeamLocationLine(line, beam);
        }

        public static void GetOuterIntersectionDataFromBeam(UIApplication uiApp, Element beam, Line line, ref List<XYZ> points, ref List<Tuple<Face, Transform>> facesWithTransform)
        {
            BeamUtils.GetOuterIntersectionDataFromBeam(uiApp, beam, line, ref points, ref facesWithTransform);
        }

        #endregion

        #region Read elements

        /// <summary>
        /// Leaves out of the crossings read the ones listed twice and those whose cutting element is not of a kind cut or whose host
        /// is not of a category cut (in the documents); excludedElementsFound tells whether any of the latter were left out.
        /// </summary>
        public static void CleanCutElementsFromDublicatesAndNotSupportedElements(CORvtCut cut, List<Document> documents, ref bool excludedElementsFound)
        {
            List<PelreLiaElementPair> kept = new List<PelreLiaElementPair>();
            foreach (PelreLiaElementPair pair in cut.Elements.Where(p => p != null))
            {
                Element host = CommonCutOpening.FindDocument(pair.Linked.LinkedFileName, documents).GetElement(new ElementId(pair.Linked.Id));
                if (!ElementChecker.IsTypeSupported(CommonCutOpening.GetPipe(pair, documents)) || host?.Category == null
                    || !GlobalParametersOpenings.PredefinedHostCategoriesToCut().Contains(host.Category.Id.IntegerValue))
                {
                    excludedElementsFound = true;
                }
                else if (!kept.Any(k => CutOutComparer.IsEqual(k, pair)))
                {
                    kept.Add(pair);
                }
            }
            cut.Elements = kept;
        }

        #endregion
    }
}
