using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using TeldaNex.ElementExtentions;
using TeldaNex.ElementUtils;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2MenuCommands
{
    using Element = Autodesk.Revit.DB.Element;

    /// <summary>Copies the Mark of each opening's host into a parameter of the opening.</summary>
    public static class CopyHostElementMarkCommand
    {
        /// <summary>
        /// Takes the parameter and the elements from the grid's selection: the selected cells' column when it is a parameter of
        /// the type that the category's selected elements have (and may change, with writableOnly); false when so. True (pick them
        /// otherwise) when the selection gives none; pickParameter then tells that the selection spans other than one column.
        /// </summary>
        public static bool CopyHostElementMarkGetDataFromDataGridREFACTOREDaa(ref bool pickParameter, Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dataGridView, Document document, ParameterType parameterType, bool writableOnly)
        {
            elements = new List<Element>();
            List<DataGridViewCell> cells = dataGridView.SelectedCells.Cast<DataGridViewCell>().ToList();
            List<DataGridViewColumn> columns = cells.Select(c => c.OwningColumn).Distinct().ToList();
            pickParameter = columns.Count != 1;
            if (pickParameter)
            {
                return true;
            }
            string column = columns[0].DataPropertyName;
            foreach (DataGridViewRow row in cells.Select(c => c.OwningRow).Distinct())
            {
                ElementInfoCS info = ((DataRowView)row.DataBoundItem).Row[GlobalConstantsBid.BidBrowserField_AGAElementHid] as ElementInfoCS;
                Element element = info == null ? null : info.Element;
                Parameter parameter = element == null || element.Category == null || element.Category.Id != category.Id ? null : element.GetParameter(column);
                if (parameter != null && parameter.Definition.ParameterType == parameterType && (!writableOnly || !parameter.IsReadOnly))
                {
                    elements.Add(element);
                }
            }
            if (elements.Count == 0)
            {
                return true;
            }
            parameterName = column;
            return false;
        }

        /// <summary>Writes the Mark of each element's host into the element's text parameter; the number of elements written.</summary>
        public static int CopyHostElementMark(List<Element> elements, string parameterName)
        {
            int count = 0;
            foreach (Element element in elements)
            {
                Element host = element.GetHostElement();
                Parameter mark = host == null ? null : host.GetParameter(BuiltInParameter.ALL_MODEL_MARK);
                if (mark != null && element.SetParameterValue(parameterName, mark.AsString() ?? ""))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
