/*
 * Top tree level: a list of SdxTreeMeasure items tagged with one SdxData.EGroup value.
 */
namespace ResultsExplorer.Sdx
{
  public class SdxTreeGroup : SdxList<SdxTreeMeasure>
  {
    public SdxTreeGroup() : this(null, string.Empty)
    {
    }

    public SdxTreeGroup(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public SdxData.EGroup Group
    { get; set; }
  }
}
