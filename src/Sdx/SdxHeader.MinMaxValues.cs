/*
 * Computes result ranges and bar coordinate systems for building a results header. The min/max
 * helpers each query the ResultsPackage for one load case over all of package.ElementIds, then
 * fold the returned graphs, node results or envelopes into a running minimum and maximum. If the
 * query returns nothing, the range is 0..0. The SetHeaderResultsOther methods create an
 * SdxResultInfo for each measurement and call those helpers to fill one SdxExtreme per load case.
 * They read the LoadCase collection and append to the Result collection, both shared by the
 * partial class. SetElementLcsBar separately copies a Revit local coordinate system onto a model
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;

namespace ResultsExplorer.Sdx
{
    public partial class SdxHeader : SdxMultiFormatItem
    {
        /// <summary>
        /// Sets modelItem.Lcs from the Revit element, and only for boundary conditions and the
        /// listed bar-like categories; any other category leaves Lcs untouched. For bars the origin
        /// is the start of the first active analytical curve, and the axes come from the analytical
        /// model's own coordinate system or from GetLocalPlane.
        /// </summary>
        public void SetElementLcsBar(SdxModelItem modelItem, Autodesk.Revit.DB.Element elem)
        {
            // Reads the category id as a BuiltInCategory, so elem.Category must be non-null here.
            Autodesk.Revit.DB.BuiltInCategory category = (Autodesk.Revit.DB.BuiltInCategory)elem.Category.Id.IntegerValue;

            Autodesk.Revit.DB.Structure.AnalyticalModel analyticalElem = null;
            // Boundary conditions get the global axes: X=(1,0,0), Y=(0,1,0), Z=(0,0,1), with the
            // origin at (0,0,0).
            if (category == Autodesk.Revit.DB.BuiltInCategory.OST_BoundaryConditions)
            {
                modelItem.Lcs = SdxLcs.Create(modelItem);
                modelItem.Lcs.BasisX.Set(1, 0, 0);
                modelItem.Lcs.BasisY.Set(0, 1, 0);
                modelItem.Lcs.BasisZ.Set(0, 0, 1);
                modelItem.Lcs.Origin.Set(0, 0, 0);
            }
            else if (category == Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns || category == Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming || 
                category == Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation || category == Autodesk.Revit.DB.BuiltInCategory.OST_ColumnAnalytical ||
                category == Autodesk.Revit.DB.BuiltInCategory.OST_BraceAnalytical || category==Autodesk.Revit.DB.BuiltInCategory.OST_BeamAnalytical
                )
            {
                // The rotation about the bar axis defaults to 0 and is passed to GetLocalPlane
                // only when that fallback computes the axes.
                double z = 0;

                // Analytical categories are expected to be AnalyticalModel elements already, so
                // the element is cast directly; the physical categories must first look up their
                // analytical model.
                if (category == Autodesk.Revit.DB.BuiltInCategory.OST_ColumnAnalytical || category == Autodesk.Revit.DB.BuiltInCategory.OST_BraceAnalytical ||
                    category==Autodesk.Revit.DB.BuiltInCategory.OST_BeamAnalytical)
                {
                    analyticalElem = elem as Autodesk.Revit.DB.Structure.AnalyticalModel;
                }
                else
                {
                    // A FamilyInstance is asked for its analytical model through the instance, and
                    // any other element through Element.GetAnalyticalModel; either route may
                    // return null.
                    var famInstance = elem as FamilyInstance;
                    if (famInstance == null)
                        analyticalElem = elem.GetAnalyticalModel();
                    else
                        analyticalElem = famInstance.GetAnalyticalModel();
                }

                if (analyticalElem != null)
                {
                    // The bend direction angle is read only if the parameter exists, has a value
                    // and is stored as a double; otherwise z stays 0.
                    Autodesk.Revit.DB.Parameter z_axis_offset = analyticalElem.get_Parameter(BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE);
                    if (z_axis_offset != null && z_axis_offset.HasValue)
                    {
                        if (z_axis_offset.StorageType == StorageType.Double)
                        {
                            z = z_axis_offset.AsDouble(); //radians
                        }
                    }
                    // Only the active analytical curves are used. The first of them defines the
                    // bar axis and its start point.
                    IList<Autodesk.Revit.DB.Curve> curves = analyticalElem.GetCurves(
                       AnalyticalCurveType.ActiveCurves);

                    // With no analytical curve there is no origin or direction, so the method
                    // returns without creating an Lcs.
                    if (curves.Count < 1)
                        return;

                    Autodesk.Revit.DB.Curve c = curves[0];

                    Autodesk.Revit.DB.Transform t = Autodesk.Revit.DB.Transform.Identity;

                    // Foundations always use the computed plane. Other bars take the coordinate
                    // system reported by the analytical model.
                    if (analyticalElem != null && category != BuiltInCategory.OST_StructuralFoundation)
                    {
                        t = analyticalElem.GetLocalCoordinateSystem();
                    }
                    else
                    {
                        //use calculated local coordinate system
                        t = GetLocalPlane(c, elem, z); 
                    }

                    // If the analytical model gives no transform, the computed plane is used
                    // instead, so t is never null when its axes are copied.
                    if (t == null)
                    {
                        t = GetLocalPlane(c, elem, z);
                    }

                    // Each basis vector of the Revit transform is copied component by component
                    // into the new SdxLcs.
                    modelItem.Lcs = SdxLcs.Create(modelItem);
                    modelItem.Lcs.BasisX.Set(t.BasisX.X, t.BasisX.Y, t.BasisX.Z);
                    modelItem.Lcs.BasisY.Set(t.BasisY.X, t.BasisY.Y, t.BasisY.Z);
                    modelItem.Lcs.BasisZ.Set(t.BasisZ.X, t.BasisZ.Y, t.BasisZ.Z);

                    // GetEndPoint(0) is the start of the first curve, and it becomes the LCS
                    // origin.
                    var startpoint = c.GetEndPoint(0);

                    modelItem.Lcs.Origin.Set(startpoint.X, startpoint.Y, startpoint.Z);
                }
            }
        }

        /// <summary>
        /// Finds the overall min and max of one surface result type for one case. For example,
        /// graphs with values {-2, 5} and {1, 7} give min -2 and max 7.
        /// </summary>
        public void GetMinMaxValuesSurfaces(SurfaceResultType resType, ResultsPackage package,
            ElementId idRevitCase, out double minVal, out double maxVal)
        {
            // The sentinels are the largest double for min and the most negative double for max,
            // so the first value found replaces both. If no graph passes the result type check,
            // they are returned unchanged.
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            List<SurfaceResultType> resTypes = new List<SurfaceResultType>() { resType };
            // Queries every element of the package for the single case and the single result type.
            IList<SurfaceGraph> surfaceGraphs = package.GetSurfaceGraphs(package.ElementIds, new List<ElementId> { idRevitCase }, resTypes);

            // An empty query result is reported as the range 0..0 rather than as the sentinels.
            if (surfaceGraphs.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (SurfaceGraph graph in surfaceGraphs)
                {
                    // Only graphs whose ResultType equals the requested type contribute.
                    if (resType == graph.ResultType)
                    {
                        // LINQ Max and Min throw on an empty sequence, so each graph is expected
                        // to carry at least one value.
                        double maxValue = graph.Values.Max();
                        double minValue = graph.Values.Min();

                        if (maxValue > maxVal) maxVal = maxValue;
                        if (minValue < minVal) minVal = minValue;
                    }
                }
            }
        }

        /// <summary>
        /// Same folding as the typed overload, but the result is selected by name and returned in
        /// the Alternate units system. Every returned graph is folded in without a result type
        /// check.
        /// </summary>
        public void GetMinMaxValuesSurfaces(string resultName, ResultsPackage package,
            ElementId idRevitCase, out double minVal, out double maxVal)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            // The name-based query needs explicit SurfaceGraphParameters, and that is where the
            // Alternate units system is chosen.
            IList<SurfaceGraph> surfaceGraphs = package.GetSurfaceGraphs(package.ElementIds, new List<ElementId> { idRevitCase }, new List<string> { resultName }, new SurfaceGraphParameters(UnitsSystem.Alternate));

            if (surfaceGraphs.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (SurfaceGraph graph in surfaceGraphs)
                {
                    double maxValue = graph.Values.Max();
                    double minValue = graph.Values.Min();

                    if (maxValue > maxVal) maxVal = maxValue;
                    if (minValue < minVal) minVal = minValue;
                }

            }
        }

        /// <summary>
        /// Min/max of a named bar result for one case. Every line graph point's V value is scanned,
        /// and results come in the Alternate units system.
        /// </summary>
        public void GetMinMaxValuesBars(string resultName, ResultsPackage package,
           ElementId idRevitCase, out double minVal, out double maxVal)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            // Line graphs are requested for all package elements, one case and the single result
            // name.
            IList<LineGraph> lineGraphs = package.GetLineGraphs(package.ElementIds, new List<ElementId> { idRevitCase }, new List<string> { resultName }, new LineGraphParameters(UnitsSystem.Alternate));

            if (lineGraphs.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (LineGraph graph in lineGraphs)
                {
                    // Only the V component of each point is compared. A graph with points whose V
                    // values are 3, -1 and 8 contributes max 8 and min -1.
                    double maxValue = graph.Points.Max(q => q.V);
                    double minValue = graph.Points.Min(q => q.V);

                    if (maxValue > maxVal) maxVal = maxValue;
                    if (minValue < minVal) minVal = minValue;
                }
            }
        }

        /// <summary>
        /// Computes an envelope range for one linear result type. Each envelope type yields a
        /// one-sided range, with the other bound forced to 0.
        /// </summary>
        public void GetMinMaxValuesBarsEnvelope(SdxData.EEnvelopeType envelopeType, LinearResultType resType, ResultsPackage package,
            ElementId idRevitCase, out double minVal, out double maxVal)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            List<LinearResultType> resTypes = new List<LinearResultType> { resType };
            IList<LineGraphEnvelope> lineGraphEnvelope = package.GetLineGraphsEnvelopes(package.ElementIds, new List<ElementId> { idRevitCase }, resTypes);

            if (lineGraphEnvelope.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                // These locals hold the value read from the current envelope graph before it is
                // compared with the running bounds.
                double maxValue = 0;
                double minValue = 0;

                foreach (LineGraphEnvelope graph in lineGraphEnvelope)
                {
                    if (resType == graph.ResultType)
                    {
                        // Envelope types other than the two handled cases leave minVal and maxVal
                        // at their sentinels.
                        switch (envelopeType)
                        {
                            // I_ENV_BOTTOM accumulates the largest GetTopMaxValue over matching
                            // graphs and pins minVal to 0. Tops of 4 and 6 give the range 0..6.
                            case SdxData.EEnvelopeType.I_ENV_BOTTOM:
                                maxValue = graph.GetTopMaxValue();
                                if (maxValue > maxVal) maxVal = maxValue;
                                minVal = 0;
                                break;
                            // I_ENV_TOP accumulates the smallest GetBottomMinValue and pins maxVal
                            // to 0. Bottoms of -3 and -5 give the range -5..0.
                            case SdxData.EEnvelopeType.I_ENV_TOP:
                                minValue = graph.GetBottomMinValue();
                                if (minValue < minVal) minVal = minValue;
                                maxVal = 0;
                                break;
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Typed counterpart of the named bar overload. It queries by LinearResultType with no
        /// units parameters and keeps only graphs of that type.
        /// </summary>
        public void GetMinMaxValuesBars(LinearResultType resType, ResultsPackage package,
            ElementId idRevitCase, out double minVal, out double maxVal)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            List<LinearResultType> resTypes = new List<LinearResultType>() { resType };
            IList<LineGraph> lineGraphs = package.GetLineGraphs(package.ElementIds, new List<ElementId> { idRevitCase }, resTypes);

            if (lineGraphs.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (LineGraph graph in lineGraphs)
                {
                    // Graphs of another result type are skipped. If none match, the sentinels are
                    // returned.
                    if (resType == graph.ResultType)
                    {
                        double maxValue = graph.Points.Max(q => q.V);
                        double minValue = graph.Points.Min(q => q.V);

                        if (maxValue > maxVal) maxVal = maxValue;
                        if (minValue < minVal) minVal = minValue;
                    }
                }
            }
        }

        /// <summary>
        /// Min/max over the single values at bar nodes for one linear result type and one case.
        /// </summary>
        public void GetMinMaxValuesBarsNode(LinearResultType resType, ResultsPackage package,
            ElementId idRevitCase, out double minVal, out double maxVal)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            List<LinearResultType> resTypes = new List<LinearResultType>() { resType };
            IList<BarNodeResult> nodeResults = package.GetBarNodeResults(package.ElementIds, new List<ElementId> { idRevitCase }, resTypes);

            if (nodeResults.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (BarNodeResult result in nodeResults)
                {
                    if (resType == result.ResultType)
                    {
                        // Each node result is one scalar, so it serves as both the candidate max
                        // and the candidate min. Node values 2, -4 and 9 give the range -4..9.
                        double maxValue = result.Value;
                        double minValue = result.Value;

                        if (maxValue > maxVal) maxVal = maxValue;
                        if (minValue < minVal) minVal = minValue;
                    }
                }
            }
        }

        /// <summary>
        /// Envelope range for a surface result type. I_ENV_BOTTOM scans each graph's MaxValues, and
        /// I_ENV_TOP scans its MinValues.
        /// </summary>
        public void GetMinMaxValuesSurfaceEnvelope(SurfaceResultType resType, SdxData.EEnvelopeType envType, ResultsPackage package,
            ElementId idRevitCase, out double minVal, out double maxVal)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            IList<SurfaceGraphEnvelope> surfaceGraphEnvelopes = package.GetSurfaceGraphsEnvelopes(package.ElementIds, new List<ElementId> { idRevitCase }, new List<SurfaceResultType> { resType });
            // When the query is empty the range is set to 0..0. The loop below then has nothing to
            // iterate, so that range is what gets returned.
            if (surfaceGraphEnvelopes.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            double maxValue = 0;
            double minValue = 0;
            foreach (SurfaceGraphEnvelope graph in surfaceGraphEnvelopes)
            {
                // For an envelope type not listed here, maxValue and minValue keep 0 (or the
                // previous graph's values), and those are folded into the range.
                switch (envType)
                {
                    // Both the max and the min are taken from the MaxValues array. MaxValues of
                    // {1, 5} give the range 1..5.
                    case SdxData.EEnvelopeType.I_ENV_BOTTOM:
                        maxValue = graph.MaxValues.Max();
                        minValue = graph.MaxValues.Min();
                        break;
                    case SdxData.EEnvelopeType.I_ENV_TOP:
                        maxValue = graph.MinValues.Max();
                        minValue = graph.MinValues.Min();
                        break;
                }

                if (maxValue > maxVal) maxVal = maxValue;
                if (minValue < minVal) minVal = minValue;
            }
        }

        /// <summary>
        /// Min/max over scalar surface node results for one result type and one case. Only entries
        /// whose ResultType matches are folded in.
        /// </summary>
        public void GetMinMaxValuesSurfsNode(SurfaceResultType resType, ResultsPackage package,
            ElementId idRevitCase, out double minVal, out double maxVal)
        {
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            List<SurfaceResultType> resTypes = new List<SurfaceResultType>() { resType };
            IList<SurfaceNodeResult> nodeResults = package.GetSurfaceNodeResults(package.ElementIds, new List<ElementId> { idRevitCase }, resTypes);

            if (nodeResults.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (SurfaceNodeResult result in nodeResults)
                {
                    if (resType == result.ResultType)
                    {
                        double maxValue = result.Value;
                        double minValue = result.Value;

                        if (maxValue > maxVal) maxVal = maxValue;
                        if (minValue < minVal) minVal = minValue;
                    }
                }
            }
        }

        /// <summary>
        /// Range of one component of a named node result vector for one case. dir 0 selects X, 1
        /// selects Y and 2 selects Z.
        /// </summary>
        public void GetMinMaxValuesReactions(int dir, string resName, ResultsPackage package, ElementId idRevitCase, out double minVal, out double maxVal)
        {
            // get minVal and maxVal
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            // Node results are fetched by name in the Alternate units system.
            IList<NodeResult> nodeResults = package.GetNodeResults(package.ElementIds, new List<ElementId> { idRevitCase }, resName, UnitsSystem.Alternate);

            if (nodeResults.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (NodeResult result in nodeResults)
                {
                    double maxValue = 0;
                    double minValue = 0;
                    // For a dir outside 0..2, both candidates stay 0, so each result contributes 0
                    // to the range.
                    switch (dir)
                    {
                        case 0:
                            minValue = result.Value.X;
                            maxValue = result.Value.X;
                            break;
                        case 1:
                            minValue = result.Value.Y;
                            maxValue = result.Value.Y;
                            break;
                        case 2:
                            minValue = result.Value.Z;
                            maxValue = result.Value.Z;
                            break;
                    }

                    // For dir 1, vectors (1,-3,2) and (4,6,0) give min -3 and max 6.
                    minVal = Math.Min(minVal, minValue);
                    maxVal = Math.Max(maxVal, maxValue);
                }
            }
        }

        /// <summary>
        /// Same per-component range as the named overload, but the node results are selected by
        /// NodeResultType without a units system.
        /// </summary>
        public void GetMinMaxValuesReactions(int dir, NodeResultType resType, ResultsPackage package, ElementId idRevitCase, out double minVal, out double maxVal)
        {
            // get minVal and maxVal
            minVal = double.MaxValue;
            maxVal = double.MinValue;

            // All package elements are queried for this case and the single node result type.
            IList<NodeResult> nodeResults = package.GetNodeResults(package.ElementIds, new List<ElementId> { idRevitCase }, resType);

            if (nodeResults.Count == 0)
            {
                minVal = 0;
                maxVal = 0;
            }
            else
            {
                foreach (NodeResult result in nodeResults)
                {
                    double maxValue = 0;
                    double minValue = 0;
                    switch (dir)
                    {
                        case 0:
                            minValue = result.Value.X;
                            maxValue = result.Value.X;
                            break;
                        case 1:
                            minValue = result.Value.Y;
                            maxValue = result.Value.Y;
                            break;
                        case 2:
                            minValue = result.Value.Z;
                            maxValue = result.Value.Z;
                            break;
                    }

                    minVal = Math.Min(minVal, minValue);
                    maxVal = Math.Max(maxVal, maxValue);
                }
            }
        }

        /// <summary>
        /// Per-axis envelope range of a node result. The X, Y and Z bounds are tracked
        /// independently and then packed into two XYZ values.
        /// </summary>
        public void GetMinMaxValuesReactionsEnvelope(NodeResultType resType, SdxData.EEnvelopeType envType, ResultsPackage package, 
            ElementId idCase, out XYZ minVal, out XYZ maxVal)
        {
            // get minVal and maxVal
            double minX = double.MaxValue;
            double maxX = double.MinValue;

            double minY = double.MaxValue;
            double maxY = double.MinValue;

            double minZ = double.MaxValue;
            double maxZ = double.MinValue;

            IList<NodeResultEnvelope> envelope = package.GetNodeResultsEnvelope(package.ElementIds, new List<ElementId> { idCase }, resType);
            // With no envelopes, all six bounds become 0. The loop then does nothing, so the
            // caller receives two zero vectors.
            if (envelope.Count == 0)
            {
                minX = maxX = minY = maxY = minZ = maxZ = 0;
            }

            foreach (NodeResultEnvelope env in envelope)
            {
                switch (envType)
                {
                    // I_ENV_BOTTOM folds each envelope's BottomValue and I_ENV_TOP folds its
                    // TopValue, one axis at a time. Any other envelope type leaves the sentinels
                    // in place.
                    case SdxData.EEnvelopeType.I_ENV_BOTTOM:
                        if (minX > env.BottomValue.X) minX = env.BottomValue.X;
                        if (maxX < env.BottomValue.X) maxX = env.BottomValue.X;

                        if (minY > env.BottomValue.Y) minY = env.BottomValue.Y;
                        if (maxY < env.BottomValue.Y) maxY = env.BottomValue.Y;

                        if (minZ > env.BottomValue.Z) minZ = env.BottomValue.Z;
                        if (maxZ < env.BottomValue.Z) maxZ = env.BottomValue.Z;
                        break;
                    case SdxData.EEnvelopeType.I_ENV_TOP:
                        if (minX > env.TopValue.X) minX = env.TopValue.X;
                        if (maxX < env.TopValue.X) maxX = env.TopValue.X;

                        if (minY > env.TopValue.Y) minY = env.TopValue.Y;
                        if (maxY < env.TopValue.Y) maxY = env.TopValue.Y;

                        if (minZ > env.TopValue.Z) minZ = env.TopValue.Z;
                        if (maxZ < env.TopValue.Z) maxZ = env.TopValue.Z;
                        break;
                }

            }

            // The minimum vector is built from per-axis minima, which may come from different
            // nodes. Bottoms (1,5,0) and (3,2,4) give min (1,2,0) and max (3,5,4).
            minVal = new XYZ(minX, minY, minZ);
            maxVal = new XYZ(maxX, maxY, maxZ);
        }

        /// <summary>
        /// Adds one node result header for each measurement, with an extreme for every load case.
        /// Its return value is always true, even when measurements is empty.
        /// </summary>
        protected bool SetHeaderResultsOtherNode(IList<MeasurementDescription> measurements, ResultsPackage package)
        {
            int idPhysIncrement = 0;
            int measureTypeIncrement = 0;

            foreach (MeasurementDescription measurement in measurements)
            {
                // SdxResultInfo
                SdxResultInfo resInfoItem = SdxResultInfo.Create(Result);

                resInfoItem.HasEnvelope = false;
                // Successive measurements get consecutive measure types starting at
                // I_UT_OTHER_VECTOR. With three measurements the values are base, base+1 and
                // base+2.
                resInfoItem.MeasureType = (int)SdxData.EMeasure.I_UT_OTHER_VECTOR + measureTypeIncrement;
                resInfoItem.Physical = SdxData.EPhysical.I_RES_OTHER_NODE;
                // IdPhysical follows the same numbering, offset from I_RES_OTHER_NODE, so each
                // measurement gets its own physical id.
                resInfoItem.IdPhysical = (int)resInfoItem.Physical + idPhysIncrement;
                idPhysIncrement++;
                measureTypeIncrement++;

                foreach (SdxLoadCase loadcaseItem in LoadCase)
                {
                    SdxExtreme extremeItem = SdxExtreme.Create(resInfoItem);
                    // Measurements that do not depend on load cases are tagged with the case id
                    // -1, while case-dependent ones carry the current load case id.
                    if (measurement.DependencyType != MeasurementDependencyType.Single)
                        extremeItem.IdLoadCase = loadcaseItem.Id;
                    else
                        extremeItem.IdLoadCase = new ElementId(-1);

                    double minVal = 0;
                    double maxVal = 0;
                    // A Single measurement queries with a null case id. Its range is therefore the
                    // same for every load case in the loop.
                    if (measurement.DependencyType == MeasurementDependencyType.Single)
                    {
                        GetMinMaxValuesReactions(0, measurement.Name, package, null, out minVal, out maxVal);
                    }
                    else
                    {
                        GetMinMaxValuesReactions(0, measurement.Name, package, extremeItem.IdLoadCase, out minVal, out maxVal);
                    }

                    extremeItem.Max = maxVal;
                    extremeItem.MinValue = minVal;

                    resInfoItem.LoadCaseExtremes.Add(extremeItem);
                }

                Result.Add(resInfoItem);
            }

            return true;
        }

        /// <summary>
        /// Remote overload: it builds the same header structure as the local one, but without
        /// querying any results.
        /// </summary>
        protected bool SetHeaderResultsOtherNode(IList<MeasurementDescription> measurements, ResultsPackageDescriptor packageRemote)
        {
            int idPhysIncrement = 0;
            int measureTypeIncrement = 0;

            foreach (MeasurementDescription measurement in measurements)
            {
                // SdxResultInfo
                SdxResultInfo resInfoItem = SdxResultInfo.Create(Result);

                resInfoItem.HasEnvelope = false;
                resInfoItem.MeasureType = (int)SdxData.EMeasure.I_UT_OTHER_VECTOR + measureTypeIncrement;
                resInfoItem.Physical = SdxData.EPhysical.I_RES_OTHER_NODE;
                resInfoItem.IdPhysical = (int)resInfoItem.Physical + idPhysIncrement;
                idPhysIncrement++;
                measureTypeIncrement++;

                foreach (SdxLoadCase loadcaseItem in LoadCase)
                {
                    SdxExtreme extremeItem = SdxExtreme.Create(resInfoItem);
                    // Every extreme carries its load case id, whatever the measurement's
                    // dependency type.
                    extremeItem.IdLoadCase = loadcaseItem.Id;

                    double minVal = 0;
                    double maxVal = 0;

                    // Both bounds are stored as 0, so every load case of each measurement gets the
                    // range 0..0.
                    extremeItem.Max = maxVal;
                    extremeItem.MinValue = minVal;

                    resInfoItem.LoadCaseExtremes.Add(extremeItem);
                }

                Result.Add(resInfoItem);
            }

            return true;
        }

        /// <summary>
        /// Adds one bar result header for each measurement. It returns false when there are no
        /// measurements, and true otherwise.
        /// </summary>
        protected bool SetHeaderResultsOtherBar(IList<MeasurementDescription> measurements, ResultsPackage package)
        {
            // no results => no header
            if (measurements.Count == 0)
            {
                return false;
            }

            int idPhysIncrement = 0;
            int measureTypeIncrement = 0;

            foreach (MeasurementDescription measurement in measurements)
            {
                // SdxResultInfo
                SdxResultInfo resInfoItem = SdxResultInfo.Create(Result);

                resInfoItem.HasEnvelope = false;
                resInfoItem.MeasureType = (int)SdxData.EMeasure.I_UT_OTHER_BAR + measureTypeIncrement;
                resInfoItem.Physical = SdxData.EPhysical.I_RES_OTHER_BAR;
                resInfoItem.IdPhysical = (int)resInfoItem.Physical + idPhysIncrement;
                idPhysIncrement++;
                measureTypeIncrement++;

                // Only the first load case is used, so LoadCase must hold at least one item. Each
                // measurement gets exactly one extreme.
                SdxLoadCase loadCase = LoadCase[0];

                // Results
                SdxExtreme extremeItem = SdxExtreme.Create(resInfoItem);
                // As for nodes, case-independent measurements are tagged with the case id -1 and
                // dependent ones with the first load case's id.
                if (measurement.DependencyType != MeasurementDependencyType.Single)
                    extremeItem.IdLoadCase = loadCase.Id;
                else
                    extremeItem.IdLoadCase = new ElementId(-1);//single

                double minVal = 0;
                double maxVal = 0;
                // A Single measurement queries the named bar range with a null case id. Otherwise
                // the first load case's id is used.
                if (measurement.DependencyType == MeasurementDependencyType.Single)
                {
                    GetMinMaxValuesBars(measurement.Name, package, null, out minVal, out maxVal); //single
                }
                else
                {
                    GetMinMaxValuesBars(measurement.Name, package, loadCase.Id, out minVal, out maxVal);
                }

                extremeItem.Max = maxVal;
                extremeItem.MinValue = minVal;

                resInfoItem.LoadCaseExtremes.Add(extremeItem);


                // The header entry is appended after its single extreme has been filled.
                Result.Add(resInfoItem);
            }

            return true;
        }
    }
}
