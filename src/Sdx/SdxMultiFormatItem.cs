/*
 * Abstract Sdx item that adds a Path string; SdxStructure derives from it.
 */
namespace ResultsExplorer.Sdx
{
  public abstract class SdxMultiFormatItem : SdxItem
  {
    protected SdxMultiFormatItem(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
    }

    public string Path
    { get; set; }
  }
}
