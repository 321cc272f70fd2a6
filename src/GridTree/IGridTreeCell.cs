/*
 * A grid-tree cell reports the row and the column that own it.
 */
namespace ResultsExplorer.GridTree
{
  public interface IGridTreeCell
  {
    GridTreeRow OwningGridTreeRow();
    GridTreeColumn OwningGridTreeColumn();
  }
}
