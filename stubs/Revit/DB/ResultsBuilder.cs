// Stand-in for part of the Revit API (Autodesk.Revit.DB.ResultsBuilder): results packages, their measurements and results,
// and the document's access to its packages with the events raised when packages are added, deleted or changed.
// A package keeps the results a host gives it, in metric units (N, m, Pa, rad; positions along bars and points in m), and
// answers every read from them: ids, measurements' HasResults and extremes are worked out from the stored values.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;

namespace Autodesk.Revit.DB.ResultsBuilder
{
  public class MeasurementDescription
  {
    // host side
    public MeasurementDescription(string name, MeasurementResultType resultType, UnitType unitType, DisplayUnitType displayUnitType,
      MeasurementDependencyType dependencyType = MeasurementDependencyType.LoadCaseDependent)
    {
      Name = name;
      ResultType = resultType;
      UnitType = unitType;
      DisplayUnitType = displayUnitType;
      DependencyType = dependencyType;
    }

    internal ResultsPackage Package { get; set; }

    public string Name { get; }
    public MeasurementResultType ResultType { get; }
    public MeasurementDependencyType DependencyType { get; }
    public UnitType UnitType { get; }
    public DisplayUnitType DisplayUnitType { get; }
    /// <summary>True when the package holds results of this name.</summary>
    public bool HasResults => Package != null && Package.Results.Any(r => r.Name == Name);
  }

  /// <summary>One stored result: of an element, for a load case (null: not load dependent), of a result type or named result.</summary>
  public abstract class PackageResult
  {
    internal PackageResult(ElementId elementId, ElementId loadCaseId, Enum resultType, string name)
    {
      ElementId = elementId;
      LoadCaseId = loadCaseId;
      Type = resultType;
      Name = name ?? resultType.ToString();
    }

    internal Enum Type { get; }
    public ElementId ElementId { get; }
    internal ElementId LoadCaseId { get; }
    public string Name { get; }
    internal bool IsFor(ICollection<ElementId> elementIds, ICollection<ElementId> loadCaseIds)
      => (elementIds == null || elementIds.Contains(ElementId)) && loadCaseIds.Any(l => SameLoadCase(l, LoadCaseId));
    internal static bool SameLoadCase(ElementId a, ElementId b)
      => (a == null || a == ElementId.InvalidElementId) ? (b == null || b == ElementId.InvalidElementId) : a == b;
  }

  /// <summary>A diagram along a bar: U is the position from the start (m), V the value.</summary>
  public class LineGraph : PackageResult
  {
    // host side
    public LineGraph(ElementId elementId, ElementId loadCaseId, LinearResultType resultType, IList<UV> points) : base(elementId, loadCaseId, resultType, null) { Points = points; }
    public LineGraph(ElementId elementId, ElementId loadCaseId, string name, IList<UV> points) : base(elementId, loadCaseId, LinearResultType.None, name) { Points = points; }
    public LinearResultType ResultType => (LinearResultType)Type;
    public IList<UV> Points { get; }
  }

  /// <summary>Max (top) and min (bottom) diagrams of an envelope along a bar.</summary>
  public class LineGraphEnvelope : PackageResult
  {
    // host side
    public LineGraphEnvelope(ElementId elementId, ElementId loadCaseId, LinearResultType resultType, IList<UV> topPoints, IList<UV> bottomPoints)
      : base(elementId, loadCaseId, resultType, null) { TopPoints = topPoints; BottomPoints = bottomPoints; }
    public LinearResultType ResultType => (LinearResultType)Type;
    public IList<UV> TopPoints { get; }
    public IList<UV> BottomPoints { get; }
    public double GetTopMaxValue() => TopPoints.Max(p => p.V);
    public double GetBottomMinValue() => BottomPoints.Min(p => p.V);
  }

  /// <summary>Values at points (m) of a surface, given in the surface's local coordinate system.</summary>
  public class SurfaceGraph : PackageResult
  {
    // host side
    public SurfaceGraph(ElementId elementId, ElementId loadCaseId, SurfaceResultType resultType, IList<XYZ> points, IList<double> values, Transform localCoordinateSystem = null)
      : base(elementId, loadCaseId, resultType, null) { Points = points; Values = values; LocalCoordinateSystem = localCoordinateSystem ?? Transform.Identity; }
    public SurfaceGraph(ElementId elementId, ElementId loadCaseId, string name, IList<XYZ> points, IList<double> values, Transform localCoordinateSystem = null)
      : base(elementId, loadCaseId, SurfaceResultType.None, name) { Points = points; Values = values; LocalCoordinateSystem = localCoordinateSystem ?? Transform.Identity; }
    public SurfaceResultType ResultType => (SurfaceResultType)Type;
    public Transform LocalCoordinateSystem { get; }
    public IList<XYZ> Points { get; }
    public IList<double> Values { get; }
  }

  /// <summary>Values at points (m) along a line on a surface.</summary>
  public class SurfaceLineGraph : PackageResult
  {
    // host side
    public SurfaceLineGraph(ElementId elementId, ElementId loadCaseId, SurfaceResultType resultType, IList<XYZ> points, IList<double> values) : base(elementId, loadCaseId, resultType, null) { Points = points; Values = values; }
    public SurfaceResultType ResultType => (SurfaceResultType)Type;
    public IList<XYZ> Points { get; }
    public IList<double> Values { get; }
  }

  /// <summary>Max and min values of an envelope at points (m) of a surface.</summary>
  public class SurfaceGraphEnvelope : PackageResult
  {
    // host side
    public SurfaceGraphEnvelope(ElementId elementId, ElementId loadCaseId, SurfaceResultType resultType, IList<XYZ> points, IList<double> maxValues, IList<double> minValues)
      : base(elementId, loadCaseId, resultType, null) { Points = points; MaxValues = maxValues; MinValues = minValues; }
    public SurfaceResultType ResultType => (SurfaceResultType)Type;
    public IList<XYZ> Points { get; }
    public IList<double> MaxValues { get; }
    public IList<double> MinValues { get; }
  }

  /// <summary>A vector value at a node (a support or a point element).</summary>
  public class NodeResult : PackageResult
  {
    // host side
    public NodeResult(ElementId elementId, ElementId loadCaseId, NodeResultType resultType, XYZ value) : base(elementId, loadCaseId, resultType, NodeName(resultType)) { Value = value; }
    public NodeResult(ElementId elementId, ElementId loadCaseId, string name, XYZ value) : base(elementId, loadCaseId, NodeResultType.None, name) { Value = value; }
    public NodeResultType ResultType => (NodeResultType)Type;
    public XYZ Value { get; }

    // the measurement names of node results ("Force", "Moment", "Displacement", "Rotation")
    internal static string NodeName(NodeResultType type)
      => type == NodeResultType.ReactionForce ? "Force" : type == NodeResultType.ReactionMoment ? "Moment" : type == NodeResultType.Displacement ? "Displacement" : "Rotation";
  }

  /// <summary>
  /// Vectors of an envelope at a node. The explorer shows BottomValue in the envelope's Max row (its *_BOTTOM results) and
  /// TopValue in its Min row: a host keeps the maximum as BottomValue and the minimum as TopValue.
  /// </summary>
  public class NodeResultEnvelope : PackageResult
  {
    // host side
    public NodeResultEnvelope(ElementId elementId, ElementId loadCaseId, NodeResultType resultType, XYZ topValue, XYZ bottomValue)
      : base(elementId, loadCaseId, resultType, NodeResult.NodeName(resultType)) { TopValue = topValue; BottomValue = bottomValue; }
    public NodeResultType ResultType => (NodeResultType)Type;
    public XYZ TopValue { get; }
    public XYZ BottomValue { get; }
  }

  /// <summary>A value at a point of a bar, X (m) from its start.</summary>
  public class BarNodeResult : PackageResult
  {
    // host side
    public BarNodeResult(ElementId elementId, ElementId loadCaseId, LinearResultType resultType, double x, double value) : base(elementId, loadCaseId, resultType, null) { X = x; Value = value; }
    public LinearResultType ResultType => (LinearResultType)Type;
    public double X { get; }
    public double Value { get; }
  }

  public class BarNodeResultEnvelope : PackageResult
  {
    // host side
    public BarNodeResultEnvelope(ElementId elementId, ElementId loadCaseId, LinearResultType resultType, double x, double maxValue, double minValue)
      : base(elementId, loadCaseId, resultType, null) { X = x; MaxValue = maxValue; MinValue = minValue; }
    public LinearResultType ResultType => (LinearResultType)Type;
    public double X { get; }
    public double MaxValue { get; }
    public double MinValue { get; }
  }

  /// <summary>A value at a point (X, Y, Z in m) of a surface.</summary>
  public class SurfaceNodeResult : PackageResult
  {
    // host side
    public SurfaceNodeResult(ElementId elementId, ElementId loadCaseId, SurfaceResultType resultType, XYZ point, double value) : base(elementId, loadCaseId, resultType, null) { X = point.X; Y = point.Y; Z = point.Z; Value = value; }
    public SurfaceResultType ResultType => (SurfaceResultType)Type;
    public double X { get; }
    public double Y { get; }
    public double Z { get; }
    public double Value { get; }
  }

  public class SurfaceNodeResultEnvelope : PackageResult
  {
    // host side
    public SurfaceNodeResultEnvelope(ElementId elementId, ElementId loadCaseId, SurfaceResultType resultType, XYZ point, double maxValue, double minValue)
      : base(elementId, loadCaseId, resultType, null) { X = point.X; Y = point.Y; Z = point.Z; MaxValue = maxValue; MinValue = minValue; }
    public SurfaceResultType ResultType => (SurfaceResultType)Type;
    public double X { get; }
    public double Y { get; }
    public double Z { get; }
    public double MaxValue { get; }
    public double MinValue { get; }
  }

  public class LineGraphParameters
  {
    public LineGraphParameters(UnitsSystem unitsSystem) { UnitsSystem = unitsSystem; }
    public UnitsSystem UnitsSystem { get; }
  }

  public class SurfaceGraphParameters
  {
    public SurfaceGraphParameters(UnitsSystem unitsSystem) { UnitsSystem = unitsSystem; }
    public UnitsSystem UnitsSystem { get; }
  }

  /// <summary>
  /// The results of one analysis of a model. Reads return the stored results of the given elements and load cases,
  /// element by element, then load case by load case, then result type by result type (in the order of the lists given).
  /// </summary>
  public class ResultsPackage
  {
    internal readonly List<PackageResult> Results = new List<PackageResult>();
    private readonly List<MeasurementDescription> measurements = new List<MeasurementDescription>();
    internal ResultsAccess Owner;
    private ResultsStatus status = ResultsStatus.Completed;

    // host side
    public ResultsPackage(Guid guid, string modelName, string analysisName, ResultsPackageTypes type, DateTimeOffset creationTime)
    {
      GUID = guid;
      ModelName = modelName;
      AnalysisName = analysisName;
      ResultsPackageType = type;
      CreationTime = creationTime;
    }

    public Guid GUID { get; }
    public string ModelName { get; }
    public string AnalysisName { get; }
    public string AnalysisInfo { get; set; } = "";
    public DateTimeOffset CreationTime { get; }
    public ResultsPackageTypes ResultsPackageType { get; }
    public IList<MeasurementDescription> Measurements => measurements.AsReadOnly();
    public ICollection<ElementId> ElementIds => Results.Select(r => r.ElementId).Distinct().ToList();
    public ICollection<ElementId> LoadCaseIds => Results.Select(r => r.LoadCaseId).Where(l => l != null && l != ElementId.InvalidElementId).Distinct().ToList();
    public ResultsStatus GetResultsStatus() => status;

    #region host side
    public void AddMeasurement(MeasurementDescription measurement)
    {
      measurement.Package = this;
      measurements.Add(measurement);
    }

    /// <summary>Adds results; a package already in a document's access raises PackagesModified.</summary>
    public void AddResults(params PackageResult[] results)
    {
      using (ResultsProvidersEventsManager.Run(ResultsProviderOperationType.ModifyResultsPackageContent))
        Results.AddRange(results);
      Owner?.RaiseModified(this);
    }

    /// <summary>Changes the status; a package in a document's access raises PackagesStatusChanged.</summary>
    public void SetResultsStatus(ResultsStatus newStatus)
    {
      status = newStatus;
      Owner?.RaiseStatusChanged(this);
    }
    #endregion

    private IList<T> Get<T>(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IEnumerable<object> keys, Func<T, object> key) where T : PackageResult
    {
      var found = Results.OfType<T>().Where(r => r.IsFor(elementIds, loadCaseIds)).ToList();
      return (from e in elementIds
              from l in loadCaseIds
              from k in keys
              from r in found
              where r.ElementId == e && PackageResult.SameLoadCase(l, r.LoadCaseId) && Equals(key(r), k)
              select r).ToList();
    }

    private static void Extremes(IEnumerable<double> values, out double min, out double max)
    {
      var list = values.ToList();
      min = list.Count == 0 ? 0 : list.Min();
      max = list.Count == 0 ? 0 : list.Max();
    }

    private IEnumerable<T> OfLoads<T>(IList<ElementId> loadCaseIds, IEnumerable<object> types) where T : PackageResult
      => Results.OfType<T>().Where(r => r.IsFor(null, loadCaseIds) && types.Contains(r.Type));

    public IList<LineGraph> GetLineGraphs(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<LinearResultType> resultTypes)
      => Get<LineGraph>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public IList<LineGraph> GetLineGraphs(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<LinearResultType> resultTypes, LineGraphParameters parameters)
      => GetLineGraphs(elementIds, loadCaseIds, resultTypes);
    public IList<LineGraph> GetLineGraphs(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<string> names, LineGraphParameters parameters)
      => Get<LineGraph>(elementIds, loadCaseIds, names, r => r.Name);
    public IList<LineGraphEnvelope> GetLineGraphsEnvelopes(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<LinearResultType> resultTypes)
      => Get<LineGraphEnvelope>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public void GetLineGraphsExtremes(IList<ElementId> loadCaseIds, IList<LinearResultType> resultTypes, out double min, out double max)
      => Extremes(OfLoads<LineGraph>(loadCaseIds, resultTypes.Cast<object>()).SelectMany(g => g.Points.Select(p => p.V)), out min, out max);

    public IList<SurfaceGraph> GetSurfaceGraphs(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes)
      => Get<SurfaceGraph>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public IList<SurfaceGraph> GetSurfaceGraphs(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes, SurfaceGraphParameters parameters)
      => GetSurfaceGraphs(elementIds, loadCaseIds, resultTypes);
    public IList<SurfaceGraph> GetSurfaceGraphs(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<string> names, SurfaceGraphParameters parameters)
      => Get<SurfaceGraph>(elementIds, loadCaseIds, names, r => r.Name);
    public IList<SurfaceGraphEnvelope> GetSurfaceGraphsEnvelopes(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes)
      => Get<SurfaceGraphEnvelope>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public void GetSurfaceGraphsExtremes(IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes, out double min, out double max)
      => Extremes(OfLoads<SurfaceGraph>(loadCaseIds, resultTypes.Cast<object>()).SelectMany(g => g.Values), out min, out max);

    public IList<SurfaceLineGraph> GetSurfaceLineGraphs(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes)
      => Get<SurfaceLineGraph>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public void GetSurfaceLineGraphsExtremes(IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes, out double min, out double max)
      => Extremes(OfLoads<SurfaceLineGraph>(loadCaseIds, resultTypes.Cast<object>()).SelectMany(g => g.Values), out min, out max);

    public IList<NodeResult> GetNodeResults(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, NodeResultType resultType)
      => Get<NodeResult>(elementIds, loadCaseIds, new object[] { resultType }, r => r.ResultType);
    public IList<NodeResult> GetNodeResults(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, string name, UnitsSystem unitsSystem)
      => Get<NodeResult>(elementIds, loadCaseIds, new object[] { name }, r => r.Name);
    public IList<NodeResultEnvelope> GetNodeResultsEnvelope(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, NodeResultType resultType)
      => Get<NodeResultEnvelope>(elementIds, loadCaseIds, new object[] { resultType }, r => r.ResultType);

    /// <summary>Component by component minimum and maximum of the node results of a type.</summary>
    public void GetNodeResultsExtremes(IList<ElementId> loadCaseIds, NodeResultType resultType, out XYZ min, out XYZ max)
    {
      var values = OfLoads<NodeResult>(loadCaseIds, new object[] { resultType }).Select(r => r.Value).ToList();
      Extremes(values.Select(v => v.X), out double x0, out double x1);
      Extremes(values.Select(v => v.Y), out double y0, out double y1);
      Extremes(values.Select(v => v.Z), out double z0, out double z1);
      min = new XYZ(x0, y0, z0);
      max = new XYZ(x1, y1, z1);
    }

    public IList<BarNodeResult> GetBarNodeResults(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<LinearResultType> resultTypes)
      => Get<BarNodeResult>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public IList<BarNodeResultEnvelope> GetBarNodeResultsEnvelopes(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<LinearResultType> resultTypes)
      => Get<BarNodeResultEnvelope>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public IList<SurfaceNodeResult> GetSurfaceNodeResults(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes)
      => Get<SurfaceNodeResult>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
    public IList<SurfaceNodeResultEnvelope> GetSurfaceNodeResultsEnvelope(ICollection<ElementId> elementIds, IList<ElementId> loadCaseIds, IList<SurfaceResultType> resultTypes)
      => Get<SurfaceNodeResultEnvelope>(elementIds, loadCaseIds, resultTypes.Cast<object>(), r => r.ResultType);
  }

  #region access and events
  public class PackagesAddedEventArgs : EventArgs
  {
    internal PackagesAddedEventArgs(Document document, ICollection<Guid> added) { Document = document; AddedPackages = added; }
    public Document Document { get; }
    public ICollection<Guid> AddedPackages { get; }
  }

  public class PackagesDeletedEventArgs : EventArgs
  {
    internal PackagesDeletedEventArgs(Document document, ICollection<Guid> deleted) { Document = document; DeletedPackages = deleted; }
    public Document Document { get; }
    public ICollection<Guid> DeletedPackages { get; }
  }

  /// <summary>Packages whose results changed; AddedPackages names them (results were added to them).</summary>
  public class PackagesModifiedEventArgs : EventArgs
  {
    internal PackagesModifiedEventArgs(Document document, ICollection<Guid> modified) { Document = document; AddedPackages = modified; }
    public Document Document { get; }
    public ICollection<Guid> AddedPackages { get; }
  }

  public class PackagesStatusChangedEventArgs : EventArgs
  {
    internal PackagesStatusChangedEventArgs(Document document, ICollection<Guid> changed) { Document = document; ChangedPackages = changed; }
    public Document Document { get; }
    public ICollection<Guid> ChangedPackages { get; }
  }

  /// <summary>A document's results: the packages stored in it and the descriptors of packages kept remotely.</summary>
  public class ResultsAccess
  {
    private static readonly Dictionary<Document, RemoteResultsAccess> accesses = new Dictionary<Document, RemoteResultsAccess>();
    internal readonly List<ResultsPackage> Packages = new List<ResultsPackage>();
    internal readonly List<ResultsPackageDescriptor> Descriptors = new List<ResultsPackageDescriptor>();

    internal ResultsAccess(Document document) { Document = document; }

    internal static RemoteResultsAccess For(Document document)
    {
      if (!accesses.TryGetValue(document, out RemoteResultsAccess access))
        accesses[document] = access = new RemoteResultsAccess(document);
      return access;
    }

    public static ResultsAccess CreateResultsAccess(Document document) => For(document);

    public static event EventHandler<PackagesAddedEventArgs> PackagesAdded;
    public static event EventHandler<PackagesDeletedEventArgs> PackagesDeleted;
    public static event EventHandler<PackagesModifiedEventArgs> PackagesModified;
    public static event EventHandler<PackagesStatusChangedEventArgs> PackagesStatusChanged;

    public Document Document { get; }
    public IList<ResultsPackage> ResultsPackages => Packages.ToList();
    public IList<ResultsPackageDescriptor> ResultsDescriptors => Descriptors.ToList();
    public ResultsPackage GetResultsPackage(Guid guid) => Packages.FirstOrDefault(p => p.GUID == guid);
    public ResultsPackageDescriptor GetResultsPackageDescriptor(Guid guid) => Descriptors.FirstOrDefault(d => d.PackageGuid == guid);

    #region host side
    /// <summary>Stores a package in the document and raises PackagesAdded.</summary>
    public void AddPackage(ResultsPackage package)
    {
      package.Owner = this;
      Packages.Add(package);
      PackagesAdded?.Invoke(this, new PackagesAddedEventArgs(Document, new List<Guid> { package.GUID }));
    }

    /// <summary>Removes a package from the document and raises PackagesDeleted.</summary>
    public void DeletePackage(Guid guid)
    {
      if (Packages.RemoveAll(p => p.GUID == guid) > 0)
        PackagesDeleted?.Invoke(this, new PackagesDeletedEventArgs(Document, new List<Guid> { guid }));
    }
    #endregion

    internal void RaiseModified(ResultsPackage package)
      => PackagesModified?.Invoke(this, new PackagesModifiedEventArgs(Document, new List<Guid> { package.GUID }));
    internal void RaiseStatusChanged(ResultsPackage package)
      => PackagesStatusChanged?.Invoke(this, new PackagesStatusChangedEventArgs(Document, new List<Guid> { package.GUID }));
  }
  #endregion
}
