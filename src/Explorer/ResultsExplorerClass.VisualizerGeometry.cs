/*
 * Builds the geometry and per-element result arrays that the analysis visualization draws on Revit
 * elements. Two drawing routines turn element geometry into arrow visualizations through a
 * SpatialFieldManager: local axes on curves and span directions on faces. Both gather geometry
 * themselves when the caller passes none of the right kind. The geometry gatherers map Revit
 * element ids to a geometry object and reference, and expand the special id 0 into the visible
 * analytical models of the node set. Three result routines fill a VisualizationData; the units and
 * values routines read PhysicalMeasureIdArr by index, so Visualizer_SetElementResultData must have
 * filled it for the same data first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ResultsExplorer.Dialog;
using ResultsExplorer.Properties;
using ResultsExplorer.Sdx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ResultsExplorer.Explorer
{
    using Avf;

    public partial class ResultsExplorerClass : AvfClient, System.Windows.Forms.IWin32Window, IDisposable
    {
        #region Methods

        /// <summary>
        /// Draws three arrows on each curve, one for each local axis X, Y and Z, each with its own
        /// style. Geometry passed in is kept only if it holds at least one Curve; otherwise every
        /// bar element is gathered through Visualizer_GetBarElementIds and Visualizer_GetGeometry.
        /// If no geometry is found after that, the method returns without a message. If geometry
        /// exists but holds no curves, a part-selection warning is shown instead.
        /// </summary>
        private void Visualier_CreateLocalSystem(UIApplication app, SpatialFieldManager sfm, Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elementGeometryReference)
        {
            // Check if any curves in the model are present for local system visualization, and get all elements if not.
            IEnumerable<KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>>> curves = null;
            if (!elementGeometryReference.IsNullOrEmpty())
            {
                // Where is deferred: Count() below enumerates it, and any later enumeration runs
                // the filter again.
                curves = elementGeometryReference.Where((KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>> pair) => pair.Value.Key is Curve);
                if (curves == null || curves.Count() == 0)
                {
                    // Clearing the argument makes the fallback below load every bar element, so
                    // input without curves still gets axes drawn on bars.
                    elementGeometryReference = null;
                }
            }
            if (elementGeometryReference.IsNullOrEmpty())
            {
                Dictionary<Int32, Int32> elemAnalyticalId;
                // Visualizer_GetGeometry reads only the keys of elemAnalyticalId, as Revit ids.
                // The expansion of id 0 returned in elemZeroGeomRef is not used here.
                if (Visualizer_GetBarElementIds(app, out elemAnalyticalId))
                {
                    Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elemZeroGeomRef;
                    Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elemGeomRef;
                    if (Visualizer_GetGeometry(app.ActiveUIDocument.Document, elemAnalyticalId, out elemGeomRef, out elemZeroGeomRef))
                    {
                        elementGeometryReference = elemGeomRef;
                    }
                }
            }
            // This return is silent. Unlike the span-direction routine, no message is shown when
            // no bar geometry could be gathered.
            if (elementGeometryReference.IsNullOrEmpty())
            {
                return;
            }

            // The filter is recomputed because elementGeometryReference may have been replaced by
            // the fallback above.
            curves = elementGeometryReference.Where((KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>> pair) => pair.Value.Key is Curve);
            if (curves == null || curves.Count() == 0)
            {
                Visualizer_ShowNoModelMessage(new KeyValuePair<String, String>(Resources.String_CaptionWarning, Resources.Dialog_Verification_NoResults_Part_Selection));
                return;
            }
            if (sfm == null)
            {
                sfm = Visualizer_GetSpatialFieldManager(app);
            }

            // Loop through each visible Curve.
            String style = String.Empty;
            foreach (KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>> pair in curves)
            {
                Int32 idRevit = pair.Key;
                Curve curve = pair.Value.Key as Curve;
                Double dSideLcsCurveOffset = 0.0;
                // pair.Key is a Revit element id, so the element is looked up again to reach its
                // category and analytical model.
                Element elem = app.ActiveUIDocument.Document.GetElement(new ElementId(idRevit));

                // Add and set local curve offset from the analytical model.
                BuiltInCategory enumBlt = (BuiltInCategory)elem.Category.Id.IntegerValue;
                AnalyticalModel analyticalModel = null;
                // Only walls, floors, structural columns, framing and connections look for an
                // analytical model. Elements in other categories keep a null model and a zero
                // offset.
                if (enumBlt == BuiltInCategory.OST_Walls || enumBlt == BuiltInCategory.OST_Floors || enumBlt == BuiltInCategory.OST_StructuralColumns || enumBlt == BuiltInCategory.OST_StructuralFraming || enumBlt == BuiltInCategory.OST_StructConnections)
                {
                    // Get analytical model descrition.
                    if (enumBlt == BuiltInCategory.OST_StructConnections || enumBlt == BuiltInCategory.OST_StructConnectionAnchors || enumBlt == BuiltInCategory.OST_StructConnectionHoles || enumBlt == BuiltInCategory.OST_StructConnectionShapes)
                    {
                        // A connection element is used directly as the analytical model; the
                        // as-cast yields null when the element is not one.
                        analyticalModel = elem as AnalyticalModel;
                    }
                    else
                    {
                        analyticalModel = elem.GetAnalyticalModel();
                    }
                    if (analyticalModel != null)
                    {
                        // The end-1 secondary offset is read only when it has a value stored as a
                        // double. Any other storage type leaves the offset at 0.0.
                        Parameter offsetParam = analyticalModel.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END1_SECONDARY_OFFSET);
                        if (offsetParam != null && offsetParam.HasValue)
                        {
                            StorageType storeType = offsetParam.StorageType;
                            if (storeType == StorageType.Double)
                            {
                                dSideLcsCurveOffset = offsetParam.AsDouble();
                            }
                        }
                    }
                }

                // Create LCS arrows.
                Transform trans = Transform.Identity;
                // The analytical model's own local coordinate system is used when a model was
                // found. Only without one does GetLocalPlane build the system from the curve, the
                // element and the offset.
                if (analyticalModel != null)
                {
                    trans = analyticalModel.GetLocalCoordinateSystem();
                }
                else
                {
                    trans = GetLocalPlane(curve, elem, dSideLcsCurveOffset);
                }

                // Create system arrows of the local coordinate system.
                XYZ localAxisX = trans.BasisX;
                XYZ localAxisY = trans.BasisY;
                XYZ localAxisZ = trans.BasisZ;

                // Local X axis.
                style = GetStyle((int)EVisualization.LOCAL_SYSTEM_DIR_X);
                // Each of the three calls adds one false-result entry for the same curve and
                // reference. The calls differ only in the I_FLS code, the axis vector and the
                // style.
                Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM_DIR_X, pair.Value.Key as Curve, pair.Value.Value, localAxisX, style);

                // Local Y axis.
                style = GetStyle((int)EVisualization.LOCAL_SYSTEM_DIR_Y);
                Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM_DIR_Y, pair.Value.Key as Curve, pair.Value.Value, localAxisY, style);

                // Local Z axis.
                style = GetStyle((int)EVisualization.LOCAL_SYSTEM_DIR_Z);
                Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM_DIR_Z, pair.Value.Key as Curve, pair.Value.Value, localAxisZ, style);
            }
        }

        /// <summary>
        /// Draws one span-direction arrow per face, taking the direction from the X basis of the
        /// element's local system in Project_Header, not from Revit geometry. Geometry passed in is
        /// kept only if it contains a Face; otherwise every surface element is gathered. When
        /// nothing is found, a warning is shown: the part-selection text if the user has a
        /// selection, and the general no-results text otherwise.
        /// </summary>
        private void Visualizer_CreateSpanDirection(UIApplication app, SpatialFieldManager sfm, Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elementGeometryReference)
        {
            // Check if any faces in the model are present for span visualization, and get all elements if not.
            IEnumerable<KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>>> faces = null;
            if (!elementGeometryReference.IsNullOrEmpty())
            {
                faces = elementGeometryReference.Where((KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>> pair) => pair.Value.Key is Face);
                if (faces == null || faces.Count() == 0)
                {
                    // Dropping input without faces sends the method to the fallback that loads
                    // every surface element.
                    elementGeometryReference = null;
                }
            }
            if (elementGeometryReference.IsNullOrEmpty())
            {
                Dictionary<Int32, Int32> elemAnalyticalId;
                if (Visualizer_GetSurfacesElementIds(app, out elemAnalyticalId))
                {
                    Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elemZeroGeomRef;
                    Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elemGeomRef;
                    if (Visualizer_GetGeometry(app.ActiveUIDocument.Document, elemAnalyticalId, out elemGeomRef, out elemZeroGeomRef))
                    {
                        elementGeometryReference = elemGeomRef;
                    }
                }
            }
            if (elementGeometryReference.IsNullOrEmpty())
            {
                if (!Visualizer_SelectedElementAnalyticalId.IsNullOrEmpty())
                {
                    Visualizer_ShowNoModelMessage(new KeyValuePair<String, String>(Resources.String_CaptionWarning, Resources.Dialog_Verification_NoResults_Part_Selection));
                }
                else
                {
                    Visualizer_ShowNoModelMessage(new KeyValuePair<String, String>(Resources.String_CaptionWarning, Resources.Info_NoResults));
                }
                return;
            }
            faces = elementGeometryReference.Where((KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>> pair) => pair.Value.Key is Face);
            if (faces == null || faces.Count() == 0)
            {
                Visualizer_ShowNoModelMessage(new KeyValuePair<String, String>(Resources.String_CaptionWarning, Resources.Dialog_Verification_NoResults_Part_Selection));
                return;
            }
            if (sfm == null)
            {
                sfm = Visualizer_GetSpatialFieldManager(app);
            }

            // Loop through each visible Face.
            String style = GetStyle((int)EVisualization.SPAN_DIRECTION);
            foreach (KeyValuePair<Int32, KeyValuePair<GeometryObject, Reference>> pair in faces)
            {
                Int32 id = pair.Key;

                // Create span direction vector.
                SdxLcs lcs = Project_Header.Element[id].Lcs;
                // The SDX basis is copied component by component into a Revit XYZ and is not
                // normalized here.
                XYZ spanDirection = new XYZ(lcs.BasisX.X, lcs.BasisX.Y, lcs.BasisX.Z);

                // Visualize vector.
                Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_SPAN_DIRECTION, pair.Value.Key as Face, pair.Value.Value, spanDirection, style);
            }
        }

        /// <summary>
        /// Fills PhysicalMeasureUnitsArr with one list of unit-name and multiplier pairs per
        /// measure, chosen by the selected analysis and by the kind of the measure. It returns
        /// false only on null arguments. A measure with no matching units keeps a null slot, so
        /// readers of the array must accept nulls.
        /// </summary>
        private Boolean Visualizer_SetElementResultUnits(VisualizationData data, DialogDataProject dataProject, DialogDataView dataView)
        {
            if (data == null || dataProject == null || dataView == null)
            {
                return false;
            }

            Int32 physicalMeasureCount = data.PhysicalMeasureCount();
            // The array is sized from PhysicalMeasureCount and replaced as a whole on each call,
            // not merged.
            data.PhysicalMeasureUnitsArr = new List<KeyValuePair<String, Double>>[physicalMeasureCount];
            for (Int32 i = 0; i < physicalMeasureCount; i++)
            {
                Int32 valueId = data.PhysicalMeasureIdArr[i];
                SdxData.EPhysical physical;
                // Ids below I_RES_OTHER_NODE are standard quantities and map to themselves; higher
                // ids are custom results grouped by range. For example, an id between
                // I_RES_OTHER_BAR and I_RES_OTHER_SURF becomes I_RES_OTHER_BAR, and any id at or
                // above I_RES_OTHER_SCALAR becomes I_RES_OTHER_SCALAR. The ranges hold only while
                // the enum values rise in that order.
                if (valueId < (int)SdxData.EPhysical.I_RES_OTHER_NODE)
                {
                    physical = (SdxData.EPhysical)valueId;
                }
                else if (valueId >= (int)SdxData.EPhysical.I_RES_OTHER_NODE && valueId < (int)SdxData.EPhysical.I_RES_OTHER_BAR)
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_NODE;
                }
                else if (valueId >= (int)SdxData.EPhysical.I_RES_OTHER_BAR && valueId < (int)SdxData.EPhysical.I_RES_OTHER_SURF)
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_BAR;
                }
                else if (valueId >= (int)SdxData.EPhysical.I_RES_OTHER_SURF && valueId < (int)SdxData.EPhysical.I_RES_OTHER_SCALAR)
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_SURF;
                }
                else
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_SCALAR;
                }
                // The PhysicalMeasure indexer throws if the mapped physical quantity has no
                // measure entry.
                SdxData.EMeasure measure = SdxData.PhysicalMeasure[physical];
                Dictionary<Int32, List<KeyValuePair<String, Double>>> dictionaryResultUnits;
                List<KeyValuePair<String, Double>> listUnitMultiplier;
                // Units are looked up in two steps: first by the analysis selected in the view,
                // then by the integer value of the measure.
                if (dataProject.DataUnits.TryGetValue(dataView.SelectedAnalysisId, out dictionaryResultUnits) && dictionaryResultUnits.TryGetValue((Int32)measure, out listUnitMultiplier))
                {
                    data.PhysicalMeasureUnitsArr[i] = listUnitMultiplier;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies, for element data.Id, the values, points and deformation vectors of each measure
        /// out of result into jagged arrays indexed [measure][part][point]. It returns false when
        /// ids or names are missing, or when result lacks any of the measure ids. A measure with no
        /// values for this element is skipped and keeps null arrays.
        /// </summary>
        private Boolean Visualizer_SetElementResultValues(VisualizationData data, Dictionary<Int32, SdxPhysical> result)
        {
            // Check input data.
            if (data == null || data.PhysicalMeasureIdArr.IsNullOrEmpty() || data.PhysicalMeasureNameArr.IsNullOrEmpty())
            {
                return false;
            }

            // Get internal force and data.
            Boolean isComplementary = false;
            SdxLoadCase loadCase;
            if (Project_Header.LoadCase.Count > 0)
            {
                // Single throws unless exactly one load case matches the load case of the first
                // result entry, and ElementAt(0) throws on an empty result. So whenever load cases
                // exist, result must hold at least one entry.
                loadCase = Project_Header.LoadCase.Single(lc => lc.Id.Equals(result.Values.ElementAt(0).IdLoadCase));
                isComplementary = loadCase.IsEnvelope;
            }

            // Initialize pooints
            data.PhysicalMeasurePointsArr = new XYZ[data.PhysicalMeasureCount()][][];
            data.PhysicalMeasureValuesArr = new Double[data.PhysicalMeasureCount()][][][];
            data.PhysicalMeasureDeformationsArr = new XYZ[data.PhysicalMeasureCount()][][];

            // Get value for all physical measure.
            for (Int32 i = 0; i < data.PhysicalMeasureCount(); i++)
            {
                Int32 idPhysical = data.PhysicalMeasureIdArr[i];
                SdxPhysical physicalValue;
                if (result.TryGetValue(idPhysical, out physicalValue) == false)
                {
                    return false;
                }

                // Get value for each part of physical measure in Revit way.
                // By opening results form below Revit numeration.
                // Revit numeration and SDX data package numeration is difference.
                // (+1 one, etc).
                List<SortedList<Int32, SdxPhysicalValue>> listValue = null;
                SortedList<Int32, SdxPhysicalValue> partValue = null;
                // physicalValue.Value is keyed by element id and holds one sorted list of points
                // per part.
                if (physicalValue.Value.TryGetValue(data.Id, out listValue))
                {
                    partValue = listValue[listValue.Count - 1];
                }
                if (listValue == null)
                {
                    continue;
                }

                // Count for physical measure for all part.
                Int32 valueCount = listValue.Count;

                // Prepare data space for physical measure.
                data.PhysicalMeasurePointsArr[i] = new XYZ[valueCount][];
                data.PhysicalMeasureValuesArr[i] = new Double[valueCount][][];
                // PointsArr is shared across measures and reallocated for each one, so after the
                // loop it holds the points of the last measure that had values.
                data.PointsArr = new XYZ[valueCount][];
                data.PhysicalMeasureDeformationsArr[i] = new XYZ[valueCount][];

                // Get value for all partial parts
                for (Int32 j = 0; j < valueCount; j++)
                {
                    // Get value for one partial part of physical measure.
                    // Revit index start from 1. Project Header index start from 0.
                    partValue = listValue[j];
                    Boolean hasEnvelope = Project_Header.Result[(Int32)physicalValue.Id].HasEnvelope;

                    // Prepare data space for physical measure.
                    data.PhysicalMeasureValuesArr[i][j] = new Double[partValue.Count][]; // one for node/bar/surface, two for bar and curves with "i-j" or "Dik" end descrition, etc.
                    data.PointsArr[j] = new XYZ[partValue.Count];
                    data.PhysicalMeasurePointsArr[i][j] = new XYZ[partValue.Count];
                    // ValueDeformationArr is reallocated for each part, so it ends up holding the
                    // deformations of the last part processed.
                    data.ValueDeformationArr = new XYZ[partValue.Count];
                    data.PhysicalMeasureDeformationsArr[i][j] = new XYZ[partValue.Count];

                    // Point keys are 1-based, so key k lands at index k - 1, and the keys must run
                    // without gaps from 1 to partValue.Count. For example, keys 1, 2 and 3 fill
                    // indices 0, 1 and 2 of arrays of size 3. A key of 0, or keys 1, 2 and 4,
                    // would index outside the array.
                    foreach (Int32 k in partValue.Keys)
                    {
                        SdxPhysicalValue physicalValueData = partValue[k];
                        Double value = physicalValueData.Value;

                        // Save values on physical measure data.
                        data.PhysicalMeasureValuesArr[i][j][k - 1] = new [] { value };
                        data.PointsArr[j][k - 1] = new XYZ(physicalValueData.Point.X, physicalValueData.Point.Y, physicalValueData.Point.Z);
                        data.ValueDeformationArr[k - 1] = new XYZ(physicalValueData.ValueXYZ.X, physicalValueData.ValueXYZ.Y, physicalValueData.ValueXYZ.Z);
                        // Point and ValueXYZ are copied into a new XYZ for each array, so no two
                        // arrays share an instance.
                        data.PhysicalMeasureDeformationsArr[i][j][k - 1] = new XYZ(physicalValueData.ValueXYZ.X, physicalValueData.ValueXYZ.Y, physicalValueData.ValueXYZ.Z);
                        data.PhysicalMeasurePointsArr[i][j][k - 1] = new XYZ(physicalValueData.Point.X, physicalValueData.Point.Y, physicalValueData.Point.Z);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Prepares data for element data.Id. It keeps only the result ids present both in result
        /// and in the element's model item, then sizes every per-measure array to that count. It
        /// fills names, styles, unit names, scale factors, vector flags, display types, directions,
        /// absolute maxima and the local axes. It returns false when the element is missing from
        /// Project_Header.Element or shares no result id with result.
        /// </summary>
        private Boolean Visualizer_SetElementResultData(VisualizationData data, Dictionary<Int32, SdxPhysical> result,
            Dictionary<Int32, String> styleName, Dictionary<Int32, String> unitName, Dictionary<Int32, Double> unitMultiplier, Dictionary<Int32, Double> scaleFactor, 
            Dictionary<Int32, Double> minValue, Dictionary<Int32, Double> maxValue, Boolean isComplementary)
        {
            SdxModelItem modelItem;
            if (!Project_Header.Element.TryGetValue(data.Id, out modelItem))
            {
                return false;
            }

            // Get internal force and data.
            List<Int32> forceIdList = new List<Int32>();
            // forceIdList follows the key order of result, and index i in every array below refers
            // to the same measure.
            foreach (Int32 valueId in result.Keys)
            {
                if (modelItem.Result.Keys.Contains(valueId))
                {
                    forceIdList.Add(valueId);
                }
            }
            if (forceIdList.IsNullOrEmpty())
            {
                return false;
            }

            // Save data in array.
            data.IdRevit = modelItem.IdRevitMy;
            data.PhysicalMeasureIdArr = new Int32[forceIdList.Count];
            data.PhysicalMeasureNameArr = new String[forceIdList.Count];
            data.PhysicalMeasureStyleNameArr = new String[forceIdList.Count];
            data.PhysicalMeasureUnitNameArr = new String[forceIdList.Count];
            data.PhysicalMeasureScaleFactorArr = new Double[forceIdList.Count];
            data.IsPhysicalMeasureVectorArr = new Boolean[forceIdList.Count];
            data.PhysicalMeasureVectorArr = new XYZ[forceIdList.Count];
            data.PhysicalMeasureDisplayArr = new SdxData.EDisplaType[forceIdList.Count];
            data.PhysicalMeasureAbsoluteMaximumArr = new Double[forceIdList.Count];
            for (Int32 i = 0; i < forceIdList.Count; i++)
            {
                Int32 valueId = forceIdList[i];
                SdxData.EPhysical physical = SdxData.EPhysical.I_NULL;
                // This uses the same range mapping as Visualizer_SetElementResultUnits.
                if (valueId < (int)SdxData.EPhysical.I_RES_OTHER_NODE)
                {
                    physical = (SdxData.EPhysical)valueId;
                }
                else if (valueId >= (int)SdxData.EPhysical.I_RES_OTHER_NODE && valueId < (int)SdxData.EPhysical.I_RES_OTHER_BAR)
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_NODE;
                }
                else if (valueId >= (int)SdxData.EPhysical.I_RES_OTHER_BAR && valueId < (int)SdxData.EPhysical.I_RES_OTHER_SURF)
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_BAR;
                }
                else if (valueId >= (int)SdxData.EPhysical.I_RES_OTHER_SURF && valueId < (int)SdxData.EPhysical.I_RES_OTHER_SCALAR)
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_SURF;
                }
                else
                {
                    physical = SdxData.EPhysical.I_RES_OTHER_SCALAR;
                }
                // Standard ids get a generated name that depends on isComplementary; custom ids
                // take the name stored with the element's result.
                if (valueId < (int)SdxData.EPhysical.I_RES_OTHER_NODE)
                    data.PhysicalMeasureNameArr[i] = Visualizer_GetResultName(valueId, isComplementary);
                else
                    data.PhysicalMeasureNameArr[i] = modelItem.Result[valueId].PhysicalName;
                data.PhysicalMeasureIdArr[i] = valueId;
                // styleName, unitName, scaleFactor, minValue and maxValue must contain every kept
                // id, or the indexer throws KeyNotFoundException.
                data.PhysicalMeasureStyleNameArr[i] = styleName[valueId];
                data.PhysicalMeasureUnitNameArr[i] = unitName[valueId];
                data.PhysicalMeasureScaleFactorArr[i] = scaleFactor[valueId];
                data.IsPhysicalMeasureVectorArr[i] = modelItem.Result[valueId].IsVector;
                data.PhysicalMeasureDisplayArr[i] = modelItem.Result[valueId].DisplayType;
                SdxXyz physicalMeasureVec = modelItem.Result[valueId].Direction;
                data.PhysicalMeasureVectorArr[i] = new XYZ(physicalMeasureVec.X, physicalMeasureVec.Y, physicalMeasureVec.Z).Normalize();
                SdxData.EMeasure measure = SdxData.PhysicalMeasure[physical];
                // The absolute maximum is the larger magnitude of the two bounds: a minimum of
                // -12.5 and a maximum of 4 give 12.5.
                data.PhysicalMeasureAbsoluteMaximumArr[i] = Math.Max(Math.Abs(minValue[valueId]), Math.Abs(maxValue[valueId]));
            }
            // The three basis vectors of the element's local system are normalized and stored in
            // X, Y, Z order.
            data.Lcs = new XYZ[] {
                new XYZ(modelItem.Lcs.BasisX.X, modelItem.Lcs.BasisX.Y, modelItem.Lcs.BasisX.Z).Normalize(),
                new XYZ(modelItem.Lcs.BasisY.X, modelItem.Lcs.BasisY.Y, modelItem.Lcs.BasisY.Z).Normalize(),
                new XYZ(modelItem.Lcs.BasisZ.X, modelItem.Lcs.BasisZ.Y, modelItem.Lcs.BasisZ.Z).Normalize()
            };
            return true;
        }

        /// <summary>
        /// Resolves each Revit id key of elemAnalyticalId to a geometry object and a reference; the
        /// values of the map are not read. Id 0 is never stored in elemGeomRef. It is expanded into
        /// elemZeroGeomRef, which holds the nodes whose analytical models are visible in the active
        /// view and, when the user has a selection, selected. The method returns false on empty
        /// input, and when that expansion finds analytical models hidden or, with id 0 as the only
        /// request, finds nothing visible.
        /// </summary>
        private Boolean Visualizer_GetGeometry(Document document, Dictionary<Int32, Int32> elemAnalyticalId, 
            out Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elemGeomRef, out Dictionary<Int32, KeyValuePair<GeometryObject, Reference>> elemZeroGeomRef)
        {
            // Initialize elements.
            elemGeomRef = null;
            elemZeroGeomRef = null;
            if (elemAnalyticalId.IsNullOrEmpty())
            {
                return false;
            }
            elemGeomRef = new Dictionary<Int32, KeyValuePair<GeometryObject, Reference>>(elemAnalyticalId.Count);
            Boolean isElemZero = false;

            // Get all objects.
            foreach (Int32 idRevit in elemAnalyticalId.Keys)
            {
                if (idRevit == 0)
                {
                    isElemZero = true;
                }
                else
                {
                    GeometryObject geometryObject;
                    Reference reference;
                    // An id whose lookup fails still gets an entry, holding whatever geometry the
                    // helper left and a null reference, so callers see every requested id.
                    if (Visualizer_GetGeometry(document, idRevit, out geometryObject, out reference))
                    {
                        elemGeomRef[idRevit] = new KeyValuePair<GeometryObject, Reference>(geometryObject, reference);
                    }
                    else
                    {
                        elemGeomRef[idRevit] = new KeyValuePair<GeometryObject, Reference>(geometryObject, null);
                    }
                }
            }

            // Get set of geometry object for element zero.
            if (isElemZero && Project_Header.Node.Count > 0)
            {
                // Get all visible figure analitycal models.
                List<Int32> visibleAnalyticalModel;
                // Only node part 0 is expanded. The IdRelative of each node is passed on as the
                // Revit id whose analytical model is looked up.
                SortedList<Int32, SdxNode> partItem = Project_Header.Node[0];
                List<Int32> idRevitAll = new List<Int32>(partItem.Count);
                foreach (Int32 nodeId in partItem.Keys)
                {
                    idRevitAll.Add(partItem[nodeId].IdRelative);
                }
                // On this early return, elemGeomRef has already been filled and is still handed
                // out, but the result is false.
                if (!RevitHelpers.GetVisibleModelElementId(document.ActiveView, typeof(AnalyticalModel), out visibleAnalyticalModel))
                {
                    HandleMessage(new KeyValuePair<String, String>(Resources.String_CaptionWarning, Resources.Info_AnalyticalModelHidden));
                    return false;
                }
                // Each Revit id is mapped to its analytical model id, and only the pairs whose
                // analytical id is visible are kept.
                Dictionary<Int32, Int32> analyticalModel = RevitHelpers.GetElementAnalyticalModelIds(document, idRevitAll);
                // idVisibleRevit is a deferred query, so Count() and the foreach below each
                // evaluate it again.
                IEnumerable<KeyValuePair<Int32, Int32>> idVisibleRevit = analyticalModel.Where(
                    pair => visibleAnalyticalModel.Contains(pair.Value));

                // Check if all analytical model the user selected visible. You can show Array "idVisibleRevit" for checking.
                if (!Visualizer_SelectedElementAnalyticalId.IsNullOrEmpty())
                {
                    // A selection of a single entry with the value -1 leaves the visible set
                    // unfiltered. Any other selection keeps only pairs that match both the Revit
                    // id and the analytical id.
                    if (Visualizer_SelectedElementAnalyticalId.Count == 1 && Visualizer_SelectedElementAnalyticalId.Values.Contains(-1))
                    {
                    }
                    else
                    {
                        idVisibleRevit = idVisibleRevit.Where((KeyValuePair<Int32, Int32> pair) => Visualizer_SelectedElementAnalyticalId.Contains(pair));
                    }
                }
                // The warning applies only when id 0 was the sole request and nothing visible
                // remains. With other ids present, an empty expansion is accepted.
                if (elemAnalyticalId.Count == 1 && idVisibleRevit.Count() == 0)
                {
                    HandleMessage(new KeyValuePair<String, String>(Resources.String_CaptionWarning, Resources.Info_AnalyticalModelHiddenForSet));
                    return false;
                }

                // Get subset from visible elements.
                elemZeroGeomRef = new Dictionary<Int32, KeyValuePair<GeometryObject, Reference>>(idVisibleRevit.Count());
                foreach (KeyValuePair<Int32, Int32> pair in idVisibleRevit)
                {
                    KeyValuePair<GeometryObject, Reference> geometry;
                    // Geometry already gathered for an explicit id is reused; otherwise it is
                    // fetched. A failed fetch stores an entry with null geometry and a null
                    // reference.
                    if (!elemGeomRef.TryGetValue(pair.Key, out geometry))
                    {
                        GeometryObject geometryObject;
                        Reference reference;
                        if (Visualizer_GetGeometry(document, pair.Key, out geometryObject, out reference))
                        {
                            geometry = new KeyValuePair<GeometryObject, Reference>(geometryObject, reference);
                        }
                    }
                    elemZeroGeomRef[pair.Key] = geometry;
                }
            }
            return true;
        }

        /// <summary>
        /// Id 0 stands for the node-set placeholder and succeeds with null outputs, so a true
        /// result does not promise non-null geometry. An id with no element in the document returns
        /// false; otherwise RevitHelpers.GetGeometryObject decides the result.
        /// </summary>
        private Boolean Visualizer_GetGeometry(Document document, Int32 idRevit, out GeometryObject geomObject, out Reference geomReference)
        {
            // Initialize element.
            geomObject = null;
            geomReference = null;
            if (idRevit == 0)
            {
                return true;
            }

            // Get element object.
            Element elem = document.GetElement(new ElementId(idRevit));
            if (elem == null)
            {
                return false;
            }
            return RevitHelpers.GetGeometryObject(elem, out geomObject, out geomReference);
        }

        #endregion Methods
    }
}
