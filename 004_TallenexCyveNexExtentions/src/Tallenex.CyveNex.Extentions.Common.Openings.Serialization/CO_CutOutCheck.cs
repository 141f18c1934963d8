using System.Collections.Generic;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// A row's comparison of the saved cut-outs (Old) with the crossings read now (New).
    /// </summary>
    public class CO_CutOutCheck
    {
        public List<PelreLia_CutOut> Old = new List<PelreLia_CutOut>();
        public List<PelreLiaElementPair> New = new List<PelreLiaElementPair>();

        public void AddOld(PelreLia_CutOut cutOut)
        {
            Old.Add(cutOut);
        }

        public void AddNew(PelreLiaElementPair elementPair)
        {
            New.Add(elementPair);
        }
    }
}
