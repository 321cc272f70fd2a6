// Stand-in for part of the Revit API (Autodesk.Revit.DB.Analysis): the Analysis Visualization Framework (AVF).
// A view's SpatialFieldManager keeps what an add-in gives it - measurement names, result schemas, primitives on element
// references with their domain points and values, the legend - so that a host or a test can read it back. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
  public abstract class FieldDomainPoints { }

  /// <summary>Points of a face, as surface parameters.</summary>
  public class FieldDomainPointsByUV : FieldDomainPoints
  {
    public FieldDomainPointsByUV(IList<UV> points) { Points = points.ToList(); }
    public IList<UV> Points { get; }
  }

  /// <summary>Points of a curve, as curve parameters.</summary>
  public class FieldDomainPointsByParameter : FieldDomainPoints
  {
    public FieldDomainPointsByParameter(IList<double> parameters) { Parameters = parameters.ToList(); }
    public IList<double> Parameters { get; }
  }

  /// <summary>Points in space.</summary>
  public class FieldDomainPointsByXYZ : FieldDomainPoints
  {
    public FieldDomainPointsByXYZ(IList<XYZ> points) { Points = points.ToList(); }
    public IList<XYZ> Points { get; }
  }

  /// <summary>The values at one point, one per measurement.</summary>
  public class ValueAtPoint
  {
    public ValueAtPoint(IList<double> values) { Values = values.ToList(); }
    public IList<double> Values { get; }
  }

  /// <summary>The vectors at one point, one per measurement.</summary>
  public class VectorAtPoint
  {
    public VectorAtPoint(IList<XYZ> vectors) { Vectors = vectors.ToList(); }
    public IList<XYZ> Vectors { get; }
  }

  public class FieldValues
  {
    public FieldValues(IList<ValueAtPoint> values) { Values = values.ToList(); }
    public FieldValues(IList<VectorAtPoint> vectors) { Vectors = vectors.ToList(); }
    /// <summary>The scalar values per point (null when the field holds vectors).</summary>
    public IList<ValueAtPoint> Values { get; }
    /// <summary>The vectors per point (null when the field holds scalar values).</summary>
    public IList<VectorAtPoint> Vectors { get; }
  }

  /// <summary>How a result is named, in which units, and with which display style it is shown.</summary>
  public class AnalysisResultSchema
  {
    private List<string> unitNames = new List<string>();
    private List<double> unitMultipliers = new List<double>();

    public AnalysisResultSchema(string name, string description) { Name = name; Description = description; }

    public string Name { get; set; }
    public string Description { get; set; }
    public ElementId AnalysisDisplayStyleId { get; set; } = ElementId.InvalidElementId;
    public int CurrentUnits { get; set; }
    public double Scale { get; set; } = 1;

    public void SetUnits(IList<string> names, IList<double> multipliers)
    {
      if (names.Count != multipliers.Count || names.Count == 0)
        throw new ArgumentException("Give as many unit names as multipliers, at least one.");
      unitNames = names.ToList();
      unitMultipliers = multipliers.ToList();
    }
    public IList<string> GetUnitNames() => unitNames.ToList();
    public IList<double> GetUnitMultipliers() => unitMultipliers.ToList();

  }

  /// <summary>A primitive of a manager: where it lies (a reference, or free points) and, once updated, its points and values.</summary>
  public class SpatialFieldPrimitive
  {
    internal SpatialFieldPrimitive(int index, Reference reference, GeometryObject geometry)
    {
      Index = index; Reference = reference; Geometry = geometry;
    }
    public int Index { get; }
    public Reference Reference { get; }
    public GeometryObject Geometry { get; }
    public FieldDomainPoints Points { get; internal set; }
    public FieldValues Values { get; internal set; }
    public int ResultIndex { get; internal set; } = -1;
  }

  /// <summary>The legend of a manager; its position is the manager's LegendPosition.</summary>
  public class AnalysisDisplayLegend : Element
  {
    internal AnalysisDisplayLegend() : base(BuiltInCategory.OST_AnalysisResults, "Legend") { }
  }

  /// <summary>The analysis results shown in one view.</summary>
  public class SpatialFieldManager : Element
  {
    private readonly List<AnalysisResultSchema> schemas = new List<AnalysisResultSchema>();
    private readonly SortedDictionary<int, SpatialFieldPrimitive> primitives = new SortedDictionary<int, SpatialFieldPrimitive>();
    private int nextPrimitive;
    private IList<string> names, descriptions;
    private AnalysisDisplayLegend legend;

    private SpatialFieldManager(View view, int numberOfMeasurements) : base(BuiltInCategory.OST_AnalysisResults, "Spatial Field Manager")
    {
      View = view;
      NumberOfMeasurements = numberOfMeasurements;
      names = Enumerable.Range(1, numberOfMeasurements).Select(i => "Measurement " + i).ToList();
      descriptions = names.ToList();
      Parameters[BuiltInParameter.LEGEND_OFFSET_FROM_BUBBLE] = new Parameter(0);
      Parameters[BuiltInParameter.LEGEND_BUBBLE_OFFSET_FROM_DATAWALL] = new Parameter(0);
    }

    /// <summary>The view's manager, or null when it has none.</summary>
    public static SpatialFieldManager GetSpatialFieldManager(View view)
      => view.Document.Elements.OfType<SpatialFieldManager>().FirstOrDefault(m => m.View == view);

    public static SpatialFieldManager CreateSpatialFieldManager(View view, int numberOfMeasurements)
    {
      if (numberOfMeasurements < 1)
        throw new ArgumentException("A manager holds one measurement at least.");
      if (GetSpatialFieldManager(view) != null)
        throw new InvalidOperationException("The view has a spatial field manager already.");
      return view.Document.Add(new SpatialFieldManager(view, numberOfMeasurements));
    }

    public View View { get; }
    public int NumberOfMeasurements { get; }
    public XYZ LegendPosition { get; set; } = XYZ.Zero;
    public AnalysisDisplayLegend GetLegend() => legend ?? (legend = Document.Add(new AnalysisDisplayLegend()));

    public void SetMeasurementNames(IList<string> measurementNames) => names = Checked(measurementNames);
    public void SetMeasurementDescriptions(IList<string> measurementDescriptions) => descriptions = Checked(measurementDescriptions);
    public IList<string> GetMeasurementNames() => names.ToList();
    public IList<string> GetMeasurementDescriptions() => descriptions.ToList();

    private IList<string> Checked(IList<string> list)
    {
      if (list.Count != NumberOfMeasurements)
        throw new ArgumentException("Give one text per measurement (" + NumberOfMeasurements + ").");
      return list.ToList();
    }

    #region result schemas
    /// <summary>Registers a schema and returns its index.</summary>
    public int RegisterResult(AnalysisResultSchema schema)
    {
      schemas.Add(schema);
      return schemas.Count - 1;
    }
    public IList<int> GetRegisteredResults() => Enumerable.Range(0, schemas.Count).ToList();
    public AnalysisResultSchema GetResultSchema(int resultIndex) => schemas[resultIndex];
    public void SetResultSchema(int resultIndex, AnalysisResultSchema schema) => schemas[resultIndex] = schema;
    #endregion

    #region primitives
    /// <summary>A primitive on the face or curve a reference points at.</summary>
    public int AddSpatialFieldPrimitive(Reference reference) => Add(reference, reference.GeometryObject);
    /// <summary>A primitive of free points (given by FieldDomainPointsByXYZ).</summary>
    public int AddSpatialFieldPrimitive() => Add(null, null);

    private int Add(Reference reference, GeometryObject geometry)
    {
      int index = nextPrimitive++;
      primitives.Add(index, new SpatialFieldPrimitive(index, reference, geometry));
      return index;
    }

    /// <summary>Gives a primitive its points and values (as many as points, each with one value per measurement) for a registered result.</summary>
    public void UpdateSpatialFieldPrimitive(int index, FieldDomainPoints points, FieldValues values, int resultIndex)
    {
      if (!primitives.TryGetValue(index, out SpatialFieldPrimitive p))
        throw new ArgumentException("No primitive " + index + ".");
      if (resultIndex < 0 || resultIndex >= schemas.Count)
        throw new ArgumentException("No registered result " + resultIndex + ".");
      int pointCount = points is FieldDomainPointsByUV uv ? uv.Points.Count : points is FieldDomainPointsByParameter pa ? pa.Parameters.Count : ((FieldDomainPointsByXYZ)points).Points.Count;
      int valueCount = values.Values?.Count ?? values.Vectors.Count;
      bool perMeasurement = values.Values?.All(v => v.Values.Count == NumberOfMeasurements) ?? values.Vectors.All(v => v.Vectors.Count == NumberOfMeasurements);
      if (pointCount != valueCount || !perMeasurement)
        throw new ArgumentException("Give one value per measurement at each point.");
      p.Points = points;
      p.Values = values;
      p.ResultIndex = resultIndex;
    }

    public void RemoveSpatialFieldPrimitive(int index) => primitives.Remove(index);

    /// <summary>Removes every primitive.</summary>
    public void Clear() => primitives.Clear();

    // host side: what the manager holds, to be read back
    public IList<SpatialFieldPrimitive> Primitives => primitives.Values.ToList();
    #endregion
  }

  #region display styles
  public class Color
  {
    public Color(byte red, byte green, byte blue) { }
  }

  public class AnalysisDisplayColorSettings
  {
    public Color MinColor { get; set; }
    public Color MaxColor { get; set; }
  }

  public class AnalysisDisplayLegendSettings
  {
    public bool ShowLegend { get; set; } = true;
    public bool ShowDataDescription { get; set; } = true;
    public bool ShowDataName { get; set; } = true;
    public bool ShowUnits { get; set; } = true;
    public ElementId HeadingTextTypeId { get; set; } = ElementId.InvalidElementId;
    public ElementId TextTypeId { get; set; } = ElementId.InvalidElementId;
  }

  public class AnalysisDisplayColoredSurfaceSettings
  {
    public bool ShowGridLines { get; set; }
  }

  public class AnalysisDisplayDiagramSettings { }

  public enum AnalysisDisplayStyleVectorPosition { FromDataPoint }

  public enum AnalysisDisplayStyleVectorTextType { ShowAll, ShowNone }

  public class AnalysisDisplayVectorSettings
  {
    public AnalysisDisplayStyleVectorTextType VectorTextType { get; set; }
    public AnalysisDisplayStyleVectorPosition VectorPosition { get; set; }
    public ElementId TextTypeId { get; set; } = ElementId.InvalidElementId;
  }

  public class AnalysisDisplayDeformedShapeSettings { }

  /// <summary>A named display style of analysis results of a kind (coloured surface, diagram, vector, deformed shape).</summary>
  public class AnalysisDisplayStyle : Element
  {
    private AnalysisDisplayStyle(string name) : base(BuiltInCategory.OST_AnalysisDisplayStyle, name) { }

    public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayColoredSurfaceSettings surfaceSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
      => Create(document, name, s => s.surface = surfaceSettings);
    public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayDiagramSettings diagramSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
      => Create(document, name, s => s.diagram = diagramSettings);
    public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayDeformedShapeSettings deformedShapeSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
      => Create(document, name, s => s.deformed = deformedShapeSettings);
    public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayVectorSettings vectorSettings, AnalysisDisplayColorSettings colorSettings, AnalysisDisplayLegendSettings legendSettings)
      => Create(document, name, s => s.vector = vectorSettings);

    private static AnalysisDisplayStyle Create(Document document, string name, Action<AnalysisDisplayStyle> kind)
    {
      if (!document.IsModifiable)
        throw new InvalidOperationException("A display style is made inside a transaction.");
      if (FindByName(document, name) != ElementId.InvalidElementId)
        throw new ArgumentException("A display style named " + name + " exists already.");
      var style = new AnalysisDisplayStyle(name);
      kind(style);
      return document.Add(style);
    }

    /// <summary>The id of the document's style of that name (InvalidElementId when there is none).</summary>
    public static ElementId FindByName(Document document, string name)
      => document.Elements.OfType<AnalysisDisplayStyle>().FirstOrDefault(s => s.Name == name)?.Id ?? ElementId.InvalidElementId;

    private AnalysisDisplayColoredSurfaceSettings surface;
    private AnalysisDisplayDiagramSettings diagram;
    private AnalysisDisplayVectorSettings vector;
    private AnalysisDisplayDeformedShapeSettings deformed;

    public bool HasColoredSurfaceSettings() => surface != null;
    public bool HasDiagramSettings() => diagram != null;
    public bool HasVectorSettings() => vector != null;
    public bool HasDeformedShapeSettings() => deformed != null;

    // the legend is drawn by Revit, which the stand-in is not: nothing reads its settings
    public void SetLegendSettings(AnalysisDisplayLegendSettings settings) { }
  }
  #endregion
}
