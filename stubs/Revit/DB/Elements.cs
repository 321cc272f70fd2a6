// Stand-in for part of the Revit API (Autodesk.Revit.DB): elements, categories, parameters, views and element filters.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
  public partial class Element
  {
    // elements are made by the host side's Document.Add* methods and get their id when added
    internal Element(BuiltInCategory category, string name)
    {
      BuiltInCategory = category;
      Name = name;
    }

    internal BuiltInCategory BuiltInCategory { get; }
    internal readonly Dictionary<BuiltInParameter, Parameter> Parameters = new Dictionary<BuiltInParameter, Parameter>();

    public Document Document { get; internal set; }
    public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
    public string UniqueId => Document == null ? Guid.Empty.ToString() : Document.DocumentGuid + "-" + Id.IntegerValue.ToString("x8");
    public virtual string Name { get; set; }
    public Category Category => Document?.Settings.Categories[BuiltInCategory];
    public Location Location { get; internal set; }

    public Parameter get_Parameter(BuiltInParameter parameterId)
    {
      Parameters.TryGetValue(parameterId, out Parameter p);
      return p;
    }

    /// <summary>The analytical model of a physical element (null when it has none).</summary>
    public AnalyticalModel GetAnalyticalModel() => Document?.GetElement(GetAnalyticalModelId()) as AnalyticalModel;
    public ElementId GetAnalyticalModelId() => AnalyticalModelId ?? ElementId.InvalidElementId;
    internal ElementId AnalyticalModelId { get; set; }

    /// <summary>
    /// The options are ignored here; in Revit they set the detail level and the view, and decide
    /// whether the returned geometry carries references.
    /// </summary>
    public GeometryElement get_Geometry(Options options) => new GeometryElement(GetGeometryObjects());
    internal virtual IEnumerable<GeometryObject> GetGeometryObjects() => Enumerable.Empty<GeometryObject>();

    /// <summary>
    /// The view is not used here: the box spans the element's own geometry and location points, or
    /// falls back to its analytical model's box, while Revit gives the element's box as drawn in
    /// that view.
    /// </summary>
    public BoundingBoxXYZ get_BoundingBox(View view)
    {
      var points = new List<XYZ>();
      foreach (GeometryObject g in GetGeometryObjects())
      {
        if (g is Curve c)
          points.AddRange(c.Tessellate());
        else if (g is Solid s)
          foreach (Face f in s.Faces)
            points.AddRange(((PlanarFace)f).Outline);
      }
      if (Location is LocationPoint lp)
        points.Add(lp.Point);
      if (Location is LocationCurve lc)
        points.AddRange(lc.Curve.Tessellate());
      if (points.Count == 0)
        return GetAnalyticalModel()?.get_BoundingBox(view);
      return new BoundingBoxXYZ
      {
        Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
        Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
      };
    }
  }

  public class Category
  {
    private readonly Dictionary<ElementId, bool> visibility = new Dictionary<ElementId, bool>();
    internal Category(BuiltInCategory category) { Id = new ElementId((int)category); }
    public ElementId Id { get; }
    internal bool get_Visible(View view) => !visibility.TryGetValue(view.Id, out bool v) || v;
    public void set_Visible(View view, bool visible) => visibility[view.Id] = visible;
  }

  public class Categories
  {
    private readonly Dictionary<BuiltInCategory, Category> items = new Dictionary<BuiltInCategory, Category>();
    public Category this[BuiltInCategory category]
    {
      get
      {
        if (!items.TryGetValue(category, out Category c))
          items[category] = c = new Category(category);
        return c;
      }
    }
  }

  public class Settings
  {
    public Categories Categories { get; } = new Categories();
  }

  /// <summary>
  /// Only Double is defined here, while Revit's enumeration also has None, Integer, String and
  /// ElementId.
  /// </summary>
  public enum StorageType { Double }

  public class Parameter
  {
    private double value;
    internal Parameter(double value) { this.value = value; }

    /// <summary>
    /// These are fixed here: every parameter reports Double and a value, whereas in Revit both
    /// depend on the parameter.
    /// </summary>
    public StorageType StorageType => StorageType.Double;
    public bool HasValue => true;
    public double AsDouble() => value;
    /// <summary>
    /// This always stores the value and returns true, with no read-only check, unlike Revit.
    /// </summary>
    public bool Set(double value)
    {
      this.value = value;
      return true;
    }
  }

  public abstract class Location { }

  public class LocationPoint : Location
  {
    internal LocationPoint(XYZ point, double rotation) { Point = point; Rotation = rotation; }
    public XYZ Point { get; }
    public double Rotation { get; }
  }

  internal class LocationCurve : Location
  {
    internal LocationCurve(Curve curve) { Curve = curve; }
    public Curve Curve { get; }
  }

  public class FamilyInstance : Element
  {
    internal FamilyInstance(BuiltInCategory category, string name, StructuralType structuralType) : base(category, name)
    {
      StructuralType = structuralType;
    }
    public StructuralType StructuralType { get; }
  }

  /// <summary>A 3D view looking down from (1, -1, 1) towards (-1, 1, -1).</summary>
  public class View : Element
  {
    internal View(string name) : base(BuiltInCategory.OST_Views, name) { }

    public XYZ ViewDirection { get; internal set; } = new XYZ(-1, 1, -1).Normalize();
    public XYZ UpDirection { get; internal set; } = new XYZ(-1, 1, 2).Normalize();
    public XYZ RightDirection => UpDirection.CrossProduct(ViewDirection);
  }

  public abstract class ElementFilter
  {
    internal abstract bool Passes(Element element);
  }

  public class ElementClassFilter : ElementFilter
  {
    private readonly Type type;
    public ElementClassFilter(Type type) { this.type = type; }
    internal override bool Passes(Element element) => type.IsInstanceOfType(element);
  }

  public class LogicalOrFilter : ElementFilter
  {
    private readonly List<ElementFilter> filters;
    public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
    public LogicalOrFilter(ElementFilter filter1, ElementFilter filter2) { filters = new List<ElementFilter> { filter1, filter2 }; }
    internal override bool Passes(Element element) => filters.Any(f => f.Passes(element));
  }

  /// <summary>Collects the document's elements (or those visible in a view) that pass the filters applied.</summary>
  public class FilteredElementCollector : IEnumerable<Element>
  {
    private IEnumerable<Element> elements;

    public FilteredElementCollector(Document document) { elements = document.Elements; }
    public FilteredElementCollector(Document document, ElementId viewId)
    {
      View view = document.GetElement(viewId) as View;
      // the elements shown in the view: those with geometry whose category is visible there
      elements = document.Elements.Where(e => e.get_BoundingBox(view) != null && (view == null || e.Category.get_Visible(view)));
    }

    public FilteredElementCollector WherePasses(ElementFilter filter) { elements = elements.Where(filter.Passes).ToList(); return this; }
    public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
    public IList<Element> ToElements() => elements.ToList();
    public ICollection<ElementId> ToElementIds() => elements.Select(e => e.Id).ToList();
    public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public abstract class ElementType : Element
  {
    internal ElementType(BuiltInCategory category, string name) : base(category, name) { }
    /// <summary>A copy of this type under a new name, added to the document.</summary>
    public abstract ElementType Duplicate(string name);
  }

  /// <summary>A text type; every document has one ("Text") when it is made.</summary>
  public class TextNoteType : ElementType
  {
    internal TextNoteType(string name, double size) : base(BuiltInCategory.OST_TextNotes, name)
    {
      Parameters[BuiltInParameter.TEXT_SIZE] = new Parameter(size);
    }

    public override ElementType Duplicate(string name) => Document.Add(new TextNoteType(name, get_Parameter(BuiltInParameter.TEXT_SIZE).AsDouble()));
  }
}
