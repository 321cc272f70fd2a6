using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Properties;
using ResultsExplorer.Sdx;

namespace ResultsExplorer.Avf
{
  /// <summary>
  /// Data of one element for Visualization_Create. Measures are indexed 0 to PhysicalMeasureCount()
  /// - 1, and each measure's parts by id 0 to NumIndenticalElems(index) - 1. PhysicalMeasurePoints
  /// and PhysicalMeasureValues of one part are read index by index together.
  /// </summary>
  public interface IAvfClientData
  {
    Reference ElementReference();
    Reference ElementReference(int idRevit);
    GeometryObject ElementGeometry();
    GeometryObject ElementGeometry(int idRevit);
    bool IsMultipleElementMode();
    int[] MultipleElementIds();
    int[] MultipleElementPointIndices(int idRevit);
    int PhysicalMeasureCount();
    string PhysicalMeasureId(int index);
    string PhysicalMeasureName(int index);
    string PhysicalMeasureStyleName(int index);
    string PhysicalMeasureUnitName(int index);
    double PhysicalMeasureScaleFactor(int index);
    bool IsPhysicalMeasureVector(int index);
    XYZ PhysicalMeasureVector(int index);
    SdxData.EDisplaType PhysicalMeasureDisplay(int index);
    double PhysicalMeasureAbsoluteMaximum(int index);
    List<KeyValuePair<string, double>> PhysicalMeasureUnits(int index);
    XYZ[] Points(int id);
    XYZ[] PhysicalMeasurePoints(int index, int id);
    double[][] PhysicalMeasureValues(int index, int id);
    int NumIndenticalElems(int index);
    XYZ[] PhysicalMeasureDeformations(int index, int id);
    XYZ[] ValueDeformation();
    ElementId ElementId();
  }

  /// <summary>
  /// Client of Revit's Analysis Visualization Framework (AVF): the add-in's display styles, the spatial field
  /// manager of a view, and the primitives that draw results and axes in it.
  /// </summary>
  public class AvfClient
  {
    #region Types

    /// <summary>
    /// Display kind of a result; each kind has its own display styles.
    /// </summary>
    public enum EVisualization
    {
      DIAGRAM = 0,
      MAP = 1,
      VECTOR = 2,
      DEFORMATION = 3,
      REINFORCEMENT_TOP = 4,
      REINFORCEMENT_BOTTOM = 5,
      REINFORCEMENT_LEFT = 6,
      REINFORCEMENT_RIGHT = 7,
      /// <summary>
      /// CreateLegendSettings shows a legend only for kinds below SPAN_DIRECTION, so result kinds
      /// must stay ahead of it.
      /// </summary>
      SPAN_DIRECTION = 8,
      GLOBAL_SYSTEM = 9,
      GLOBAL_SYSTEM_DIR_X = 10,
      GLOBAL_SYSTEM_DIR_Y = 11,
      GLOBAL_SYSTEM_DIR_Z = 12,
      LOCAL_SYSTEM_DIR_X = 13,
      LOCAL_SYSTEM_DIR_Y = 14,
      LOCAL_SYSTEM_DIR_Z = 15
    }

    /// <summary>
    /// Source of a load case: envelope of the analysis, or static / dynamic case or combination.
    /// </summary>
    public enum ESource
    {
      I_LC_SOURCE_OEV = 0,
      I_LC_SOURCE_STADYN = 1
    }

    #endregion

    #region Fields

    /// <summary>
    /// Ratio of the longest diagram to the largest extent of the model.
    /// </summary>
    private const double DiagramToModelExtent = 0.1;

    /// <summary>
    /// Ratio of a local axis to the length of its bar.
    /// </summary>
    private const double LocalAxisToCurveLength = 0.25;

    /// <summary>
    /// Divisions of a face's sides searched for the span direction arrow.
    /// </summary>
    private const int SpanDirectionDivisions = 10;

    /// <summary>
    /// Height of the legend texts: 2.5 mm in feet.
    /// </summary>
    private const double LegendTextSize = 2.5 / 304.8;

    private Dictionary<string, ElementId> definedStyles = null;

    /// <summary>
    /// Text type of the legends and vector values of the add-in's display styles.
    /// </summary>
    private ElementId textNoteTypeId = ElementId.InvalidElementId;

    /// <summary>
    /// Primitives drawn by the add-in, per spatial field manager (UniqueId): index to the false physical it shows
    /// (I_FLS_NULL for results).
    /// </summary>
    private readonly Dictionary<string, Dictionary<int, SdxData.EFalsePhysical>> primitives = new Dictionary<string, Dictionary<int, SdxData.EFalsePhysical>>();

    #endregion

    #region Construction

    public AvfClient()
    {
      MaxDiagramLength = 0;
      IsLegendPositionSet = false;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Length (feet) of the longest diagram or vector, from the model's extents.
    /// </summary>
    public double MaxDiagramLength { get; private set; }

    public bool IsLegendPositionSet { get; set; }

    #endregion

    #region Names

    /// <summary>
    /// Text of an SdxData enumeration name, the name itself when there is none.
    /// </summary>
    public string GetFriendlyName(string enumName)
    {
      return Resources.ResourceManager.GetString(enumName, Resources.Culture) ?? enumName;
    }

    /// <summary>
    /// Display kind of a physical result.
    /// </summary>
    public EVisualization GetVisualization(int idPhysical)
    {
      // Ids of "other" results are classed by range: [I_RES_OTHER_NODE, I_RES_OTHER_BAR) are
      // vectors, [I_RES_OTHER_BAR, I_RES_OTHER_SURF) are diagrams, and anything from
      // I_RES_OTHER_SURF up is a map.
      if (idPhysical >= (int)SdxData.EPhysical.I_RES_OTHER_NODE)
      {
        if (idPhysical < (int)SdxData.EPhysical.I_RES_OTHER_BAR)
          return EVisualization.VECTOR;
        if (idPhysical < (int)SdxData.EPhysical.I_RES_OTHER_SURF)
          return EVisualization.DIAGRAM;
        return EVisualization.MAP;
      }

      // An envelope id maps back to its result. I_NULL means the id is not an envelope id, so the
      // id itself is the result.
      SdxData.EPhysical physical = SdxData.GetResultFromIdEnvelope(idPhysical);
      if (physical == SdxData.EPhysical.I_NULL)
        physical = (SdxData.EPhysical)idPhysical;

      switch (physical)
      {
        case SdxData.EPhysical.I_RES_DEFORMATION:
          return EVisualization.DEFORMATION;
        case SdxData.EPhysical.I_RES_DENSITY_ENERGY_DISSIP:
        case SdxData.EPhysical.I_FRT_PRINCIPAL_UGX:
        case SdxData.EPhysical.I_FRT_PRINCIPAL_UGY:
        case SdxData.EPhysical.I_FRT_PRINCIPAL_UGZ:
        case SdxData.EPhysical.I_FRT_DETAILED_SOIL_REACTION_KZ:
        case SdxData.EPhysical.I_LTD_LOAD_SURF_FZ:
          return EVisualization.MAP;
        case SdxData.EPhysical.I_EVT_REACTION_FX:
        case SdxData.EPhysical.I_EVT_REACTION_FY:
        case SdxData.EPhysical.I_EVT_REACTION_FZ:
        case SdxData.EPhysical.I_EVT_REACTION_MX:
        case SdxData.EPhysical.I_EVT_REACTION_MY:
        case SdxData.EPhysical.I_EVT_REACTION_MZ:
        case SdxData.EPhysical.I_LTD_POINT_LOAD_BAR_FZ:
        case SdxData.EPhysical.I_LTD_POINT_LOAD_SURF_FZ:
          return EVisualization.VECTOR;
        case SdxData.EPhysical.I_REINF_BAR_AS_TOP:
          return EVisualization.REINFORCEMENT_TOP;
        case SdxData.EPhysical.I_REINF_BAR_AS_BOTTOM:
          return EVisualization.REINFORCEMENT_BOTTOM;
        case SdxData.EPhysical.I_REINF_BAR_AS_LEFT:
          return EVisualization.REINFORCEMENT_LEFT;
        case SdxData.EPhysical.I_REINF_BAR_AS_RIGHT:
          return EVisualization.REINFORCEMENT_RIGHT;
      }

      // Any other result of the surface group is a map; everything else is a diagram.
      return SdxData.Physical[SdxData.EGroup.I_VG_RESULT_SURFACE].Contains(physical) ? EVisualization.MAP : EVisualization.DIAGRAM;
    }

    #endregion

    #region Styles

    /// <summary>
    /// Name of the add-in's default display style for a display kind and a measure.
    /// </summary>
    public string GetStyle(int idVisualization, int idMeasure = 0, bool isComplementary = false)
    {
      // The resource is a format whose {0} takes the add-in's name.
      return string.Format(Resources.ResourceManager.GetString(GetStyleFormat((EVisualization)idVisualization, idMeasure, isComplementary), Resources.Culture),
        Resources.String_ResultsExplorer);
    }

    /// <summary>
    /// Model extents, legend text type, display styles of the add-in (inside a transaction).
    /// </summary>
    public void SetStyles(Document document)
    {
      // Order matters. The text type must be set before styles are created, because CreateStyle
      // and CreateLegendSettings read textNoteTypeId. Defined styles are reloaded so that styles
      // deleted since the last call are created again.
      SetMaxDiagramLength(document);
      SetTextNoteTypes(document);
      GetDefinedStyles(document);
      SetDefaultStyles(document);
    }

    /// <summary>
    /// Creates the add-in's display styles missing in the document; those present get the add-in's legend.
    /// </summary>
    public void SetDefaultStyles(Document document)
    {
      if (definedStyles == null)
        GetDefinedStyles(document);

      foreach (KeyValuePair<string, KeyValuePair<EVisualization, string>> pair in GetDefaultStyles())
      {
        ElementId id;
        AnalysisDisplayStyle style = null;
        // A cached id whose element is gone, or is not a display style, gets the style created
        // again.
        if (definedStyles.TryGetValue(pair.Key, out id))
          style = document.GetElement(id) as AnalysisDisplayStyle;

        if (style == null)
        {
          style = CreateStyle(document, pair.Key, pair.Value.Key, pair.Value.Value);
          // Updating the cache lets later calls find the new style without reloading.
          definedStyles[pair.Key] = style.Id;
        }
        else
        {
          // An existing style keeps its colors and settings; only the legend is reset.
          style.SetLegendSettings(CreateLegendSettings(pair.Value.Key));
        }
      }
    }

    /// <summary>
    /// Display styles of the document by name.
    /// </summary>
    public Dictionary<string, ElementId> GetDefinedStyles(Document document)
    {
      definedStyles = new Dictionary<string, ElementId>();
      // If two styles share a name, the last one found wins.
      foreach (AnalysisDisplayStyle style in RevitHelpers.GetElements(document, null, typeof(AnalysisDisplayStyle)).OfType<AnalysisDisplayStyle>())
        definedStyles[style.Name] = style.Id;

      return definedStyles;
    }

    /// <summary>
    /// Names of the document's display styles usable for each display kind: the add-in's defaults for the kind, then
    /// the other styles of the document that draw such data.
    /// </summary>
    public Dictionary<EVisualization, List<string>> GetDefinedStylesByVisualization(Document document)
    {
      // Sorted by name, so the non-default styles of each kind come out alphabetically.
      List<AnalysisDisplayStyle> styles = RevitHelpers.GetElements(document, null, typeof(AnalysisDisplayStyle))
        .OfType<AnalysisDisplayStyle>().OrderBy(style => style.Name).ToList();
      Dictionary<string, KeyValuePair<EVisualization, string>> defaults = GetDefaultStyles();

      var result = new Dictionary<EVisualization, List<string>>();
      foreach (EVisualization visualization in Enum.GetValues(typeof(EVisualization)))
      {
        List<string> names = defaults.Where(pair => pair.Value.Key == visualization && styles.Any(style => style.Name == pair.Key))
          .Select(pair => pair.Key).ToList();
        names.AddRange(styles.Where(style => IsStyleOf(style, visualization) && !defaults.ContainsKey(style.Name)).Select(style => style.Name));

        // Kinds with no usable style are left out of the result.
        if (names.Count > 0)
          result.Add(visualization, names);
      }

      return result;
    }

    /// <summary>
    /// The add-in's text type for legends: created from a text type of the document when missing.
    /// </summary>
    public void SetTextNoteTypes(Document document)
    {
      List<TextNoteType> types = RevitHelpers.GetElements(document, null, typeof(TextNoteType)).OfType<TextNoteType>().ToList();
      // An existing add-in text type is reused, but its size is reset to 2.5 mm on every call.
      TextNoteType type = types.FirstOrDefault(t => t.Name == Resources.String_ResultsExplorer);
      if (type == null)
      {
        // With no text type at all, the id stays invalid and styles keep Revit's default text
        // type.
        if (types.Count == 0)
        {
          textNoteTypeId = ElementId.InvalidElementId;
          return;
        }
        // Duplicating needs an open transaction, as SetStyles requires.
        type = types[0].Duplicate(Resources.String_ResultsExplorer) as TextNoteType;
      }

      type.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(LegendTextSize);
      textNoteTypeId = type.Id;
    }

    /// <summary>
    /// Longest diagram: a tenth of the largest extent of the document's analytical model.
    /// </summary>
    public void SetMaxDiagramLength(Document document)
    {
      List<BoundingBoxXYZ> boxes = RevitHelpers.GetElements(document, null, typeof(AnalyticalModel))
        .Select(element => element.get_BoundingBox(null)).Where(box => box != null).ToList();
      // Without any analytical bounding box, MaxDiagramLength keeps its previous value (0 at
      // first), and Visualization_GetScale then falls back to a scale of 1.
      if (boxes.Count == 0)
        return;

      double extentX = boxes.Max(box => box.Max.X) - boxes.Min(box => box.Min.X);
      double extentY = boxes.Max(box => box.Max.Y) - boxes.Min(box => box.Min.Y);
      double extentZ = boxes.Max(box => box.Max.Z) - boxes.Min(box => box.Min.Z);

      // Example: extents of 100, 40 and 30 ft give 0.1 × 100 = 10 ft.
      MaxDiagramLength = DiagramToModelExtent * Math.Max(extentX, Math.Max(extentY, extentZ));
    }

    /// <summary>
    /// Forgets the document's styles and the legend position.
    /// </summary>
    public void Reset()
    {
      // MaxDiagramLength and the text type are kept; the next SetDefaultStyles reloads the styles
      // because the cache is null.
      definedStyles = null;
      IsLegendPositionSet = false;
    }

    #endregion

    #region Spatial field manager

    /// <summary>
    /// Spatial field manager of the view: created when missing and given the legend texts (measurement descriptions)
    /// and measurement names; with neither, only the existing one (or null).
    /// </summary>
    public SpatialFieldManager GetSpatialFieldManager(Document document, View view, string[] legendTexts, string[] measurementNames)
    {
      if (document == null || view == null)
        return null;

      SpatialFieldManager sfm = SpatialFieldManager.GetSpatialFieldManager(view);
      // With neither array given, the manager is only looked up, never created.
      if (legendTexts == null && measurementNames == null)
        return sfm;

      if (sfm == null)
        sfm = SpatialFieldManager.CreateSpatialFieldManager(view, Math.Max(1, Math.Max(legendTexts == null ? 0 : legendTexts.Length, measurementNames == null ? 0 : measurementNames.Length)));

      // An array whose length differs from the manager's number of measurements is silently not
      // applied.
      if (legendTexts != null && legendTexts.Length == sfm.NumberOfMeasurements)
        sfm.SetMeasurementDescriptions(legendTexts);
      if (measurementNames != null && measurementNames.Length == sfm.NumberOfMeasurements)
        sfm.SetMeasurementNames(measurementNames);

      return sfm;
    }

    /// <summary>
    /// Removes what the add-in drew in the view; the local system, span direction and global system stay when asked.
    /// </summary>
    public void Visualization_Clear(Document document, View view, bool isLocalSystemKept, bool isSpanDirectionKept, bool isGlobalSystemKept)
    {
      SpatialFieldManager sfm = GetSpatialFieldManager(document, view, null, null);
      if (sfm == null)
        return;

      Dictionary<int, SdxData.EFalsePhysical> drawn;
      primitives.TryGetValue(sfm.UniqueId, out drawn);

      // With nothing to keep, every primitive of the manager is cleared, including those this
      // instance never recorded.
      if (!isLocalSystemKept && !isSpanDirectionKept && !isGlobalSystemKept)
      {
        sfm.Clear();
        primitives.Remove(sfm.UniqueId);
        return;
      }

      // A partial clear only knows the primitives recorded by this instance; nothing is removed
      // when there are none.
      if (drawn == null)
        return;

      // The loop works on a copy because entries are removed from drawn inside it.
      foreach (KeyValuePair<int, SdxData.EFalsePhysical> pair in drawn.ToList())
      {
        bool isKept = (isLocalSystemKept && IsLocalSystem(pair.Value))
          || (isSpanDirectionKept && pair.Value == SdxData.EFalsePhysical.I_FLS_SPAN_DIRECTION)
          || (isGlobalSystemKept && IsGlobalSystem(pair.Value));
        if (!isKept)
        {
          sfm.RemoveSpatialFieldPrimitive(pair.Key);
          drawn.Remove(pair.Key);
        }
      }
    }

    #endregion

    #region Visualization

    /// <summary>
    /// Draws each measure of an element: one primitive per part of the element (per host element in multiple
    /// element mode) on the element's face or curve, values in the measure's units, diagrams and vectors scaled so
    /// that the absolute maximum is MaxDiagramLength long (times the result's scale factor).
    /// </summary>
    public bool Visualization_Create(SpatialFieldManager sfm, IAvfClientData data)
    {
      if (sfm == null || data == null)
        return false;

      bool isDrawn = false;
      for (int i = 0, count = data.PhysicalMeasureCount(); i < count; i++)
      {
        int parts = data.NumIndenticalElems(i);
        if (parts == 0)
          continue;

        SdxData.EDisplaType display = data.PhysicalMeasureDisplay(i);
        bool isDeformation = display == SdxData.EDisplaType.DEFORMATION;
        // A deformation is never drawn as a vector. Otherwise a result is a vector when its
        // display says so or the measure is flagged as one.
        bool isVector = !isDeformation && (display == SdxData.EDisplaType.VECTOR || data.IsPhysicalMeasureVector(i));
        XYZ direction = data.PhysicalMeasureVector(i);

        int resultIndex = Visualization_RegisterResult(sfm, data.PhysicalMeasureName(i), data.PhysicalMeasureId(i), data.PhysicalMeasureUnits(i), data.PhysicalMeasureUnitName(i),
          data.PhysicalMeasureStyleName(i), display == SdxData.EDisplaType.MAP ? 1.0 : Visualization_GetScale(data, i, isDeformation));

        for (int j = 0; j < parts; j++)
        {
          XYZ[] points = data.PhysicalMeasurePoints(i, j);
          double[][] values = data.PhysicalMeasureValues(i, j);
          XYZ[] deformations = isDeformation ? data.PhysicalMeasureDeformations(i, j) : null;
          if (points == null || values == null)
            continue;

          if (data.IsMultipleElementMode())
          {
            // Each part is drawn once per element, on that element's geometry, with only the point
            // indices belonging to it.
            foreach (int idRevit in data.MultipleElementIds())
            {
              int[] indices = data.MultipleElementPointIndices(idRevit);
              if (indices != null)
                isDrawn |= Visualization_AddResultPrimitive(sfm, data.ElementGeometry(idRevit), data.ElementReference(idRevit), indices,
                  points, values, deformations, isVector ? direction : null, resultIndex);
            }
          }
          else
          {
            isDrawn |= Visualization_AddResultPrimitive(sfm, data.ElementGeometry(), data.ElementReference(), Enumerable.Range(0, points.Length).ToArray(),
              points, values, deformations, isVector ? direction : null, resultIndex);
          }
        }
      }

      return isDrawn;
    }

    /// <summary>
    /// Axis of the global system: a vector MaxDiagramLength long at the origin.
    /// </summary>
    public bool Visualization_CreateFalseResultVisualization(SpatialFieldManager sfm, SdxData.EFalsePhysical falsePhysical, XYZ direction, string styleName)
    {
      if (sfm == null || direction == null)
        return false;

      // Zero when MaxDiagramLength is still 0, for example before SetMaxDiagramLength or in a
      // model with no extents.
      return Visualization_AddFalseResultPrimitive(sfm, falsePhysical, null, null, XYZ.Zero, direction.Normalize() * MaxDiagramLength, styleName);
    }

    /// <summary>
    /// Axis of a bar's local system: a vector a quarter of the bar long at the bar's middle.
    /// </summary>
    public bool Visualization_CreateFalseResultVisualization(SpatialFieldManager sfm, SdxData.EFalsePhysical falsePhysical, Curve curve, Reference reference, XYZ axis, string styleName)
    {
      if (sfm == null || curve == null || reference == null || axis == null)
        return false;

      // Normalized parameter 0.5 is the middle of the curve. For example, a 12 ft bar gets a 3 ft
      // axis.
      return Visualization_AddFalseResultPrimitive(sfm, falsePhysical, curve, reference, curve.Evaluate(0.5, true),
        axis.Normalize() * (LocalAxisToCurveLength * curve.Length), styleName);
    }

    /// <summary>
    /// Span direction of a panel: a vector across the face where it is widest.
    /// </summary>
    public bool Visualization_CreateFalseResultVisualization(SpatialFieldManager sfm, SdxData.EFalsePhysical falsePhysical, Face face, Reference reference, XYZ spanDirection, string styleName)
    {
      XYZ point;
      double length;
      if (sfm == null || face == null || reference == null || spanDirection == null
        || !RevitHelpers.GetSpanDirection(face, spanDirection, SpanDirectionDivisions, out point, out length))
        return false;

      return Visualization_AddFalseResultPrimitive(sfm, falsePhysical, face, reference, point, spanDirection.Normalize() * length, styleName);
    }

    #endregion

    #region Geometry

    public Transform GetLocalPlane(Curve curve, Element element, double gamma)
    {
      return SdxHeader.GetLocalPlane(curve, element, gamma);
    }

    #endregion

    #region Private Methods

    private static bool IsLocalSystem(SdxData.EFalsePhysical falsePhysical)
    {
      return falsePhysical == SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM || falsePhysical == SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM_DIR_X
        || falsePhysical == SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM_DIR_Y || falsePhysical == SdxData.EFalsePhysical.I_FLS_LOCAL_SYSTEM_DIR_Z;
    }

    private static bool IsGlobalSystem(SdxData.EFalsePhysical falsePhysical)
    {
      return falsePhysical == SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM || falsePhysical == SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM_DIR_X
        || falsePhysical == SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM_DIR_Y || falsePhysical == SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM_DIR_Z;
    }

    /// <summary>
    /// Resource name of the style format of a display kind, measure and complementary (envelope) result.
    /// </summary>
    private static string GetStyleFormat(EVisualization visualization, int idMeasure, bool isComplementary)
    {
      // Measures from I_UT_OTHER_BAR up are the "other" measures, with their own formats.
      bool isOther = idMeasure >= (int)SdxData.EMeasure.I_UT_OTHER_BAR;
      switch (visualization)
      {
        case EVisualization.MAP:
          return isOther ? nameof(Resources.STYLE_FORMAT_ColorMapOther) : nameof(Resources.STYLE_FORMAT_ColorMapOneForAll);
        case EVisualization.VECTOR:
          return isOther ? nameof(Resources.STYLE_FORMAT_VectorOther) : nameof(Resources.STYLE_FORMAT_Vector);
        case EVisualization.DEFORMATION:
          return nameof(Resources.STYLE_FORMAT_Deformation);
        case EVisualization.REINFORCEMENT_TOP:
          return nameof(Resources.STYLE_FORMAT_Reinforcement_Top);
        case EVisualization.REINFORCEMENT_BOTTOM:
          return nameof(Resources.STYLE_FORMAT_Reinforcement_Bottom);
        case EVisualization.REINFORCEMENT_LEFT:
          return nameof(Resources.STYLE_FORMAT_Reinforcement_Left);
        case EVisualization.REINFORCEMENT_RIGHT:
          return nameof(Resources.STYLE_FORMAT_Reinforcement_Right);
        case EVisualization.SPAN_DIRECTION:
          return nameof(Resources.STYLE_FORMAT_Panel_Span_Dir);
        case EVisualization.GLOBAL_SYSTEM:
          return nameof(Resources.STYLE_FORMAT_Global_System);
        case EVisualization.GLOBAL_SYSTEM_DIR_X:
          return nameof(Resources.STYLE_FORMAT_Global_System_Direct_X);
        case EVisualization.GLOBAL_SYSTEM_DIR_Y:
          return nameof(Resources.STYLE_FORMAT_Global_System_Direct_Y);
        case EVisualization.GLOBAL_SYSTEM_DIR_Z:
          return nameof(Resources.STYLE_FORMAT_Global_System_Direct_Z);
        case EVisualization.LOCAL_SYSTEM_DIR_X:
          return nameof(Resources.STYLE_FORMAT_Local_System_Direct_X);
        case EVisualization.LOCAL_SYSTEM_DIR_Y:
          return nameof(Resources.STYLE_FORMAT_Local_System_Direct_Y);
        case EVisualization.LOCAL_SYSTEM_DIR_Z:
          return nameof(Resources.STYLE_FORMAT_Local_System_Direct_Z);
      }

      // Reached by diagrams and by kinds the switch does not list. Complementary is checked first,
      // so an envelope of an "other" measure still uses the complementary diagram format.
      if (isComplementary)
        return nameof(Resources.STYLE_FORMAT_ComplementaryDiagram);
      if (isOther)
        return nameof(Resources.STYLE_FORMAT_DiagramOther);

      switch ((SdxData.EMeasure)idMeasure)
      {
        case SdxData.EMeasure.I_UT_MOMENT:
        case SdxData.EMeasure.I_UT_LINEAR_MOMENT:
        case SdxData.EMeasure.I_UT_REACTION_MOMENT:
          return nameof(Resources.STYLE_FORMAT_Moment);
        case SdxData.EMeasure.I_UT_LTD_REDUCTION_FACTOR:
          return nameof(Resources.STYLE_FORMAT_ReductionFactor);
        case SdxData.EMeasure.I_UT_LTD_REDUCTION_PERCENTAGE:
          return nameof(Resources.STYLE_FORMAT_ReductionPercentage);
        case SdxData.EMeasure.I_UT_REINF_TRANS_DENSITY:
          return nameof(Resources.STYLE_FORMAT_Transverse_Reinforcement_Density);
      }

      return nameof(Resources.STYLE_FORMAT_Diagram);
    }

    /// <summary>
    /// Every default style GetStyle can name: style name to display kind and format.
    /// </summary>
    private Dictionary<string, KeyValuePair<EVisualization, string>> GetDefaultStyles()
    {
      // Both enumerations are walked so that civil measures get their styles too. Distinct drops
      // values they share.
      IEnumerable<int> measures = Enum.GetValues(typeof(SdxData.EMeasure)).Cast<int>()
        .Concat(Enum.GetValues(typeof(SdxData.EMeasureCivil)).Cast<int>()).Distinct();

      var styles = new Dictionary<string, KeyValuePair<EVisualization, string>>();
      foreach (EVisualization visualization in Enum.GetValues(typeof(EVisualization)))
      {
        foreach (int measure in measures)
        {
          foreach (bool isComplementary in new[] { false, true })
          {
            string name = GetStyle((int)visualization, measure, isComplementary);
            // Many combinations format to the same name (for example, a map of any non-other
            // measure), and the first one found keeps it.
            if (!styles.ContainsKey(name))
              styles.Add(name, new KeyValuePair<EVisualization, string>(visualization, GetStyleFormat(visualization, measure, isComplementary)));
          }
        }
      }

      return styles;
    }

    /// <summary>
    /// Whether a display style draws the data of a display kind: diagrams, colored surfaces, vectors or deformed shapes.
    /// </summary>
    private static bool IsStyleOf(AnalysisDisplayStyle style, EVisualization visualization)
    {
      switch (visualization)
      {
        case EVisualization.MAP:
          return style.HasColoredSurfaceSettings();
        case EVisualization.DEFORMATION:
          return style.HasDeformedShapeSettings();
        case EVisualization.DIAGRAM:
        case EVisualization.REINFORCEMENT_TOP:
        case EVisualization.REINFORCEMENT_BOTTOM:
        case EVisualization.REINFORCEMENT_LEFT:
        case EVisualization.REINFORCEMENT_RIGHT:
          return style.HasDiagramSettings();
      }

      // Vectors, axes and span direction all use vector settings.
      return style.HasVectorSettings();
    }

    private AnalysisDisplayStyle CreateStyle(Document document, string name, EVisualization visualization, string format)
    {
      AnalysisDisplayColorSettings colors = CreateColorSettings(format);
      AnalysisDisplayLegendSettings legend = CreateLegendSettings(visualization);

      switch (visualization)
      {
        case EVisualization.MAP:
          var surface = new AnalysisDisplayColoredSurfaceSettings();
          surface.ShowGridLines = false;
          return AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, name, surface, colors, legend);
        case EVisualization.DEFORMATION:
          return AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, name, new AnalysisDisplayDeformedShapeSettings(), colors, legend);
        case EVisualization.DIAGRAM:
        case EVisualization.REINFORCEMENT_TOP:
        case EVisualization.REINFORCEMENT_BOTTOM:
        case EVisualization.REINFORCEMENT_LEFT:
        case EVisualization.REINFORCEMENT_RIGHT:
          return AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, name, new AnalysisDisplayDiagramSettings(), colors, legend);
      }

      // vectors: results with their values; axes and span direction as plain arrows
      var vector = new AnalysisDisplayVectorSettings();
      // Arrows start at their data point.
      vector.VectorPosition = AnalysisDisplayStyleVectorPosition.FromDataPoint;
      // Value texts are shown only on result vectors, never on axes or span direction.
      vector.VectorTextType = visualization == EVisualization.VECTOR ? AnalysisDisplayStyleVectorTextType.ShowAll : AnalysisDisplayStyleVectorTextType.ShowNone;
      if (textNoteTypeId != ElementId.InvalidElementId)
        vector.TextTypeId = textNoteTypeId;
      return AnalysisDisplayStyle.CreateAnalysisDisplayStyle(document, name, vector, colors, legend);
    }

    /// <summary>
    /// Legend of a style: shown for results, hidden for axes and span direction.
    /// </summary>
    private AnalysisDisplayLegendSettings CreateLegendSettings(EVisualization visualization)
    {
      var legend = new AnalysisDisplayLegendSettings();
      legend.ShowLegend = visualization < EVisualization.SPAN_DIRECTION;
      legend.ShowDataDescription = true;
      legend.ShowDataName = true;
      legend.ShowUnits = true;
      if (textNoteTypeId != ElementId.InvalidElementId)
      {
        legend.TextTypeId = textNoteTypeId;
        legend.HeadingTextTypeId = textNoteTypeId;
      }
      return legend;
    }

    /// <summary>
    /// Colors of a style: minimum to maximum for results, one color for an axis (x red, y green, z blue).
    /// </summary>
    private static AnalysisDisplayColorSettings CreateColorSettings(string format)
    {
      // The default runs from blue at the minimum to red at the maximum.
      Color min = new Color(0, 0, 255);
      Color max = new Color(255, 0, 0);
      switch (format)
      {
        case nameof(Resources.STYLE_FORMAT_Moment):
          min = new Color(0, 128, 0);
          max = new Color(255, 128, 0);
          break;
        case nameof(Resources.STYLE_FORMAT_ComplementaryDiagram):
          min = new Color(0, 160, 160);
          max = new Color(160, 0, 160);
          break;
        case nameof(Resources.STYLE_FORMAT_DiagramOther):
        case nameof(Resources.STYLE_FORMAT_ColorMapOther):
        case nameof(Resources.STYLE_FORMAT_VectorOther):
          min = new Color(0, 128, 128);
          max = new Color(128, 0, 128);
          break;
        case nameof(Resources.STYLE_FORMAT_Reinforcement_Top):
        case nameof(Resources.STYLE_FORMAT_Global_System_Direct_X):
        case nameof(Resources.STYLE_FORMAT_Local_System_Direct_X):
          // An axis or reinforcement side is one color, so min and max are the same.
          min = max = new Color(255, 0, 0);
          break;
        case nameof(Resources.STYLE_FORMAT_Reinforcement_Left):
        case nameof(Resources.STYLE_FORMAT_Global_System_Direct_Y):
        case nameof(Resources.STYLE_FORMAT_Local_System_Direct_Y):
          min = max = new Color(0, 160, 0);
          break;
        case nameof(Resources.STYLE_FORMAT_Reinforcement_Bottom):
        case nameof(Resources.STYLE_FORMAT_Global_System_Direct_Z):
        case nameof(Resources.STYLE_FORMAT_Local_System_Direct_Z):
          min = max = new Color(0, 0, 255);
          break;
        case nameof(Resources.STYLE_FORMAT_Reinforcement_Right):
        case nameof(Resources.STYLE_FORMAT_Panel_Span_Dir):
          min = max = new Color(255, 128, 0);
          break;
        case nameof(Resources.STYLE_FORMAT_Global_System):
          min = max = new Color(0, 0, 0);
          break;
      }

      var colors = new AnalysisDisplayColorSettings();
      colors.MinColor = min;
      colors.MaxColor = max;
      return colors;
    }

    /// <summary>
    /// Registers the result schema of a result (name, and its physical id as description) in the manager, or gives the
    /// registered one the new units, style and scale. Results of the same name (a bar's Fz, a reaction's Fz) keep their own schemas.
    /// </summary>
    private static int Visualization_RegisterResult(SpatialFieldManager sfm, string name, string id, List<KeyValuePair<string, double>> units, string unitName,
      string styleName, double scale)
    {
      // With no unit list, the result gets one unit, named unitName (or empty), with factor 1.
      if (units == null || units.Count == 0)
        units = new List<KeyValuePair<string, double>> { new KeyValuePair<string, double>(unitName ?? string.Empty, 1.0) };

      var schema = new AnalysisResultSchema(name, id);
      schema.SetUnits(units.Select(unit => unit.Key).ToList(), units.Select(unit => unit.Value).ToList());
      // A unit name missing from the list selects the first unit.
      schema.CurrentUnits = Math.Max(0, units.FindIndex(unit => unit.Key == unitName));
      schema.Scale = scale;

      // When no style has that name, the schema keeps the default display style.
      ElementId styleId = string.IsNullOrEmpty(styleName) ? ElementId.InvalidElementId : AnalysisDisplayStyle.FindByName(sfm.Document, styleName);
      if (styleId != ElementId.InvalidElementId)
        schema.AnalysisDisplayStyleId = styleId;

      // A schema matches only on both name and description (the physical id), so two results both
      // named Fz stay apart. Replacing it in place keeps its index, so primitives drawn earlier
      // keep using it.
      foreach (int index in sfm.GetRegisteredResults())
      {
        if (sfm.GetResultSchema(index).Name == name && sfm.GetResultSchema(index).Description == id)
        {
          sfm.SetResultSchema(index, schema);
          return index;
        }
      }

      return sfm.RegisterResult(schema);
    }

    /// <summary>
    /// Scale of diagrams, vectors and deformations: the absolute maximum of the result (of the element's values when the
    /// result has none) is drawn MaxDiagramLength long, times the result's scale factor when it has one.
    /// </summary>
    private double Visualization_GetScale(IAvfClientData data, int index, bool isDeformation)
    {
      double maximum = data.PhysicalMeasureAbsoluteMaximum(index);
      // The test also catches NaN and negative maxima, which then fall back to the element's own
      // values.
      if (!(maximum > 0) || double.IsInfinity(maximum))
      {
        maximum = 0;
        for (int j = 0, parts = data.NumIndenticalElems(index); j < parts; j++)
        {
          IEnumerable<double> magnitudes = isDeformation
            ? (data.PhysicalMeasureDeformations(index, j) ?? new XYZ[0]).Where(v => v != null).Select(v => v.GetLength())
            : (data.PhysicalMeasureValues(index, j) ?? new double[0][]).Where(v => v != null).SelectMany(v => v).Select(Math.Abs);
          foreach (double magnitude in magnitudes)
            maximum = Math.Max(maximum, magnitude);
        }
      }

      // Example: a maximum of 250 and a MaxDiagramLength of 10 ft give 0.04; a scale factor of 2
      // makes it 0.08. With no maximum or no extents the scale is 1.
      double scale = maximum > 0 && MaxDiagramLength > 0 ? MaxDiagramLength / maximum : 1.0;
      double factor = data.PhysicalMeasureScaleFactor(index);
      return factor > 0 ? scale * factor : scale;
    }

    /// <summary>
    /// One primitive of a result: the points at the indices, their values (vectors along the direction, deformations,
    /// or plain values).
    /// </summary>
    private bool Visualization_AddResultPrimitive(SpatialFieldManager sfm, GeometryObject geometry, Reference reference, int[] indices,
      XYZ[] points, double[][] values, XYZ[] deformations, XYZ direction, int resultIndex)
    {
      var domainPoints = new List<XYZ>();
      var vectors = new List<IList<XYZ>>();
      var scalars = new List<IList<double>>();
      foreach (int k in indices)
      {
        // points and values are indexed together, so an index outside either array, or a null
        // entry, skips the point.
        if (k < 0 || k >= points.Length || k >= values.Length || points[k] == null || values[k] == null)
          continue;

        domainPoints.Add(points[k]);
        if (deformations != null)
          vectors.Add(Enumerable.Repeat(k < deformations.Length && deformations[k] != null ? deformations[k] : XYZ.Zero, values[k].Length).ToList());
        else if (direction != null)
          vectors.Add(values[k].Select(value => direction * value).ToList());
        else
          scalars.Add(values[k].ToList());
      }

      return Visualization_AddPrimitive(sfm, geometry, reference, domainPoints, deformations != null || direction != null ? vectors : null, scalars,
        resultIndex, SdxData.EFalsePhysical.I_FLS_NULL);
    }

    private bool Visualization_AddFalseResultPrimitive(SpatialFieldManager sfm, SdxData.EFalsePhysical falsePhysical, GeometryObject geometry,
      Reference reference, XYZ point, XYZ vector, string styleName)
    {
      string name = GetFriendlyName(falsePhysical.ToString());
      // The description is the enum name, so each false physical registers its own schema, with a
      // single unit of factor 1.
      int resultIndex = Visualization_RegisterResult(sfm, name, falsePhysical.ToString(), null, string.Empty, styleName, 1.0);

      return Visualization_AddPrimitive(sfm, geometry, reference, new List<XYZ> { point },
        new List<IList<XYZ>> { Enumerable.Repeat(vector, sfm.NumberOfMeasurements).ToList() }, null, resultIndex, falsePhysical);
    }

    /// <summary>
    /// Adds a primitive on the reference (a face: points by UV, a curve: points by parameter) or, without geometry,
    /// free in the view (points by XYZ), and gives it its values. Points that do not project on the geometry are left out.
    /// </summary>
    private bool Visualization_AddPrimitive(SpatialFieldManager sfm, GeometryObject geometry, Reference reference, List<XYZ> points,
      List<IList<XYZ>> vectors, List<IList<double>> scalars, int resultIndex, SdxData.EFalsePhysical falsePhysical)
    {
      // A geometry without a reference cannot host a primitive. Without geometry, points are
      // placed freely by XYZ.
      if (geometry != null && reference == null)
        return false;

      Face face = geometry as Face;
      Curve curve = geometry as Curve;
      var uvs = new List<UV>();
      var parameters = new List<double>();
      var xyzs = new List<XYZ>();
      var vectorValues = new List<VectorAtPoint>();
      var scalarValues = new List<ValueAtPoint>();

      for (int k = 0; k < points.Count; k++)
      {
        if (face != null || curve != null)
        {
          IntersectionResult projection = face != null ? face.Project(points[k]) : curve.Project(points[k]);
          // A point that does not project onto the face or curve is left out, together with its
          // values.
          if (projection == null)
            continue;
          if (face != null)
            uvs.Add(projection.UVPoint);
          else
            parameters.Add(projection.Parameter);
        }
        else
        {
          xyzs.Add(points[k]);
        }

        // vectors and scalars must have one entry per point, in the same order, since they are
        // read at the point's index k.
        if (vectors != null)
          vectorValues.Add(new VectorAtPoint(vectors[k]));
        else
          scalarValues.Add(new ValueAtPoint(scalars[k]));
      }

      // When every point was dropped, no primitive is created and nothing is recorded.
      if (vectorValues.Count == 0 && scalarValues.Count == 0)
        return false;

      FieldDomainPoints domain;
      if (face != null)
        domain = new FieldDomainPointsByUV(uvs);
      else if (curve != null)
        domain = new FieldDomainPointsByParameter(parameters);
      else
        domain = new FieldDomainPointsByXYZ(xyzs);

      int index = reference != null ? sfm.AddSpatialFieldPrimitive(reference) : sfm.AddSpatialFieldPrimitive();
      sfm.UpdateSpatialFieldPrimitive(index, domain, vectors != null ? new FieldValues(vectorValues) : new FieldValues(scalarValues), resultIndex);

      Dictionary<int, SdxData.EFalsePhysical> drawn;
      if (!primitives.TryGetValue(sfm.UniqueId, out drawn))
      {
        drawn = new Dictionary<int, SdxData.EFalsePhysical>();
        primitives.Add(sfm.UniqueId, drawn);
      }
      // Results are recorded as I_FLS_NULL, so Visualization_Clear removes them even when axes or
      // span direction are kept.
      drawn[index] = falsePhysical;

      return true;
    }

    #endregion
  }
}
