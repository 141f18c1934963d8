using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace TeldaNex.ElementUtils
{
    public class SelectionUtils
    {
        /// <summary>
        /// The elements selected in the document; with categories, only those of the categories given by their integer ids.
        /// </summary>
        public static List<Element> GetElementsFromSelection(UIDocument uiDoc, List<int> categories = null)
        {
            return uiDoc.Selection.GetElementIds().Select(uiDoc.Document.GetElement)
                .Where(e => e != null && (categories == null || (e.Category != null && categories.Contains(e.Category.Id.IntegerValue))))
                .ToList();
        }

        /// <summary>
        /// Whether the selection holds elements of more than one category.
        /// </summary>
        public static bool IsMultipleCategoriesSelected(UIDocument uiDoc)
        {
            return GetElementsFromSelection(uiDoc).Select(e => e.Category?.Id).Distinct().Count() > 1;
        }

        /// <summary>
        /// Makes the elements the selection; with showElements, also brings them into view.
        /// </summary>
        public static void SelectElements(UIDocument uiDoc, List<Element> elements, bool showElements)
        {
            List<ElementId> ids = elements.Select(e => e.Id).ToList();
            uiDoc.Selection.SetElementIds(ids);
            if (showElements && ids.Count > 0)
            {
                uiDoc.ShowElements(ids);
            }
        }

        /// <summary>
        /// Asks the user to pick one object in the model that the filter allows, with the prompt in the status bar; the picked element,
        /// or null when the user cancels and cancelling is allowed (otherwise the cancel goes on to the caller).
        /// </summary>
        public static Element PromptUserToSelectInModel(UIDocument uiDoc, ObjectType objectType, ISelectionFilter filter, string prompt, bool allowCancel)
        {
            try
            {
                return uiDoc.Document.GetElement(uiDoc.Selection.PickObject(objectType, filter, prompt).ElementId);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) when (allowCancel)
            {
                return null;
            }
        }
    }
}
