using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TeldaNex.ElementUtils
{
    public class DocumentRefreshUtils
    {
        /// <summary>
        /// Brings the document's geometry up to date after changes in the open transaction.
        /// </summary>
        public static void RegenerateDocument(Document doc)
        {
            doc.Regenerate();
        }

        /// <summary>
        /// Regenerates the document in an open transaction (a committed one was regenerated on commit) and redraws the active view.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(Document doc)
        {
            if (doc.IsModifiable)
            {
                doc.Regenerate();
            }
            new UIDocument(doc).RefreshActiveView();
        }
    }
}
