/*
 * A numeric spin cell with up and down buttons drawn at its right edge. Clicks or PageUp/PageDown
 * change the value by a step, and holding a button repeats the change on a timer. Steps can vary
 * with the value through sorted thresholds, and SetValue refuses values outside Minimum..Maximum
 * unless that range is empty. A change is copied to other selected active spin cells in the same
 * column. Paint records the button rectangles that the mouse handlers hit-test.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Design;

namespace ResultsExplorer.GridTree
{
	public class GridTreeNumericUpDown : GridTreeTextBoxCell
	{
		public delegate void ChangeValueHandler(IGridTreeNodeObject nodeObject, GridTreeNumericUpDown numUpDown);
		public event ChangeValueHandler OnValueChanged = null;

		public GridTreeNumericUpDown(GridTreeRow row, GridTreeColumn column)
			: base(row, column)
		{
			IsActive = true;

			// With Maximum equal to Minimum, SetValue accepts any value, so the cell is unbounded
			// until a real range is set.
			Minimum = 0.0;
			Maximum = 0.0;
			Step = 1.0;

			StepUpChangeList = new SortedList<double, double>();
			ViewPercent = false;

			this.Value = string.Empty;

			NoSelectionHighlight = false;

			TimerMouse = new System.Windows.Forms.Timer();
			TimerMouse.Tick += new EventHandler(mouseTimer_Tick);
		}

		~GridTreeNumericUpDown()
		{
			if (TimerMouse != null)
			{
				TimerMouse.Tick -= new EventHandler(mouseTimer_Tick);
				TimerMouse.Dispose();
				TimerMouse = null;
			}
		}

		public double Maximum { get; set; }
		public double Minimum { get; set; }
		public double Step { get; set; }
		public bool ViewPercent { get; set; }
		public bool IsActive { get; set; }

		private const int TimerMouseInterval = 100;
		private const int TimerMouseIntervalFirst = 500;
		/// <summary>
		/// Maps a value threshold to the step used from that value upward. Keeping it sorted lets
		/// ChangeValue scan the thresholds in ascending order.
		/// </summary>
		private SortedList<double, double> StepUpChangeList;
		private const double StepCompareEps = 1e-05;

		private Rectangle SpinUpRelativeRectangle = new Rectangle();
		private Rectangle SpinDownRelativeRectangle = new Rectangle();

		private bool IsSpinUpClicked = false;
		private bool IsSpinDownClicked = false;
		private bool IsSpinUpHot = false;
		private bool IsSpinDownHot = false;
		private bool IsTimerMouseSet = false;

		private System.Windows.Forms.Timer TimerMouse = null;

		/// <summary>
		/// A threshold within 1e-5 of an existing key replaces that key's step instead of adding a
		/// near-duplicate key.
		/// </summary>
		public void AddStepUpChange(double value, double step)
		{
			if (StepUpChangeList == null)
			{
				StepUpChangeList = new SortedList<double, double>();
			}
			foreach (double sulValue in StepUpChangeList.Keys)
			{
				if (Math.Abs(sulValue - value) < StepCompareEps)
				{
					StepUpChangeList[sulValue] = step;
					return;
				}
			}
			StepUpChangeList.Add(value, step);
		}

		public bool SetValue(double newValue)
		{
			// Both ends of the range are inclusive. Example: with 0..10, 10 is accepted, while
			// 10.5 returns false without raising OnValueChanged.
			if(Maximum <= Minimum || (newValue >= Minimum && newValue <= Maximum))
			{
				Value = newValue;
				ValueChanged();
				return true;
			}
			else
			{
				return false;
			}
		}

		public void ValueChanged()
		{
			if (OnValueChanged != null)
			{
				OnValueChanged( OwningGridTreeRow().GetDataObject(), this);
			}
		}

		/// <summary>
		/// A press on a spin button changes the value once right away and starts the repeat timer
		/// with a 500 ms first delay; each tick then uses 100 ms.
		/// </summary>
		protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
		{
			IsSpinUpClicked = false;
			IsSpinDownClicked = false;
			if (IsActive)
			{
				if (SpinUpRelativeRectangle.Contains(e.Location))
				{
					IsSpinUpClicked = true;
					ChangeValue(true);
				}
				else if (SpinDownRelativeRectangle.Contains(e.Location))
				{
					IsSpinDownClicked = true;
					ChangeValue(false);
				}

				if (IsSpinUpClicked || IsSpinDownClicked)
					if (TimerMouse != null)
					{
						TimerMouse.Interval = TimerMouseIntervalFirst;
						TimerMouse.Start();
						IsTimerMouseSet = true;
					}
			}
			base.OnMouseDown(e);
		}

		private void mouseTimer_Tick(Object sender, EventArgs e)
		{
			if (IsActive)
			{
				TimerMouse.Interval = TimerMouseInterval;
				ChangeValue(IsSpinUpClicked);
			}
		}

		/// <summary>
		/// Releasing the mouse stops the repetition and clears the pressed flags that the painter
		/// reads.
		/// </summary>
		protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
		{
			if (IsTimerMouseSet)
			{
				if (TimerMouse != null)
				{
					TimerMouse.Stop();
				}
				IsTimerMouseSet = false;
			}
			IsSpinDownClicked = false;
			IsSpinUpClicked = false;
			base.OnMouseUp(e);
		}

		protected override void OnMouseLeave(int rowIndex)
		{
			IsSpinDownHot = false;
			IsSpinUpHot = false;
			
			base.OnMouseLeave(rowIndex);
		}

		protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
		{
			IsSpinDownHot = SpinDownRelativeRectangle.Contains(e.Location);
			IsSpinUpHot = SpinUpRelativeRectangle.Contains(e.Location);
			base.OnMouseMove(e);
		}

		protected override void OnKeyUp(KeyEventArgs e, int rowIndex)
		{
			MyGridTreeRow.Grid.KeepSelection = false;
			base.OnKeyUp(e, rowIndex);
		}

		/// <summary>
		/// KeepSelection is set while a key is down and cleared on key up. Space starts editing,
		/// PageUp/PageDown step the value, and any other key reaches the base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
		{
			MyGridTreeRow.Grid.KeepSelection = true;
			if (e.KeyCode == Keys.Space)
			{
				DataGridView.BeginEdit(false);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.PageUp)
			{
				ChangeValue(true);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.PageDown)
			{
				ChangeValue(false);
				e.Handled = true;
			}
			else
			{
				base.OnKeyDown(e, rowIndex);
			}
		}

		public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
		}

		public const int SpinWidth = 17;
		public const int SpinHeight = 10;

		/// <summary>
		/// When active, the shown text is built from the double Value. With ViewPercent it is a
		/// percentage with up to two decimals (0.125 shows 12.5%); otherwise it is the plain
		/// number.
		/// </summary>
		protected override void Paint(System.Drawing.Graphics graphics, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle cellBounds, int rowIndex, System.Windows.Forms.DataGridViewElementStates cellState, object value, object formattedValue, string errorText, System.Windows.Forms.DataGridViewCellStyle cellStyle, System.Windows.Forms.DataGridViewAdvancedBorderStyle advancedBorderStyle, System.Windows.Forms.DataGridViewPaintParts paintParts)
		{
			if (IsActive)
			{
				if (ViewPercent)
				{
					formattedValue = string.Format("{0:0.##}%", 100 * (double)Value);
				}
				else
				{
					formattedValue = string.Format("{0}", (double)Value);
				}
			}

			base.Paint(
				graphics,
				clipBounds,
				cellBounds,
				rowIndex,
				cellState,
				value,
				formattedValue,
				errorText,
				cellStyle,
				advancedBorderStyle,
				paintParts);

			if (IsActive)
			{
				PaintSpinBox(graphics, cellBounds, cellState);
			}
		}

		/// <summary>
		/// Rectangles are stored relative to the cell for hit tests and offset by the cell origin
		/// for drawing. With visual styles each button is half the cell height: in a 24-pixel cell,
		/// up spans pixels 0 to 11 and down spans 11 to 22. Without styles each button is
		/// SpinHeight tall and they meet near the middle.
		/// </summary>
		private void PaintSpinBox(Graphics graphics, Rectangle cellBounds, DataGridViewElementStates cellState)
		{
			// determine if we will draw with the system styles or not. We only do this if the style system is supported.
			bool fromStyle = ScrollBarRenderer.IsSupported;

			// the spin up button is positions so it occupies the upper half in the available cell space. this includes the border around it. So we have to offset for that.
			SpinUpRelativeRectangle = new Rectangle(cellBounds.Width - SpinWidth - 1, fromStyle ? 0 : (cellBounds.Height / 2) - SpinHeight, SpinWidth, fromStyle ? (cellBounds.Height / 2) : SpinHeight);
			Rectangle spinUpRectangle = new Rectangle(new Point(cellBounds.Left + SpinUpRelativeRectangle.Left, cellBounds.Top + SpinUpRelativeRectangle.Top), SpinUpRelativeRectangle.Size);
			PaintSpinButton(graphics, cellState, fromStyle, spinUpRectangle, ResultsExplorer.Properties.Resources.IMAGE_SpinUp, IsSpinUpClicked, IsSpinUpHot);

			// The spin down button is positioned right under the mid of the cell, including the border around it. So we have to offset for that.
			SpinDownRelativeRectangle = new Rectangle(cellBounds.Width - SpinWidth - 1, (cellBounds.Height / 2) - 1, SpinWidth, fromStyle ? (cellBounds.Height / 2) : SpinHeight);
			Rectangle spinDownRectangle = new Rectangle(new Point(cellBounds.Left + SpinDownRelativeRectangle.Left, cellBounds.Top + SpinDownRelativeRectangle.Top), SpinDownRelativeRectangle.Size);
			PaintSpinButton(graphics, cellState, fromStyle, spinDownRectangle, ResultsExplorer.Properties.Resources.IMAGE_SpinDown, IsSpinDownClicked, IsSpinDownHot);
		}

		/// <summary>
		/// Visual-style drawing uses pressed, hot or normal states; classic drawing uses pushed or
		/// normal. The arrow bitmap is centred in the button.
		/// </summary>
		private void PaintSpinButton(Graphics graphics, DataGridViewElementStates cellState, bool fromStyle, Rectangle rectangle, Bitmap bitmap, bool isClicked, bool isHot)
		{
			if (fromStyle)
			{
				ButtonRenderer.DrawButton(graphics, rectangle, isClicked ? System.Windows.Forms.VisualStyles.PushButtonState.Pressed : isHot ? System.Windows.Forms.VisualStyles.PushButtonState.Hot : System.Windows.Forms.VisualStyles.PushButtonState.Normal);
			}
			else
			{
				ControlPaint.DrawButton(graphics, rectangle, isClicked ? ButtonState.Pushed : ButtonState.Normal);
			}

			graphics.DrawImageUnscaled(bitmap, new Rectangle(new Point(rectangle.Left + (rectangle.Width - bitmap.Width) / 2, rectangle.Top + (rectangle.Height - bitmap.Height) / 2), bitmap.Size));
		}

		/// <summary>
		/// The step comes from the largest threshold at or below the current value, falling back to
		/// Step. A threshold equal to the value counts only when increasing, so stepping down from
		/// a boundary uses the lower range's step. Example: with thresholds {0:1, 10:5} and value
		/// 10, up gives 15 and down gives 9.
		/// </summary>
		private void ChangeValue(bool increase)
		{
			double value = (double)Value;
			double step = Step;
			if (StepUpChangeList.Count > 0)
			{
				foreach (double compValue in StepUpChangeList.Keys)
				{
					double diff = compValue - value;
					if (diff - StepCompareEps > 0)
					{
						break;
					}
					else if (Math.Abs(diff) <= StepCompareEps && !increase)
					{
						break;
					}

					step = StepUpChangeList[compValue];
				}
			}

			value += ((increase ? 1 : -1) * step);

			// Only an accepted change is passed on. Inside a multi-cell selection that contains
			// this cell, the selection is kept and each other active spin cell in this column gets
			// the value through its own range check. A multi-selection without this cell is
			// released.
			if (SetValue(value))
			{
				if (DataGridView.SelectedCells.Count > 1)
				{
					if (DataGridView.SelectedCells.Contains(this))
					{
						MyGridTreeRow.Grid.KeepSelection = true;
						foreach (DataGridViewCell currCell in DataGridView.SelectedCells)
						{
							if (currCell.ColumnIndex == ColumnIndex && !(currCell == this))
							{
								GridTreeNumericUpDown numericUD = currCell as GridTreeNumericUpDown;
								if (numericUD != null)
								{
									if(numericUD.IsActive)
									{
										numericUD.SetValue(value);
									}
								}
							}
						}
					}
					else
					{
						MyGridTreeRow.Grid.KeepSelection = false;
					}
				}
			}
		}
	}
}
