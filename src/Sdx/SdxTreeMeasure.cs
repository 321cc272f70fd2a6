/*
 * Middle tree level: a list of SdxTreePhysical leaves tagged with one SdxData.EMeasure value.
 */
namespace ResultsExplorer.Sdx
{
  public class SdxTreeMeasure : SdxList<SdxTreePhysical>
  {
    public SdxTreeMeasure() : this(null, string.Empty)
    {
    }

    public SdxTreeMeasure(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public SdxData.EMeasure Measure
    { get; set; }
  }
}
