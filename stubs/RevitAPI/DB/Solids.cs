// Stand-in for Autodesk Revit's API: planes, sketch planes and model curves, box-shaped solids and their planar faces, which answer
// Intersect(curve) with the real crossing point, and the top and bottom faces of host objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Plane : GeometryObject
    {
        /// <summary>The plane through origin with the normal; its X direction is horizontal where the plane is not.</summary>
        public Plane(XYZ normal, XYZ origin) : this(InPlane(normal), normal.CrossProduct(InPlane(normal)), origin)
        {
        }

        public Plane(XYZ xVec, XYZ yVec, XYZ origin)
        {
            Origin = origin;
            XVec = xVec.Normalize();
            YVec = yVec.Normalize();
            Normal = XVec.CrossProduct(YVec).Normalize();
        }

        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public XYZ Normal { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            return new Plane(normal.Normalize(), origin);
        }

        private static XYZ InPlane(XYZ normal)
        {
            XYZ x = XYZ.BasisZ.CrossProduct(normal);
            return x.IsZeroLength() ? XYZ.BasisX : x.Normalize();
        }
    }

    public class SketchPlane : Element
    {
        private readonly Plane _plane;
        private SketchPlane(Document document, Plane plane) : base(document) { _plane = plane; }

        public static SketchPlane Create(Document document, Plane plane) { return new SketchPlane(document, plane); }
        public Plane GetPlane() { return _plane; }
    }

    public class ModelCurve : Element
    {
        internal ModelCurve(Document document, Curve curve, SketchPlane sketchPlane) : base(document)
        {
            Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            GeometryCurve = curve;
            SketchPlane = sketchPlane;
        }

        public Curve GeometryCurve { get; }
        public SketchPlane SketchPlane { get; }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves = new List<Curve>();
        /// <summary>
        /// The curve is appended without checking that it starts where the last curve ends, whereas
        /// Revit's CurveLoop.Append throws for a curve that does not continue the loop.
        /// </summary>
        public void Append(Curve curve) { _curves.Add(curve); }
        public IEnumerator<Curve> GetEnumerator() { return _curves.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class HostObjectUtils
    {
        /// <summary>Stand-in: references to the faces of the host's solid that look up.</summary>
        public static IList<Reference> GetTopFaces(HostObject hostObject) { return GetFaces(hostObject, 1); }

        /// <summary>Stand-in: references to the faces of the host's solid that look down.</summary>
        public static IList<Reference> GetBottomFaces(HostObject hostObject) { return GetFaces(hostObject, -1); }

        private static IList<Reference> GetFaces(HostObject hostObject, int side)
        {
            return hostObject.GetSolid().Faces.OfType<PlanarFace>().Where(f => f.FaceNormal.Z * side > 1.0e-9)
                .Select(f => new Reference(hostObject, f)).ToList();
        }
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;
        public GeometryElement(IEnumerable<GeometryObject> objects) { _objects = objects.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() { return _objects.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class Face : GeometryObject
    {
        /// <summary>The face's reference when it is a face of an element's geometry.</summary>
        public Reference Reference { get; internal set; }

        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
        public abstract IntersectionResult Project(XYZ point);
        public abstract IList<CurveLoop> GetEdgesAsCurveLoops();
    }

    /// <summary>Stand-in: a rectangular planar face, its corner at Origin, spanned by XVector * width and YVector * height.</summary>
    public class PlanarFace : Face
    {
        private readonly double _width;
        private readonly double _height;

        public PlanarFace(XYZ origin, XYZ xVector, XYZ yVector, double width, double height)
        {
            Origin = origin;
            XVector = xVector.Normalize();
            YVector = yVector.Normalize();
            FaceNormal = XVector.CrossProduct(YVector).Normalize();
            _width = width;
            _height = height;
        }

        public XYZ Origin { get; }
        public XYZ XVector { get; }
        public XYZ YVector { get; }
        public XYZ FaceNormal { get; }
        public XYZ Normal => FaceNormal;

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = null;
            // Any curve other than a Line gives Disjoint here, whereas Revit intersects a face
            // with curves of every kind, arcs and splines included.
            Line line = curve as Line;
            double along = line == null ? 0 : line.Direction.DotProduct(FaceNormal);
            if (line == null || Math.Abs(along) < 1.0e-12)
            {
                return SetComparisonResult.Disjoint;
            }
            double t = (Origin - line.Origin).DotProduct(FaceNormal) / along;
            XYZ point = line.PointAt(t);
            if (!line.Contains(t, 1.0e-9) || !Inside(point))
            {
                return SetComparisonResult.Disjoint;
            }
            results = new IntersectionResultArray();
            results.Append(new IntersectionResult(point, t));
            return SetComparisonResult.Overlap;
        }

        public override IntersectionResult Project(XYZ point)
        {
            XYZ projected = point - FaceNormal * (point - Origin).DotProduct(FaceNormal);
            return Inside(projected) ? new IntersectionResult(projected, point.DistanceTo(projected)) : null;
        }

        public override IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            XYZ[] corners = { Origin, Origin + XVector * _width, Origin + XVector * _width + YVector * _height, Origin + YVector * _height };
            CurveLoop loop = new CurveLoop();
            for (int i = 0; i < 4; i++)
            {
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            }
            return new List<CurveLoop> { loop };
        }

        private bool Inside(XYZ point)
        {
            const double tolerance = 1.0e-9;
            double u = (point - Origin).DotProduct(XVector), v = (point - Origin).DotProduct(YVector);
            return u >= -tolerance && u <= _width + tolerance && v >= -tolerance && v <= _height + tolerance;
        }
    }

    /// <summary>Stand-in: the side of a cylinder of the radius about the axis through Origin.</summary>
    public class CylindricalFace : Face
    {
        public CylindricalFace(XYZ origin, XYZ axis, double radius)
        {
            Origin = origin;
            Axis = axis.Normalize();
            Radius = radius;
        }

        public XYZ Origin { get; }
        public XYZ Axis { get; }
        public double Radius { get; }

        /// <summary>The outward normal at the angle uv.U about the axis.</summary>
        public XYZ ComputeNormal(UV uv)
        {
            XYZ x = new Plane(Axis, Origin).XVec;
            return x * Math.Cos(uv.U) + Axis.CrossProduct(x) * Math.Sin(uv.U);
        }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            // A curve that is not a Line throws an InvalidCastException here, whereas Revit
            // intersects a face with curves of every kind.
            Line line = (Line)curve;
            XYZ d = line.Direction - Axis * line.Direction.DotProduct(Axis);
            XYZ o = (line.Origin - Origin) - Axis * (line.Origin - Origin).DotProduct(Axis);
            double a = d.DotProduct(d), b = 2 * o.DotProduct(d), c = o.DotProduct(o) - Radius * Radius;
            double disc = b * b - 4 * a * c;
            // The side is treated as unbounded along the axis, so crossings beyond the face's ends
            // are kept, whereas a Revit face is bounded by its edges and reports only crossings on
            // it.
            if (a > 1.0e-12 && disc >= 0)
            {
                foreach (double t in new[] { (-b - Math.Sqrt(disc)) / (2 * a), (-b + Math.Sqrt(disc)) / (2 * a) }.Distinct())
                {
                    if (!line.IsBound || (t >= 0 && t <= line.Length))
                    {
                        results.Append(new IntersectionResult(line.Origin + line.Direction * t, t));
                    }
                }
            }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        public override IntersectionResult Project(XYZ point)
        {
            XYZ along = Axis * (point - Origin).DotProduct(Axis);
            XYZ radial = (point - Origin - along).Normalize();
            XYZ projected = Origin + along + radial * Radius;
            // A result is given for every point, since the side has no ends here, whereas Revit's
            // Face.Project gives null when the projection falls outside the face.
            return new IntersectionResult(projected, point.DistanceTo(projected));
        }

        /// <summary>Its edges are arcs, which the stand-in does not model.</summary>
        public override IList<CurveLoop> GetEdgesAsCurveLoops()
        {
            throw new NotSupportedException("The stand-in models no arcs.");
        }
    }

    public class FaceArray : List<Face>
    {
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();

        /// <summary>Stand-in only: the box over a base rectangle (corner, along, across) from its bottom up to height.</summary>
        internal static Solid CreateBox(XYZ corner, XYZ along, XYZ across, double length, double width, double height)
        {
            XYZ x = along.Normalize(), y = across.Normalize(), z = XYZ.BasisZ;
            XYZ far = corner + x * length + y * width + z * height;
            Solid solid = new Solid();
            solid.Faces.Add(new PlanarFace(corner, y, x, width, length));             // bottom, normal down
            solid.Faces.Add(new PlanarFace(far, -x, -y, length, width));              // top, normal up
            solid.Faces.Add(new PlanarFace(corner, x, z, length, height));            // side, normal -y
            solid.Faces.Add(new PlanarFace(far, -z, -x, height, length));             // side, normal +y
            solid.Faces.Add(new PlanarFace(corner, z, y, height, width));             // end, normal -x
            solid.Faces.Add(new PlanarFace(far, -y, -z, width, height));              // end, normal +x
            return solid;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class Transform
    {
        public Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public XYZ Origin { get; }
        public XYZ BasisX { get; }
        public XYZ BasisY { get; }
        public XYZ BasisZ { get; }

        public XYZ OfVector(XYZ vector) { return BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z; }
        public XYZ OfPoint(XYZ point) { return Origin + OfVector(point); }

        /// <summary>The inverse of this transform, whose bases are orthonormal (a rotation and a translation).</summary>
        public Transform Inverse
        {
            get
            {
                // Only the transposed bases are used, so a scaled or sheared transform gets no
                // true inverse, whereas Revit's Transform.Inverse inverts any invertible
                // transform.
                XYZ x = new XYZ(BasisX.X, BasisY.X, BasisZ.X), y = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y), z = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z);
                Transform rotation = new Transform(XYZ.Zero, x, y, z);
                return new Transform(-rotation.OfVector(Origin), x, y, z);
            }
        }
    }
}
