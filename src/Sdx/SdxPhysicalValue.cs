/*
 * One result value at a node of a Revit element, given as a scalar and as a vector with its point;
 * it is valid for IdRevit of 0 or more and IdNode of 1 or more, and IdNode 1 opens a new run in
 * SdxPhysical.Add.
 */
using Autodesk.Revit.DB;

namespace ResultsExplorer.Sdx
{
  public class SdxPhysicalValue : SdxItem
  {
    public SdxPhysicalValue() : this(null, string.Empty)
    {
    }

    private SdxPhysicalValue(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Point    = new XYZ();
      ValueXYZ = new XYZ();
    }

    public int IdRevit
    { get; set; }

    public int IdNode
    { get; set; }

    public double Value
    { get; set; }

    public XYZ ValueXYZ
    { get; set; }

    public XYZ Point
    { get; set; }

    public static SdxPhysicalValue Create(SdxItem parent)
    {
      return new SdxPhysicalValue(parent, "v");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return (IdRevit > -1 && IdNode > 0);
    }

    #endregion
  }
}
