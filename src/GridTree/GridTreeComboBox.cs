/*
 * A combo-box grid cell tied to a tree row and column. It tells subscribers when its value changes
 * and, when it is the current cell, copies its value to the other selected combo cells in the same
 * column. A press inside a multi-cell selection sets the grid's KeepSelection flag.
 */
using System;
using System.Windows.Forms;

namespace ResultsExplorer.GridTree
{
	public class GridTreeComboBox : DataGridViewComboBoxCell, IGridTreeCell
	{
		public delegate void ChangeValueHandler(IGridTreeNodeObject nodeObject, GridTreeComboBox combo);
		public event ChangeValueHandler OnValueChanged = null;

		public GridTreeComboBox(GridTreeRow row, GridTreeColumn column)
		{
			myGridTreeRow = row;
			myGridTreeColumn = column;
		}

		private GridTreeRow myGridTreeRow;
		public GridTreeRow GetOwner()
		{
			return myGridTreeRow;
		}

		protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
		{
			if( this.DataGridView.SelectedCells.Count > 1 &&
				this.DataGridView.SelectedCells.Contains(this))
			{
				myGridTreeRow.Grid.KeepSelection = true;
			}

			base.OnMouseDown(e);
		}

		public void ValueChanged()
		{
			if( OnValueChanged != null )
			{
				OnValueChanged( myGridTreeRow.GetDataObject(), this );
			}

			// Only the current cell passes its value on, so each receiving cell's own ValueChanged
			// call notifies subscribers without copying any further. Cells whose items do not
			// contain the value are skipped.
			if(this.DataGridView.CurrentCell == this)
			{
				foreach(DataGridViewCell cell in this.DataGridView.SelectedCells)
				{
					if( cell.ColumnIndex == this.ColumnIndex &&
						!(cell == this))
					{
						GridTreeComboBox comboBox = cell as GridTreeComboBox;
						if(comboBox != null)
						{
							if(comboBox.Items.Contains(this.Value))
							{
								comboBox.Value = this.Value;
								comboBox.ValueChanged();
							}
						}
					}
				}
			}
		}

		private GridTreeColumn myGridTreeColumn;

		public GridTreeRow OwningGridTreeRow()
		{
			return myGridTreeRow;
		}

		public GridTreeColumn OwningGridTreeColumn()
		{
			return myGridTreeColumn;
		}
	}
}
