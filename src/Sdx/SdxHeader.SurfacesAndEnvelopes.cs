/*
 * Builds the header's element and result descriptors for surface results and for envelope results
 * of a Revit analysis package. SetHeaderElementsSurfaces walks the given element ids and keeps
 * floors, walls and structural foundations that are not modelled as isolated foundations. For each
 * one it adds a model item to Element, carrying one result descriptor per measurement plus an
 * optional deformation entry. The two SetDataForEnvelopes overloads, one for a ResultsPackage and
 * one for a ResultsPackageDescriptor, run the same steps. They sort measurements into node, bar
 * and surface groups, attach node envelope descriptors to the first model item, then call the
 * element builders before the header-result builders.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using System.Linq;

namespace ResultsExplorer.Sdx
{
    public partial class SdxHeader : SdxMultiFormatItem
    {
        /// <summary>
        /// Appends a model item to Element for each element in elements whose category is a surface
        /// category, and returns true in every case. Each item gets one result descriptor per entry
        /// of measurements, in list order, so every kept element carries the same set of results.
        /// </summary>
        protected bool SetHeaderElementsSurfaces(ICollection<ElementId> elements, Document revitDoc, List<MeasurementDescription> measurements)
        {
            foreach (var elementId in elements)
            {
                // Ids that do not resolve in revitDoc are skipped, and no item is added for them.
                Element elementRevit = revitDoc.GetElement(elementId);
                if (elementRevit == null)
                    continue;
                // The category is taken by casting its integer id to BuiltInCategory, so any
                // category not listed in the switch below falls to default.
                var category = (BuiltInCategory)elementRevit.Category.Id.IntegerValue;

                // Only the listed surface categories pass. For any other category, the continue in
                // default applies to the enclosing foreach, not the switch, and moves on to the
                // next element.
                switch (category)
                {
                    case BuiltInCategory.OST_FoundationSlabAnalytical:
                    case BuiltInCategory.OST_WallAnalytical:
                    case BuiltInCategory.OST_FloorAnalytical:
                    case BuiltInCategory.OST_StructuralFoundation:
                    case BuiltInCategory.OST_FloorsAnalyticalGeometry:
                    case BuiltInCategory.OST_WallsAnalyticalGeometry:
                    case BuiltInCategory.OST_Floors:
                    case BuiltInCategory.OST_Walls:
                        break;
                    default:
                        continue;
                }

                // Vertical elements are the three wall categories. The flag goes to
                // SetModelItemResultInfo for each measurement entry, while the deformation entry
                // below is always passed false.
                bool isVertElem = ((category == BuiltInCategory.OST_Walls) ||
                                (category == BuiltInCategory.OST_WallAnalytical)) || (category == BuiltInCategory.OST_WallsAnalyticalGeometry);
                // A structural foundation is kept only when its analytical element is not an
                // isolated foundation, so isolated foundations are dropped here. If the analytical
                // id does not resolve, elem and analcat are null, the comparison is false and the
                // foundation is kept.
                if (category == BuiltInCategory.OST_StructuralFoundation)
                {
                    ElementId idanal = elementRevit.GetAnalyticalModelId();
                    Element elem = revitDoc.GetElement(idanal);
                    var analcat = (BuiltInCategory?)elem?.Category.Id.IntegerValue;
                    if (analcat == BuiltInCategory.OST_IsolatedFoundationAnalytical) continue;
                }
                // The item is created with this header as owner but is added to Element only at
                // the end of this iteration.
                SdxModelItem modelItem = SdxModelItem.Create(this);
                // For analytical categories the stored id is that of the element the
                // AnalyticalModel points to, so the item refers to that element rather than the
                // analytical one. This branch requires the element to be an AnalyticalModel.
                // Physical categories keep their own id.
                if (category == BuiltInCategory.OST_FloorAnalytical || category == BuiltInCategory.OST_FloorsAnalyticalGeometry || category == BuiltInCategory.OST_WallAnalytical ||
                    category == BuiltInCategory.OST_FoundationSlabAnalytical || category == BuiltInCategory.OST_WallsAnalyticalGeometry)
                {
                    var eElement = revitDoc.GetElement((elementRevit as AnalyticalModel).GetElementId());
                    modelItem.IdRevit = eElement.Id.IntegerValue;
                    modelItem.IdRevitMy = eElement.Id;

                }
                else
                {
                    modelItem.IdRevit = elementId.IntegerValue;
                    modelItem.IdRevitMy = elementId;
                }
                // Every surface item gets the global axes as its local system: unit X, Y and Z
                // vectors in that order.
                modelItem.Lcs = SdxLcs.Create(modelItem);
                modelItem.Lcs.BasisX.Set(1.0, 0, 0);
                modelItem.Lcs.BasisY.Set(0, 1.0, 0);
                modelItem.Lcs.BasisZ.Set(0, 0, 1.0);
                // Counter for measurements with no entry in ResultSurfaceToPhysical. It restarts
                // at zero for each element, so with the same measurement list an unmapped
                // measurement gets the same IdPhysical on every element.
                int otherIndex = 0;
                foreach (var measurement in measurements)
                {
                    // Measurements known to ResultSurfaceToPhysical take their physical kind,
                    // numeric id and display name from the SdxData tables.
                    if (SdxData.ResultSurfaceToPhysical.Keys.Contains(measurement.Name))
                    {
                        SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(modelItem);
                        var physical = SdxData.ResultSurfaceToPhysical[measurement.Name];
                        resultItemInfo.Physical = physical;
                        resultItemInfo.IdPhysical = (int)physical;
                        resultItemInfo.PhysicalName = SdxData.PhysicaName[physical];
                        // Direction is fixed to +Z and the entry is marked non-vector, whatever
                        // the measurement's result type.
                        resultItemInfo.Direction.Set(0.0, 0.0, 1.0);
                        resultItemInfo.IsVector = false;
                        SetModelItemResultInfo(modelItem, resultItemInfo, isVertElem);
                        // Result types other than Shell, SurfaceVector and SurfaceDiagram leave
                        // DisplayType at whatever SdxResultItemInfo.Create gave it.
                        switch (measurement.ResultType)
                        {
                            case MeasurementResultType.Shell:
                                resultItemInfo.DisplayType = SdxData.EDisplaType.MAP;
                                break;
                            case MeasurementResultType.SurfaceVector:
                                resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                                break;
                            case MeasurementResultType.SurfaceDiagram:
                                resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                                break;
                        }
                        modelItem.Result.Add(resultItemInfo);
                    }
                    else
                    {
                        // Unmapped measurements all share the I_RES_OTHER_SURF kind and use the
                        // raw measurement name as display name.
                        SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(modelItem);
                        resultItemInfo.Physical = SdxData.EPhysical.I_RES_OTHER_SURF;
                        resultItemInfo.PhysicalName = measurement.Name;
                        // Ids are offset by position among unmapped measurements. If
                        // I_RES_OTHER_SURF is N, the first unmapped measurement gets N, the second
                        // N + 1, and so on.
                        resultItemInfo.IdPhysical = (int)resultItemInfo.Physical + otherIndex;
                        resultItemInfo.Direction.Set(0.0, 0.0, 1.0);
                        resultItemInfo.IsVector = false;
                        SetModelItemResultInfo(modelItem, resultItemInfo, isVertElem);
                        switch (measurement.ResultType)
                        {
                            case MeasurementResultType.Shell:
                                resultItemInfo.DisplayType = SdxData.EDisplaType.MAP;
                                break;
                            case MeasurementResultType.SurfaceVector:
                                resultItemInfo.DisplayType = SdxData.EDisplaType.VECTOR;
                                break;
                            case MeasurementResultType.SurfaceDiagram:
                                resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                                break;
                        }
                        modelItem.Result.Add(resultItemInfo);
                        // Incremented only on this branch, so mapped measurements consume no
                        // offsets.
                        otherIndex++;
                    }
                }
                // One deformation entry is added after the per-measurement entries when any
                // measurement named ElementForce, ElementStress or ElementSurfaceVector has
                // results. Measurements without results still get their own entries above but do
                // not trigger this one.
                if (measurements.Where(m => (m.HasResults && (m.Name == SurfaceResultType.ElementForce.ToString() ||
                    m.Name == SurfaceResultType.ElementStress.ToString() || m.Name == SurfaceResultType.ElementSurfaceVector.ToString()))).ToList().Count > 0)
                {
                    var _resultItemInfo = SdxResultItemInfo.Create(modelItem);
                    _resultItemInfo.Physical = SdxData.EPhysical.I_RES_DEFORMATION;
                    _resultItemInfo.IdPhysical = (int)SdxData.EPhysical.I_RES_DEFORMATION;
                    _resultItemInfo.PhysicalName = "Deformation";
                    _resultItemInfo.DisplayType = SdxData.EDisplaType.DEFORMATION;
                    // The deformation entry is passed false for the vertical flag even on walls,
                    // and is added regardless of the element's category.
                    SetModelItemResultInfo(modelItem, _resultItemInfo, false);
                    modelItem.Result.Add(_resultItemInfo);
                }

                Element.Add(modelItem);
            }
            return true;
        }

        /// <summary>
        /// Builds envelope descriptors from a ResultsPackage. Each flag is true when any
        /// measurement of that result type has results, tested before the name filter below. A flag
        /// can therefore be true while its filtered list is empty, and the builders then receive an
        /// empty list.
        /// </summary>
        public void SetDataForEnvelopes(ResultsPackage package, Document revitDoc)
        {
            var isBars = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Linear).ToList().Count > 0;
            var isNode = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.NodeReaction).ToList().Count > 0;
            var isSurf = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Shell).ToList().Count > 0;

            // Accepted names per group: bar and surface measurements must match a LinearResultType
            // or SurfaceResultType enum name, and node reactions must match one of the four names
            // handled by the switch below.
            string[] arrayResBar = Enum.GetNames(typeof(LinearResultType));
            string[] arrayResSurf = Enum.GetNames(typeof(SurfaceResultType));
            string[] arrayResNode = { "Force", "Moment", "Displacement", "Rotation" };

            // Each list keeps only measurements with results whose type and name both match the
            // group.
            List<MeasurementDescription> measurementsNodeAll = package.Measurements.Where(m =>
               m.HasResults && (m.ResultType == MeasurementResultType.NodeReaction &&
               arrayResNode.Contains(m.Name))).ToList();
            List<MeasurementDescription> measurementsBarsAll = package.Measurements.Where(m =>
                m.HasResults && (m.ResultType == MeasurementResultType.Linear &&
                arrayResBar.Contains(m.Name))).ToList();
            List<MeasurementDescription> measurementsSurfacesAll = package.Measurements.Where(m =>
               m.HasResults && (m.ResultType == MeasurementResultType.Shell &&
                                arrayResSurf.Contains(m.Name))).ToList();

            if (isNode)
            {
                // Node envelopes are attached to the first model item in Element, so Element must
                // already hold at least one item whenever any node reaction has results.
                SdxModelItem modelItem = Element[0];
                foreach (MeasurementDescription measurement in measurementsNodeAll)
                {
                    // Each node measurement expands to six physicals, a bottom and a top value for
                    // each of the X, Y and Z components. For example, Moment gives MX, MY and MZ,
                    // each as bottom and top.
                    List<SdxData.EPhysical> physicals = new List<SdxData.EPhysical>();

                    switch (measurement.Name)
                    {
                        case "Force":
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_TOP);
                            break;
                        case "Moment":
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_TOP);
                            break;
                        case "Displacement":
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP);
                            break;
                        case "Rotation":
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP);
                            break;
                    }
                    foreach (SdxData.EPhysical physical in physicals)
                    {
                        int idPhysical = (int)physical;
                        // Result is checked by IdPhysical and existing ids are skipped. A repeated
                        // call, or the same name appearing twice, therefore adds each physical
                        // only once.
                        if (!modelItem.Result.Keys.Contains(idPhysical))
                        {
                            SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(modelItem);
                            resultItemInfo.Physical = physical;
                            resultItemInfo.IdPhysical = idPhysical;
                            resultItemInfo.PhysicalName = SdxData.PhysicaName[physical];
                            // Node envelope entries are always passed false for the vertical flag.
                            SetModelItemResultInfo(modelItem, resultItemInfo, false);
                            modelItem.Result.Add(resultItemInfo);
                        }
                    }
                }
            }
            // Elements are built for bars and surfaces before any header-level result set, and the
            // header results then run in node, bar, surface order.
            if (isBars)
            {
                // Both element builders receive every element of the package, not only those that
                // carry results of their type.
                SetHeaderElementsBarsEnvelope(package.ElementIds, revitDoc, measurementsBarsAll);
            }
            if (isSurf)
            {
                SetHeaderElementsSurfacesEnvelope(package.ElementIds, revitDoc, measurementsSurfacesAll);
            }
            if (isNode)
            {
                SetHeaderResultsForNodeEnvelope(measurementsNodeAll);
            }
            if (isBars)
            {
                SetHeaderResultsForEnvelope(measurementsBarsAll);
            }
            if (isSurf)
            {
                SetHeaderResultsForEnvelope(measurementsSurfacesAll);
            }
        }
        /// <summary>
        /// Same steps as the ResultsPackage overload, read from a package descriptor. The only
        /// difference is that elements come from packageCloud.Elements instead of ElementIds, so a
        /// change to one overload needs the same change in the other.
        /// </summary>
        public void SetDataForEnvelopes(ResultsPackageDescriptor packageCloud, Document revitDoc)
        {
            // As in the other overload, these flags ignore measurement names, so they can be true
            // while the filtered lists are empty.
            var isBars = packageCloud.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Linear).ToList().Count > 0;
            var isNode = packageCloud.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.NodeReaction).ToList().Count > 0;
            var isSurf = packageCloud.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Shell).ToList().Count > 0;

            string[] arrayResBar = Enum.GetNames(typeof(LinearResultType));
            string[] arrayResSurf = Enum.GetNames(typeof(SurfaceResultType));
            string[] arrayResNode = { "Force", "Moment", "Displacement", "Rotation" };

            List<MeasurementDescription> measurementsNodeAll = packageCloud.Measurements.Where(m =>
               m.HasResults && (m.ResultType == MeasurementResultType.NodeReaction &&
               arrayResNode.Contains(m.Name))).ToList();
            List<MeasurementDescription> measurementsBarsAll = packageCloud.Measurements.Where(m =>
                m.HasResults && (m.ResultType == MeasurementResultType.Linear &&
                arrayResBar.Contains(m.Name))).ToList();
            List<MeasurementDescription> measurementsSurfacesAll = packageCloud.Measurements.Where(m =>
               m.HasResults && (m.ResultType == MeasurementResultType.Shell &&
                                arrayResSurf.Contains(m.Name))).ToList();

            if (isNode)
            {
                // As in the other overload, Element must hold at least one item here when node
                // reactions have results.
                SdxModelItem modelItem = Element[0];
                foreach (MeasurementDescription measurement in measurementsNodeAll)
                {
                    List<SdxData.EPhysical> physicals = new List<SdxData.EPhysical>();

                    switch (measurement.Name)
                    {
                        case "Force":
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_TOP);
                            break;
                        case "Moment":
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_TOP);
                            break;
                        case "Displacement":
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP);
                            break;
                        case "Rotation":
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM);
                            physicals.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP);
                            break;
                    }
                    foreach (SdxData.EPhysical physical in physicals)
                    {
                        int idPhysical = (int)physical;
                        // Ids already present in Result are skipped, as in the other overload.
                        if (!modelItem.Result.Keys.Contains(idPhysical))
                        {
                            SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(modelItem);
                            resultItemInfo.Physical = physical;
                            resultItemInfo.IdPhysical = idPhysical;
                            resultItemInfo.PhysicalName = SdxData.PhysicaName[physical];
                            SetModelItemResultInfo(modelItem, resultItemInfo, false);
                            modelItem.Result.Add(resultItemInfo);
                        }
                    }
                }
            }
            if (isBars)
            {
                // The bar and surface element builders run before the header-level results, in the
                // same order as the ResultsPackage overload.
                SetHeaderElementsBarsEnvelope(packageCloud.Elements, revitDoc, measurementsBarsAll);
            }
            if (isSurf)
            {
                SetHeaderElementsSurfacesEnvelope(packageCloud.Elements, revitDoc, measurementsSurfacesAll);
            }
            if (isNode)
            {
                SetHeaderResultsForNodeEnvelope(measurementsNodeAll);
            }
            if (isBars)
            {
                SetHeaderResultsForEnvelope(measurementsBarsAll);
            }
            if (isSurf)
            {
                SetHeaderResultsForEnvelope(measurementsSurfacesAll);
            }
        }
    }

}
