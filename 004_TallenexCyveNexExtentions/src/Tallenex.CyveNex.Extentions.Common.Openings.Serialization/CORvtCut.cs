using System.Collections.Generic;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// The crossings read from the model (or an interference report), one pair each.
    /// </summary>
    public class CORvtCut
    {
        public List<PelreLiaElementPair> Elements = new List<PelreLiaElementPair>();
    }
}
