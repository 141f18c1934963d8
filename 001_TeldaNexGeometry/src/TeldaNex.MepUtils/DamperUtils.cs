using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace TeldaNex.MepUtils
{
    public class DamperUtils
    {
        /// <summary>
        /// The duct accessory types (the dampers) loaded in the document.
        /// </summary>
        public static List<Element> GetDamperElementTypes(Document doc)
        {
            return new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_DuctAccessory).WhereElementIsElementType().ToElements().ToList();
        }
    }
}
