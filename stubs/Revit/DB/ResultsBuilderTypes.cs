// Stand-in for part of the Revit API (Autodesk.Revit.DB.ResultsBuilder): the enumerations of result kinds and package types.
// LinearResultType and SurfaceResultType: each name the add-in keys its tables with has a value of its own, so ToString()
// gives back that name; None and ...Null are 0, bar stresses Smax..ShearZ are 1015..1023, surface stresses SXX..TYY are 20..24.
// The add-in's range checks of stresses, LinearResultTypeStrainX..LinearResultTypeStrainLTRA and
// SurfaceResultTypeStrainX..SurfaceResultTypeStrainXY, share the values of those ranges' ends (ToString gives the stress names).
// The displacement of a bar's or surface's points along the global axes, from which a deformation is drawn, is named three
// ways by the add-in's files (DisplacementXGlobal, LinearResultTypeDisplacementX / SurfaceResultTypeDisplacementX,
// PlateDisplacementLocUx / DeformationX); such names share a value (none is a key of the add-in's tables).
// MeasurementResultType, MeasurementDependencyType and NodeResultType: the add-in's files name one kind of measurement in
// several ways (e.g. bar diagrams as LinearDisplacement, LineGraph, Linear, Bar, LocationOnCurve); such names share a value.
// MeasurementResultTypeBar / MeasurementResultTypeSurf are the displacement components of a deformation, not diagrams or maps.
using System;

namespace Autodesk.Revit.DB.ResultsBuilder
{
  public enum LinearResultType
  {
    None = 0, LinearResultTypeNull = 0,
    Fx = 1, Fy, Fz, Mx, My, Mz, Ux, Uy, Uz, Rx, Ry, Rz,
    ForceX, ForceY, ForceZ, MomentX, MomentY, MomentZ, DispX, DispY, DispZ,
    DisplacementXGlobal, DisplacementYGlobal, DisplacementZGlobal,
    LinearResultTypeDisplacementX = DisplacementXGlobal, LinearResultTypeDisplacementY, LinearResultTypeDisplacementZ,
    PlateDisplacementLocUx = DisplacementXGlobal, PlateDisplacementLocUy, PlateDisplacementLocUz,
    AnalyzedElementForceX, AnalyzedElementForceY, AnalyzedElementForceZ, AnalyzedElementMomentX, AnalyzedElementMomentY, AnalyzedElementMomentZ,
    AnalyzedDisplacementX, AnalyzedDisplacementY, AnalyzedDisplacementZ,
    AnalyzedReactionForceX, AnalyzedReactionForceY, AnalyzedReactionForceZ, AnalyzedReactionMomentX, AnalyzedReactionMomentY, AnalyzedReactionMomentZ,
    ReactionFX, ReactionFY, ReactionFZ, ReactionMX, ReactionMY, ReactionMZ,
    ReactionForceX, ReactionForceY, ReactionForceZ, ReactionMomentX, ReactionMomentY, ReactionMomentZ, ReactionDisplacement,
    ReactionKy, ReactionKz, StiffnessY, StiffnessZ,
    AsTop, AsBottom, AsLeft, AsRight, TransDensity, RebarTop, RebarBottom, RebarLeft, RebarRight, RebarTrans, BarReinf,
    StressMax, StressMin, StressMaxMajor, StressMaxMinor, StressMinMajor, StressMinMinor, StressAxial, StressShearY, StressShearZ,
    AxialForce, AxialDeformation, ShearXZDeformation, ShearYZDeformation, SFBarDeformationForceEffects, SFBarRelativeDeformationForceEffects,
    AppliedLoadBarFx, AppliedLoadBarFy, AppliedLoadBarFz, AppliedLoadBarMx, AppliedLoadBarMy, AppliedLoadBarMz, AppliedLoadPointFz,
    LinearReaction, LoadValueLinear, ConcentratedValueLinear, LinearReductionFactorForLiveLoad, ReductionFactor,
    LinearTimeDependentBar, ConcentratedTimeDependentBar, LinearTimeDependentReaction, LinearTimeDependentReductionFactor,
    LineLoadForceZ, PointLoadForceZ,
    LinearResultTypeReductionTensile, LinearResultTypeInternalMomentT12D,
    PlateInternalForceLocNx, PlateInternalForceLocNy, PlateInternalForceLocNxy, PlateInternalForceLocMx, PlateInternalForceLocMy, PlateInternalForceLocMxy,
    PlateMaximumShearStressXz, PlateMaximumShearStressYz,
    PlateVmMax, PlateVmMaxY, PlateVmMaxZ, PlateVmMin, PlateVmMinY, PlateVmMinZ, PlateVmMisesType3AlongX,
    Smax = 1015, Smin, SmaxMy, SmaxMz, SminMy, SminMz, S, SheatY, ShearZ,
    LinearResultTypeStrainX = Smax, LinearResultTypeStrainLTRA = ShearZ
  }

  public enum SurfaceResultType
  {
    None = 0, SurfaceResultTypeNull = 0,
    NXX = 1, NYY, NXY, QXX, QYY, MXX, MYY, MXY, Ux, Uy, Uz, Rx, Ry, Rz, AxxTop, AxxBottom, AyyTop, AyyBottom, ReactionKz,
    SXX = 20, SYY, SXY, TXX, TYY, SurfaceResultTypeStrainX = SXX, SurfaceResultTypeStrainXY = TYY,
    ReactionFX = 30, ReactionFY, ReactionFZ, ReactionMX, ReactionMY, ReactionMZ,
    ReactionForceX, ReactionForceY, ReactionForceZ, ReactionMomentX, ReactionMomentY, ReactionMomentZ, ReactionDisplacement,
    AnalyzedReactionForceX, AnalyzedReactionForceY, AnalyzedReactionForceZ, AnalyzedReactionMomentX, AnalyzedReactionMomentY, AnalyzedReactionMomentZ,
    ForceX, ForceY, ForceXY, MomentX, MomentY, MomentXY, DispX, DispY, DispZ,
    DisplacementXGlobal, DisplacementYGlobal, DisplacementZGlobal, DeformationX = DisplacementXGlobal, DeformationY, DeformationZ,
    SurfaceResultTypeDisplacementX = DisplacementXGlobal, SurfaceResultTypeDisplacementY, SurfaceResultTypeDisplacementZ,
    MembraneStrainDeformation, ShearStrainDeformation, BendingStrainDeformation, ElementForce, ElementStress, ElementSurfaceVector,
    SurfReinf, LoadValueSurface, PointLoadValueSurface, LinearReaction, PointLoadForceZ,
    LinearTimeDependentSurface, ConcentratedTimeDependentSurface, ConcentratedTimeDependentReaction,
    AppliedLoadSurfFx, AppliedLoadSurfFy, AppliedLoadSurfFz, AppliedLoadMembraneFx, AppliedLoadMembraneFy, AppliedLoadMembraneFz,
    TemperatureDifferenceDt, VonMises,
    SurfaceResultTypeInternalForceNXXYY, SurfaceResultTypeTextCrackWidth,
    PlateDisplacementNodeUx, PlateDisplacementNodeUy, PlateDisplacementNodeUz,
    PlateInternalForceNx, PlateInternalForceNy, PlateInternalForceNxy, PlateInternalForceMx, PlateInternalForceMy, PlateInternalForceMxy,
    PlateInternalForceVx, PlateInternalForceVy,
    PlateCauchyStress3LayersSxx, PlateCauchyStress3LayersSyy, PlateCauchyStress3LayersSxy, PlateCauchyStress3LayersSxz, PlateCauchyStress3LayersSyz,
    PlateReinforcingAreaInfX, PlateReinforcingAreaInfY, PlateReinforcingAreaSupX, PlateReinforcingAreaSupY,
    PlateSoilReactionKz, PlateShellLoadFz, PlateMemberForces
  }

  public enum NodeResultType
  {
    None = 0, NodeResultTypeNull = 0,
    ReactionForce = 1, PointReactions = 1,
    ReactionMoment = 2, PointClosureMoments = 2,
    Displacement = 3, LinearDisplacement = 3,
    Rotation = 4, AngularDisplacement = 4
  }

  public enum MeasurementResultType
  {
    UnknownResultType = 0,
    /// <summary>Values at nodes (supports, points).</summary>
    Reaction = 1, NodeReaction = 1, Location = 1, Point = 1, Vector = 1,
    /// <summary>Diagrams along bars.</summary>
    LinearDisplacement = 2, LineGraph = 2, Linear = 2, Bar = 2, LocationOnCurve = 2, Diagram = 2,
    /// <summary>Values at the ends of bars (bar reactions).</summary>
    LinearReaction = 3, Line = 3, Curve = 3, ConcentratedBar = 3,
    /// <summary>Maps over surfaces.</summary>
    SurfaceDisplacement = 4, Surface = 4, Shell = 4, LocationOnPanel = 4, Surface2D = 4,
    /// <summary>Values at surface nodes (surface reactions).</summary>
    SurfaceReaction = 5, SurfaceGraph = 5,
    /// <summary>Graphs along lines on surfaces (edges, openings, top/bottom layers).</summary>
    SurfaceLineGraph = 6, TopBottomSurface = 6, SurfOpening = 6, Surface1D = 6,
    SurfaceVector = 7,
    SurfaceDiagram = 8,
    /// <summary>Displacements of the points along bars / over surfaces (the components of a deformation).</summary>
    MeasurementResultTypeBar = 9, MeasurementResultTypeSurf = 10
  }

  public enum MeasurementDependencyType
  {
    LoadCaseDependent = 0,
    SingleResult = 1, Single = 1,
    Surface2Load = 2
  }

  [Flags]
  public enum ResultsPackageTypes
  {
    None = 0,
    StaticAnalysis = 1,
    RCDesign = 2,
    RCDesignWithRow = 4,
    InteractionAnalysis = 8,
    LTDA = 16,
    PointSupportReactions = 32,
    ThreeMembraneShear = 64,
    SRR = 128,
    RCTOWALL = 256,
    Provided = 512,
    Advanced = 1024,
    AdvancedCombination = 2048,
    Coupled = 4096
  }

  /// <summary>Units of the values read from a package: Metric and SI are the same (N, m, Pa, rad).</summary>
  public enum UnitsSystem { Metric = 0, SI = 0, English = 1, Alternate = 2 }

  public enum ResultsStatus { Completed, InProgress }
}
