/*
 * Handles the completion of a results download for one load case and one physical quantity. It
 * opens the Revit results package, and when only the remote descriptor exists it creates a local
 * package from that descriptor. It maps the requested quantity id to a kind of result and queries
 * the matching data: deformations, line graphs, node, bar-node and surface-node results, or
 * surface and surface-line graphs. Every returned sample becomes an SdxPhysicalValue with a model
 * point, a node number and a Revit element id. Alongside the samples it records per-load-case
 * extremes in Project_Header.Result, widens the measure type's range in Project_Header.Measure,
 * and for some result types registers SdxNode objects through Add. Found data is stored in
 * Visualizer_ResultRegularData under a lock, otherwise an error is reported once, and both returns
 * detach the handler from the progress callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;
using ResultsExplorer.Properties;
using ResultsExplorer.Sdx;

namespace ResultsExplorer.Explorer
{
    public partial class ResultsExplorerClass : AvfClient, IWin32Window, IDisposable
    {
	    /// <summary>
	    /// Event handler attached to progressCallback.OnCompleting. packageName selects the results
	    /// package and idLoadCase the single load case queried. idPhysical is the requested
	    /// quantity: either an SdxData.EPhysical value or a number inside one of the I_RES_OTHER
	    /// ranges. physicalName is used only by the custom bar and surface queries, which look
	    /// results up by name. The handler removes itself from the event before returning, so one
	    /// subscription serves one completion.
	    /// </summary>
	    protected virtual void Downloader_OnCompleting_ResultRegular(DialogProgressCallbackManager.Callback progressCallback, Guid packageName, ElementId idLoadCase = null, int idPhysical = 0, string physicalName = null)
        {
            // Set by any branch that finds data; at the end it decides between publishing the
            // collected samples and reporting that no results exist.
            bool                     isFound                     = false;
            // Collects every sample produced by the branches below; its Id and IdLoadCase are
            // filled in before any branch runs.
            SdxPhysical              physical                    = SdxPhysical.Create();
            // A new access object is created for the current RevitDocument on every call. The
            // package read here is the local one, while the descriptor describes the package on
            // the server side; either of them may be null.
            RemoteResultsAccess      remoteResultsAccess         = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
            ResultsPackage           oResultsPackage             = remoteResultsAccess.GetResultsPackage(packageName); // client result package access
            ResultsPackageDescriptor descriptor                  = remoteResultsAccess.GetResultsPackageDescriptor(packageName); // server 
            IList<MeasurementDescription> measureList            = null;
            ResultsPackageTypes           resultsPackageType     = default(ResultsPackageTypes);

            // Without a local package the remote descriptor is the fallback source. If neither
            // exists nothing can be read, so the handler detaches and returns without setting
            // isFound, and no "no results" error is shown in this case.
            if (oResultsPackage == null)
            {
                if (descriptor == null)
                {
                    progressCallback.OnCompleting -= Downloader_OnCompleting_ResultRegular;
                    return;
                }
                if (descriptor != null)
                {
                    // Creates the local package from the descriptor; the measurement list and the
                    // package type are then taken from the descriptor rather than from the new
                    // package.
                    oResultsPackage    = remoteResultsAccess.CreateResultsPackage(descriptor);
                    measureList        = descriptor.Measurements;
                    resultsPackageType = descriptor.ResultsPackageTypes;
                }
            }
            else
            {
                // A local package already exists, so its own measurement list and package type are
                // used.
                measureList        = oResultsPackage.Measurements;
                resultsPackageType = oResultsPackage.ResultsPackageType;
            }

            // The results-builder queries take lists of load cases; this one-element list limits
            // every query below to the requested case. A null idLoadCase is placed in the list as
            // it is.
            List<ElementId> idLoadCases = new List<ElementId>();
            idLoadCases.Add(idLoadCase);

            // Maps idPhysical onto physical.Id. Values below I_RES_OTHER_NODE are taken as real
            // enum members. Values in [OTHER_NODE, OTHER_BAR) become I_RES_OTHER_NODE, [OTHER_BAR,
            // OTHER_SURF) become I_RES_OTHER_BAR, [OTHER_SURF, OTHER_SCALAR) become
            // I_RES_OTHER_SURF, and anything from OTHER_SCALAR up becomes I_RES_OTHER_SCALAR. The
            // unchanged idPhysical is still used later for converter calls and dictionary keys, so
            // a custom quantity keeps its own number while physical.Id only selects the branch
            // that handles it.
            if (idPhysical < (int)SdxData.EPhysical.I_RES_OTHER_NODE)
                physical.Id = (SdxData.EPhysical)idPhysical;
            else if (idPhysical >= (int)SdxData.EPhysical.I_RES_OTHER_NODE && idPhysical < (int)SdxData.EPhysical.I_RES_OTHER_BAR)
                physical.Id = SdxData.EPhysical.I_RES_OTHER_NODE;
            else if (idPhysical >= (int)SdxData.EPhysical.I_RES_OTHER_BAR && idPhysical < (int)SdxData.EPhysical.I_RES_OTHER_SURF)
                physical.Id = SdxData.EPhysical.I_RES_OTHER_BAR;
            else if (idPhysical >= (int)SdxData.EPhysical.I_RES_OTHER_SURF && idPhysical < (int)SdxData.EPhysical.I_RES_OTHER_SCALAR)
                physical.Id = SdxData.EPhysical.I_RES_OTHER_SURF;
            else
                physical.Id = SdxData.EPhysical.I_RES_OTHER_SCALAR;

            physical.IdLoadCase = idLoadCase;

            // Revit element id attached to samples. It is shared by all branches and loops and is
            // overwritten only when an element passes a category test, so otherwise it keeps its
            // last value; -1 means no element has been matched yet.
            int idElementRevit = -1;
            // Deformation is handled apart from all other quantities: bar and surface
            // displacements are downloaded by dedicated helpers instead of by the per-sample loops
            // further down.
            if (physical.Id == SdxData.EPhysical.I_RES_DEFORMATION)
            {
                #region Defromation
                string[] arrayResDef = new string[] { LinearResultType.LinearResultTypeDisplacementX.ToString(),
                                                        LinearResultType.LinearResultTypeDisplacementY.ToString(),
                                                        LinearResultType.LinearResultTypeDisplacementZ.ToString(),
                };
                // Bar deformation counts as available only when all three bar displacement
                // components (X, Y and Z) are listed with HasResults. A package offering only two
                // of them gives a count of 2, and bar deformations are then skipped.
                IList<MeasurementDescription> measurementDescriptions =
                    measureList.Where(m => m.HasResults == true &&
                          m.ResultType == MeasurementResultType.MeasurementResultTypeBar &&
                          arrayResDef.Contains(m.Name)).ToList();
                bool existBarDeformation = measurementDescriptions.Count == 3;

                arrayResDef = new string[]{SurfaceResultType.SurfaceResultTypeDisplacementX.ToString(),
                                           SurfaceResultType.SurfaceResultTypeDisplacementY.ToString(),
                                           SurfaceResultType.SurfaceResultTypeDisplacementZ.ToString()};
                // The same test is made for the three surface displacement components. Bars and
                // surfaces are decided independently, so a package may supply either, both or
                // neither.
                measurementDescriptions =
                    measureList.Where(m => m.HasResults == true &&
                            m.ResultType == MeasurementResultType.MeasurementResultTypeSurf &&
                            arrayResDef.Contains(m.Name)).ToList();
                bool existSurfDeformation = measurementDescriptions.Count == 3;

                // ok1 and ok2 hold the helpers' own success flags; deformation counts as found if
                // either helper reports success.
                bool ok1 = false;
                bool ok2 = false;
                if (existBarDeformation)
                {
                    // Fills physical with the bar displacement samples for this load case.
                    ok1 = DownloadDeformationBars(oResultsPackage, idLoadCase, physical);
                }
                if (existSurfDeformation)
                {
                    // Fills physical with the surface displacement samples for this load case.
                    ok2 = DownloadDeformationSurfaces(oResultsPackage, idLoadCase, physical);
                }

                isFound = ok1 || ok2;

                if (isFound)
                {
                    // Single throws when Project_Header.LoadCase holds no entry, or more than one,
                    // whose Id equals idLoadCase, so the load case must be registered there before
                    // its results arrive. The same lookup recurs in every section below.
                    SdxLoadCase sdxCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));


                    // creation maximalnych deformacii 

                    if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(sdxCase.Id) == true)
                    {
                    }
                    else
                    {
                        // Extremes are created only the first time this result meets this load
                        // case; a later call for the same pair leaves the stored extreme
                        // untouched. For deformation the minimum stays 0 and the maximum is the
                        // larger of the bar and surface maxima, with a missing kind contributing
                        // 0. For example, maxBars 0.012 and maxSurfs 0.020 give max 0.020.
                        double min = 0;
                        double max = 0;
                        double maxBars = 0;
                        double maxSurfs = 0;
                        if (existBarDeformation)
                            Project_Header.GetMaxDeformationBars(idLoadCase, oResultsPackage, out maxBars);
                        if (existSurfDeformation)
                            Project_Header.GetMaxDeformationSurfaces(idLoadCase, oResultsPackage, out maxSurfs);
                        max = Math.Max(maxBars, maxSurfs);

                        // The new extreme joins the result's per-load-case collection. The measure
                        // type's range is then widened, so Measure keeps the largest maximum and
                        // the smallest minimum seen over all load cases of every result sharing
                        // that measure type.
                        SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                        SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                        extreme.IdLoadCase = sdxCase.Id;
                        extreme.MinValue = min;
                        extreme.Max = max;
                        resultInfo.LoadCaseExtremes.Add(extreme);
                        Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                        Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                    }
                }

                #endregion
            }
            else
            {
                // Graphs are requested in metric units. The positions along bars that they return
                // are compared below with curve lengths multiplied by SdxData.FeetToMeters.
                LineGraphParameters lineGraphParams = new LineGraphParameters(UnitsSystem.Metric);

                // Custom bar result requested by name through physicalName. isFound is set before
                // the query, so this quantity counts as found even when no graphs come back, and
                // no extremes are recorded for it.
                if (physical.Id == SdxData.EPhysical.I_RES_OTHER_BAR)
                {
                    isFound = true;
                    // Queries every element id in the package; the filtering down to bar elements
                    // happens per graph below.
                    IList<LineGraph> lineGraphs = oResultsPackage.GetLineGraphs(oResultsPackage.ElementIds.ToList(), idLoadCases,
                                                                                new List<string>() { physicalName },
                                                                                lineGraphParams);
                    if (lineGraphs.Count > 0)
                    {
                        // countPts numbers the samples of one graph from 1 and is reset after each
                        // graph, so IdNode starts again at 1 for every element.
                        int countPts = 0;
                        foreach (LineGraph one in lineGraphs)
                        {

                            #region IdRevit

                            // Only analytical columns, beams and braces and physical structural
                            // columns, framing and foundations are kept; graphs on any other
                            // category are skipped.
                            Element             element  = RevitDocument.GetElement(one.ElementId);
                            BuiltInCategory     bic      = (BuiltInCategory)element.Category.Id.IntegerValue;
                            BuiltInCategory     bicType  = bic;
                            if (bicType != BuiltInCategory.OST_ColumnAnalytical && bicType != BuiltInCategory.OST_BeamAnalytical &&
                                bicType != BuiltInCategory.OST_BraceAnalytical && bicType != BuiltInCategory.OST_StructuralColumns &&
                                bicType != BuiltInCategory.OST_StructuralFraming && bicType != BuiltInCategory.OST_StructuralFoundation) 
                                    continue;

                            AnalyticalModel analytical = element.GetAnalyticalModel();

                            // An element of an analytical category is itself the AnalyticalModel
                            // and reports the id returned by its GetElementId. A physical element
                            // supplies its analytical model through GetAnalyticalModel and reports
                            // its own id.
                            if (bicType == BuiltInCategory.OST_ColumnAnalytical || bicType == BuiltInCategory.OST_BeamAnalytical ||
                                bicType == BuiltInCategory.OST_BraceAnalytical)
                            {
                                analytical = element as AnalyticalModel;
                                idElementRevit = analytical.GetElementId().IntegerValue;
                            }
                            else
                            {
                                analytical = element.GetAnalyticalModel();
                                idElementRevit = element.Id.IntegerValue;
                            }

                            #endregion

                            // Elements without an analytical model produce no samples.
                            if (analytical != null)
                            {
                                IList<Curve> curves = analytical.GetCurves(AnalyticalCurveType.ActiveCurves);
                                // Only members whose active analytical geometry is a single curve
                                // are sampled; a member split into several curves contributes
                                // nothing.
                                if (curves.Count == 1)
                                {
                                    Curve curve = analytical.GetCurve();
                                    XYZ dot0 = curve.GetEndPoint(0);
                                    XYZ dot = null;
                                    Double lengMemeber = curve.Length;
                                    Double fraction = 0;
                                    // Each graph point holds a position along the member in U and
                                    // the value in V. The position becomes a normalized curve
                                    // parameter by dividing it by the curve length times
                                    // FeetToMeters and clamping the result to [0, 1]. With a
                                    // scaled length of 5, U = 2.5 gives 0.5, U = 5.2 gives 1 and a
                                    // negative U gives 0.
                                    foreach (UV point in one.Points)
                                    {
                                        countPts++;
                                        fraction = point.U / (lengMemeber * SdxData.FeetToMeters);
                                        if (fraction < 0) 
                                            fraction = 0; // este uz som to videl v logu
                                        if (fraction>1) 
                                            fraction=1;

                                    	// Evaluate with normalized set to true maps 0 to the start
                                    	// of the curve and 1 to its end, giving the model point
                                    	// that val.Point receives.
                                    	dot = curve.Evaluate(fraction, true);
                                        Double x = dot.X * SdxData.FeetToMeters;
                                        Double y = dot.Y * SdxData.FeetToMeters;
                                        Double z = dot.Z * SdxData.FeetToMeters;
                                        // For every sample, ValueXYZ carries the value in its Z
                                        // component.
                                        SdxPhysicalValue val = new SdxPhysicalValue();
                                        val.Value = point.V;
                                        val.ValueXYZ = new XYZ(0, 0, point.V);
                                        val.IdNode = countPts;
                                        val.IdRevit = idElementRevit;
                                        XYZ sum = new XYZ(x, y, z);
                                        val.Point = dot;
                                        physical.Add(val);

                                    }

                                }
                            }
                            countPts = 0;
                        }
                    }
                }

                #region Strain
                // Standard bar results. ConvertBarTypeResultsSdxToResBuilder only decides whether
                // idPhysical has a linear result at all. The type actually queried is looked up in
                // SdxData.PhysicalTooLinearResult, so any id the converter accepts must also be
                // present in that dictionary.
                List<LinearResultType> lineResultTypes = new List<LinearResultType>();
                LinearResultType type = ConvertBarTypeResultsSdxToResBuilder(idPhysical) == LinearResultType.LinearResultTypeNull ? LinearResultType.LinearResultTypeNull : SdxData.PhysicalTooLinearResult[(SdxData.EPhysical)idPhysical];
                lineResultTypes.Add(type);
                if (type != LinearResultType.LinearResultTypeNull)
                {
                    // One call returns the graphs of every element in the package, for the single
                    // load case and the single result type.
                    IList<LineGraph> lineGraphs = oResultsPackage.GetLineGraphs(oResultsPackage.ElementIds.ToList(),
                                                                          idLoadCases,
                                                                          lineResultTypes,
                                                                          lineGraphParams);
                    // Unlike the custom bar branch, isFound is set here only when graphs come
                    // back.
                    if (lineGraphs.Count > 0)
                    {
                        isFound = true;

                        #region Max, Min

                        SdxLoadCase sdxCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));

                        // As in the deformation branch, extremes are computed only the first time
                        // for this result and load case; a repeated call keeps the stored values.
                        if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(sdxCase.Id) == true)
                        {
                        }
                        else
                        {
                            double min = 0;
                            double max = 0;
                            // Gives the overall minimum and maximum of the requested type across
                            // the listed load cases. The two adjustments below are also applied to
                            // each sample further down, which keeps the extremes and the drawn
                            // values on the same scale.
                            oResultsPackage.GetLineGraphsExtremes(idLoadCases, lineResultTypes, out min, out max);
                            // Strain types from StrainX through StrainLTRA are scaled by 0.000001,
                            // so a returned 250 becomes 0.00025. The range test relies on those
                            // strain members forming one contiguous block of the enum.
                            if (lineResultTypes[0] >= LinearResultType.LinearResultTypeStrainX &&
                                lineResultTypes[0] <= LinearResultType.LinearResultTypeStrainLTRA)
                            {
                                min = min * 0.000001;
                                max = max * 0.000001;
                            }

                            // For the tensile reduction shown as I_LTD_REDUCTION_PERCENTAGE, each
                            // value v becomes (1 - v) * 100. Because that mapping reverses the
                            // order, the old minimum produces the new maximum and the bounds are
                            // swapped: min 0.2 and max 0.9 become min 10 and max 80.
                            if (lineResultTypes[0] == LinearResultType.LinearResultTypeReductionTensile &&
                                    physical.Id == SdxData.EPhysical.I_LTD_REDUCTION_PERCENTAGE)
                            {
                                double maxReduced = (1 - min)*100;
                                min = (1 - max)*100;
                                max = maxReduced;
                            }

                            SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                            SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                            extreme.IdLoadCase = sdxCase.Id;
                            extreme.MinValue = min;
                            extreme.Max = max;
                            resultInfo.LoadCaseExtremes.Add(extreme);
                            Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                            Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                        }
                        #endregion

                        #region IdRevit

                        // Collects the samples of the standard bar result. Besides bar members,
                        // this loop also accepts boundary conditions, which the custom-result loop
                        // above does not.
                        int countPts = 0;
                        foreach (LineGraph one in lineGraphs)
                        {

                            #region IdRevit

                            Element             element = RevitDocument.GetElement(one.ElementId);
                            BuiltInCategory     bic = (BuiltInCategory)element.Category.Id.IntegerValue;
                            BuiltInCategory     bicType = bic;
                            if (bicType != BuiltInCategory.OST_ColumnAnalytical && bicType != BuiltInCategory.OST_BeamAnalytical && 
                                bicType != BuiltInCategory.OST_BraceAnalytical && bicType != BuiltInCategory.OST_StructuralColumns &&
                                bicType != BuiltInCategory.OST_StructuralFraming && bicType != BuiltInCategory.OST_StructuralFoundation &&
                                bicType != BuiltInCategory.OST_BoundaryConditions) 
                                    continue;

                            // Only line boundary conditions are sampled, and they are sampled
                            // along the boundary's own curve. Their samples take the host
                            // element's id and keep their values unconverted, without the strain
                            // or reduction conversions applied to members. The counter is then
                            // reset and the loop moves on, so the member code below never sees a
                            // boundary.
                            if (bicType == BuiltInCategory.OST_BoundaryConditions)
                            {
                                BoundaryConditions boundary = element as BoundaryConditions;
                                if (boundary.GetBoundaryConditionsType() != BoundaryConditionsType.Line)
                                    continue;

                                Curve curve = boundary.GetCurve();
                                XYZ dot = null;
                                Double lengMemeber = curve.Length;
                                Double fraction = 0;
                                foreach (UV point in one.Points)
                                {
                                    countPts++;
                                    // Same normalization and clamping as for members: U is divided
                                    // by the curve length times FeetToMeters and limited to [0,
                                    // 1].
                                    fraction = point.U / (lengMemeber * SdxData.FeetToMeters);
                                    if (fraction < 0)
                                        fraction = 0;
                                    if (fraction > 1)
                                        fraction = 1;

                                    dot = curve.Evaluate(fraction, true);
                                    SdxPhysicalValue val = new SdxPhysicalValue();
                                    val.ValueXYZ = new XYZ(0, 0, point.V);
                                    val.Value = point.V;
                                    val.IdNode = countPts;
                                    val.IdRevit = boundary.HostElement.Id.IntegerValue;
                                    val.Point = dot;
                                    physical.Add(val);
                                }
                                countPts = 0;
                                continue;
                            }

                            // Resolves the analytical model and the reported id the same way as in
                            // the custom-result loop.
                            AnalyticalModel             analytical = null;
                            if (bicType == BuiltInCategory.OST_ColumnAnalytical || bicType == BuiltInCategory.OST_BeamAnalytical ||
                                bicType == BuiltInCategory.OST_BraceAnalytical)
                            {
                                analytical = element as AnalyticalModel;
                                idElementRevit = analytical.GetElementId().IntegerValue;
                            }
                            else
                            {
                                analytical = element.GetAnalyticalModel();
                                idElementRevit = element.Id.IntegerValue;
                            }

                            #endregion

                            if (analytical != null)
                            {
                                // Single-curve members only, as above.
                                IList<Curve> curves = analytical.GetCurves(AnalyticalCurveType.ActiveCurves);
                                if (curves.Count == 1)
                                {
                                    Curve curve = analytical.GetCurve();
                                    XYZ dot = null;
                                    Double lengMemeber = curve.Length;
                                    Double fraction = 0;
                                    foreach (UV point in one.Points)
                                    {
                                        countPts++;
                                        fraction = point.U / (lengMemeber * SdxData.FeetToMeters);
                                        if (fraction < 0)
                                            fraction = 0; // este uz som to videl v logu
                                        if (fraction > 1)
                                            fraction = 1;

                                        dot = curve.Evaluate(fraction, true);
                                        Double x = dot.X * SdxData.FeetToMeters;
                                        Double y = dot.Y * SdxData.FeetToMeters;
                                        Double z = dot.Z * SdxData.FeetToMeters;
                                        SdxPhysicalValue val = new SdxPhysicalValue();
                                        // Each sample gets the same conversion as the extremes.
                                        // Strain values are multiplied by 0.000001, reduction
                                        // values become (1 - v) * 100 (v = 0.75 gives 25), and
                                        // other types are left unchanged.
                                        if (lineResultTypes[0] >= LinearResultType.LinearResultTypeStrainX &&
                                            lineResultTypes[0] <= LinearResultType.LinearResultTypeStrainLTRA)
                                            val.Value = point.V * 0.000001;
                                        else
                                        {
                                            if (lineResultTypes[0] == LinearResultType.LinearResultTypeReductionTensile &&
                                    physical.Id == SdxData.EPhysical.I_LTD_REDUCTION_PERCENTAGE)
                                            {
                                                val.Value = (1-point.V)*100;
                                            }else
                                                val.Value = point.V;
                                        }


                                        // ValueXYZ keeps the unconverted value even when Value was
                                        // scaled or turned into a percentage.
                                        val.ValueXYZ = new XYZ(0, 0, point.V);
                                        val.IdNode = countPts;
                                        val.IdRevit = idElementRevit;
                                        val.Point = dot;
                                        physical.Add(val);
                                    }

                                }
                            }
                            countPts = 0;
                        }

                        #endregion
                    }
                }
                #endregion

                #region Internal forces

                // Numbers the nodes created from results. It is shared by the node, bar-node and
                // surface-node sections without a reset, so their IdNode numbers form one running
                // sequence; the surface graph sections reset it.
                int countPoints = 0;

                // Node results such as reactions and nodal displacements apply only when the
                // converter maps idPhysical to a NodeResultType.
                NodeResultType nodeType = ConvertNodeTypeResultsSdxToResBuilder(idPhysical);
                if (nodeType != NodeResultType.NodeResultTypeNull)
                {
                    IList<NodeResult> nodes = oResultsPackage.GetNodeResults(oResultsPackage.ElementIds.ToList(),
                                                                          idLoadCases,
                                                                          nodeType);

                    if (nodes.Count > 0)
                    {
                        isFound = true;


                        #region Create Max and Min from data

                        // Extremes are created once per result and load case.
                        // GetNodeResultsExtremes returns a vector minimum and maximum, and the
                        // switch picks the component that matches the quantity. X serves FX, MX,
                        // UX and RX; Y serves the Y group; Z serves the Z group and
                        // I_LTD_REACTIONS_POINT.
                        SdxLoadCase sdxCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                        if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(sdxCase.Id) == true)
                        {
                        }
                        else
                        {

                            XYZ                 min                 = new XYZ();
                            XYZ                 max                 = new XYZ();
                            oResultsPackage.GetNodeResultsExtremes(idLoadCases, nodeType, out min, out max);


                            SdxResultInfo       resultInfo          = Project_Header.Result[idPhysical];
                            SdxExtreme          extreme             = SdxExtreme.Create(resultInfo);
                            extreme.IdLoadCase = sdxCase.Id;

                            switch (physical.Id)
                            {
                                case SdxData.EPhysical.I_EVT_REACTION_FX:
                                case SdxData.EPhysical.I_EVT_REACTION_MX:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX:
                                    extreme.MinValue = min.X;
                                    extreme.Max = max.X;
                                    break;
                                case SdxData.EPhysical.I_EVT_REACTION_FY:
                                case SdxData.EPhysical.I_EVT_REACTION_MY:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY:
                                    extreme.MinValue = min.Y;
                                    extreme.Max = max.Y;
                                    break;
                                case SdxData.EPhysical.I_EVT_REACTION_FZ:
                                case SdxData.EPhysical.I_EVT_REACTION_MZ:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ:
                                case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ:
                                case SdxData.EPhysical.I_LTD_REACTIONS_POINT:
                                    extreme.MinValue = min.Z;
                                    extreme.Max = max.Z;
                                    break;
                            }
                            // The chosen component pair is also what widens the measure type's
                            // range.
                            resultInfo.LoadCaseExtremes.Add(extreme);
                            Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, extreme.Max);
                            Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, extreme.MinValue);
                        }

                        #endregion
                        // Only boundary conditions and structural foundations produce samples;
                        // results on any other element are ignored.
                        foreach (NodeResult one in nodes)
                        {
                            Element element = RevitDocument.GetElement(one.ElementId);
                            if (element is BoundaryConditions)
                            {
                                // Each boundary condition takes the next node number, which serves
                                // both as the sample's IdNode and as the Id of the SdxNode created
                                // for it.
                                countPoints++;

                                #region Create Nodes for physical quantities
                                // IdRelative links the node to the id obtained from the host
                                // through GetElementId, and it stays 0 for a boundary without a
                                // host. The sample itself carries IdRevit 0, so node samples are
                                // identified by node number rather than by element id.
                                int idRevitElement = 0;
                                BoundaryConditions bc = element as BoundaryConditions;
                                // The boundary point is copied as Revit gives it. val.Point keeps
                                // it unchanged, while the node receives it multiplied by
                                // FeetToMeters.
                                XYZ dot = new XYZ(bc.Point.X, bc.Point.Y, bc.Point.Z);
                                if (bc.HostElement != null)
                                {
                                    idRevitElement = bc.HostElement.GetElementId().IntegerValue;
                                }
                                SdxPhysicalValue val = new SdxPhysicalValue();
                                switch (physical.Id)
                                {
                                    case SdxData.EPhysical.I_EVT_REACTION_FX:
                                    case SdxData.EPhysical.I_EVT_REACTION_MX:
                                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX:
                                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX:
                                        val.Value = one.Value.X;
                                        break;
                                    case SdxData.EPhysical.I_EVT_REACTION_FY:
                                    case SdxData.EPhysical.I_EVT_REACTION_MY:
                                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY:
                                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY:
                                        val.Value = one.Value.Y;
                                        break;
                                    case SdxData.EPhysical.I_EVT_REACTION_FZ:
                                    case SdxData.EPhysical.I_EVT_REACTION_MZ:
                                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ:
                                    case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ:
                                    case SdxData.EPhysical.I_LTD_REACTIONS_POINT:
                                        val.Value = one.Value.Z;
                                        break;
                                }
                                val.Point = dot;
                                val.IdNode = countPoints;
                                val.IdRevit = 0;
                                physical.Add(val);
                                SdxNode node = SdxNode.Create(null);
                                node.IdRevit = 0;
                                node.Id = countPoints;
                                node.IdRobot = 0;
                                node.IdRelative = idRevitElement;
                                node.Set(dot.X * SdxData.FeetToMeters, dot.Y * SdxData.FeetToMeters, dot.Z * SdxData.FeetToMeters);
                                Add(node);

                                #endregion
                            }
                            else
                            {
                                // A foundation consumes a node number even when its analytical
                                // model is not a single point; in that case no sample or node is
                                // created and that number is left unused.
                                BuiltInCategory bic = (BuiltInCategory)element.Category.Id.IntegerValue;
                                if (bic == BuiltInCategory.OST_StructuralFoundation)
                                {
                                    countPoints++;
                                    AnalyticalModel am = element.GetAnalyticalModel();
                                    // Only single-point foundations are sampled, at their
                                    // analytical point, and the node's IdRelative is the
                                    // foundation's own element id.
                                    if (am.IsSinglePoint())
                                    {
                                        XYZ dot = am.GetPoint();
                                        SdxPhysicalValue val = new SdxPhysicalValue();
                                        switch (physical.Id)
                                        {
                                            case SdxData.EPhysical.I_EVT_REACTION_FX:
                                            case SdxData.EPhysical.I_EVT_REACTION_MX:
                                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX:
                                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX:
                                                val.Value = one.Value.X;
                                                break;
                                            case SdxData.EPhysical.I_EVT_REACTION_FY:
                                            case SdxData.EPhysical.I_EVT_REACTION_MY:
                                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY:
                                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY:
                                                val.Value = one.Value.Y;
                                                break;
                                            case SdxData.EPhysical.I_EVT_REACTION_FZ:
                                            case SdxData.EPhysical.I_EVT_REACTION_MZ:
                                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ:
                                            case SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ:
                                            case SdxData.EPhysical.I_LTD_REACTIONS_POINT:
                                                val.Value = one.Value.Z;
                                                break;
                                        }
                                        val.Point = dot;
                                        val.IdNode = countPoints;
                                        val.IdRevit = 0;
                                        physical.Add(val);
                                        SdxNode node = SdxNode.Create(null);
                                        node.IdRevit = 0;
                                        node.Id = countPoints;
                                        node.IdRobot = 0;
                                        node.IdRelative = one.ElementId.IntegerValue;
                                        node.Set(dot.X * SdxData.FeetToMeters, dot.Y * SdxData.FeetToMeters, dot.Z * SdxData.FeetToMeters);
                                        Add(node);
                                    }
                                }

                            }
                        }
                    }
                }
                #endregion


                #region Bar Node results

                // Bar node results reuse the type variable with the bar-node converter,
                // independently of the bar graph result handled above.
                type = ConvertBarNodeTypeResultsSdxToResBuilder(idPhysical);
                if (type != LinearResultType.LinearResultTypeNull)
                {
                    IList<BarNodeResult> barNodeResults = oResultsPackage.GetBarNodeResults(oResultsPackage.ElementIds.ToList(),
                                                                          idLoadCases,
                                                                          new List<LinearResultType>() { type });

                    // Unlike the earlier sections, extremes here are merged.
                    // GetMinMaxValuesBarsNode computes them, and if this result and load case
                    // already have an extreme, its bounds are widened (a stored max of 5 and a new
                    // max of 7 give 7). Otherwise a new extreme is added and the measure range
                    // widened. Widening an existing entry leaves Project_Header.Measure untouched.
                    if (barNodeResults.Count > 0)
                    {
                        int countPts = 0;
                        isFound = true;

                        //Get Max & Min
                        #region Create Max, Min
                        double min=0;double max=0;
                        Project_Header.GetMinMaxValuesBarsNode(type, oResultsPackage, idLoadCase, out min, out max);
                        SdxLoadCase sdxCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                        if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(sdxCase.Id) == true)
                        {
                            SdxExtreme extremes = Project_Header.Result[idPhysical].LoadCaseExtremes[sdxCase.Id];
                            extremes.Max      = Math.Max(extremes.Max, max);
                            extremes.MinValue = Math.Min(extremes.MinValue, min);
                        }
                        else
                        {
                            SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                            SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                            extreme.IdLoadCase = sdxCase.Id;
                            extreme.MinValue = min;
                            extreme.Max = max;
                            resultInfo.LoadCaseExtremes.Add(extreme);
                            Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                            Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);

                        }
                        #endregion

                        foreach (BarNodeResult one in barNodeResults)
                        {
                            // countPts becomes 1 here and is reset to 0 at the end of every pass,
                            // so samples of types other than T12D always get IdNode 1 and are told
                            // apart by IdRevit.
                            countPts++;
                            Element element = RevitDocument.GetElement(one.ElementId);
                            BuiltInCategory bic = (BuiltInCategory)element.Category.Id.IntegerValue;
                            BuiltInCategory bicType = bic;
                            // Results on elements outside the bar categories are skipped without
                            // consuming a node number, because countPoints is incremented only
                            // after this check.
                            if (bicType != BuiltInCategory.OST_ColumnAnalytical && bicType != BuiltInCategory.OST_BeamAnalytical && 
                                bicType != BuiltInCategory.OST_BraceAnalytical && bicType != BuiltInCategory.OST_StructuralColumns &&
                                bicType != BuiltInCategory.OST_StructuralFraming && bicType != BuiltInCategory.OST_StructuralFoundation) 
                            {
                                countPts = 0;
                                continue;
                            }
                        	countPoints++;
                            AnalyticalModel analytical = null;
                            if (bicType == BuiltInCategory.OST_ColumnAnalytical || bicType == BuiltInCategory.OST_BeamAnalytical ||
                                bicType == BuiltInCategory.OST_BraceAnalytical)
                            {
                                analytical = element as AnalyticalModel;
                                idElementRevit = analytical.GetElementId().IntegerValue;
                            }
                            else
                            {
                                analytical = element.GetAnalyticalModel();
                                idElementRevit = element.Id.IntegerValue;
                            }

                            if (analytical != null)
                            {
                                IList<Curve> curves = analytical.GetCurves(AnalyticalCurveType.ActiveCurves);
                                if (curves.Count == 1)
                                {
                                    Curve curve = analytical.GetCurve();
                                    XYZ dot0 = curve.GetEndPoint(0);
                                    XYZ dot = null;
                                    Double lengMemeber = curve.Length;
                                    Double fraction = 0;
                                    // one.X is the result's position along the member, normalized
                                    // and clamped exactly like line-graph U values before the
                                    // curve is evaluated.
                                    fraction = one.X / (lengMemeber * SdxData.FeetToMeters);
                                    if (fraction < 0) fraction = 0;
                                    if (fraction > 1) fraction = 1;

                                    dot = curve.Evaluate(fraction, true);

                                    SdxPhysicalValue val = new SdxPhysicalValue();
                                    val.Value = one.Value;
                                    val.ValueXYZ = new XYZ(0, 0, one.Value);

                                    // For LinearResultTypeInternalMomentT12D each result becomes
                                    // its own numbered node: the sample gets countPoints as IdNode
                                    // and IdRevit 0. An SdxNode with that Id, the member's id as
                                    // IdRelative and the point multiplied by FeetToMeters is then
                                    // added. Other types stay attached to the member through
                                    // IdRevit.
                                    if (type == LinearResultType.LinearResultTypeInternalMomentT12D)
                                    {
                                        val.IdNode     = countPoints;
                                        val.IdRevit    = 0;
                                    }
                                    else
                                    {
                                        val.IdNode     = countPts;
                                        val.IdRevit    = idElementRevit;
                                    }
                                    val.Point = dot;
                                    physical.Add(val);

                                    if (type == LinearResultType.LinearResultTypeInternalMomentT12D)
                                    {
                                        SdxNode node = SdxNode.Create(null);
                                        node.IdRevit = 0;
                                        node.Id = countPoints;
                                        node.IdRobot = 0;
                                        node.IdRelative = idElementRevit;
                                        node.Set(dot.X * SdxData.FeetToMeters, dot.Y * SdxData.FeetToMeters, dot.Z * SdxData.FeetToMeters);
                                        Add(node);
                                    }
                                }
                            }
                            countPts = 0;
                        }
                    }
                }
                #endregion

                #region Surface Node results

                // Surface node results, selected through the surface-node converter.
                SurfaceResultType surfType = ConvertSurfNodeTypeResultsSdxToResBuilder(idPhysical);
                if (surfType != SurfaceResultType.SurfaceResultTypeNull)
                {
                    IList<SurfaceNodeResult> surfaceNodeResults = 
                        oResultsPackage.GetSurfaceNodeResults(oResultsPackage.ElementIds.ToList(),
                                                              idLoadCases,
                                                              new List<SurfaceResultType>(){surfType});
                    if (surfaceNodeResults.Count > 0)
                    {
                        int countPoints1 = 0;
                        isFound = true;

                        // Get Max & Min
                        #region Create Max, Min

                        double min = 0; double max = 0;
                        // Extremes are merged as for bar node results. An existing entry for this
                        // result and load case is widened; otherwise a new one is added and the
                        // measure range is widened with it.
                        Project_Header.GetMinMaxValuesSurfsNode(surfType, oResultsPackage, idLoadCase, out min, out max);


                        // check maxima
                        SdxLoadCase sdxCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                        if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(sdxCase.Id) == true)
                        {
                            // vloz maximum
                            SdxExtreme extremes = Project_Header.Result[idPhysical].LoadCaseExtremes[sdxCase.Id];
                            extremes.Max      = Math.Max(extremes.Max, max);
                            extremes.MinValue = Math.Min(extremes.MinValue, min);
                        }
                        else
                        {
                            SdxResultInfo       resultInfo  = Project_Header.Result[idPhysical];
                            SdxExtreme          extreme     = SdxExtreme.Create(resultInfo);
                            extreme.IdLoadCase = sdxCase.Id;
                            extreme.MinValue = min;
                            extreme.Max = max;
                            resultInfo.LoadCaseExtremes.Add(extreme);
                            Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                            Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                        }
                        #endregion


                        // Both counters advance before the category check, so an element that is
                        // skipped still uses up a node number.
                        foreach (SurfaceNodeResult one in surfaceNodeResults)
                        {
                            countPoints++;
                            countPoints1++;

                            #region Check Relative
                            Element                 element = RevitDocument.GetElement(one.ElementId);
                            BuiltInCategory         bic     = (BuiltInCategory)element.Category.Id.IntegerValue;
                            BuiltInCategory         bicType = bic;
                            // Accepted categories are analytical and physical floors, walls and
                            // foundation slabs, plus structural foundations.
                            if (bicType != BuiltInCategory.OST_FoundationSlabAnalytical && bicType != BuiltInCategory.OST_FloorAnalytical &&
                                bicType != BuiltInCategory.OST_WallAnalytical && bicType != BuiltInCategory.OST_StructuralFoundation &&
                                bicType != BuiltInCategory.OST_FloorsAnalyticalGeometry && bicType != BuiltInCategory.OST_WallsAnalyticalGeometry &&
                                bicType != BuiltInCategory.OST_Floors && bicType != BuiltInCategory.OST_Walls) 
                                    continue;

                            // Analytical surface categories report the id given by the
                            // AnalyticalModel's GetElementId, and physical ones report their own
                            // id. In this section idElementRevit only feeds the node's IdRelative,
                            // since the sample's IdRevit is 0.
                            if (bicType == BuiltInCategory.OST_WallAnalytical || 
                                bicType == BuiltInCategory.OST_FloorsAnalyticalGeometry ||
                                bicType == BuiltInCategory.OST_FloorAnalytical ||
                                bicType == BuiltInCategory.OST_FoundationSlabAnalytical ||
                                bicType == BuiltInCategory.OST_WallsAnalyticalGeometry)
                            {
                                idElementRevit = (element as AnalyticalModel).GetElementId().IntegerValue;
                            }
                            else
                            {
                                idElementRevit = element.Id.IntegerValue;
                            }

                            #endregion

                            SdxPhysicalValue val = new SdxPhysicalValue();

                            val.Value      = one.Value;
                            val.ValueXYZ   = new XYZ(0, 0, one.Value);
                            val.IdNode     = countPoints;
                            val.IdRevit    = 0;
                            // val.Point gets the result coordinates divided by FeetToMeters. This
                            // matches the other sections, where val.Point holds Revit-space points
                            // and nodes hold them multiplied by FeetToMeters. The node below takes
                            // the result coordinates unchanged.
                            XYZ sum = new XYZ(one.X / SdxData.FeetToMeters, one.Y / SdxData.FeetToMeters, one.Z / SdxData.FeetToMeters);
                            val.Point = sum;
                            physical.Add(val);

                            // Only SurfaceResultTypeInternalForceNXXYY creates SdxNode objects
                            // from surface node results.
                            if (surfType == SurfaceResultType.SurfaceResultTypeInternalForceNXXYY)
                            {
                                SdxNode node = SdxNode.Create(null);
                                node.IdRevit = 0;
                                node.Id = countPoints;
                                node.IdRobot = 0;
                                node.IdRelative = idElementRevit;
                                node.Set(one.X, one.Y, one.Z);
                                Add(node);
                            }
                        }
                    }
                }
                #endregion


                // Custom surface result requested by name, with no extremes recorded. For every
                // other quantity the standard surface graph path is tried, and when that has no
                // type, the surface line graph path.
                if (physical.Id == SdxData.EPhysical.I_RES_OTHER_SURF)
                {
                    IList<SurfaceGraph> surfGraphs = oResultsPackage.GetSurfaceGraphs(oResultsPackage.ElementIds.ToList(),
                                                                               idLoadCases,
                                                                               new List<string>() { physicalName },
                                                                               new SurfaceGraphParameters(UnitsSystem.Metric));


                    if (surfGraphs.Count > 0)
                    {
                        isFound = true;
                        countPoints = 0;

                        foreach (SurfaceGraph one in surfGraphs)
                        {

                            #region IdRevit

                            // idElementRevit is updated only for surface categories. A graph on
                            // any other element keeps the id left from earlier processing and is
                            // not skipped.
                            Element         element = RevitDocument.GetElement(one.ElementId);
                            BuiltInCategory bic = (BuiltInCategory)element.Category.Id.IntegerValue;
                            BuiltInCategory bicType = bic;
                            if (bicType == BuiltInCategory.OST_FoundationSlabAnalytical || bicType == BuiltInCategory.OST_FloorAnalytical ||
                                bicType == BuiltInCategory.OST_WallAnalytical || bicType == BuiltInCategory.OST_StructuralFoundation ||
                                bicType == BuiltInCategory.OST_FloorsAnalyticalGeometry || bicType == BuiltInCategory.OST_WallsAnalyticalGeometry ||
                                bicType == BuiltInCategory.OST_Floors || bicType == BuiltInCategory.OST_Walls) 
                            {
                                if (bicType == BuiltInCategory.OST_WallAnalytical || 
                                    bicType == BuiltInCategory.OST_FloorsAnalyticalGeometry ||
                                    bicType == BuiltInCategory.OST_FloorAnalytical ||
                                    bicType == BuiltInCategory.OST_FoundationSlabAnalytical ||
                                    bicType == BuiltInCategory.OST_WallsAnalyticalGeometry)
                                {
                                    idElementRevit = (element as AnalyticalModel).GetElementId().IntegerValue;
                                }
                                else
                                {
                                    idElementRevit = element.Id.IntegerValue;
                                }
                            }

                            #endregion

                            // Copies the graph's local X axis into the local coordinate system of
                            // the matching entry in Project_Header.Element, which must hold an
                            // entry for idElementRevit.
                            Project_Header.Element[idElementRevit].Lcs.BasisX.X = one.LocalCoordinateSystem.BasisX.X;
                            Project_Header.Element[idElementRevit].Lcs.BasisX.Y = one.LocalCoordinateSystem.BasisX.Y;
                            Project_Header.Element[idElementRevit].Lcs.BasisX.Z = one.LocalCoordinateSystem.BasisX.Z;


                            // Sample numbers restart at 1 for each graph, and points are divided
                            // by FeetToMeters for val.Point, as in the surface node section.
                            countPoints = 0;
                            for(int i=0; i<one.Points.Count; i++)
                            {
                                countPoints++;
                                SdxPhysicalValue val = new SdxPhysicalValue();
                                val.Value = one.Values[i];
                                val.ValueXYZ = new XYZ(0, 0, one.Values[i]);
                                val.IdNode = countPoints;
                                val.IdRevit = idElementRevit;
                                XYZ dot = new XYZ(one.Points[i].X / SdxData.FeetToMeters, one.Points[i].Y / SdxData.FeetToMeters, one.Points[i].Z / SdxData.FeetToMeters);
                                val.Point = dot;
                                physical.Add(val);
                            }
                        }
                    }
                }
                else
                {
                    #region Surface Graphs
                    // As for bar graphs, the converter only gates the request; the actual type
                    // comes from SdxData.PhysicalToSurfaceResult.
                    SurfaceResultType surfaceType = ConvertSurfTypeResultsSdxToResBuilder(idPhysical) == SurfaceResultType.SurfaceResultTypeNull ? SurfaceResultType.SurfaceResultTypeNull : SdxData.PhysicalToSurfaceResult[(SdxData.EPhysical)idPhysical];
                    if (surfaceType != SurfaceResultType.SurfaceResultTypeNull)
                    {
                        countPoints = 0;

                        IList<SurfaceGraph> surfGraphs = oResultsPackage.GetSurfaceGraphs(oResultsPackage.ElementIds.ToList(),
                                                                                   idLoadCases,
                                                                                   new List<SurfaceResultType>() { surfaceType },
                                                                                   new SurfaceGraphParameters(UnitsSystem.Metric));


                        if (surfGraphs.Count > 0)
                        {
                            isFound = true;

                            #region Create Max and Min

                            SdxLoadCase sdxCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                            if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(sdxCase.Id) == true)
                            {
                            }
                            else
                            {
                                double min = 0;
                                double max = 0;
                                // Extremes are created once per result and load case. Surface
                                // strains from StrainX to StrainXY are scaled by 0.000001 in both
                                // the extremes and the samples, so a stored 300 becomes 0.0003.
                                oResultsPackage.GetSurfaceGraphsExtremes(idLoadCases, new List<SurfaceResultType>() { surfaceType }, out min, out max);
                                if (surfaceType >= SurfaceResultType.SurfaceResultTypeStrainX &&
                                    surfaceType <= SurfaceResultType.SurfaceResultTypeStrainXY) 
                                {
                                    min = min*0.000001; 
                                    max = max*0.000001;
                                }
                                SdxResultInfo resultInfo = Project_Header.Result[idPhysical];
                                SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                                extreme.IdLoadCase = sdxCase.Id;
                                extreme.MinValue = min;
                                extreme.Max = max;
                                resultInfo.LoadCaseExtremes.Add(extreme);
                                Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                                Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                            }
                            #endregion

                            foreach (SurfaceGraph one in surfGraphs)
                            {

                                #region IdRevit

                                // Category handling and the copy of the local axis match the
                                // custom surface branch.
                                Element replyElement = RevitDocument.GetElement(one.ElementId);
                                BuiltInCategory bic = (BuiltInCategory)replyElement.Category.Id.IntegerValue;
                                BuiltInCategory bicType = bic;
                                if (bicType == BuiltInCategory.OST_FoundationSlabAnalytical || bicType == BuiltInCategory.OST_FloorAnalytical || 
                                    bicType == BuiltInCategory.OST_WallAnalytical || bicType == BuiltInCategory.OST_StructuralFoundation || 
                                    bicType == BuiltInCategory.OST_FloorsAnalyticalGeometry || bicType == BuiltInCategory.OST_WallsAnalyticalGeometry ||
                                    bicType == BuiltInCategory.OST_Floors || bicType == BuiltInCategory.OST_Walls) 
                                {
                                    if (bicType == BuiltInCategory.OST_WallAnalytical ||
                                        bicType == BuiltInCategory.OST_FloorsAnalyticalGeometry ||
                                        bicType == BuiltInCategory.OST_FloorAnalytical ||
                                        bicType == BuiltInCategory.OST_FoundationSlabAnalytical ||
                                        bicType == BuiltInCategory.OST_WallsAnalyticalGeometry)
                                    {
                                        idElementRevit = (replyElement as AnalyticalModel).GetElementId().IntegerValue;
                                    }
                                    else
                                    {
                                        idElementRevit = replyElement.Id.IntegerValue;
                                    }
                                }

                                #endregion

                                Project_Header.Element[idElementRevit].Lcs.BasisX.X = one.LocalCoordinateSystem.BasisX.X;
                                Project_Header.Element[idElementRevit].Lcs.BasisX.Y = one.LocalCoordinateSystem.BasisX.Y;
                                Project_Header.Element[idElementRevit].Lcs.BasisX.Z = one.LocalCoordinateSystem.BasisX.Z;

                                countPoints = 0;
                                for (int i = 0; i < one.Points.Count; i++)
                                {
                                    countPoints++;
                                    SdxPhysicalValue val = new SdxPhysicalValue();
                                    // Value is scaled for strains, while ValueXYZ keeps the raw
                                    // value.
                                    if (surfaceType >= SurfaceResultType.SurfaceResultTypeStrainX &&
                                        surfaceType <= SurfaceResultType.SurfaceResultTypeStrainXY)
                                        val.Value = one.Values[i] * 0.000001;
                                    else
                                        val.Value = one.Values[i];
                                    val.ValueXYZ = new XYZ(0, 0, one.Values[i]);
                                    val.IdNode = countPoints;
                                    val.IdRevit = idElementRevit;
                                    XYZ dot = new XYZ(one.Points[i].X / SdxData.FeetToMeters, one.Points[i].Y / SdxData.FeetToMeters, one.Points[i].Z / SdxData.FeetToMeters);
                                    val.Point = dot;
                                    physical.Add(val);
                                }
                            }
                        }
                    }
                    else
                    {
                        #region Line Surface Graphs
                        // Reached only when idPhysical maps to no surface graph type; surface line
                        // graphs are then tried through their own converter.
                        SurfaceResultType lineSurfaceType = ConvertLineSurfTypeResultsSdxToResBuilder(idPhysical);
                        if (lineSurfaceType != SurfaceResultType.SurfaceResultTypeNull)
                        {
                            IList<SurfaceLineGraph> surfLineGraphs = null;
                            // If the query fails, its stack trace is shown to the user and the
                            // handler continues with surfLineGraphs still null, which the test
                            // below treats as no data.
                            try
                            {
                                surfLineGraphs = oResultsPackage.GetSurfaceLineGraphs(oResultsPackage.ElementIds.ToList(),
                                                                                   idLoadCases,
                                                                                   new List<SurfaceResultType>() { lineSurfaceType });
                            }
                            catch (Exception ax)
                            {
                                MessageBox.Show(ax.StackTrace.ToString());
                            }

                            if (surfLineGraphs != null && surfLineGraphs.Count > 0)
                            {
                                isFound = true;
                                #region  Create Min, Max
                                SdxLoadCase sdxCase = Project_Header.LoadCase.Single(s => s.Id.Equals(idLoadCase));
                                // When an extreme already exists, only
                                // SurfaceResultTypeTextCrackWidth merges the new bounds into it;
                                // other line types keep the stored extreme. Otherwise a new
                                // extreme is created and the measure range widened, as in the
                                // other sections.
                                if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(sdxCase.Id) == true)
                                {
                                    if (lineSurfaceType == SurfaceResultType.SurfaceResultTypeTextCrackWidth)
                                    {
                                        double min = 0;
                                        double max = 0;
                                        oResultsPackage.GetSurfaceLineGraphsExtremes(idLoadCases, new List<SurfaceResultType>() { lineSurfaceType }, out min, out max);
                                        SdxExtreme extreme = Project_Header.Result[idPhysical].LoadCaseExtremes[sdxCase.Id];
                                        extreme.Max = Math.Max(max, extreme.Max);
                                        extreme.MinValue = Math.Min(min, extreme.MinValue);
                                    }
                                }
                                else
                                {
                                    double min = 0;
                                    double max = 0;
                                    oResultsPackage.GetSurfaceLineGraphsExtremes(idLoadCases, new List<SurfaceResultType>() { lineSurfaceType }, out min, out max);
                                    SdxResultInfo resultInfo =  Project_Header.Result[idPhysical];
                                    SdxExtreme extreme = SdxExtreme.Create(resultInfo);
                                    extreme.IdLoadCase = sdxCase.Id;
                                    extreme.MinValue = min;
                                    extreme.Max = max;
                                    resultInfo.LoadCaseExtremes.Add(extreme);
                                    Project_Header.Measure[resultInfo.MeasureType].MaxValue = Math.Max(Project_Header.Measure[resultInfo.MeasureType].MaxValue, max);
                                    Project_Header.Measure[resultInfo.MeasureType].MinValue = Math.Min(Project_Header.Measure[resultInfo.MeasureType].MinValue, min);
                                }
                                #endregion

                                foreach (SurfaceLineGraph one in surfLineGraphs)
                                {

                                    #region IdRevit

                                    Element element = RevitDocument.GetElement(one.ElementId);
                                    BuiltInCategory bic = (BuiltInCategory)element.Category.Id.IntegerValue;
                                    BuiltInCategory bicType = bic;
                                    if (bicType == BuiltInCategory.OST_FoundationSlabAnalytical || bicType == BuiltInCategory.OST_FloorAnalytical || 
                                        bicType == BuiltInCategory.OST_WallAnalytical || bicType == BuiltInCategory.OST_StructuralFoundation || 
                                        bicType == BuiltInCategory.OST_FloorsAnalyticalGeometry || bicType == BuiltInCategory.OST_WallsAnalyticalGeometry ||
                                        bicType == BuiltInCategory.OST_Floors || bicType == BuiltInCategory.OST_Walls) 
                                    {
                                        if (bicType == BuiltInCategory.OST_WallAnalytical || 
                                            bicType == BuiltInCategory.OST_FloorsAnalyticalGeometry ||
                                            bicType == BuiltInCategory.OST_FloorAnalytical ||
                                            bicType == BuiltInCategory.OST_FoundationSlabAnalytical ||
                                            bicType == BuiltInCategory.OST_WallsAnalyticalGeometry)
                                        {
                                            idElementRevit = (element as AnalyticalModel).GetElementId().IntegerValue;
                                        }
                                        else
                                        {
                                            idElementRevit = element.Id.IntegerValue;
                                        }
                                    }

                                    #endregion

                                    // Each line graph numbers its points from 1. Values are stored
                                    // unscaled, and points are divided by FeetToMeters like the
                                    // other surface samples.
                                    countPoints = 0;
                                    for (int i = 0; i < one.Points.Count; i++)
                                    {
                                        countPoints++;
                                        SdxPhysicalValue val = new SdxPhysicalValue();
                                        val.Value = one.Values[i];
                                        val.ValueXYZ = new XYZ(0, 0, one.Values[i]);
                                        val.IdRevit = idElementRevit;
                                        val.IdNode = countPoints;
                                        XYZ dot = new XYZ(one.Points[i].X / SdxData.FeetToMeters, one.Points[i].Y / SdxData.FeetToMeters, one.Points[i].Z / SdxData.FeetToMeters);
                                        val.Point = dot;
                                        physical.Add(val);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion
                }
            }

            // Found results are published under syncVisualizerRegularData, so other code that
            // locks the same object never sees the collection half-updated.
            if (isFound)
            {
                lock (syncVisualizerRegularData)
                {
                    // Custom node, bar and surface quantities are stored under their original
                    // idPhysical, which keeps several of them distinct. All other quantities,
                    // I_RES_OTHER_SCALAR included, are stored under the enum value of physical.Id.
                    switch (physical.Id)
                    {
                        case SdxData.EPhysical.I_RES_OTHER_NODE:
                        case SdxData.EPhysical.I_RES_OTHER_BAR:
                        case SdxData.EPhysical.I_RES_OTHER_SURF:
                            Visualizer_ResultRegularData.Add(idPhysical, physical);
                            break;
                        default:
                            Visualizer_ResultRegularData.Add((int)physical.Id, physical);
                            break;
                    }
                }
            }

            else
                if (!Visualizer_IsShowNoResultMessage)
                {
                    // The no-results error is raised only once; while
                    // Visualizer_IsShowNoResultMessage stays set, later calls stay silent.
                    HandleError(string.Format(Resources.PARSER_ERROR_ResultsIdsNullOrEmpty, oResultsPackage.AnalysisName));
                    Visualizer_IsShowNoResultMessage = true;
                }

            // Detaches this handler from the callback that raised it, mirroring the early return
            // near the top.
            progressCallback.OnCompleting -= Downloader_OnCompleting_ResultRegular;
      }
    }
}
