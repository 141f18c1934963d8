using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tallenex.CyveNex.CutOpeningPro.Forms.Common;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;
using Tallenex.CyveNex.Extentions.Utilities;
using WelvoDex;

namespace Tallenex.CyveNex.CutOpeningPro.Forms
{
    /// <summary>
    /// Members of the openings form that its parts call and none of them declares.
    /// </summary>
    public partial class MODIFY2_TEST
    {
        /// <summary>The file "insert now" writes the read elements' cut-outs to, in the tool's folder.</summary>
        private const string InsertNowFileName = "CutOpenings_InsertNow.xml";

        /// <summary>
        /// Insert now (read elements): writes the cut-outs of the rows the grid shows to the tool's file and closes the form
        /// with OK, so that the insert form opens on that file (ReselectXMlFullFilePath).
        /// </summary>
        private void btInsertNow_Click(object sender, EventArgs e)
        {
            CORvtCut oCut = new CORvtCut();
            oCut.Elements = new List<PelreLiaElementPair>();
            oCut = GetInfoForExport_ReadElements(oCut, true);
            ReselectXMlFullFilePath = ApplicationData.GetFileName(InsertNowFileName, true);
            CORvtUtilities.SerializeXml(oCut, ReselectXMlFullFilePath);
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>Inserts the pair's opening into its host and adds it to the form's cut-outs (see AddOpeningsManager.AddOpening).</summary>
        private PelreLia_CutOut AddOpening(ref PelreLiaElementPair oElementPair, ref int proceededElements, ref int addedElements, bool writeParams = false)
        {
            return new AddOpeningsManager(uiApp).AddOpening(ref oElementPair, ref proceededElements, ref addedElements, _PelreLia_CutOuts, writeParams);
        }
    }
}
