// Stand-in for Autodesk Revit's API: parameters that keep their value on their element.
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public abstract class Definition
    {
        protected Definition(string name) { Name = name; }
        public string Name { get; }
        public ParameterType ParameterType { get; internal set; }
    }

    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter) : base(name) { BuiltInParameter = builtInParameter; }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name) : base(name) { }
        public bool Visible { get; internal set; } = true;
    }

    public class Parameter
    {
        private object _value;

        internal Parameter(Element element, Definition definition, StorageType storageType)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; set; }
        public bool HasValue => _value != null;

        /// <summary>Stand-in: every double parameter is a length, shown in the document's length unit.</summary>
        public DisplayUnitType DisplayUnitType => StorageType == StorageType.Double
            ? Element.Document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits
            : throw new Exceptions.InvalidOperationException("The parameter has no unit.");

        public double AsDouble() { return _value is double d ? d : 0.0; }
        public int AsInteger() { return _value is int i ? i : 0; }
        public string AsString() { return _value as string; }
        public ElementId AsElementId() { return _value as ElementId ?? ElementId.InvalidElementId; }

        public string AsValueString()
        {
            switch (StorageType)
            {
                // A double is given as its raw internal value in invariant culture, whereas
                // Revit's AsValueString formats it in the document's display units.
                case StorageType.Double: return AsDouble().ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId: return Element.Document.GetElement(AsElementId())?.Name ?? string.Empty;
                default: return AsString();
            }
        }

        public bool Set(double value) { return Store(StorageType.Double, value); }
        public bool Set(int value) { return Store(StorageType.Integer, value); }
        public bool Set(string value) { return Store(StorageType.String, value); }
        public bool Set(ElementId value) { return Store(StorageType.ElementId, value); }

        private bool Store(StorageType storageType, object value)
        {
            if (IsReadOnly || storageType != StorageType)
            {
                return false;
            }
            _value = value;
            return true;
        }
    }

    public class ParameterSet : List<Parameter>
    {
        public ParameterSet(IEnumerable<Parameter> parameters) : base(parameters) { }
        public int Size => Count;
    }

    public class DefinitionFile
    {
        public DefinitionFile(string fileName) { Filename = fileName; }
        public string Filename { get; }
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
    }

    public class DefinitionGroups : List<DefinitionGroup>
    {
        public DefinitionGroup this[string name] => Find(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            DefinitionGroup group = new DefinitionGroup(name);
            Add(group);
            return group;
        }
    }

    public class DefinitionGroup
    {
        public DefinitionGroup(string name) { Name = name; }
        public string Name { get; }
        public Definitions Definitions { get; } = new Definitions();
    }

    public class Definitions : List<Definition>
    {
        public Definition this[string name] => Find(d => d.Name == name);

        public Definition Create(string name, ParameterType parameterType, bool visible)
        {
            ExternalDefinition definition = new ExternalDefinition(name) { ParameterType = parameterType, Visible = visible };
            Add(definition);
            return definition;
        }
    }

    public abstract class Binding
    {
        protected Binding(CategorySet categories) { Categories = categories; }
        public CategorySet Categories { get; }
    }

    public class InstanceBinding : Binding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class BindingMap : Dictionary<Definition, Binding>
    {
        public bool Insert(Definition key, Binding item)
        {
            if (ContainsKey(key))
            {
                return false;
            }
            Add(key, item);
            return true;
        }
    }
}
