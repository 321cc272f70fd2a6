/*
 * Draws and handles the tree cell of a grid row: dotted connector lines, an expand/collapse box, a
 * check box or radio button, and optionally a progress background. UpdateStyle pads the text so it
 * clears these drawings. Paint recomputes cell-relative hit areas for the glyph, check control and
 * text, and the mouse handlers test clicks against them. A single click on a parent's text waits
 * one double-click interval, so a double click can toggle expansion instead of the check.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ResultsExplorer.GridTree
{
	public class GridTreeNode : GridTreeTextBoxCell, IGridTreeProgressCell
	{
		public enum ECheckState
		{
			Checked,
			Unchecked,
			Undefined,
		};

		public enum EControlMode
		{
			None,
			CheckBox,
			RadioButton,
		};

		ECheckState CheckState = ECheckState.Unchecked;

		public bool ProgressMode { get; set; }
		public EControlMode ControlMode { get; set; }

		/// <summary>
		/// Layout constants in pixels: Margin is the offset to the first glyph column, Indent is
		/// the step per tree level, and the glyph box and check control are squares of these sizes.
		/// </summary>
		const int Margin = 14;
		const int Indent = 20;
		const int Space = 2;
		const int GlyphSize = 8;
		const int CheckControlSize = 13;
		const int CheckControlSpace = 6;

		/// <summary>
		/// Hit areas set during Paint, relative to the cell's top-left corner like mouse event
		/// locations; they stay empty until the cell is first painted.
		/// </summary>
		Rectangle GlyphArea;
		Rectangle CheckControlArea;
		Rectangle TextArea;

		public GridTreeNode(GridTreeRow row, GridTreeColumn column)
			: base(row, column)
		{
			IsVisible = true;
			ControlMode = EControlMode.CheckBox;

			clickFlag = false;
			clickTimer = new Timer();
			clickTimer.Interval = SystemInformation.DoubleClickTime;
			clickTimer.Tick += new EventHandler(clickTimer_Tick);
		}

		/// <summary>
		/// Left padding is Margin plus Indent per level, minus 10 for leaves, plus room for any
		/// check control. Example: a level-2 leaf with a check box gets 14 + 40 - 10 + 2 + 13 = 59;
		/// a top-level parent with no control gets 16.
		/// </summary>
		public void UpdateStyle()
		{
			Padding padding = Style.Padding;

			int widthOffset = Margin + MyGridTreeRow.Level * Indent; 
			if (!MyGridTreeRow.IsParent)
			{
				widthOffset -= 10;
			}
			if (ControlMode != EControlMode.None)
			{
				if (MyGridTreeRow.IsParent)
				{
					widthOffset += 6;
				}
				else
				{
					widthOffset += 2;
				}
				widthOffset += CheckControlSize;
			}
			else
			{
				widthOffset += 2;
			}

			Style.Padding = new Padding(widthOffset, padding.Top, padding.Right, padding.Bottom);
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			// The progress background is painted first, then the Background part is dropped so the
			// base call does not paint over it.
			if(ProgressMode && progressValue > 0)
			{
				PaintProgressAsBackground( graphics, clipBounds, cellBounds, rowIndex, 
					cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts );
				paintParts &= ~DataGridViewPaintParts.Background;
			}

			// Selection highlighting is suppressed by clearing the Selected state and reusing the
			// normal fore color.
			cellState &= ~DataGridViewElementStates.Selected;
			cellStyle.SelectionForeColor = cellStyle.ForeColor;
			base.Paint( graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts );

			SizeF textSize = graphics.MeasureString( (string)Value, DataGridView.Font );
			TextArea = new Rectangle( Style.Padding.Left, Style.Padding.Top, (int)textSize.Width, cellBounds.Height );

			Pen penDotLine = new Pen(SystemBrushes.ControlDark, 1.0f);
			penDotLine.DashStyle = DashStyle.Dot;
			Pen penLine = new Pen(SystemBrushes.ControlDark, 1.0f);
			Pen penGlyph = new Pen(SystemBrushes.ControlDarkDark, 1.0f);

			// x starts at the first glyph column and y at the vertical middle. The helpers run in
			// this order because each one moves x or the glyph position for the next.
			int x = cellBounds.Left + Margin;
			int y = cellBounds.Top + cellBounds.Height / 2;
			int glyphX;

			PaintVerticalConnectorLines( graphics, penDotLine, cellBounds, ref x, y, out glyphX);
			PaintGlyph( graphics, penDotLine, penLine, penGlyph, cellBounds, ref glyphX, y );
			PaintHorizontalConnectorLine( graphics, penDotLine, ref x, glyphX, y);
			PaintCheckControl(graphics, cellBounds, x, y);

			penDotLine.Dispose();
			penLine.Dispose();
			penGlyph.Dispose();
		}

		private void PaintProgressAsBackground(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
			DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle,
			DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			if (ProgressMode && progressValue > 0)
			{
				base.Paint( graphics, clipBounds, cellBounds, rowIndex, 
					cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, DataGridViewPaintParts.Background );

				// Below 100 percent a bar fills the cell to the right of the padding; for example,
				// width 200 with padding 59 gives a 141-pixel bar. At 100 or more an OK icon is
				// drawn right-aligned and centred instead.
				if (progressValue < 100)
				{
					int progressXStart = cellBounds.Left + Style.Padding.Left;
					int progressWidth = cellBounds.Width - progressXStart + cellBounds.Left;

					Rectangle progressRect = new Rectangle(progressXStart, cellBounds.Top, progressWidth, cellBounds.Height);

					GridTreeProgressPainter.Paint( graphics, (float)progressValue / 100, progressRect );
				}
				else
				{
					Point iconPos = new Point( cellBounds.Left + cellBounds.Width - ResultsExplorer.Properties.Resources.IMAGE_OK.Size.Width - 4, cellBounds.Top + (cellBounds.Height - ResultsExplorer.Properties.Resources.IMAGE_OK.Size.Height) / 2 );

					graphics.DrawImageUnscaledAndClipped( ResultsExplorer.Properties.Resources.IMAGE_OK, new Rectangle(
						iconPos.X, iconPos.Y, 
						ResultsExplorer.Properties.Resources.IMAGE_OK.Width, ResultsExplorer.Properties.Resources.IMAGE_OK.Height ));
				}
			}
		}

		/// <summary>
		/// A collapsed row expands only when it has children; the cell is repainted either way so
		/// the glyph shows the current state.
		/// </summary>
		private void ToggleExpanded()
		{
			if( MyGridTreeRow.IsExpanded )
			{
				MyGridTreeRow.Collapse();
			}
			else
			{
				if(MyGridTreeRow.Children.Count > 0) MyGridTreeRow.Expand();
			}
			MyGridTreeRow.Grid.InvalidateCell( this );
		}

		private void ToggleCheckState()
		{
			MyGridTreeRow.SetCheck(this, ColumnIndex, true);
			MyGridTreeRow.Grid.InvalidateCell( this );
		}

		private Timer clickTimer;
		private bool clickFlag;
		private DataGridViewCellMouseEventArgs clickArgs;

		protected override void OnMouseClick( DataGridViewCellMouseEventArgs e)
		{
			// Clicks on a parent's text are deferred so a double click can toggle expansion
			// without also toggling the check; all other clicks act at once.
			if(MyGridTreeRow.IsParent && TextArea.Contains(e.Location))
			{
				clickFlag = true;
				clickArgs = e;
				clickTimer.Start();
			}
			else
			{
				RunMouseClickAction( e );
			}
		}

		private void RunMouseClickAction( DataGridViewCellMouseEventArgs e )
		{
			// The glyph is tested first, so it wins wherever the areas overlap.
			if(GlyphArea.Contains(e.Location))
				ToggleExpanded();
			else if(CheckControlArea.Contains(e.Location) ||
				TextArea.Contains(e.Location))
				ToggleCheckState();

			base.OnMouseClick( e );
		}

		protected override void OnMouseDoubleClick(DataGridViewCellMouseEventArgs e)
		{
			clickTimer.Stop();
			clickFlag = false;
			clickArgs = null;

			if(TextArea.Contains(e.Location))
				ToggleExpanded();

			base.OnMouseDoubleClick(e);
		}

		/// <summary>
		/// Runs the deferred click once no double click has arrived, then clears the pending state.
		/// </summary>
		private void clickTimer_Tick(object sender, EventArgs e)
		{
			clickTimer.Stop();
			if(clickFlag &&
				clickArgs != null)
			{
				RunMouseClickAction( clickArgs );
			}

			clickFlag = false;
			clickArgs = null;
		}

		/// <summary>
		/// An undefined state is drawn as an inactive mixed check box in both modes. The hit area
		/// is 6 pixels wider and taller than the drawn control.
		/// </summary>
		private void PaintCheckControl(Graphics graphics, Rectangle cellBounds, int x, int y)
		{
			if (ControlMode != EControlMode.None)
			{
				ButtonState buttonState = ButtonState.Normal;

				Rectangle checkControlRect = new Rectangle(x, y - CheckControlSpace, CheckControlSize, CheckControlSize);

				if (CheckState == ECheckState.Undefined)
				{
					buttonState |= ButtonState.Inactive;
					ControlPaint.DrawMixedCheckBox(graphics, checkControlRect, buttonState);
				}
				else
				{
					if (CheckState == ECheckState.Checked)
					{
						buttonState |= ButtonState.Checked;
					}

					if (ControlMode == EControlMode.CheckBox)
					{
						ControlPaint.DrawCheckBox(graphics, checkControlRect, buttonState);
					}
					else if (ControlMode == EControlMode.RadioButton)
					{
						ControlPaint.DrawRadioButton(graphics, checkControlRect, buttonState);
					}
				}

				CheckControlArea = new Rectangle(x - cellBounds.Left - CheckControlSpace, y - cellBounds.Top - CheckControlSpace, CheckControlSize + 6, CheckControlSize + 6);
			}
		}

		private void PaintHorizontalConnectorLine(Graphics graphics, Pen penLine, ref int x, int xGlyph, int y )
		{
			if( MyGridTreeRow.Level > 0 )
			{
				graphics.DrawLine( penLine, x - GlyphSize / 2 + 1, y, xGlyph - GlyphSize / 4, y );
				x += Indent;
			}

			// Parents and top-level rows move x right by 6 pixels; nested leaves move it back by
			// 6.
			if (MyGridTreeRow.IsParent || MyGridTreeRow.Parent.IsRoot)
			{
				x += GlyphSize / 2 + 2;
			}
			else
			{
				x -= GlyphSize;
				x += GlyphSize / 4;
			}
		}

		private void PaintGlyph(Graphics graphics, Pen penLine, Pen penBox, Pen penGlyph, Rectangle cellBounds, ref int xGlyph, int y)
		{
			if (MyGridTreeRow.IsParent)
			{
				xGlyph -= GlyphSize / 2;

				// Top-level parents get a box even without children; nested parents get one only
				// when they have children.
				if (MyGridTreeRow.Children.Count > 0 || MyGridTreeRow.Parent.IsRoot)
				{
					graphics.DrawLine(penGlyph, xGlyph - GlyphSize / 4, y, xGlyph + GlyphSize / 4, y);
				}

				// Top-level rows after the first join the row above. The downward line is drawn
				// only if there are children, and only when the row is expanded or more top-level
				// rows follow.
				if (MyGridTreeRow.Parent.IsRoot && !MyGridTreeRow.IsFirst)
				{
					graphics.DrawLine(penLine, xGlyph, cellBounds.Top, xGlyph, y - GlyphSize / 2);
				}

				if (MyGridTreeRow.IsExpanded ||
					(MyGridTreeRow.Parent.IsRoot && !MyGridTreeRow.IsLast) )
				{
					if(MyGridTreeRow.Children.Count > 0)
						graphics.DrawLine(penLine, xGlyph, y + GlyphSize / 2, xGlyph, cellBounds.Bottom);
				}

				if (!MyGridTreeRow.IsExpanded)
				{
					graphics.DrawLine(penGlyph, xGlyph, y - GlyphSize / 4, xGlyph, y + GlyphSize / 4);
				}

				if (MyGridTreeRow.Children.Count > 0 || MyGridTreeRow.Parent.IsRoot)
				{
					xGlyph -= GlyphSize / 2;

					graphics.DrawRectangle(penBox, xGlyph, y - GlyphSize / 2, GlyphSize, GlyphSize);
					// The glyph hit area is a Margin-sized square starting 3 pixels above and to
					// the left of the box.
					GlyphArea = new Rectangle(xGlyph - cellBounds.Left - 3, y - GlyphSize / 2 - cellBounds.Top - 3, Margin, Margin);
				}
			}
			else
			{
				xGlyph -= GlyphSize;
			}
		}

		/// <summary>
		/// Walks up from this row through its ancestors, drawing each level's vertical line at x +
		/// (level - 1) * Indent - 4. The row's own level always gets a line; an ancestor level gets
		/// one only where the ancestor is not a last child, or, at level 1, where its parent is not
		/// last. A last child's own line stops at the middle. Example: level 2 with x = left + 14
		/// gives lines at left + 30 and left + 10, then x = left + 34 and xGlyph = left + 54.
		/// </summary>
		private void PaintVerticalConnectorLines(Graphics graphics, Pen penLine, Rectangle cellBounds, ref int x, int y, out int xGlyph )
		{
			xGlyph = x;

			if (MyGridTreeRow.Level > 0)
			{
				GridTreeRow treeRow = MyGridTreeRow;

				for (int level = MyGridTreeRow.Level; level > 0 ; --level )
				{
					bool backLine = treeRow.Level == 1 && !treeRow.Parent.IsLast;

					if ((!treeRow.IsLast || level == MyGridTreeRow.Level) || backLine)
					{
						int verticalLineX = x + (level - 1) * Indent - GlyphSize / 2;
						int verticalLineBottomY = (treeRow.IsLast && !backLine) ? y : cellBounds.Bottom;

						graphics.DrawLine(penLine, verticalLineX, cellBounds.Top, verticalLineX, verticalLineBottomY);
					}
					treeRow = treeRow.Parent;
				}

				x += (MyGridTreeRow.Level - 1) * Indent;
				xGlyph = x + Indent;
			}
		}

		internal bool IsVisible { get; set; }

		/// <summary>
		/// Setting this also writes IsChecked on the row's data object, with Undefined stored as
		/// false.
		/// </summary>
		public ECheckState Checked
		{
			get { return CheckState; }
			set
			{
				CheckState = value;

				IGridTreeNodeObject iNodeObject = MyGridTreeRow.GetDataObject();
				if(iNodeObject != null)
				{
					iNodeObject.IsChecked = Checked == ECheckState.Checked;
				}
			}
		}

		/// <summary>
		/// Undefined is first reset to Unchecked, so a toggle from it ends Checked; otherwise the
		/// state flips. The method always returns true.
		/// </summary>
		internal bool ChangeCheckState()
		{
			if(Checked == ECheckState.Undefined)
			{
				Checked = ECheckState.Unchecked;
			}

			if(Checked ==  ECheckState.Checked)
			{
				ChangeCheckState( ECheckState.Unchecked);
			}
			else
			{
				ChangeCheckState( ECheckState.Checked );
			}

			return true;
		}

		internal void ChangeCheckState( ECheckState eCheckState )
		{
			Checked = eCheckState;

			if (Visible)
			{
				if (MyGridTreeRow.IsVisible)
				{
					MyGridTreeRow.Grid.InvalidateCell(this);
				}
			}
		}

		public override bool Visible
		{
			get
			{
				return base.Visible && IsVisible;
			}
		}

		#region IGridTreeProgressCell Members

		/// <summary>
		/// Progress in percent; the progress background is shown only for values above zero, and
		/// only when ProgressMode is on.
		/// </summary>
		double progressValue;

		public void SetProgress(double percent)
		{
			progressValue = percent;
		}

		public double GetProgress()
		{
			return progressValue;
		}

		#endregion
	}
}
