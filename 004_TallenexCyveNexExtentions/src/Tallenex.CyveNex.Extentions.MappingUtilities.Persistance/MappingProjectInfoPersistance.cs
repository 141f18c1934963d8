using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using TeldaNex.Utilities.SerializationUtils;
using System.IO;
using System.Xml.Serialization;

namespace Tallenex.CyveNex.Extentions.MappingUtilities.Persistance
{
    /// <summary>
    /// The mapping kept as XML in a schema of the document's project information (extensible storage).
    /// </summary>
    public class MappingProjectInfoPersistance
    {
        private static readonly XmlSerializer MappingSerializer = new XmlSerializer(typeof(MappingInfo));
        private readonly Document _doc;
        private readonly Schema _schema;
        private readonly string _fieldName;

        private MappingProjectInfoPersistance(Document doc, Schema schema, string fieldName)
        {
            _doc = doc;
            _schema = schema;
            _fieldName = fieldName;
        }

        /// <summary>The persistance of the schema when the document holds a mapping in it; null otherwise.</summary>
        public static MappingProjectInfoPersistance InitIfExists(Document doc, string schemaName, string fieldName, string documentation, string guid)
        {
            Schema schema = Schema.Lookup(new Guid(guid));
            return schema != null && doc.ProjectInformation.GetEntity(schema).IsValid() ? new MappingProjectInfoPersistance(doc, schema, fieldName) : null;
        }

        /// <summary>The persistance of the schema, registered when it is not yet.</summary>
        public static MappingProjectInfoPersistance InitPersistance(Document doc, string schemaName, string fieldName, string documentation, string guid)
        {
            Schema schema = Schema.Lookup(new Guid(guid));
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(new Guid(guid));
                builder.SetSchemaName(schemaName);
                builder.SetDocumentation(documentation);
                builder.AddSimpleField(fieldName, typeof(string));
                schema = builder.Finish();
            }
            return new MappingProjectInfoPersistance(doc, schema, fieldName);
        }

        /// <summary>The saved mapping; an empty one when none is saved.</summary>
        public MappingInfo GetMappingInfo()
        {
            Entity entity = _doc.ProjectInformation.GetEntity(_schema);
            string xml = entity.IsValid() ? entity.Get<string>(_fieldName) : null;
            if (string.IsNullOrEmpty(xml))
            {
                return new MappingInfo();
            }
            using (StringReader reader = new StringReader(xml))
            {
                return (MappingInfo)MappingSerializer.Deserialize(reader);
            }
        }

        /// <summary>Saves the mapping in the document; needs an open transaction.</summary>
        public void SetMappingInfo(MappingInfo mappingInfo)
        {
            Entity entity = new Entity(_schema);
            entity.Set(_fieldName, Serializer.SerializeXmlToString(mappingInfo, MappingSerializer));
            _doc.ProjectInformation.SetEntity(entity);
        }
    }
}
