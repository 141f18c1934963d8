using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// The location curve of a flexible duct or pipe, kept as the spline's control points and tangents.
    /// </summary>
    public class PelreLiaHermiteSpline
    {
        public List<PelreLiaCutPoint> ControlPoints = new List<PelreLiaCutPoint>();
        public List<PelreLiaCutPoint> Tangents = new List<PelreLiaCutPoint>();

        public PelreLiaHermiteSpline()
        {
        }

        public PelreLiaHermiteSpline(HermiteSpline spline)
        {
            ControlPoints = spline.ControlPoints.Select(p => new PelreLiaCutPoint(p)).ToList();
            Tangents = spline.Tangents.Select(t => new PelreLiaCutPoint(t)).ToList();
        }
    }
}
