/*
 * Lays out a two-column table of rows, each a label beside a status picture whose look follows
 * that row's VerificationState. Initialize rebuilds all rows from a list of labels and creates a
 * matching VerificationData that mirrors each row's text and state. SetState and SetText update a
 * row's controls and that data together, ignoring indices past the data's length, while
 * SetStateAll and SetText(List) loop over them. SetData adopts outside data, rebuilding the rows
 * when their count differs, and GetData hands it back. SetBreakInfoAndHide turns one row into an
 * info line and can hide the rows below.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Drawing;

namespace ResultsExplorer.Controls
{
	public class VerificationTablePanel : TableLayoutPanel
	{
		/// <summary>
		/// Parallel arrays, one label and one picture box per row, rebuilt by Initialize.
		/// </summary>
		private Label[] verificationLabels = null;
		private PictureBox[] verificationPictureBoxes = null;

		private VerificationData verificationData = null;
		
		public VerificationTablePanel()
		{
			this.DefaultRowHeight = 50;
			this.DefaultState = VerificationState.Unknown;
			this.ColumnWidthLabel = 75;
			this.ColumnWidthPicture = 25;
			this.AbsoluteWidth = false;
		}
		
		public float DefaultRowHeight { get; set; }
		public float ColumnWidthLabel { get; set; }
		public float ColumnWidthPicture { get; set; }
		public bool AbsoluteWidth { get; set; }
		
		public VerificationState DefaultState { get; set; }

		public void Initialize(List<string> labels)
		{
			Initialize(labels, this.DefaultState);
		}
		
		public void Initialize(List<string> labels, VerificationState initialState)
		{
			if (labels.IsNullOrEmpty())
			{
				return;
			}
			
			SetColumns();
			
			var labelCount = labels.Count;
			
			this.verificationLabels = new Label[labelCount];
			this.verificationPictureBoxes = new PictureBox[labelCount];
			
			this.verificationData = new VerificationData(labelCount);
			
			this.RowCount = labelCount + 1; // Extra for no padding
			this.RowStyles.Clear();
			
			// Controls are copied out before Clear, since Clear only detaches them, and each old
			// one is then disposed.
			var oldControls = this.Controls.Cast<Control>().ToArray();
			this.Controls.Clear();
			foreach (var control in oldControls)
			{
				control.Dispose();
			}
			
			for (int i = 0 ; i < labelCount ; i++)
			{
				this.RowStyles.Add(new RowStyle(SizeType.Absolute, this.DefaultRowHeight));
				
				this.verificationLabels[i] = CreateLabel(labels[i]);
				this.Controls.Add(this.verificationLabels[i], 0, i);
				
				this.verificationPictureBoxes[i] = CreatePictureBox();
				this.Controls.Add(this.verificationPictureBoxes[i], 1, i);
				
				this.verificationData.Text[i] = labels[i];
				this.verificationData.State[i] = initialState;
			}
			
			// Runs after the loop because SetState replaces RowStyles entries by position and
			// needs every row's style in place.
			SetStateAll(initialState);
			
			// Spacer
			this.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
		}
		
		public void SetBreakInfoAndHide(int index, string info, bool hide = true)
		{
			// Requires Initialize to have built both arrays; an index past either end does
			// nothing. With five rows and index 2, row 2 becomes Info with the given text and rows
			// 3 and 4 are hidden.
			if (index > this.verificationLabels.Count() - 1 ||
			    index > this.verificationPictureBoxes.Count() - 1)
			{
				return;
			}
			
			SetState(index, VerificationState.Info);
			SetText(index, info);
			
			if (hide)
			{
				for (int i = index + 1; i < this.verificationLabels.Count(); i++)
				{
					SetState(i, VerificationState.Hidden);
				}
			}
		}
		
		public void SetStateAll(VerificationState state)
		{
			if (this.verificationLabels.IsNullOrEmpty() || this.verificationPictureBoxes.IsNullOrEmpty())
			{
				return;
			}
			
			for (int i = 0 ; i < this.verificationLabels.Count() ; i++)
			{
				SetState(i, state);
			}
		}
		
		public void SetData(VerificationData data)
		{
			// Stored before validation, so null or inconsistent data still replaces the current
			// data even though the rows are left as they were.
			this.verificationData = data;
			
			if (data == null || data.Text.IsNullOrEmpty() || data.State.IsNullOrEmpty() || data.Text.Count != data.State.Count)
			{
				return;
			}
			
			var initialize = false;
			
			if (this.verificationLabels == null ||
			    this.verificationPictureBoxes == null ||
			    this.verificationLabels.Count() != data.Text.Count)
			{
				// Initialize writes the labels into a fresh VerificationData, so texts are skipped
				// below and only states are applied; these land in that fresh object until the
				// last line switches back to data.
				Initialize(data.Text);
				initialize = true;
			}
			
			for(int i = 0 ; i < data.Text.Count ; i++)
			{
				if (!initialize)
				{
					SetText(i, data.Text[i]);
				}
				
				SetState(i, data.State[i]);
			}
			
			this.verificationData = data;
		}
		
		public VerificationData GetData()
		{
			return this.verificationData;
		}

		public void SetState(int index, VerificationState state)
		{
			if (this.verificationData == null ||
			    this.verificationData.State.IsNullOrEmpty() ||
			    this.verificationData.State.Count <= index)
			{
				return;
			}

			if (!this.verificationLabels.IsNullOrEmpty() && this.verificationLabels.Count() > index &&
			    !this.verificationPictureBoxes.IsNullOrEmpty() && this.verificationPictureBoxes.Count() > index)
			{
				// The old font is captured so it can be disposed once the case has assigned a new
				// one; Hidden assigns none, so its font is kept.
				var labelFont = this.verificationLabels[index].Font;
				// Unknown and Failed disable the label so it draws greyed; the states with a
				// status image refresh the picture box so it repaints at once.
				switch (state)
				{
					case VerificationState.Unknown:
						this.verificationLabels[index].Visible = true;
						this.verificationLabels[index].Enabled = false;
						this.RowStyles[index] = new RowStyle(SizeType.Absolute, this.DefaultRowHeight);
						this.verificationLabels[index].Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
						this.verificationPictureBoxes[index].Image = null;
						break;
					
					case VerificationState.InProgress:
						this.verificationLabels[index].Visible = true;
						this.verificationLabels[index].Enabled = true;
						this.RowStyles[index] = new RowStyle(SizeType.Absolute, this.DefaultRowHeight);
						this.verificationLabels[index].Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
						this.verificationPictureBoxes[index].Image = Properties.Resources.progress;
						this.verificationPictureBoxes[index].Refresh();
						break;
					
					case VerificationState.Verified:
						this.verificationLabels[index].Visible = true;
						this.verificationLabels[index].Enabled = true;
						this.RowStyles[index] = new RowStyle(SizeType.Absolute, this.DefaultRowHeight);
						this.verificationLabels[index].Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
						this.verificationPictureBoxes[index].Image = Properties.Resources.done;
						this.verificationPictureBoxes[index].Refresh();
						break;
					
					case VerificationState.Failed:
						this.verificationLabels[index].Visible = true;
						this.verificationLabels[index].Enabled = false;
						this.RowStyles[index] = new RowStyle(SizeType.Absolute, this.DefaultRowHeight);
						this.verificationLabels[index].Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
						this.verificationPictureBoxes[index].Image = Properties.Resources.failed;
						this.verificationPictureBoxes[index].Refresh();
						break;
				
					case VerificationState.Info:
						this.verificationLabels[index].Visible = true;
						this.verificationLabels[index].Enabled = true;
						// AutoSize lets the row grow to fit longer info text, and the label
						// switches to regular weight.
						this.RowStyles[index] = new RowStyle(SizeType.AutoSize);
						this.verificationLabels[index].Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
						this.verificationPictureBoxes[index].Image = null;
						break;
					
					case VerificationState.Hidden:
						// Hidden changes no RowStyle, so the row keeps whatever size it had.
						this.verificationLabels[index].Visible = false;
					this.verificationLabels[index].Enabled = true;
						this.verificationPictureBoxes[index].Image = null;
						break;
				}
				if (labelFont != this.verificationLabels[index].Font)
				{
					labelFont.Dispose();
				}
			}
			
			// The state is recorded even when no controls exist for the index, as long as the data
			// is long enough.
			this.verificationData.State[index] = state;
		}
		
		public void SetText(int index, string text)
		{
			if (this.verificationData == null ||
			    this.verificationData.Text.IsNullOrEmpty() ||
			    this.verificationData.Text.Count <= index)
			{
				return;
			}

			// The text goes into the data even when no label exists at that index.
			if (this.verificationLabels.Count() > index)
			{
				this.verificationLabels[index].Text = text;
			}
			
			this.verificationData.Text[index] = text;
		}
		
		public void SetText(List<string> text)
		{
			if (text.IsNullOrEmpty())
			{
				return;
			}
			
			// Texts are applied by position from 0; entries past the data's length are ignored by
			// SetText(int).
			for(int i = 0 ; i < text.Count ; i++)
			{
				SetText(i, text[i]);
			}
		}
		
		private PictureBox CreatePictureBox()
		{
			var pb = new PictureBox();
			// AutoSize makes the box take the size of whichever status image is set.
			pb.SizeMode = PictureBoxSizeMode.AutoSize;
			pb.Anchor = AnchorStyles.Left;
			return pb;
		}
		
		private Label CreateLabel(string text)
		{
			var lbl = new Label();
			lbl.AutoSize = true;
			lbl.Font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Bold);
			lbl.Text = text;
			lbl.Anchor = AnchorStyles.Left;
			return lbl;
		}
		
		private void SetColumns()
		{
			this.ColumnCount = 2;
			
			this.ColumnStyles.Clear();
			// Pixels when AbsoluteWidth is set, otherwise percentages; the defaults 75 and 25
			// split the width three to one.
			this.ColumnStyles.Add(new ColumnStyle((this.AbsoluteWidth) ? SizeType.Absolute : SizeType.Percent, this.ColumnWidthLabel));
			this.ColumnStyles.Add(new ColumnStyle((this.AbsoluteWidth) ? SizeType.Absolute : SizeType.Percent, this.ColumnWidthPicture));
		}
		
		public enum VerificationState
		{
			Unknown,
			InProgress,
			Verified,
			Failed,
			Info,
			Hidden
		}
		
		public class VerificationData
		{
			/// <summary>
			/// Fills both lists with empty text and Unknown so indexed writes work at once; Text[i]
			/// and State[i] describe row i.
			/// </summary>
			public VerificationData(int capacity)
			{
				this.Text = new List<string>(capacity);
				this.State = new List<VerificationState>(capacity);
				
				for(int i = 0 ; i < capacity ; i++)
				{
					this.Text.Add(string.Empty);
					this.State.Add(VerificationState.Unknown);
				}
			}
			
			/// <summary>
			/// Leaves both lists null.
			/// </summary>
			private VerificationData()
			{
			}
			
			public List<string> Text { get; set; }
			public List<VerificationState> State { get; set; }
		}
	}
}
