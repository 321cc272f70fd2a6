/*
 * Builds the results header from a remote results package: load cases first, then model elements,
 * result descriptors, units and finally the result tree. The package's measurements are split by
 * result type and name into reaction, standard bar or panel, and arbitrary groups. Each nonempty
 * group goes to its own SetHeader helper. Node, LoadCase, Element, Result and Measure each get a
 * new instance before being filled, so a repeated call discards the earlier read. Tree is built
 * last from the collected groups and the names of the arbitrary measurements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.Analysis;

namespace ResultsExplorer.Sdx
{   
    public partial class SdxHeader : SdxMultiFormatItem
    {
        /// <summary>
        /// packageRemote and its Measurements are dereferenced without checks, so neither may be
        /// null.
        /// </summary>
        public void ReadResultsFromCloud(ResultsPackageDescriptor packageRemote, Autodesk.Revit.DB.Document revitDoc)
        {
            // Node gets an empty dictionary here; nothing in this method adds to it directly.
            Node = new Dictionary<int, SortedList<int, SdxNode>>();

            LoadCase = new SdxList<SdxLoadCase>(this, "s_case");
            // The handler is attached before SetHeaderLoadCases runs, so any change that call
            // makes to the list raises it.
            LoadCase.ListChanged += LoadCase_ListChanged;
            SetHeaderLoadCases(packageRemote.Loads, revitDoc);

            // The key member name comes from a lambda rather than a string, so Element stays keyed
            // by IdRevit even if that property is renamed.
            Element = new SdxDictionary<int, SdxModelItem>(this, "s_elem", GetMemberInfo((SdxModelItem p) => p.IdRevit).Name);

            #region SEPARATOR OF ELEMENTS FROM THE INPUT PACKAGE

            // b_ObjNode is also true for Curve and Surface measurements, which is why the bar and
            // panel reaction lists are handled inside its blocks below.
            bool b_ObjNode = packageRemote.Measurements.Where(m => m.HasResults).Where(m => m.ResultType == MeasurementResultType.Location || m.ResultType == MeasurementResultType.Curve || m.ResultType == MeasurementResultType.Surface).ToList().Count() > 0;
            bool b_ObjBar = packageRemote.Measurements.Where(m => m.HasResults).Where(m => m.ResultType == MeasurementResultType.LocationOnCurve || (m.ResultType == MeasurementResultType.Curve && m.Name == LinearResultType.BarReinf.ToString())).ToList().Count() > 0;
            // && binds tighter than ||, so the SurfReinf name test applies only to Surface
            // measurements, not to LocationOnPanel or SurfOpening.
            bool b_ObjSurf = packageRemote.Measurements.Where(m => m.HasResults).Where(m => m.ResultType == MeasurementResultType.LocationOnPanel || m.ResultType == MeasurementResultType.SurfOpening || m.ResultType == MeasurementResultType.Surface && m.Name == SurfaceResultType.SurfReinf.ToString()).ToList().Count() > 0;

            // The full enum name sets separate standard bar and panel results from arbitrary ones
            // in the filters below.
            string[] arrayResBar = Enum.GetNames(typeof(LinearResultType));
            string[] arrayResSurf = Enum.GetNames(typeof(SurfaceResultType));
            string[] arrayResNode = new string[]
            {
                "Force", "Moment", "Displacement", "Rotation"
            };
            // A Curve measurement named after one of these six components counts as a bar
            // reaction.
            string[] arrayResBarNode = new string[]
            {
                LinearResultType.ForceX.ToString(), LinearResultType.ForceY.ToString(), LinearResultType.ForceZ.ToString(),
                LinearResultType.MomentX.ToString(), LinearResultType.MomentY.ToString(), LinearResultType.MomentZ.ToString()
            };
            string[] arrayResSurfNode = new string[]
            {
                SurfaceResultType.ForceX.ToString(), SurfaceResultType.ForceY.ToString(), SurfaceResultType.ForceXY.ToString(),
                SurfaceResultType.MomentX.ToString(), SurfaceResultType.MomentY.ToString(), SurfaceResultType.MomentXY.ToString()
            };

            // Reactions - Nodes - Measurements
            List<MeasurementDescription> lm_ResNode = packageRemote.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Location && arrayResNode.Contains(m.Name)).ToList();

            // Reactions - Bars - Measurements
            List<MeasurementDescription> lm_ResBarNode = packageRemote.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Curve 
                && arrayResBarNode.Contains(m.Name)).ToList();

            // Reactions - Panels - Measurements
            List<MeasurementDescription> lm_ResSurfNode = packageRemote.Measurements.Where(m => m.HasResults && m.ResultType == MeasurementResultType.Surface 
                && arrayResSurfNode.Contains(m.Name)).ToList();

            // Bars - Measurements
            List<MeasurementDescription> lm_Bars = packageRemote.Measurements.Where(m => m.HasResults
                && (m.ResultType == MeasurementResultType.LocationOnCurve || m.ResultType == MeasurementResultType.Curve && m.Name == LinearResultType.BarReinf.ToString())).ToList();

            // Panels - Measurements
            List<MeasurementDescription> lm_Panels = packageRemote.Measurements.Where(m => m.HasResults
                && (m.ResultType == MeasurementResultType.LocationOnPanel || m.ResultType == MeasurementResultType.SurfOpening
                || (m.ResultType == MeasurementResultType.Surface && m.Name == SurfaceResultType.SurfReinf.ToString()))
                && arrayResSurf.Contains(m.Name)).ToList();

            // Arbitrary - Nodes - Measurements
            List<MeasurementDescription> lm_ObjNode = packageRemote.Measurements.Where(m => m.HasResults
                && m.ResultType == MeasurementResultType.Location && !arrayResNode.Contains(m.Name)).ToList();

            // Arbitrary - Bars - Measurements
            List<MeasurementDescription> lm_ObjBar = packageRemote.Measurements.Where(m => m.HasResults
                && m.ResultType == MeasurementResultType.LocationOnCurve && !arrayResBar.Contains(m.Name)).ToList();

            // Arbitrary - Panels - Measurements
            List<MeasurementDescription> lm_ObjSurf = packageRemote.Measurements.Where(m => m.HasResults
                && m.ResultType == MeasurementResultType.LocationOnPanel && !arrayResSurf.Contains(m.Name)).ToList();

            // Bars - Elements - Measurements
            List<MeasurementDescription> lm_ElemBars = packageRemote.Measurements.Where(m => m.HasResults
                && (m.ResultType == MeasurementResultType.LocationOnCurve || m.ResultType == MeasurementResultType.Curve && m.Name == LinearResultType.BarReinf.ToString())).ToList();

            // Panels - Elements - Measurements
            List<MeasurementDescription> lm_ElemPanels = packageRemote.Measurements.Where(m => m.HasResults
                && (m.ResultType == MeasurementResultType.LocationOnPanel || m.ResultType == MeasurementResultType.SurfOpening
                || (m.ResultType == MeasurementResultType.Surface && m.Name == SurfaceResultType.SurfReinf.ToString()))).ToList();

            // lm_ElemBars uses the same filter as lm_Bars, while lm_ElemPanels drops the name
            // check of lm_Panels. A LocationOnPanel measurement whose name is not a
            // SurfaceResultType member therefore lands in lm_ElemPanels and lm_ObjSurf but not in
            // lm_Panels. Its panels get elements, and its results go only through
            // SetHeaderResultsOtherSurface.
            List<string> lms_NameObjNode = new List<string>();
            foreach (MeasurementDescription m in lm_ObjNode)
                lms_NameObjNode.Add(m.Name);

            // These name lists keep package order and duplicates and are used only by GetTree at
            // the end.
            List<string> lms_NameObjBar = new List<string>();
            foreach (MeasurementDescription m in lm_ObjBar)
                lms_NameObjBar.Add(m.Name);

            List<string> lms_NameObjSurf = new List<string>();
            foreach (MeasurementDescription m in lm_ObjSurf)
                lms_NameObjSurf.Add(m.Name);

            if (b_ObjNode)
            {
                // Standard node reactions and arbitrary node measurements both go through
                // SetHeaderElementsReactions with the same false flag.
                if (lm_ResNode.Count > 0)
                    SetHeaderElementsReactions(false, packageRemote.Elements, revitDoc, lm_ResNode);

                if (lm_ResBarNode.Count > 0)
                    SetHeaderElementsReactionsBars(packageRemote.Elements, revitDoc, lm_ResBarNode);

                // Only the panel variant also receives the package type.
                if (lm_ResSurfNode.Count > 0)
                    SetHeaderElementsReactionsSurfaces(packageRemote.ResultsPackageTypes, packageRemote.Elements, revitDoc, lm_ResSurfNode);

                if (lm_ObjNode.Count > 0)
                    SetHeaderElementsReactions(false, packageRemote.Elements, revitDoc, lm_ObjNode);
            }

            if (b_ObjBar)
            {
                if (lm_ElemBars.Count > 0)
                    SetHeaderElementsBars(packageRemote.Elements, revitDoc, lm_ElemBars);
            }

            if (b_ObjSurf)
            {
                if (lm_ElemPanels.Count > 0)
                    SetHeaderElementsSurfaces(packageRemote.Elements, revitDoc, lm_ElemPanels);
            }

            #endregion
            
            // Result is keyed by the IdPhysical member, resolved the same way as the Element key.
            Result = new SdxDictionary<int, SdxResultInfo>(this, "s_res", GetMemberInfo((SdxResultInfo p) => p.IdPhysical).Name);

            #region SEPARATOR OF RESULTS FROM THE INPUT PACKAGE
            if (b_ObjNode)
            {
                // Node reactions use a dedicated method, while bar and panel reactions use the
                // generic SetHeaderResults.
                if (lm_ResNode.Count > 0)
                    SetHeaderResultsForNode(lm_ResNode, packageRemote);

                if (lm_ResBarNode.Count > 0)
                    SetHeaderResults(lm_ResBarNode, packageRemote);

                if (lm_ResSurfNode.Count > 0)
                    SetHeaderResults(lm_ResSurfNode, packageRemote);

                if (lm_ObjNode.Count > 0)
                    SetHeaderResultsOtherNode(lm_ObjNode, packageRemote);
            }

            if (b_ObjBar)
            {
                if (lm_Bars.Count > 0)
                    SetHeaderResults(lm_Bars, packageRemote);

                // lm_Bars admits every LocationOnCurve measurement, so an arbitrary bar
                // measurement reaches both SetHeaderResults above and SetHeaderResultsOtherBar.
                if (lm_ObjBar.Count > 0)
                    SetHeaderResultsOtherBar(lm_ObjBar, packageRemote);
            }

            if (b_ObjSurf)
            {
                if (lm_Panels.Count > 0)
                    SetHeaderResults(lm_Panels, packageRemote);

                if (lm_ObjSurf.Count > 0)
                    SetHeaderResultsOtherSurface(lm_ObjSurf, packageRemote);
            }
            #endregion

            // Displacement results on bars decide first, and panels are checked only as a
            // fallback.
            bool b_Deform = true;
            if (b_ObjBar == false || !lm_Bars.Exists(m => m.Name == LinearResultType.DispX.ToString() 
                || m.Name == LinearResultType.DispY.ToString() || m.Name == LinearResultType.DispZ.ToString()))
            {
                // Trace: bars carrying DispZ keep true without looking at panels. With no bar
                // displacements, a panel DispX yields true. With neither, or with no bar and no
                // panel measurements, the result is false.
                b_Deform = b_ObjSurf && lm_Panels.Exists(m => m.Name == SurfaceResultType.DispX.ToString()
                || m.Name == SurfaceResultType.DispY.ToString() || m.Name == SurfaceResultType.DispZ.ToString());
            }
            if (b_Deform)
            {
                SetHeaderResultsForDeformations(packageRemote);
            }

            // Measure is keyed by the Measure member.
            Measure = new SdxDictionary<int, SdxMeasureUnits>(this, "s_unit", GetMemberInfo((SdxMeasureUnits p) => p.Measure).Name);            
            // The parameterless overload runs first, then one call per nonempty arbitrary group,
            // each given the location type of that group.
            SetHeaderMeasures();

            #region RESULTS BAR AND SURF LOCATION DIRECTIONS
            if (lm_ObjNode.Count > 0)
            {
                SetHeaderMeasures(revitDoc, lm_ObjNode, MeasurementResultType.Location);
            }
            if (lm_ObjBar.Count > 0)
            {
                SetHeaderMeasures(revitDoc, lm_ObjBar, MeasurementResultType.LocationOnCurve);
            }
            if (lm_ObjSurf.Count > 0)
            {
                SetHeaderMeasures(revitDoc, lm_ObjSurf, MeasurementResultType.LocationOnPanel);
            }
            #endregion

            #region TREES AND THEIR GROUPS
            // Each entry maps a group to its measures, and each measure to its physical
            // quantities.
            List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>> treeValue = new List<KeyValuePair<SdxData.EGroup, List<KeyValuePair<SdxData.EMeasure, List<SdxData.EPhysical>>>>>();

            switch (packageRemote.ResultsPackageTypes)
            {
                case ResultsPackageTypes.StaticAnalysis:
                    GetTreeForStaticAnalysis(treeValue, packageRemote.Measurements);
                    break;
                // This case matches only a value equal to exactly that combination. SRR on its own
                // matches no case.
                case ResultsPackageTypes.SRR | ResultsPackageTypes.RCTOWALL:
                case ResultsPackageTypes.RCTOWALL:
                    GetTreeForReinforcement(lm_Bars, lm_Panels, treeValue);
                    break;
                // Package types with no case add no predefined groups, but the arbitrary step
                // below still runs.
                case ResultsPackageTypes.LTDA:
                    GetTreeForLTDAnalysis(treeValue, packageRemote.Measurements);
                    break;
            }

            // Arbitrary groups are appended after the package-specific ones, so they follow them
            // in treeValue.
            GetTreeForArbitraryResults(lm_ObjNode, lm_ObjBar, lm_ObjSurf, treeValue);

            // GetTree gets the arbitrary names separately from the groups, along with this header
            // as owner.
            Tree = GetTree(lms_NameObjNode, lms_NameObjBar, lms_NameObjSurf, this, treeValue);
            #endregion
        }
    }
}
