/*
 * Loads the envelope results for one physical quantity and one load case from a Revit results
 * package when a download completes, and turns them into SdxPhysicalValue entries with point
 * positions for the visualizer. Each converter maps idPhysical to a Results Builder type or None,
 * and up to five result families are tried in turn: bar line graphs, node results, bar-node
 * values, surface-node values and surface graphs. Each family that returns data records a
 * per-load-case minimum and maximum in Project_Header.Result, usually widens the shared
 * Project_Header.Measure range, and may add SdxNode objects through Add. The collected SdxPhysical
 * is then stored in Visualizer_ResultComplementaryData under syncVisualizerComplementaryData, or
 * an error is reported once when no family produced data. The handler removes itself from
 * progressCallback.OnCompleting on both of its return paths, so one subscription serves one
 * completion.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using RESULTS_BUILDER = Autodesk.Revit.DB.ResultsBuilder;
using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;
using ResultsExplorer.Explorer;
using ResultsExplorer.Properties;
using ResultsExplorer.Sdx;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.Revit.UI.Selection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace ResultsExplorer.Explorer
{
    public partial class ResultsExplorerClass : Avf.AvfClient, IWin32Window, IDisposable
    {
        #region ResultComplementary Downloader OnComplete event definition

        /// <summary>
        /// OnCompleting handler for one package download. packageName identifies the package in the
        /// Revit document, idLoadCase is the only load case queried, and idPhysical chooses the
        /// result quantity and also indexes Project_Header.Result directly. The result families are
        /// processed in a fixed order, and several of them continue the same node numbering, so
        /// moving a block changes the IdNode values that later blocks produce.
        /// </summary>
        protected virtual void Downloader_OnCompleting_ResultComplementary(DialogProgressCallbackManager.Callback progressCallback, Guid packageName, ElementId idLoadCase = null, Int32 idPhysical = 0, string physicalName = null)
        {
            // Set to true by any family whose query returns at least one envelope, even if the
            // category filters below then skip every element. It alone decides between storing
            // resultPhysical and reporting the error at the end.
            bool resultOk = false; 
            // One SdxPhysical collects values from every family that matches, so a quantity that
            // maps to more than one family ends up with its points mixed in a single object.
            SdxPhysical resultPhysical = SdxPhysical.Create();

            // The package is looked up by its Guid, and its descriptor is fetched as well, so a
            // package that is only described remotely can still be built below.
            RESULTS_BUILDER.RemoteResults.RemoteResultsAccess remoteResultsAccess = RESULTS_BUILDER.RemoteResults.RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
            RESULTS_BUILDER.ResultsPackage package = remoteResultsAccess.GetResultsPackage(packageName);
            RESULTS_BUILDER.RemoteResults.ResultsPackageDescriptor resultsPackageDescriptor = remoteResultsAccess.GetResultsPackageDescriptor(packageName);

            // If the package is not yet in the document, it is created from its descriptor. If
            // there is neither a package nor a descriptor, nothing can be read, so the handler
            // detaches and returns without storing data and without showing the no-result message.
            if (package == null)
            {
                if (resultsPackageDescriptor == null)
                { 
                    // The handler must be detached before the early return as well, or it would
                    // stay subscribed and run again on a later completion of the same callback.
                    progressCallback.OnCompleting -= Downloader_OnCompleting_ResultComplementary;
                    return;
                }

                if (resultsPackageDescriptor != null)
                {
                    package = remoteResultsAccess.CreateResultsPackage(resultsPackageDescriptor);
                }
            }


            // Every envelope query below takes this one-element list, so each call covers only
            // idLoadCase, however many load cases the package holds.
            List<ElementId> loadCaseIds = new List<ElementId>();
            loadCaseIds.Add(idLoadCase);
            // Any id at or above I_RES_OTHER_BAR is folded into I_RES_OTHER_BAR for
            // resultPhysical.Id. idPhysical itself is still passed raw to the converters and used
            // as the Project_Header.Result index. For example, I_RES_OTHER_BAR + 2 is stored as
            // I_RES_OTHER_BAR and keyed that way at the end, but its extremes go to
            // Result[I_RES_OTHER_BAR + 2].
            if (idPhysical >= (int)SdxData.EPhysical.I_RES_OTHER_BAR)
                resultPhysical.Id = SdxData.EPhysical.I_RES_OTHER_BAR;
            else
                resultPhysical.Id = (SdxData.EPhysical)idPhysical;
            resultPhysical.IdLoadCase = idLoadCase;

            // The envelope type comes from the folded id. It later picks which side of each
            // envelope is read: TopPoints against BottomPoints, MaxValue against MinValue, and
            // which side the min/max helpers use.
            SdxData.EEnvelopeType resultEnvelopeType = SdxData.GetEnvelopeTypeFromPhysical(resultPhysical.Id);

            RESULTS_BUILDER.LineGraphParameters lineGraphParameters = new RESULTS_BUILDER.LineGraphParameters(RESULTS_BUILDER.UnitsSystem.English);
            // Holds the Revit id of the element most recently matched by a category switch. It is
            // shared by all families and is assigned only inside matching cases, so an element
            // whose category falls to default keeps the previous element's value.
            int wallElementIDNumber = -1;
            // A single-entry selector for the line-graph query. Its first entry is also what the
            // stress-range test reads.
            List<RESULTS_BUILDER.LinearResultType> barSelect = new List<RESULTS_BUILDER.LinearResultType>();
            // The converter only serves as a gate here. When it returns None, no bar query runs.
            // Otherwise, the type actually queried is looked up in PhysicalTooLinearResult under
            // GetResultFromIdEnvelope(idPhysical), not taken from the converter's own return
            // value.
            RESULTS_BUILDER.LinearResultType convertedBarResultType = ConvertBarTypeResultsEnvelopeSdxToResBuilder(idPhysical) == RESULTS_BUILDER.LinearResultType.None ? RESULTS_BUILDER.LinearResultType.None : SdxData.PhysicalTooLinearResult[SdxData.GetResultFromIdEnvelope(idPhysical)];
            barSelect.Add(convertedBarResultType);
            // None means the quantity is not a bar line-graph result, so this family is skipped
            // and the following families are tried.
            if (convertedBarResultType != RESULTS_BUILDER.LinearResultType.None)
            {
                // Asks for every element in the package. Elements that are not bars are filtered
                // out below by category, not by this query.
                IList<RESULTS_BUILDER.LineGraphEnvelope> results = package.GetLineGraphsEnvelopes(package.ElementIds.ToList(), loadCaseIds, barSelect);
                // An empty list leaves resultOk untouched, so a later family must supply data or
                // the error path runs.
                if (results.Count > 0)
                {
                    resultOk = true;
                    // Single throws unless the project header holds exactly one load case with
                    // this id, so the load case must be registered before results are downloaded.
                    SdxLoadCase loadCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                    // In this family, an extreme that already exists for the load case is left as
                    // it is, and min/max are computed only the first time a load case is seen for
                    // this result.
                    if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(loadCase.Id))
                    {

                    }
                    else
                    {
                        double min = 0;
                        double max = 0;
                        // The range is computed over the whole package for this load case, using
                        // the envelope side and the converted bar type, so it does not depend on
                        // which elements pass the category filter below.
                        Project_Header.GetMinMaxValuesBarsEnvelope(resultEnvelopeType, convertedBarResultType, package, idLoadCase, out min, out max);
                        // Result types whose integer value lies from 1015 to 1023 inclusive are
                        // multiplied by 1e-6, both here and for each stored point value below. For
                        // example, a raw maximum of 2.5e7 becomes 25. The two ranges must stay in
                        // step, or the legend and the points would disagree.
                        const Int32 BAR_STRESS_MINIMUM = 1015;
                        const Int32 BAR_STRESS_MAXIMUM = 1023;
                        Boolean isStressRange = ((Int32)barSelect[0] >= BAR_STRESS_MINIMUM && (Int32)barSelect[0] <= BAR_STRESS_MAXIMUM);
                        if (isStressRange == true)
                        {
                            min = min * 1e-6;
                            max = max * 1e-6;
                        }

                        // Result is indexed by the raw idPhysical, not by the folded
                        // resultPhysical.Id.
                        SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                        SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                        extreme.IdLoadCase = loadCase.Id;
                        extreme.MinValue = min;
                        extreme.Max = max;
                        resultInfo.LoadCaseExtremes.Add(extreme);
                        // The range for the measure type only grows, through Math.Max and Math.Min
                        // against the values already stored, so it spans every load case and
                        // result recorded for that measure.
                        Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                        Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                    }


                    // Counts the sampled points along the current element starting at 1. It is
                    // reset for each element at the start of curve sampling.
                    Int32 commaNodeIndex = 0;
                    foreach (RESULTS_BUILDER.LineGraphEnvelope lineEnv in results)
                    {                       
                        // The category id, cast to BuiltInCategory, selects how the element is
                        // handled. Elements of other categories contribute no points.
                        var element = RevitDocument.GetElement(lineEnv.ElementId);
                        BuiltInCategory cat = (BuiltInCategory)element.Category.Id.IntegerValue;
                        switch (cat)
                        {
                            case BuiltInCategory.OST_BraceAnalytical:
                            case BuiltInCategory.OST_BeamAnalytical:
                            case BuiltInCategory.OST_ColumnAnalytical:
                            case BuiltInCategory.OST_StructuralColumns:
                            case BuiltInCategory.OST_StructuralFraming:
                                // Analytical categories give the AnalyticalModel directly, and the
                                // recorded id is the one from its GetElementId. Physical framing
                                // and columns give their analytical model through
                                // GetAnalyticalModel, and their own element id is recorded.
                                AnalyticalModel analytical = null;
                                if (cat == BuiltInCategory.OST_ColumnAnalytical || cat == BuiltInCategory.OST_BraceAnalytical || cat == BuiltInCategory.OST_BeamAnalytical)
                                {
                                    // The as cast gives null for an element that is not an
                                    // AnalyticalModel, and GetElementId is then called on it
                                    // directly.
                                    analytical = element as AnalyticalModel;
                                    wallElementIDNumber = analytical.GetElementId().IntegerValue;
                                }
                                else
                                {
                                    analytical = element.GetAnalyticalModel();
                                    wallElementIDNumber = element.Id.IntegerValue;
                                }

                                // A physical element without an analytical model is skipped.
                                if (analytical != null)
                                {
                                    var crvs = analytical.GetCurves(AnalyticalCurveType.ActiveCurves);
                                    // Only members with exactly one active curve are sampled,
                                    // because positions are mapped onto that single curve. Members
                                    // with several curves add no points.
                                    if (crvs.Count == 1)
                                    {
                                        var crv = analytical.GetCurve();
                                        XYZ stPt = crv.GetEndPoint(0);
                                        XYZ newPt = null;
                                        double len = crv.Length;
                                        double fraction = 0;
                                        commaNodeIndex = 0;

                                        // A BOTTOM envelope reads TopPoints, and any other
                                        // envelope type reads BottomPoints. In each UV, U is the
                                        // position along the member and V is the result value.
                                        foreach (UV p in resultEnvelopeType == SdxData.EEnvelopeType.I_ENV_BOTTOM ? lineEnv.TopPoints : lineEnv.BottomPoints)
                                        {
                                            commaNodeIndex++;
                                            // U is divided by the curve length after scaling it
                                            // with FeetToMeters, which gives a normalized
                                            // parameter. For example, a U equal to half of len *
                                            // FeetToMeters gives a fraction of 0.5, the midpoint
                                            // of the curve.
                                            fraction = p.U / (len * SdxData.FeetToMeters);
                                            // Clip fraction to 0/1
                                            if (fraction < 0) fraction = 0;
                                            // The fraction is clamped to the 0 to 1 range that
                                            // Evaluate expects when normalized is true. A position
                                            // slightly past either end is placed on the end point.
                                            if (fraction > 1) fraction = 1;
                                            newPt = crv.Evaluate(fraction, true);
                                            double xBase = newPt.X * SdxData.FeetToMeters;
                                            double yBase = newPt.Y * SdxData.FeetToMeters;
                                            double zBase = newPt.Z * SdxData.FeetToMeters;

                                            SdxPhysicalValue storedVal = new SdxPhysicalValue();

                                            // This is the same 1015 to 1023 range as the extremes
                                            // above, so the stored point values use the same 1e-6
                                            // scale as the recorded min/max.
                                            if ((Int32)convertedBarResultType >= 1015 && (Int32)convertedBarResultType <= 1023)
                                                storedVal.Value = p.V * 1e-6;
                                            else
                                                storedVal.Value = p.V;

                                            storedVal.ValueXYZ = new XYZ(0, 0, p.V);
                                            // IdNode is the point's 1-based index within its
                                            // element, and IdRevit is the element id chosen by the
                                            // category test. The two together identify a sample.
                                            storedVal.IdNode = commaNodeIndex;
                                            storedVal.IdRevit = wallElementIDNumber;
                                            XYZ convXYZ = new XYZ(xBase, yBase, zBase);
                                            // Point is kept in Revit internal coordinates,
                                            // straight from the curve evaluation, and no unit
                                            // conversion is applied.
                                            storedVal.Point = newPt;
                                            resultPhysical.Add(storedVal);
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Node numbering shared by the node, bar-node and surface-node families. It keeps
            // counting from one family to the next and is reset only by the surface-graph family.
            Int32 commaBarNodeIndex = 0;
            // The node converter returns the node result type directly, with no lookup in a table.
            RESULTS_BUILDER.NodeResultType convertedNodeResultType = ConvertNodeTypeResultsEnvelopeSdxToResBuilder(idPhysical);
            if (convertedNodeResultType != RESULTS_BUILDER.NodeResultType.None)
            {
                IList<RESULTS_BUILDER.NodeResultEnvelope> results = package.GetNodeResultsEnvelope(package.ElementIds.ToList(), loadCaseIds, convertedNodeResultType);
                if (results.Count > 0)
                {
                    resultOk = true;
                    SdxLoadCase loadCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));                    

                    // As in the bar family, an extreme that already exists for this load case is
                    // kept unchanged and not widened.
                    if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(loadCase.Id))
                    {

                    }
                    else
                    {
                        XYZ min = new XYZ();
                        XYZ max = new XYZ();                        
                        // For nodes, the helper returns the minimum and maximum as XYZ vectors,
                        // and the switch below picks the component that matches the quantity.
                        Project_Header.GetMinMaxValuesReactionsEnvelope(convertedNodeResultType, resultEnvelopeType, package, idLoadCase, out min, out max);

                        SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                        SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                        extreme.IdLoadCase = loadCase.Id;
                        // X, Y or Z is picked by the axis in the quantity's name, for forces,
                        // moments, translations and rotations alike. Top and bottom ids share a
                        // component. For example, I_EVT_REACTION_MY_TOP takes min.Y and max.Y.
                        // Other ids leave the extreme values as SdxExtreme.Create set them.
                        switch (resultPhysical.Id)
                        {
                            case SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM:
                            case SdxData.EPhysical.I_EVT_REACTION_FX_TOP:
                            case SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM:
                            case SdxData.EPhysical.I_EVT_REACTION_MX_TOP:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP:
                                extreme.MinValue = min.X;
                                extreme.Max = max.X;
                                break;
                            case SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM:
                            case SdxData.EPhysical.I_EVT_REACTION_FY_TOP:
                            case SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM:
                            case SdxData.EPhysical.I_EVT_REACTION_MY_TOP:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP:
                                extreme.MinValue = min.Y;
                                extreme.Max = max.Y;
                                break;
                            case SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM:
                            case SdxData.EPhysical.I_EVT_REACTION_FZ_TOP:
                            case SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM:
                            case SdxData.EPhysical.I_EVT_REACTION_MZ_TOP:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM:
                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP:
                                extreme.MinValue = min.Z;
                                extreme.Max = max.Z;
                                break;
                            default:
                                break;
                        }
                        resultInfo.LoadCaseExtremes.Add(extreme);
                        // The measure range is widened with the component just chosen, so it uses
                        // the same axis as the extreme.
                        Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, extreme.Max);
                        Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, extreme.MinValue);
                    }
                    

                    foreach (RESULTS_BUILDER.NodeResultEnvelope lineEnv in results)
                    {
                        // The index grows for every envelope, including elements skipped below, so
                        // the node ids in this family can have gaps.
                        commaBarNodeIndex++;
                        var element = RevitDocument.GetElement(lineEnv.ElementId);
                        // A boundary condition gives its own point. The host id stays 0 unless a
                        // host element is set, and it is then stored as the node's IdRelative.
                        if (element is BoundaryConditions)
                        {
                            Int32 hostId = 0;

                            BoundaryConditions bc = element as BoundaryConditions;
                            XYZ pt = new XYZ(bc.Point.X, bc.Point.Y, bc.Point.Z);
                            if (bc.HostElement != null)
                            {
                                hostId = bc.HostElement.GetElementId().IntegerValue;
                            }

                            SdxPhysicalValue storedVal = new SdxPhysicalValue();

                            // Both the side and the component come from the quantity. BOTTOM ids
                            // read BottomValue and TOP ids read TopValue, on the axis named in the
                            // id. For example, I_EVT_REACTION_FZ_BOTTOM reads BottomValue.Z. Any
                            // other id leaves Value at its default.
                            switch (resultPhysical.Id)
                            {
                                // reaction forces
                                case SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM:
                                case SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM:
                                    storedVal.Value = lineEnv.BottomValue.X;
                                    break;
                                case SdxData.EPhysical.I_EVT_REACTION_FX_TOP:
                                case SdxData.EPhysical.I_EVT_REACTION_MX_TOP:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP:
                                    storedVal.Value = lineEnv.TopValue.X;
                                    break;
                                case SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM:
                                case SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM:
                                    storedVal.Value = lineEnv.BottomValue.Y;
                                    break;
                                case SdxData.EPhysical.I_EVT_REACTION_FY_TOP:
                                case SdxData.EPhysical.I_EVT_REACTION_MY_TOP:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP:
                                    storedVal.Value = lineEnv.TopValue.Y;
                                    break;
                                case SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM:
                                case SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM:
                                    storedVal.Value = lineEnv.BottomValue.Z;
                                    break;
                                case SdxData.EPhysical.I_EVT_REACTION_FZ_TOP:
                                case SdxData.EPhysical.I_EVT_REACTION_MZ_TOP:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP:
                                    storedVal.Value = lineEnv.TopValue.Z;
                                    break;
                                default:
                                    break;
                            }
                            
                            // The value keeps the point in Revit coordinates, while the SdxNode
                            // below gets the same point multiplied by FeetToMeters.
                            storedVal.Point = pt;
                            storedVal.IdNode = commaBarNodeIndex;
                            storedVal.IdRevit = 0;
                            resultPhysical.Add(storedVal);

                            // Each boundary condition also becomes an SdxNode whose Id equals the
                            // value's IdNode, so a value and its node can be matched by index.
                            SdxNode newNode = SdxNode.Create(null);
                            newNode.IdRevit = 0;
                            newNode.Id = commaBarNodeIndex;
                            newNode.IdRobot = 0;
                            newNode.IdRelative = hostId;
                            newNode.Set(pt.X * SdxData.FeetToMeters, pt.Y * SdxData.FeetToMeters, pt.Z * SdxData.FeetToMeters);
                            Add(newNode);
                        }
                        else
                        {
                            // Among other elements, only structural foundations are used, and only
                            // when their analytical model is a single point.
                            BuiltInCategory cat = (BuiltInCategory)element.Category.Id.IntegerValue;
                            switch (cat)
                            {
                                case BuiltInCategory.OST_StructuralFoundation:
                                    {
                                        AnalyticalModel nd = element.GetAnalyticalModel();
                                        // IsSinglePoint is called directly on the value
                                        // GetAnalyticalModel returns.
                                        if (nd.IsSinglePoint())
                                        {
                                            XYZ pt = nd.GetPoint();
                                            SdxPhysicalValue storedVal = new SdxPhysicalValue();

                                            // The side and component are chosen by the same
                                            // mapping as for boundary conditions just above.
                                            switch (resultPhysical.Id)
                                            {
                                                // reaction forces
                                                case SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM:
                                                    storedVal.Value = lineEnv.BottomValue.X;
                                                    break;
                                                case SdxData.EPhysical.I_EVT_REACTION_FX_TOP:
                                                case SdxData.EPhysical.I_EVT_REACTION_MX_TOP:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP:
                                                    storedVal.Value = lineEnv.TopValue.X;
                                                    break;
                                                case SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM:
                                                    storedVal.Value = lineEnv.BottomValue.Y;
                                                    break;
                                                case SdxData.EPhysical.I_EVT_REACTION_FY_TOP:
                                                case SdxData.EPhysical.I_EVT_REACTION_MY_TOP:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP:
                                                    storedVal.Value = lineEnv.TopValue.Y;
                                                    break;
                                                case SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM:
                                                    storedVal.Value = lineEnv.BottomValue.Z;
                                                    break;
                                                case SdxData.EPhysical.I_EVT_REACTION_FZ_TOP:
                                                case SdxData.EPhysical.I_EVT_REACTION_MZ_TOP:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP:
                                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP:
                                                    storedVal.Value = lineEnv.TopValue.Z;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            
                                            storedVal.Point = pt;
                                            storedVal.IdNode = commaBarNodeIndex;
                                            storedVal.IdRevit = 0;
                                            resultPhysical.Add(storedVal);

                                            SdxNode newNode = SdxNode.Create(null);
                                            newNode.IdRevit = 0;
                                            newNode.Id = commaBarNodeIndex;
                                            newNode.IdRobot = 0;
                                            // For foundations, IdRelative is the envelope's own
                                            // element id, whereas for boundary conditions it is
                                            // the host element id.
                                            newNode.IdRelative = lineEnv.ElementId.IntegerValue;
                                            newNode.Set(pt.X * SdxData.FeetToMeters, pt.Y * SdxData.FeetToMeters, pt.Z * SdxData.FeetToMeters);
                                            Add(newNode);
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            // GET BAR / NODE PROPERTIES ///////////////////////
            RESULTS_BUILDER.LinearResultType convertedBarNodeResultType = ConvertBarNodeTypeResultsEnvelopeSdxToResBuilder(idPhysical);
            // None means the quantity is not a bar-node result.
            if (convertedBarNodeResultType != RESULTS_BUILDER.LinearResultType.None)
            {
                IList<RESULTS_BUILDER.BarNodeResultEnvelope> results = package.GetBarNodeResultsEnvelopes(package.ElementIds.ToList(), loadCaseIds, new List<RESULTS_BUILDER.LinearResultType> { convertedBarNodeResultType });
                if (results.Count > 0)
                {
                    resultOk = true;
                    double min = 0; 
                    double max = 0;
                    // Min/max are computed before the existing extremes are checked, because in
                    // this family an existing extreme is widened instead of kept.
                    Project_Header.GetMinMaxValuesBarsNode(convertedBarNodeResultType, package, idLoadCase, out min, out max);

                    SdxLoadCase loadCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                    // Widening example: a stored range of -5..8 combined with a new range of
                    // -3..12 becomes -5..12. On this path the Measure range is not updated.
                    if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(loadCase.Id))
                    {
                        SdxExtreme extreme = Project_Header.Result[idPhysical].LoadCaseExtremes[loadCase.Id];
                        extreme.Max = Math.Max(extreme.Max, max);
                        extreme.MinValue = Math.Min(extreme.MinValue, min);
                    }
                    else
                    {
                        SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                        SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                        extreme.IdLoadCase = loadCase.Id;
                        extreme.MinValue = min;
                        extreme.Max = max;
                        resultInfo.LoadCaseExtremes.Add(extreme);
                        Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                        Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                    }


                    foreach (RESULTS_BUILDER.BarNodeResultEnvelope bnEnv in results)
                    {
                        // Numbering continues from whatever the node family left, so bar-node ids
                        // follow the node ids when both families match.
                        commaBarNodeIndex++;

                        var element = RevitDocument.GetElement(bnEnv.ElementId);
                        BuiltInCategory cat = (BuiltInCategory)element.Category.Id.IntegerValue;
                        switch (cat)
                        {
                            case BuiltInCategory.OST_BraceAnalytical:
                            case BuiltInCategory.OST_BeamAnalytical:
                            case BuiltInCategory.OST_ColumnAnalytical:
                            case BuiltInCategory.OST_StructuralColumns:
                            case BuiltInCategory.OST_StructuralFraming:
                                AnalyticalModel analytical = null;
                                if (cat == BuiltInCategory.OST_ColumnAnalytical || cat == BuiltInCategory.OST_BraceAnalytical || cat == BuiltInCategory.OST_BeamAnalytical)
                                {
                                    analytical = element as AnalyticalModel;
                                    // As in the line-graph family, analytical members record the
                                    // id from GetElementId and physical members record their own
                                    // id.
                                    wallElementIDNumber = analytical.GetElementId().IntegerValue;
                                }
                                else
                                {
                                    analytical = element.GetAnalyticalModel();
                                    wallElementIDNumber = element.Id.IntegerValue;
                                }

                                if (analytical != null)
                                {
                                    var crvs = analytical.GetCurves(AnalyticalCurveType.ActiveCurves);
                                    // Only single-curve members get a point, placed from the
                                    // envelope's X position along the member.
                                    if (crvs.Count == 1)
                                    {
                                        var crv = analytical.GetCurve();
                                        XYZ stPt = crv.GetEndPoint(0);
                                        XYZ newPt = null;
                                        double len = crv.Length;
                                        double fraction = 0;

                                        // bnEnv.X is normalized the same way as U in the
                                        // line-graph family, and is then clamped to the 0 to 1
                                        // range.
                                        fraction = bnEnv.X / (len * SdxData.FeetToMeters);
                                        // Clip fraction to 0/1
                                        if (fraction < 0) fraction = 0;
                                        if (fraction > 1) fraction = 1;
                                        newPt = crv.Evaluate(fraction, true);

                                        SdxPhysicalValue storedVal = new SdxPhysicalValue();
                                        // BOTTOM envelopes store MaxValue and all other types
                                        // store MinValue. No 1e-6 scaling is applied in this
                                        // family.
                                        storedVal.Value = resultEnvelopeType == SdxData.EEnvelopeType.I_ENV_BOTTOM ? bnEnv.MaxValue : bnEnv.MinValue;
                                        storedVal.ValueXYZ = new XYZ(0, 0, storedVal.Value); 
                                        storedVal.IdNode = commaBarNodeIndex;
                                        // IdRevit stays 0 here. The member's id is carried on the
                                        // node's IdRelative instead.
                                        storedVal.IdRevit = 0;
                                        storedVal.Point = newPt;
                                        resultPhysical.Add(storedVal);

                                        SdxNode newNode = SdxNode.Create(null);
                                        newNode.IdRevit = 0;
                                        newNode.Id = commaBarNodeIndex;
                                        newNode.IdRobot = 0;
                                        newNode.IdRelative = wallElementIDNumber;
                                        // Node coordinates are the Revit-space point multiplied by
                                        // FeetToMeters, while the value's Point stays in Revit
                                        // coordinates.
                                        newNode.Set(newPt.X * SdxData.FeetToMeters, newPt.Y * SdxData.FeetToMeters, newPt.Z * SdxData.FeetToMeters);
                                        Add(newNode);

                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // GET SURFACE / NODE PROPERTIES ///////////////////////
            RESULTS_BUILDER.SurfaceResultType convertedNodeSurfaceResultType = ConvertSurfNodeTypeResultsEnvelopeSdxToResBuilder(idPhysical);
            // None means the quantity is not a surface-node result.
            if (convertedNodeSurfaceResultType != RESULTS_BUILDER.SurfaceResultType.None)
            {
                IList<RESULTS_BUILDER.SurfaceNodeResultEnvelope> results = package.GetSurfaceNodeResultsEnvelope(package.ElementIds.ToList(), loadCaseIds, new List<RESULTS_BUILDER.SurfaceResultType> { convertedNodeSurfaceResultType });
                if (results.Count > 0)
                {
                    resultOk = true;
                    double min = 0; double max = 0;
                    
                    Project_Header.GetMinMaxValuesSurfsNode(convertedNodeSurfaceResultType, package, idLoadCase, out min, out max);

                    SdxLoadCase loadCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                    // As in the bar-node family, an existing extreme is widened with the new range
                    // and Measure is left unchanged on that path.
                    if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(loadCase.Id))
                    {
                        SdxExtreme extreme = Project_Header.Result[idPhysical].LoadCaseExtremes[loadCase.Id];
                        extreme.Max = Math.Max(extreme.Max, max);
                        extreme.MinValue = Math.Min(extreme.MinValue, min);
                    }
                    else
                    {
                        SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                        SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                        extreme.IdLoadCase = loadCase.Id;
                        extreme.MinValue = min;
                        extreme.Max = max;
                        resultInfo.LoadCaseExtremes.Add(extreme);
                        Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                        Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                    }


                    foreach (RESULTS_BUILDER.SurfaceNodeResultEnvelope lineEnv in results)
                    {
                        // The shared index keeps counting after the node and bar-node families.
                        commaBarNodeIndex++;
                        var element = RevitDocument.GetElement(lineEnv.ElementId);
                        BuiltInCategory cat = (BuiltInCategory)element.Category.Id.IntegerValue;
                        switch (cat)
                        {
                            // Analytical wall and floor categories record the id from
                            // GetElementId. Physical walls, floors and structural foundations
                            // record their own element id. Other categories add no point.
                            case (BuiltInCategory.OST_WallAnalytical):
                            case (BuiltInCategory.OST_FloorAnalytical):
                            case (BuiltInCategory.OST_StructuralFoundation):
                            case BuiltInCategory.OST_FloorsAnalyticalGeometry:
                            case BuiltInCategory.OST_WallsAnalyticalGeometry:
                            case (BuiltInCategory.OST_Floors):
                            case (BuiltInCategory.OST_Walls):
                                {
                                    if (cat == BuiltInCategory.OST_FloorAnalytical || cat == BuiltInCategory.OST_FloorsAnalyticalGeometry || cat == BuiltInCategory.OST_WallAnalytical || cat == BuiltInCategory.OST_WallsAnalyticalGeometry)
                                    {
                                        wallElementIDNumber = (element as AnalyticalModel).GetElementId().IntegerValue;
                                    }
                                    else
                                    {
                                        wallElementIDNumber = element.Id.IntegerValue;
                                    }

                                    SdxPhysicalValue storedVal = new SdxPhysicalValue();
                                    // BOTTOM envelopes store MaxValue and all other types store
                                    // MinValue, the same rule as for bar nodes.
                                    storedVal.Value = resultEnvelopeType == SdxData.EEnvelopeType.I_ENV_BOTTOM ? lineEnv.MaxValue : lineEnv.MinValue;
                                    storedVal.ValueXYZ = new XYZ(0, 0, storedVal.Value); 
                                    storedVal.IdNode = commaBarNodeIndex;
                                    storedVal.IdRevit = 0; 
                                    // Here the envelope coordinates are divided by FeetToMeters to
                                    // get the Revit-space Point, and the SdxNode below takes them
                                    // unchanged. This is the reverse of the bar families, which
                                    // multiply Revit coordinates by FeetToMeters for the node.
                                    XYZ revtXYZ = new XYZ(lineEnv.X / SdxData.FeetToMeters, lineEnv.Y / SdxData.FeetToMeters, lineEnv.Z / SdxData.FeetToMeters);
                                    storedVal.Point = revtXYZ;
                                    resultPhysical.Add(storedVal);

                                    SdxNode newNode = SdxNode.Create(null);
                                    newNode.IdRevit = 0; 
                                    newNode.Id = commaBarNodeIndex;
                                    newNode.IdRobot = 0;
                                    newNode.IdRelative = wallElementIDNumber;
                                    newNode.Set(lineEnv.X, lineEnv.Y, lineEnv.Z);
                                    Add(newNode);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // GET SURFACE PROPERTIES ///////////////////////
            RESULTS_BUILDER.SurfaceResultType convertedSurfaceResultType = ConvertSurfTypeResultsEnvelopeSdxToResBuilder(idPhysical) == RESULTS_BUILDER.SurfaceResultType.None ? RESULTS_BUILDER.SurfaceResultType.None : SdxData.PhysicalToSurfaceResult[SdxData.GetResultFromIdEnvelope(idPhysical)];
            // As with the line-graph type, the converter only gates the branch. The surface type
            // actually queried comes from PhysicalToSurfaceResult under
            // GetResultFromIdEnvelope(idPhysical).
            if (convertedSurfaceResultType != RESULTS_BUILDER.SurfaceResultType.None)
            {
                // Surface-graph numbering is independent of the earlier families and is reset
                // again for each element below.
                commaBarNodeIndex = 0;
                IList<RESULTS_BUILDER.SurfaceResultType> surfSelect = new List<RESULTS_BUILDER.SurfaceResultType>();
                surfSelect.Add(convertedSurfaceResultType);
                IList<RESULTS_BUILDER.SurfaceGraphEnvelope> results = package.GetSurfaceGraphsEnvelopes(package.ElementIds.ToList(), loadCaseIds, surfSelect);
                if (results.Count > 0)
                {
                    resultOk = true;
                    SdxLoadCase loadCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                    // An existing extreme for this load case is kept unchanged, and the range is
                    // computed only on the first visit.
                    if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(loadCase.Id))
                    {

                    }
                    else
                    {
                        double min = 0;
                        double max = 0;
                        Project_Header.GetMinMaxValuesSurfaceEnvelope(convertedSurfaceResultType, resultEnvelopeType, package, idLoadCase, out min, out max);

                        SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                        SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                        extreme.IdLoadCase = loadCase.Id;
                        extreme.MinValue = min;
                        extreme.Max = max;
                        resultInfo.LoadCaseExtremes.Add(extreme);
                        Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                        Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                    }

                    
                    foreach (RESULTS_BUILDER.SurfaceGraphEnvelope lineEnv in results)
                    {
                        // The category switch only updates wallElementIDNumber. Unlike the other
                        // families, every element's points are stored below whatever its category,
                        // and a default category reuses the previous id.
                        var element = RevitDocument.GetElement(lineEnv.ElementId);
                        BuiltInCategory cat = (BuiltInCategory)element.Category.Id.IntegerValue;
                        switch (cat)
                        {
                            // OST_FoundationSlabAnalytical is accepted in this family, and it also
                            // counts as analytical, so its id comes from GetElementId.
                            case (BuiltInCategory.OST_FoundationSlabAnalytical):
                            case (BuiltInCategory.OST_WallAnalytical):
                            case (BuiltInCategory.OST_FloorAnalytical):
                            case (BuiltInCategory.OST_StructuralFoundation):
                            case BuiltInCategory.OST_FloorsAnalyticalGeometry:
                            case BuiltInCategory.OST_WallsAnalyticalGeometry:
                            case (BuiltInCategory.OST_Floors):
                            case (BuiltInCategory.OST_Walls):
                                if (cat == BuiltInCategory.OST_FloorAnalytical || cat == BuiltInCategory.OST_FloorsAnalyticalGeometry || cat == BuiltInCategory.OST_WallAnalytical || cat == BuiltInCategory.OST_FoundationSlabAnalytical || cat == BuiltInCategory.OST_WallsAnalyticalGeometry)
                                {
                                    wallElementIDNumber = (element as AnalyticalModel).GetElementId().IntegerValue;
                                }
                                else
                                {
                                    wallElementIDNumber = element.Id.IntegerValue;
                                }
                                break;
                            default:
                                break;
                        }

                        // IdNode restarts at 1 for each element, so a node index is unique only
                        // together with IdRevit.
                        commaBarNodeIndex = 0;
                        for (Int32 j = 0; j < lineEnv.Points.Count; j++)
                        {
                            commaBarNodeIndex++;
                            SdxPhysicalValue storedVal = new SdxPhysicalValue();
                            // MaxValues and MinValues are read at the same index j as Points, so
                            // the three lists must be the same length. BOTTOM reads the maximum
                            // and the other types read the minimum.
                            storedVal.Value = resultEnvelopeType == SdxData.EEnvelopeType.I_ENV_BOTTOM ? lineEnv.MaxValues[j] : lineEnv.MinValues[j];
                            storedVal.ValueXYZ = new XYZ(0, 0, storedVal.Value);
                            storedVal.IdNode = commaBarNodeIndex;
                            storedVal.IdRevit = wallElementIDNumber;
                            // Each point is divided by FeetToMeters to put it in Revit
                            // coordinates, the same conversion used in the surface-node family.
                            XYZ revtXYZ = new XYZ(lineEnv.Points[j].X / SdxData.FeetToMeters, lineEnv.Points[j].Y / SdxData.FeetToMeters, lineEnv.Points[j].Z / SdxData.FeetToMeters);
                            storedVal.Point = revtXYZ; 
                            resultPhysical.Add(storedVal);
                        }
                    }
                }
            }

            // Data is stored if at least one family returned envelopes. Otherwise the error path
            // runs.
            if (resultOk)
            {
                // The lock guards the shared visualizer dictionary. It is keyed by the folded id,
                // so every idPhysical at or above I_RES_OTHER_BAR uses the same key.
                lock (syncVisualizerComplementaryData)
                {
                    Visualizer_ResultComplementaryData.Add((Int32)resultPhysical.Id, resultPhysical);
                }
            }
            else
            {
                // The message is shown only while the flag is false. This handler sets the flag
                // and never clears it, so later empty downloads stay silent.
                if (!Visualizer_IsShowNoResultMessage)
                {
                    // The message is formatted with the package's AnalysisName. The package is not
                    // null here, because the early return handled the case with no package and no
                    // descriptor.
                    HandleError(String.Format(Resources.PARSER_ERROR_ResultsIdsNullOrEmpty, package.AnalysisName));
                    Visualizer_IsShowNoResultMessage = true;
                }
            }

            // The handler detaches itself on this normal path as well, matching the early return.
            progressCallback.OnCompleting -= Downloader_OnCompleting_ResultComplementary;
        }
        #endregion
    }
}
