// Stand-in for part of the Revit API (Autodesk.Revit.DB): built-in categories and parameters.
// Category values are distinct negative numbers (a category's id is its value); the analytical geometry categories
// have the numbers the add-in casts (-2000546, -2000545).
namespace Autodesk.Revit.DB
{
  public enum BuiltInCategory
  {
    OST_FloorsAnalyticalGeometry = -2000546,
    OST_WallsAnalyticalGeometry = -2000545,
    OST_Walls = -2100000,
    OST_Floors, OST_StructuralColumns, OST_StructuralFraming, OST_StructuralFoundation, OST_BoundaryConditions, OST_LoadCases, OST_Views, OST_AnalysisDisplayStyle, OST_TextNotes, OST_AnalysisResults,
    OST_ColumnAnalytical, OST_BeamAnalytical, OST_BraceAnalytical, OST_FloorAnalytical, OST_WallAnalytical, OST_FoundationSlabAnalytical,
    OST_IsolatedFoundationAnalytical, OST_WallFoundationAnalytical,
    OST_AnalyticalLocalSystemSymbol, OST_AnalyticalLocalWSystemSymbol, OST_AnalyticalShadingSymbol,
    OST_AnalyticalSpanDirectionGlobalAxes, OST_AnalyticalSpanDirectionLocalAxes, OST_AnalyticalSpanDirectionSymbol,
    OST_StructConnections, OST_StructConnectionAnchors, OST_StructConnectionHoles, OST_StructConnectionShapes
  }

  public enum BuiltInParameter
  {
    TEXT_SIZE = -1010109,
    STRUCTURAL_BEND_DIR_ANGLE = -1100000,
    STRUCTURAL_BEAM_END1_SECONDARY_OFFSET,
    LEGEND_OFFSET_FROM_BUBBLE,
    LEGEND_BUBBLE_OFFSET_FROM_DATAWALL
  }
}
