/*
 * Holds a project's dialog data and a view's; both stay null until assigned.
 */
namespace ResultsExplorer.Dialog
{
  public class DialogDataSet
  {
    #region Construction

    public DialogDataSet()
    {}

    #endregion

    #region Properties

    public DialogDataProject Project { get; set; }
    public DialogDataView View { get; set; }

    #endregion
  }
}
