/*
 * Holds a maximum and a minimum for one load case; it is valid only once IdLoadCase is set, and
 * that id is the key SdxResultInfo stores it under.
 */
using System;
using Autodesk.Revit.DB;

namespace ResultsExplorer.Sdx
{
  public class SdxExtreme : SdxItem
  {
    public SdxExtreme() : this(null, string.Empty)
    {
    }

    private SdxExtreme(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      IdLoadCase = null;
      // Infinite sentinels let the first compared value replace both bounds.
      Max = Double.NegativeInfinity;
      MinValue = Double.PositiveInfinity;
    }

    public ElementId IdLoadCase
    { get; set; }

    public double Max
    { get; set; }

    public double MinValue
    { get; set; }

    public static SdxExtreme Create(SdxItem parent)
    {
      return new SdxExtreme(parent, "v");
    }

    public override bool IsValid()
    {
      return null != IdLoadCase;
    }
  }
}
