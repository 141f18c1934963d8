using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.ExplodeWall
{
    /// <summary>
    /// The faces of a wall (or other host) as its geometry gives them, with their references.
    /// </summary>
    public class NewWallInformation
    {
        private const double Tolerance = 1.0e-6;

        /// <summary>
        /// The host's faces, computed with references, that are the same faces as the given ones (transformed by transform when given).
        /// </summary>
        public static List<Face> GetFacesWithReferences(Element host, List<Face> faces, Transform transform)
        {
            List<Face> hostFaces = new List<Face>();
            GeometryElement geometry = host.get_Geometry(new Options { ComputeReferences = true });
            if (geometry != null)
            {
                hostFaces.AddRange(geometry.OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()));
            }
            List<Face> result = new List<Face>();
            foreach (Face face in faces)
            {
                Face found = hostFaces.FirstOrDefault(f => IsFacesEqual(f, transform == null ? face : Transformed(face, transform)));
                if (found != null)
                {
                    result.Add(found);
                }
            }
            return result;
        }

        /// <summary>
        /// Whether the two faces are the same: planar faces on the same plane facing the same way, or the same face object.
        /// </summary>
        public static bool IsFacesEqual(Face face1, Face face2)
        {
            if (face1 == face2)
            {
                return true;
            }
            PlanarFace planar1 = face1 as PlanarFace;
            PlanarFace planar2 = face2 as PlanarFace;
            return planar1 != null && planar2 != null
                && planar1.Normal.IsAlmostEqualTo(planar2.Normal, Tolerance)
                && System.Math.Abs((planar2.Origin - planar1.Origin).DotProduct(planar1.Normal)) < Tolerance;
        }

        private static Face Transformed(Face face, Transform transform)
        {
            PlanarFace planar = face as PlanarFace;
            return planar == null ? face : new PlanarFace(transform.OfPoint(planar.Origin), transform.OfVector(planar.XVector), transform.OfVector(planar.YVector), 0, 0);
        }
    }
}
