using System.Data;
using Tallenex.CyveNex.Extentions.Common.Controls.DataSerializations;

namespace Tallenex.CyveNex.Extentions.Common.Controls
{
    /// <summary>
    /// Gives a browser the fields its rows can be grouped by and the grouping chosen and stored for them.
    /// </summary>
    public class BidBrowserControler
    {
        public string serializationName;

        /// <summary>The rows whose columns are the grouping fields.</summary>
        public DataTable DataTable;

        protected string groupingFileName
        {
            get { return serializationName ?? "grouping.XML"; }
        }

        public virtual void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = new ElementFilter { SerializationName = groupingFileName };
            if (DataTable != null)
            {
                foreach (DataColumn column in DataTable.Columns)
                {
                    filter.Fields.Add(new Field { Name = column.ColumnName });
                }
            }
            filterSelected = filter.DeserializeSelected() ?? new ElementFilterSelected();
        }
    }
}
