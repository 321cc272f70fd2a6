using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ResultsExplorer.Sdx
{
  #region class SdxHeader
  public partial class SdxHeader : SdxMultiFormatItem
  {
    public void ReadResultsBuilder(ResultsPackage package, Document revitDoc)
    {
      Node = new Dictionary<int, SortedList<int, SdxNode>>();

      LoadCase = new SdxList<SdxLoadCase>(this, "s_case");
      // Subscribed before any case is added, so the handler also sees the adds made below.
      LoadCase.ListChanged += LoadCase_ListChanged;

      // Load cases come from the package only if some measurement with results depends on them;
      // otherwise a single placeholder case keeps LoadCase non-empty.
      if (package.Measurements.Where(m => m.HasResults && m.DependencyType == MeasurementDependencyType.LoadCaseDependent).ToList().Count > 0)
      {
        SetHeaderLoadCases(package.LoadCaseIds, revitDoc);
      }
      else
      {
        SdxLoadCase emptyCase = SdxLoadCase.Create(this);
        // -1 is Revit's invalid element id, so the placeholder maps to no Revit load case.
        emptyCase.Id = new ElementId(-1);
        emptyCase.IsEnvelope = false;
        emptyCase.IsNotEmpty = false;
        emptyCase.Name = "";
        LoadCase.Add(emptyCase);
      }

      Element = new SdxDictionary<int, SdxModelItem>(this, "s_elem", GetMemberInfo<SdxModelItem, int>(p => p.IdRevit).Name);

      // Bar, surface and node flags gate both the element and result steps below; a reaction
      // displacement counts toward bars or surfaces, not only nodes.
      bool isEntityBar = package.Measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.LinearDisplacement || (m.ResultType == MeasurementResultType.LinearReaction && m.Name == LinearResultType.ReactionDisplacement.ToString()))).ToList().Count > 0;
      bool isEntitySurface = package.Measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.SurfaceDisplacement || m.ResultType == MeasurementResultType.TopBottomSurface || (m.ResultType == MeasurementResultType.SurfaceReaction && m.Name == SurfaceResultType.ReactionDisplacement.ToString()))).ToList().Count > 0;
      // Any reaction type, including linear and surface reactions, marks node entities.
      bool isEntityNode = package.Measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.Reaction || m.ResultType == MeasurementResultType.LinearReaction || m.ResultType == MeasurementResultType.SurfaceReaction)).ToList().Count > 0;

      string[] arrayResBar = Enum.GetNames(typeof(LinearResultType));
      string[] arrayResSurf = Enum.GetNames(typeof(SurfaceResultType));
      string[] arrayResNode = { "Force", "Moment", "Displacement", "Rotation" };

      string[] arrayResBarNode = {
            LinearResultType.ReactionForceX.ToString(),
            LinearResultType.ReactionForceY.ToString(),
            LinearResultType.ReactionForceZ.ToString(),
            LinearResultType.ReactionMomentX.ToString(),
            LinearResultType.ReactionMomentY.ToString(),
            LinearResultType.ReactionMomentZ.ToString()
        };

      string[] arrayResSurfNode = {
            SurfaceResultType.ReactionForceX.ToString(),
            SurfaceResultType.ReactionForceY.ToString(),
            SurfaceResultType.ReactionForceZ.ToString(),
            SurfaceResultType.ReactionMomentX.ToString(),
            SurfaceResultType.ReactionMomentY.ToString(),
            SurfaceResultType.ReactionMomentZ.ToString()
        };

      var reactions = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Reaction && arrayResNode.Contains(m.Name)).ToList();
      var reactionsBar = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.LinearReaction && arrayResBarNode.Contains(m.Name)).ToList();
      var reactionsSurface = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.SurfaceReaction && arrayResSurfNode.Contains(m.Name)).ToList();
      // Unlike barElements, this keeps only names that match a LinearResultType member, so
      // arbitrary bar measurements are handled separately as reactionsOtherBar.
      var bars = package.Measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.LinearDisplacement || (m.ResultType == MeasurementResultType.LinearReaction && m.Name == LinearResultType.ReactionDisplacement.ToString())) && arrayResBar.Contains(m.Name)).ToList();
      var surfaces = package.Measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.SurfaceDisplacement || m.ResultType == MeasurementResultType.TopBottomSurface || (m.ResultType == MeasurementResultType.SurfaceReaction && m.Name == SurfaceResultType.ReactionDisplacement.ToString())) && arrayResSurf.Contains(m.Name)).ToList();
      // Reaction measurements whose name is not Force, Moment, Displacement or Rotation are
      // arbitrary results with their own measures and tree group.
      var reactionsOtherNode = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Reaction && !arrayResNode.Contains(m.Name)).ToList();
      // Only LinearDisplacement measurements can be arbitrary bar results; unmatched
      // LinearReaction names end up in no list.
      var reactionsOtherBar = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.LinearDisplacement && !arrayResBar.Contains(m.Name)).ToList();
      var reactionsOtherSurface = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.SurfaceDisplacement && !arrayResSurf.Contains(m.Name)).ToList();
      var barElements = package.Measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.LinearDisplacement || (m.ResultType == MeasurementResultType.LinearReaction && m.Name == LinearResultType.ReactionDisplacement.ToString()))).ToList();
      var surfaceElements = package.Measurements.Where(m => m.HasResults && (m.ResultType == MeasurementResultType.SurfaceDisplacement || m.ResultType == MeasurementResultType.TopBottomSurface || (m.ResultType == MeasurementResultType.SurfaceReaction && m.Name == SurfaceResultType.ReactionDisplacement.ToString()))).ToList();
      var hasResults = package.Measurements.Where(m => m.HasResults).ToList();

      // Group tree
      var reactionsOtherNodeNames = new List<string>();
      foreach (var mes in reactionsOtherNode)
      {
        reactionsOtherNodeNames.Add(mes.Name);
      }
      var reactionsOtherBarNames = new List<string>();
      foreach (var mes in reactionsOtherBar)
      {
        reactionsOtherBarNames.Add(mes.Name);
      }
      var reactionsOtherSurfaceNames = new List<string>();
      foreach (var mes in reactionsOtherSurface)
      {
        reactionsOtherSurfaceNames.Add(mes.Name);
      }


      // Elements are registered before Result is created, and the result setters run in this
      // order.
      if (isEntityNode)
      {
        if (reactions.Count > 0)
          SetHeaderElementsReactions(false, package.ElementIds, revitDoc, reactions);
        if (reactionsBar.Count > 0)
          SetHeaderElementsReactionsBars(package.ElementIds, revitDoc, reactionsBar);
        if (reactionsSurface.Count > 0)
          SetHeaderElementsReactionsSurfaces(package.ResultsPackageType, package.ElementIds, revitDoc, reactionsSurface);
        if (reactionsOtherNode.Count > 0)
          SetHeaderElementsReactions(false, package.ElementIds, revitDoc, reactionsOtherNode);
      }
      if (isEntityBar)
      {
        if (barElements.Count > 0)
          SetHeaderElementsBars(package.ElementIds, revitDoc, barElements);
      }
      if (isEntitySurface)
      {
        if (surfaceElements.Count > 0)
          SetHeaderElementsSurfaces(package.ElementIds, revitDoc, surfaceElements);
      }

      Result = new SdxDictionary<int, SdxResultInfo>(this, "s_res", GetMemberInfo<SdxResultInfo, int>(p => p.IdPhysical).Name);
      if (isEntityNode)
      {
        if (reactions.Count > 0)
          SetHeaderResultsForNode(reactions, package);
        if (reactionsBar.Count > 0)
          SetHeaderResults(reactionsBar, package);
        if (reactionsSurface.Count > 0)
          SetHeaderResults(reactionsSurface, package);
        if (reactionsOtherNode.Count > 0)
        {
          SetHeaderResultsOtherNode(reactionsOtherNode, package);
        }
      }
      if (isEntityBar)
      {
        if (bars.Count > 0)
          SetHeaderResults(bars, package);
        if (reactionsOtherBar.Count > 0)
          SetHeaderResultsOtherBar(reactionsOtherBar, package);
      }
      if (isEntitySurface)
      {
        if (surfaces.Count > 0)
          SetHeaderResults(surfaces, package);
        if (reactionsOtherSurface.Count > 0)
          SetHeaderResultsOtherSurface(reactionsOtherSurface, package);
      }

      // Deformation results are added only when at least one bar or surface deformation
      // measurement is present.
      if ((isEntityBar && bars.Exists(m =>
                          (m.Name == LinearResultType.AxialDeformation.ToString()) ||
                          (m.Name == LinearResultType.ShearYZDeformation.ToString()) ||
                          (m.Name == LinearResultType.ShearXZDeformation.ToString()))) ||
         (isEntitySurface && surfaces.Exists(m =>
                          (m.Name == SurfaceResultType.MembraneStrainDeformation.ToString()) ||
                          (m.Name == SurfaceResultType.ShearStrainDeformation.ToString()) ||
                          (m.Name == SurfaceResultType.BendingStrainDeformation.ToString()))))
      {
        SetHeaderResultsForDeformations(package);
      }

      // Measure units needed for columns headers
      Measure = new SdxDictionary<int, SdxMeasureUnits>(this, "s_unit", GetMemberInfo<SdxMeasureUnits, int>(p => p.Measure).Name);
      // Measures are built after Result because the overloads below read Result to set each
      // measure's min and max; moving this block earlier would leave those ranges unset.
      SetHeaderMeasures();
      if (reactionsOtherNode.Count > 0)
      {
        SetHeaderMeasures(revitDoc, reactionsOtherNode, MeasurementResultType.Reaction);
      }
      if (reactionsOtherBar.Count > 0)
      {
        SetHeaderMeasures(revitDoc, reactionsOtherBar, MeasurementResultType.LinearDisplacement);
      }
      if (reactionsOtherSurface.Count > 0)
      {
        SetHeaderMeasures(revitDoc, reactionsOtherSurface, MeasurementResultType.SurfaceDisplacement);
      }

      // Group tree
      var treeValue = new List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>>();

      // Package types not listed here get no type-specific groups, only the arbitrary-result
      // groups added next.
      if (package.ResultsPackageType == ResultsPackageTypes.StaticAnalysis)
      {
        GetTreeForStaticAnalysis(treeValue, package.Measurements);
      }
      else if ((package.ResultsPackageType == ResultsPackageTypes.RCDesign) || (package.ResultsPackageType == ResultsPackageTypes.RCDesignWithRow))
      {
        GetTreeForReinforcement(bars, surfaces, treeValue);
      }
      else if (package.ResultsPackageType == ResultsPackageTypes.InteractionAnalysis)
      {
        GetTreeForLTDAnalysis(treeValue, package.Measurements);
      }

      // Arbitrary results are appended after the package-specific groups, for every package type.
      GetTreeForArbitraryResults(reactionsOtherNode, reactionsOtherBar, reactionsOtherSurface, treeValue);

      // The name lists collected at the top are used only here.
      Tree = GetTree(reactionsOtherNodeNames, reactionsOtherBarNames, reactionsOtherSurfaceNames, this, treeValue);

    } // ReadResultsBuilder


    /// <summary>
    /// True for an RCDesign package, or for any package with a measurement that has results in
    /// reinforcement length units; false for null. RCDesignWithRow is true only through the unit
    /// check.
    /// </summary>
    public bool IsTheoreticalReinfPack(ResultsPackage package)
    {
      if ( package != null )
      {
        if ( package.ResultsPackageType == ResultsPackageTypes.RCDesign )
          return true;
        IList<MeasurementDescription> mes = package.Measurements.Where(m => m.HasResults).ToArray();
        foreach ( MeasurementDescription m in mes )
          if ( m.UnitType == UnitType.UT_Reinforcement_Length )
            return true;
      }
      return false;
    } // IsTheoreticalReinfPack

    /// <summary>
    /// Same rule as the overload above, applied to a remote package descriptor.
    /// </summary>
    public bool IsTheoreticalReinfPack(ResultsPackageDescriptor packageRemote)
    {
      if ( packageRemote != null )
      {
        if ( packageRemote.ResultsPackageTypes == ResultsPackageTypes.RCDesign )
          return true;
        IList<MeasurementDescription> mes = packageRemote.Measurements.Where(m => m.HasResults).ToArray();
        foreach ( MeasurementDescription m in mes )
          if ( m.UnitType == UnitType.UT_Reinforcement_Length )
            return true;
      }
      return false;
    } // IsTheoreticalReinfPack

    /// <summary>
    /// Adds one measure per measurement, keyed as the category's base id plus the measurement's
    /// index in the list (the third bar measurement gets I_UT_OTHER_BAR + 2), then widens min/max
    /// from every Result whose MeasureType falls in the range of resultsType. Always returns true.
    /// </summary>
    protected bool SetHeaderMeasures(Document doc, IList<MeasurementDescription> measurements, MeasurementResultType resultsType)
    {
      int counter = 0;
      foreach (MeasurementDescription mes in measurements)
      {
        SdxMeasureUnits measureUnit = SdxMeasureUnits.Create(Measure);
        switch (mes.ResultType)
        {
          case MeasurementResultType.LinearDisplacement:
            // Keys are unique only within one call; the same list order must have been used when
            // Result entries got their MeasureType, or extremes land on the wrong measure.
            measureUnit.Measure = (int)SdxData.EMeasure.I_UT_OTHER_BAR + counter;
            break;
          case MeasurementResultType.SurfaceDisplacement:
            measureUnit.Measure = (int)SdxData.EMeasure.I_UT_OTHER_SURFACE + counter;
            break;
          case MeasurementResultType.Reaction:
            measureUnit.Measure = (int)SdxData.EMeasure.I_UT_OTHER_VECTOR + counter;
            break;
          case MeasurementResultType.UnknownResultType:
            measureUnit.Measure = (int)SdxData.EMeasure.I_UT_OTHER_SCALAR + counter;
            break;
          default:
            measureUnit.Measure = (int)SdxData.EMeasure.I_UT_OTHER_BAR + counter;
            break;
        }

        measureUnit.MeasureUnitType = mes.UnitType;
        measureUnit.DisplayUnitType = mes.DisplayUnitType;
        FormatOptions reactFOptions = doc.GetUnits().GetFormatOptions(mes.UnitType);
        // Falls back to "?" when the document's format for this unit type has no symbol.
        string unitSign = "?";
        if (reactFOptions.UnitSymbol != UnitSymbolType.UST_NONE)
          unitSign = LabelUtils.GetLabelFor(reactFOptions.UnitSymbol);
        DisplayUnit docDisplayUnits = doc.DisplayUnitSystem;
        IList<UnitSymbolType> availableList = reactFOptions.GetValidUnitSymbols();
        double converIt = UnitUtils.ConvertToInternalUnits(1, mes.DisplayUnitType);
        double unitsPerFoot = UnitUtils.ConvertFromInternalUnits(1, mes.DisplayUnitType);

        string disc = UnitUtils.GetTypeCatalogString(mes.DisplayUnitType);
        string disc_1 = UnitUtils.GetTypeCatalogString(mes.UnitType);

        SdxUnitInfo unit = SdxUnitInfo.Create(measureUnit);
        unit.Name = unitSign;

        double scale = unitsPerFoot / converIt;
        if (mes.UnitType == UnitType.UT_Length)
          scale = UnitUtils.Convert(1, DisplayUnitType.DUT_METERS, mes.DisplayUnitType);
        else
          scale = 1;
        // Multiplier converts one internal unit to the display unit; for a length shown in meters,
        // 1 internal foot gives 0.3048.
        unit.Multiplier = UnitUtils.ConvertFromInternalUnits(1, mes.DisplayUnitType);
        measureUnit.Add(unit);

        Measure.Add(measureUnit);
        counter++;
      }
      // Set min max for measure
      foreach (KeyValuePair<int, SdxResultInfo> resInfo in Result)
      {
        // A failure on one result entry is swallowed so the remaining entries are still scanned;
        // the ranges stay as they were for that entry.
        try
        {
          foreach (SdxExtreme extreme in resInfo.Value.LoadCaseExtremes.Values)
          {

            // Infinite extremes are skipped so they never widen the measure range.
            if (!Double.IsInfinity(extreme.Max))
            {
              switch (resultsType)
              {
                case MeasurementResultType.LinearDisplacement:
                  // Bar keys occupy the range from I_UT_OTHER_BAR up to I_UT_OTHER_SURFACE; each
                  // branch only touches keys in its own category's range.
                  if ((int)SdxData.EMeasure.I_UT_OTHER_BAR <= resInfo.Value.MeasureType && resInfo.Value.MeasureType < (int)SdxData.EMeasure.I_UT_OTHER_SURFACE)
                    Measure[resInfo.Value.MeasureType].MaxValue = Math.Max(Measure[resInfo.Value.MeasureType].MaxValue, extreme.Max);
                  break;
                case MeasurementResultType.SurfaceDisplacement:
                  if ((int)SdxData.EMeasure.I_UT_OTHER_SURFACE <= resInfo.Value.MeasureType && resInfo.Value.MeasureType < (int)SdxData.EMeasure.I_UT_OTHER_VECTOR)
                    Measure[resInfo.Value.MeasureType].MaxValue = Math.Max(Measure[resInfo.Value.MeasureType].MaxValue, extreme.Max);
                  break;
                case MeasurementResultType.Reaction:
                  if ((int)SdxData.EMeasure.I_UT_OTHER_VECTOR <= resInfo.Value.MeasureType && resInfo.Value.MeasureType < (int)SdxData.EMeasure.I_UT_OTHER_SCALAR)
                    Measure[resInfo.Value.MeasureType].MaxValue = Math.Max(Measure[resInfo.Value.MeasureType].MaxValue, extreme.Max);
                  break;
                case MeasurementResultType.UnknownResultType:
                  if ((int)SdxData.EMeasure.I_UT_OTHER_SCALAR <= resInfo.Value.MeasureType)
                    Measure[resInfo.Value.MeasureType].MaxValue = Math.Max(Measure[resInfo.Value.MeasureType].MaxValue, extreme.Max);
                  break;
              }
            }
            if (!Double.IsInfinity(extreme.MinValue))
            {
              switch (resultsType)
              {
                case MeasurementResultType.LinearDisplacement:
                  if ((int)SdxData.EMeasure.I_UT_OTHER_BAR <= resInfo.Value.MeasureType && resInfo.Value.MeasureType < (int)SdxData.EMeasure.I_UT_OTHER_SURFACE)
                    Measure[resInfo.Value.MeasureType].MinValue = Math.Min(Measure[resInfo.Value.MeasureType].MinValue, extreme.MinValue);
                  break;
                case MeasurementResultType.SurfaceDisplacement:
                  if ((int)SdxData.EMeasure.I_UT_OTHER_SURFACE <= resInfo.Value.MeasureType && resInfo.Value.MeasureType < (int)SdxData.EMeasure.I_UT_OTHER_VECTOR)
                    Measure[resInfo.Value.MeasureType].MinValue = Math.Min(Measure[resInfo.Value.MeasureType].MinValue, extreme.MinValue);
                  break;
                case MeasurementResultType.Reaction:
                  if ((int)SdxData.EMeasure.I_UT_OTHER_VECTOR <= resInfo.Value.MeasureType)
                    Measure[resInfo.Value.MeasureType].MinValue = Math.Min(Measure[resInfo.Value.MeasureType].MinValue, extreme.MinValue);
                  break;
                // Min values are not collected for this result type.
                case MeasurementResultType.UnknownResultType:
                  break;
              }
            }
          }
        }
        catch (Exception)
        {}
      }

      return true;
    }

  }
  #endregion
}
