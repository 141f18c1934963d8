using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TeldaNex.ElementUtils
{
    public class HostObjectUtilities
    {
        /// <summary>
        /// The point that places the host: the start of a wall's location line; the origin of a floor's or roof's top face,
        /// or of a ceiling's bottom face; null when the host has none.
        /// </summary>
        public static XYZ GetHostObjectOriginIncludingCeiling(HostObject hostObject)
        {
            if (hostObject.Location is LocationCurve locationCurve)
            {
                return locationCurve.Curve.GetEndPoint(0);
            }
            IList<Reference> faces = hostObject is Ceiling ? HostObjectUtils.GetBottomFaces(hostObject) : HostObjectUtils.GetTopFaces(hostObject);
            return faces.Select(f => hostObject.GetGeometryObjectFromReference(f)).OfType<PlanarFace>().FirstOrDefault()?.Origin;
        }
    }
}
