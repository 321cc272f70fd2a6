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
        protected bool SetHeaderElementsSurfaces(ICollection<ElementId> elements, Document revitDoc, List<MeasurementDescription> measurements)
        {
            foreach (var elementId in elements)
            {
                Element elementRevit = revitDoc.GetElement(elementId);
                if (elementRevit == null)
                    continue;
                var beng = (BuiltInCategory)elementRevit.Category.Id.IntegerValue;

                switch (beng)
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

                bool isTagit = ((beng == BuiltInCategory.OST_Walls) ||
                                (beng == BuiltInCategory.OST_WallAnalytical)) || (beng == BuiltInCategory.OST_WallsAnalyticalGeometry);
                if (beng == BuiltInCategory.OST_StructuralFoundation)
                {
                    ElementId idanal = elementRevit.GetAnalyticalModelId();
                    Element elem = revitDoc.GetElement(idanal);
                    var analcat = (BuiltInCategory?)elem?.Category.Id.IntegerValue;
                    if (analcat == BuiltInCategory.OST_IsolatedFoundationAnalytical) continue;
                }
                SdxModelItem modelItem = SdxModelItem.Create(this);
                if (beng == BuiltInCategory.OST_FloorAnalytical || beng == BuiltInCategory.OST_FloorsAnalyticalGeometry || beng == BuiltInCategory.OST_WallAnalytical ||
                    beng == BuiltInCategory.OST_FoundationSlabAnalytical || beng == BuiltInCategory.OST_WallsAnalyticalGeometry)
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
                modelItem.Lcs = SdxLcs.Create(modelItem);
                modelItem.Lcs.BasisX.Set(1.0, 0, 0);
                modelItem.Lcs.BasisY.Set(0, 1.0, 0);
                modelItem.Lcs.BasisZ.Set(0, 0, 1.0);
                int av = 0;
                foreach (var mm in measurements)
                {
                    if (SdxData.ResultSurfaceToPhysical.Keys.Contains(mm.Name))
                    {
                        SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(modelItem);
                        var s = SdxData.ResultSurfaceToPhysical[mm.Name];
                        resultItemInfo.Physical = s;
                        resultItemInfo.IdPhysical = (int)s;
                        resultItemInfo.PhysicalName = SdxData.PhysicaName[s];
                        resultItemInfo.Direction.Set(0.0, 0.0, 1.0);
                        resultItemInfo.IsVector = false;
#region " laminate "
                        SetModelItemResultInfo(modelItem, resultItemInfo, isTagit);
#endregion
                        switch (mm.ResultType)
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
                        SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(modelItem);
                        resultItemInfo.Physical = SdxData.EPhysical.I_RES_OTHER_SURF;
                        resultItemInfo.PhysicalName = mm.Name;
                        resultItemInfo.IdPhysical = (int)resultItemInfo.Physical + av;
                        resultItemInfo.Direction.Set(0.0, 0.0, 1.0);
                        resultItemInfo.IsVector = false;
#region " laminate "
                        SetModelItemResultInfo(modelItem, resultItemInfo, isTagit);
#endregion
                        switch (mm.ResultType)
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
                        av++;
                    }
                }
                if (measurements.Where(m => (m.HasResults && (m.Name == SurfaceResultType.ElementForce.ToString() ||
                    m.Name == SurfaceResultType.ElementStress.ToString() || m.Name == SurfaceResultType.ElementSurfaceVector.ToString()))).ToList().Count > 0)
                {
                    var _resultItemInfo = SdxResultItemInfo.Create(modelItem);
                    _resultItemInfo.Physical = SdxData.EPhysical.I_RES_DEFORMATION;
                    _resultItemInfo.IdPhysical = 3500;
                    _resultItemInfo.PhysicalName = "Deformation";
                    _resultItemInfo.DisplayType = SdxData.EDisplaType.DEFORMATION;
                    SetModelItemResultInfo(modelItem, _resultItemInfo, false);
                    modelItem.Result.Add(_resultItemInfo);
                }

                Element.Add(modelItem);
            }
            return true;
        }

        public void SetDataForEnvelopes(ResultsPackage package, Document revitDoc)
        {
            var isBars = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Linear).ToList().Count > 0;
            var isNode = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.NodeReaction).ToList().Count > 0;
            var isSurf = package.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Shell).ToList().Count > 0;

            string[] arrayResBar = Enum.GetNames(typeof(LinearResultType));
            string[] arrayResSurf = Enum.GetNames(typeof(SurfaceResultType));
            string[] arrayResNode = { "Force", "Moment", "Displacement", "Rotation" };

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
                SdxModelItem mI = Element[0];
                foreach (MeasurementDescription mI1 in measurementsNodeAll)
                {
                    List<SdxData.EPhysical> liEP = new List<SdxData.EPhysical>();

                    switch (mI1.Name)
                    {
                        case "Force":
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_TOP);
                            break;
                        case "Moment":
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_TOP);
                            break;
                        case "Displacement":
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP);
                            break;
                        case "Rotation":
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP);
                            break;
                    }
                    foreach (SdxData.EPhysical nol in liEP)
                    {
                        int s = (int)nol;
                        if (!mI.Result.Keys.Contains(s))
                        {
                            SdxResultItemInfo nol2 = SdxResultItemInfo.Create(mI);
                            nol2.Physical = nol;
                            nol2.IdPhysical = s;
                            nol2.PhysicalName = SdxData.PhysicaName[nol];
                            SetModelItemResultInfo(mI, nol2, false);
                            mI.Result.Add(nol2);
                        }
                    }
                }
            }
            if (isBars)
            {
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
        public void SetDataForEnvelopes(ResultsPackageDescriptor packageCloud, Document revitDoc)
        {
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
                SdxModelItem mI = Element[0];
                foreach (MeasurementDescription mI1 in measurementsNodeAll)
                {
                    List<SdxData.EPhysical> liEP = new List<SdxData.EPhysical>();

                    switch (mI1.Name)
                    {
                        case "Force":
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_FZ_TOP);
                            break;
                        case "Moment":
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_REACTION_MZ_TOP);
                            break;
                        case "Displacement":
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_UZ_TOP);
                            break;
                        case "Rotation":
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RX_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RY_TOP);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_BOTTOM);
                            liEP.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_NODE_RZ_TOP);
                            break;
                    }
                    foreach (SdxData.EPhysical nol in liEP)
                    {
                        int s = (int)nol;
                        if (!mI.Result.Keys.Contains(s))
                        {
                            SdxResultItemInfo nol2 = SdxResultItemInfo.Create(mI);
                            nol2.Physical = nol;
                            nol2.IdPhysical = s;
                            nol2.PhysicalName = SdxData.PhysicaName[nol];
                            SetModelItemResultInfo(mI, nol2, false);
                            mI.Result.Add(nol2);
                        }
                    }
                }
            }
            if (isBars)
            {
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
