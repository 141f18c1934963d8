using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Tallenex.CyveNex.Extentions.Common.Openings;
using TeldaNex.Utilities.SerializationUtils;

namespace Tallenex.CyveNex.Extentions.Common.Persistence
{
    /// <summary>
    /// The inserted fire dampers, kept by their unique ids as XML in a schema of the document's project information.
    /// </summary>
    public class DampersProjectInfoPersistence
    {
        private static readonly Guid SchemaGuid = new Guid("3D7A1C52-8E4B-4F2A-9C61-5B0D2E7F1A38");
        private const string SchemaName = "PelreLia_FireDampers";
        private const string FieldName = "Dampers";
        private static readonly XmlSerializer DampersSerializer = new XmlSerializer(typeof(List<DamperInfo>));

        private readonly Document _doc;
        private readonly Dictionary<string, DamperInfo> _dampers = new Dictionary<string, DamperInfo>();

        private DampersProjectInfoPersistence(Document doc, List<DamperInfo> dampers)
        {
            _doc = doc;
            foreach (DamperInfo damper in dampers)
            {
                _dampers[damper.damperUID] = damper;
            }
        }

        /// <summary>The dampers saved in the document; null when it holds none.</summary>
        public static DampersProjectInfoPersistence InitIfExists(Document doc)
        {
            Schema schema = Schema.Lookup(SchemaGuid);
            Entity entity = schema == null ? null : doc.ProjectInformation.GetEntity(schema);
            if (entity == null || !entity.IsValid())
            {
                return null;
            }
            using (StringReader reader = new StringReader(entity.Get<string>(FieldName)))
            {
                return new DampersProjectInfoPersistence(doc, (List<DamperInfo>)DampersSerializer.Deserialize(reader));
            }
        }

        /// <summary>No dampers yet; registerSchema registers the schema they are saved in when it is not yet.</summary>
        public static DampersProjectInfoPersistence Init(Document doc, bool registerSchema)
        {
            if (registerSchema && Schema.Lookup(SchemaGuid) == null)
            {
                SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
                builder.SetSchemaName(SchemaName);
                builder.AddSimpleField(FieldName, typeof(string));
                builder.Finish();
            }
            return new DampersProjectInfoPersistence(doc, new List<DamperInfo>());
        }

        public List<DamperInfo> GetAllDamperInfo()
        {
            return _dampers.Values.ToList();
        }

        public void SetDamperInfo(string damperUID, DamperInfo damperInfo)
        {
            _dampers[damperUID] = damperInfo;
        }

        public void RemoveDamperInfo(DamperInfo damperInfo)
        {
            _dampers.Remove(damperInfo.damperUID);
        }

        /// <summary>Saves the dampers in the document, in a transaction of its own when asked; else inside the open one.</summary>
        public void Serialize(bool ownTransaction)
        {
            Transaction transaction = ownTransaction ? new Transaction(_doc, SchemaName) : null;
            transaction?.Start();
            Entity entity = new Entity(Schema.Lookup(SchemaGuid));
            entity.Set(FieldName, Serializer.SerializeXmlToString(_dampers.Values.ToList(), DampersSerializer));
            _doc.ProjectInformation.SetEntity(entity);
            transaction?.Commit();
        }
    }
}
