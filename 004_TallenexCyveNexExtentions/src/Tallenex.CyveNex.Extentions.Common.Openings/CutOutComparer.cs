using System.Collections.Generic;
using System.Linq;
using Tallenex.CyveNex.Extentions.Common.Openings.Serialization;

namespace Tallenex.CyveNex.Extentions.Common.Openings
{
    /// <summary>
    /// Tells crossings apart: the same crossing, a crossing joined into an opening, the crossings a joined opening was made of.
    /// </summary>
    public static class CutOutComparer
    {
        /// <summary>
        /// Whether the two pairs are the same crossing: the same cutting element (by IFC GUID for IFC elements) in the same host, in the same files.
        /// </summary>
        public static bool IsEqual(PelreLiaElementPair pair1, PelreLiaElementPair pair2)
        {
            if (pair1 == null || pair2 == null)
            {
                return false;
            }
            bool sameMain = pair1.IsIFCElement && pair2.IsIFCElement ? pair1.IFC_GUID == pair2.IFC_GUID : pair1.Main.Id == pair2.Main.Id;
            return sameMain && pair1.Linked.Id == pair2.Linked.Id
                && (pair1.Main.LinkedFileName ?? string.Empty) == (pair2.Main.LinkedFileName ?? string.Empty)
                && (pair1.Linked.LinkedFileName ?? string.Empty) == (pair2.Linked.LinkedFileName ?? string.Empty);
        }

        /// <summary>
        /// Whether pair is the opening's crossing or one of the crossings the opening was joined from, at any depth.
        /// </summary>
        public static bool IsEqualOrSubOpening(PelreLiaElementPair pair, PelreLiaElementPair opening)
        {
            return GetLowestLevelOpenings(opening).Any(p => IsEqual(pair, p)) || IsEqual(pair, opening);
        }

        public static bool IsOpeningJoined(PelreLiaElementPair pair)
        {
            return pair.SubOpenings != null && pair.SubOpenings.Count > 0;
        }

        /// <summary>
        /// The crossings a joined opening was made of, at the lowest level; the pair itself when it is not joined.
        /// </summary>
        public static List<PelreLiaElementPair> GetLowestLevelOpenings(PelreLiaElementPair pair)
        {
            return IsOpeningJoined(pair) ? pair.SubOpenings.SelectMany(GetLowestLevelOpenings).ToList() : new List<PelreLiaElementPair> { pair };
        }
    }
}
