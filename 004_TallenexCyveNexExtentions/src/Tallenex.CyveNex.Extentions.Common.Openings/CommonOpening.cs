using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using TeldaNex.ElementExtentions;
using TeldaNex.Geometry;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// Where a cut element crosses its host, and the parameters kept with the saved cut-outs.
    /// </summary>
    public static class CommonOpening
    {
        #region Crossing

        /// <summary>
        /// The middle of the crossing of the line through origin along direction with the host of the id; null when it does not pass through it.
        /// </summary>
        public static XYZ FindIntersections(Document doc, int hostId, XYZ origin, XYZ direction)
        {
            Element host = doc.GetElement(new ElementId(hostId));
            List<XYZ> points = host == null ? new List<XYZ>() : GetCrossing(host, Line.CreateUnbound(origin, direction));
            return points.Count == 2 ? (points[0] + points[1]) / 2 : null;
        }

        /// <summary>
        /// The points where the line enters and leaves the host: on its solid's faces, or, where it does not pass the solid
        /// through (it ends inside or runs past an edge), on the planes of the two faces it meets most squarely.
        /// </summary>
        internal static List<XYZ> GetCrossing(Element host, Line line)
        {
            List<Face> faces = null;
            List<XYZ> points = IntersectionUtils.FindIntersectionsMethod(line, host, ref faces, host.Document);
            if (points.Count < 2)
            {
                CommonForPROandSimple.FindOpeningInsertionData(host, ref faces, line, ref points);
            }
            return points.Count < 2 ? new List<XYZ>() : points.Take(2).ToList();
        }

        #endregion

        #region Parameters

        /// <summary>The grouping parameters of the cut-out that keeps the most of them.</summary>
        public static List<CORvtSelectedGroupParameters> GetLongestParameterList(List<PelreLia_CutOut> cutOuts)
        {
            return cutOuts.Select(c => c.ElementPair?.Main.Parameters).Where(p => p != null)
                .OrderByDescending(p => p.Count).FirstOrDefault() ?? new List<CORvtSelectedGroupParameters>();
        }

        /// <summary>The exported parameters of the cut-out that keeps the most of them.</summary>
        public static List<ParameterInfo> GetLongestParameterListParameterInfo(List<PelreLia_CutOut> cutOuts)
        {
            return cutOuts.Select(c => c.ElementPair?.Main.ExportParameters).Where(p => p != null)
                .OrderByDescending(p => p.Count).FirstOrDefault() ?? new List<ParameterInfo>();
        }

        #endregion
    }
}
