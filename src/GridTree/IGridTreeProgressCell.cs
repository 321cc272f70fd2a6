/*
 * A grid-tree cell whose progress can be set and read back as a percent.
 */
namespace ResultsExplorer.GridTree
{
  public interface IGridTreeProgressCell : IGridTreeCell
  {
    void SetProgress(double percent);
    double GetProgress();
  }
}
