using Autodesk.Revit.DB;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using Tallenex.CyveNex.Extentions.MappingUtilities.Persistance;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// A fire damper inserted where a duct crosses a host, as saved: the damper, its host and the host's origin then, the duct it was
    /// inserted in and the two duct parts either side of it, the insertion point and the mapping that chose its type.
    /// </summary>
    public class DamperInfo
    {
        public string damperUID;
        public int damperID;
        public string hostUID;
        public int hostID;
        public PelreLiaCutPoint hostOrigin;
        public string mepCurveInitialUID;
        public int mepCurveInitialID;
        public string mepCurveStartUID;
        public int mepCurveStartID;
        public string mepCurveEndUID;
        public int mepCurveEndID;
        public PelreLiaCutPoint insertedPosition;
        public MappingElementInfo damperMappingInfo;

        public DamperInfo()
        {
        }

        public DamperInfo(FamilyInstance damper, Element host, MEPCurve mepCurve, PelreLiaCutPoint insertedPosition)
        {
            damperUID = damper.UniqueId;
            damperID = damper.Id.IntegerValue;
            hostUID = host.UniqueId;
            hostID = host.Id.IntegerValue;
            if (mepCurve != null)
            {
                mepCurveInitialUID = mepCurve.UniqueId;
                mepCurveInitialID = mepCurve.Id.IntegerValue;
            }
            this.insertedPosition = insertedPosition;
        }
    }
}
