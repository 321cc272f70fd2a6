/*
 * Builds the header's Result collection of SdxResultInfo entries, one per physical quantity, to
 * describe which results are available. For a local ResultsPackage it also attaches SdxExtreme
 * min/max ranges for the first load case. Node measurements named Force, Moment, Displacement and
 * Rotation map to fixed lists of EPhysical values. Other-surface and other-bar measurements
 * instead get consecutive measure types and physical ids. ResultsPackageDescriptor overloads
 * attach zero ranges or none at all, while the deformation entry combines the largest displacement
 * magnitude of bars and surfaces. Methods taking a measurement list return false when it is empty
 * and true otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace ResultsExplorer.Sdx
{
    public partial class SdxHeader : SdxMultiFormatItem
    {
        /// <summary>
        /// Adds one result entry per surface measurement from a local package, each with a single
        /// extreme whose range is filled by GetMinMaxValuesSurfaces. Entries are numbered by
        /// position: the third measurement gets MeasureType I_UT_OTHER_SURFACE + 2 and IdPhysical
        /// I_RES_OTHER_SURF + 2.
        /// </summary>
        protected bool SetHeaderResultsOtherSurface(IList<MeasurementDescription> measurements, ResultsPackage package)
        {
            if (measurements.Count == 0)
                return false;
            else
            {
                // Both counters start at zero and advance together, so MeasureType and IdPhysical
                // share the same offset from their base values.
                int index = 0;
                int measureTypeIncrement = 0;
                foreach (MeasurementDescription md in measurements)
                {
                    SdxResultInfo ri = SdxResultInfo.Create(Result);
                    ri.HasEnvelope = false;
                    ri.MeasureType = (int)SdxData.EMeasure.I_UT_OTHER_SURFACE + measureTypeIncrement;
                    ri.Physical = SdxData.EPhysical.I_RES_OTHER_SURF;
                    ri.IdPhysical = (int)ri.Physical + index;
                    index++;
                    measureTypeIncrement++;
                    // Only the first load case is used, so at least one load case must exist
                    // before this runs.
                    SdxLoadCase lc = LoadCase[0];
                    SdxExtreme ex = SdxExtreme.Create(ri);
                    // Surface2Load measurements are not tied to a single load case, so their
                    // extreme gets load case id -1 and the lookup below is passed null instead of
                    // a case id.
                    if (MeasurementDependencyType.Surface2Load != md.DependencyType)
                        ex.IdLoadCase = LoadCase[0].Id;
                    else
                        ex.IdLoadCase = new ElementId(-1);
                    // Defaults of zero remain if GetMinMaxValuesSurfaces leaves them unchanged;
                    // dll becomes MinValue and dul becomes Max.
                    double dll = 0.0;
                    double dul = 0.0;
                    if (md.DependencyType == MeasurementDependencyType.Surface2Load)
                        GetMinMaxValuesSurfaces(md.Name, package, null, out dll, out dul);
                    else
                        GetMinMaxValuesSurfaces(md.Name, package, lc.Id, out dll, out dul);
                    ex.Max = dul;
                    ex.MinValue = dll;
                    ri.LoadCaseExtremes.Add(ex);
                    Result.Add(ri);
                }

                return true;
            }
        }

        /// <summary>
        /// Remote variant for bars: uses the same positional numbering as the surface version but
        /// adds one extreme per load case, every one with a range of zero.
        /// </summary>
        protected bool SetHeaderResultsOtherBar(IList<MeasurementDescription> measurements, ResultsPackageDescriptor packageRemote)
        {
            if (measurements.Count == 0)
                return false;
            else
            {
                int index = 0;
                int measureTypeIncrement = 0;
                foreach (MeasurementDescription md in measurements)
                {
                    SdxResultInfo ri = SdxResultInfo.Create(Result);
                    ri.HasEnvelope = false;
                    ri.MeasureType = (int)SdxData.EMeasure.I_UT_OTHER_BAR + measureTypeIncrement;
                    ri.Physical = SdxData.EPhysical.I_RES_OTHER_BAR;
                    ri.IdPhysical = (int)ri.Physical + index;
                    index++;
                    measureTypeIncrement++;
                    // Each load case gets its own extreme, so a header with three load cases gives
                    // each entry three zero-range extremes.
                    foreach (SdxLoadCase lc in LoadCase)
                    {

                        SdxExtreme ex = SdxExtreme.Create(ri);
                        ex.IdLoadCase = lc.Id;
                        // Nothing is read from the descriptor here, so Max and MinValue are always
                        // 0.0.
                        double dll = 0.0;
                        double dul = 0.0;
                        ex.Max = dul;
                        ex.MinValue = dll;
                        ri.LoadCaseExtremes.Add(ex); 
                    }
                    Result.Add(ri);
                }

                return true;

            }
        }
         /// <summary>
         /// Remote variant for surfaces: numbering follows the local surface overload, with one
         /// zero-range extreme per load case instead of a looked-up range for the first one.
         /// </summary>
         protected bool SetHeaderResultsOtherSurface(IList<MeasurementDescription> measurements, ResultsPackageDescriptor packageRemote)
        {
            if (measurements.Count == 0)
                return false;
            else
            {
                int index = 0;
                int measureTypeIncrement = 0;
                foreach (MeasurementDescription md in measurements)
                {
                    SdxResultInfo ri = SdxResultInfo.Create(Result);
                    ri.HasEnvelope = false;
                    ri.MeasureType = (int)SdxData.EMeasure.I_UT_OTHER_SURFACE + measureTypeIncrement;
                    ri.Physical = SdxData.EPhysical.I_RES_OTHER_SURF;
                    ri.IdPhysical = (int)ri.Physical + index;
                    index++;
                    measureTypeIncrement++;
                    foreach (SdxLoadCase lc in LoadCase)
                    {
                        SdxExtreme ex = SdxExtreme.Create(ri);
                        ex.IdLoadCase = lc.Id;
                        // As in the bar variant, both bounds stay 0.0 because no values are
                        // queried.
                        double dll = 0.0;
                        double dul = 0.0;
                        ex.Max = dul;
                        ex.MinValue = dll;
                        ri.LoadCaseExtremes.Add(ex);
                    }
                    Result.Add(ri);
                }
                return true;
            }
        }
        /// <summary>
        /// Returns the largest global displacement magnitude over all points of all elements in the
        /// package for one load case. X, Y and Z line graphs are requested together and read as
        /// consecutive triplets; each point's vector length is compared against the running
        /// maximum. For example, a point displaced (3, 4, 0) gives a length of 5.
        /// </summary>
        public void GetMaxDeformationBars(ElementId idRevitCase,  ResultsPackage package,  out double maxV)
        {
            // Starting at 0.0 means no graphs gives 0, and since lengths are never negative the
            // result is never below zero.
            maxV = 0.0;
            double a = 0.0;
            
            LineGraphParameters param = new LineGraphParameters(UnitsSystem.Metric);
            List<LinearResultType> listResultTypes = new List<LinearResultType>();
            listResultTypes.Add(LinearResultType.DisplacementXGlobal);
            listResultTypes.Add(LinearResultType.DisplacementYGlobal);
            listResultTypes.Add(LinearResultType.DisplacementZGlobal);
            ICollection<ElementId> elIds = package.ElementIds;

            IList<LineGraph> graphs = package.GetLineGraphs(elIds, new List<ElementId> { idRevitCase }, listResultTypes, param);
            // If the count is not a multiple of three, the triplets cannot be formed, and maxV
            // stays 0.0.
            if (graphs.Count % 3 == 0)
            {
                for (int i = 0; i < graphs.Count; ++i)
                {
                    // Acting only on indices 0, 3, 6, … visits each triplet once; graphs[i + 1]
                    // and graphs[i + 2] stay in range because of the multiple-of-three check.
                    if (i % 3 == 0)
                    {
                        LineGraph graphX = graphs[i];
                        LineGraph graphY = graphs[i + 1];
                        LineGraph graphZ = graphs[i + 2];
                        XYZ v = null;
                        // The point count comes from the X graph, so the Y and Z graphs are read
                        // with the same indices.
                        for (int j = 0; j < graphs[i].Points.Count; ++j)
                        {
                            v = new XYZ(graphX.Points[j].V, graphY.Points[j].V, graphZ.Points[j].V);
                            a = v.GetLength();
                            maxV = Math.Max(maxV, a);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Surface counterpart of GetMaxDeformationBars: it uses the same triplet reading and
        /// running maximum of vector lengths, but takes values from the Values array of each
        /// surface graph.
        /// </summary>
        public void GetMaxDeformationSurfaces(ElementId idRevitCase,  ResultsPackage package, out double maxV)
        {
            maxV = 0.0;
            double a = 0.0;
            LineGraphParameters param = new LineGraphParameters(UnitsSystem.Metric);
            List<SurfaceResultType> listResultTypes = new List<SurfaceResultType>();
            listResultTypes.Add(SurfaceResultType.DisplacementXGlobal);
            listResultTypes.Add(SurfaceResultType.DisplacementYGlobal);
            listResultTypes.Add(SurfaceResultType.DisplacementZGlobal);
            ICollection<ElementId> elIds = package.ElementIds;
            IList<SurfaceGraph> graphs = package.GetSurfaceGraphs(elIds, 
                                                                    new List<ElementId> { idRevitCase }, listResultTypes, new SurfaceGraphParameters(UnitsSystem.Metric));
            // Same guard as for bars: a count that is not a multiple of three leaves maxV at 0.0.
            if (graphs.Count % 3 == 0)
            {
                for (int i = 0; i < graphs.Count; ++i)
                {
                    if (i % 3 == 0)
                    {
                        SurfaceGraph graphX = graphs[i];
                        SurfaceGraph graphY = graphs[i + 1];
                        SurfaceGraph graphZ = graphs[i + 2];
                        XYZ v = null;
                        for (int j = 0; j < graphs[i].Points.Count; ++j)
                        {
                            // Values are indexed by point position, so the Values array of each
                            // graph in the triplet is read at the same index j as the points of
                            // the X graph.
                            v = new XYZ(graphX.Values[j], graphY.Values[j], graphZ.Values[j]);
                            a = v.GetLength();
                            maxV = Math.Max(maxV, a);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers envelope entries, bottom and top for each of the three axes, so six per
        /// recognised measurement name. No extremes are attached. An entry is added only if its id
        /// is not already in Result, so a repeated name or an earlier call does not duplicate
        /// entries. Unrecognised names add nothing but the method still returns true.
        /// </summary>
        protected bool SetHeaderResultsForNodeEnvelope(IList<MeasurementDescription> measurements)
        {
            if (measurements.Count == 0)
                return false;
            else
            {
                foreach (MeasurementDescription md in measurements)
                {
                    // A fresh list per measurement, so ids from one name never carry over to the
                    // next.
                    List<SdxData.EPhysical> lp = new List<SdxData.EPhysical>();
                    switch (md.Name)
                    {
                        case "Force":
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FX_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FY_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_TOP);
                            break;
                        case "Moment":
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MX_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MY_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_TOP);
                            break;
                        case "Displacement":
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP);
                            break;
                        case "Rotation":
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP);
                            break;
                        default:
                            break;
                    }

                    foreach (SdxData.EPhysical p in lp)
                    {
                        int i = (int) p;
                        // The key checked is the integer value of the EPhysical, which is the same
                        // value stored as IdPhysical below.
                        if (!Result.Keys.Contains(i))
                        {
                            SdxResultInfo ri = SdxResultInfo.Create(Result);
                            ri.Physical = p;
                            ri.IdPhysical = i;
                            ri.HasEnvelope = HasEnvelope(ri.Physical);
                            ri.MeasureType = (int) SdxData.PhysicalMeasure[ri.Physical];
                            Result.Add(ri);
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// For a local package, each recognised measurement adds entries for the X, Y and Z
        /// components, and Force also adds I_LTD_REACTIONS_POINT. Each entry gets one extreme for
        /// the first load case, taken from the node result extremes of the package. pt1 supplies
        /// the minimum and pt2 the maximum, component by component.
        /// </summary>
        protected bool SetHeaderResultsForNode(IList<MeasurementDescription> measurements, ResultsPackage package)
        {
            if (measurements.Count == 0)
                return false;
            else
            {
                List<SdxData.EPhysical> lp = new List<SdxData.EPhysical>();
                // The two points are reused across measurements; an unrecognised name leaves lp
                // empty, so their previous values are not read.
                XYZ pt1 = new XYZ();
                XYZ pt2 = new XYZ();
                // Every extreme here refers to this first load case, the same one passed to
                // GetNodeResultsExtremes.
                SdxLoadCase lc = LoadCase[0];
                foreach (MeasurementDescription md in measurements)
                {
                    switch (md.Name)
                    {
                        case "Force":
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FX);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FY);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FZ);
                            lp.Add(SdxData.EPhysical.I_LTD_REACTIONS_POINT);
                            package.GetNodeResultsExtremes(new List<ElementId> { lc.Id }, NodeResultType.ReactionForce, out pt1, out pt2);
                            break;
                        case "Moment":
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MX);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MY);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MZ);
                            package.GetNodeResultsExtremes(new List<ElementId> { lc.Id }, NodeResultType.ReactionMoment, out pt1, out pt2);
                            break;
                        case "Displacement":
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ);
                            package.GetNodeResultsExtremes(new List<ElementId> { lc.Id }, NodeResultType.Displacement, out pt1, out pt2);
                            break;
                        case "Rotation":
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ);
                            package.GetNodeResultsExtremes(new List<ElementId> { lc.Id }, NodeResultType.Rotation, out pt1, out pt2);
                            break;
                        default:
                            break;
                    }
                    
                    // No check against existing keys is made here, so each processed measurement
                    // adds its own entries to Result.
                    foreach (SdxData.EPhysical p in lp)
                    {
                        SdxResultInfo ri = SdxResultInfo.Create(Result);
                        ri.Physical = p;
                        ri.IdPhysical = (int) p;
                        ri.HasEnvelope = HasEnvelope(ri.Physical);
                        ri.MeasureType = (int) SdxData.PhysicalMeasure[ri.Physical];
                        SdxExtreme ex = SdxExtreme.Create(ri);
                        ex.IdLoadCase = lc.Id;
                        // The component is chosen by axis: the X family reads .X of both points,
                        // the Y family reads .Y, and the Z family reads .Z.
                        switch (p)
                        {
                            case SdxData.EPhysical.I_EVT_REACTION_FX:
                            case SdxData.EPhysical.I_EVT_REACTION_MX:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX:
                                ex.MinValue = pt1.X;
                                ex.Max = pt2.X;
                                break;
                            case SdxData.EPhysical.I_EVT_REACTION_FY:
                            case SdxData.EPhysical.I_EVT_REACTION_MY:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY:
                                ex.MinValue = pt1.Y;
                                ex.Max = pt2.Y;
                                break;
                            case SdxData.EPhysical.I_EVT_REACTION_FZ:
                            case SdxData.EPhysical.I_EVT_REACTION_MZ:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ:
                            // The reactions-point entry shares the Z component of the reaction
                            // force extremes, so it gets the same range as I_EVT_REACTION_FZ.
                            case SdxData.EPhysical.I_LTD_REACTIONS_POINT:
                                ex.MinValue = pt1.Z;
                                ex.Max = pt2.Z;
                                break;
                            default:
                                break;
                        }
                        ri.LoadCaseExtremes.Add(ex);

                        Result.Add(ri);
                    }
                    // lp is declared outside the loop, so without clearing it the ids of earlier
                    // measurements would be added again on the next one.
                    lp.Clear();
                }

                return true;
            }
        }

        /// <summary>
        /// Remote counterpart of the node overload: it uses the same mapping from names to ids but
        /// attaches no extremes, because nothing is read from the descriptor.
        /// </summary>
        protected bool SetHeaderResultsForNode(IList<MeasurementDescription> measurements, ResultsPackageDescriptor packageRemote)
        {
            if (measurements.Count == 0)
                return false;
            else
            {
                List<SdxData.EPhysical> lp = new List<SdxData.EPhysical>();
                foreach (MeasurementDescription md in measurements)
                {
                    switch (md.Name)
                    {
                        case "Force":
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FX);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FY);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_FZ);
                            lp.Add(SdxData.EPhysical.I_LTD_REACTIONS_POINT);
                            break;
                        case "Moment":
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MX);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MY);
                            lp.Add(SdxData.EPhysical.I_EVT_REACTION_MZ);
                            break;
                        case "Displacement":
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ);
                            break;
                        case "Rotation":
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY);
                            lp.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ);
                            break;
                        default:
                            break;
                    }

                    foreach (SdxData.EPhysical p in lp)
                    {
                        SdxResultInfo ri = SdxResultInfo.Create(Result);
                        ri.Physical = p;
                        ri.IdPhysical = (int)p;
                        ri.HasEnvelope = HasEnvelope(ri.Physical);
                        ri.MeasureType = (int)SdxData.PhysicalMeasure[ri.Physical];
                        Result.Add(ri);
                    }
                    // Clearing stops ids from a previous measurement being re-added, just as in
                    // the local overload.
                    lp.Clear();
                }

                return true;
            }
        }

        /// <summary>
        /// Adds a single deformation entry whose extreme for the first load case runs from 0 to the
        /// larger of the maximum bar and maximum surface displacement magnitudes. For example, bars
        /// at 0.012 and surfaces at 0.020 give Max 0.020. It takes no measurement list and always
        /// returns true.
        /// </summary>
        protected bool SetHeaderResultsForDeformations(ResultsPackage package)
        {
            SdxResultInfo ri = SdxResultInfo.Create(Result);
            ri.Physical = SdxData.EPhysical.I_RES_DEFORMATION;
            ri.IdPhysical = (int)ri.Physical;
            ri.HasEnvelope = HasEnvelope(ri.Physical);
            ri.MeasureType = (int)SdxData.PhysicalMeasure[ri.Physical];
            SdxLoadCase lc = LoadCase[0];
            SdxExtreme ex = SdxExtreme.Create(ri);
            ex.IdLoadCase = lc.Id;
            double db1 = 0.0;
            double db2 = 0.0;
            GetMaxDeformationBars(lc.Id, package, out db1);
            GetMaxDeformationSurfaces(lc.Id, package, out db2);
            // The minimum is fixed at zero because both helpers return vector lengths, which
            // cannot be negative.
            ex.MinValue = 0.0;
            ex.Max = Math.Max(db1, db2);
            ri.LoadCaseExtremes.Add(ex);

            Result.Add(ri);

            return true;
        }
    }
}
