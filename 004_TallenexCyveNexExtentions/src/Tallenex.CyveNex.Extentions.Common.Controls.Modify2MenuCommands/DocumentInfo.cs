using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>A document of the session as the commands see it: the project itself, or a linked model with its link instance.</summary>
    public class DocumentInfo
    {
        public Document document;
        public string documentTitle;
        public Instance instance;

        /// <summary>The project (unless onlyLinked) and each model linked into it.</summary>
        public static List<DocumentInfo> GetAllDocumentsInformation(Document project, bool onlyLinked)
        {
            List<DocumentInfo> documents = new List<DocumentInfo>();
            if (!onlyLinked)
            {
                documents.Add(new DocumentInfo { document = project, documentTitle = project.Title });
            }
            foreach (RevitLinkInstance link in new FilteredElementCollector(project).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>())
            {
                Document linked = link.GetLinkDocument();
                if (linked != null)
                {
                    documents.Add(new DocumentInfo { document = linked, documentTitle = linked.Title, instance = link });
                }
            }
            return documents;
        }
    }
}
