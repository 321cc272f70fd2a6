/*
 * Shows a drop-down that mixes selectable text items with separator rows drawn as a run of dash
 * characters. AddItem and AddSeparator both append to Items. AddItem also keeps the full text
 * while shortening the displayed text to fit, and AddSeparator records the separator's raw
 * position. The public SelectedIndex hides separators by translating between raw positions and a
 * logical index that counts only text items, and choosing a separator moves the selection to the
 * row above. When ToolTipInfo is set, a selection change puts the full text, optionally
 * reformatted by FormattedToolTipText, in the tooltip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace ResultsExplorer.Controls
{
	public class SeparatorComboBox : ComboBox
	{
		public SeparatorComboBox()
		{
			this.ToolTipInfo = null;
		}

		public const string SeparatorString = "—";
		public const string ShortenerString = "...";

		public void InitSeparatorMode()
		{
			DrawMode = DrawMode.Normal;
			AutoAdjustItemHeight = true;

			this.SeparatorColor = SystemColors.ControlText;
			this.SeparatorMargin = 1;
			this.SeparatorStyle = DashStyle.Solid;
			this.SeparatorWidth = 1;
		}

		/// <summary>
		/// Raw Items positions of separators, ascending because AddSeparator only appends; the
		/// SelectedIndex setter relies on that order.
		/// </summary>
		private List<Int32> separatorList = new List<Int32>();
		/// <summary>
		/// Full text of each AddItem entry, so it lines up with logical, not raw, indices.
		/// </summary>
		private List<string> originalValues = new List<string>();

		public void Clear()
		{
			// All three lists are cleared together so raw positions, separator positions and full
			// texts stay aligned.
			this.Items.Clear();

			this.originalValues.Clear();
			this.separatorList.Clear();
		}
		
		public int SeparatorWidth { get; set; }
		public int SeparatorMargin { get; set; }
		
		public bool AutoAdjustItemHeight { get; set; }
		
		public DashStyle SeparatorStyle { get; set; }
		
		public Color SeparatorColor { get; set; }
		
		public ToolTip ToolTipInfo { get; set; }
		
		public delegate string GetFormattedToolTipValueHandler(int index, string text);
		public GetFormattedToolTipValueHandler FormattedToolTipText = null;
		
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (this.separatorList != null && this.separatorList.Contains(base.SelectedIndex))
			{
				--base.SelectedIndex;
			}
			else
			{
				base.OnSelectedIndexChanged(e);
			}
			
			if (ToolTipInfo != null && SelectedIndex >= 0 && SelectedIndex < this.originalValues.Count)
			{
				var newValue = this.originalValues[SelectedIndex];
				if (FormattedToolTipText != null)
				{
					newValue = FormattedToolTipText(SelectedIndex, newValue);
				}
				ToolTipInfo.SetToolTip(this, newValue);
			}
		}
		
		public override int SelectedIndex
		{
			get
			{
		        // Subtracts the separators above the selection: separators at raw 2 and 5 with raw
		        // 6 selected give 4.
		        int offset = 0;
				if (this.separatorList != null)
				{
			        foreach (int i in separatorList)
			        {
			            if (i < base.SelectedIndex) ++offset;
			        }
				}
				
		        return base.SelectedIndex - offset;
			}
			set
			{
		        // Each separator at or before the shifted target pushes it one further: logical 4
		        // with separators at 2 and 5 counts both (2 <= 4, 5 <= 5), landing on raw 6.
		        int offset = 0;
				if (this.separatorList != null)
				{
			        foreach (int i in separatorList)
			        {
			            if (i <= value + offset) ++offset;
			        }
				}
				
		        base.SelectedIndex = value + offset;
			}
		}
		
		public new object SelectedItem
		{
			get
			{
				// Indexed by raw position, so it returns the displayed, possibly shortened string
				// rather than the full text.
				if (Items != null && base.SelectedIndex >= 0 && this.Items.Count > base.SelectedIndex)
				{
					return Items[base.SelectedIndex];
				}
				
				return null;
			}
		}
		
		public void AddSeparator()
		{
			var aStrBuilder = new  StringBuilder(16);
			for (int i = 0; i < 16; i++)
			{
				aStrBuilder.Append(SeparatorString);
			}
			
			var item = aStrBuilder.ToString();
			this.Items.Add(item);
			
			this.separatorList.Add(this.Items.Count- 1);
		}
		
		public void AddItem(string item)
		{
			if (string.IsNullOrEmpty(item))
			{
				item = string.Empty;
			}
			
			this.originalValues.Add(item);
			
			var size = TextRenderer.MeasureText(item, this.Font);
			
			var desired = this.DropDownWidth - 16;
			
			// Strip -- because the text hides at the edge.
			if (size.Width > desired)
			{
				var ellipses = TextRenderer.MeasureText(ShortenerString, this.Font).Width;
				
				// The first cut is estimated from the room left after the ellipsis: 100 characters
				// 400 pixels wide, desired 212 and ellipsis 12 give percent 0.5 and length 49,
				// leaving 51 characters.
				var percent = (desired - ellipses) / (double) size.Width;
				var length = Math.Min(Math.Max((int) (item.Length * (1 - percent)) - 1, 0), item.Length);
				
				var checker = string.Empty;
				
				// Later passes drop one character each until text plus ellipsis fits or no text
				// remains, in which case only the ellipsis is shown.
				do
				{
					item = item.Substring(0, item.Length - length);
					length = 1;
					
					checker = item + ShortenerString;
					size = TextRenderer.MeasureText(checker, this.Font);
				}
				while (size.Width > desired && item.Length > 0);
				
				item = checker;
			}
			
			this.Items.Add(item);
		}
		
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
		        base.OnDrawItem(e);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			if (AutoAdjustItemHeight)
			{
				e.ItemHeight += SeparatorWidth;
			}
			
			base.OnMeasureItem(e);
		}
    }
}
