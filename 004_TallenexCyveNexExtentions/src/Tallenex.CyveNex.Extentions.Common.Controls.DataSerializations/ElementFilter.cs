using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Tallenex.CyveNex.Extentions.Utilities;

namespace Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations
{
    /// <summary>
    /// The fields and groups the browser can group by; the chosen ones are kept in the tool's folder under SerializationName.
    /// </summary>
    public class ElementFilter
    {
        public List<Field> Fields = new List<Field>();
        public List<Group> Groups = new List<Group>();
        public string SerializationName;

        public Field GetField(string name)
        {
            return Fields.FirstOrDefault(f => f.Name == name);
        }

        /// <summary>The stored choice; null when none was stored.</summary>
        public ElementFilterSelected DeserializeSelected()
        {
            string fileName = ApplicationData.GetFileName(SerializationName, false);
            if (!File.Exists(fileName))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (ElementFilterSelected)new XmlSerializer(typeof(ElementFilterSelected)).Deserialize(stream);
            }
        }

        public void SerializeSelected(ElementFilterSelected filterSelected)
        {
            using (FileStream stream = File.Create(ApplicationData.GetFileName(SerializationName, true)))
            {
                new XmlSerializer(typeof(ElementFilterSelected)).Serialize(stream, filterSelected);
            }
        }
    }
}
