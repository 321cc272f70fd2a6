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
      SdxUnitInfo item = new SdxUnitInfo(parent, "unit");
      return item;
    }

    #region SdxItem

    public override bool IsValid()
    {
      return !string.IsNullOrEmpty(Name);
    }

    #endregion
  }
}
