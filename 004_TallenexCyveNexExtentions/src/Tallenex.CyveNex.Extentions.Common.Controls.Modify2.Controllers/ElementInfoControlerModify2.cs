using System.Collections.Generic;
using TeldaNex.ElementExtentions;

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
    }
}
