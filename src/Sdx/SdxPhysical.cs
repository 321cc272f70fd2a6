/*
 * Stores one result quantity's values per Revit element: each element id maps to a list of runs,
 * each run a SortedList of values by node number, and Add also tracks the overall maximum and
 * minimum values.
 */
using System.Collections.Generic;
using System;
using System.IO;
using Autodesk.Revit.DB;

namespace ResultsExplorer.Sdx
{
  public class SdxPhysical : SdxItem
  {
    private SdxPhysical(SdxItem parent, string nodeName) : base(parent, nodeName)
    {
      Value = new SortedList<int, List<SortedList<int, SdxPhysicalValue>>>();
      Max   = Double.NegativeInfinity;
      Min   = Double.PositiveInfinity;
    }

    public string Path
    { get; set; }

    public ElementId IdLoadCase
    { get; set; }

    public SdxData.EPhysical Id
    { get; set; }

    public double Max
    { get; private set; }

    public double Min
    { get; private set; }

    public SortedList<int, List<SortedList<int, SdxPhysicalValue>>> Value
    { get; set; }

    public static SdxPhysical Create()
    {
      return new SdxPhysical(null, "s_res");
    }

    public static string GetFileName(string idLoadCase, int idPhysical)
    {
      return SdxData.GetResultFileName(idLoadCase, idPhysical);
    }

    public void Add(SdxPhysicalValue value)
    {
      if (null == value || !value.IsValid())
      {
        return;
      }

      SortedList<int, SdxPhysicalValue> values = null;

      if (!Value.ContainsKey(value.IdRevit))
      {
        Value.Add(value.IdRevit, new List<SortedList<int, SdxPhysicalValue>>());
      }

      int idx = 0;
      // A node number of 1 opens a new run; any other number goes into that element's most recent
      // run, so the 1 must arrive first.
      if (value.IdNode == 1)
      {
        Value[value.IdRevit].Add(new SortedList<int, SdxPhysicalValue>());
      }

      idx = Value[value.IdRevit].Count - 1;
      values = Value[value.IdRevit][idx];

      // A repeated node number within one run makes SortedList.Add throw.
      values.Add(value.IdNode, value);

      // Starting from the infinite bounds, adding 3 and then -2 leaves Max at 3 and Min at -2.
      Max = Math.Max(value.Value, Max);
      Min = Math.Min(value.Value, Min);
    }

    #region SdxItem

    public override bool IsValid()
    {
      return true;
    }

    #endregion
  }
}
