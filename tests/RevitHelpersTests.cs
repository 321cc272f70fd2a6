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

      Assert.False(RevitHelpers.GetSelectedModelElementId(model.Doc, new ElementId[0], out selected));
    }

    [Fact]
    public void UnitLabelsFollowTheDocumentsDisplayUnits()
    {
      var model = new SdxModel();
      Assert.True(RevitHelpers.Units.GetUnitExternal(model.Doc, UnitType.UT_Force, out string unit, out double rounding));
      Assert.Equal("kN", unit);

      model.Doc.GetUnits().SetFormatOptions(UnitType.UT_Force, new FormatOptions(DisplayUnitType.DUT_KIPS));
      Assert.True(RevitHelpers.Units.GetUnitExternal(model.Doc, UnitType.UT_Force, out unit, out rounding));
      Assert.Equal("kip", unit);

      Assert.Equal(UnitType.UT_Force, RevitHelpers.Units.GetUnitType("I_UT_REACTION_FORCE", UnitType.UT_Undefined));
      Assert.Equal(UnitType.UT_Area, RevitHelpers.Units.GetUnitType("I_UT_OTHER_BAR", UnitType.UT_Area));
      Assert.Equal("mm", RevitHelpers.Units.GetScaleUnit(model.Doc));
    }
  }
}
