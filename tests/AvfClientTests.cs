/*
 * Draws one bar's results through the AVF client into a spatial field manager and checks when a
 * result schema is reused and when a new one is made. The nested Data class hands the client one
 * physical measure for the elements in its Geometry map. OnBar1 fills that class with values
 * placed along Bar1. The constructor sets the client's diagram length and gets the field manager
 * for the active view before any test draws. xUnit builds a new instance for each test, so every
 * test starts with a fresh model, client and manager.
 */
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
  /// Rules of the drawing (job 5) on the explorer's AVF client that Apply through the window (ApplyTests) does not reach:
  /// a result's schema kept when it is drawn again, and one schema per physical.
  /// </summary>
  public class AvfClientTests
  {
    /// <summary>One measure of one element, as the explorer hands it over (its VisualizationData).</summary>
    class Data : IAvfClientData
    {
      /// <summary>
      /// Name and Id together tell the client which physical a result belongs to; a test changes Id
      /// alone to get a second schema under the same name.
      /// </summary>
      public string Name = "Fz", Id = "176", Unit = "kN";
      /// <summary>
      /// The order of this list matters: a schema's CurrentUnits is checked as the position of the
      /// chosen unit here, so "kN" gives 0 and "N" gives 1.
      /// </summary>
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

      /// <summary>
      /// Enumerable.First throws on an empty map, so at least one element must be added to Geometry
      /// before the client asks for it.
      /// </summary>
      public Reference ElementReference() => Geometry.Values.First().Value;
      public Reference ElementReference(int idRevit) => Geometry[idRevit].Value;
      public GeometryObject ElementGeometry() => Geometry.Values.First().Key;
      public GeometryObject ElementGeometry(int idRevit) => Geometry[idRevit].Key;
      /// <summary>
      /// Indices stays null unless a test sets it, so every drawing here runs in single-element
      /// mode.
      /// </summary>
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
      public XYZ[] PhysicalMeasurePoints(int index, int id) => At;
      /// <summary>
      /// Each value becomes a one-element row; for example -5 and 3 give [[-5], [3]].
      /// </summary>
      public double[][] PhysicalMeasureValues(int index, int id) => Values.Select(v => new[] { v }).ToArray();
      public int NumIndenticalElems(int index) => 1;
      public XYZ[] PhysicalMeasureDeformations(int index, int id) => Deformations;
      public XYZ[] ValueDeformation() => Deformations;
      public ElementId ElementId() => null;
    }

    readonly SdxModel model = new SdxModel();
    readonly AvfClient client = new AvfClient();
    readonly SpatialFieldManager sfm;

    /// <summary>
    /// SetMaxDiagramLength runs on the document first; the field manager is then taken for the
    /// active view with the single result name "Model: Frame".
    /// </summary>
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

    /// <summary>
    /// Uses as many of the three points at x = 0, 10 and 20 as there are values, so two values sit
    /// at x = 0 and 10 and one value at x = 0; Bar1's geometry goes under key 1.
    /// </summary>
    Data OnBar1(params double[] values) => new Data
    {
      At = new[] { new XYZ(0, 0, 10), new XYZ(10, 0, 10), new XYZ(20, 0, 10) }.Take(values.Length).ToArray(),
      Values = values,
      Geometry = { { 1, Geometry(model.Bar1) } }
    };

    [Fact]
    public void AResultDrawnAgainKeepsItsSchemaAndAnotherPhysicalOfTheSameNameGetsItsOwn()
    {
      Data data = OnBar1(-5, 3);
      data.Unit = "N";
      Assert.True(client.Visualization_Create(sfm, data));
      // Single fails unless the first drawing made exactly one primitive, whose result index names
      // the schema.
      int schema = sfm.Primitives.Single().ResultIndex;
      Assert.Equal(1, sfm.GetResultSchema(schema).CurrentUnits);

      // drawn again in kN, without an extreme from the results tree: the same schema, scaled by the element's own values
      data.Unit = "kN";
      // Negative infinity leaves no usable extreme. The expected scale 2/5 has 5, the largest
      // magnitude of the values -5 and 3, as its denominator.
      data.Maximum = double.NegativeInfinity;
      data.ScaleFactor = -1;
      Assert.True(client.Visualization_Create(sfm, data));
      // Only the one schema is registered, so drawing the same result again reused it instead of
      // adding another.
      Assert.Equal(new[] { schema }, sfm.GetRegisteredResults());
      Assert.Equal(0, sfm.GetResultSchema(schema).CurrentUnits);
      Assert.Equal(2.0 / 5, sfm.GetResultSchema(schema).Scale, 9);

      // a result of the same name but another physical gets its own schema
      Data other = OnBar1(1);
      // Same name "Fz", different physical id.
      other.Id = "115";
      Assert.True(client.Visualization_Create(sfm, other));
      // The first schema plus a new one for physical "115".
      Assert.Equal(2, sfm.GetRegisteredResults().Count);
    }
  }
}
