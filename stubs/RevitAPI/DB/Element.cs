// Stand-in for Autodesk Revit's API: elements held in memory by their Document, with ids, categories and parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();
        private ElementId _typeId = ElementId.InvalidElementId;
        private readonly Dictionary<Guid, ExtensibleStorage.Entity> _entities = new Dictionary<Guid, ExtensibleStorage.Entity>();

        public static ChangeType GetChangeTypeAny() { return new ChangeType(); }

        public Element(Document document)
        {
            Document = document;
            Id = document.Register(this);
            // UniqueId here is a plain random Guid string, while Revit's UniqueId also carries the
            // element's id after the Guid.
            UniqueId = Guid.NewGuid().ToString();
        }

        public Document Document { get; }
        public ElementId Id { get; }
        public string UniqueId { get; }
        public virtual string Name { get; set; } = string.Empty;
        public Category Category { get; set; }
        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; set; } = ElementId.InvalidElementId;
        public virtual Location Location { get; set; }
        public IList<Parameter> Parameters => _parameters;
        public bool IsValidObject => Document.GetElement(Id) == this;

        public ElementId GetTypeId() { return _typeId; }

        /// <summary>
        /// The options are ignored, so detail level, view and reference computation change nothing;
        /// the result is just the element's one solid, or null.
        /// </summary>
        public GeometryElement get_Geometry(Options options)
        {
            Solid solid = GetSolid();
            return solid == null ? null : new GeometryElement(new GeometryObject[] { solid });
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            return reference.ElementId == Id ? reference.GeometryObject : null;
        }

        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema)
        {
            return _entities.TryGetValue(schema.GUID, out ExtensibleStorage.Entity entity) ? entity : new ExtensibleStorage.Entity();
        }

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            if (!Document.IsModifiable)
            {
                throw new Exceptions.InvalidOperationException("The document is not modifiable: no transaction is open.");
            }
            _entities[entity.Schema.GUID] = entity;
        }

        /// <summary>The box around the element's solid and location; null when it has neither.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view is ignored, and the box spans only the planar faces' origins and the
            // location's points, not all of the geometry as in Revit.
            List<XYZ> points = new List<XYZ>();
            Solid solid = GetSolid();
            if (solid != null)
            {
                points.AddRange(solid.Faces.OfType<PlanarFace>().Select(f => f.Origin));
            }
            if (Location is LocationCurve curve)
            {
                points.Add(curve.Curve.GetEndPoint(0));
                points.Add(curve.Curve.GetEndPoint(1));
            }
            else if (Location is LocationPoint point)
            {
                points.Add(point.Point);
            }
            if (points.Count == 0)
            {
                return null;
            }
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        /// <summary>Stand-in only: the solid the element's geometry holds; none unless the element has a shape.</summary>
        internal virtual Solid GetSolid() { return null; }

        /// <summary>
        /// The type is set with no open transaction needed and no check that it suits the element,
        /// whereas Revit requires a transaction and rejects a type the element cannot take.
        /// </summary>
        public virtual ElementId ChangeTypeId(ElementId typeId)
        {
            _typeId = typeId;
            return typeId;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return _parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);
        }

        public Parameter LookupParameter(string name)
        {
            return _parameters.FirstOrDefault(p => p.Definition.Name == name) ?? BoundParameter(name);
        }

        /// <summary>Stand-in: a parameter bound to the element's category in its document (ParameterBindings) is the element's.</summary>
        private Parameter BoundParameter(string name)
        {
            Definition definition = Category == null ? null : Document.ParameterBindings.Where(b => b.Key.Name == name && b.Value.Categories.Contains(Category)).Select(b => b.Key).FirstOrDefault();
            if (definition == null)
            {
                return null;
            }
            // Any definition that is not Text gets a Double parameter here, whereas Revit stores
            // integer and yes/no parameters as Integer.
            Parameter parameter = new Parameter(this, definition, definition.ParameterType == ParameterType.Text ? StorageType.String : StorageType.Double);
            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Stand-in only: gives the element a parameter (Revit's elements come with theirs).</summary>
        public Parameter AddParameter(string name, StorageType storageType, BuiltInParameter builtInParameter = BuiltInParameter.INVALID)
        {
            Parameter parameter = builtInParameter == BuiltInParameter.INVALID ? LookupParameter(name) : get_Parameter(builtInParameter);
            if (parameter == null)
            {
                Definition definition = builtInParameter == BuiltInParameter.INVALID ? (Definition)new ExternalDefinition(name) : new InternalDefinition(name, builtInParameter);
                parameter = new Parameter(this, definition, storageType);
                _parameters.Add(parameter);
            }
            return parameter;
        }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        internal Reference(Element element, GeometryObject geometryObject) : this(element) { GeometryObject = geometryObject; }

        public ElementId ElementId { get; }
        internal GeometryObject GeometryObject { get; }
    }

    public class Category
    {
        internal Category(BuiltInCategory builtInCategory, string name)
        {
            Id = new ElementId(builtInCategory);
            Name = name;
        }

        public ElementId Id { get; }
        public string Name { get; }

        public static Category GetCategory(Document document, BuiltInCategory categoryId)
        {
            return document.Settings.Categories.get_Item(categoryId);
        }
    }

    public class Categories : IEnumerable<Category>
    {
        private readonly Dictionary<BuiltInCategory, Category> _categories = new Dictionary<BuiltInCategory, Category>();

        public Category get_Item(BuiltInCategory categoryId)
        {
            if (!_categories.TryGetValue(categoryId, out Category category))
            {
                // Every built-in value gets a category here on first request, named by its enum
                // name without the OST_ prefix, whereas Revit's categories have their own display
                // names.
                string name = categoryId.ToString().Replace("OST_", string.Empty);
                category = new Category(categoryId, name);
                _categories[categoryId] = category;
            }
            return category;
        }

        public IEnumerator<Category> GetEnumerator() { return _categories.Values.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class CategorySet : HashSet<Category>
    {
        public bool Insert(Category category) { return Add(category); }
    }

    public abstract class Location
    {
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; set; }
        /// <summary>
        /// Rotation is settable here; in Revit it is read-only and changes only when the element is
        /// rotated.
        /// </summary>
        public double Rotation { get; set; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
    }

    public class ElementType : Element
    {
        public ElementType(Document document) : base(document) { }
        public string FamilyName { get; internal set; } = string.Empty;
    }

    public class Family : Element
    {
        public Family(Document document) : base(document) { }

        /// <summary>How an instance is placed: a face-based family (WorkPlaneBased) only on a face.</summary>
        public FamilyPlacementType FamilyPlacementType { get; set; } = FamilyPlacementType.OneLevelBased;

        /// <summary>Stand-in only: a family loaded from its family document (the family file), whose elements, its connector elements among them, it keeps.</summary>
        public Family(Document document, Document familyDocument) : this(document) { FamilyDocument = familyDocument; }

        internal Document FamilyDocument { get; }
        internal IEnumerable<ConnectorElement> ConnectorElements => FamilyDocument?.AllElements.OfType<ConnectorElement>() ?? Enumerable.Empty<ConnectorElement>();

        /// <summary>Stand-in only: the instance parameters the family file defines, which each of its instances gets.</summary>
        public IDictionary<string, StorageType> InstanceParameters { get; } = new Dictionary<string, StorageType>();
    }

    public class FamilySymbol : ElementType
    {
        public FamilySymbol(Document document, Family family) : base(document)
        {
            Family = family;
            FamilyName = family?.Name ?? string.Empty;
        }

        public Family Family { get; }
        public bool IsActive { get; private set; }
        public void Activate() { IsActive = true; }
    }

    public abstract class Instance : Element
    {
        protected Instance(Document document) : base(document) { }

        /// <summary>Stand-in: a linked model is placed at the host model's origin; a family instance by its location and orientation.</summary>
        public virtual Transform GetTransform()
        {
            return new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        }
    }

    public class RevitLinkType : ElementType
    {
        public RevitLinkType(Document document, string name) : base(document)
        {
            Category = document.Settings.Categories.get_Item(BuiltInCategory.OST_RvtLinks);
            Name = name;
        }
    }

    /// <summary>Stand-in: an instance of a linked model; the stand-in's constructor marks the linked document as linked.</summary>
    public class RevitLinkInstance : Instance
    {
        private readonly Document _linkDocument;

        public RevitLinkInstance(Document document, RevitLinkType type, Document linkDocument) : base(document)
        {
            Category = type.Category;
            ChangeTypeId(type.Id);
            _linkDocument = linkDocument;
            linkDocument.IsLinked = true;
        }

        public Document GetLinkDocument() { return _linkDocument; }
    }

    public class FamilyInstance : Instance
    {
        public FamilyInstance(Document document, FamilySymbol symbol) : base(document)
        {
            if (symbol != null)
            {
                ChangeTypeId(symbol.Id);
                Category = symbol.Category;
                Name = symbol.Name;
                foreach (KeyValuePair<string, StorageType> parameter in symbol.Family?.InstanceParameters ?? new Dictionary<string, StorageType>())
                    AddParameter(parameter.Key, parameter.Value);
                foreach (ConnectorElement c in symbol.Family?.ConnectorElements ?? Enumerable.Empty<ConnectorElement>())
                {
                    MEPModel.ConnectorManager.Connectors.Add(new Connector(this, () => Place(c.Origin), c.Shape, c.Width, c.Height));
                }
            }
        }

        public FamilySymbol Symbol => Document.GetElement(GetTypeId()) as FamilySymbol;
        public Element Host { get; set; }
        public Reference HostFace { get; internal set; }
        public XYZ FacingOrientation { get; internal set; }
        public XYZ HandOrientation { get; internal set; }

        public override Transform GetTransform()
        {
            return new Transform(((LocationPoint)Location).Point, HandOrientation, FacingOrientation, HandOrientation.CrossProduct(FacingOrientation));
        }
        public MEPModel MEPModel => _mepModel ?? (_mepModel = new MEPModel(this));
        private MEPModel _mepModel;
        public Mechanical.Space Space { get; set; }
        public Architecture.Room Room { get; set; }
        public Element SuperComponent { get; set; }

        private XYZ Place(XYZ point)
        {
            return ((LocationPoint)Location).Point + HandOrientation * point.X + FacingOrientation * point.Y + HandOrientation.CrossProduct(FacingOrientation) * point.Z;
        }
    }
}
