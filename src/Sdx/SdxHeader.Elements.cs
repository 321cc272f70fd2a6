/*
 * Builds header data from a Revit document. It registers the model's load cases and load
 * combinations, creates one model item for each accepted bar element with a result descriptor per
 * measurement, and adds bottom/top envelope descriptors to bar and surface items that are already
 * registered. Data flows from Revit element ids, through category filters, into SdxModelItem and
 * SdxResultItemInfo objects kept in the header's shared LoadCase and Element collections. The
 * envelope methods only look items up in Element and never add them, so the items must be
 * registered first, as SetHeaderElementsBars does for bars. Each method returns true once its loop
 * ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.ResultsBuilder;

namespace ResultsExplorer.Sdx
{
  // ----------------------------------------------------------------
  // ----------------------------------------------------------------
  public partial class SdxHeader : SdxMultiFormatItem
  {
    // ----------------------------------------------------------------
    protected bool SetHeaderLoadCases(ICollection<ElementId> elems, Document revitDoc)
    {
      // Collects every LoadCase element of the document whether or not it appears in elems; elems
      // only decides which cases are flagged as carrying results. Cases and combinations end up in
      // the same LoadCase collection, cases first and then combinations, each in collector order.
      ICollection<ElementId> loadCases = new FilteredElementCollector(revitDoc)
                                         .OfClass(typeof(LoadCase)).ToElementIds();
      foreach (ElementId loadCaseId in loadCases)
      {
        Element elem = revitDoc.GetElement(loadCaseId);
        SdxLoadCase loadCase = SdxLoadCase.Create(this);

        // A case counts as non-empty only when its id is in elems. For example, with cases 101 and
        // 102 and elems holding only 101, case 101 gets IsNotEmpty true and 102 gets false.
        // IsCombination stays at its default for plain cases.
        loadCase.Id = loadCaseId;
        loadCase.IsEnvelope = false;
        loadCase.IsNotEmpty = elems.Contains(loadCaseId);
        loadCase.Name = elem.Name;
        LoadCase.Add(loadCase);
      }

      ICollection<ElementId> loadCombinations = new FilteredElementCollector(revitDoc)
                                                .OfClass(typeof(LoadCombination)).ToElementIds();
      foreach (ElementId loadCombinationId in loadCombinations)
      {
        Element elem = revitDoc.GetElement(loadCombinationId);
        // The collector was filtered by the LoadCombination class, so the as-cast yields the
        // combination for each id returned here.
        LoadCombination loadCombination = elem as LoadCombination;

        SdxLoadCase loadCase = SdxLoadCase.Create(this);
        loadCase.Id = loadCombinationId;
        // The combination type sets at most one flag: Envelope sets IsEnvelope, Linear sets
        // IsCombination, and any other type leaves both false. Combinations are always marked
        // non-empty without consulting elems.
        loadCase.IsEnvelope = loadCombination.Type == LoadCombinationType.Envelope;
        loadCase.IsCombination = loadCombination.Type == LoadCombinationType.Linear;
        loadCase.IsNotEmpty = true;
        loadCase.Name = elem.Name;
        LoadCase.Add(loadCase);
      }
      return true;
    }
    // ----------------------------------------------------------------
    protected bool SetHeaderElementsBarsEnvelope(ICollection<ElementId> elements, Document revitDoc, List<MeasurementDescription> measurements)
    {
      // Adds bottom and top envelope result descriptors to bar items already stored in Element.
      // Ids that no longer resolve to an element are skipped. Only framing, columns and the three
      // analytical bar categories are handled, so foundations and line boundary conditions
      // accepted by SetHeaderElementsBars get no envelope entries here.
      foreach (ElementId elementId in elements)
      {
        Element elem = revitDoc.GetElement(elementId);
        if (elem == null)
          continue;

        BuiltInCategory builtInCat = (BuiltInCategory)(elem.Category.Id.IntegerValue);

        if ( builtInCat == BuiltInCategory.OST_StructuralFraming ||
             builtInCat == BuiltInCategory.OST_StructuralColumns ||
             builtInCat == BuiltInCategory.OST_BeamAnalytical ||
             builtInCat == BuiltInCategory.OST_ColumnAnalytical ||
             builtInCat == BuiltInCategory.OST_BraceAnalytical
           )
        {
          // The lookup key defaults to the element's own id, which matches the IdRevit that
          // SetHeaderElementsBars gives physical framing and columns.
          int key = elementId.IntegerValue;

          if (builtInCat == BuiltInCategory.OST_BeamAnalytical ||
            builtInCat == BuiltInCategory.OST_ColumnAnalytical ||
            builtInCat == BuiltInCategory.OST_BraceAnalytical
            )
          {
            // For an analytical beam, column or brace, the key becomes the id returned by
            // GetElementId, the same id SetHeaderElementsBars stores in IdRevit for these
            // categories. If the element is not an AnalyticalModel, the key stays the element's
            // own id.
            if (elem is AnalyticalModel)
            {
              key = (elem as AnalyticalModel).GetElementId().IntegerValue;
            }
          }

          // Element is only read here, never filled, so an item under this key must already exist
          // before this method runs.
          SdxModelItem item = Element[key];
          foreach (MeasurementDescription measureDesc in measurements)
          {
            // enumList is rebuilt for each measurement. A name missing from ResultBarToPhysical,
            // or one mapped to a quantity outside the cases below, leaves the list empty and adds
            // nothing.
            List<SdxData.EPhysical> enumList = new List<SdxData.EPhysical>();
            if (SdxData.ResultBarToPhysical.Keys.Contains(measureDesc.Name))
            {
              // Each supported base quantity expands to its _BOTTOM and _TOP pair, in that order.
              // For example, a measurement mapped to I_EVT_FORCE_BAR_FX yields
              // I_EVT_FORCE_BAR_FX_BOTTOM and then I_EVT_FORCE_BAR_FX_TOP. The cases cover bar
              // forces, moments, displacements, rotations and stresses.
              switch (SdxData.ResultBarToPhysical[measureDesc.Name])
              {
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FX:
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_FX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_FX_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FY:
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_FY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_FY_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ:
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_FZ_TOP);
                  break;

                case SdxData.EPhysical.I_EVT_FORCE_BAR_MX:
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_MX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_MX_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MY:
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_MY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_MY_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ:
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_FORCE_BAR_MZ_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX:
                  enumList.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY:
                  enumList.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ:
                  enumList.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ_TOP);
                  break;

                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RX:
                  enumList.Add(SdxData.EPhysical.I_EVT_ROTATION_BAR_RX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_ROTATION_BAR_RX_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RY:
                  enumList.Add(SdxData.EPhysical.I_EVT_ROTATION_BAR_RY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_ROTATION_BAR_RY_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ:
                  enumList.Add(SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_ROTATION_BAR_RZ_TOP);
                  break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ_TOP);
                  break;

                case SdxData.EPhysical.I_EVT_STRESS_BAR_SFX:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SFX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SFX_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y_TOP);
                  break;
                case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z:
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z_TOP);
                  break;
              }
              foreach (SdxData.EPhysical enumPhysical in enumList )
              {
                int iPhysical = (int)enumPhysical;
                // The enum's integer value is both the physical id and the value tested against
                // item.Result keys. A pair member already present, whether from an earlier
                // measurement mapping to the same quantity or from an earlier call, is therefore
                // not added twice.
                if ( !item.Result.Keys.Contains(iPhysical) )
                {
                  SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(item);
                  // Envelope entries are always diagrams, and SetModelItemResultInfo gets false
                  // for the vertical flag whatever the category, whereas SetHeaderElementsBars
                  // passes true for columns.
                  resultItemInfo.DisplayType = SdxData.EDisplaType.DIAGRAM;
                  resultItemInfo.Physical = enumPhysical;
                  resultItemInfo.IdPhysical = iPhysical;
                  resultItemInfo.PhysicalName = SdxData.PhysicaName[ enumPhysical ];
                  SetModelItemResultInfo(item, resultItemInfo, false);
                  item.Result.Add(resultItemInfo);
                }
              }
            }
          }
        }
      }

      return true;
    }
    // ----------------------------------------------------------------
    protected bool SetHeaderElementsBars(ICollection<ElementId> elements, Document revitDoc, List<MeasurementDescription> measurements)
    {
      // Creates one SdxModelItem per accepted bar-like element, fills its ids and local coordinate
      // system, attaches a result descriptor for every measurement, and then adds the item to
      // Element. Ids that do not resolve to an element are skipped.
      foreach (ElementId elementId in elements)
      {
        Element elem = revitDoc.GetElement(elementId);
        if (elem == null)
          continue;

        BuiltInCategory builtInCat = (BuiltInCategory)(elem.Category.Id.IntegerValue);

        if ( builtInCat == BuiltInCategory.OST_StructuralFoundation ||
              builtInCat == BuiltInCategory.OST_StructuralColumns ||
              builtInCat == BuiltInCategory.OST_StructuralFraming ||
              builtInCat == BuiltInCategory.OST_BeamAnalytical ||
             builtInCat == BuiltInCategory.OST_ColumnAnalytical ||
             builtInCat == BuiltInCategory.OST_BraceAnalytical ||
             builtInCat == BuiltInCategory.OST_BoundaryConditions
           )
        {
          // Only physical or analytical columns count as vertical. This flag goes to every
          // SetModelItemResultInfo call for the item except the one for the deformation entry.
          bool isVertElem = builtInCat == BuiltInCategory.OST_StructuralColumns ||
                              builtInCat == BuiltInCategory.OST_ColumnAnalytical;

          // Inside this switch, continue applies to the enclosing foreach, so a rejected element
          // is skipped before any item is created for it.
          switch (builtInCat)
          {
            case BuiltInCategory.OST_StructuralFoundation:
              {
                // A structural foundation is kept only if its analytical element is in the
                // wall-foundation analytical category. A foundation with no analytical element
                // yields a null category, which also fails the test, so it is skipped.
                ElementId idAnal = elem.GetAnalyticalModelId();
                Element elemAnal = revitDoc.GetElement(idAnal);
                BuiltInCategory? analBuiltInCat = (BuiltInCategory?)(elemAnal?.Category.Id.IntegerValue);
                if (analBuiltInCat != BuiltInCategory.OST_WallFoundationAnalytical)
                  continue;
              }
              break;
            case BuiltInCategory.OST_BoundaryConditions:
              {
                BoundaryConditions boundaryConditions = elem as BoundaryConditions;
                // Only line boundary conditions are treated as bars; boundary conditions of any
                // other type are skipped.
                if (boundaryConditions.GetBoundaryConditionsType() != BoundaryConditionsType.Line)
                  continue;
              }

              break;

            default:
              break;
          }

          // The item is created here but joins Element only at the end of this iteration, after
          // all its results are set.
          SdxModelItem item = SdxModelItem.Create(this);

          if (builtInCat == BuiltInCategory.OST_BeamAnalytical ||
            builtInCat == BuiltInCategory.OST_ColumnAnalytical ||
            builtInCat == BuiltInCategory.OST_BraceAnalytical
            )
          {
            // For analytical bars, the ids and the local coordinate system come from the element
            // returned by GetElementId, not from the analytical element itself.
            // SetHeaderElementsBarsEnvelope computes its lookup key from the same id.
            AnalyticalModel analyticalModel = (elem as AnalyticalModel);
            Element elemAnal = revitDoc.GetElement(analyticalModel.GetElementId());

            item.IdRevit = elemAnal.Id.IntegerValue;
            item.IdRevitMy = elemAnal.Id;

            SetElementLcsBar(item, elemAnal);
          }
          else
          {
            if (builtInCat == BuiltInCategory.OST_BoundaryConditions)
            {
              BoundaryConditions boundaryConditions = elem as BoundaryConditions;
              if (boundaryConditions.GetBoundaryConditionsType() != BoundaryConditionsType.Line)
                continue;

              // A line boundary condition takes the ids of its host element, while its local
              // coordinate system is still computed from the boundary condition element itself.
              item.IdRevit = boundaryConditions.HostElement.Id.IntegerValue;
              item.IdRevitMy = boundaryConditions.HostElement.Id;
            }
            else
            {
              // Physical framing, columns and accepted structural foundations keep their own
              // element id.
              item.IdRevit = elementId.IntegerValue;
              item.IdRevitMy = elementId;
            }
            SetElementLcsBar(item, elem);
          }

          // m counts the measurements that have no entry in ResultBarToPhysical, giving each of
          // them a distinct id offset from I_RES_OTHER_BAR.
          int m = 0; 
          foreach (MeasurementDescription measureDesc in measurements)
          {
            if (SdxData.ResultBarToPhysical.Keys.Contains(measureDesc.Name))
            {
              // A mapped measurement takes its physical quantity, integer id and display name from
              // the SdxData tables. The PhysicaName lookup needs an entry for every mapped
              // quantity.
              SdxResultItemInfo res = SdxResultItemInfo.Create(item);
              res.Physical = SdxData.ResultBarToPhysical[measureDesc.Name];
              res.IdPhysical = (int)SdxData.ResultBarToPhysical[measureDesc.Name];
              res.PhysicalName = SdxData.PhysicaName[SdxData.ResultBarToPhysical[measureDesc.Name]];

              // Diagram and Vector results set the matching display type; any other result type
              // leaves DisplayType unchanged by this switch.
              switch (measureDesc.ResultType)
              {
                case MeasurementResultType.Diagram:
                  res.DisplayType = SdxData.EDisplaType.DIAGRAM;
                  break;
                case MeasurementResultType.Vector:
                  res.DisplayType = SdxData.EDisplaType.VECTOR;
                  break;
              }

              SetModelItemResultInfo(item, res, isVertElem);
              item.Result.Add(res);

              // Reduction factors bring a second, diagram-only entry for
              // I_LTD_REDUCTION_PERCENTAGE, added right after the factors entry.
              if (res.Physical == SdxData.EPhysical.I_LTD_REDUCTION_FACTORS)
              {
                res = SdxResultItemInfo.Create(item);
                res.Physical = SdxData.EPhysical.I_LTD_REDUCTION_PERCENTAGE;
                res.IdPhysical = (int)res.Physical;
                res.PhysicalName = SdxData.PhysicaName[res.Physical];
                res.DisplayType = SdxData.EDisplaType.DIAGRAM;
                SetModelItemResultInfo(item, res, isVertElem);
                item.Result.Add(res);
              }
            }
            else
            {
              // All unmapped measurements share the physical I_RES_OTHER_BAR and keep the
              // measurement name as their display name; only IdPhysical tells them apart.
              SdxResultItemInfo res = SdxResultItemInfo.Create(item);
              res.Physical = SdxData.EPhysical.I_RES_OTHER_BAR;
              res.PhysicalName = measureDesc.Name;
              // For example, with three measurements where the first and third are unmapped, the
              // first gets I_RES_OTHER_BAR + 0 and the third gets I_RES_OTHER_BAR + 1, because m
              // advances only on this branch.
              res.IdPhysical =  (int)res.Physical + m;

              switch (measureDesc.ResultType)
              {
                case MeasurementResultType.Diagram:
                  res.DisplayType = SdxData.EDisplaType.DIAGRAM;
                  break;
                case MeasurementResultType.Vector:
                  res.DisplayType = SdxData.EDisplaType.VECTOR;
                  break;
              }

              SetModelItemResultInfo(item, res, isVertElem);
              item.Result.Add(res);
              m++;
            }
          }

          // A Deformation entry is added when at least one measurement has results and carries the
          // name of either the relative or the absolute SF bar deformation force effect. If both
          // qualify, only one entry is still added.
          List<MeasurementDescription> measureList = measurements.Where(measure => measure.HasResults &&
                                                      ( measure.Name == LinearResultType.SFBarRelativeDeformationForceEffects.ToString()
                                                        ||
                                                        measure.Name == LinearResultType.SFBarDeformationForceEffects.ToString()
                                                       )
                                                     ).ToList();

          if (measureList.Count > 0)
          {
            SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(item);
            resultItemInfo.Physical = SdxData.EPhysical.I_RES_DEFORMATION;
            resultItemInfo.PhysicalName = "Deformation";
            resultItemInfo.DisplayType = SdxData.EDisplaType.DEFORMATION;
            resultItemInfo.IdPhysical = (int)SdxData.EPhysical.I_RES_DEFORMATION;
            // The deformation entry uses a fixed name instead of a PhysicaName lookup, has the
            // DEFORMATION display type, and gets the vertical flag false even for columns.
            SetModelItemResultInfo(item, resultItemInfo, false);
            item.Result.Add(resultItemInfo);
          }

          // The item joins Element only after all its results are attached; the envelope pass
          // later looks it up there.
          Element.Add(item);
        }
      }

      return true;
    }
    // ----------------------------------------------------------------
    protected bool SetHeaderElementsSurfacesEnvelope(ICollection<ElementId> elements, Document revitDoc, List<MeasurementDescription> measurements)
    {
      // Adds bottom and top map descriptors to surface items already in Element, covering
      // analytical and physical floors and walls, foundation slabs and structural foundations.
      // Unlike the bar envelope, it does not call SetModelItemResultInfo and sets the direction
      // and vector flag itself.
      foreach (ElementId elementId in elements)
      {
        Element elem = revitDoc.GetElement(elementId);
        if (elem == null)
          continue;

        BuiltInCategory builtInCat = (BuiltInCategory)(elem.Category.Id.IntegerValue);

        if ( builtInCat == BuiltInCategory.OST_FoundationSlabAnalytical ||
             builtInCat == BuiltInCategory.OST_WallAnalytical ||
             builtInCat == BuiltInCategory.OST_FloorAnalytical ||
             builtInCat == BuiltInCategory.OST_StructuralFoundation ||
             builtInCat == BuiltInCategory.OST_FloorsAnalyticalGeometry ||
             builtInCat == BuiltInCategory.OST_WallsAnalyticalGeometry ||
             builtInCat == BuiltInCategory.OST_Floors ||
             builtInCat == BuiltInCategory.OST_Walls
           )
        {
          // A structural foundation whose analytical element is an isolated-foundation analytical
          // element is skipped. One with no analytical element gives a null category and is kept.
          if (builtInCat == BuiltInCategory.OST_StructuralFoundation)
          {
            ElementId analId = elem.GetAnalyticalModelId();
            Element analElem = revitDoc.GetElement(analId);
            BuiltInCategory? analBuiltInCat = (BuiltInCategory?)(analElem?.Category.Id.IntegerValue);
            if (analBuiltInCat == BuiltInCategory.OST_IsolatedFoundationAnalytical)
              continue;
          }

          // key starts at -1, but every accepted category assigns it in the branch below.
          int key = -1;
          if (builtInCat == BuiltInCategory.OST_FloorAnalytical ||
              builtInCat == BuiltInCategory.OST_FloorsAnalyticalGeometry ||
              builtInCat == BuiltInCategory.OST_WallAnalytical ||
              builtInCat == BuiltInCategory.OST_FoundationSlabAnalytical ||
              builtInCat == BuiltInCategory.OST_WallsAnalyticalGeometry
            )
          {
            // For analytical surfaces, the key is the id of the element returned by GetElementId.
            // Physical floors, walls and foundations use their own element id.
            Element surfaceAnal = revitDoc.GetElement((elem as AnalyticalModel).GetElementId());
            key = surfaceAnal.Id.IntegerValue;
          }
          else
            key = elementId.IntegerValue;

          // As in the bar envelope, Element is only read here, so an item under key must already
          // be registered.
          SdxModelItem item = Element[key];

          foreach (MeasurementDescription measureDesc in measurements)
          {
            List<SdxData.EPhysical> enumList = new List<SdxData.EPhysical>();
            // Each mapped surface quantity expands into a _BOTTOM/_TOP pair. For example,
            // I_FRT_DETAILED_MXX becomes I_FRT_DETAILED_MXX_BOTTOM and then
            // I_FRT_DETAILED_MXX_TOP. Quantities outside the cases below add nothing.
            if (SdxData.ResultSurfaceToPhysical.Keys.Contains(measureDesc.Name))
            {
              switch (SdxData.ResultSurfaceToPhysical[measureDesc.Name])
              {
                case SdxData.EPhysical.I_FRT_DETAILED_NXX:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_NXX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_NXX_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_NYY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_NYY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_NYY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_NXY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_NXY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_NXY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_QXX:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_QXX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_QXX_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_QYY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_QYY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_QYY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_MXX:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_MXX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_MXX_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_MYY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_MYY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_MYY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_MXY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_MXY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_MXY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX:
                  enumList.Add(SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UX_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ:
                  enumList.Add(SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DISPLACEMENT_NODE_UZ_TOP);
                  break;

                case SdxData.EPhysical.I_FRT_DETAILED_SXX:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_SXX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_SXX_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_SYY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_SYY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_SYY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_SXY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_SXY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_SXY_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_TXX:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_TXX_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_TXX_TOP);
                  break;
                case SdxData.EPhysical.I_FRT_DETAILED_TYY:
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_TYY_BOTTOM);
                  enumList.Add(SdxData.EPhysical.I_FRT_DETAILED_TYY_TOP);
                  break;
              }

              foreach (SdxData.EPhysical enumPhysical in enumList)
              {
                int iPhysical = (int)enumPhysical;
                // Physical ids already on the item are skipped, so repeated measurements or
                // repeated calls keep a single entry for each pair member.
                if (!item.Result.Keys.Contains(iPhysical))
                {
                  SdxResultItemInfo resultItemInfo = SdxResultItemInfo.Create(item);
                  resultItemInfo.DisplayType = SdxData.EDisplaType.MAP;
                  resultItemInfo.Physical = enumPhysical;
                  resultItemInfo.IdPhysical = (int)enumPhysical;
                  resultItemInfo.PhysicalName = SdxData.PhysicaName[enumPhysical];
                  // Every surface envelope entry is a scalar map with its direction set to (0, 0,
                  // 1).
                  resultItemInfo.Direction.Set(0, 0, 1);
                  resultItemInfo.IsVector = false;
                  resultItemInfo.DisplayType = SdxData.EDisplaType.MAP;
                  item.Result.Add(resultItemInfo);
                }
              }
            }
          }
        }
      }

      return true;
    }
  }
}
