using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.Geometry;

namespace Tallenex.CyveNex.CutOpeningPro.Forms.ItemsToCut.Cifshort
{
    /// <summary>
    /// Crossings of beams (structural framing), which are cut across their location line.
    /// </summary>
    public class BeamUtils
    {
        /// <summary>The direction of the beam's location line; null when it has none.</summary>
        public static XYZ GetBeamLocationLineVector(Element beam)
        {
            Curve curve = LocationUtils.GetLocationCurveCurve(beam);
            return curve == null ? null : (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }

        /// <summary>Whether the line runs along the beam, so that it cuts no opening across it.</summary>
        public static bool CheckLocationLineColinearityWithBeamLocationLine(Line line, Element beam)
        {
            XYZ beamVector = GetBeamLocationLineVector(beam);
            return beamVector != null && line.Direction.CrossProduct(beamVector).IsZeroLength();
        }

        /// <summary>
        /// The first and last points where the line crosses the beam's faces, and those faces (their geometry is in model coordinates: no transform).
        /// </summary>
        public static void GetOuterIntersectionDataFromBeam(UIApplication uiApp, Element beam, Line line, ref List<XYZ> intersections, ref List<Tuple<Face, Transform>> facesWithTransform)
        {
            List<Face> faces = null;
            List<XYZ> points = IntersectionUtils.FindIntersectionsMethod(line, beam, ref faces, uiApp);
            if (points.Count >= 2)
            {
                intersections = new List<XYZ> { points[0], points[points.Count - 1] };
                facesWithTransform = new List<Tuple<Face, Transform>> { new Tuple<Face, Transform>(faces[0], null), new Tuple<Face, Transform>(faces[faces.Count - 1], null) };
            }
        }
    }
}
