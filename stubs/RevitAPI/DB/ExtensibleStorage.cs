// Stand-in for Autodesk Revit's API: extensible storage, schemas registered in the session and entities kept on their element.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> _schemas = new Dictionary<Guid, Schema>();
        internal readonly HashSet<string> Fields = new HashSet<string>();

        internal Schema(Guid guid) { GUID = guid; }
        public Guid GUID { get; }
        public string SchemaName { get; internal set; }
        public static Schema Lookup(Guid guid) { return _schemas.TryGetValue(guid, out Schema schema) ? schema : null; }
        internal static void Register(Schema schema) { _schemas[schema.GUID] = schema; }
    }

    public class FieldBuilder
    {
        public FieldBuilder SetDocumentation(string documentation) { return this; }
    }

    public class SchemaBuilder
    {
        private readonly Schema _schema;
        public SchemaBuilder(Guid guid) { _schema = new Schema(guid); }
        public SchemaBuilder SetSchemaName(string name) { _schema.SchemaName = name; return this; }
        public SchemaBuilder SetDocumentation(string documentation) { return this; }
        /// <summary>
        /// The field type is ignored, since only names are kept, so Entity.Set takes a value of any
        /// type, which Revit rejects when it does not match the field.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) { _schema.Fields.Add(fieldName); return new FieldBuilder(); }
        public Schema Finish() { Schema.Register(_schema); return _schema; }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Schema Schema { get; }
        public bool IsValid() { return Schema != null; }
        public T Get<T>(string fieldName) { return _values.TryGetValue(fieldName, out object value) ? (T)value : default(T); }
        public void Set<T>(string fieldName, T value)
        {
            if (!Schema.Fields.Contains(fieldName)) throw new Exceptions.ArgumentException("The field is not in the schema.");
            _values[fieldName] = value;
        }
    }
}
