/*
 * Holds the state of a results dialog: two file rows, three fixed result nodes for span direction
 * and the global and local systems, a tree of result nodes, and the selected model, analysis and
 * load case. The query methods walk the Result tree recursively. Nodes with IsParent are branches,
 * and nodes with IsPhysical are leaves. They collect expanded node ids, checked physical ids or
 * checked nodes. CopyViewStateTo pairs this tree with another view's tree by text and node kind,
 * then copies the checked and expanded flags across. This lets a rebuilt view keep the user's
 * choices.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultsExplorer.Sdx;

namespace ResultsExplorer.Dialog
{
  public class DialogDataView
  {
    #region Construction

    /// <summary>
    /// Result starts as an empty list, and the selected ids keep their defaults: null for the model
    /// and load case, and Guid.Empty for the analysis.
    /// </summary>
    public DialogDataView()
    {
      Header = DialogGridTreeFile.Header();
      Structure = DialogGridTreeFile.Structure();

      SpanDirection
        = DialogGridTreeResult.FalseResult(SdxData.EFalsePhysical.I_FLS_SPAN_DIRECTION);
      GlobalSystem
        = DialogGridTreeResult.FalseResult(SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM);
      LocalSystem
        = DialogGridTreeResult.FalseResult(SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM);

      Result = new List<DialogGridTreeResult>();
    }

    /// <summary>
    /// A null source leaves every property at its default, including a null Result. Each node is
    /// rebuilt through the node copy constructor, but the ElementId reference is shared with the
    /// source.
    /// </summary>
    public DialogDataView(DialogDataView data)
    {
      if(data != null)
      {
        Header = new DialogGridTreeFile(data.Header);
        Structure = new DialogGridTreeFile(data.Structure);

        SpanDirection = new DialogGridTreeResult(data.SpanDirection);
        LocalSystem = new DialogGridTreeResult(data.LocalSystem);
        GlobalSystem = new DialogGridTreeResult(data.GlobalSystem);

        // If the source Result is null, this Result also stays null rather than becoming an empty
        // list.
        if(data.Result != null)
        {
          if(data.Result.Count > 0)
          {
            Result = new List<DialogGridTreeResult>(data.Result.Count);

            foreach(var result in data.Result)
            {
              Result.Add(new DialogGridTreeResult(result));
            }
          }
          else
          {
            Result = new List<DialogGridTreeResult>();
          }
        }

        SelectedAnalysisId = data.SelectedAnalysisId;
        SelectedLoadCaseId = data.SelectedLoadCaseId;
        SelectedModelId = data.SelectedModelId;
      }

      return;
    }

    #endregion

    #region Properties

    public string SelectedModelId { get; set; }
    public Guid SelectedAnalysisId { get; set; }
    public ElementId SelectedLoadCaseId { get; set; }
    public DialogGridTreeFile Header { get; set; }
    public DialogGridTreeFile Structure { get; set; }
    public List<DialogGridTreeResult> Result { get; set; }
    public DialogGridTreeResult SpanDirection { get; set; }
    public DialogGridTreeResult LocalSystem { get; set; }
    public DialogGridTreeResult GlobalSystem { get; set; }

    #endregion

    #region Static

    /// <summary>
    /// Only a null reference counts as empty; an instance with an empty Result list is not empty.
    /// </summary>
    public static bool IsNullOrEmpty(DialogDataView dataView)
    {
      return dataView == null;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns true if this instance contains valuable data.
    /// Do not mess with DialogDataView.IsValid() and IDialogDataView.IsValid()
    /// </summary>
    public bool IsValid()
    {
      return !IsNullOrEmpty(this);
    }

    /// <summary>
    /// Only top-level entries are scanned. An entry with IdMeasure 0 is a group row, and its
    /// IdGroup is added when that row is collapsed. Returns null when Result is null.
    /// </summary>
    public List<int> GetNoExpandedGroup()
    {
      if(Result == null)
      {
        return null;
      }
      else
      {
        var group = new List<int>();

        for(int i = 0; i < Result.Count; ++i)
        {
          if(Result[i].IdMeasure == 0 && !Result[i].IsExpanded)
            group.Add(Result[i].IdGroup);
        }

        return group;
      }
    }

    /// <summary>
    /// Returns null when Result is null; otherwise the helper below is applied to each top-level
    /// node in list order.
    /// </summary>
    public List<int> GetExpandedNodeIds()
    {
      if(Result == null)
      {
        return null;
      }
      else
      {
        var nodes = new List<int>();

        for(int i = 0; i < Result.Count; ++i)
        {
          GetExpandedNodeIds(Result[i], nodes);
        }

        return nodes;
      }
    }

    /// <summary>
    /// Collects IdPhysical values of checked leaves, keeping the order of first appearance. An id
    /// met in two branches is listed once.
    /// </summary>
    public List<int> GetCheckedResultIds()
    {
      if(Result == null)
      {
        return null;
      }
      else
      {
        var results = new List<int>();

        for(int i = 0; i < Result.Count; ++i)
        {
          GetCheckedResultsIds(Result[i], results);
        }

        return results;
      }
    }

    /// <summary>
    /// Same walk as GetCheckedResultIds, but it returns the nodes themselves, each listed once.
    /// </summary>
    public List<DialogGridTreeResult> GetCheckedResults()
    {
      if(Result == null)
      {
        return null;
      }
      else
      {
        var results = new List<DialogGridTreeResult>();

        for(int i = 0; i < Result.Count; ++i)
        {
          GetCheckedResults(Result[i], results);
        }

        return results;
      }
    }

    /// <summary>
    /// The three fixed nodes are read without a null check, so they must be set. Both constructors
    /// set them when given a non-null source.
    /// </summary>
    public bool IsAnyResultChecked()
    {
      if(SpanDirection.IsChecked || LocalSystem.IsChecked || GlobalSystem.IsChecked)
      {
        return true;
      }

      if(Result != null)
      {
        foreach(DialogGridTreeResult result in Result)
        {
          if(IsAnyResultChecked(result))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// State flows from this view into dataView. Both Result lists must be non-null. Each top-level
    /// node takes the first matching target node, and the search then stops. For example, if the
    /// target has two parent nodes named "Forces", only the first one gets the expanded flag.
    /// </summary>
    public void CopyViewStateTo(DialogDataView dataView)
    {
      if(dataView == null)
      {
        return;
      }

      dataView.SpanDirection.IsChecked = SpanDirection.IsChecked;
      dataView.LocalSystem.IsChecked = LocalSystem.IsChecked;
      dataView.GlobalSystem.IsChecked = GlobalSystem.IsChecked;

      foreach(DialogGridTreeResult result01 in Result)
      {
        if(result01 == null)
        {
          continue;
        }

        foreach(DialogGridTreeResult result02 in dataView.Result)
        {
          if(result02 == null)
          {
            continue;
          }

          if(CopyResultStateFromTo(result01, result02))
          {
            break;
          }
        }
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Compares the result by properties Text and IdPhysical (IdGroup).
    /// For each node, properties IdMeasure are omitted.
    /// </summary>
    private bool IsTheSameResult(DialogGridTreeResult result01, DialogGridTreeResult result02)
    {
      if(result01 == null || result02 == null)
      {
        return false;
      }

      // Two parents match on Text alone, and two physical nodes must also share IdPhysical. A
      // parent and a physical node with the same text never match.
      return (result01.Text == result02.Text)
        && ((result01.IsPhysical && result02.IsPhysical && result01.IdPhysical == result02.IdPhysical)
          || (result01.IsParent && result02.IsParent));
    }

    /// <summary>
    /// Copies IsExpanded state for "parent", or IsChecked state for "physical" node.
    /// </summary>
    private bool CopyResultStateFromTo(DialogGridTreeResult oldResult, DialogGridTreeResult newResult)
    {
      // Returning false makes the caller try the next candidate in the target list.
      if(!IsTheSameResult(oldResult, newResult))
      {
        return false;
      }

      // Children are paired with the same first-match search, so expanded flags are copied at
      // every depth.
      if(oldResult.IsParent)
      {
        // Check IsExpanded state for this node and all its children.

        newResult.IsExpanded = oldResult.IsExpanded;

        foreach(DialogGridTreeResult oldChildResult in oldResult.Children)
        {
          if(oldChildResult == null)
          {
            continue;
          }

          foreach(DialogGridTreeResult newChildResult in newResult.Children)
          {
            if(newChildResult == null)
            {
              continue;
            }

            if(CopyResultStateFromTo(oldChildResult, newChildResult))
            {
              break;
            }
          }
        }
      }
      else 
      if(oldResult.IsPhysical)
      {
        // Check IsChecked state for this node only. Physical nodes never have children.

        newResult.IsChecked = oldResult.IsChecked;
      }

      // True means a match was found, even if neither branch ran, and this stops the caller's
      // search.
      return true;
    }

    /// <summary>
    /// A physical node reports its own flag, and a parent is true if any descendant is checked. Any
    /// other node kind, or null, gives false.
    /// </summary>
    private bool IsAnyResultChecked(DialogGridTreeResult result)
    {
      if(result == null)
      {
        return false;
      }

      if(result.IsPhysical)
      {
        return result.IsChecked;
      }

      if(result.IsParent)
      {
        foreach(DialogGridTreeResult child in result.Children)
        {
          if(IsAnyResultChecked(child))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Gets all expanded nodes from specified node and all its children.
    /// </summary>
    private void GetExpandedNodeIds(DialogGridTreeResult result, List<int> idCollection)
    {
      if(result == null || idCollection == null)
      {
        return;
      }

      if(result.IsParent)
      {
        // The walk stops at a measure node, so nodes below it are never reported. For example, an
        // expanded node with IdMeasure 7 adds 7, and its children are skipped.
        if(result.IdMeasure > 0) // actual node
        {
          if(result.IsExpanded)
            idCollection.Add(result.IdMeasure);
        }
        else // group
        {
          for(int i = 0; i < result.Children.Count; ++i)
          {
            GetExpandedNodeIds(result.Children[i], idCollection);
          }
        }
      }
    }

    /// <summary>
    /// Leaves that are not physical, or not checked, add nothing. The Contains check scans the
    /// whole list, so a repeated IdPhysical stays a single entry.
    /// </summary>
    private void GetCheckedResultsIds(DialogGridTreeResult result, List<int> idCollection)
    {
      if(result == null || idCollection == null)
      {
        return;
      }

      if(result.IsParent)
      {
        for(int i = 0; i < result.Children.Count; ++i)
        {
          GetCheckedResultsIds(result.Children[i], idCollection);
        }
      }
      else
      {
        if(result.IsPhysical && result.IsChecked && !idCollection.Contains(result.IdPhysical))
        {
          idCollection.Add(result.IdPhysical);
        }
      }
    }

    /// <summary>
    /// A node already in the collection, by list equality, is not added again.
    /// </summary>
    private void GetCheckedResults(DialogGridTreeResult result, List<DialogGridTreeResult> resultCollection)
    {
      if(result == null || resultCollection == null)
      {
        return;
      }

      if(result.IsParent)
      {
        for(int i = 0; i < result.Children.Count; ++i)
        {
          GetCheckedResults(result.Children[i], resultCollection);
        }
      }
      else
      {
        if(result.IsPhysical && result.IsChecked && !resultCollection.Contains(result))
        {
          resultCollection.Add(result);
        }
      }
    }

    #endregion
  }
}
