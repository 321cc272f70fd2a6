#region @using

//
// ResultsExplorer.Explorer
// 2020_04_17
//
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

//
using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;
using ResultsExplorer.Properties;
using ResultsExplorer.Sdx;
//
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using static RevitHelpers;
//
using System.Windows.Forms;

#endregion

namespace ResultsExplorer.Explorer
{
    // 
    public partial class ResultsExplorerClass : AvfClient, IWin32Window, IDisposable
    {
        //▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬▬
        //▬ dialog ▌ from current
        protected virtual bool Dialog_SetResultsDataPhysical(DialogDataProject dataProject, DialogDataView dataView, Sdx.SdxHeader header, ElementId idLoadCase, out string error)
        {
            error = string.Empty;
            var id = NitrogenId.GetSelected(dataProject, dataView); id.LoadCase = idLoadCase;

            // Without a view or header there is nothing to fill, so the error is formatted with
            // the requested load case id and false is returned before any package lookup.
            if (dataView == null || header == null) { 
                error = String.Format(ResultsExplorer.Properties.Resources.PARSER_ERROR_LoadCaseNoData, id.LoadCase);
                return false; }

            try
            {

                // The view's UI state (checked result ids, expanded node ids, collapsed group ids)
                // is read before the tree is rebuilt below, so
                // Dialog_SetResultsDataPhysical_Result can reapply it to the new nodes.
                var idPhysicals = dataView.GetCheckedResultIds();
                var expandedNodeIds = dataView.GetExpandedNodeIds();
                var noExpandedGroupIds = dataView.GetNoExpandedGroup();

                // These defaults (plain load case, not a combination, readable) stay in force when
                // the header lists no load cases at all.
                bool isEnvelope = false;
                bool canComb = false;
                bool canRead = true;

                // The package is looked up by the analysis guid; when no package object comes
                // back, its descriptor serves as the source for the package type and the envelope
                // data.
                var remoteResultsAccess = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
                var ResultPackage = remoteResultsAccess.GetResultsPackage(id.AnalysisGuid);
                var packageDescriptor = remoteResultsAccess.GetResultsPackageDescriptor(id.AnalysisGuid);
                
                // packageType keeps the enum default when neither a package nor a descriptor is
                // found.
                var packageType = default(ResultsPackageTypes);
                if (header.LoadCase.Count>0)
                {
                    // Single throws if the requested load case is absent from the header or listed
                    // twice; the catch below turns that into the returned error text.
                    isEnvelope = header.LoadCase.Single(s => s.Id.Equals(idLoadCase)).IsEnvelope;
                    canComb = header.LoadCase.Single(s => s.Id.Equals(idLoadCase)).IsCombination;
                    if (ResultPackage == null)
                    {
                        if (packageDescriptor != null)
                        {
                            packageType = packageDescriptor.ResultsPackageTypes;

                        }
                    }
                    else
                    {
                        packageType = ResultPackage.ResultsPackageType;
                    }

                    // For packages other than Advanced and Coupled, a load case flagged empty is
                    // not read; for those two types canRead stays true whatever IsNotEmpty says.
                    if (packageType != ResultsPackageTypes.Advanced 
                        && packageType != ResultsPackageTypes.Coupled)
                        canRead = header.LoadCase.Single(s => s.Id.Equals(idLoadCase)).IsNotEmpty;
                }

                // An unreadable load case clears the current tree and still reports success, so
                // the dialog shows an empty tree instead of an error.
                if(!canRead)
                {
                    dataView.Result.Clear();
                    return true;
                }
                // The tree is rebuilt for this load case: AdvancedCombination packages pass the
                // combination flag, every other type passes the envelope flag. Its error text
                // flows out through this method's out parameter.
                Dialog_SetResultsTreeForCurrLoad(packageType == ResultsPackageTypes.AdvancedCombination ? canComb : isEnvelope,
                    dataView, header, out error);

                // Envelope data is loaded into the header from the package when there is one, else
                // from the descriptor; with neither, nothing is loaded.
                if (isEnvelope)
                {
                    if (ResultPackage == null)
                    {
                        if (packageDescriptor != null)
                            header.SetDataForEnvelopes(packageDescriptor, RevitDocument);
                    }
                    else
                        header.SetDataForEnvelopes(ResultPackage, RevitDocument);
                }

                // Each project measure range is reset to inverted extremes (Max = double.MinValue,
                // Min = double.MaxValue) so the first Math.Max/Math.Min in the per-node pass
                // replaces them; a measure with no extremes for this load case keeps these
                // sentinels.
                if (dataView.Result != null) 
                {
                    foreach (int measure in Project_Header.Measure.Keys)
                    {
                        Project_Header.Measure[measure].MaxValue = double.MinValue;
                        Project_Header.Measure[measure].MinValue = double.MaxValue;
                    }

                    // Values, check and expansion state are filled for a subtree before its file
                    // names are assigned.
                    foreach (DialogGridTreeResult child in dataView.Result)
                    {
                        Dialog_SetResultsDataPhysical_Result(child, dataProject, 
                            header, id, noExpandedGroupIds, 
                            idPhysicals, expandedNodeIds);
                        Dialog_SetResultsDataPhysical_LocalStatus(child, id);
                    }
                    // Header and Structure nodes sit outside Result and get their file names
                    // separately; the callee returns at once for null or non-result nodes.
                    Dialog_SetResultsDataPhysical_LocalStatus(dataView.Header, id);
                    Dialog_SetResultsDataPhysical_LocalStatus(dataView.Structure, id);

                    
                }

                 
            }
            catch (Exception ex) { error = ex.Message; return false; }

            return true;
        }
        /// <summary>
        /// Recursively gives available physical result nodes the file name for the current load
        /// case; an unavailable node is skipped together with its whole subtree.
        /// </summary>
        protected virtual void Dialog_SetResultsDataPhysical_LocalStatus(DialogGridTreeFile file, NitrogenId id)
        {
            if (file == null) return;

            // Nodes that are not DialogGridTreeResult are left untouched.
            var res = file as DialogGridTreeResult;

            if (res != null && res.IsAvailable)
            {
                // Only ids that are defined members of EPhysical get a name; the offset ids built
                // for "other" results in Dialog_SetResultsTree are checked the same way.
                if (res.IsPhysical
                    && Enum.IsDefined(typeof(SdxData.EPhysical), res.IdPhysical))
                {
                    file.FileName = Sdx.SdxData.GetResultFileName(id.LoadCase.ToString(), res.IdPhysical);
                }

                if (res.IsParent)
                {
                    foreach (DialogGridTreeResult child in res.Children)
                    {
                        Dialog_SetResultsDataPhysical_LocalStatus(child, id);
                    }
                }
            }
        }
        /// <summary>
        /// Recursive pass over one node and its subtree: restores check and expansion state, copies
        /// this load case's extremes, widens the project range for the node's measure, fills a unit
        /// if needed and validates the style.
        /// </summary>
        protected virtual void Dialog_SetResultsDataPhysical_Result(DialogGridTreeResult result, DialogDataProject dataProject,
            Sdx.SdxHeader header, NitrogenId id,
            List<int> isNoExpandedGroup, List<int> idCheckedResults,
            List<int> isExpandedNode)
        {
           
            // An unavailable node is skipped along with all its children.
            if (result == null || !result.IsAvailable) return;

            if (result.IsPhysical) 
            {
                var physical = (SdxData.EPhysical)result.IdPhysical;
                var resId = result.IdPhysical;

                // The check state is only ever set to true here; nodes not in the list keep
                // whatever IsChecked they already had.
                if (idCheckedResults.Count > 0)
                {
                    if (idCheckedResults.Contains(result.IdPhysical)) result.IsChecked = true;
                }

                // Extremes are stored per load case; when this one has none, the node's min and
                // max stay unset and IsSetMinAndMaxValue is not raised. Example: after the reset a
                // measure's project Max is double.MinValue, a node with Max 12.5 raises it to
                // 12.5, and a later node with Max 8 leaves it at 12.5.
                if (header.Result[resId].LoadCaseExtremes.Keys.Contains(id.LoadCase))
                {
                    result.MaxValue = header.Result[resId].LoadCaseExtremes[id.LoadCase].Max;
                    result.MinValue = header.Result[resId].LoadCaseExtremes[id.LoadCase].MinValue;
                    result.IsSetMinAndMaxValue = true;
                    var resHeader = header.Result[resId];
                    Project_Header.Measure[resHeader.MeasureType].MaxValue = Math.Max(
                        Project_Header.Measure[resHeader.MeasureType].MaxValue, result.MaxValue);
                    Project_Header.Measure[resHeader.MeasureType].MinValue = Math.Min(
                        Project_Header.Measure[resHeader.MeasureType].MinValue, result.MinValue);
                }

                // A unit is filled when none is set or when the current one is a default-unit
                // placeholder. The analysis's unit list is preferred, whose first entry is the
                // formatted document default when Dialog_SetResultsDataUnits found one; failing
                // that, the first entry of the static SdxData.Units table for the measure.
                if (String.IsNullOrEmpty(result.Unit) || Dialog_IsDefaultUnit (result.Unit))
                {
                    if (Enum.IsDefined(typeof(SdxData.EMeasure), result.IdMeasure))
                    {
                        var measure = result.IdMeasure;
                        Dictionary<int, List<KeyValuePair<string, double>>> dictData;
                        List<KeyValuePair<string, double>> listData;
                        if (dataProject.DataUnits.TryGetValue(id.AnalysisGuid, out dictData)
                            && dictData.TryGetValue(measure, out listData)
                            && !listData.IsNullOrEmpty())
                        {
                            result.Unit = listData[0].Key;
                            result.UnitMultiplier = listData[0].Value;
                        }
                        else
                        {
                        // The first key of the static table is taken in the dictionary's
                        // enumeration order, and its multiplier is read back by that key.
                        result.Unit = SdxData.Units[measure].Keys.ElementAt(0);
                        result.UnitMultiplier = SdxData.Units[measure][result.Unit];
                        }
                    }
                }
               
                
                // Style validation can throw when no styles exist for the node's visualization;
                // that exception reaches the try in Dialog_SetResultsDataPhysical and becomes its
                // error text.
                Dialog_SetResultsDataPhysical_DefaultStyleForResult(dataProject, result);
              
            }

            // Nodes whose measure is I_UT_NULL and whose group is in the collapsed list are
            // collapsed; nodes whose measure id is in the expanded list are expanded. The expand
            // check runs second, so a node matching both ends expanded.
            if (result.IsParent)
            {
                if (isNoExpandedGroup.Count > 0)
                {
                    if (result.IdMeasure == (int)SdxData.EMeasure.I_UT_NULL
                        && isNoExpandedGroup.Contains(result.IdGroup))
                        result.IsExpanded = false;
                } 

                if (isExpandedNode.Count > 0)
                {
                    if (isExpandedNode.Contains(result.IdMeasure))
                        result.IsExpanded = true;
                }

                // The same lists and load case id are passed down, so every level applies the same
                // saved state.
                foreach (var child in result.Children)
                {
                    Dialog_SetResultsDataPhysical_Result(child, dataProject, 
                        header, id, isNoExpandedGroup, idCheckedResults, isExpandedNode);
                }
            }
            
        }

        /// <summary>
        /// The document's diagram length, text note types, defined styles and default styles are
        /// loaded in that order before they are read below.
        /// </summary>
        protected virtual bool Dialog_SetResultsDataStyle (DialogDataProject dataProject)
        {
            SetMaxDiagramLength(RevitDocument);
            SetTextNoteTypes(RevitDocument);
            GetDefinedStyles(RevitDocument);
            SetDefaultStyles(RevitDocument);

            dataProject.MaxDiagramLenght = MaxDiagramLength;
            var styles = GetDefinedStylesByVisualization(RevitDocument);
            // Enum keys are stored as int because nodes look styles up by their int
            // IdVisualization; the method reports false when no visualization has any style.
            dataProject.DataStyle = new Dictionary<int, List<string>>(styles.Count);
            foreach (EVisualization key1 in styles.Keys)
                dataProject.DataStyle.Add((int)key1, styles[key1]);

            return !dataProject.DataStyle.IsNullOrEmpty();
        }

        /// <summary>
        /// Caches, per analysis, each load case's display name and its source kind; the two maps
        /// are built once and then reused.
        /// </summary>
        protected virtual bool Dialog_SetResultsDataLoadCase(DialogDataProject dataProject, Sdx.SdxHeader header, Guid idAnalysis, out string error)
        {
            error = string.Empty;
            if (idAnalysis.IsNullOrEmpty())
            {
                error = ResultsExplorer.Properties.Resources.PARSER_ERROR_AnalyseIdNullOrEmpty;
                return false;
            }

           

            // Both project maps are created on first use so the lookups below never hit null.
            if (dataProject.DataLoadCase == null)
            {
                dataProject.DataLoadCase = new Dictionary<Guid, Dictionary<ElementId, string>>();
            }

            if (dataProject.DataEnvelope == null)
            {
                dataProject.DataEnvelope = new Dictionary<Guid, Dictionary<ElementId, int>>();
            }

            // If either map lacks this analysis, both are rebuilt and assigned by indexer, so an
            // existing entry in the other map is overwritten instead of throwing.
            if (!dataProject.DataLoadCase.ContainsKey(idAnalysis)
                || !dataProject.DataEnvelope.ContainsKey(idAnalysis))
            {
                Dictionary<ElementId, string> dict = new Dictionary<ElementId, string>(header.LoadCase.Count);
                Dictionary<ElementId, int> dict1 = new Dictionary<ElementId, int>(header.LoadCase.Count);
                int index = 0;
                for (int count = header.LoadCase.Count; index < count; ++index)
                {
                    SdxLoadCase sdxLoadCase = header.LoadCase[index];
                    // Envelope names go through GetFriendlyName; other names are kept as given.
                    // Add throws on a duplicate load case id in the header.
                    string str = sdxLoadCase.IsEnvelope ? GetFriendlyName(sdxLoadCase.Name) : sdxLoadCase.Name;
                    dict.Add(sdxLoadCase.Id, str);
                    if (sdxLoadCase.IsEnvelope)
                    {
                        // Envelopes are tagged with the OEV source, every other load case with
                        // STADYN.
                        dict1.Add(sdxLoadCase.Id, (int)ESource.I_LC_SOURCE_OEV);
                    }
                    else
                        dict1.Add(sdxLoadCase.Id, (int)ESource.I_LC_SOURCE_STADYN);
                }
                dataProject.DataLoadCase[idAnalysis] = dict;
                dataProject.DataEnvelope[idAnalysis] = dict1;
            }
            return true;
        }



        /// <summary>
        /// Builds, once per analysis, a unit list for each header measure id: for ids below
        /// I_UT_OTHER_BAR an optional formatted document default first, then every unit of the
        /// header measure as (name, multiplier).
        /// </summary>
        protected virtual bool Dialog_SetResultsDataUnits (DialogDataProject dataProject, Sdx.SdxHeader header, Guid idAnalysis, out string error)
        {
            error = string.Empty;
            if (idAnalysis.IsNullOrEmpty())
            {
                error = ResultsExplorer.Properties.Resources.PARSER_ERROR_AnalyseIdNullOrEmpty;
                return false;
            }

            if (dataProject.DataUnits == null)
            {
                dataProject.DataUnits = new Dictionary<Guid, Dictionary<int, List<KeyValuePair<string, double>>>>();
            }

            if (!dataProject.DataUnits.ContainsKey(idAnalysis))
            {
                var tempDict = new Dictionary<int, List<KeyValuePair<string, double>>>(header.Measure.Count);

                foreach (int strKey in header.Measure.Keys)
                {
                    var item = header.Measure[strKey];
                    var list = new List<KeyValuePair<string, double>>();
                    // Measure ids at or above I_UT_OTHER_BAR get only the header's own units, with
                    // no default entry.
                    if (strKey < (int)SdxData.EMeasure.I_UT_OTHER_BAR)
                    {
                        list = new List<KeyValuePair<string, double>>(item.Count + 1);
                        string key; double value;
                        SdxData.EMeasure nameId = SdxData.EMeasure.I_UT_NULL;
                        if (strKey < (int)SdxData.EMeasure.I_UT_OTHER_BAR)
                            nameId = (SdxData.EMeasure)strKey;
                        else
                            nameId = SdxData.EMeasure.I_UT_OTHER_BAR;
                        var ut = item.MeasureUnitType;
                        var dut = item.DisplayUnitType;
                        // The document unit is resolved from the measure's enum name and the
                        // header's unit type; the default entry is added only when its key also
                        // exists in SdxData.Units, and it carries the table's multiplier.
                        if (RevitHelpers.Units.GetUnitExternal(RevitDocument, RevitHelpers.Units.GetUnitType(nameId.ToString(), ut), out key, out value))
                        {
                            var id = (int)nameId;
                            if (strKey < (int)SdxData.EMeasure.I_UT_OTHER_BAR)
                            {
                                if (SdxData.Units[id].ContainsKey(key))
                                {
                                    // The key is wrapped in the default-unit format so
                                    // Dialog_IsDefaultUnit can later tell it apart from ordinary
                                    // unit names.
                                    list.Add(new KeyValuePair<string, double>(Dialog_GetDefaultUnitFormatted(key), SdxData.Units[id][key]));
                                }
                            }
                        }
                    }
                    else list = new List<KeyValuePair<string, double>>(item.Count);

                    // Header units are appended after the default, so index 0 holds the default
                    // whenever one was found; the unit readers take listData[0] on that basis.
                    foreach (var key in item.Keys)
                    {
                        list.Add(new KeyValuePair<string, double>(item[key].Name, item[key].Multiplier));
                    }

                    tempDict.Add(strKey, list);
                }

                // Add cannot collide here because of the ContainsKey guard above.
                dataProject.DataUnits.Add(idAnalysis, tempDict);
            }

            return true;
        }

        /// <summary>
        /// A default-unit entry is recognised by its first character alone, matched against the
        /// first character of the format string, so that format must begin with a fixed character
        /// rather than the placeholder.
        /// </summary>
        protected virtual bool Dialog_IsDefaultUnit(string unit)
        {
            return !String.IsNullOrEmpty(unit) && unit[0] == Resources.COMBO_FORMAT_DefaultUnit[0];
        }
        protected virtual string Dialog_GetDefaultUnitFormatted (string unit)
        {
            return string.Format(Resources.COMBO_FORMAT_DefaultUnit, unit);
        }
        /// <summary>
        /// Refreshes the default entry at index 0 of each measure list for one analysis, reading
        /// and filling a cache of defaults keyed by measure id.
        /// </summary>
        protected virtual void Dialog_SetResultsDataUnits_DefaultUnits(DialogDataProject dataProject, 
            Guid idAnalysis, Dictionary<int, KeyValuePair<string, double>> currentDefaultUnits)
        {
            // With no cache passed in, a local one is used and its contents are not returned to
            // the caller.
            if (currentDefaultUnits==null)
            {
                currentDefaultUnits = new Dictionary<int, KeyValuePair<string, double>>();
            }
            Dictionary<int, List<KeyValuePair<string, double>>> dictData;
            if (dataProject.DataUnits.TryGetValue(idAnalysis, out dictData))
            {
                foreach (var measureID in dictData.Keys)
                {
                    // Each measure's default is resolved once and then reused; measures outside
                    // EMeasure, with no resolvable document unit, or whose key is missing from
                    // SdxData.Units are skipped and keep their lists unchanged.
                    if (!currentDefaultUnits.ContainsKey(measureID)) //need set new default unit
                    {
                        string defaultUnitKey; double defaultUnitValue;
                        if (Enum.IsDefined(typeof(SdxData.EMeasure), measureID)
                            && RevitHelpers.Units.GetUnitExternal(RevitDocument, RevitHelpers.Units.GetUnitType(((SdxData.EMeasure)measureID).ToString(), UnitType.UT_Undefined), 
                            out defaultUnitKey, out defaultUnitValue)
                            && SdxData.Units[measureID].ContainsKey(defaultUnitKey))
                        {
                            var unitApiValue = SdxData.Units[measureID][defaultUnitKey];
                            currentDefaultUnits.Add(measureID,
                                        new KeyValuePair<string, double>(
                                            Dialog_GetDefaultUnitFormatted( defaultUnitKey), unitApiValue));
                        }
                        else continue;
                    }
                    // Entry 0 is replaced only when it is already a default-unit entry, so lists
                    // that start with a header unit (ids at or above I_UT_OTHER_BAR, or no default
                    // found when built) keep their order.
                    if (!dictData[measureID].IsNullOrEmpty() && Dialog_IsDefaultUnit(dictData[measureID][0].Key))
                        dictData[measureID][0] = currentDefaultUnits[measureID];
                }
            }
        }
        /// <summary>
        /// One cache is shared across all analyses, so a measure gets the same default entry in
        /// every analysis.
        /// </summary>
        protected virtual void Dialog_SetResultsDataUnits_DefaultUnits(DialogDataProject dataProject)
        {
            Dictionary<int, KeyValuePair<string,double>> currentDefaultUnits = 
                new Dictionary<int, KeyValuePair<string, double>>();
            // Only the inner lists are changed during this loop, never the outer dictionary, so
            // enumerating its keys stays valid.
            foreach (Guid idAnalysis in dataProject.DataUnits.Keys)
            {
                Dialog_SetResultsDataUnits_DefaultUnits(dataProject, idAnalysis, currentDefaultUnits);
            }
            
        }


        /// <summary>
        /// Reapplies units to every node of the current view after the defaults may have changed.
        /// </summary>
        protected virtual void Dialog_SetResultsDataPhysical_DefaultUnits (DialogDataProject dataProject, DialogDataView dataView)
        {
            foreach (var item in dataView.Result)
            {
                Dialog_SetResultsDataPhysical_DefaultUnitForResult(dataProject, dataView, item);
            }
        }
        /// <summary>
        /// Only nodes holding a default-unit placeholder are updated, so units picked by the user
        /// are kept; the source is the first entry of the view's selected analysis list, else the
        /// first entry of the static table.
        /// </summary>
        protected virtual void Dialog_SetResultsDataPhysical_DefaultUnitForResult (DialogDataProject dataProject, 
            DialogDataView dataView, DialogGridTreeResult result)
        {
            if (result == null) return;

            if (result.IsPhysical)
            {
                if (Dialog_IsDefaultUnit(result.Unit))
                {
                    Dictionary<int, List<KeyValuePair<string, double>>> dictData;
                    List<KeyValuePair<string, double>> listData;

                    // Units come from the view's selected analysis here, while the build pass uses
                    // the analysis of the selected id.
                    if (dataProject.DataUnits.TryGetValue(dataView.SelectedAnalysisId, out dictData)
                        && dictData.TryGetValue(result.IdMeasure, out listData)
                        && !listData.IsNullOrEmpty())
                    {
                        var unitData = listData[0];

                        result.Unit = unitData.Key;
                        result.UnitMultiplier = unitData.Value;
                    }
                    else if (Enum.IsDefined(typeof(SdxData.EMeasure), result.IdMeasure))
                    {
                        var measure = result.IdMeasure;
                        result.Unit = SdxData.Units[measure].Keys.ElementAt(0);
                        result.UnitMultiplier = SdxData.Units[measure][result.Unit];
                    }
                }
            }

            if (result.IsParent)
            {
                foreach (var child in result.Children)
                {
                    Dialog_SetResultsDataPhysical_DefaultUnitForResult(dataProject, dataView, child);
                }
            }
        }

        /// <summary>
        /// Revalidates the style of every node in the current view's tree.
        /// </summary>
        protected virtual void Dialog_SetResultsDataPhysical_DefaultStyle(DialogDataProject dataProject, DialogDataView dataView)
        {
            foreach (var item in dataView.Result)
            {
                Dialog_SetResultsDataPhysical_DefaultStyleForResult(dataProject, item);
            }
        }
        /// <summary>
        /// Keeps each physical node's style within the styles defined for its visualization: the
        /// current one if listed, else the computed default from GetStyle, else the first defined
        /// style.
        /// </summary>
        protected virtual void Dialog_SetResultsDataPhysical_DefaultStyleForResult(DialogDataProject dataProject, DialogGridTreeResult result)
        {
            if (result == null) return;

            if (result.IsPhysical)
            {
                if (!dataProject.DataStyle.ContainsKey(result.IdVisualization)
                    || dataProject.DataStyle[result.IdVisualization].IsNullOrEmpty())
                {
                    // A visualization with no defined styles stops the whole pass with an
                    // exception; Dialog_SetResultsDataPhysical catches it and returns it as error
                    // text.
                    throw new Exception(Resources.Dialog_NoStyles);
                }

                if (!dataProject.DataStyle[result.IdVisualization].Contains(result.Style))
                {
                    result.Style = GetStyle(result.IdVisualization, result.IdMeasure,false);
                    if (!dataProject.DataStyle[result.IdVisualization].Contains(result.Style))
                    {
                        result.Style = dataProject.DataStyle[result.IdVisualization][0];
                    }
                }
            }

            if (result.IsParent)
            {
                foreach (var child in result.Children)
                {
                    Dialog_SetResultsDataPhysical_DefaultStyleForResult(dataProject, child);
                }
            }
        }

        /// <summary>
        /// Builds the result tree from the header's group tree: one top node per group, shaped by
        /// the group kind, each physical leaf given its visualization and default style.
        /// </summary>
        protected virtual bool Dialog_SetResultsTree(DialogDataView dataView, Sdx.SdxHeader header, out string error)
        {
            error = string.Empty;
            if (dataView==null || header==null || !header.IsValid())
            {
                error = ResultsExplorer.Properties.Resources.Info_CanNotReadHeader;
                return false;
            }


            // Any previous tree is replaced; capacity equals the group count.
            dataView.Result = new List<DialogGridTreeResult>(header.Tree.Count);
            for (int i = 0; i < header.Tree.Count; i++)
            {
                SdxTreeGroup o = header.Tree[i];
                DialogGridTreeResult item = new DialogGridTreeResult(GetFriendlyName(o.Group.ToString()), new DialogGridTreeResult[] { });
                switch (o.Group)
                {
                    // These groups are built flat: physical leaves sit directly under the group
                    // node and the measure level is dropped.
                    case SdxData.EGroup.I_VG_LTD_BAR:
                    case SdxData.EGroup.I_VG_LTD_SURF:
                    case SdxData.EGroup.I_VG_LTD_LIVE_LOAD_REDUCTION:
                    case SdxData.EGroup.I_VG_LTD_REACTIONS:
                        {
                            item.Children = new List<DialogGridTreeResult>(o.Count);
                            for (int j = 0; j < o.Count; j++)
                            {
                                SdxTreeMeasure o1 = o[j];

                                foreach (SdxTreePhysical o2 in o1)
                                {
                                    SdxData.EPhysical physical = o2.Physical;
                                    string str = GetFriendlyName(physical.ToString());
                                    DialogGridTreeResult gridViewModel = new DialogGridTreeResult(str, new DialogGridTreeResult[] { });
                                    gridViewModel.IdPhysical = (int)o2.Physical;
                                    gridViewModel.IsPhysical = true;
                                    gridViewModel.IdMeasure = (int)o1.Measure;
                                    gridViewModel.ScaleFactor = 1.0;
                                    // The visualization follows from the physical id, and the
                                    // style is the default for that visualization and measure.
                                    gridViewModel.IdVisualization = (int)GetVisualization(gridViewModel.IdPhysical);
                                    gridViewModel.Style = GetStyle(gridViewModel.IdVisualization, gridViewModel.IdMeasure,false);
                                    item.Children.Add(gridViewModel);
                                }
                            }

                            break;
                        }
                    // The deformation group node is itself a single translation leaf with no
                    // children; its measure id is set from the physical value.
                    case SdxData.EGroup.I_VG_RESULT_DEFORMATION:
                        {
                            item.IdPhysical = (int)SdxData.EPhysical.I_RES_DEFORM_TRANSLATION;
                            item.IsPhysical = true;
                            item.IdMeasure = (int)SdxData.EPhysical.I_RES_DEFORM_TRANSLATION;
                            item.ScaleFactor =  o.Group == SdxData.EGroup.I_VG_RESULT_SURFACE ? -1.0 : 1.0;
                            item.IdVisualization = (int)GetVisualization(item.IdPhysical);
                            item.Style = GetStyle(item.IdVisualization, item.IdMeasure,false);
                            break;
                        }

                    // Remaining groups get three levels (group, measure, physical), with measure
                    // nodes starting collapsed; the surface and other groups are flagged as
                    // excluding their parent.
                    case SdxData.EGroup.I_VG_OTHER:
                    default:
                        {
                            item.Children = new List<DialogGridTreeResult>(o.Count);
                            item.IsExcludingParent = (o.Group == SdxData.EGroup.I_VG_RESULT_SURFACE || o.Group == SdxData.EGroup.I_VG_OTHER);
                            for (int j = 0; j < o.Count; j++)
                            {
                                SdxTreeMeasure o1 = o[j];
                                DialogGridTreeResult item1 = new DialogGridTreeResult(GetFriendlyName(o1.Measure.ToString()), new DialogGridTreeResult[] { });
                                    item1.Children = new List<DialogGridTreeResult>(o1.Count);
                                item1.IsExpanded = false;
                                    // Counters reset for each measure node. The physical counter
                                    // is shared by all four "other" kinds, each measure counter by
                                    // one kind. Example: two OTHER_BAR then one OTHER_SURF give
                                    // physical ids bar+0, bar+1, surf+2 and measure ids m+0, m+1,
                                    // m+0.
                                    var otherPhysicalIndex = -1;
                                    var otherNodeMeasureIndex = -1;
                                    var otherBarMeasureIndex = -1;
                                    var otherSurfaceMeasureIndex = -1;
                                    var otherScalarMeasureIndex = -1;
                                    foreach (SdxTreePhysical o2 in o1)
                                {
                                    DialogGridTreeResult item2 = null;

                                    switch (o2.Physical)
                                    {
                                        case SdxData.EPhysical.I_RES_OTHER_NODE:
                                        case SdxData.EPhysical.I_RES_OTHER_BAR:
                                        case SdxData.EPhysical.I_RES_OTHER_SURF:
                                        case SdxData.EPhysical.I_RES_OTHER_SCALAR:
                                                {
                                                    // "Other" results keep the name from the data
                                                    // instead of a friendly name built from the enum.
                                                    item2 = new DialogGridTreeResult(o2.PhysicalName, new DialogGridTreeResult[] { });
                                                    
                                                    item2.PhysicalName = o2.PhysicalName;
                                                    item2.IdPhysical = (int)o2.Physical + (++otherPhysicalIndex);
                                                    if (o2.Physical == SdxData.EPhysical.I_RES_OTHER_BAR)
                                                        item2.IdMeasure = (int)o1.Measure + (++otherBarMeasureIndex);
                                                    else if (o2.Physical == SdxData.EPhysical.I_RES_OTHER_SURF)
                                                        item2.IdMeasure = (int)o1.Measure + (++otherSurfaceMeasureIndex);
                                                    else if (o2.Physical == SdxData.EPhysical.I_RES_OTHER_NODE)
                                                        item2.IdMeasure = (int)o1.Measure + (++otherNodeMeasureIndex);
                                                    else item2.IdMeasure = (int)o1.Measure + (++otherScalarMeasureIndex);

                                                    break;
                                                }
                                            default:
                                                {
                                                    SdxData.EPhysical physical = o2.Physical;
                                                    item2 = new DialogGridTreeResult(GetFriendlyName(physical.ToString()), new DialogGridTreeResult[] { });
                                                    item2.IdPhysical = (int)o2.Physical;
                                                    item2.IdMeasure = (int)o1.Measure;
                                                    break;
                                                }
                                        }

                                        item2.IsPhysical = true;
                                        // Physical results in the surface group get scale -1.0,
                                        // every other group 1.0.
                                        item2.ScaleFactor = (o.Group == SdxData.EGroup.I_VG_RESULT_SURFACE ? -1.0 : 1.0);
                                        item2.IdVisualization = (int)GetVisualization(item2.IdPhysical);
                                        // Ids below I_UT_OTHER_BAR take the default style of their
                                        // own measure; ids in the bar, surface, vector and
                                        // remaining ranges use REBAR_DIAMETER, MESH_CODE,
                                        // REBAR_NUMBER and REBAR_SPACING respectively to pick a
                                        // style.
                                        if (item2.IdMeasure < (int)SdxData.EMeasure.I_UT_OTHER_BAR)
                                        {
                                            item2.Style = GetStyle(item2.IdVisualization, item2.IdMeasure,false);
                                        }
                                        else
                                        {
                                            if (item2.IdMeasure >= (int)SdxData.EMeasure.I_UT_OTHER_BAR && item2.IdMeasure < (int)SdxData.EMeasure.I_UT_OTHER_SURFACE)
                                                item2.Style = GetStyle(item2.IdVisualization, (int)SdxData.EMeasure.I_UT_REBAR_DIAMETER,false);
                                            else if (item2.IdMeasure >= (int)SdxData.EMeasure.I_UT_OTHER_SURFACE && item2.IdMeasure < (int)SdxData.EMeasure.I_UT_OTHER_VECTOR)
                                                item2.Style = GetStyle(item2.IdVisualization, (int)SdxData.EMeasure.I_UT_MESH_CODE,false);
                                            else if (item2.IdMeasure >= (int)SdxData.EMeasure.I_UT_OTHER_VECTOR && item2.IdMeasure < (int)SdxData.EMeasure.I_UT_OTHER_SCALAR)
                                                item2.Style = GetStyle(item2.IdVisualization, (int)SdxData.EMeasure.I_UT_REBAR_NUMBER,false);
                                            else
                                                item2.Style = GetStyle(item2.IdVisualization, (int)SdxData.EMeasure.I_UT_REBAR_SPACING,false);
                                        }
                                        item1.Children.Add(item2);
                                    }
                                    item.Children.Add(item1);
                                }
                                break;
                            }
                    }

                dataView.Result.Add(item);
            }

            // Once the inputs pass the checks above, the build always reports success.
            return true;
        }
    }
}
