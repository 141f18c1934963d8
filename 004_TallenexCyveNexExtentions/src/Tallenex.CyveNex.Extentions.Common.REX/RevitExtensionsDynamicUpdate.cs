using System;
using Autodesk.Revit.DB;

namespace Tallenex.CyveNex.Extentions.Common.REX
{
    /// <summary>
    /// The dynamic update of Autodesk's Revit Extensions, which regenerate their elements when hosts change. An add-in cannot
    /// touch another add-in's updaters, so the switch is shared through the Revit session's application domain, as
    /// ConfigAppDomain shares the tool's settings.
    /// </summary>
    public class RevitExtensionsDynamicUpdate
    {
        /// <summary>
        /// Turns the dynamic update of Revit Extensions off for the document while openings are cut in its hosts.
        /// </summary>
        public static void TurnOffRevitExtensionsDynamicUpdate(Document document)
        {
            AppDomain.CurrentDomain.SetData(GetKey(document), false);
        }

        private static string GetKey(Document document)
        {
            return "RevitExtensions.DynamicUpdate." + (string.IsNullOrEmpty(document.PathName) ? document.Title : document.PathName);
        }
    }
}
