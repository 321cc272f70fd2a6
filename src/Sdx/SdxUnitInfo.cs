/*
 * A named unit with a multiplier, stored in SdxMeasureUnits under its Name; it is valid only with
 * a non-empty name, and Multiplier starts at 0.
 */
namespace ResultsExplorer.Sdx
{
  public class SdxUnitInfo : SdxItem
  {
    public SdxUnitInfo() : this(null, string.Empty)
    {
    }

    private SdxUnitInfo(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Name       = string.Empty;
      Multiplier = 0d;
    }

    public string Name
    { get; set; }

    public double Multiplier
    { get; set; }

    public static SdxUnitInfo Create(SdxItem parent)
    {
      return new SdxUnitInfo(parent, "unit");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return !string.IsNullOrEmpty(Name);
    }

    #endregion
  }
}
