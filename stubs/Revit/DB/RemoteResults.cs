// Stand-in for part of the Revit API (Autodesk.Revit.DB.ResultsBuilder.RemoteResults): descriptors of results packages kept
// remotely (in the cloud), whose results are downloaded into the document on request.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ResultsBuilder.RemoteResults
{
  /// <summary>What is known locally of a remote package; its results are local only once downloaded.</summary>
  public class ResultsPackageDescriptor
  {
    // host side: the remote package whose description this is
    public ResultsPackageDescriptor(ResultsPackage remotePackage) { Remote = remotePackage; }

    internal ResultsPackage Remote { get; }

    public Guid PackageGuid => Remote.GUID;
    public string ModelName => Remote.ModelName;
    public string AnalysisName => Remote.AnalysisName;
    public string AnalysisInfo => Remote.AnalysisInfo;
    public DateTimeOffset CreationTime => Remote.CreationTime;
    public ResultsPackageTypes ResultsPackageTypes => Remote.ResultsPackageType;
    public ResultsStatus ResultsStatus => Remote.GetResultsStatus();
    public IList<MeasurementDescription> Measurements => Remote.Measurements;
    public ICollection<ElementId> Elements => Remote.ElementIds;
    public ICollection<ElementId> Loads => Remote.LoadCaseIds;
  }

  public enum ResultsDescriptorsChangedAction { Added, Removed }

  public class ResultsDescriptorsChangedEventArgs : EventArgs
  {
    internal ResultsDescriptorsChangedEventArgs(Document document, ResultsDescriptorsChangedAction action, IList<ResultsPackageDescriptor> descriptors)
    {
      Document = document;
      Action = action;
      Descriptors = descriptors;
    }
    public Document Document { get; }
    public ResultsDescriptorsChangedAction Action { get; }
    public IList<ResultsPackageDescriptor> Descriptors { get; }
  }

  public class RemoteResultsAccess : ResultsAccess
  {
    internal RemoteResultsAccess(Document document) : base(document) { }

    public static RemoteResultsAccess CreateRemoteResultsAccess(Document document) => For(document);

    public static event EventHandler<ResultsDescriptorsChangedEventArgs> ResultsDescriptorsChanged;

    /// <summary>
    /// Downloads the results of a remote package into the document: the package is stored (PackagesAdded is raised) and
    /// returned.
    /// </summary>
    public ResultsPackage CreateResultsPackage(ResultsPackageDescriptor descriptor)
    {
      ResultsPackage local = GetResultsPackage(descriptor.PackageGuid);
      if (local != null)
        return local;
      ResultsPackage remote = descriptor.Remote;
      local = new ResultsPackage(remote.GUID, remote.ModelName, remote.AnalysisName, remote.ResultsPackageType, remote.CreationTime) { AnalysisInfo = remote.AnalysisInfo };
      foreach (MeasurementDescription m in remote.Measurements)
        local.AddMeasurement(new MeasurementDescription(m.Name, m.ResultType, m.UnitType, m.DisplayUnitType, m.DependencyType));
      foreach (ElementId element in remote.ElementIds)
        local.Results.AddRange(remote.Results.Where(r => r.ElementId == element));
      AddPackage(local);
      return local;
    }

    #region host side
    /// <summary>Makes a remote package known to the document and raises ResultsDescriptorsChanged (Added).</summary>
    public void AddDescriptor(ResultsPackageDescriptor descriptor)
    {
      Descriptors.Add(descriptor);
      ResultsDescriptorsChanged?.Invoke(this, new ResultsDescriptorsChangedEventArgs(Document, ResultsDescriptorsChangedAction.Added, new List<ResultsPackageDescriptor> { descriptor }));
    }

    /// <summary>Forgets a remote package and raises ResultsDescriptorsChanged (Removed).</summary>
    public void RemoveDescriptor(Guid packageGuid)
    {
      var removed = Descriptors.Where(d => d.PackageGuid == packageGuid).ToList();
      Descriptors.RemoveAll(removed.Contains);
      if (removed.Count > 0)
        ResultsDescriptorsChanged?.Invoke(this, new ResultsDescriptorsChangedEventArgs(Document, ResultsDescriptorsChangedAction.Removed, removed));
    }
    #endregion
  }

  public enum ResultsProviderEventType { ModelDownloadFailed }

  public class ResultsProviderMessage
  {
    internal ResultsProviderMessage(string description) { Description = description; }
    public string Description { get; }
  }

  public class ResultsProviderEventArgs : EventArgs
  {
    internal ResultsProviderEventArgs(ResultsProviderEventType type, string description) { Type = type; Message = new ResultsProviderMessage(description); }
    public ResultsProviderEventType Type { get; }
    public ResultsProviderMessage Message { get; }
  }

  public enum ResultsProviderOperationType { ModifyResultsPackageContent }

  /// <summary>Events of the remote results providers (the stand-in's providers raise none) and the count of operations running.</summary>
  public static class ResultsProvidersEventsManager
  {
    private static readonly Dictionary<ResultsProviderOperationType, int> running = new Dictionary<ResultsProviderOperationType, int>();

    public static event EventHandler<ResultsProviderEventArgs> ProviderEvent;

    /// <summary>How many operations of the kind are running now.</summary>
    public static int GetAsyncOperationCounter(ResultsProviderOperationType operation)
    {
      lock (running)
        return running.TryGetValue(operation, out int n) ? n : 0;
    }

    internal static IDisposable Run(ResultsProviderOperationType operation) => new Operation(operation);

    private class Operation : IDisposable
    {
      private readonly ResultsProviderOperationType type;
      public Operation(ResultsProviderOperationType type)
      {
        this.type = type;
        lock (running)
          running[type] = GetAsyncOperationCounter(type) + 1;
      }
      public void Dispose()
      {
        lock (running)
          running[type]--;
      }
    }
  }
}
