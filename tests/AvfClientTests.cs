using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Avf;
using ResultsExplorer.Sdx;
using Xunit;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// Rules of the drawing (job 5) on the explorer's AVF client: units and scale of a result's schema, vectors of node
  /// results shared out to their host elements, deformations, and what clearing a view keeps.
  /// </summary>
  public class AvfClientTests
  {
    /// <summary>One measure of one element, as the explorer hands it over (its VisualizationData).</summary>
    class Data : IAvfClientData
    {
      public string Name = "Fz", Id = "176", Unit = "kN";
      public List<KeyValuePair<string, double>> Units = new List<KeyValuePair<string, double>>
      {
        new KeyValuePair<string, double>("kN", 0.001), new KeyValuePair<string, double>("N", 1)
      };
      public SdxData.EDisplaType Display = SdxData.EDisplaType.DIAGRAM;
      public double ScaleFactor = 1, Maximum = 7;
      public XYZ[] At, Deformations;
      public double[] Values;
      public Dictionary<int, KeyValuePair<GeometryObject, Reference>> Geometry = new Dictionary<int, KeyValuePair<GeometryObject, Reference>>();
      public Dictionary<int, int[]> Indices;

      public Reference ElementReference() => Geometry.Values.First().Value;
      public Reference ElementReference(int idRevit) => Geometry[idRevit].Value;
      public GeometryObject ElementGeometry() => Geometry.Values.First().Key;
      public GeometryObject ElementGeometry(int idRevit) => Geometry[idRevit].Key;
      public bool IsMultipleElementMode() => Indices != null;
      public int[] MultipleElementIds() => Geometry.Keys.ToArray();
      public int[] MultipleElementPointIndices(int idRevit) => Indices[idRevit];
      public int PhysicalMeasureCount() => 1;
      public string PhysicalMeasureId(int index) => Id;
      public string PhysicalMeasureName(int index) => Name;
      public string PhysicalMeasureStyleName(int index) => null;
      public string PhysicalMeasureUnitName(int index) => Unit;
      public double PhysicalMeasureScaleFactor(int index) => ScaleFactor;
      public bool IsPhysicalMeasureVector(int index) => false;
      public XYZ PhysicalMeasureVector(int index) => XYZ.BasisZ;
      public SdxData.EDisplaType PhysicalMeasureDisplay(int index) => Display;
      public double PhysicalMeasureAbsoluteMaximum(int index) => Maximum;
      public List<KeyValuePair<string, double>> PhysicalMeasureUnits(int index) => Units;
      public XYZ[] Points(int id) => At;
      public XYZ[] MojeNowePunkty(int index, int id) => At;
      public double[][] PhysicalMeasureValues(int index, int id) => Values.Select(v => new[] { v }).ToArray();
      public int NumIndenticalElems(int index) => 1;
      public XYZ[] MojaDeformacja(int index, int id) => Deformations;
      public XYZ[] ValueDeformation() => Deformations;
      public ElementId ElementId() => null;
    }

    readonly SdxModel model = new SdxModel();
    readonly AvfClient client = new AvfClient();
    readonly SpatialFieldManager sfm;

    public AvfClientTests()
    {
      client.SetMaxDiagramLength(model.Doc);
      sfm = client.GetSpatialFieldManager(model.Doc, model.Doc.ActiveView, new[] { "Model: Frame" }, null);
    }

    KeyValuePair<GeometryObject, Reference> Geometry(AnalyticalModel element)
    {
      RevitHelpers.GetGeometryObject(model.Doc.GetElement(element.GetElementId()), out GeometryObject geometry, out Reference reference);
      return new KeyValuePair<GeometryObject, Reference>(geometry, reference);
    }

    Data OnBar1(params double[] values) => new Data
    {
      At = new[] { new XYZ(0, 0, 10), new XYZ(10, 0, 10), new XYZ(20, 0, 10) }.Take(values.Length).ToArray(),
      Values = values,
      Geometry = { { 1, Geometry(model.Bar1) } }
    };

    static XYZ[] Vectors(SpatialFieldPrimitive p) => p.Values.Vectors.Select(v => v.Vectors.Single()).ToArray();

    [Fact]
    public void SchemaCarriesTheChosenUnitAndScalesTheLargestValueToATenthOfTheModel()
    {
      Data data = OnBar1(-5, 3);
      data.Unit = "N";
      data.ScaleFactor = 2;
      Assert.True(client.Visualization_Create(sfm, data));

      SpatialFieldPrimitive primitive = sfm.Primitives.Single();
      AnalysisResultSchema schema = sfm.GetResultSchema(primitive.ResultIndex);
      Assert.Equal(new[] { "kN", "N" }, schema.GetUnitNames());
      Assert.Equal(new[] { 0.001, 1 }, schema.GetUnitMultipliers());
      Assert.Equal(1, schema.CurrentUnits);
      Assert.Equal(2 * 2.0 / 7, schema.Scale, 9);
      Assert.Equal(new[] { 0d, 10 }, ((FieldDomainPointsByParameter)primitive.Points).Parameters);
      Assert.Equal(new[] { -5d, 3 }, primitive.Values.Values.Select(v => v.Values.Single()));

      // drawn again in kN, without an extreme from the results tree: the same schema, scaled by the element's own values
      data.Unit = "kN";
      data.Maximum = double.NegativeInfinity;
      data.ScaleFactor = -1;
      Assert.True(client.Visualization_Create(sfm, data));
      Assert.Equal(new[] { primitive.ResultIndex }, sfm.GetRegisteredResults());
      Assert.Equal(0, sfm.GetResultSchema(primitive.ResultIndex).CurrentUnits);
      Assert.Equal(2.0 / 5, sfm.GetResultSchema(primitive.ResultIndex).Scale, 9);

      // a color map keeps its values' scale; a result of the same name but another physical gets its own schema
      Data map = OnBar1(1);
      map.Display = SdxData.EDisplaType.MAP;
      map.Id = "115";
      Assert.True(client.Visualization_Create(sfm, map));
      Assert.Equal(2, sfm.GetRegisteredResults().Count);
      Assert.Equal(1, sfm.GetResultSchema(sfm.Primitives.Last().ResultIndex).Scale);
    }

    [Fact]
    public void NodeResultsAreVectorsOnTheirHostElementsAndDeformationsMoveThePoints()
    {
      // the node set: support forces at the ends of two bars, each drawn on its own bar
      var nodes = new Data
      {
        Name = "Reaction Fz", Id = "115", Display = SdxData.EDisplaType.VECTOR, Maximum = 60,
        At = new[] { new XYZ(0, 0, 10), new XYZ(20, 20, 10) },
        Values = new[] { 40d, 60 },
        Geometry = { { 1, Geometry(model.Bar1) }, { 2, Geometry(model.Bar2) } },
        Indices = new Dictionary<int, int[]> { { 1, new[] { 0 } }, { 2, new[] { 1 } } }
      };
      Assert.True(client.Visualization_Create(sfm, nodes));
      Assert.Equal(new[] { model.Bar1.Id, model.Bar2.Id }, sfm.Primitives.Select(p => p.Reference.ElementId));
      Assert.Equal(new[] { 0d, 20 }, sfm.Primitives.Select(p => ((FieldDomainPointsByParameter)p.Points).Parameters.Single()));
      Assert.Equal(new[] { 40d, 60 }, sfm.Primitives.SelectMany(Vectors).Select(v => v.Z));

      // a deformation gives each point its displacement; the largest is drawn a tenth of the model long
      Data deformation = OnBar1(0, 0.004, 0);
      deformation.Id = ((int)SdxData.EPhysical.I_RES_DEFORMATION).ToString();
      deformation.Display = SdxData.EDisplaType.DEFORMATION;
      deformation.Maximum = 0;
      deformation.Deformations = new[] { XYZ.Zero, new XYZ(0, 0.003, -0.004), XYZ.Zero };
      Assert.True(client.Visualization_Create(sfm, deformation));
      SpatialFieldPrimitive deformed = sfm.Primitives.Last();
      Assert.Equal(new[] { 0, 0.003, 0 }, Vectors(deformed).Select(v => v.Y));
      Assert.Equal(new[] { 0, -0.004, 0 }, Vectors(deformed).Select(v => v.Z));
      Assert.Equal(2 / 0.005, sfm.GetResultSchema(deformed.ResultIndex).Scale, 9);
    }

    [Fact]
    public void ClearingRemovesTheResultsAndKeepsTheGlobalAxesWhenAsked()
    {
      Assert.True(client.Visualization_Create(sfm, OnBar1(-5, 3)));
      Assert.True(client.Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM_DIR_X, new XYZ(3, 0, 0), null));
      Assert.Equal(new XYZ(2, 0, 0).ToString(), Vectors(sfm.Primitives.Last()).Single().ToString());

      client.Visualization_Clear(model.Doc, model.Doc.ActiveView, false, false, true);
      Assert.Null(sfm.Primitives.Single().Reference);
      Assert.Equal("Global X", sfm.GetResultSchema(sfm.Primitives.Single().ResultIndex).Name);

      client.Visualization_Clear(model.Doc, model.Doc.ActiveView, false, false, false);
      Assert.Empty(sfm.Primitives);
    }
  }
}
