/*
 * Runs one stored action inside a Revit external event, and sorts results packages newest first.
 * Execute(Action) stores the action and raises the event. When Revit handles the event it calls
 * Execute(UIApplication), which stores the active document on the explorer's single instance and
 * then runs the stored action. Only one action is held. A second Execute before the event is
 * handled replaces the first action, so the handler runs whichever was stored last.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;

namespace ResultsExplorer.Explorer
{
  public class ResultsBuilderExternalEvent : DispatcherObject, IExternalEventHandler
  {
    public Action Action { get; set; }
    private const string name = "RESULTS_EXPLORER_USE_RESULTS_BUILDER_EXTERNAL_EVENT";

    /// <summary>
    /// Each instance creates its event once; every later raise of this handler goes through it.
    /// </summary>
    public ResultsBuilderExternalEvent()
    {
      m_ExternalEvent = ExternalEvent.Create(this);
    }

    public void Wait()
    {
    }
    /// <summary>
    /// True from Raise until Revit has handled the event.
    /// </summary>
    public bool IsWait()
    {
      return m_ExternalEvent.IsPending;
    }

    /// <summary>
    /// The explorer's document is set before the action runs, so the action works on the document
    /// of the active UI.
    /// </summary>
    public void Execute(UIApplication app)
    {
      ResultsExplorerClass.Instance.RevitDocument = app.ActiveUIDocument.Document;
      Action();
    }
    public void Execute(Action action)
    {
      Action = action;
      m_ExternalEvent.Raise();
    }

    public string GetName()
    {
      return name;
    }

    private ExternalEvent m_ExternalEvent;
  }

  /// <summary>
  /// Newest first: an earlier descriptor compares greater and a later one smaller, so an ascending
  /// sort puts the latest creation time at the top. Equal times compare equal.
  /// </summary>
  internal class CustomResultsPackageDescriptorComparer : IComparer<ResultsPackageDescriptor>
  {
    public int Compare(ResultsPackageDescriptor x, ResultsPackageDescriptor y)
    {
      if (x.CreationTime.DateTime < y.CreationTime.DateTime)
      {
        return 1;
      }
      else if (x.CreationTime.DateTime == y.CreationTime.DateTime)
      {
        return 0;
      }
      else if (x.CreationTime.DateTime > y.CreationTime.DateTime)
      {
        return -1;
      }
      else
        return 0;
    }
  }

  /// <summary>
  /// Same newest-first order. At equal creation times a Provided package comes first: x Provided
  /// and y not gives -1, the reverse gives 1, and two of the same kind give 0.
  /// </summary>
  internal class CustomResultsPackageComparer : IComparer<ResultsPackage>
  {
    public int Compare(ResultsPackage x, ResultsPackage y)
    {
      if (x.CreationTime.DateTime < y.CreationTime.DateTime)
      {
        return 1;
      }
      else if (x.CreationTime.DateTime == y.CreationTime.DateTime)
      {
        if (x.ResultsPackageType == ResultsPackageTypes.Provided) return y.ResultsPackageType == ResultsPackageTypes.Provided ? 0 : -1;
        else return y.ResultsPackageType == ResultsPackageTypes.Provided ? 1 : 0;
      }
      else if (x.CreationTime.DateTime > y.CreationTime.DateTime)
      {
        return -1;
      }
      else return 0;
    }
  }
}
