/*
 * A point with several integer ids, all -1 until set; it counts as valid once IdRevit is zero or
 * more, which SdxElement.Add requires before grouping the node under that IdRevit and keying it by
 * Id.
 */
namespace ResultsExplorer.Sdx
{
  public class SdxNode : SdxXyz
  {
    public SdxNode() : this(null, string.Empty)
    {
    }

    private SdxNode(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      IdRevit       = -1;
      IdRobot       = -1;
      IdCalcElement = -1;
      IdRelative    = -1;

      Id            = -1;
    }

    public int IdRevit
    { get; set; }

    public int IdRobot
    { get; set; }

    public int IdCalcElement
    { get; set; }

    public int IdRelative
    { get; set; }

    public int Id
    { get; set; }

    public static SdxNode Create(SdxItem parent)
    {
      return new SdxNode(parent, "pt");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return IdRevit >= 0;
    }

    #endregion
  }
}
