using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2MenuCommands
{
    using Element = Autodesk.Revit.DB.Element;

    /// <summary>Writes each element's insertion point, in the project's length units, into a text parameter of it.</summary>
    public class CalculateCoordinates
    {
        private readonly UIApplication _uiApp;
        private readonly bool _withElevation;

        public CalculateCoordinates(UIApplication uiApp, bool withElevation)
        {
            _uiApp = uiApp;
            _withElevation = withElevation;
        }

        /// <summary>"X; Y" (and "; Z" with elevation) into the parameter, within a transaction of the code's name unless one is running.</summary>
        public int Calculate(string code, List<Element> elements, string parameterName)
        {
            Document document = _uiApp.ActiveUIDocument.Document;
            DisplayUnitType unit = document.GetUnits().GetFormatOptions(UnitType.UT_Length).DisplayUnits;
            Transaction transaction = document.IsModifiable ? null : new Transaction(document, code);
            transaction?.Start();
            int count = 0;
            foreach (Element element in elements)
            {
                XYZ point = element.GetLocationPointPoint();
                if (point != null)
                {
                    string text = string.Join("; ", (_withElevation ? new[] { point.X, point.Y, point.Z } : new[] { point.X, point.Y })
                        .Select(v => UnitUtils.ConvertFromInternalUnits(v, unit).ToString("0.###", CultureInfo.InvariantCulture)));
                    count += element.SetParameterValue(parameterName, text) ? 1 : 0;
                }
            }
            transaction?.Commit();
            return count;
        }
    }
}
