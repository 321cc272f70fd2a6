using System.Collections.Generic;
using REX.Common.Geometry;
using Xunit;

namespace ResultsExplorer.Tests
{
  public class GeometryTests
  {
    /// <summary>
    /// Only the three coordinates are compared, to 9 decimals, which leaves room for rounding in
    /// the transforms.
    /// </summary>
    static void Near(double[] expected, double[] actual)
    {
      for (int i = 0; i < 3; i++)
      {
        Assert.Equal(expected[i], actual[i], 9);
      }
    }

    [Fact]
    public void PointGoesToALocalSystemAndBack()
    {
      // local x along global Y, local y along global -X, origin at (10, 0, 0)
      var system = new TransformREXxyz();
      system.BasisX = new REXxyz(0, 1, 0);
      system.BasisY = new REXxyz(-1, 0, 0);
      system.Origin = new REXxyz(10, 0, 0);
      var global = new REXxyz(10, 5, 2);

      // Global minus origin is (0, 5, 2). Its dot product with local x (0, 1, 0) gives 5, with
      // local y (-1, 0, 0) gives 0, and z stays 2.
      REXxyz local = REXGeometry.TransformSinglePt2Local(global, system);
      Near(new double[] { 5, 0, 2 }, local.getDblArray());
      Near(global.getDblArray(), REXGeometry.TransformSinglePt2Global(local, system).getDblArray());

      // many points at once: a List at run time (the legend placement casts it)
      var many = (List<REXxyz>)REXGeometry.TransformManyPt2Local(new List<REXxyz> { global, new REXxyz(10, 0, 0) }, system);
      Near(new double[] { 5, 0, 2 }, many[0].getDblArray());
      // This point is the origin itself, so it maps to zero.
      Near(new double[] { 0, 0, 0 }, many[1].getDblArray());

      // the inverse takes global to local; composed with the system it gives the identity
      TransformDbl inverse = REXGeometry.InverseTransform(system.GetTransformDbl());
      Near(new double[] { 5, 0, 2 }, REXGeometry.TransformSinglePt2Global(global.getDblArray(), inverse));
      // A system composed with its own inverse has basis X (1, 0, 0) and a zero origin.
      TransformDbl identity = REXGeometry.CompositeTransform(system.GetTransformDbl(), inverse);
      Near(new double[] { 1, 0, 0 }, identity.BasisX);
      Near(new double[] { 0, 0, 0 }, identity.Origin);
    }

    [Fact]
    public void LinesAndPlanesIntersect()
    {
      double[] pt;
      // The diagonals of a 4 by 4 square cross at its centre.
      Assert.True(REXGeometry.IsIntersectionLine2D(new double[] { 0, 0, 0 }, new double[] { 4, 4, 0 }, new double[] { 0, 4, 0 }, new double[] { 4, 0, 0 }, true, out pt));
      Near(new double[] { 2, 2, 0 }, pt);

      // a vertical and a horizontal line (no slope form)
      Assert.True(REXGeometry.IsIntersectionLine2D(new double[] { 1, 0, 0 }, new double[] { 1, 5, 0 }, new double[] { 0, 0, 0 }, new double[] { 4, 0, 0 }, true, out pt));
      Near(new double[] { 1, 0, 0 }, pt);

      // segments that do not reach each other meet only as lines
      double[] a = { 0, 0, 0 }, b = { 1, 1, 0 }, c = { 0, 4, 0 }, d = { 4, 0, 0 };
      // The lines y = x and x + y = 4 meet at (2, 2), past the end b = (1, 1). So they only meet
      // when the inputs are taken as whole lines.
      Assert.True(REXGeometry.IsIntersectionLine2D(a, b, c, d, false, out pt));
      Assert.False(REXGeometry.IsIntersectionLine2D(a, b, c, d, true, out pt));
      // Both lines have slope 1, so they never meet, even as whole lines.
      Assert.False(REXGeometry.IsIntersectionLine2D(a, b, new double[] { 0, 1, 0 }, new double[] { 1, 2, 0 }, false, out pt));

      REXxyz p;
      // Both segments run corner to corner of the same cube and cross at their midpoints.
      Assert.True(REXGeometry.IsIntersectionLine3D(new REXxyz(0, 0, 0), new REXxyz(2, 2, 2), new REXxyz(0, 2, 0), new REXxyz(2, 0, 2), true, out p));
      Near(new double[] { 1, 1, 1 }, p.getDblArray());

      // two vertical planes across the axes meet in a vertical line, here through (3, 4, 0)
      double[] point, vector;
      // The direction is the cross product of the normals: (0.6, 0.8, 0) × (0.8, -0.6, 0) = (0, 0,
      // -1). (3, 4, 0) lies on both planes, since 0.8·3 − 0.6·4 = 0.
      Assert.True(REXGeometry.IntersectionFaceAndFaceLine(new double[] { 0.6, 0.8, 0 }, new double[] { 3, 4, 0 }, new double[] { 0.8, -0.6, 0 }, new double[] { 0, 0, 5 }, out point, out vector));
      Near(new double[] { 3, 4, 0 }, point);
      Near(new double[] { 0, 0, -1 }, vector);
    }

    [Fact]
    public void ParallelVectorsMakeNoAngleAndOppositeOnesAHalfTurn()
    {
      // the cosine of (1, 1, 1) with itself rounds above 1
      Assert.Equal(0, REXGeometry.AngleBetween(new double[] { 1, 1, 1 }, new double[] { 1, 1, 1 }), 9);
      Assert.Equal(System.Math.PI, REXGeometry.AngleBetween(new double[] { 1, 1, 1 }, new double[] { -1, -1, -1 }), 9);
    }

    [Fact]
    public void RectangleSectionHasItsAreaCentreAndInertia()
    {
      // 2 wide (y) by 4 high (z), clockwise
      double[] contour = { 0, 0, 0, 0, 4, 0, 2, 4, 0, 2, 0, 0 };
      double ac, sy, sz, yc, zc, jy, jz, jy0, jz0;
      // Here b = 2 and h = 4. The area is 8 and the centre is (1, 2). About the centre, jy0 =
      // b·h³/12 and jz0 = h·b³/12.
      REXGeometry.CalculateParamGeometry(contour, out ac, out sy, out sz, out yc, out zc, out jy, out jz, out jy0, out jz0);
      Assert.Equal(8, ac, 9);
      Assert.Equal(1, yc, 9);
      Assert.Equal(2, zc, 9);
      Assert.Equal(2 * 64 / 12.0, jy0, 9);
      Assert.Equal(4 * 8 / 12.0, jz0, 9);

      // the same contour as a list of points gives the same figures
      var points = new List<double[]>();
      // The flat array holds three coordinates per point, so its 12 values make 4 points.
      for (int i = 0; i < contour.PointsCount(); i++)
      {
        points.Add(contour.GetPoint(i));
      }
      double ac2, jy02, jz02;
      REXGeometry.CalculateParamGeometry(points, out ac2, out sy, out sz, out yc, out zc, out jy, out jz, out jy02, out jz02);
      Assert.Equal(new[] { ac, jy0, jz0 }, new[] { ac2, jy02, jz02 });
    }
  }
}
