// Stand-in for part of the Revit API (Autodesk.Revit.DB.Structure): analytical models, supports, load cases and combinations.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
  public enum StructuralType { Beam, Brace, Column }
  public enum AnalyticalCurveType { ActiveCurves }
  public enum AnalyticalCurveSelector { WholeCurve }
  public enum BoundaryConditionsType { Point, Line }
  public enum LoadCombinationType { Linear, Envelope }

  /// <summary>
  /// The analytical model of a physical element: a bar (one line), a surface (a planar face, given as a solid with one face)
  /// or a point (isolated foundation).
  /// </summary>
  public class AnalyticalModel : Element
  {
    private readonly Line curve;
    private readonly XYZ point;
    private readonly Solid solid;

    internal AnalyticalModel(BuiltInCategory category, Element physical, Line curve, PlanarFace face, XYZ point)
      : base(category, physical.Name)
    {
      PhysicalElement = physical;
      this.curve = curve;
      this.point = point;
      if (face != null)
        solid = new Solid(face);
    }

    internal Element PhysicalElement { get; }
    internal void SetReferences()
    {
      if (curve != null)
        curve.Reference = new Reference(this, curve);
      if (solid != null)
        solid.Faces[0].Reference = new Reference(this, solid.Faces[0]);
    }

    /// <summary>Id of the physical element this model belongs to.</summary>
    public ElementId GetElementId() => PhysicalElement.Id;
    public bool IsSingleCurve() => curve != null;
    public bool IsSinglePoint() => point != null;
    public Curve GetCurve() => curve ?? throw new InvalidOperationException("The analytical model is not a single curve.");
    public XYZ GetPoint() => point ?? throw new InvalidOperationException("The analytical model is not a single point.");
    public IList<Curve> GetCurves(AnalyticalCurveType curveType) => curve == null ? new List<Curve>() : new List<Curve> { curve };
    public Reference GetReference(AnalyticalModelSelector selector) => curve == null ? null : new Reference(this, selector.Curve);

    /// <summary>
    /// Local system of a bar: x along the bar; y horizontal (perpendicular to x and global Z) or, for a vertical bar,
    /// global X; both turned about x by the cross-section rotation (STRUCTURAL_BEND_DIR_ANGLE). A surface: x along its first
    /// edge, z its normal.
    /// </summary>
    public Transform GetLocalCoordinateSystem()
    {
      Transform t = Transform.Identity;
      if (curve != null)
      {
        XYZ x = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        XYZ y = Math.Abs(x.X) < 1e-9 && Math.Abs(x.Y) < 1e-9 ? XYZ.BasisX : XYZ.BasisZ.CrossProduct(x).Normalize();
        double gamma = get_Parameter(BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE)?.AsDouble() ?? 0;
        XYZ z = x.CrossProduct(y);
        t.BasisX = x;
        t.BasisY = y * Math.Cos(gamma) + z * Math.Sin(gamma);
        t.BasisZ = x.CrossProduct(t.BasisY);
      }
      else if (solid != null)
      {
        var face = (PlanarFace)solid.Faces[0];
        t.BasisX = face.XVector;
        t.BasisY = face.YVector;
        t.BasisZ = face.FaceNormal;
      }
      return t;
    }

    internal override IEnumerable<GeometryObject> GetGeometryObjects()
    {
      if (solid != null)
        yield return solid;
      if (curve != null)
        yield return curve;
    }
  }

  public class AnalyticalModelSelector
  {
    public AnalyticalModelSelector(Curve curve, AnalyticalCurveSelector selector) { Curve = curve; }
    internal Curve Curve { get; }
  }

  /// <summary>A support: at a point of, or along, the analytical model that hosts it.</summary>
  public class BoundaryConditions : Element
  {
    private readonly Line line;
    internal BoundaryConditions(string name, AnalyticalModel host, XYZ point, Line line)
      : base(BuiltInCategory.OST_BoundaryConditions, name)
    {
      HostElement = host;
      Point = point;
      this.line = line;
      Location = line == null ? (Location)new LocationPoint(point, 0) : new LocationCurve(line);
    }
    public BoundaryConditionsType GetBoundaryConditionsType() => line == null ? BoundaryConditionsType.Point : BoundaryConditionsType.Line;
    public Curve GetCurve() => line;
    public AnalyticalModel HostElement { get; }
    public XYZ Point { get; }
  }

  public class LoadCase : Element
  {
    internal LoadCase(string name) : base(BuiltInCategory.OST_LoadCases, name) { }
  }

  public class LoadCombination : Element
  {
    internal LoadCombination(string name, LoadCombinationType type) : base(BuiltInCategory.OST_LoadCases, name) { Type = type; }
    public LoadCombinationType Type { get; set; }
  }
}
