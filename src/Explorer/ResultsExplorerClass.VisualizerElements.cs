using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;
using ResultsExplorer.Properties;
using ResultsExplorer.Sdx;

namespace ResultsExplorer.Explorer
{
  public partial class ResultsExplorerClass : AvfClient
  {
    #region Visualizer

    /// <summary>
    /// One step of the status bar's progress.
    /// </summary>
    private void Visualizer_ProgressStep()
    {
      Dialog_TryToInvoke(new Action(Dialog_ResultsForm.PerformStatusProgressStep));
    }

    /// <summary>
    /// Elements (0: the node set) holding any of the checked results, limited to the selection when there is one:
    /// element id to analytical model id. Tells the user when checked results have no element.
    /// </summary>
    private bool Visualizer_GetElementIds(UIApplication app, List<int> checkedResultIds, out Dictionary<int, int> elementsId)
    {
      bool isFound = Visualizer_GetElementIds(app,
        modelItem => checkedResultIds != null && modelItem.Result.Keys.Any(idPhysical => checkedResultIds.Contains(idPhysical)), true, out elementsId);

      // The warning is shown only when results were checked. An empty check list fails silently.
      if (!isFound && !checkedResultIds.IsNullOrEmpty())
      {
        Visualizer_ShowNoModelMessage(new KeyValuePair<string, string>(Resources.String_CaptionWarning,
          Visualizer_IsSelectionLimited() ? Resources.Dialog_Verification_NoResults_Part_Selection : Resources.Info_NoResults));
      }

      return isFound;
    }

    /// <summary>
    /// Bars (elements with bar results), limited to the selection: element id to analytical model id.
    /// </summary>
    private bool Visualizer_GetBarElementIds(UIApplication app, out Dictionary<int, int> elementsId)
    {
      return Visualizer_GetElementIds(app, modelItem => modelItem.Result.Keys.Any(idPhysical => Visualizer_IsResultOf(idPhysical,
        SdxData.EGroup.I_VG_RESULT_BAR, SdxData.EGroup.I_VG_LTD_BAR, SdxData.EPhysical.I_RES_OTHER_BAR)), false, out elementsId);
    }

    /// <summary>
    /// Surfaces (elements with surface results), limited to the selection: element id to analytical model id.
    /// </summary>
    private bool Visualizer_GetSurfacesElementIds(UIApplication app, out Dictionary<int, int> elementsId)
    {
      return Visualizer_GetElementIds(app, modelItem => modelItem.Result.Keys.Any(idPhysical => Visualizer_IsResultOf(idPhysical,
        SdxData.EGroup.I_VG_RESULT_SURFACE, SdxData.EGroup.I_VG_LTD_SURF, SdxData.EPhysical.I_RES_OTHER_SURF)), false, out elementsId);
    }

    /// <summary>
    /// For the node set (element 0): host element id to the indices of its nodes (in the node set's points), ordered
    /// along the host's curve when its geometry is known.
    /// </summary>
    private bool Visualizer_GetElementNodes(Dictionary<int, int> elementsId, Dictionary<int, KeyValuePair<GeometryObject, Reference>> elementGeometryReference,
      out Dictionary<int, List<int>> elementPointIndices)
    {
      elementPointIndices = new Dictionary<int, List<int>>();

      SortedList<int, SdxNode> nodes;
      // The node set must be both among the found elements and present in the header's nodes under
      // key 0.
      if (elementsId == null || !elementsId.ContainsKey(0) || Project_Header.Node == null || !Project_Header.Node.TryGetValue(0, out nodes))
      {
        return false;
      }

      var hostNodes = new Dictionary<int, List<KeyValuePair<double, int>>>();
      foreach (SdxNode node in nodes.Values)
      {
        // Without curve geometry the node id is the sort key, so those nodes stay in node-set
        // order.
        double distance = node.Id;
        KeyValuePair<GeometryObject, Reference> geometry;
        if (elementGeometryReference != null && elementGeometryReference.TryGetValue(node.IdRelative, out geometry) && geometry.Key is Curve)
        {
          // Node coordinates are in meters and are divided into feet to match the Revit curve.
          XYZ point = new XYZ(node.X / SdxData.FeetToMeters, node.Y / SdxData.FeetToMeters, node.Z / SdxData.FeetToMeters);
          // Distance from the curve's start point orders the nodes along the host. A node beyond
          // the end is not clamped.
          distance = (geometry.Key as Curve).GetEndPoint(0).DistanceTo(point);
        }

        List<KeyValuePair<double, int>> indices;
        if (!hostNodes.TryGetValue(node.IdRelative, out indices))
        {
          indices = new List<KeyValuePair<double, int>>();
          hostNodes.Add(node.IdRelative, indices);
        }
        // Index into the node set's points is zero-based, so node id 1 maps to index 0 and node id
        // 7 to index 6.
        indices.Add(new KeyValuePair<double, int>(distance, node.Id - 1));
      }

      foreach (KeyValuePair<int, List<KeyValuePair<double, int>>> pair in hostNodes)
      {
        pair.Value.Sort(new Visualizer_NodeComparerByDistance());
        elementPointIndices.Add(pair.Key, pair.Value.Select(node => node.Value).ToList());
      }

      return elementPointIndices.Count > 0;
    }

    /// <summary>
    /// Display data of the results by physical id, in the order Visualizer_SetElementResultData takes them:
    /// style, unit, unit multiplier, scale factor, minimum, maximum.
    /// </summary>
    private bool Visualizer_GetResultsData(List<DialogGridTreeResult> results,
      out Dictionary<int, string> styleName, out Dictionary<int, string> unitName,
      out Dictionary<int, double> unitMultiplier, out Dictionary<int, double> scaleFactor,
      out Dictionary<int, double> minValue, out Dictionary<int, double> maxValue)
    {
      styleName = new Dictionary<int, string>();
      unitName = new Dictionary<int, string>();
      unitMultiplier = new Dictionary<int, double>();
      scaleFactor = new Dictionary<int, double>();
      minValue = new Dictionary<int, double>();
      maxValue = new Dictionary<int, double>();

      if (results == null)
      {
        return false;
      }

      // A later entry with the same physical id overwrites the earlier one.
      foreach (DialogGridTreeResult result in results.Where(result => result != null && result.IsPhysical))
      {
        styleName[result.IdPhysical] = result.Style;
        unitName[result.IdPhysical] = result.Unit;
        unitMultiplier[result.IdPhysical] = result.UnitMultiplier;
        scaleFactor[result.IdPhysical] = result.ScaleFactor;
        minValue[result.IdPhysical] = result.MinValue;
        maxValue[result.IdPhysical] = result.MaxValue;
      }

      return styleName.Count > 0;
    }

    /// <summary>
    /// Name of a result in the view: its friendly name; a complementary (envelope) result is named after its simple
    /// result with the extreme it shows, as the results tree names them (first variant max, second min).
    /// </summary>
    private string Visualizer_GetResultName(int physicalId, bool isComplementary)
    {
      SdxData.EPhysical simple = SdxData.GetResultFromIdEnvelope(physicalId);
      // Non-complementary ids and ids with no simple result keep their plain friendly name.
      if (!isComplementary || simple == SdxData.EPhysical.I_NULL)
      {
        return GetFriendlyName(((SdxData.EPhysical)physicalId).ToString());
      }

      // The envelope's max variant is the simple id + 1. Any other id is labelled min.
      return string.Format("{0} ({1})", GetFriendlyName(simple.ToString()),
        physicalId == (int)simple + 1 ? Resources.String_MAX : Resources.String_MIN);
    }

    #endregion

    #region Visualizer Private Methods

    private bool Visualizer_GetElementIds(UIApplication app, Func<SdxModelItem, bool> hasResults, bool isNodeSetIncluded, out Dictionary<int, int> elementsId)
    {
      elementsId = new Dictionary<int, int>();
      if (Project_Header == null || Project_Header.Element == null)
      {
        return false;
      }

      var ids = new List<int>();
      foreach (KeyValuePair<int, SdxModelItem> pair in Project_Header.Element)
      {
        // The node set (key 0) is never filtered by the selection; only the flag decides it. Other
        // elements are dropped when a limiting selection exists and does not contain them.
        if (pair.Key == 0 ? !isNodeSetIncluded : (Visualizer_IsSelectionLimited() && !Visualizer_SelectedElementAnalyticalId.ContainsKey(pair.Key)))
        {
          continue;
        }

        if (hasResults(pair.Value))
        {
          ids.Add(pair.Key);
        }
      }

      foreach (KeyValuePair<int, int> pair in RevitHelpers.GetElementAnalyticalModelIds(app.ActiveUIDocument.Document, ids))
      {
        // -1 marks an element without an analytical model; such elements are left out, so the
        // result may hold fewer ids than passed the filter.
        if (pair.Value != -1)
        {
          elementsId.Add(pair.Key, pair.Value);
        }
      }

      return elementsId.Count > 0;
    }

    /// <summary>
    /// Whether the user's selection limits the elements (a single selected element without analytical model does not,
    /// as for the node set's hosts).
    /// </summary>
    private bool Visualizer_IsSelectionLimited()
    {
      // A selection of exactly one element whose analytical id is -1 does not count as a limit.
      // Every element is then used.
      return !Visualizer_SelectedElementAnalyticalId.IsNullOrEmpty()
        && !(Visualizer_SelectedElementAnalyticalId.Count == 1 && Visualizer_SelectedElementAnalyticalId.Values.Contains(-1));
    }

    private static bool Visualizer_IsResultOf(int idPhysical, SdxData.EGroup resultGroup, SdxData.EGroup loadGroup, SdxData.EPhysical other)
    {
      // Ids from I_RES_OTHER_NODE upward are matched by range, not by group membership. Each kind
      // owns 1000 ids from its base, so other + 999 matches and other + 1000 does not.
      if (idPhysical >= (int)SdxData.EPhysical.I_RES_OTHER_NODE)
      {
        return idPhysical >= (int)other && idPhysical < (int)other + 1000;
      }

      SdxData.EPhysical physical = (SdxData.EPhysical)idPhysical;
      return SdxData.Physical[resultGroup].Contains(physical) || SdxData.Physical[loadGroup].Contains(physical);
    }

    #endregion
  }
}
