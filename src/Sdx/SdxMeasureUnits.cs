/*
 * Set of unit entries keyed by each SdxUnitInfo's Name, together with the measure, the Revit unit
 * types and the value bounds they apply to.
 */
using System;
using Autodesk.Revit.DB;

namespace ResultsExplorer.Sdx
{
  public class SdxMeasureUnits : SdxDictionary<string, SdxUnitInfo>
  {
    public SdxMeasureUnits() : this(null, string.Empty)
    {
    }

    /// <summary>
    /// GetMemberInfo turns p =&gt; p.Name into the string "Name", which the base dictionary uses to
    /// read keys.
    /// </summary>
    private SdxMeasureUnits(SdxItem parent, string nodeName) : base(parent, nodeName, SdxItem.GetMemberInfo<SdxUnitInfo, string>(p => p.Name).Name)
    {
      // A zero Measure keeps the item invalid until a value is assigned; DisplayUnitType keeps its
      // enum default.
      Measure            = 0;
      MeasureUnitType    = UnitType.UT_Undefined;

      MaxValue           = Double.NegativeInfinity;
      MinValue           = Double.PositiveInfinity;
    }

    public int Measure
    { get; set; }

    public UnitType MeasureUnitType
    { get; set; }

    public DisplayUnitType DisplayUnitType
    { get; set; }

    public double MaxValue
    { get; set; }

    public double MinValue
    { get; set; }

    public static SdxMeasureUnits Create(SdxItem parent)
    {
      return new SdxMeasureUnits(parent, "qnt");
    }

    #region SdxItem

    public override bool IsValid()
    {
      return 0 != Measure;
    }

    #endregion
  }
}
