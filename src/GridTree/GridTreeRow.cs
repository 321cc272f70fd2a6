/*
 * Represents one node of a tree shown in a DataGridView. Each row keeps its Parent, a lazily
 * created Children list, a Level, visible and expanded flags, and an optional data object that
 * mirrors the expanded flag. Expanding and collapsing are handed to the owning GridTreeView when
 * Grid is set. Check-box state moves both ways: SetCheck pushes a new state down to the children,
 * and VerifyCheckFromOthers recomputes each ancestor as Checked, Unchecked or Undefined from its
 * children. Rows marked IsExcluding form a group under ExcludingRoot, where ExcludingSelected
 * records the checked member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ResultsExplorer.GridTree
{
    public class GridTreeRow : DataGridViewRow
    {
        public delegate void ChangeExpandHandler(IGridTreeNodeObject nodeObject, bool isExpanded);

        public GridTreeView Grid = null;
        public GridTreeRow Parent = null;
        /// <summary>
        /// Rows start expanded, so children added to a new row are visible whenever that row is.
        /// </summary>
        private bool objExpanded = true;
        public bool IsVisible = true;
        public bool IsRoot = false;
        public bool IsExcluding = false;
        /// <summary>
        /// ExcludingRoot is the head of this row's group; ExcludingSelected is used on the head and
        /// holds the member most recently checked through SetCheckOptional.
        /// </summary>
        public GridTreeRow ExcludingRoot = null;
        public GridTreeRow ExcludingSelected = null;
        private GridTreeRowList MyChild = null;
        /// <summary>
        /// Stays -1 for a row never added through GridTreeRowList.Add, such as Root, so its direct
        /// children get level 0.
        /// </summary>
        private int MyLevel = -1;

        public IGridTreeNodeObject MyNodeObject = null;

        public event ChangeExpandHandler OnChangeExpanded = null;

        public GridTreeRow()
            : base()
        {
        }

        public GridTreeRow(IGridTreeNodeObject dataObject)
            : this()
        {
            if (dataObject != null)
            {
                MyNodeObject = dataObject;
                // This goes through the property setter, which writes the same value back to the
                // data object; no handler can be attached yet at this point.
                IsExpanded = dataObject.IsExpanded;
            }
        }

        public bool IsParent
        {
            get
            {
                // Children never returns null, because reading it creates an empty list, so this
                // is true for every row, with or without children.
                return Children != null;
            }
        }

        public bool IsFirst
        {
            get
            {
                if (!IsRoot)
                {
                    return Parent.Children.IndexOf(this) == 0;
                }
                return true;
            }
        }

        public bool IsLast
        {
            get
            {
                if (!IsRoot)
                {
                    return Parent.Children.IndexOf(this) == Parent.Children.Count - 1;
                }
                return true;
            }
        }

        internal bool IsExpanded
        {
            get
            {
                return objExpanded;
            }
            set
            {
                // The setter does not compare with the old value: every assignment updates the
                // data object and raises OnChangeExpanded, passing null when no data object was
                // given.
                objExpanded = value;

                // update data object as well
                if (MyNodeObject != null)
                {
                    MyNodeObject.IsExpanded = objExpanded;
                }

                if (OnChangeExpanded != null)
                {
                    OnChangeExpanded(GetDataObject(), IsExpanded);
                }
            }
        }

        public GridTreeRowList Children
        {
            get
            {
                if (MyChild == null)
                {
                    MyChild = new GridTreeRowList(this);
                }
                return MyChild;
            }
        }

        public int Level
        {
            get
            {
                return MyLevel;
            }
            internal set
            {
                MyLevel = value;
            }
        }

        public IGridTreeNodeObject GetDataObject()
        {
            return MyNodeObject;
        }

        internal void UpdateCellStyle()
        {
            foreach (DataGridViewCell celll in Cells)
            {
                if (celll is GridTreeNode)
                {
                    (celll as GridTreeNode).UpdateStyle();
                }
            }
        }

        internal bool Collapse()
        {
            if (Grid != null)
            {
                return Grid.CollapseRow(this);
            }
            // Without a grid only the flag changes and no rows move; with a grid, its result is
            // returned, which is false when the row was already collapsed.
            IsExpanded = false;
            return true;
        }

        internal bool Expand()
        {
            if (Grid != null)
            {
                return Grid.ExpandRow(this);
            }
            IsExpanded = true;
            return true;
        }

        internal void Hide()
        {
            foreach (DataGridViewCell cel in Cells)
            {
                if (cel is GridTreeNode)
                {
                    (cel as GridTreeNode).IsVisible = false;
                }
                // IsVisible is assigned inside the loop, so a row with no cells keeps its previous
                // value.
                IsVisible = false;
            }
        }

        internal void Show()
        {
            foreach (DataGridViewCell cel in Cells)
            {
                if (cel is GridTreeNode)
                {
                    (cel as GridTreeNode).IsVisible = true;
                }
                IsVisible = true;
            }
        }

        internal int PrecedingChildrenCount(GridTreeRow row, bool visibleOnly)
        {
            if (Children.Contains(row))
            {
                return PrecedingChildrenCount(Children.IndexOf(row), visibleOnly);
            }
            return 0;
        }

        /// <summary>
        /// Counts the children before index and, recursively, their descendants, clamping index to
        /// the child count. With visibleOnly, hidden children are skipped and only expanded
        /// children add their descendants, which matches the rows present in the grid. Example:
        /// children A (expanded, with two visible children) and B; for B, A adds 1 + 2, giving 3.
        /// </summary>
        internal int PrecedingChildrenCount(int index, bool visibleOnly)
        {
            if (!IsParent || index < 0)
            {
                return 0; // only if there are children below
            }
            int chld = 0;
            for (int i = 0; i < Math.Min(index, Children.Count()); i++)
            {
                GridTreeRow cld = Children[i];
                if (cld.IsVisible || !visibleOnly)
                {
                    chld++;
                    if (cld.IsExpanded || !visibleOnly)
                    {
                        chld += cld.PrecedingChildrenCount(cld.Children.Count(), visibleOnly);
                    }
                }
            }
            return chld;
        }

        internal void SetCheck(GridTreeNode sender, int columnIndex, bool doCascade)
        {
            // check box cells should have GridTreeNode type
            GridTreeNode btn = Cells[columnIndex] as GridTreeNode;
            if (btn != null)
            {
                // Toggles the cell, then cascades only when ChangeCheckState returned true and
                // doCascade is set, passing the cell's state after the toggle.
                if (btn.ChangeCheckState() & doCascade)
                {
                    SetCheckForOthers(sender, columnIndex, btn.Checked);
                }
            }
        }

        internal void SetCheck(GridTreeNode sender, int columnIndex, GridTreeNode.ECheckState eCheckState, bool doCascade)
        {
            GridTreeNode btn = Cells[columnIndex] as GridTreeNode;
            if (btn != null)
            {
                btn.ChangeCheckState(eCheckState);
                if (doCascade)
                {
                    SetCheckForOthers(sender, columnIndex, btn.Checked);
                }
            }
        }

        /// <summary>
        /// Order: group bookkeeping, then children, then ancestors. A group member with no children
        /// reports itself to its ExcludingRoot, and the group head forwards its state to the
        /// selected member without cascading.
        /// </summary>
        private void SetCheckForOthers(GridTreeNode sender, int columnIndex, GridTreeNode.ECheckState eCheckState)
        {
            if (IsExcluding)
            {
                if (Children.Count == 0)
                {
                    ExcludingRoot.SetCheckOptional(sender, columnIndex, eCheckState);
                }
                if (ExcludingRoot == this && ExcludingSelected != null)
                {
                    ExcludingSelected.SetCheck(sender, columnIndex, eCheckState, false); // do not cascade this
                }
            }
            // Children added under an excluding row are marked excluding by GridTreeRowList.Add,
            // so inside a group this loop skips them and only ExcludingSelected follows the head.
            if (IsParent)
            {
                foreach (GridTreeRow child in Children)
                {
                    if (!child.IsExcluding)
                    {
                        child.SetCheck(sender, columnIndex, eCheckState, true);
                    }
                }
            }
            // Only the row owning the cell that started the change walks up; rows reached by the
            // downward cascade skip this, so the ancestor chain is recomputed once per change.
            if (this == sender.OwningRow && !Parent.IsRoot)
            {
                Parent.VerifyCheckFromOthers(sender.ColumnIndex);
            }
        }

        /// <summary>
        /// Runs on the group head. When a member of this group becomes Checked, the previously
        /// selected member, if different, is unchecked without cascading and the new member is
        /// recorded; Unchecked leaves ExcludingSelected as it is. Example: with A selected,
        /// checking B unchecks A and selects B.
        /// </summary>
        private void SetCheckOptional(GridTreeNode sender, int columnIndex, GridTreeNode.ECheckState eCheckState)
        {
            GridTreeRow cRow = sender.OwningGridTreeRow();
            if (cRow.ExcludingRoot == this)
            {
                if (eCheckState == GridTreeNode.ECheckState.Checked)
                {
                    if (ExcludingSelected != null && cRow != ExcludingSelected)
                    {
                        ExcludingSelected.SetCheck(ExcludingSelected.Cells[columnIndex] as GridTreeNode, columnIndex, GridTreeNode.ECheckState.Unchecked, false);
                    }
                    ExcludingSelected = cRow;
                }
            }
        }

        /// <summary>
        /// Recomputes this row's state for one column from its children, then repeats on the
        /// parent; the IsRoot test stops the walk at Root.
        /// </summary>
        private void VerifyCheckFromOthers(int columnIndex)
        {
            // define new checked value
            if (IsParent && !IsRoot)
            {
                GridTreeNode.ECheckState bl = GridTreeNode.ECheckState.Checked;
                int ci = 0;
                // A group head takes the state of its selected member, or Unchecked when none is
                // selected.
                if (IsExcluding && ExcludingRoot == this)
                {
                    bl = GridTreeNode.ECheckState.Unchecked;
                    if (ExcludingSelected != null)
                    {
                        GridTreeNode element = ExcludingSelected.Cells[columnIndex] as GridTreeNode;
                        if (element != null)
                        {
                            bl = element.Checked;
                        }
                    }
                }
                else
                {
                    GridTreeNode e2 = Children[0].Cells[columnIndex] as GridTreeNode;
                    if (e2 != null)
                    {
                        bl = e2.Checked;
                        ci = 1;
                    }
                }
                // The compared children must all agree: Checked, Checked, Unchecked gives
                // Undefined. Children after the first that are marked excluding are left out of
                // the comparison.
                if (bl != GridTreeNode.ECheckState.Undefined)
                {
                    for (int i = ci; i < Children.Count; i++)
                    {
                        GridTreeNode neChild = Children[i].Cells[columnIndex] as GridTreeNode;
                        if (neChild != null && !neChild.OwningGridTreeRow().IsExcluding)
                        {
                            if (bl != neChild.Checked)
                            {
                                bl = GridTreeNode.ECheckState.Undefined;
                                break;
                            }
                        }
                    }
                }

                // Set check value to new value
                SetCheck(Cells[columnIndex] as GridTreeNode, columnIndex, bl, false);

                // Repeat process on parents
                Parent.VerifyCheckFromOthers(columnIndex);
            }
        }

        /// <summary>
        /// UpdatedParents is shared across the whole pass and the flag is read before the loop, so
        /// the first child that reaches a parent verifies every check-box column of it, and later
        /// siblings skip it.
        /// </summary>
        internal void UpdateCheckRelations(List<GridTreeRow> UpdatedParents)
        {
            bool isParentUpdated = UpdatedParents.Contains(Parent);
            for (int i = 0; i < Cells.Count; i++)
            {
                if (Cells[i] is GridTreeNode)
                {
                    if (Parent != null && !Parent.IsRoot && !isParentUpdated)
                    {
                        UpdatedParents.Add(Parent);
                        Parent.VerifyCheckFromOthers(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the state of the first GridTreeNode cell in the row, or Undefined when the row
        /// has none.
        /// </summary>
        public GridTreeNode.ECheckState Checked()
        {
            foreach (DataGridViewCell celll in Cells)
            {
                GridTreeNode cell = celll as GridTreeNode;
                if (cell != null)
                {
                    return cell.Checked;
                }
            }
            return GridTreeNode.ECheckState.Undefined;
        }
    }
}
