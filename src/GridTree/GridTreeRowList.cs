/*
 * A row's child list whose Add wires each new item into the tree.
 */
using System.Collections.Generic;

namespace ResultsExplorer.GridTree
{
    public class GridTreeRowList : List<GridTreeRow>
    {
        private GridTreeRow Owner;

        internal GridTreeRowList(GridTreeRow owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Hides List.Add only for this assembly; calls through a List&lt;GridTreeRow&gt; reference
        /// or from other assemblies use the base Add and skip this setup.
        /// </summary>
        internal new void Add(GridTreeRow item)
        {
            item.Parent = Owner;
            item.Grid = Owner.Grid;
            item.Level = item.Parent.Level + 1;
            if (item.Parent.IsExcluding)
            {
                item.IsExcluding = true;
                item.ExcludingRoot = item.Parent.ExcludingRoot;
            }
            item.IsVisible = item.Parent.IsVisible && item.Parent.IsExpanded;
            base.Add(item);
        }
    }
}
