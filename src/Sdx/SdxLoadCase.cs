/*
 * Describes one load case by Revit element id and name, with flags for envelope, combination and
 * non-empty results; it is valid only with both an id and a non-empty name.
 */
using System;
using System.Globalization;
using Autodesk.Revit.DB;

namespace ResultsExplorer.Sdx
{
  public class SdxLoadCase : SdxItem
  {
    public SdxLoadCase() : this(null, string.Empty)
    {
    }

    internal SdxLoadCase(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Id            = null;
      Name          = string.Empty;

      IsEnvelope    = false;
      // Defaults to true, unlike the other two flags.
      IsNotEmpty    = true;

      IsCombination = false;
    }

    public ElementId Id
    { get; set; }

    public string Name
    { get; set; }

    public bool IsEnvelope
    { get; set; }

    public bool IsCombination
    { get; set; }

    public bool IsNotEmpty
    { get; set; }

    public static SdxLoadCase Create(SdxItem parent)
    {
      return new SdxLoadCase(parent, "lc");
    }

    public override string ToString()
    {
      // Upper-case letters mark true flags: an envelope case with no values prints |Ev| followed
      // by its id and name.
      return string.Format("|{0}{1}| [{2}] {3}",
                            IsEnvelope ? "E" : "e",
                            IsNotEmpty ? "V" : "v",
                            Id,
                            Name);
    }

    #region SdxItem

    public override bool IsValid()
    {
      return null != Id         &&
            !string.IsNullOrEmpty(Name);
    }

    #endregion
  }
}
