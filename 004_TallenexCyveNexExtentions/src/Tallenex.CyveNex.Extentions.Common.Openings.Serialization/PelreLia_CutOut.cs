using Tallenex.CyveNex.Extentions.Common.Openings;

namespace Tallenex.CyveNex.Extentions.Common.Openings.Serialization
{
    /// <summary>
    /// A saved cut-out: the opening element (unique id and id) and the crossing it was made for.
    /// </summary>
    public class PelreLia_CutOut
    {
        public string UID;
        public int Id;
        public PelreLiaElementPair ElementPair;
        public ElementChangeType changeType = ElementChangeType.NotChanged;
        public bool changedInSession;

        public PelreLia_CutOut()
        {
        }

        public PelreLia_CutOut(string uid, int id, PelreLiaElementPair elementPair)
        {
            UID = uid;
            Id = id;
            ElementPair = elementPair;
        }
    }
}
