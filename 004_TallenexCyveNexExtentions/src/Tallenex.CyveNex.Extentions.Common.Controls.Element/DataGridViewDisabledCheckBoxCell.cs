/*
 * Paints editable cells as ordinary check boxes; read-only cells get the base background and
 * borders, with a disabled glyph drawn centred in place of the normal one.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Element
{
    /// <summary>
    /// A check box cell that is drawn greyed out while it is read-only.
    /// </summary>
    public class DataGridViewDisabledCheckBoxCell : DataGridViewCheckBoxCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value,
            object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Editable cells keep the standard painting.
            if (!ReadOnly)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            // Content foreground is left out so the base does not draw its own glyph under the
            // disabled one.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle,
                paintParts & ~DataGridViewPaintParts.ContentForeground);
            // The formatted value may be a bool or a CheckState; true or Checked draws checked,
            // anything else (false, null, Indeterminate) draws unchecked.
            CheckBoxState state = true.Equals(formattedValue) || CheckState.Checked.Equals(formattedValue) ? CheckBoxState.CheckedDisabled : CheckBoxState.UncheckedDisabled;
            Size size = CheckBoxRenderer.GetGlyphSize(graphics, state);
            // Centred with integer division: a 60×22 cell at (0,0) with a 13×13 glyph draws at
            // (23,4).
            CheckBoxRenderer.DrawCheckBox(graphics, new Point(cellBounds.X + (cellBounds.Width - size.Width) / 2, cellBounds.Y + (cellBounds.Height - size.Height) / 2), state);
        }
    }
}
