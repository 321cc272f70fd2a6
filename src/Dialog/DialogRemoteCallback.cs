/*
 * Applies a download's percentage to its progress cell on the owner control's thread, switching
 * there with a blocking Invoke when called from another thread. The cell is then invalidated so
 * its grid repaints it.
 */
using System;
using System.Windows.Forms;

using ResultsExplorer.GridTree;

namespace ResultsExplorer.Dialog
{
  /// <summary>
  /// Carries the progress of a download onto the dialog's UI thread and repaints the cell that shows it.
  /// </summary>
  public class DialogRemoteCallback
  {
    #region Construction

    public DialogRemoteCallback(Control owner)
    {
      this.owner = owner;
    }

    #endregion

    #region Methods

    public void SetProgress(IGridTreeProgressCell cell, double percent)
    {
      if(cell == null)
      {
        return;
      }

      // With no owner the update runs on the calling thread.
      if(owner != null && owner.InvokeRequired)
      {
        owner.Invoke(new Action<IGridTreeProgressCell, double>(SetProgressOnOwnerThread), cell, percent);
      }
      else
      {
        SetProgressOnOwnerThread(cell, percent);
      }
    }

    #endregion

    #region Private Methods

    private void SetProgressOnOwnerThread(IGridTreeProgressCell cell, double percent)
    {
      cell.SetProgress(percent);

      // Only a DataGridViewCell that sits in a grid is invalidated; any other cell just takes the
      // new value.
      var gridCell = cell as DataGridViewCell;
      if(gridCell != null && gridCell.DataGridView != null)
      {
        gridCell.DataGridView.InvalidateCell(gridCell);
      }
    }

    #endregion

    #region Private Members

    private readonly Control owner;

    #endregion
  }
}
