// Stand-in for part of the Revit API (Autodesk.Revit.DB): the document that holds the model's elements, transactions,
// and the updater registry that transactions notify.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
  /// <summary>
  /// Holds the model's elements by integer id, together with the state of the open transaction.
  /// While a Transaction is open, additions and deletions are recorded, and Commit passes those
  /// that still stand to UpdaterRegistry, which runs each registered updater whose triggers match.
  /// The host builds the model with the Add methods, which give out ids counting up from 100000.
  /// </summary>
  public enum DisplayUnit { METRIC, IMPERIAL }

  public class Document
  {
    private readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
    private int nextId = 100000;
    private readonly Units units;
    internal Transaction OpenTransaction;

    // host side
    public Document(string pathName, DisplayUnit displayUnitSystem = DisplayUnit.METRIC)
    {
      this.pathName = pathName;
      DisplayUnitSystem = displayUnitSystem;
      units = new Units(displayUnitSystem == DisplayUnit.METRIC ? UnitSystem.Metric : UnitSystem.Imperial);
      ActiveView = AddView("{3D}");
      Add(new TextNoteType("Text", 2.5 / 304.8));
    }

    private string pathName;
    private bool closed;

    internal Guid DocumentGuid { get; } = Guid.NewGuid();
    internal IEnumerable<Element> Elements => elements.Values;
    internal void Close() => closed = true;

    /// <summary>The file of the document; a closed document throws InvalidObjectException.</summary>
    public string PathName
    {
      get => closed ? throw new Exceptions.InvalidObjectException("The document is closed.") : pathName;
      internal set => pathName = value;
    }

    public DisplayUnit DisplayUnitSystem { get; }
    public Settings Settings { get; } = new Settings();
    public View ActiveView { get; internal set; }
    internal bool IsModifiable => OpenTransaction != null;

    public Element GetElement(ElementId id)
    {
      if (id == null)
        return null;
      elements.TryGetValue(id.IntegerValue, out Element e);
      return e;
    }

    public Units GetUnits() => units;

    // host side
    /// <summary>Deletes an element with what depends on it (its analytical model, the supports it hosts); returns their ids.</summary>
    public ICollection<ElementId> Delete(ElementId elementId)
    {
      // Revit throws when a document is modified outside a transaction. This stub deletes either
      // way and records the deletion only when a transaction is open.
      var deleted = new List<ElementId>();
      if (elements.TryGetValue(elementId.IntegerValue, out Element e) && elements.Remove(elementId.IntegerValue))
      {
        deleted.Add(elementId);
        OpenTransaction?.Deleted.Add(e);
        foreach (var dependent in elements.Values.Where(d => (d as AnalyticalModel)?.PhysicalElement == e || (d as BoundaryConditions)?.HostElement == e).ToList())
          deleted.AddRange(Delete(dependent.Id));
      }
      return deleted;
    }

    internal void Restore(Element element) => elements.Add(element.Id.IntegerValue, element);

    #region host side: filling the document
    /// <summary>Adds an element; it gets the next id. Inside an open transaction the updaters see it when it commits.</summary>
    internal T Add<T>(T element) where T : Element
    {
      element.Document = this;
      element.Id = new ElementId(nextId++);
      elements.Add(element.Id.IntegerValue, element);
      (element as AnalyticalModel)?.SetReferences();
      OpenTransaction?.Added.Add(element);
      return element;
    }

    /// <summary>A beam, brace or column from start to end (feet) with its analytical model, which is returned.</summary>
    public AnalyticalModel AddBar(StructuralType type, string name, XYZ start, XYZ end, double rotation = 0)
    {
      bool column = type == StructuralType.Column;
      var physical = Add(new FamilyInstance(column ? BuiltInCategory.OST_StructuralColumns : BuiltInCategory.OST_StructuralFraming, name, type));
      physical.Location = new LocationCurve(Line.CreateBound(start, end));
      var category = column ? BuiltInCategory.OST_ColumnAnalytical : type == StructuralType.Brace ? BuiltInCategory.OST_BraceAnalytical : BuiltInCategory.OST_BeamAnalytical;
      var model = new AnalyticalModel(category, physical, Line.CreateBound(start, end), null, null);
      model.Parameters[BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE] = new Parameter(rotation);
      return LinkAnalytical(physical, model);
    }

    /// <summary>A floor (OST_Floors), wall (OST_Walls) or foundation slab (OST_StructuralFoundation) over a planar outline (feet), with its analytical model, which is returned.</summary>
    public AnalyticalModel AddSurface(BuiltInCategory physicalCategory, string name, IList<XYZ> outline)
    {
      var physical = Add(new Element(physicalCategory, name));
      var category = physicalCategory == BuiltInCategory.OST_Walls ? BuiltInCategory.OST_WallAnalytical
        : physicalCategory == BuiltInCategory.OST_Floors ? BuiltInCategory.OST_FloorAnalytical : BuiltInCategory.OST_FoundationSlabAnalytical;
      return LinkAnalytical(physical, new AnalyticalModel(category, physical, null, new PlanarFace(outline), null));
    }

    /// <summary>A support on an analytical model: at a point (feet), or along a line when one is given.</summary>
    public BoundaryConditions AddSupport(AnalyticalModel host, XYZ point, Line line = null)
      => Add(new BoundaryConditions("Boundary Conditions", host, point, line));

    public LoadCase AddLoadCase(string name) => Add(new LoadCase(name));
    public LoadCombination AddLoadCombination(string name, LoadCombinationType type) => Add(new LoadCombination(name, type));
    public View AddView(string name) => Add(new View(name));

    private AnalyticalModel LinkAnalytical(Element physical, AnalyticalModel model)
    {
      Add(model);
      physical.AnalyticalModelId = model.Id;
      return model;
    }
    #endregion
  }

  public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed }

  /// <summary>Groups changes of a document; committing tells the registered updaters what was added and deleted.</summary>
  public class Transaction : IDisposable
  {
    private readonly Document document;
    internal readonly List<Element> Added = new List<Element>();
    internal readonly List<Element> Deleted = new List<Element>();

    public Transaction(Document document) { this.document = document; }

    internal string Name { get; private set; }
    private TransactionStatus status = TransactionStatus.Uninitialized;

    public TransactionStatus Start()
    {
      if (document.OpenTransaction != null)
        throw new InvalidOperationException("Another transaction is open on the document.");
      document.OpenTransaction = this;
      return status = TransactionStatus.Started;
    }

    public void SetName(string name) => Name = name;

    public TransactionStatus Commit()
    {
      if (status != TransactionStatus.Started)
        throw new InvalidOperationException("The transaction has not been started.");
      // The transaction is closed before the updaters run, so the document is not modifiable while
      // they execute. Revit instead runs updaters within the committing transaction, and their
      // changes join it.
      document.OpenTransaction = null;
      status = TransactionStatus.Committed;
      // what was added and deleted again within the transaction is neither
      UpdaterRegistry.OnCommitted(document, Added.Where(e => document.GetElement(e.Id) == e).ToList(), Deleted.Where(e => !Added.Contains(e)).ToList());
      return status;
    }

    public TransactionStatus RollBack()
    {
      if (status != TransactionStatus.Started)
        throw new InvalidOperationException("The transaction has not been started.");
      document.OpenTransaction = null;
      foreach (Element e in Added.Where(e => document.GetElement(e.Id) == e))
        document.Delete(e.Id);
      foreach (Element e in Deleted.Where(e => !Added.Contains(e)))
        document.Restore(e);
      return status = TransactionStatus.RolledBack;
    }

    public void Dispose()
    {
      if (status == TransactionStatus.Started)
        RollBack();
    }
  }

  public enum ChangePriority { FloorsRoofsStructuralWalls }

  public class AddInId
  {
    public AddInId(Guid value) { Value = value; }
    internal Guid Value { get; }
  }

  public class UpdaterId
  {
    public UpdaterId(AddInId addInId, Guid guid) { AddInId = addInId; Guid = guid; }
    internal AddInId AddInId { get; }
    internal Guid Guid { get; }
    public override bool Equals(object obj) => obj is UpdaterId o && o.Guid == Guid && o.AddInId.Value == AddInId.Value;
    public override int GetHashCode() => Guid.GetHashCode();
  }

  public interface IUpdater
  {
    void Execute(UpdaterData data);
    string GetAdditionalInformation();
    ChangePriority GetChangePriority();
    UpdaterId GetUpdaterId();
    string GetUpdaterName();
  }

  /// <summary>What changed: an element was added or deleted.</summary>
  public class ChangeType
  {
    internal ChangeType(bool addition) { IsAddition = addition; }
    internal bool IsAddition { get; }
  }

  public partial class Element
  {
    public static ChangeType GetChangeTypeElementAddition() => new ChangeType(true);
    public static ChangeType GetChangeTypeElementDeletion() => new ChangeType(false);
  }

  public class UpdaterData
  {
    private readonly Document document;
    private readonly ICollection<ElementId> added, deleted;
    internal UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> deleted)
    {
      this.document = document;
      this.added = added;
      this.deleted = deleted;
    }
    public Document GetDocument() => document;
    public ICollection<ElementId> GetAddedElementIds() => added;
    public ICollection<ElementId> GetDeletedElementIds() => deleted;
    /// <summary>The stand-in's updaters trigger on additions and deletions only, so no modified element is reported.</summary>
    public ICollection<ElementId> GetModifiedElementIds() => new List<ElementId>();
  }

  /// <summary>Keeps the updaters and their triggers; runs an updater after a commit that added or deleted elements that match its triggers.</summary>
  public static class UpdaterRegistry
  {
    private class Registration
    {
      public IUpdater Updater;
      public readonly List<KeyValuePair<ElementFilter, ChangeType>> Triggers = new List<KeyValuePair<ElementFilter, ChangeType>>();
    }

    private static readonly List<Registration> registrations = new List<Registration>();

    public static void RegisterUpdater(IUpdater updater)
    {
      if (IsUpdaterRegistered(updater.GetUpdaterId()))
        throw new ArgumentException("The updater is already registered.");
      registrations.Add(new Registration { Updater = updater });
    }

    public static bool IsUpdaterRegistered(UpdaterId id) => registrations.Any(r => r.Updater.GetUpdaterId().Equals(id));
    public static void UnregisterUpdater(UpdaterId id) => registrations.RemoveAll(r => r.Updater.GetUpdaterId().Equals(id));

    public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
    {
      Registration r = registrations.FirstOrDefault(x => x.Updater.GetUpdaterId().Equals(id))
        ?? throw new ArgumentException("The updater is not registered.");
      r.Triggers.Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));
    }

    internal static void OnCommitted(Document document, IList<Element> added, IList<Element> deleted)
    {
      foreach (Registration r in registrations.ToList())
      {
        List<ElementId> a = added.Where(e => r.Triggers.Any(t => t.Value.IsAddition && t.Key.Passes(e))).Select(e => e.Id).ToList();
        List<ElementId> d = deleted.Where(e => r.Triggers.Any(t => !t.Value.IsAddition && t.Key.Passes(e))).Select(e => e.Id).ToList();
        if (a.Count > 0 || d.Count > 0)
          r.Updater.Execute(new UpdaterData(document, a, d));
      }
    }
  }
}
