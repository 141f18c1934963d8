using System;
using System.IO;

namespace Tallenex.CyveNex.Extentions.Utilities
{
    /// <summary>
    /// The tool's folder in the user's application data, and the files kept there.
    /// </summary>
    public class ApplicationData
    {
        public static string GetApplicationDataAndToolFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tallenex",
                typeof(ApplicationData).Assembly.GetName().Name);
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

        /// <summary>A copy of the file in the tool's folder under the given name; empty when it cannot be copied.</summary>
        public static string CopyFile2IsolatedStorage(string filePath, string fileName)
        {
            try
            {
                string copy = GetFileName(fileName, true);
                File.Copy(filePath, copy);
                return copy;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
