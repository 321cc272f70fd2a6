/*
 * Tests that open the explorer window on a model built in memory through ExplorerHost, pick a load
 * case, check rows in its grid and click Apply, then read back what was drawn from the active
 * view's SpatialFieldManager. They check the drawn primitives, the elements they reference, their
 * values, points and vectors, and their schemas' names, units and scales. Open and Apply wait on
 * the window by pumping it until a condition holds, so each step sees the grid or view only after
 * the window has reacted. The Tolerance comparer lets coordinates, parameters and scales match
 * within 1e-9.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Dialog;
using ResultsExplorer.GridTree;
using Xunit;
using P = ResultsExplorer.Sdx.SdxData.EPhysical;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// Job 5: Apply draws the results checked in the explorer's grid in the active view through AVF.
  /// </summary>
  [Collection("WinForms")]
  public class ApplyTests
  {
    /// <summary>
    /// Metres per foot; dividing by it turns the package's metres into the view's feet, e.g. 6 m
    /// becomes 6 / 0.3048 ≈ 19.69 in the expected UVs and parameters.
    /// </summary>
    const double Ft = 0.3048;

    /// <summary>
    /// Fails the test unless the command succeeds and the grid fills, switches the combo box to the
    /// wanted load case when needed, then expands every parent row so child rows can be found and
    /// checked.
    /// </summary>
    static ExplorerHost Open(SdxModel model, string loadCase)
    {
      var host = new ExplorerHost(model);
      Assert.Equal(Autodesk.Revit.UI.Result.Succeeded, host.Open());
      // Pump's result is asserted, so a window that never shows rows fails here instead of leaving
      // later lookups to run on an empty grid.
      Assert.True(host.Pump(() => host.Form != null && host.Find<GridTreeView>("gridTreeView").Rows.Count > 0));
      var cases = host.Find<ComboBox>("cboLoadCase");
      // the window opens on the first load case; its results' groups are expanded as a user does
      if (cases.Text != loadCase)
      {
        // Setting the selected item is what makes the window reload the grid for the other load
        // case.
        cases.SelectedItem = loadCase;
        // the grid shows the envelope's results once the load case has changed
        Assert.True(host.Pump(() => Rows(host).Any(r => Item(r).IsEnvelope == (loadCase == "Env") && Item(r).IsPhysical)));
      }
      // The parent rows are collected into a list first and expanded afterwards.
      foreach (GridTreeRow row in Rows(host).Where(r => r.IsParent).ToList())
        row.Expand();
      return host;
    }

    /// <summary>
    /// Throws InvalidCastException for a row whose data object is not a DialogGridTreeResult.
    /// </summary>
    static DialogGridTreeResult Item(GridTreeRow row) => (DialogGridTreeResult)row.GetDataObject();

    static IEnumerable<GridTreeRow> Rows(ExplorerHost host) => All(host.Find<GridTreeView>("gridTreeView").Root);

    /// <summary>
    /// Walks the tree depth first: each child comes right before its own descendants; the root
    /// itself is left out.
    /// </summary>
    static IEnumerable<GridTreeRow> All(GridTreeRow row) => row.Children.Cast<GridTreeRow>().SelectMany(c => new[] { c }.Concat(All(c)));

    /// <summary>
    /// Single throws when no row or more than one row carries that physical id, so every result a
    /// test uses must appear exactly once in the grid.
    /// </summary>
    static GridTreeRow Row(ExplorerHost host, P physical) => Rows(host).Single(r => Item(r).IdPhysical == (int)physical);

    /// <summary>Checks the results as a user does, leaves the others unchecked, and clicks Apply.</summary>
    static IList<SpatialFieldPrimitive> Apply(ExplorerHost host, params P[] physicals)
    {
      // Only rows whose check state differs from whether they are listed go through SetCheck, so
      // rows already in the wanted state are left alone.
      foreach (GridTreeRow row in Rows(host).Where(r => Item(r).IsPhysical && Item(r).IsChecked != physicals.Contains((P)Item(r).IdPhysical)).ToList())
        row.SetCheck((GridTreeNode)row.Cells[0], 0, true);
      SpatialFieldManager before = Manager(host);
      // The highest primitive index before the click, or -1 when there is no manager or no
      // primitive yet; new primitives are recognised by a greater index, e.g. after primitives
      // 0..2 the wait needs index 3 or more.
      int drawn = before == null ? -1 : before.Primitives.Count == 0 ? -1 : before.Primitives.Max(p => p.Index);
      host.Find<Button>("btnOk").PerformClick();
      // With nothing checked and the global axes off, the view is expected to be cleared;
      // otherwise the wait ends once any new primitive appears. The global-axes condition is
      // needed because the axes add primitives of their own, as the six primitives drawn later
      // show.
      Assert.True(host.Pump(() => Manager(host) != null && (physicals.Length == 0 && !host.Find<CheckBox>("chkGlobalSystem").Checked
        ? Manager(host).Primitives.Count == 0 : Manager(host).Primitives.Any(p => p.Index > drawn))));
      return Manager(host).Primitives;
    }

    /// <summary>
    /// Null until a manager has been made for the active view, which Apply handles before the first
    /// click.
    /// </summary>
    static SpatialFieldManager Manager(ExplorerHost host) => SpatialFieldManager.GetSpatialFieldManager(host.Model.Doc.ActiveView);

    static AnalysisResultSchema Schema(ExplorerHost host, SpatialFieldPrimitive primitive) => Manager(host).GetResultSchema(primitive.ResultIndex);

    /// <summary>
    /// Every measurement point must hold exactly one value; Single throws otherwise. Vectors below
    /// keeps the same rule.
    /// </summary>
    static double[] Values(SpatialFieldPrimitive p) => p.Values.Values.Select(v => v.Values.Single()).ToArray();

    static XYZ[] Vectors(SpatialFieldPrimitive p) => p.Values.Vectors.Select(v => v.Vectors.Single()).ToArray();

    [Fact]
    public void ApplyDrawsTheCheckedResultsOnTheirElementsAndReplacesThemOnTheNextApply()
    {
      // the package holds a slab stress too (Pa; shown in MPa)
      var model = new SdxModel(path: @"C:\models\apply.rvt");
      model.Package.AddMeasurement(new MeasurementDescription("SXX", MeasurementResultType.SurfaceDisplacement, UnitType.UT_Stress, DisplayUnitType.DUT_MEGAPASCALS));
      model.Package.AddResults(new SurfaceGraph(model.Slab.Id, model.Dead.Id, SurfaceResultType.SXX, new[] { new XYZ(0, 0, 3), new XYZ(6, 6, 3) }, new[] { -3e6, 1.5e6 }));
      using (ExplorerHost host = Open(model, "Dead"))
      {
        // a bar force in N at twice the default scale, a slab moment and a slab stress in their default units
        var unit = (GridTreeComboBox)Row(host, P.I_EVT_FORCE_BAR_FZ).Cells[2];
        // The value is set directly, so ValueChanged is called by hand to pass the new unit on.
        unit.Value = "N";
        unit.ValueChanged();
        ((GridTreeNumericUpDown)Row(host, P.I_EVT_FORCE_BAR_FZ).Cells[3]).SetValue(2);

        IList<SpatialFieldPrimitive> drawn = Apply(host, P.I_EVT_FORCE_BAR_FZ, P.I_FRT_DETAILED_MXX);

        // Primitives come in element order: the bar force on both bars, then the slab moment.
        Assert.Equal(new[] { model.Bar1.Id, model.Bar2.Id, model.Slab.Id }, drawn.Select(p => p.Reference.ElementId));
        Assert.Equal(new[] { -5d, 3 }, Values(drawn[0]));
        Assert.Equal(new[] { 1d, 7 }, Values(drawn[1]));
        Assert.Equal(new[] { 0, 6 / Ft }, ((FieldDomainPointsByParameter)drawn[1].Points).Parameters.ToArray(), new Tolerance());
        Assert.Equal(new[] { -2d, 1, 4 }, Values(drawn[2]));
        Assert.Equal(new[] { new UV(0, 0), new UV(6 / Ft, 0), new UV(6 / Ft, 6 / Ft) }, ((FieldDomainPointsByUV)drawn[2].Points).Points, new Tolerance());

        AnalysisResultSchema force = Schema(host, drawn[0]), moment = Schema(host, drawn[2]);
        Assert.Equal(1, force.GetUnitMultipliers()[force.CurrentUnits]);
        Assert.Equal("N", force.GetUnitNames()[force.CurrentUnits]);
        // The expected scale is the factor from column 3 times 0.1 × 20, divided by the largest
        // magnitude drawn: values up to 7 at factor 2 give 2 × 0.1 × 20 / 7 ≈ 0.571.
        Assert.Equal(2 * 0.1 * 20 / 7, force.Scale, 9);
        // The slab moment keeps its default unit, whose multiplier is 0.001, and scale 1.
        Assert.Equal(0.001, moment.GetUnitMultipliers()[moment.CurrentUnits]);
        Assert.Equal(1, moment.Scale);
        Assert.Equal(AnalysisDisplayStyle.FindByName(model.Doc, Item(Row(host, P.I_FRT_DETAILED_MXX)).Style), moment.AnalysisDisplayStyleId);
        Assert.StartsWith("Model: Frame, Analysis: Static, Load case: Dead", Manager(host).GetMeasurementDescriptions().Single());
        Assert.NotEqual(XYZ.Zero.ToString(), Manager(host).LegendPosition.ToString());

        // other results and the global axes replace them: reactions as vectors at the supports on their bars, the stress in MPa
        host.Find<CheckBox>("chkGlobalSystem").Checked = true;
        // Six primitives: two reaction vectors at the supports, the slab stress, then three axis
        // vectors of length 2.
        drawn = Apply(host, P.I_EVT_REACTION_FZ, P.I_FRT_DETAILED_SXX);
        Assert.Equal(6, drawn.Count);
        Assert.Equal(new[] { new XYZ(0, 0, 40), new XYZ(0, 0, 60) }, drawn.Take(2).SelectMany(Vectors), new Tolerance());
        Assert.Equal(new[] { model.Bar1.Id, model.Bar2.Id }, drawn.Take(2).Select(p => p.Reference.ElementId));
        Assert.Equal(new[] { 0d, 20 }, drawn.Take(2).Select(p => ((FieldDomainPointsByParameter)p.Points).Parameters.Single()));
        // The stress stored as -3e6 and 1.5e6 comes out as -3 and 1.5 with a multiplier of 1.
        Assert.Equal(new[] { -3d, 1.5 }, Values(drawn[2]), new Tolerance());
        Assert.Equal(1, Schema(host, drawn[2]).GetUnitMultipliers()[Schema(host, drawn[2]).CurrentUnits]);
        Assert.Equal(new[] { XYZ.BasisX * 2, XYZ.BasisY * 2, XYZ.BasisZ * 2 }, drawn.Skip(3).SelectMany(Vectors), new Tolerance());
        // The reaction scale follows the same rule as the bar force, divided by the largest
        // reaction: 0.1 × 20 / 60 ≈ 0.0333.
        Assert.Equal(0.1 * 20 / 60, Schema(host, drawn[0]).Scale, 9);

        // nothing checked: the view is cleared
        host.Find<CheckBox>("chkGlobalSystem").Checked = false;
        // With nothing checked and the axes off, Apply must leave no primitives.
        Assert.Empty(Apply(host));
      }
    }

    [Fact]
    public void ASelectedElementLimitsApplyToItsResultsAndTheNodesItHosts()
    {
      using (ExplorerHost host = Open(new SdxModel(path: @"C:\models\selection.rvt"), "Dead"))
      {
        // Selecting only Bar2 should limit Apply to Bar2's force diagram and to the reaction at
        // the support Bar2 hosts.
        host.App.ActiveUIDocument.Selection.SetElementIds(new[] { host.Model.Bar2.GetElementId() });
        IList<SpatialFieldPrimitive> drawn = Apply(host, P.I_EVT_FORCE_BAR_FZ, P.I_EVT_REACTION_FZ);

        Assert.Equal(new[] { host.Model.Bar2.Id, host.Model.Bar2.Id }, drawn.Select(p => p.Reference.ElementId));
        // Only Bar2's support reaction, Z = 60, is drawn; Bar1's reaction of 40 is left out.
        Assert.Equal(60, Vectors(drawn[0]).Single().Z);
        Assert.Equal(new[] { 1d, 7 }, Values(drawn[1]));
      }
    }

    [Fact]
    public void EnvelopeCombinationDrawsItsMaximumAndMinimum()
    {
      using (ExplorerHost host = Open(new SdxModel(path: @"C:\models\envelope.rvt"), "Env"))
      {
        IList<SpatialFieldPrimitive> drawn = Apply(host, P.I_EVT_FORCE_BAR_FZ_BOTTOM, P.I_EVT_FORCE_BAR_FZ_TOP);

        // The envelope's bottom and top rows draw one primitive each on Bar1, named Max and Min.
        Assert.Equal(new[] { host.Model.Bar1.Id, host.Model.Bar1.Id }, drawn.Select(p => p.Reference.ElementId));
        Assert.Equal(new[] { "Fz (Max)", "Fz (Min)" }, drawn.Select(p => Schema(host, p).Name));
        Assert.Equal(new[] { 30d, -25 }, drawn.Select(p => Values(p).Single()));
        // Each half of the envelope gets its own scale from its own magnitude: 0.1 × 20 / 30 and
        // 0.1 × 20 / 25.
        Assert.Equal(new[] { 0.1 * 20 / 30, 0.1 * 20 / 25 }, drawn.Select(p => Schema(host, p).Scale), new Tolerance());
        Assert.StartsWith("Model: Frame, Analysis: Static, Load case: Env", Manager(host).GetMeasurementDescriptions().Single());
      }
    }

    [Fact]
    public void AReactionEnvelopeShowsAndDrawsItsMaximumInTheMaxRowAndItsMinimumInTheMinRow()
    {
      // a support at B1's end with an envelope of its reaction (N), its maximum kept as the host keeps it (BottomValue)
      var model = new SdxModel(path: @"C:\models\reaction-envelope.rvt");
      BoundaryConditions support = model.Doc.AddSupport(model.Bar1, new XYZ(20, 0, 10));
      // The envelope is given as (0, 0, 15000) and (0, 0, 63000); the bottom row must show and
      // draw 63000 and the top row 15000.
      model.Package.AddResults(new NodeResultEnvelope(support.Id, model.Envelope.Id, NodeResultType.ReactionForce, new XYZ(0, 0, 15000), new XYZ(0, 0, 63000)));
      using (ExplorerHost host = Open(model, "Env"))
      {
        IList<SpatialFieldPrimitive> drawn = Apply(host, P.I_EVT_REACTION_FZ_BOTTOM, P.I_EVT_REACTION_FZ_TOP);

        Assert.Equal(new[] { "Fz (Max)", "Fz (Min)" }, drawn.Select(p => Schema(host, p).Name));
        Assert.Equal(new[] { new XYZ(0, 0, 63000), new XYZ(0, 0, 15000) }, drawn.SelectMany(Vectors), new Tolerance());
        // 63000 is shown as "63" in both cells 4 and 5 of the bottom row.
        Assert.Equal(new object[] { "63", "63" }, new[] { 4, 5 }.Select(c => Row(host, P.I_EVT_REACTION_FZ_BOTTOM).Cells[c].Value));
        Assert.Equal(new object[] { "15", "15" }, new[] { 4, 5 }.Select(c => Row(host, P.I_EVT_REACTION_FZ_TOP).Cells[c].Value));
      }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DeformationDrawsTheDisplacedPointsOfABarAndASlab(bool remote)
    {
      // Dead deforms bar B1 and the slab: axial / membrane deformations (a surface's on its layers, not a map) and the
      // displacements of their points (m, global axes); kept for the physical elements, by whose ids the explorer keys both;
      // a remote descriptor of the package reads the same and is downloaded on Apply
      var model = new SdxModel(remote, remote ? @"C:\models\deformation-remote.rvt" : @"C:\models\deformation.rvt");
      // Results are keyed by the physical elements' ids, not by their analytical models.
      ElementId beam = model.Bar1.GetElementId(), floor = model.Slab.GetElementId();
      model.Package.AddMeasurement(new MeasurementDescription(LinearResultType.AxialDeformation.ToString(), MeasurementResultType.LinearDisplacement, UnitType.UT_Length, DisplayUnitType.DUT_MILLIMETERS));
      model.Package.AddMeasurement(new MeasurementDescription(SurfaceResultType.MembraneStrainDeformation.ToString(), MeasurementResultType.TopBottomSurface, UnitType.UT_Length, DisplayUnitType.DUT_MILLIMETERS));
      var corners = new[] { new XYZ(0, 0, 10 * Ft), new XYZ(20 * Ft, 0, 10 * Ft), new XYZ(20 * Ft, 20 * Ft, 10 * Ft) };
      model.Package.AddResults(new LineGraph(beam, model.Dead.Id, LinearResultType.AxialDeformation, new[] { new UV(0, 0), new UV(20 * Ft, 0.001) }),
        new SurfaceLineGraph(floor, model.Dead.Id, SurfaceResultType.MembraneStrainDeformation, corners, new[] { 0, 0.001, 0.002 }));
      // One row per global axis: bar holds the values at B1's two ends, slab the values at the
      // slab's three corners, e.g. bar X goes from 0 to 0.001 and slab Z reaches -0.004.
      double[][] bar = { new[] { 0, 0.001 }, new[] { 0d, 0 }, new[] { 0, -0.003 } }, slab = { new[] { 0d, 0, 0 }, new[] { 0d, 0, 0 }, new[] { 0, 0.001, -0.004 } };
      for (int d = 0; d < 3; d++)
      {
        var linear = new[] { LinearResultType.LinearResultTypeDisplacementX, LinearResultType.LinearResultTypeDisplacementY, LinearResultType.LinearResultTypeDisplacementZ }[d];
        var surface = new[] { SurfaceResultType.SurfaceResultTypeDisplacementX, SurfaceResultType.SurfaceResultTypeDisplacementY, SurfaceResultType.SurfaceResultTypeDisplacementZ }[d];
        model.Package.AddMeasurement(new MeasurementDescription(linear.ToString(), MeasurementResultType.MeasurementResultTypeBar, UnitType.UT_Length, DisplayUnitType.DUT_MILLIMETERS));
        model.Package.AddMeasurement(new MeasurementDescription(surface.ToString(), MeasurementResultType.MeasurementResultTypeSurf, UnitType.UT_Length, DisplayUnitType.DUT_MILLIMETERS));
        model.Package.AddResults(new LineGraph(beam, model.Dead.Id, linear, new[] { new UV(0, bar[d][0]), new UV(20 * Ft, bar[d][1]) }),
          new SurfaceGraph(floor, model.Dead.Id, surface, corners, slab[d]));
      }
      using (ExplorerHost host = Open(model, "Dead"))
      {
        DialogGridTreeResult row = Item(Row(host, P.I_RES_DEFORMATION));
        Assert.Equal((int)ResultsExplorer.Sdx.SdxData.EGroup.I_VG_RESULT_DEFORMATION, row.IdGroup);
        // a descriptor's extremes come with the download
        Assert.Equal(remote ? double.NegativeInfinity : 0.004, row.MaxValue, 9);

        IList<SpatialFieldPrimitive> drawn = Apply(host, P.I_RES_DEFORMATION);

        Assert.Equal(0.004, row.MaxValue, 9);
        Assert.Equal(new[] { model.Bar1.Id, model.Slab.Id }, drawn.Select(p => p.Reference.ElementId));
        // The bar's end at 20 × 0.3048 m lies at parameter 20 in feet.
        Assert.Equal(new[] { 0, 20d }, ((FieldDomainPointsByParameter)drawn[0].Points).Parameters.ToArray(), new Tolerance());
        // The bar end's vector gathers its X, Y and Z displacements: 0.001, 0 and -0.003.
        Assert.Equal(new[] { XYZ.Zero, new XYZ(0.001, 0, -0.003) }, Vectors(drawn[0]), new Tolerance());
        Assert.Equal(new[] { new UV(0, 0), new UV(20, 0), new UV(20, 20) }, ((FieldDomainPointsByUV)drawn[1].Points).Points, new Tolerance());
        Assert.Equal(new[] { XYZ.Zero, new XYZ(0, 0, 0.001), new XYZ(0, 0, -0.004) }, Vectors(drawn[1]), new Tolerance());
        // 0.1 × 20 / 0.004 = 500.
        Assert.Equal(0.1 * 20 / 0.004, Schema(host, drawn[0]).Scale, 6);
      }
    }

    /// <summary>
    /// GetHashCode returns 0 for every value so that Equals, with its 1e-9 bound, alone decides
    /// equality; points count as equal when their distance is below 1e-9.
    /// </summary>
    class Tolerance : IEqualityComparer<double>, IEqualityComparer<UV>, IEqualityComparer<XYZ>
    {
      public bool Equals(XYZ a, XYZ b) => a.DistanceTo(b) < 1e-9;
      public int GetHashCode(XYZ xyz) => 0;
      public bool Equals(double a, double b) => System.Math.Abs(a - b) < 1e-9;
      public bool Equals(UV a, UV b) => Equals(a.U, b.U) && Equals(a.V, b.V);
      public int GetHashCode(double d) => 0;
      public int GetHashCode(UV uv) => 0;
    }
  }
}
