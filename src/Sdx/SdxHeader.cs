using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultsExplorer.Sdx
{
  /// <summary>
  /// A .NET class to represent an SDX header information.
  /// </summary>
  public partial class SdxHeader : SdxMultiFormatItem
  {
    #region Constructor Methods
    /// <summary>
    /// Every child collection is built with the header's own parent rather than the header, so for
    /// a root header (parent null) each child takes its guid from SdxData.GetCurrentGuid.
    /// </summary>
    private SdxHeader(SdxItem parent, string nodeName)
      : base(parent, nodeName)
    {
      LoadCase = new SdxList<SdxLoadCase>(parent, "s_case");
      LoadCase.ListChanged += LoadCase_ListChanged;
      // The third argument is the property name the dictionary keys on, read from an expression so
      // a rename of IdRevit stays in step.
      Element = new SdxDictionary<int, SdxModelItem>(parent, "s_elem", GetMemberInfo<SdxModelItem, int>(p => p.IdRevit).Name);
      Result = new SdxDictionary<int, SdxResultInfo>(parent, "s_res", GetMemberInfo<SdxResultInfo, int>(p => p.IdPhysical).Name);
      Measure = new SdxDictionary<int, SdxMeasureUnits>(parent, "s_unit", GetMemberInfo<SdxMeasureUnits, int>(p => p.Measure).Name);
      Tree = new SdxList<SdxTreeGroup>(parent, "s_tree");
    }

    public static SdxHeader Create()
    {
      // "s_data" is the root node name; a header is always created without a parent.
      return new SdxHeader(null, "s_data");
    }
    #endregion

    #region Properties
    public Guid CurrentPackageName { get; set; }
    public SdxList<SdxLoadCase> LoadCase { get; set; }

    List<ElementId> objLoadCaseNotEmpty = null;
    /// <summary>
    /// Ids of load cases whose IsNotEmpty is true, in LoadCase order. Null when LoadCase is null or
    /// empty.
    /// </summary>
    public List<ElementId> LoadCaseNotEmptyIndices
    {
      get
      {
        // The cache is rebuilt whenever it is null or empty, so when no case is non-empty the scan
        // repeats on every read.
        if (objLoadCaseNotEmpty.IsNullOrEmpty())
        {
          if (LoadCase != null && LoadCase.Count > 0)
          {
            objLoadCaseNotEmpty = new List<ElementId>(LoadCase.Count);
            foreach (SdxLoadCase lc in LoadCase.Where(lc => lc.IsNotEmpty))
            {
              objLoadCaseNotEmpty.Add(lc.Id);
            }
          }
        }
        return objLoadCaseNotEmpty;
      }
    }

    public Dictionary<int, SortedList<int, SdxNode>> Node { get; set; }

    public SdxDictionary<int, SdxModelItem> Element { get; set; }

    public SdxDictionary<int, SdxResultInfo> Result { get; set; }

    public SdxDictionary<int, SdxMeasureUnits> Measure { get; set; }

    public SdxList<SdxTreeGroup> Tree { get; set; }
    #endregion

    #region Overrides
    /// <summary>
    /// First adds one SdxMeasureUnits per unit-table measure below I_UT_OTHER_BAR, then widens each
    /// measure's MinValue/MaxValue to cover every load-case extreme of the results using it.
    /// </summary>
    protected bool SetHeaderMeasures()
    {
      
      // Arbitrary-result measures (I_UT_OTHER_BAR and above) get no entry here, and the range pass
      // below skips them the same way.
      foreach (int mu in SdxData.Units.Keys)
      {
        if (mu < (int)SdxData.EMeasure.I_UT_OTHER_BAR)
        {
          SdxMeasureUnits measure = SdxMeasureUnits.Create(Measure);
          measure.Measure = mu;
          foreach (string t in SdxData.Units[mu].Keys)
          {
            SdxUnitInfo unit = SdxUnitInfo.Create(measure);
            unit.Name = t;
            unit.Multiplier = SdxData.Units[mu][t];
            measure.Add(unit);
          }
          Measure.Add(measure);
        }
      }
      //set header measure
      foreach (var result in Result)
      {
        foreach (var extreme in result.Value.LoadCaseExtremes.Values)
        {
          // Infinite extremes mark a result with no values; letting them through would pin the
          // range at infinity. Example: finite maxima 5 and 12 give MaxValue 12.
          if (!double.IsInfinity(extreme.Max))
          {
            // Assumes the first loop added a Measure entry for this MeasureType, which holds only
            // if SdxData.Units lists it.
            if (result.Value.MeasureType < (int)SdxData.EMeasure.I_UT_OTHER_BAR)
            Measure[result.Value.MeasureType].MaxValue = Math.Max(Measure[result.Value.MeasureType].MaxValue, extreme.Max);
          }
          if (!double.IsInfinity(extreme.MinValue))
          {
            if (result.Value.MeasureType < (int)SdxData.EMeasure.I_UT_OTHER_BAR)
              Measure[result.Value.MeasureType].MinValue = Math.Min(Measure[result.Value.MeasureType].MinValue,extreme.MinValue);
          }
        }
      }
        return true;
    }

    private void LoadCase_ListChanged()
    {
      // Any change to LoadCase drops the cached non-empty ids so the next read rebuilds them.
      objLoadCaseNotEmpty = null;
    }

    public static string GetFileName()
    {
      return SdxData.GetResultFileName(String.Empty, "HEADER");
    }

    public override bool IsValid()
    {
      return true;
    }
    #endregion

    #region LTD Methods
    /// <summary>
    /// Appends up to four groups to data: bars, surfaces, reactions, live-load reduction. A group
    /// is added only if at least one matching measurement has results. Apart from point reactions,
    /// one physical is added per matching measurement; two linear LTD bar measurements give
    /// I_UT_LTD_LINEAR_BAR with two I_LTD_LOAD_BAR_FZ entries.
    /// </summary>
    public void GetTreeForLTDAnalysis(List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure,List<SdxData.EPhysical>>>>> data, ICollection<MeasurementDescription> measurements)
    {
      bool bMeasureGroup = false;
      List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>> measures = null;
      List<SdxData.EPhysical> pysicals = null;
      //LINEAR_BAR
      List<MeasurementDescription> linearLTDbar = measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Linear && m.Name == LinearResultType.LinearTimeDependentBar.ToString()).ToList();
      if (linearLTDbar.Count > 0)
      {
        pysicals = new List<SdxData.EPhysical>();
        measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        foreach (var linear in linearLTDbar)
        {
          pysicals.Add(SdxData.EPhysical.I_LTD_LOAD_BAR_FZ);
        }
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_LINEAR_BAR, pysicals));
        bMeasureGroup = true;
      }
      //CONCENTRATED BAR
      linearLTDbar = measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.ConcentratedBar && m.Name == LinearResultType.ConcentratedTimeDependentBar.ToString()).ToList();
      if (linearLTDbar.Count > 0)
      {
        pysicals = new List<SdxData.EPhysical>();
        // Reuses the linear-bar list so both bar measures land in the same I_VG_LTD_BAR group.
        if (measures == null)
          measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        foreach (var linear in linearLTDbar)
        {
          pysicals.Add(SdxData.EPhysical.I_LTD_POINT_LOAD_BAR_FZ);
        }
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_CONCENTRATED_BAR, pysicals));
        bMeasureGroup = true;
      }
      if (bMeasureGroup)
        data.Add(new KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>(SdxData.EGroup.I_VG_LTD_BAR, measures));

      // Resets per group so a bar hit does not add an empty surface group.
      bMeasureGroup = false;
      //LINEAR_SURFACE
      linearLTDbar = measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Surface1D && m.Name == SurfaceResultType.LinearTimeDependentSurface.ToString()).ToList();
      if (linearLTDbar.Count > 0)
      {
        measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        pysicals = new List<SdxData.EPhysical>();
        foreach (var linear in linearLTDbar)
        {
          pysicals.Add(SdxData.EPhysical.I_LTD_LOAD_SURF_FZ);
        }
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_LINEAR_SURFACE, pysicals));
        bMeasureGroup = true;
      }
      //CONCENTRATED_SURFACE
      linearLTDbar = measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Surface2D && m.Name == SurfaceResultType.ConcentratedTimeDependentSurface.ToString()).ToList();
      if (linearLTDbar.Count > 0)
      {
        pysicals = new List<SdxData.EPhysical>();
        // When the linear-surface block ran, its list is reused so both surface measures share the
        // I_VG_LTD_SURF group.
        if (!bMeasureGroup)
          measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        foreach (var linear in linearLTDbar)
        {
          pysicals.Add(SdxData.EPhysical.I_LTD_POINT_LOAD_SURF_FZ);
        }
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_CONCENTRATED_SURFACE, pysicals));
        bMeasureGroup = true;
      }
      if (bMeasureGroup)
        data.Add(new KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>(SdxData.EGroup.I_VG_LTD_SURF, measures));

      bMeasureGroup = false;
      //REACTIONS
      linearLTDbar = measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Linear && m.Name == LinearResultType.LinearTimeDependentReaction.ToString()).ToList();
      if (linearLTDbar.Count > 0)
      {
        measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        pysicals = new List<SdxData.EPhysical>();
        foreach (var linear in linearLTDbar)
        {
          pysicals.Add(SdxData.EPhysical.I_LTD_REACTIONS_LINEAR);
        }
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_LINEAR_REACTIONS, pysicals));
        bMeasureGroup = true;
      }
      // Point reactions get a single physical however many measurements match.
      linearLTDbar = measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.Point || m.ResultType == MeasurementResultType.Surface2D)  && m.Name == SurfaceResultType.ConcentratedTimeDependentReaction.ToString()).ToList();
      if (linearLTDbar.Count > 0)
      {
        if (!bMeasureGroup)
          measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        pysicals = new List<SdxData.EPhysical>();
        pysicals.Add(SdxData.EPhysical.I_LTD_REACTIONS_POINT);
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_CONCENTRATED_REACTIONS, pysicals));
        bMeasureGroup = true;
      }

      if (bMeasureGroup)
        data.Add(new KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>(SdxData.EGroup.I_VG_LTD_REACTIONS, measures));
            //REDUCTION PERCENTAGE + FACTOR
      linearLTDbar = measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Linear && m.Name == LinearResultType.LinearTimeDependentReductionFactor.ToString()).ToList();
      if (linearLTDbar.Count > 0)
      {
        measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        pysicals = new List<SdxData.EPhysical>() { SdxData.EPhysical.I_LTD_REDUCTION_PERCENTAGE };
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_REDUCTION_PERCENTAGE, pysicals));
        pysicals = new List<SdxData.EPhysical>() { SdxData.EPhysical.I_LTD_REDUCTION_FACTORS };
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_LTD_REDUCTION_FACTOR, pysicals));
        data.Add(new KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>(SdxData.EGroup.I_VG_LTD_LIVE_LOAD_REDUCTION, measures));
      }
    }
    #endregion

    #region Static, Reinforcement and Arbitrary Methods
    public void GetTreeForStaticAnalysis(List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>> data, ICollection<MeasurementDescription> measurements)
    {
      // Physicals absent from Result are dropped later by GetTree.
      foreach (SdxData.EGroup group in new[] { SdxData.EGroup.I_VG_REACTIONS, SdxData.EGroup.I_VG_RESULT_BAR, SdxData.EGroup.I_VG_RESULT_SURFACE, SdxData.EGroup.I_VG_RESULT_DEFORMATION })
      {
        List<SdxData.EPhysical> physicals;
        if (!SdxData.Physical.TryGetValue(group, out physicals))
          continue;

        var measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
        foreach (SdxData.EPhysical physical in physicals)
        {
          SdxData.EMeasure measure;
          // envelope variants (max/min) are added under their simple result; reinforcement has its own tree
          if (SdxData.GetResultFromIdEnvelope((int)physical) != SdxData.EPhysical.I_NULL || !SdxData.PhysicalMeasure.TryGetValue(physical, out measure) ||
              measure == SdxData.EMeasure.I_UT_REINF_AREA_BAR || measure == SdxData.EMeasure.I_UT_REINF_AREA_SURFACE || measure == SdxData.EMeasure.I_UT_REINF_TRANS_DENSITY)
            continue;

          AddToTreeMeasure(measures, measure, physical);
        }

        if (measures.Count > 0)
          data.Add(new KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>(group, measures));
      }
    }

    /// <summary>
    /// Bars are processed before surfaces; measurements whose name has no physical mapping are
    /// skipped. Every mapped physical must have an entry in SdxData.PhysicalMeasure.
    /// </summary>
    public void GetTreeForReinforcement(List<MeasurementDescription> bars, List<MeasurementDescription> surfaces, List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>> data)
    {
      var measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
      foreach (MeasurementDescription m in bars.Where(m => SdxData.ResultBarToPhysical.ContainsKey(m.Name)))
        AddToTreeMeasure(measures, SdxData.PhysicalMeasure[SdxData.ResultBarToPhysical[m.Name]], SdxData.ResultBarToPhysical[m.Name]);
      foreach (MeasurementDescription m in surfaces.Where(m => SdxData.ResultSurfaceToPhysical.ContainsKey(m.Name)))
        AddToTreeMeasure(measures, SdxData.PhysicalMeasure[SdxData.ResultSurfaceToPhysical[m.Name]], SdxData.ResultSurfaceToPhysical[m.Name]);

      if (measures.Count > 0)
        data.Add(new KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>(SdxData.EGroup.I_VG_RESULT_REINFORCEMENT, measures));
    }

    public void GetTreeForArbitraryResults(List<MeasurementDescription> node, List<MeasurementDescription> bar, List<MeasurementDescription> surf, List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>> data)
    {
      // one physical per measurement; GetTree gives each its measurement name
      var measures = new List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>();
      if (node.Count > 0)
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_OTHER_VECTOR, Enumerable.Repeat(SdxData.EPhysical.I_RES_OTHER_NODE, node.Count).ToList()));
      if (bar.Count > 0)
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_OTHER_BAR, Enumerable.Repeat(SdxData.EPhysical.I_RES_OTHER_BAR, bar.Count).ToList()));
      if (surf.Count > 0)
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(SdxData.EMeasure.I_UT_OTHER_SURFACE, Enumerable.Repeat(SdxData.EPhysical.I_RES_OTHER_SURF, surf.Count).ToList()));

      if (measures.Count > 0)
        data.Add(new KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>(SdxData.EGroup.I_VG_OTHER, measures));
    }

    /// <summary>
    /// Appends physical under measure, creating the measure entry at the end the first time it
    /// appears, so measures keep first-seen order. Duplicate physicals are not filtered.
    /// </summary>
    private static void AddToTreeMeasure(List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>> measures, SdxData.EMeasure measure, SdxData.EPhysical physical)
    {
      int index = measures.FindIndex(m => m.Key == measure);
      if (index < 0)
        measures.Add(new KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>(measure, new List<SdxData.EPhysical>()));
      // A new entry was just appended, so it sits at Count - 1.
      measures[index < 0 ? measures.Count - 1 : index].Value.Add(physical);
    }
    #endregion
  }
}
