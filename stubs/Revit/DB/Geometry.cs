// Stand-in for part of the Revit API (Autodesk.Revit.DB geometry): points and vectors, transforms, curves, faces and references.
// Lengths are in feet, Revit's internal unit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
  /// <summary>Immutable point or vector.</summary>
  public class XYZ
  {
    public XYZ() { }
    public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

    public double X { get; }
    public double Y { get; }
    public double Z { get; }

    public static XYZ Zero => new XYZ();
    public static XYZ BasisX => new XYZ(1, 0, 0);
    public static XYZ BasisY => new XYZ(0, 1, 0);
    public static XYZ BasisZ => new XYZ(0, 0, 1);

    public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
    public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
    public XYZ Multiply(double f) => new XYZ(X * f, Y * f, Z * f);
    public XYZ Divide(double f) => new XYZ(X / f, Y / f, Z / f);
    public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
    public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
    public double GetLength() => Math.Sqrt(DotProduct(this));
    public double DistanceTo(XYZ o) => Subtract(o).GetLength();
    public XYZ Normalize() { double l = GetLength(); return l < 1e-12 ? new XYZ() : Divide(l); }

    public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
    public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
    public static XYZ operator *(XYZ a, double f) => a.Multiply(f);
    public static XYZ operator *(double f, XYZ a) => a.Multiply(f);
    public static XYZ operator /(XYZ a, double f) => a.Divide(f);

    public override string ToString() => FormattableString.Invariant($"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})");
  }

  /// <summary>Immutable 2D point (surface parameters, or position and value of a graph point).</summary>
  public class UV
  {
    public UV(double u, double v) { U = u; V = v; }
    public double U { get; }
    public double V { get; }
    public double DistanceTo(UV o) => Math.Sqrt((U - o.U) * (U - o.U) + (V - o.V) * (V - o.V));
    public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
    public static UV operator *(double f, UV a) => new UV(a.U * f, a.V * f);
    public override string ToString() => FormattableString.Invariant($"({U}, {V})");
  }

  /// <summary>A transform's bases, the columns of its matrix: global = x*BasisX + y*BasisY + z*BasisZ (no origin is kept).</summary>
  public class Transform
  {
    private Transform() { }

    /// <summary>A new identity transform each time (callers change it).</summary>
    public static Transform Identity => new Transform { BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };

    public XYZ BasisX { get; set; }
    public XYZ BasisY { get; set; }
    public XYZ BasisZ { get; set; }
  }

  public class BoundingBoxXYZ
  {
    public XYZ Min { get; set; } = XYZ.Zero;
    public XYZ Max { get; set; } = XYZ.Zero;
  }

  /// <summary>A reference to a geometric object of an element (AVF primitives are put on references).</summary>
  public class Reference
  {
    internal Reference(Element element, GeometryObject geometry) { ElementId = element.Id; GeometryObject = geometry; }

    public ElementId ElementId { get; }
    /// <summary>The curve or face this reference points at (null: the element as a whole).</summary>
    public GeometryObject GeometryObject { get; }
  }

  public abstract class GeometryObject { }

  public abstract class Curve : GeometryObject
  {
    public Reference Reference { get; internal set; }
    public abstract XYZ GetEndPoint(int index);
    public abstract double Length { get; }
    /// <summary>Point at a parameter: normalized 0..1 when <paramref name="normalized"/>, else a length from the start.</summary>
    public abstract XYZ Evaluate(double parameter, bool normalized);
    public abstract IList<XYZ> Tessellate();
    /// <summary>Whether this curve meets another; where they meet is given in <paramref name="results"/>.</summary>
    public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
    /// <summary>The nearest point of the curve.</summary>
    public abstract IntersectionResult Project(XYZ point);
  }

  public class Line : Curve
  {
    private readonly XYZ start, end;
    private Line(XYZ start, XYZ end) { this.start = start; this.end = end; }

    public static Line CreateBound(XYZ start, XYZ end)
    {
      if (start.DistanceTo(end) < 1e-9)
        throw new ArgumentException("The points are too close to make a line.");
      return new Line(start, end);
    }

    public override XYZ GetEndPoint(int index) => index == 0 ? start : index == 1 ? end : throw new ArgumentOutOfRangeException(nameof(index));
    public override double Length => start.DistanceTo(end);
    public override XYZ Evaluate(double parameter, bool normalized) => start + (end - start) * (normalized ? parameter : parameter / Length);
    public override IList<XYZ> Tessellate() => new List<XYZ> { start, end };

    public override IntersectionResult Project(XYZ point)
    {
      double t = Math.Max(0, Math.Min(Length, (point - start).DotProduct((end - start).Normalize())));
      return new IntersectionResult(Evaluate(t, false)) { Parameter = t };
    }

    public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
    {
      results = null;
      XYZ p = start, q = curve.GetEndPoint(0), d1 = end - start, d2 = curve.GetEndPoint(1) - q, r = p - q;
      double a = d1.DotProduct(d1), e = d2.DotProduct(d2), b = d1.DotProduct(d2), c = d1.DotProduct(r), f = d2.DotProduct(r);
      double den = a * e - b * b;
      if (Math.Abs(den) < 1e-12 * a * e)
        return SetComparisonResult.Disjoint; // parallel
      double s = (b * f - c * e) / den, t = (a * f - b * c) / den;
      if (s < -1e-9 || s > 1 + 1e-9 || t < -1e-9 || t > 1 + 1e-9)
        return SetComparisonResult.Disjoint;
      XYZ onThis = p + d1 * s;
      if (onThis.DistanceTo(q + d2 * t) > 1e-6)
        return SetComparisonResult.Disjoint;
      results = new IntersectionResultArray(new IntersectionResult(onThis));
      return SetComparisonResult.Overlap;
    }
  }

  public enum SetComparisonResult { Disjoint, Overlap }

  public class IntersectionResult
  {
    internal IntersectionResult(XYZ point) { XYZPoint = point; }
    public XYZ XYZPoint { get; }
    /// <summary>Surface parameters of a point projected onto a face.</summary>
    public UV UVPoint { get; internal set; }
    /// <summary>Curve parameter (length from the start) of a point projected onto a curve.</summary>
    public double Parameter { get; internal set; }
  }

  /// <summary>Base of the stand-in's arrays: a size, an indexer, enumeration and a forward iterator.</summary>
  public class APIArray<T> : IEnumerable<T>
  {
    private readonly List<T> items;
    internal APIArray(IEnumerable<T> items) { this.items = items.ToList(); }
    public int Size => items.Count;
    public T this[int index] => items[index];
    public System.Collections.IEnumerator ForwardIterator() => items.GetEnumerator();
    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class IntersectionResultArray : APIArray<IntersectionResult> { internal IntersectionResultArray(params IntersectionResult[] items) : base(items) { } }
  public class FaceArray : APIArray<Face> { internal FaceArray(params Face[] items) : base(items) { } }
  public class EdgeArray : APIArray<Edge> { internal EdgeArray(IEnumerable<Edge> items) : base(items) { } }
  public class EdgeArrayArray : APIArray<EdgeArray> { internal EdgeArrayArray(params EdgeArray[] items) : base(items) { } }

  public class Edge : GeometryObject
  {
    private readonly Curve curve;
    internal Edge(Curve curve) { this.curve = curve; }
    public Curve AsCurve() => curve;
  }

  public class BoundingBoxUV
  {
    internal BoundingBoxUV(UV min, UV max) { Min = min; Max = max; }
    public UV Min { get; }
    public UV Max { get; }
  }

  /// <summary>A face; the stand-in's faces are planar polygons (surface parameters: lengths along X and Y of the face).</summary>
  public abstract class Face : GeometryObject
  {
    public Reference Reference { get; internal set; }
    public abstract XYZ Evaluate(UV point);
    public abstract BoundingBoxUV GetBoundingBox();
    public abstract EdgeArrayArray EdgeLoops { get; }
    /// <summary>The nearest point of the face's plane.</summary>
    public abstract IntersectionResult Project(XYZ point);
  }

  public class PlanarFace : Face
  {
    internal PlanarFace(IList<XYZ> outline)
    {
      Outline = outline.ToList();
      Origin = Outline[0];
      XVector = (Outline[1] - Outline[0]).Normalize();
      XYZ n = XYZ.Zero;
      for (int i = 1; i + 1 < Outline.Count; i++)
        n += (Outline[i] - Origin).CrossProduct(Outline[i + 1] - Origin);
      FaceNormal = n.Normalize();
      YVector = FaceNormal.CrossProduct(XVector);
    }

    internal IList<XYZ> Outline { get; }
    internal XYZ Origin { get; }
    internal XYZ XVector { get; }
    internal XYZ YVector { get; }
    internal XYZ FaceNormal { get; }
    public override XYZ Evaluate(UV point) => Origin + XVector * point.U + YVector * point.V;

    public override IntersectionResult Project(XYZ point)
    {
      var uv = new UV((point - Origin).DotProduct(XVector), (point - Origin).DotProduct(YVector));
      return new IntersectionResult(Evaluate(uv)) { UVPoint = uv };
    }

    public override BoundingBoxUV GetBoundingBox()
    {
      var uv = Outline.Select(p => new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector))).ToList();
      return new BoundingBoxUV(new UV(uv.Min(p => p.U), uv.Min(p => p.V)), new UV(uv.Max(p => p.U), uv.Max(p => p.V)));
    }

    public override EdgeArrayArray EdgeLoops
      => new EdgeArrayArray(new EdgeArray(Outline.Select((p, i) => new Edge(Line.CreateBound(p, Outline[(i + 1) % Outline.Count])))));
  }

  public class Solid : GeometryObject
  {
    internal Solid(params Face[] faces) { Faces = new FaceArray(faces); }
    public FaceArray Faces { get; }
  }

  public class Options
  {
    public bool ComputeReferences { get; set; }
  }

  /// <summary>The geometry of an element: its curves and faces.</summary>
  public class GeometryElement : IEnumerable<GeometryObject>
  {
    private readonly List<GeometryObject> objects;
    internal GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }
    public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
