using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TeldaNex.Geometry;

namespace Tallenex.CyveNex.Extentions.MEP.DuctAccesories
{
    /// <summary>
    /// An MEP curve and the parts it was split into by the accessories inserted in it.
    /// </summary>
    public class SplitedMepCurveInfo
    {
        public MEPCurve MepCurve;
        public List<MEPCurve> Parts = new List<MEPCurve>();

        /// <summary>The split info of the curve from the list; a new one, with the curve as its only part, when it is not there.</summary>
        public static SplitedMepCurveInfo GetSplitedMepCurveInfo(List<SplitedMepCurveInfo> splitedMepCurves, MEPCurve mepCurve)
        {
            SplitedMepCurveInfo info = splitedMepCurves.FirstOrDefault(s => s.MepCurve.Id == mepCurve.Id);
            return info ?? new SplitedMepCurveInfo { MepCurve = mepCurve, Parts = new List<MEPCurve> { mepCurve } };
        }

        /// <summary>The part whose location line holds the point; the curve itself when none does.</summary>
        public MEPCurve GetPipeByPointOnLocationLine(XYZ point)
        {
            return Parts.FirstOrDefault(p => LocationUtils.GetLocationCurveCurve(p) is Line line && line.IsOnCurve(point)) ?? MepCurve;
        }

        public void AddSplit(MEPCurve splitPart)
        {
            if (splitPart != null)
            {
                Parts.Add(splitPart);
            }
        }

        /// <summary>Puts the split info in the list, in place of the curve's earlier one.</summary>
        public static void UpdateAddSplitParts(ref List<SplitedMepCurveInfo> splitedMepCurves, SplitedMepCurveInfo splitedMepCurveInfo)
        {
            splitedMepCurves.RemoveAll(s => s.MepCurve.Id == splitedMepCurveInfo.MepCurve.Id);
            splitedMepCurves.Add(splitedMepCurveInfo);
        }
    }
}
