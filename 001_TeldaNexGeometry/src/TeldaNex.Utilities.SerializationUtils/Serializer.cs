/*
 * Writes objects as XML through a given XmlSerializer, to a UTF-8 file or to a string, and reads
 * an object of a given type back from XML text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace TeldaNex.Utilities.SerializationUtils
{
    public class Serializer
    {
        public static void SerializeXMLToFile(object serializationObject, string fileName, XmlSerializer serializer)
        {
            // append is false, so an existing file is overwritten.
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                serializer.Serialize(writer, serializationObject);
            }
        }

        public static string SerializeXmlToString(object serializationObject, XmlSerializer serializer)
        {
            using (StringWriter writer = new StringWriter())
            {
                // The XML declaration written here names UTF-16, the StringWriter's encoding.
                serializer.Serialize(writer, serializationObject);
                return writer.ToString();
            }
        }

        /// <summary>The object of the type that the XML text holds.</summary>
        public static object DeserializeXml(string xml, Type type)
        {
            using (StringReader reader = new StringReader(xml))
            {
                // A new serializer is built on each call.
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
