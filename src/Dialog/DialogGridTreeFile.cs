/*
 * Holds one file name for a dialog file row; the two factories fill it from the header or the
 * structure source, and IsLocal is always false.
 */
using ResultsExplorer.Sdx;

namespace ResultsExplorer.Dialog
{
  public class DialogGridTreeFile
  {
    #region Construction

    public DialogGridTreeFile()
      : base()
    {}

    /// <summary>
    /// A null argument throws NullReferenceException when FileName is read.
    /// </summary>
    public DialogGridTreeFile(DialogGridTreeFile file)
    {
      FileName = file.FileName;
    }

    #endregion

    #region Static

    public static DialogGridTreeFile Header()
    {
      var result = new DialogGridTreeFile();
      result.FileName = SdxHeader.GetFileName();
      return result;
    }

    public static DialogGridTreeFile Structure()
    {
      var result = new DialogGridTreeFile();
      result.FileName = SdxStructure.GetFileName();
      return result;
    }

    #endregion

    #region Properties

    public string FileName { get; set; }
    public bool IsLocal { get { return false; } }

    #endregion
  }
}
