/*
 * Local coordinate system made of an origin and three axis vectors, each an SdxXyz child item.
 */
namespace ResultsExplorer.Sdx
{
  public class SdxLcs : SdxItem
  {
    public SdxLcs() : this (null, "lcs")
    {
    }

    private SdxLcs(SdxItem parent, string nodeName) : base (parent, nodeName)
    {
      // These parts are parented to the given parent, not to this item, and keep their SdxXyz
      // default coordinates; Create returns them that way.
      Origin = new SdxXyz(parent, "org");
      BasisX = new SdxXyz(parent, "ax");
      BasisY = new SdxXyz(parent, "ay");
      BasisZ = new SdxXyz(parent, "az");
    }

    public SdxXyz Origin
    { get; set; }

    public SdxXyz BasisX
    { get; set; }

    public SdxXyz BasisY
    { get; set; }

    public SdxXyz BasisZ
    { get; set; }

    public static SdxLcs Global()
    {
      return Global(null);
    }

    public static SdxLcs Global(SdxItem parent)
    {
      const double c_0 = 0d;
      const double c_1 = 1d;

      // Global rebuilds all four parts with the new system as their parent, then sets the origin
      // to (0,0,0) and the axes to (1,0,0), (0,1,0) and (0,0,1).
      var item = new SdxLcs(parent, "lcs");
      item.Origin = new SdxXyz(item, "org");
      item.Origin.Set(c_0, c_0, c_0);

      item.BasisX = new SdxXyz(item, "ax");
      item.BasisX.Set(c_1, c_0, c_0);

      item.BasisY = new SdxXyz(item, "ay");
      item.BasisY.Set(c_0, c_1, c_0);

      item.BasisZ = new SdxXyz(item, "az");
      item.BasisZ.Set(c_0, c_0, c_1);

      return item;
    }

    public static SdxLcs Create(SdxItem parent)
    {
      return new SdxLcs(parent, "lcs");
    }

    #region SdxItem

    public override bool IsValid()
    {
      // Checks only that the four parts exist, not their values.
      return null != BasisX    &&
             null != BasisY    &&
             null != BasisZ    &&
             null != Origin;
    }

    #endregion
  }
}
