/*
 * Describes one result quantity and its extremes per load case; it is valid only once Physical is
 * not I_NULL and MeasureType is non-zero, and neither holds right after construction.
 */
using Autodesk.Revit.DB;

namespace ResultsExplorer.Sdx
{
  public class SdxResultInfo : SdxItem
  {
    public SdxResultInfo() : this(null, string.Empty)
    {
    }

    private SdxResultInfo(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Physical            = SdxData.EPhysical.I_NULL;
      IdPhysical          = -1;

      HasEnvelope         = false;
      MeasureType         = 0;

      // Extremes are keyed by SdxExtreme.IdLoadCase, so adding a second extreme for the same load
      // case replaces the first; the dictionary is parented to the given parent.
      LoadCaseExtremes    = new SdxDictionary<ElementId, SdxExtreme>(parent,
                                                                "ex",
                                             SdxItem.GetMemberInfo<SdxExtreme, ElementId>(p => p.IdLoadCase).Name);
    }

    public SdxData.EPhysical Physical
    { get; set; }

    public string PhysicalName
    { get; set; }

    public int IdPhysical
    { get; set; }

    public bool HasEnvelope
    { get; set; }

    public int MeasureType
    { get; set; }

    public SdxDictionary<ElementId, SdxExtreme> LoadCaseExtremes
    { get; set; }

    public static SdxResultInfo Create(SdxItem parent)
    {
      return new SdxResultInfo(parent, "res");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return SdxData.EPhysical.I_NULL != Physical  &&
                                       0 != MeasureType;
    }
    #endregion
  }
}
