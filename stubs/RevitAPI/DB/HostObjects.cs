// Stand-in for Autodesk Revit's API: levels and the host objects openings cut (walls, floors, ceilings, roofs), each a box-shaped solid.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum WallKind { Unknown = -1, Basic, Curtain, Stacked }

    public enum MaterialFunctionAssignment { None, Structure, Substrate, Insulation, Finish1, Finish2, Membrane, StructuralDeck }

    public class Level : Element
    {
        public Level(Document document, double elevation) : base(document)
        {
            Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_Levels);
            Elevation = elevation;
        }

        public double Elevation { get; set; }
    }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; }
    }

    public class CompoundStructure
    {
        private readonly List<CompoundStructureLayer> _layers;
        private CompoundStructure(IEnumerable<CompoundStructureLayer> layers) { _layers = layers.ToList(); }

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) { return new CompoundStructure(layers); }
        public IList<CompoundStructureLayer> GetLayers() { return _layers.ToList(); }
        public double GetWidth() { return _layers.Sum(l => l.Width); }
    }

    /// <summary>Stand-in: a host type holds its layers; the stand-in's constructors take them and set the thickness parameter Revit derives from them. Its family is the system family Revit names.</summary>
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure _structure;

        protected HostObjAttributes(Document document, BuiltInCategory category, string name, IList<CompoundStructureLayer> layers, BuiltInParameter thicknessParameter, string familyName)
            : base(document)
        {
            Category = document.Settings.Categories.get_Item(category);
            Name = name;
            FamilyName = familyName;
            SetCompoundStructure(CompoundStructure.CreateSimpleCompoundStructure(layers));
            Parameter thickness = AddParameter(thicknessParameter.ToString(), StorageType.Double, thicknessParameter);
            thickness.Set(_structure.GetWidth());
            thickness.IsReadOnly = true;
        }

        public CompoundStructure GetCompoundStructure() { return _structure; }
        public void SetCompoundStructure(CompoundStructure structure) { _structure = structure; }
    }

    public class WallType : HostObjAttributes
    {
        public WallType(Document document, string name, IList<CompoundStructureLayer> layers, WallKind kind = WallKind.Basic)
            : base(document, BuiltInCategory.OST_Walls, name, layers, BuiltInParameter.WALL_ATTR_WIDTH_PARAM, kind == WallKind.Curtain ? "Curtain Wall" : kind == WallKind.Stacked ? "Stacked Wall" : "Basic Wall")
        {
            Kind = kind;
        }

        public WallKind Kind { get; }
        public double Width => GetCompoundStructure().GetWidth();
    }

    public class FloorType : HostObjAttributes
    {
        public FloorType(Document document, string name, IList<CompoundStructureLayer> layers)
            : base(document, BuiltInCategory.OST_Floors, name, layers, BuiltInParameter.FLOOR_ATTR_DEFAULT_THICKNESS_PARAM, "Floor") { }
    }

    public class CeilingType : HostObjAttributes
    {
        public CeilingType(Document document, string name, IList<CompoundStructureLayer> layers)
            : base(document, BuiltInCategory.OST_Ceilings, name, layers, BuiltInParameter.CEILING_THICKNESS, "Compound Ceiling") { }
    }

    public class RoofType : HostObjAttributes
    {
        public RoofType(Document document, string name, IList<CompoundStructureLayer> layers)
            : base(document, BuiltInCategory.OST_Roofs, name, layers, BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM, "Basic Roof") { }
    }

    /// <summary>Stand-in: a host object of a type, on a level, whose solid is a box.</summary>
    public abstract class HostObject : Element
    {
        private Solid _solid;

        protected HostObject(Document document, HostObjAttributes type, Level level) : base(document)
        {
            Category = type.Category;
            ChangeTypeId(type.Id);
            LevelId = level?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>The family instances hosted by this element (the stand-in keeps no shadows or embedded walls apart).</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            return Document.AllElements.OfType<FamilyInstance>().Where(i => i.Host == this).Select(i => i.Id).ToList();
        }

        protected double Thickness => ((HostObjAttributes)Document.GetElement(GetTypeId())).GetCompoundStructure().GetWidth();
        internal override Solid GetSolid() { return _solid; }

        /// <summary>Stand-in only: the box of a slab over the plan rectangle min..max, from bottom up by the type's thickness.</summary>
        protected void SetSlab(XYZ min, XYZ max, double bottom)
        {
            SetSolid(Solid.CreateBox(new XYZ(min.X, min.Y, bottom), XYZ.BasisX, XYZ.BasisY, max.X - min.X, max.Y - min.Y, Thickness));
        }

        protected void SetSolid(Solid solid)
        {
            _solid = solid;
            foreach (Face face in solid.Faces)
            {
                face.Reference = new Reference(this, face);
            }
        }
    }

    /// <summary>A wall made on a face of a mass; the stand-in's models have none.</summary>
    public class FaceWall : HostObject
    {
        private FaceWall(Document document, HostObjAttributes type, Level level) : base(document, type, level)
        {
        }
    }

    public class Wall : HostObject
    {
        /// <summary>Stand-in only: a straight wall centred on its location line, from the line's height up by height.</summary>
        public Wall(Document document, Line locationLine, WallType type, Level level, double height) : base(document, type, level)
        {
            Location = new LocationCurve(locationLine);
            _height = height;
            Rebuild();
        }

        private readonly double _height;

        /// <summary>Stand-in only: the wall's box along its location line (again, after the line moved).</summary>
        internal void Rebuild()
        {
            Line locationLine = (Line)((LocationCurve)Location).Curve;
            SetSolid(Solid.CreateBox(locationLine.GetEndPoint(0) + Orientation * (Width / 2), locationLine.Direction, -Orientation, locationLine.Length, Width, _height));
        }

        public WallType WallType => (WallType)Document.GetElement(GetTypeId());
        public double Width => WallType.Width;
        public XYZ Orientation => ((Line)((LocationCurve)Location).Curve).Direction.CrossProduct(XYZ.BasisZ).Normalize();
    }

    public class CeilingAndFloor : HostObject
    {
        protected CeilingAndFloor(Document document, HostObjAttributes type, Level level) : base(document, type, level) { }
    }

    public class Floor : CeilingAndFloor
    {
        /// <summary>Stand-in only: a floor over the plan rectangle min..max whose top lies at its level.</summary>
        public Floor(Document document, FloorType type, Level level, XYZ min, XYZ max) : base(document, type, level)
        {
            SetSlab(min, max, level.Elevation - Thickness);
        }

        public FloorType FloorType => (FloorType)Document.GetElement(GetTypeId());
    }

    public class Ceiling : CeilingAndFloor
    {
        /// <summary>Stand-in only: a ceiling over the plan rectangle min..max whose underside lies heightOffset above its level.</summary>
        public Ceiling(Document document, CeilingType type, Level level, XYZ min, XYZ max, double heightOffset) : base(document, type, level)
        {
            SetSlab(min, max, level.Elevation + heightOffset);
        }
    }

    public class RoofBase : HostObject
    {
        /// <summary>Stand-in only: a flat roof over the plan rectangle min..max whose underside lies at its level; like Revit's, it shows its thickness (read-only).</summary>
        public RoofBase(Document document, RoofType type, Level level, XYZ min, XYZ max) : base(document, type, level)
        {
            SetSlab(min, max, level.Elevation);
            Parameter thickness = AddParameter("Thickness", StorageType.Double, BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM);
            thickness.Set(Thickness);
            thickness.IsReadOnly = true;
        }

        public RoofType RoofType => (RoofType)Document.GetElement(GetTypeId());
    }
}
