/*
 * Leaf of the SdxTreeGroup and SdxTreeMeasure tree, naming one physical quantity by enum value and
 * by text; it always reports itself as valid.
 */
namespace ResultsExplorer.Sdx
{
  public class SdxTreePhysical : SdxItem
  {
    public SdxTreePhysical() : this(null, string.Empty)
    {
    }

    public SdxTreePhysical(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public SdxData.EPhysical Physical
    { get; set; }

    public string PhysicalName
    { get; set; }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion
  }
}
