using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2MenuCommands
{
    using Element = Autodesk.Revit.DB.Element;

    /// <summary>Writes each element's elevation into a length parameter of it.</summary>
    public static class CalculateElevations
    {
        /// <summary>The share (percent) of an element's height that must lie below the origin for its bottom elevation to count as negative.</summary>
        public static double ProcentsToCountNegative = 50;

        /// <summary>
        /// The elevation of the element's bottom (with fromBottom) or of its insertion point, from the project's origin, into the
        /// parameter, within a transaction of the code's name unless one is running; the number of elements written. With
        /// procentsToCountNegative, a bottom below the origin by less than that share of the element's height counts as 0.
        /// </summary>
        public static int CalculateElevationss(string code, List<Element> elements, string parameterName, UIApplication uiApp, bool fromBottom, double procentsToCountNegative = 0)
        {
            Document document = uiApp.ActiveUIDocument.Document;
            Transaction transaction = document.IsModifiable ? null : new Transaction(document, code);
            transaction?.Start();
            int count = 0;
            foreach (Element element in elements)
            {
                BoundingBoxXYZ box = element.get_BoundingBox(null);
                XYZ point = element.GetLocationPointPoint();
                if ((fromBottom && box != null) || point != null)
                {
                    double elevation = fromBottom && box != null ? box.Min.Z : point.Z;
                    if (fromBottom && box != null && elevation < 0 && -elevation < (box.Max.Z - box.Min.Z) * procentsToCountNegative / 100)
                    {
                        elevation = 0;
                    }
                    count += element.SetParameterValue(parameterName, elevation) ? 1 : 0;
                }
            }
            transaction?.Commit();
            return count;
        }
    }
}
