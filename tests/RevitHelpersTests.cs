using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Xunit;

namespace ResultsExplorer.Tests
{
  public class RevitHelpersTests
  {
    [Fact]
    public void SelectedElementsLeadToTheirPhysicalAndAnalyticalModels()
    {
      var model = new SdxModel();
      BoundaryConditions support = RevitHelpers.GetElements(model.Doc, null, typeof(BoundaryConditions)).OfType<BoundaryConditions>().First();
      int beam = model.Bar1.GetElementId().IntegerValue;

      // a support stands for its host, an analytical model for its physical element
      Assert.True(RevitHelpers.GetSelectedModelElementId(model.Doc, new[] { support.Id, model.Bar1.Id, model.Slab.Id }, out List<int> selected));
      Assert.Equal(new[] { beam, model.Slab.GetElementId().IntegerValue }, selected);

      // the node set (0) stays 0; a support gives its host's analytical model, a physical element its own
      Dictionary<int, int> analytical = RevitHelpers.GetElementAnalyticalModelIds(model.Doc, new List<int> { 0, support.Id.IntegerValue, beam });
      Assert.Equal(0, analytical[0]);
      Assert.Equal(model.Bar1.Id.IntegerValue, analytical[support.Id.IntegerValue]);
      Assert.Equal(model.Bar1.Id.IntegerValue, analytical[beam]);

      // An empty selection yields false.
      Assert.False(RevitHelpers.GetSelectedModelElementId(model.Doc, new ElementId[0], out selected));
    }

    [Fact]
    public void SpanOfAnLShapedFloorIsTakenWhereItIsWidest()
    {
      // 20 ft along X where it is 8 ft deep, 8 ft along X above
      var doc = new Document(@"C:\models\span.rvt");
      // The lower part spans X 0 to 20 and Y 0 to 8. The upper part spans X 0 to 8 and Y 8 to 20.
      AnalyticalModel floor = doc.AddSurface(BuiltInCategory.OST_Floors, "L",
        new[] { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 8, 0), new XYZ(8, 8, 0), new XYZ(8, 20, 0), new XYZ(0, 20, 0) });
      var face = (Face)RevitHelpers.GetGeometryObject(floor, true);

      // a quarter of the widest span (20) from a point of the part that wide
      Assert.True(RevitHelpers.GetSpanDirection(face, floor.GetLocalCoordinateSystem().BasisX, 10, out XYZ point, out double length));
      // 20 / 4 = 5.
      Assert.Equal(5, length, 9);
      // The point has to lie in the strip that is 20 wide.
      Assert.InRange(point.Y, 0, 8);
    }

    [Fact]
    public void UnitLabelsFollowTheDocumentsDisplayUnits()
    {
      var model = new SdxModel();
      // The model's default display unit for force gives "kN".
      Assert.True(RevitHelpers.Units.GetUnitExternal(model.Doc, UnitType.UT_Force, out string unit, out double rounding));
      Assert.Equal("kN", unit);

      model.Doc.GetUnits().SetFormatOptions(UnitType.UT_Force, new FormatOptions(DisplayUnitType.DUT_KIPS));
      Assert.True(RevitHelpers.Units.GetUnitExternal(model.Doc, UnitType.UT_Force, out unit, out rounding));
      Assert.Equal("kip", unit);

      // A known name maps to its unit type.
      Assert.Equal(UnitType.UT_Force, RevitHelpers.Units.GetUnitType("I_UT_REACTION_FORCE", UnitType.UT_Undefined));
      // An unknown name returns the default that was passed in.
      Assert.Equal(UnitType.UT_Area, RevitHelpers.Units.GetUnitType("I_UT_OTHER_BAR", UnitType.UT_Area));
      Assert.Equal("mm", RevitHelpers.Units.GetScaleUnit(model.Doc));
    }
  }
}
