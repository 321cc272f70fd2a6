/*
 * A DataGridView text cell that remembers the tree row and column it was created for. Empty builds
 * a placeholder with no row or column that paints blank and, by default, uses the control
 * background. Paint adjusts the cell state and the value before passing them to the base painting.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ResultsExplorer.GridTree
{
    public class GridTreeTextBoxCell:DataGridViewTextBoxCell, IGridTreeCell
    {
        public bool IsEmpty { get; private set; }

        public GridTreeTextBoxCell(GridTreeRow row, GridTreeColumn column) : base()
        {
            MyGridTreeRow = row;
            MyGridTreeColumn = column;
        }

        public static GridTreeTextBoxCell Empty()
        {
            return Empty(true);
        }

        public static GridTreeTextBoxCell Empty(bool isLikeControl)
        {
            GridTreeTextBoxCell result = new GridTreeTextBoxCell(null, null);
            if (isLikeControl)
            {
                result.Style.BackColor = SystemColors.Control;
            }
            result.NoSelectionHighlight = true;
            // IsEmpty has a private setter, so only this factory can produce a cell that paints
            // blank.
            result.IsEmpty = true;
            return result;
        }

        public bool NoSelectionHighlight { get; set; }

        protected GridTreeRow MyGridTreeRow
        {
            get;
            set;
        }

        protected GridTreeColumn MyGridTreeColumn
        {
            get;
            set;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if (NoSelectionHighlight)
            {
                // Clearing the Selected bit makes the base class draw the cell in its normal
                // colors even while it is selected.
                cellState = cellState & (~DataGridViewElementStates.Selected);
            }
            if (IsEmpty)
            {
                // The stored value is untouched; only the text given to the base painter is
                // blanked.
                formattedValue = string.Empty;
            }
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }

        public GridTreeRow OwningGridTreeRow()
        {
            return MyGridTreeRow;
        }

        public GridTreeColumn OwningGridTreeColumn()
        {
            return MyGridTreeColumn;
        }

    }
}
