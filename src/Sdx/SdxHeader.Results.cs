/*
 * Builds the list of result kinds held in Result from Revit results-builder measurement
 * descriptions, and supplies the display direction and local frame used to draw those results on
 * elements. Each measurement name is mapped to an SdxData.EPhysical value. That value fixes the
 * envelope flag and the measure type, and for a local package also the min and max over
 * LoadCase[0]. The local-package overload merges repeated kinds by widening the stored extremes,
 * while the remote overload only registers the kinds. When a reduction factor is present, an extra
 * percentage entry is added after the loop. SetModelItemResultInfo and GetLocalPlane work per
 * element: the first picks an axis of an item's Lcs for each kind, and the second builds such a
 * local frame from a straight curve and a rotation angle.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace ResultsExplorer.Sdx
{
    public partial class SdxHeader : SdxMultiFormatItem
    {
        /// <summary>
        /// Fills Result from measurements read out of a local ResultsPackage. It returns false only
        /// when the list is empty, and true otherwise, even if some extremes could not be read. For
        /// each measurement it creates an info, resolves its physical kind and computes min and max
        /// for that kind. It then either adds the info or widens the extremes of an entry already
        /// present for the same IdPhysical. LoadCase must hold at least one entry whenever a
        /// measurement is not SingleResult or a reduction factor is present, since LoadCase[0] is
        /// read in those cases.
        /// </summary>
        protected bool SetHeaderResults(IList<MeasurementDescription> measurements, ResultsPackage package)
        {
            // An empty list leaves Result untouched.
            if (measurements.Count == 0)
            {
                return false;
            }

            // Set when any measurement resolves to reduction factors; it triggers the extra
            // percentage entry built after the loop, while the factor itself still goes through
            // the normal path below.
            bool containsReductionFactor = false;

            foreach (MeasurementDescription m in measurements)
            {
                // The new info is added to Result only at the end of this iteration, and only if
                // no entry with its IdPhysical exists yet.
                SdxResultInfo info = SdxResultInfo.Create(Result);

                // Bar kinds are looked up by name in the bar map and surface kinds in the surface
                // map, so m.Name must be a key of the matching map; result types outside these
                // cases leave Physical as Create set it.
                switch (m.ResultType)
                {
                    case MeasurementResultType.Line:
                    case MeasurementResultType.LineGraph:
                        info.Physical = SdxData.ResultBarToPhysical[m.Name];
                        break;
                    case MeasurementResultType.Surface:
                    case MeasurementResultType.SurfaceGraph:
                    case MeasurementResultType.SurfaceLineGraph:
                        info.Physical = SdxData.ResultSurfaceToPhysical[m.Name];
                        // In a point-support-reactions package the vertical reaction is relabelled
                        // as a point reaction, so every later lookup (measure type, surface result
                        // type, Result key) uses the point-reaction kind.
                        if (package.ResultsPackageType == ResultsPackageTypes.PointSupportReactions)
                        {
                            if (info.Physical == SdxData.EPhysical.I_EVT_REACTION_FZ)
                                info.Physical = SdxData.EPhysical.I_LTD_REACTIONS_POINT;
                        }
                        break;
                }

                if (info.Physical == SdxData.EPhysical.I_LTD_REDUCTION_FACTORS)
                    containsReductionFactor = true;

                // The integer form of the kind is the key that ContainsKey and the Result indexer
                // use below.
                info.IdPhysical = (int)info.Physical;
                info.HasEnvelope = HasEnvelope(info.Physical);
                info.MeasureType = (int)SdxData.PhysicalMeasure[info.Physical];
                // Any exception from here to the end of the merge is caught and ignored. If it
                // happens before the extreme is attached, a new kind is still added to Result,
                // without an extreme.
                try {
                    SdxExtreme extreme = SdxExtreme.Create(info);

                    // Graph-type dependencies are tied to the first load case, while single
                    // results use ElementId -1. That id is also the key used when merging into an
                    // existing entry.
                    if (m.DependencyType != MeasurementDependencyType.SingleResult)
                        extreme.IdLoadCase = LoadCase[0].Id;
                    else
                        extreme.IdLoadCase = new ElementId(-1);

                    // Both stay 0 when the result type matches none of the cases below.
                    double min = 0, max = 0;

                    switch (m.ResultType)
                    {
                        case MeasurementResultType.Line:
                        case MeasurementResultType.LineGraph:
                            // Single results read bar values through GetMinMaxValuesBars with no
                            // load case; other dependencies ask the package for line-graph
                            // extremes of LoadCase[0].
                            if (m.DependencyType == MeasurementDependencyType.SingleResult)
                                GetMinMaxValuesBars(SdxData.PhysicalTooLinearResult[info.Physical], package, null, out min, out max);
                            else
                            {
                                package.GetLineGraphsExtremes(new List<ElementId> { LoadCase[0].Id }, new List<LinearResultType>
                                                { SdxData.PhysicalTooLinearResult[info.Physical] }, out min, out max);
                                // Linear result types whose enum value lies between 1015 and 1023
                                // inclusive are scaled by 1e-6; for example, a max of 2,500,000
                                // becomes 2.5.
                                if ((int)SdxData.PhysicalTooLinearResult[info.Physical] >= 1015 &&
                                    (int)SdxData.PhysicalTooLinearResult[info.Physical] <= 1023)
                                {
                                    min *= 1e-6;
                                    max *= 1e-6;
                                }
                                // For applied bar loads and the point Fz load, the graph extremes
                                // are thrown away and recomputed per node through
                                // GetMinMaxValuesBarsNode for LoadCase[0], so the scaling above
                                // does not carry over to them.
                                if (m.Name == LinearResultType.AppliedLoadBarFx.ToString() ||
                                    m.Name == LinearResultType.AppliedLoadBarFy.ToString() ||
                                    m.Name == LinearResultType.AppliedLoadBarFz.ToString() ||
                                    m.Name == LinearResultType.AppliedLoadBarMx.ToString() ||
                                    m.Name == LinearResultType.AppliedLoadBarMy.ToString() ||
                                    m.Name == LinearResultType.AppliedLoadBarMz.ToString() ||
                                    m.Name == LinearResultType.AppliedLoadPointFz.ToString())
                                {
                                    min = 0;
                                    max = 0;
                                    GetMinMaxValuesBarsNode(SdxData.PhysicalTooLinearResult[info.Physical],
                                        package, LoadCase[0].Id, out min, out max);
                                }
                            }
                            break;
                        case MeasurementResultType.Surface:
                        case MeasurementResultType.SurfaceGraph:
                            // This follows the same split as for bars: single results go through
                            // GetMinMaxValuesSurfaces, and others through the package's
                            // surface-graph extremes for LoadCase[0].
                            if (m.DependencyType == MeasurementDependencyType.SingleResult)
                                GetMinMaxValuesSurfaces(SdxData.PhysicalToSurfaceResult[info.Physical], package, null, out min, out max);
                            else
                            {
                                package.GetSurfaceGraphsExtremes(new List<ElementId> { LoadCase[0].Id }, new List<SurfaceResultType>
                                                    { SdxData.PhysicalToSurfaceResult[info.Physical] }, out min, out max);
                                // Surface result types with enum values 20 to 24 inclusive get the
                                // same 1e-6 scaling as the linear range above.
                                if ((int)SdxData.PhysicalToSurfaceResult[info.Physical] >= 20 &&
                                    (int)SdxData.PhysicalToSurfaceResult[info.Physical] <= 24)
                                {
                                    min *= 1e-6;
                                    max *= 1e-6;
                                }
                                // Applied surface and membrane loads and the temperature
                                // difference replace the graph extremes with per-node values from
                                // GetMinMaxValuesSurfsNode for LoadCase[0].
                                if (m.Name == SurfaceResultType.AppliedLoadSurfFx.ToString() ||
                                    m.Name == SurfaceResultType.AppliedLoadSurfFy.ToString() ||
                                    m.Name == SurfaceResultType.AppliedLoadSurfFz.ToString() ||
                                    m.Name == SurfaceResultType.AppliedLoadMembraneFx.ToString() ||
                                    m.Name == SurfaceResultType.AppliedLoadMembraneFy.ToString() ||
                                    m.Name == SurfaceResultType.AppliedLoadMembraneFz.ToString() ||
                                    m.Name == SurfaceResultType.TemperatureDifferenceDt.ToString())
                                {
                                    min = 0;
                                    max = 0;
                                    GetMinMaxValuesSurfsNode(SdxData.PhysicalToSurfaceResult[info.Physical], package, LoadCase[0].Id, out min, out max);
                                }
                            }
                            break;
                        // Surface line graphs read their extremes for LoadCase[0] whatever the
                        // dependency type, with no scaling and no per-node override.
                        case MeasurementResultType.SurfaceLineGraph:
                            package.GetSurfaceLineGraphsExtremes(new List<ElementId> { LoadCase[0].Id }, 
                                new List<SurfaceResultType> { SdxData.PhysicalToSurfaceResult[info.Physical] }, out min, out max);
                            break;
                    }

                    // The extreme is attached to the new info even when that info is later dropped
                    // as a duplicate.
                    extreme.MinValue = min;
                    extreme.Max = max;

                    info.LoadCaseExtremes.Add(extreme);

                    // When the kind is already in Result, the stored extreme for the same
                    // load-case id is widened to cover both ranges; for example, stored -3..5 and
                    // new -4..2 give -4..5.
                    if (Result.ContainsKey(info.IdPhysical))
                    {
                        double min0 = Result[info.IdPhysical].LoadCaseExtremes[extreme.IdLoadCase].MinValue;
                        double max0 = Result[info.IdPhysical].LoadCaseExtremes[extreme.IdLoadCase].Max;

                        Result[info.IdPhysical].LoadCaseExtremes[extreme.IdLoadCase].Max = Math.Max(max, max0);
                        Result[info.IdPhysical].LoadCaseExtremes[extreme.IdLoadCase].MinValue = Math.Min(min, min0);
                    }
                }
                catch (Exception)
                {
                }
 
                // Duplicates are skipped, so Result keeps one entry per IdPhysical, whose extremes
                // were already widened above.
                if (Result.ContainsKey(info.IdPhysical))
                {
                    continue;
                }

                Result.Add(info);
            }

            // Adds a derived percentage entry next to the raw reduction factor, always computed
            // for LoadCase[0].
            if (containsReductionFactor)
            {
                SdxResultInfo info = SdxResultInfo.Create(Result);
                // The percentage kind is found by name in the bar map, so "ReductionPercentage"
                // must be one of its keys.
                info.Physical = SdxData.ResultBarToPhysical["ReductionPercentage"];
                info.IdPhysical = (int)info.Physical;
                info.HasEnvelope = HasEnvelope(info.Physical);
                info.MeasureType = (int)SdxData.PhysicalMeasure[info.Physical];
                
                SdxExtreme extreme = SdxExtreme.Create(info);
                extreme.IdLoadCase = LoadCase[0].Id;
                double min = 0, max = 0;
                package.GetLineGraphsExtremes(new List<ElementId> { LoadCase[0].Id },
                    new List<LinearResultType> { LinearResultType.ReductionFactor }, out min, out max);

                // Converts factors to a percentage reduction, p = (1 - f) * 100. Because this
                // reverses the order, the new min comes from the factor max and the new max from
                // the factor min; for example, factors 0.2..0.9 give 10..80. minFactor keeps the
                // factor minimum before min is overwritten.
                double minFactor = min;
                min = (1 - max) * 100;
                max = (1 - minFactor) * 100;
                extreme.MinValue = min;
                extreme.Max = max;
                
                info.LoadCaseExtremes.Add(extreme);
                // Added without the ContainsKey check that the per-measurement entries get.
                Result.Add(info);
            }

            return true;
        }

        /// <summary>
        /// Sets the results.
        /// </summary>
        /// <param name="measurements">The measurements.</param>
        /// <param name="packageRemote">The package.</param>
        protected bool SetHeaderResults(IList<MeasurementDescription> measurements, ResultsPackageDescriptor packageRemote)
        {
            // Registers the result kinds of a remote package without reading any values. Each info
            // gets its kind, envelope flag and measure type but no extremes. The method returns
            // false only for an empty list.
            if (measurements.Count == 0)
            {
                return false;
            }

            bool containsReductionFactor = false;

            // Unlike the local overload there is no duplicate check, so each measurement adds its
            // own entry even when two of them map to the same kind.
            foreach (MeasurementDescription m in measurements)
            {
                SdxResultInfo info = SdxResultInfo.Create(Result);

                switch (m.ResultType)
                {
                    case MeasurementResultType.Line:
                    case MeasurementResultType.LineGraph:
                        info.Physical = SdxData.ResultBarToPhysical[m.Name];
                        break;
                    case MeasurementResultType.Surface:
                    case MeasurementResultType.SurfaceGraph:
                    case MeasurementResultType.SurfaceLineGraph:
                        info.Physical = SdxData.ResultSurfaceToPhysical[m.Name];
                        // Applies the same point-support relabelling as the local overload,
                        // turning the vertical reaction into the point reaction.
                        if (packageRemote.ResultsPackageTypes == ResultsPackageTypes.PointSupportReactions)
                        {
                            if (info.Physical == SdxData.EPhysical.I_EVT_REACTION_FZ)
                                info.Physical = SdxData.EPhysical.I_LTD_REACTIONS_POINT;
                        }
                        break;
                }

                if (info.Physical == SdxData.EPhysical.I_LTD_REDUCTION_FACTORS)
                    containsReductionFactor = true;

                info.IdPhysical = (int)info.Physical;
                info.HasEnvelope = HasEnvelope(info.Physical);
                info.MeasureType = (int)SdxData.PhysicalMeasure[info.Physical];

                Result.Add(info);
            }

            // The percentage entry is registered here without extremes.
            if (containsReductionFactor)
            {
                SdxResultInfo info = SdxResultInfo.Create(Result);
                info.Physical = SdxData.ResultBarToPhysical["ReductionPercentage"];
                info.IdPhysical = (int)info.Physical;
                info.HasEnvelope = HasEnvelope(info.Physical);
                info.MeasureType = (int)SdxData.PhysicalMeasure[info.Physical];

                Result.Add(info);
            }

            return true;
        }

        /// <summary>
        /// Sets the results for deformations.
        /// </summary>
        /// <param name="packageRemote">The package.</param>
        protected bool SetHeaderResultsForDeformations(ResultsPackageDescriptor packageRemote)
        {
            // Adds exactly one deformation entry with no extremes, whatever the descriptor holds,
            // and always returns true.
            SdxResultInfo info = SdxResultInfo.Create(Result);

            info.Physical = SdxData.EPhysical.I_RES_DEFORMATION;
            info.IdPhysical = (int)info.Physical;
            info.HasEnvelope = HasEnvelope(info.Physical);
            info.MeasureType = (int)SdxData.PhysicalMeasure[info.Physical];
            Result.Add(info);

            return true;
        }


        /// <summary>
        /// Only the bar stress kinds SMAX and SMIN report no envelope; every other kind reports
        /// one, including the _MY and _MZ stress variants.
        /// </summary>
        protected bool HasEnvelope(SdxData.EPhysical physical)
        {
            if (physical == SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX || physical == SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN)
            {                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets how a result is drawn on a model item: Direction is copied from an axis of the
        /// item's Lcs or from a fixed vector, and DisplayType is DIAGRAM or VECTOR. IsVector is
        /// cleared first and set only for deformation and the FX, FY and FZ reaction groups.
        /// Reaction moments and point loads are shown as VECTOR but keep IsVector false.
        /// IsDeformation is only ever set to true here and never cleared. Unlisted kinds fall to
        /// the default, BasisZ as a diagram.
        /// </summary>
        protected void SetModelItemResultInfo(SdxModelItem modelItem, SdxResultItemInfo resultItemInfo, bool isVertElem = false)
        {
            resultItemInfo.IsVector = false;

            switch (resultItemInfo.Physical)
            {
                // Deformation is the only kind that sets IsDeformation.
                case SdxData.EPhysical.I_RES_DEFORMATION:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.IsVector = true;
                    resultItemInfo.IsDeformation = true;
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DEFORMATION;
                    break;

                case SdxData.EPhysical.I_EVT_FORCE_BAR_FX:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FX_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_FORCE_BAR_FY:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FY_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_FORCE_BAR_MX:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MX_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_FORCE_BAR_MY:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MY_TOP:
                    // MY diagrams point along the negative local Z axis, opposite to the FZ and MX
                    // groups.
                    resultItemInfo.Direction.Set(-modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX:
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY:
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ:
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SFX:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RX:
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RX_BOTTOM:
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RX_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RY:
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RY_BOTTOM:
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RY_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ:
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_EVT_REACTION_FX:
                case SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_FX_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisX);
                    resultItemInfo.IsVector = true;
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;

                case SdxData.EPhysical.I_EVT_REACTION_FY:
                case SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_FY_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.IsVector = true;
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;
                // Bar point loads use the global Z axis (0,0,1) rather than the item's Lcs, while
                // surface point loads use the Lcs Z axis.
                case SdxData.EPhysical.I_LTD_POINT_LOAD_BAR_FZ:
                    resultItemInfo.Direction.Set(0,0,1);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;
                case SdxData.EPhysical.I_LTD_POINT_LOAD_SURF_FZ:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;
                case SdxData.EPhysical.I_EVT_REACTION_FZ:
                case SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_FZ_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.IsVector = true;
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;

                case SdxData.EPhysical.I_EVT_REACTION_MX:
                case SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_MX_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisX);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;

                case SdxData.EPhysical.I_EVT_REACTION_MY:
                case SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_MY_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;

                case SdxData.EPhysical.I_EVT_REACTION_MZ:
                case SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM:
                case SdxData.EPhysical.I_EVT_REACTION_MZ_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                    break;

                case SdxData.EPhysical.I_REINF_BAR_AS_TOP:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                // Bottom and left reinforcement areas use the negated Z and Y axes, so they plot
                // on the opposite side from top and right.
                case SdxData.EPhysical.I_REINF_BAR_AS_BOTTOM:
                    resultItemInfo.Direction.Set(-modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_REINF_BAR_AS_LEFT:
                    resultItemInfo.Direction.Set(-modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;

                case SdxData.EPhysical.I_REINF_BAR_AS_RIGHT:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisY);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;
                case SdxData.EPhysical.I_RES_OTHER_BAR:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;
                default:
                    resultItemInfo.Direction.Set(modelItem.Lcs.BasisZ);
                    resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                    break;
            }
        }

        /// <summary>
        /// Builds a local frame for a bar from its curve and a rotation angle gamma in radians,
        /// returning Transform.Identity unless Tessellate yields exactly two points. BasisX runs
        /// from the first point to the second. For column instances placed by a LocationPoint,
        /// gamma is replaced by the location's rotation. A nearly vertical axis takes BasisY
        /// straight from gamma in the global XY plane. Any other axis starts from a horizontal Y,
        /// then rolls Y and Z about X by gamma. Origin is never set, so it stays at the identity
        /// origin.
        /// </summary>
        internal static Transform GetLocalPlane(Curve curve, Element element, double gamma)
        {
            Transform localPlane = Transform.Identity;
            var points = curve.Tessellate();// get first and end point of the line
            // Only a curve that tessellates to exactly two points gets a computed frame; any other
            // count returns identity.
            if (points.Count == 2)
            {  
                if (element is FamilyInstance)
                {
                    FamilyInstance inst = element as FamilyInstance;
                    Location loc = inst.Location;
                    if (loc is LocationPoint)
                    {

                        // The passed gamma is overridden only for column instances whose location
                        // is a point.
                        if (inst.StructuralType == StructuralType.Column)
                        { // in case of vertical column and braces we need the real angle data
                            gamma = (loc as LocationPoint).Rotation;
                        }
                    }
                }

                // calculate the local coordinate system
                // calculate local x 
                XYZ localX = points[1] - points[0];
                localX = localX.Normalize();

                // An axis whose X and Y components are both below 1e-5 counts as vertical.
                // Example: an upward column with gamma 0 gives X=(0,0,1), Y=(1,0,0) and Z = X × Y
                // = (0,1,0). Z comes out unit without normalizing because X and Y are
                // perpendicular unit vectors.
                if (Math.Abs(localX.X) < 1e-5 && Math.Abs(localX.Y) < 1e-5)
                { // if the beam is a vertical column or brace we have a different cardinality, so make a x y z connection directly
                    localPlane.BasisX = localX;
                    localPlane.BasisY = new XYZ(Math.Cos(gamma), Math.Sin(gamma), 0);
                    localPlane.BasisZ = localPlane.BasisX.CrossProduct(localPlane.BasisY);
                }
                else
                { // else the axis is local y and make a different cardinality
                  // calculate local y
                    localPlane.BasisX = localX;
                    // Global Z crossed with the axis gives a horizontal Y perpendicular to it; for
                    // example, X=(1,0,0) gives Y=(0,1,0) and then Z=(0,0,1). Normalizing is needed
                    // because the length of this cross product equals the horizontal part of the
                    // axis.
                    XYZ localY = XYZ.BasisZ.CrossProduct(localX);
                    localY = localY.Normalize();
                    localPlane.BasisY = localY;

                    // calculate local z
                    XYZ localZ = localPlane.BasisX.CrossProduct(localPlane.BasisY);
                    localZ = localZ.Normalize();
                    localPlane.BasisZ = localZ.Normalize();

                    // create the transformation matrix from global to local coordinate system
                    Matrix3D transToLCS = new Matrix3D();
                    transToLCS = Matrix3D.Identity;
                    // The columns of this matrix are localX, localY and localZ, so it maps local
                    // components to global ones.
                    transToLCS.M11 = localX.X;
                    transToLCS.M12 = localY.X;
                    transToLCS.M13 = localZ.X;
                    transToLCS.M21 = localX.Y;
                    transToLCS.M22 = localY.Y;
                    transToLCS.M23 = localZ.Y;
                    transToLCS.M31 = localX.Z;
                    transToLCS.M32 = localY.Z;
                    transToLCS.M33 = localZ.Z;

                    // create rotation matrix about the local x axis
                    Matrix3D rotationZ = new Matrix3D();
                    rotationZ = Matrix3D.Identity;
                    // This is a rotation about the first axis by -gamma. Multiplying transToLCS by
                    // it keeps column one as localX and turns columns two and three into
                    // Y·cos(gamma) − Z·sin(gamma) and Y·sin(gamma) + Z·cos(gamma). Example:
                    // X=(1,0,0) with gamma = π/2 gives BasisY=(0,0,-1) and BasisZ=(0,1,0).
                    double fx = -gamma;
                    double M11 = 1;
                    double M12 = 0;
                    double M13 = 0;
                    double M21 = 0;
                    double M22 = Math.Cos(fx);
                    double M23 = -Math.Sin(fx);
                    double M31 = 0;
                    double M32 = Math.Sin(fx);
                    double M33 = Math.Cos(fx);

                    // fill the rotation matrix
                    rotationZ.M11 = M11;
                    rotationZ.M12 = M12;
                    rotationZ.M13 = M13;
                    rotationZ.M21 = M21;
                    rotationZ.M22 = M22;
                    rotationZ.M23 = M23;
                    rotationZ.M31 = M31;
                    rotationZ.M32 = M32;
                    rotationZ.M33 = M33;

                    // rotate about x axis by gamma
                    Matrix3D RotTrans = Matrix3D.Multiply(transToLCS, rotationZ);

                    // create the transformation matrix from local to global coordinate system
                    localPlane.BasisX = new XYZ(RotTrans.M11, RotTrans.M21, RotTrans.M31);
                    // The rolled Y and Z axes are read back as the columns of the product, and
                    // BasisX stays equal to localX.
                    localPlane.BasisY = new XYZ(RotTrans.M12, RotTrans.M22, RotTrans.M32);
                    localPlane.BasisZ = new XYZ(RotTrans.M13, RotTrans.M23, RotTrans.M33);
                }
            }
            return localPlane;
        }
    }
}
