namespace Tallenex.CyveNex.Extentions.Common.Linq
{
    /// <summary>
    /// A row of a query together with the element pair it holds.
    /// </summary>
    public class ea<TRow, TElementPair>
    {
        public TRow myRow;
        public TElementPair oElementPair;

        public ea(TRow myRow, TElementPair oElementPair)
        {
            this.myRow = myRow;
            this.oElementPair = oElementPair;
        }
    }
}
