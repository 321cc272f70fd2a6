/*
 * Builds one document and results package shared by the header and explorer tests. It holds beams
 * B1 and B2 meeting at (20,0,10), slab S1 at height 10, supports at the two outer beam ends, load
 * cases Dead and Live and the envelope Env. All results go into the package once, which is then
 * registered either as a local package or, when remote is set, only as a remote descriptor. Read
 * picks its source the way the explorer does, so the constructor argument alone decides whether a
 * test takes the local or the remote path.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Sdx;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// Two beams, a slab and two supports; load cases Dead and Live and an envelope combination; a static analysis package
  /// with bar Fz, slab Mxx and support forces (Dead extremes: Fz -5..7, Mxx -2..4, reaction Fz 40..60).
  /// </summary>
  internal class SdxModel
  {
    public readonly Document Doc;
    public readonly AnalyticalModel Bar1, Bar2, Slab;
    public readonly BoundaryConditions Support1, Support2;
    public readonly LoadCase Dead, Live;
    public readonly LoadCombination Envelope;
    /// <summary>
    /// The package stays open to further measurements and results, which tests add before calling
    /// Read.
    /// </summary>
    public readonly ResultsPackage Package;

    /// <summary>
    /// path becomes the document's path; explorer tests pass a different file each so that none
    /// shares another's entries.
    /// </summary>
    public SdxModel(bool remote = false, string path = @"C:\models\frame.rvt")
    {
      Doc = new Document(path);
      // B1 runs 20 along X, and B2 runs 20 along Y from B1's end, so the two beams have different
      // local axes.
      Bar1 = Doc.AddBar(StructuralType.Beam, "B1", new XYZ(0, 0, 10), new XYZ(20, 0, 10));
      Bar2 = Doc.AddBar(StructuralType.Beam, "B2", new XYZ(20, 0, 10), new XYZ(20, 20, 10));
      Slab = Doc.AddSurface(BuiltInCategory.OST_Floors, "S1", new[] { new XYZ(0, 0, 10), new XYZ(20, 0, 10), new XYZ(20, 20, 10), new XYZ(0, 20, 10) });
      // Each support sits at the outer end of one beam.
      Support1 = Doc.AddSupport(Bar1, new XYZ(0, 0, 10));
      Support2 = Doc.AddSupport(Bar2, new XYZ(20, 20, 10));
      Dead = Doc.AddLoadCase("Dead");
      Live = Doc.AddLoadCase("Live");
      // Env is an envelope combination, which the header reports through IsEnvelope.
      Envelope = Doc.AddLoadCombination("Env", LoadCombinationType.Envelope);

      // Each model gets a new GUID, and both Read and the tests look the package up by it.
      Package = new ResultsPackage(Guid.NewGuid(), "Frame", "Static", ResultsPackageTypes.StaticAnalysis, DateTimeOffset.Now);
      Package.AddMeasurement(new MeasurementDescription("Fz", MeasurementResultType.LinearDisplacement, UnitType.UT_Force, DisplayUnitType.DUT_KILONEWTONS));
      Package.AddMeasurement(new MeasurementDescription("MXX", MeasurementResultType.SurfaceDisplacement, UnitType.UT_LinearMoment, DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER));
      Package.AddMeasurement(new MeasurementDescription("Force", MeasurementResultType.Reaction, UnitType.UT_Force, DisplayUnitType.DUT_KILONEWTONS));
      // Three slab points with one value each, shared by the Dead and Live surface graphs.
      var points = new[] { new XYZ(0, 0, 3), new XYZ(6, 0, 3), new XYZ(6, 6, 3) };
      // Dead Fz is -5 to 3 on B1 and 1 to 7 on B2. Live is larger (B1 Fz -20 to 30, Mxx -9 to 9,
      // S1 reaction Fz 100), so tests can see whether Live reaches the first load case's extremes.
      // Env holds only a B1 envelope with max 30 and min -25 at the start. Support2's reaction (1,
      // -2, 60) supplies the nonzero Fx and Fy.
      Package.AddResults(
        new LineGraph(Bar1.Id, Dead.Id, LinearResultType.Fz, new[] { new UV(0, -5), new UV(6, 3) }),
        new LineGraph(Bar2.Id, Dead.Id, LinearResultType.Fz, new[] { new UV(0, 1), new UV(6, 7) }),
        new LineGraph(Bar1.Id, Live.Id, LinearResultType.Fz, new[] { new UV(0, -20), new UV(6, 30) }),
        new LineGraphEnvelope(Bar1.Id, Envelope.Id, LinearResultType.Fz, new[] { new UV(0, 30) }, new[] { new UV(0, -25) }),
        new SurfaceGraph(Slab.Id, Dead.Id, SurfaceResultType.MXX, points, new double[] { -2, 1, 4 }),
        new SurfaceGraph(Slab.Id, Live.Id, SurfaceResultType.MXX, points, new double[] { -9, 0, 9 }),
        new NodeResult(Support1.Id, Dead.Id, NodeResultType.ReactionForce, new XYZ(0, 0, 40)),
        new NodeResult(Support2.Id, Dead.Id, NodeResultType.ReactionForce, new XYZ(1, -2, 60)),
        new NodeResult(Support1.Id, Live.Id, NodeResultType.ReactionForce, new XYZ(5, 0, 100)));

      // A remote model has the descriptor only; no local package is added.
      if (remote)
        RemoteResultsAccess.CreateRemoteResultsAccess(Doc).AddDescriptor(new ResultsPackageDescriptor(Package));
      else
        ResultsAccess.CreateResultsAccess(Doc).AddPackage(Package);
    }

    /// <summary>Reads the package as the explorer does (ResultsExplorerClass.GetSdxHeader): a local package, else its descriptor.</summary>
    public SdxHeader Read()
    {
      SdxHeader header = SdxHeader.Create();
      header.CurrentPackageName = Package.GUID;
      var access = RemoteResultsAccess.CreateRemoteResultsAccess(Doc);
      // A returned package means the full results are at hand. Otherwise only the descriptor is
      // read, which, as the header tests show, carries no extremes.
      ResultsPackage model = access.GetResultsPackage(Package.GUID);
      if (model != null) header.ReadResultsBuilder(model, Doc);
      else header.ReadResultsFromCloud(access.GetResultsPackageDescriptor(Package.GUID), Doc);
      return header;
    }
  }
}
