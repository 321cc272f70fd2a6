/*
 * A node object exposes checked and expanded flags, both readable and settable.
 */
namespace ResultsExplorer.GridTree
{
  public interface IGridTreeNodeObject
  {
    bool IsChecked
    {
      get;
      set;
    }
    bool IsExpanded
    {
      get;
      set;
    }
  }
}
