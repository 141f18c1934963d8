using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.ElementExtentions;
using Tallenex.Mui;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>
    /// The controller of a modify form's browser: the grouping it stores (serializationName), the file of the parameters
    /// chosen for its columns and the parameters the form shows by default.
    /// </summary>
    public class ElementInfoControlerModify2 : BidBrowserControler
    {
        public string SelectedParametersFile;
        public List<ParameterInfo> FormDefaultParameters;

        /// <summary>The configuration the form falls back on, when one is set: it is told the categories of the selection it shows.</summary>
        public ElementInfoControlerModify2 DefaultConfiguration;

        /// <summary>The categories of the selection that the form shows (SetCategoryData).</summary>
        public HashSet<ElementId> CategoryData;

        public void SetCategoryData(HashSet<ElementId> categories)
        {
            CategoryData = categories;
        }

        public ElementInfoControlerModify2()
        {
        }

        public ElementInfoControlerModify2(string serializationName, string selectedParametersFile)
        {
            Init(serializationName, selectedParametersFile);
        }

        public void Init(string serializationName, string selectedParametersFile)
        {
            this.serializationName = serializationName;
            SelectedParametersFile = selectedParametersFile;
        }

        /// <summary>
        /// The file of the parameters chosen for the selected categories' columns: sp_[category].xml for one category (its name in
        /// categoriesName), sp_Default.xml otherwise; null, with the message, when a category is not among those the form takes
        /// (categoryIds, when given).
        /// </summary>
        public string GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories, SelElementSet elements, ref string categoriesName, ref string msg, UIApplication uiApp, HashSet<int> categoryIds)
        {
            if (categoryIds != null && categories.Any(c => !categoryIds.Contains(c.IntegerValue)))
            {
                msg = Localization.GetString("messageCategoriesNotSupported");
                return null;
            }
            if (categories.Count != 1)
            {
                categoriesName = "";
                return "sp_Default.xml";
            }
            categoriesName = elements.Cast<Autodesk.Revit.DB.Element>().First(e => e.Category != null && categories.Contains(e.Category.Id)).Category.Name;
            return "sp_" + categoriesName + ".xml";
        }
    }
}
