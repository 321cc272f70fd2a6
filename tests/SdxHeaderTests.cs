/*
 * Checks how SdxHeader turns a results package into load cases, elements keyed by id, per-physical
 * results with per-load-case extremes, measure units and a group/measure/physical tree. Each test
 * builds an SdxModel, may add measurements or results to its package, and reads it through
 * SdxModel.Read, which takes the package when the access returns one and otherwise reads the
 * remote descriptor. Envelope variants appear only after a separate SetDataForEnvelopes call, so
 * those tests make that call after Read. The helpers flatten the tree into one comparable string,
 * list the expected element keys and compare one physical's extremes for one load case.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Sdx;
using Xunit;
using P = ResultsExplorer.Sdx.SdxData.EPhysical;

namespace ResultsExplorer.Tests
{
  public class SdxHeaderTests
  {
    /// <summary>
    /// Expected tree in reading order: reactions with their three components under reaction force,
    /// bar Fz under force, and slab Mxx under linear moment. Entries are separated by spaces and
    /// physicals by commas, in the format Describe produces.
    /// </summary>
    const string Tree = "I_VG_REACTIONS/I_UT_REACTION_FORCE:I_EVT_REACTION_FX,I_EVT_REACTION_FY,I_EVT_REACTION_FZ "
                      + "I_VG_RESULT_BAR/I_UT_FORCE:I_EVT_FORCE_BAR_FZ I_VG_RESULT_SURFACE/I_UT_LINEAR_MOMENT:I_FRT_DETAILED_MXX";

    /// <summary>
    /// Flattens the tree into one group/measure:physicals entry per measure, so the whole tree,
    /// order included, is checked in a single assertion.
    /// </summary>
    static string Describe(SdxHeader h)
      => string.Join(" ", h.Tree.SelectMany(g => g.Select(m => g.Group + "/" + m.Measure + ":" + string.Join(",", m.Select(p => p.Physical)))));

    /// <summary>
    /// Expected keys: 0 for both supports, then the ids of B1, B2 and the slab. Four keys cover
    /// five elements, and the tests compare them with the header's keys sorted ascending.
    /// </summary>
    static int[] Keys(SdxModel m)
      => new[] { 0, m.Bar1.GetElementId().IntegerValue, m.Bar2.GetElementId().IntegerValue, m.Slab.GetElementId().IntegerValue };

    /// <summary>
    /// Compares min and max as one pair, so a failure shows both values at once.
    /// </summary>
    static void Extreme(SdxHeader h, P physical, ElementId loadCase, double min, double max)
    {
      SdxExtreme e = h.Result[(int)physical].LoadCaseExtremes[loadCase];
      Assert.Equal(new[] { min, max }, new[] { e.MinValue, e.Max });
    }

    [Fact]
    public void LocalPackageGivesLoadCasesElementsResultsUnitsAndTree()
    {
      // live load reduction factors of B1 (0.5..0.75), from which the reader adds their percentage
      var model = new SdxModel();
      model.Package.AddMeasurement(new MeasurementDescription(LinearResultType.LinearReductionFactorForLiveLoad.ToString(), MeasurementResultType.LinearDisplacement, UnitType.UT_Number, DisplayUnitType.DUT_GENERAL));
      // B1 gets factor 0.5 at the start and 0.75 at 6. The expected percentage range 25..50 below
      // equals 100·(1−0.75) to 100·(1−0.5).
      var factors = new[] { new UV(0, 0.5), new UV(6, 0.75) };
      // The same factors also go in as ReductionFactor, so both result types carry identical
      // values for B1 in Dead.
      model.Package.AddResults(new LineGraph(model.Bar1.Id, model.Dead.Id, LinearResultType.LinearReductionFactorForLiveLoad, factors),
        new LineGraph(model.Bar1.Id, model.Dead.Id, LinearResultType.ReductionFactor, factors));
      SdxHeader h = model.Read();

      // Load cases come first and the combination last; only Env, an envelope combination, is
      // flagged.
      Assert.Equal(new[] { "Dead", "Live", "Env" }, h.LoadCase.Select(l => l.Name));
      Assert.Equal(new[] { false, false, true }, h.LoadCase.Select(l => l.IsEnvelope));
      // All three count as not empty, Env included, because each has at least one result in the
      // package.
      Assert.Equal(3, h.LoadCaseNotEmptyIndices.Count);

      // the two supports share the node set 0; bars and slab are keyed by their physical elements
      Assert.Equal(Keys(model), h.Element.Keys.OrderBy(k => k));
      SdxModelItem bar2 = h.Element[Keys(model)[2]];
      // B2 runs from (20,0,10) to (20,20,10), so its local x axis is the global Y unit vector
      // (0,1,0).
      Assert.Equal(new[] { 0d, 1, 0 }, new[] { bar2.Lcs.BasisX.X, bar2.Lcs.BasisX.Y, bar2.Lcs.BasisX.Z });
      Assert.Equal(SdxData.EDisplaType.DIAGRAM, bar2.Result[(int)P.I_EVT_FORCE_BAR_FZ].DisplayType);
      Assert.Equal(SdxData.EDisplaType.VECTOR, h.Element[0].Result[(int)P.I_EVT_REACTION_FZ].DisplayType);

      // extremes of the first load case only (Live holds larger values)
      Extreme(h, P.I_EVT_FORCE_BAR_FZ, model.Dead.Id, -5, 7);
      // Traced from the Dead results: bar Fz is -5..3 on B1 and 1..7 on B2, which merge to -5..7.
      // The slab Mxx values -2, 1 and 4 give -2..4. Reaction Fy is 0 at one support and -2 at the
      // other, and reaction Fz is 40 and 60.
      Extreme(h, P.I_FRT_DETAILED_MXX, model.Dead.Id, -2, 4);
      Extreme(h, P.I_EVT_REACTION_FY, model.Dead.Id, -2, 0);
      Extreme(h, P.I_EVT_REACTION_FZ, model.Dead.Id, 40, 60);
      Extreme(h, P.I_LTD_REDUCTION_PERCENTAGE, model.Dead.Id, 25, 50);
      // The key is absent, not merely empty, even though Live has bar Fz results in the package.
      Assert.False(h.Result[(int)P.I_EVT_FORCE_BAR_FZ].LoadCaseExtremes.ContainsKey(model.Live.Id));

      // units with the extremes of their results
      SdxMeasureUnits force = h.Measure[(int)SdxData.EMeasure.I_UT_FORCE];
      // The force unit takes its range from bar Fz alone: -5..7 from Dead, leaving out Live's
      // -20..30.
      Assert.Equal(new[] { -5d, 7 }, new[] { force.MinValue, force.MaxValue });
      Assert.Equal(0.001, force["kN"].Multiplier);
      SdxMeasureUnits reaction = h.Measure[(int)SdxData.EMeasure.I_UT_REACTION_FORCE];
      // The reaction unit spans all three Dead components: Fx 0 and 1, Fy 0 and -2, Fz 40 and 60,
      // giving -2..60. Live's Fz of 100 stays out.
      Assert.Equal(new[] { -2d, 60 }, new[] { reaction.MinValue, reaction.MaxValue });

      // The added reduction measurement leaves the tree unchanged from the base model's.
      Assert.Equal(Tree, Describe(h));
    }

    [Fact]
    public void SurfaceResultsOfOtherNamesAndSingleResultsGiveTheirOwnExtremes()
    {
      // a result of another name, all positive, and a single (not load dependent) Myy of the slab
      var model = new SdxModel();
      model.Package.AddMeasurement(new MeasurementDescription("Pressure", MeasurementResultType.SurfaceDisplacement, UnitType.UT_Stress, DisplayUnitType.DUT_KILOPASCALS));
      model.Package.AddMeasurement(new MeasurementDescription("MYY", MeasurementResultType.SurfaceDisplacement, UnitType.UT_LinearMoment, DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER, MeasurementDependencyType.SingleResult));
      var points = new[] { new XYZ(0, 0, 3), new XYZ(6, 0, 3), new XYZ(6, 6, 3) };
      model.Package.AddResults(new SurfaceGraph(model.Slab.Id, model.Dead.Id, "Pressure", points, new double[] { 2, 3, 5 }),
        new SurfaceGraph(model.Slab.Id, null, SurfaceResultType.MYY, points, new double[] { -1, 2, 6 }));
      SdxHeader h = model.Read();

      // Pressure matches no named surface result, so it lands under I_RES_OTHER_SURF, and its
      // values 2, 3 and 5 give 2..5.
      Extreme(h, P.I_RES_OTHER_SURF, model.Dead.Id, 2, 5);
      // The single result was added with a null load case, and its extremes are keyed by
      // ElementId(-1); the values -1, 2 and 6 give -1..6.
      Extreme(h, P.I_FRT_DETAILED_MYY, new ElementId(-1), -1, 6);
    }

    [Fact]
    public void FoundationWithoutAnalyticalModelAndReactionOfOtherNameKeepTheSupportsResults()
    {
      // a foundation slab whose analytical model is gone holds results; S1 has a reaction of another name besides its forces
      var model = new SdxModel();
      // The foundation is created only for its id. Deleting it leaves package results that point
      // at an element the document no longer has.
      AnalyticalModel footing = model.Doc.AddSurface(BuiltInCategory.OST_StructuralFoundation, "F1", new[] { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 20, 0) });
      ElementId foundation = footing.GetElementId();
      model.Doc.Delete(footing.Id);
      model.Package.AddMeasurement(new MeasurementDescription("Spring", MeasurementResultType.Reaction, UnitType.UT_Force, DisplayUnitType.DUT_KILONEWTONS));
      model.Package.AddResults(new SurfaceGraph(foundation, model.Dead.Id, SurfaceResultType.MXX, new[] { new XYZ(0, 0, 0), new XYZ(6, 0, 0), new XYZ(6, 6, 0) }, new double[] { 1, 2, 3 }),
        new NodeResult(model.Support1.Id, model.Dead.Id, "Spring", new XYZ(0, 0, 7)));
      SdxHeader h = model.Read();

      // Results of the deleted foundation still get an element entry under its id.
      Assert.True(h.Element[foundation.IntegerValue].Result.ContainsKey((int)P.I_FRT_DETAILED_MXX));
      // S1's extra Spring reaction does not displace the reaction Fz that key 0 already holds.
      Assert.True(h.Element[0].Result.ContainsKey((int)P.I_EVT_REACTION_FZ));
      h.SetDataForEnvelopes(model.Package, model.Doc);
      // The envelope pass adds the top Mxx variant for the orphaned foundation as well.
      Assert.True(h.Element[foundation.IntegerValue].Result.ContainsKey((int)P.I_FRT_DETAILED_MXX_TOP));
    }

    [Fact]
    public void RemoteDescriptorGivesTheSameModelWithoutExtremes()
    {
      // Only the descriptor is registered, so Read falls back to ReadResultsFromCloud. The local
      // header comes from a fresh model whose package is added locally.
      var model = new SdxModel(remote: true);
      SdxHeader h = model.Read(), local = new SdxModel().Read();

      Assert.Equal(new[] { "Dead", "Live", "Env" }, h.LoadCase.Select(l => l.Name));
      Assert.Equal(Keys(model), h.Element.Keys.OrderBy(k => k));
      // Both paths must yield the same physicals, compared as sorted key sets.
      Assert.Equal(local.Result.Keys.OrderBy(k => k), h.Result.Keys.OrderBy(k => k));
      // extremes come with the downloaded results
      Assert.All(h.Result.Values, r => Assert.Equal(0, r.LoadCaseExtremes.Count));
      Assert.Equal(Tree, Describe(h));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void EnvelopeAddsMaxAndMinResults(bool remote)
    {
      var model = new SdxModel(remote);
      SdxHeader h = model.Read();
      // The remote case passes the descriptor and the local case passes the package; both must
      // produce the same additions.
      if (remote)
        h.SetDataForEnvelopes(RemoteResultsAccess.CreateRemoteResultsAccess(model.Doc).GetResultsPackageDescriptor(model.Package.GUID), model.Doc);
      else
        h.SetDataForEnvelopes(model.Package, model.Doc);

      // Expected additions: a bottom and a top variant of bar Fz, slab Mxx and reaction Fz.
      var added = new[] { P.I_EVT_FORCE_BAR_FZ_BOTTOM, P.I_EVT_FORCE_BAR_FZ_TOP, P.I_FRT_DETAILED_MXX_BOTTOM, P.I_FRT_DETAILED_MXX_TOP,
                          P.I_EVT_REACTION_FZ_BOTTOM, P.I_EVT_REACTION_FZ_TOP };
      Assert.All(added, p => Assert.True(h.Result.ContainsKey((int)p), p.ToString()));
      // An added physical keeps the measure of its base physical, here force for bar Fz.
      Assert.Equal(SdxData.EMeasure.I_UT_FORCE, (SdxData.EMeasure)h.Result[(int)P.I_EVT_FORCE_BAR_FZ_TOP].MeasureType);
      // Keys(model)[1] is B1, which has Env results. The slab at [3] and the supports at 0 have
      // none in the package yet still receive the variants.
      Assert.True(h.Element[Keys(model)[1]].Result.ContainsKey((int)P.I_EVT_FORCE_BAR_FZ_TOP));
      Assert.True(h.Element[Keys(model)[3]].Result.ContainsKey((int)P.I_FRT_DETAILED_MXX_BOTTOM));
      Assert.True(h.Element[0].Result.ContainsKey((int)P.I_EVT_REACTION_FZ_TOP));
    }

    [Fact]
    public void ListChangesResetTheHeadersCacheAndSortOrders()
    {
      // A fresh model starts with three non-empty load cases.
      SdxHeader h = new SdxModel().Read();
      Assert.Equal(3, h.LoadCaseNotEmptyIndices.Count);

      SdxLoadCase added = SdxLoadCase.Create(h);
      added.Id = new ElementId(1);
      // The new case with id 1 goes straight into the list. The count follows without any refresh
      // call, because a list change resets the cached indices.
      h.LoadCase.Add(added);
      Assert.Equal(4, h.LoadCaseNotEmptyIndices.Count);
      // Removing Dead at index 0 leaves Live, Env and the added case, with the added case last.
      h.LoadCase.RemoveAt(0);
      Assert.Equal(new ElementId(1), h.LoadCaseNotEmptyIndices.Last());
      Assert.Equal(3, h.LoadCaseNotEmptyIndices.Count);

      // Sorts descending by group name; enumeration then returns the new order.
      h.Tree.Sort(Comparer<SdxTreeGroup>.Create((a, b) => b.Group.CompareTo(a.Group)));
      Assert.Equal("I_VG_RESULT_SURFACE I_VG_RESULT_BAR I_VG_REACTIONS", string.Join(" ", h.Tree.Select(g => g.Group)));
    }
  }
}
