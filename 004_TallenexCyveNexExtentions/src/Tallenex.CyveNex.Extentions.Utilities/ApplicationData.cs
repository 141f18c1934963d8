using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// The tool's folder in the user's application data, and the files kept there.
    /// </summary>
    public class ApplicationData
    {
        /// <summary>
        /// The product's and tool's folder the tool was set up with (ConfigAppDomain), else Tallenex and the tool's assembly name.
        /// </summary>
        public static string GetApplicationDataAndToolFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                string.IsNullOrEmpty(Common.ConfigAppDomain.Product) ? "Tallenex" : Common.ConfigAppDomain.Product,
                string.IsNullOrEmpty(Common.ConfigAppDomain.SubProduct) ? typeof(ApplicationData).Assembly.GetName().Name : Common.ConfigAppDomain.SubProduct);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetFileName(string fileName, bool deleteIfExist)
        {
            string fullFileName = Path.Combine(GetApplicationDataAndToolFolder(), fileName);
            if (deleteIfExist && File.Exists(fullFileName))
            {
                File.Delete(fullFileName);
            }
            return fullFileName;
        }

        /// <summary>
        /// Writes the object as XML to the named file in the tool's folder.
        /// </summary>
        public static void SerializeXml(object serializationObject, string fileName)
        {
            Serializer.SerializeXml(serializationObject, GetFileName(fileName, false));
        }

        /// <summary>
        /// The object of the given type read from the named XML file in the tool's folder; null when there is no such file.
        /// </summary>
        public static object DeserializeXml(Type serializationClass, string fileName)
        {
            string fullFileName = GetFileName(fileName, false);
            if (!File.Exists(fullFileName))
            {
                return null;
            }
            using (XmlReader reader = XmlReader.Create(fullFileName, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return new XmlSerializer(serializationClass).Deserialize(reader);
            }
        }

        /// <summary>
        /// Copies the file into the tool's folder under the given name and returns the copy's path.
        /// </summary>
        public static string CopyFile2IsolatedStorage(string sourceFileName, string fileName)
        {
            string fullFileName = GetFileName(fileName, true);
            File.Copy(sourceFileName, fullFileName);
            return fullFileName;
        }
    }
}
