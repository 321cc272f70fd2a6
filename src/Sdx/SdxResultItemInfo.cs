/*
 * Describes how one result quantity applies to a model item, including a direction vector;
 * SdxModelItem keys these by IdPhysical.
 */
namespace ResultsExplorer.Sdx
{
  public class SdxResultItemInfo : SdxItem
  {
    public SdxResultItemInfo() : this(null, string.Empty)
    {
    }

    private SdxResultItemInfo(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      // Direction is parented to the given parent and must pass its own IsValid for this item to
      // be valid; Physical is left at its enum default.
      Direction = new SdxXyz(parent, "vec");
    }

    public SdxData.EPhysical Physical
    { get; set; }

    public int IdPhysical
    { get; set; }

    public string PhysicalName
    { get; set; }

    public bool IsVector
    { get; set; }

    public bool IsDeformation
    { get; set; }

    public SdxData.EDisplaType DisplayType
    { get; set; }

    public SdxXyz Direction
    { get; set; }

    public static SdxResultItemInfo Create(SdxItem parent)
    {
      return new SdxResultItemInfo(parent, "res");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return (SdxData.EPhysical.I_NULL != Physical  &&
                                          Direction.IsValid());
    }

    #endregion
  }
}
