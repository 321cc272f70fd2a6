/*
 * Paints a progress-bar cell whose Value holds a percentage, drawing the bar through the shared
 * progress painter with the whole-number percentage text on top. SetProgress and GetProgress read
 * and write Value directly.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ResultsExplorer.GridTree
{
	public class GridTreeProgressBar : GridTreeTextBoxCell, IGridTreeProgressCell
	{
		public GridTreeProgressBar(GridTreeRow row, GridTreeColumn column) :
			this(row, column, 0)
		{
		}

		public GridTreeProgressBar(GridTreeRow row, GridTreeColumn column, double percent)
			: base(row, column)
		{
			this.Value = percent;
		}

		private const string percentFormat = "{0:0}%";

		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, System.Windows.Forms.DataGridViewElementStates cellState, object value, object formattedValue, string errorText, System.Windows.Forms.DataGridViewCellStyle cellStyle, System.Windows.Forms.DataGridViewAdvancedBorderStyle advancedBorderStyle, System.Windows.Forms.DataGridViewPaintParts paintParts)
		{
			if (Convert.ToInt16(value) == 0 || value == null) value = 0;

			// The value is rounded to a whole percentage and scaled to a fraction; for example,
			// 37.6 becomes 38 and then 0.38.
			int intValue = Convert.ToInt32(value);
			float percent = intValue / 100.0F;

			Brush backColorBrush = new SolidBrush(cellStyle.BackColor);
			Brush foreColorBrush = new SolidBrush(cellStyle.ForeColor);

			// The selection background is left out so the selection color does not show behind the
			// bar.
			base.Paint(  graphics,
				 clipBounds,
				 cellBounds,
				 rowIndex,
				 cellState,
				 value,
				 formattedValue,
				 errorText,
				 cellStyle,
				 advancedBorderStyle,
				 paintParts & ~DataGridViewPaintParts.SelectionBackground );

			float textStart, textVert;

			string percentStr = string.Format(percentFormat, intValue);
			GridTreeProgressPainter.GetTextPosition(percentStr, cellBounds, cellStyle, out textStart, out textVert);

			// Negative values draw no bar, only the text, and on the current row that text uses
			// the selection fore color.
			if (percent >= 0)
			{
				GridTreeProgressPainter.Paint(graphics, percent, cellBounds);
				graphics.DrawString(percentStr, cellStyle.Font, foreColorBrush, textStart, textVert);
			}
			else
			{
				if (DataGridView.CurrentRow != null && DataGridView.CurrentRow.Index == rowIndex)
				{
					using (Brush selectionForeColor = new SolidBrush(cellStyle.SelectionForeColor))
					{
						graphics.DrawString(percentStr, cellStyle.Font, selectionForeColor, textStart, textVert);
					}
				}
				else
				{
					graphics.DrawString(percentStr, cellStyle.Font, foreColorBrush, textStart, textVert);
				}
			}

			backColorBrush.Dispose();
			foreColorBrush.Dispose();
		}

		#region IGridTreeProgressCell Members

		public void SetProgress(double percent)
		{
			this.Value = percent;
		}

		public double GetProgress()
		{
			return (double)Value;
		}

		#endregion
	}
}
