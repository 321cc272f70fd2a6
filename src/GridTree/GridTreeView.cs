/*
 * Shows a GridTreeRow tree in a DataGridView. Root is never placed in Rows, and only rows whose
 * ancestors are all expanded are present in the grid. ExpandRow and CollapseRow insert or remove
 * descendant rows while the vertical scroll bar is parked on a hidden control. UpdateLayout walks
 * the tree to recompute parent check states and cell styles and can show an info label. Edits are
 * committed as soon as a cell turns dirty or a combo selection changes, and KeepSelection restores
 * the selection saved at mouse down once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ResultsExplorer.GridTree
{
    [System.ComponentModel.DesignerCategory("code")]
    [DockingAttribute(DockingBehavior.Ask)]
    public class GridTreeView: DataGridView
    {
        private int ObjAllRowCount = 0;
        public GridTreeRow Root;
        private object SyncHideScroll;
        private Control CtrHideScroll;
        private Label infoLabel;

        public GridTreeView()
        {
            Root = new GridTreeRow();
            // Setting Grid on Root lets GridTreeRowList.Add copy it to every row added below.
            Root.Grid = this;
            Root.IsRoot = true;
            KeepSelection = false;
            SyncHideScroll = new object();
            CurrentCellDirtyStateChanged += new EventHandler(GridTreeView_CurrentCellDirtyStateChanged);
            EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(GridTreeView_EditingControlShowing);

            infoLabel = new Label();
            infoLabel.Parent = this;
            infoLabel.Text = ResultsExplorer.Properties.Resources.StringNoResultsForThisLoadCase;
            infoLabel.Visible = false;
        }

        private void GridTreeView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (sender == null) return;

            if (IsCurrentCellDirty)
            {
                // Committing right away makes a value change take effect without leaving the cell,
                // before the combo box cell is notified.
                CommitEdit(DataGridViewDataErrorContexts.Commit);

                DataGridView src = sender as DataGridView;
                if (src == null) return;

                GridTreeComboBox lst = src.CurrentCell as GridTreeComboBox;
                if (lst == null) return;

                lst.ValueChanged();
            }
        }

        // Mono's combo box editing control does not mark the cell dirty when its selection changes: the choice is committed here
        private void GridTreeView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox combo = e.Control as ComboBox;
            if (combo == null) return;

            // The editing control can be reused for later edits, so the handler is removed before
            // it is added to keep a single subscription.
            combo.SelectedIndexChanged -= new EventHandler(GridTreeView_EditingComboSelectedIndexChanged);
            combo.SelectedIndexChanged += new EventHandler(GridTreeView_EditingComboSelectedIndexChanged);
        }

        private void GridTreeView_EditingComboSelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            GridTreeComboBox lst = CurrentCell as GridTreeComboBox;
            // Returns when the cell already holds the selected item, for example after the
            // dirty-state handler has committed it, so one choice does not raise ValueChanged
            // twice.
            if (combo == null || lst == null || !IsCurrentCellInEditMode || Equals(lst.Value, combo.SelectedItem)) return;

            CommitEdit(DataGridViewDataErrorContexts.Commit);
            lst.ValueChanged();
        }

        public int AllRowCount
        {
            get
            {
                return ObjAllRowCount;
            }
        }

        public bool KeepSelection
        {
            get;
            set;
        }

        protected override void Dispose(bool disposing)
        {
            EndEdit();
            base.Dispose(disposing);
            // Walks the tree from Root, removing every visible row from Rows and marking it
            // hidden.
            HideAllRows();
        }

        private void HideAllRows()
        {
            if (Root != null)
            {
                HideRow(Root);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Hidden, disabled control that LockScroll uses as a temporary parent for the vertical
            // scroll bar; it is created together with the handle.
            CtrHideScroll = new Control();
            CtrHideScroll.Visible = false;
            CtrHideScroll.Enabled = false;
            CtrHideScroll.TabStop = false;
            this.Controls.Add(CtrHideScroll);
        }

        public void UpdateLayout(bool showLabel)
        {
            UpdateCheckRelations();
            UpdateCellStyle();

            if (showLabel)
            {
                // center the message test
                infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                infoLabel.Width = Width - 4; // this assumes 2 px border width
                infoLabel.Left = 2;
                // The label is placed at half the grid height and spans the width minus the 2 px
                // border on each side.
                infoLabel.Top = Convert.ToInt32(0.5 * Height);
                infoLabel.BackColor = BackgroundColor; 
            }

            infoLabel.Visible = showLabel;
        }

        public void UpdateCheckRelations()
        {
            // Shared across the whole traversal, so each parent is verified only on its first
            // visit.
            List<GridTreeRow> UpdatedParents = new List<GridTreeRow>();
            foreach (GridTreeRow row in Root.Children)
            {
                UpdateCheckRelations(row, UpdatedParents);
            }
        }

        /// <summary>
        /// Almost like VerifyCheckFromOthers but in a cascade manner for all nodes
        /// </summary>
        /// <param name="row"></param>
        private void UpdateCheckRelations(GridTreeRow row, List<GridTreeRow> UpdatedParents)
        {
            if (row != null)
            {
                row.UpdateCheckRelations(UpdatedParents);
                if (row.IsParent)
                {
                    foreach (GridTreeRow child in row.Children)
                    {
                        UpdateCheckRelations(child, UpdatedParents);
                    }
                }
            }
        }

        internal void UpdateCellStyle()
        {
            foreach (GridTreeRow row in Root.Children)
            {
                UpdateCellStyle(row);
            }
        }

        private void UpdateCellStyle(GridTreeRow row)
        {
            if (row != null)
            {
                row.UpdateCellStyle();
                if (row.IsParent)
                {
                    foreach (GridTreeRow child in row.Children)
                    {
                        UpdateCellStyle(child);
                    }
                }
            }
        }

        internal bool CollapseRow(GridTreeRow row)
        {
            // Returns false and changes nothing when the row is already collapsed. The first cell
            // is invalidated afterwards so that it repaints with the new state.
            if (row.IsExpanded)
            {
                LockScroll(true);
                SuspendLayout();
                row.IsExpanded = false;
                foreach (GridTreeRow child in row.Children)
                {
                    HideRow(child);
                }
                LockScroll(false);
                ResumeLayout(true);
                InvalidateCell(row.Cells[0]);
                return true;
            }
            return false;
        }

        internal bool ExpandRow(GridTreeRow row)
        {
            // Returns false when the row is already expanded. Children are shown in order, so each
            // child's position can count the siblings already inserted above it.
            if (!row.IsExpanded)
            {
                LockScroll(true);
                SuspendLayout();
                row.IsExpanded = true;
                foreach (GridTreeRow child in row.Children)
                {
                    ShowRow(child);
                }
                LockScroll(false);
                ResumeLayout(true);
                InvalidateCell(row.Cells[0]);
                return true;
            }
            return false;
        }

        private void LockScroll(bool lockUpdate)
        {
            lock (SyncHideScroll)
            {
                if (lockUpdate)
                {
                    // Parenting the scroll bar to the hidden control keeps it out of sight while
                    // rows change; the lock only serializes these two assignments.
                    VerticalScrollBar.Parent = CtrHideScroll;
                }
                else
                {
                    VerticalScrollBar.Parent = this;
                }
            }
        }

        private void HideRow(GridTreeRow row)
        {
            // Rows already hidden are skipped, since their descendants were removed when they were
            // hidden. Descendants are removed before the row itself, and Root is walked but never
            // removed.
            if (row != null && (row.IsVisible || row.IsRoot))
            {
                foreach (GridTreeRow r in row.Children)
                {
                    HideRow(r);
                }
                if (!row.IsRoot)
                {
                    Rows.Remove(row);
                    row.Hide();
                }
            }
        }

        private void ShowRow(GridTreeRow row)
        {
            // A child goes right after its parent plus every visible row that earlier siblings put
            // below the parent. Example: parent at 5; its first child goes to 6, that child's two
            // children to 7 and 8, and the second child counts 1 + 2 preceding rows and goes to 9.
            // Rows whose parent is Root are appended at the end.
            if (row.Parent != null && !row.Parent.IsRoot)
            {
                int incr = row.Parent.PrecedingChildrenCount(row, true);
                int index = row.Parent.Index + incr;
                Rows.Insert(index + 1, row);
            }
            else
            {
                Rows.Add(row);
            }
            if (!row.IsRoot)
            {
                row.Show();
            }
            // Recursing after the insert means a row is in place before its children, whose
            // positions are computed from its Index.
            if (row.IsExpanded && row.IsParent)
            {
                foreach (GridTreeRow r in row.Children)
                {
                    ShowRow(r);
                }
            }
        }

        /// <summary>
        /// Counts every row but puts it in the grid only when it is visible; the row is not
        /// attached to Root.Children here.
        /// </summary>
        public void Add(GridTreeRow gridTreeRow)
        {
            ObjAllRowCount++;
            if (gridTreeRow.IsVisible)
            {
                Rows.Add(gridTreeRow);
            }
        }

        // save last selection
        private DataGridViewCell[] lastSelection = null;

        private bool isLastSelectionInProgress = false;

        protected override void OnSelectionChanged(EventArgs e)
        {
            // One-shot restore: the cells saved at the last mouse down are reselected and
            // KeepSelection is cleared, and the base method is not called, so SelectionChanged
            // subscribers get no notice. The guard flag keeps the selection changes made here from
            // re-entering this branch. An exception from any cell is ignored so that the rest are
            // still tried.
            if (KeepSelection && !isLastSelectionInProgress)
            {
                if (lastSelection != null)
                {
                    isLastSelectionInProgress = true;
                    foreach (DataGridViewCell lasSel in lastSelection)
                    {
                        try
                        {
                            lasSel.Selected = true;
                        }
                        catch
                        {
                        }
                    }
                    lastSelection = null;
                }
                isLastSelectionInProgress = false;
                KeepSelection = false;
            }
            else
            {
                base.OnSelectionChanged(e);
            }
        }
         
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The selection is copied before the base handler runs, since the click may change it.
            lastSelection = new DataGridViewCell[SelectedCells.Count];
            SelectedCells.CopyTo(lastSelection, 0);
            base.OnMouseDown(e);
        }
    }
}
