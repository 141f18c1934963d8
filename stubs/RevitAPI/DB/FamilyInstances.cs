// Stand-in for Autodesk Revit's API: references to faces, family instances placed on a face or in a host, moving and rotating elements.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class ProjectInfo : Element
    {
        public ProjectInfo(Document document) : base(document)
        {
            Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation);
        }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; private set; }
        public XYZ MaximumPoint { get; private set; }

        public void AddPoint(XYZ point)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, point.X), Math.Min(MinimumPoint.Y, point.Y), Math.Min(MinimumPoint.Z, point.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, point.X), Math.Max(MaximumPoint.Y, point.Y), Math.Max(MaximumPoint.Z, point.Z));
        }

        public bool Intersects(Outline outline, double tolerance)
        {
            return Enumerable.Range(0, 3).All(i => MinimumPoint[i] <= outline.MaximumPoint[i] + tolerance && outline.MinimumPoint[i] <= MaximumPoint[i] + tolerance);
        }
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            Element element = document.GetElement(elementToMove);
            if (element.Location is LocationPoint location)
            {
                location.Point = location.Point + translation;
            }
            else if (element.Location is LocationCurve curve)
            {
                // Every curve location becomes a straight line between its moved ends, so an arc
                // loses its shape, whereas Revit moves the curve as it is.
                curve.Curve = Line.CreateBound(curve.Curve.GetEndPoint(0) + translation, curve.Curve.GetEndPoint(1) + translation);
                (element as Wall)?.Rebuild();
            }
        }

        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            Element element = document.GetElement(elementToRotate);
            Func<XYZ, XYZ> turn = v => Rotate(v, axis.Direction, angle);
            // Only a point location and a family instance's orientations turn here; a curve
            // location, such as a wall's, is left as it was, whereas Revit rotates it.
            if (element.Location is LocationPoint location)
            {
                location.Point = axis.Origin + turn(location.Point - axis.Origin);
                location.Rotation += angle;
            }
            if (element is FamilyInstance instance)
            {
                instance.FacingOrientation = turn(instance.FacingOrientation);
                instance.HandOrientation = turn(instance.HandOrientation);
            }
        }

        private static XYZ Rotate(XYZ v, XYZ k, double angle)
        {
            return v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * k.DotProduct(v) * (1 - Math.Cos(angle));
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document) { _document = document; }

        public DB.ModelCurve NewModelCurve(DB.Curve curve, DB.SketchPlane sketchPlane) { return new DB.ModelCurve(_document, curve, sketchPlane); }

        /// <summary>A face-based instance on the referenced face at the point projected onto it, its hand along referenceDirection.</summary>
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            // Only a planar face is accepted, and any other face throws an invalid cast, whereas
            // Revit also places instances on curved faces.
            PlanarFace face = (PlanarFace)reference.GeometryObject;
            FamilyInstance instance = new FamilyInstance(_document, symbol)
            {
                Host = _document.GetElement(reference.ElementId),
                HostFace = reference,
                FacingOrientation = face.Normal,
                HandOrientation = referenceDirection.IsZeroLength() ? new Plane(face.Normal, face.Origin).XVec : referenceDirection.Normalize(),
                Location = new LocationPoint(face.Project(location)?.XYZPoint ?? location - face.Normal * (location - face.Origin).DotProduct(face.Normal))
            };
            return instance;
        }

        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            return NewFamilyInstance(face.Reference, location, referenceDirection, symbol);
        }

        /// <summary>A free instance at the point, its hand along X and facing along Y.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            return new FamilyInstance(_document, symbol) { FacingOrientation = XYZ.BasisY, HandOrientation = XYZ.BasisX, Location = new LocationPoint(location) };
        }

        /// <summary>An instance in the host at the point; in a wall it faces the wall's orientation. Revit places a face-based family only on a face.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            if (symbol.Family?.FamilyPlacementType == FamilyPlacementType.WorkPlaneBased)
            {
                throw new Exceptions.ArgumentException("The family " + symbol.Family.Name + " is face-based: it is placed on a face.");
            }
            XYZ facing = (host as Wall)?.Orientation ?? XYZ.BasisY;
            return new FamilyInstance(_document, symbol)
            {
                Host = host,
                LevelId = level?.Id ?? ElementId.InvalidElementId,
                FacingOrientation = facing,
                HandOrientation = facing.CrossProduct(XYZ.BasisZ).Normalize(),
                Location = new LocationPoint(location)
            };
        }
    }
}
