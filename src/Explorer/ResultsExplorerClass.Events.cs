/*
 * Handles Revit application, notification and dialog events for the results explorer, builds the
 * result tree that the selection dialog shows, and runs Revit-modifying work inside a transaction
 * when an external event is raised. The static OnEvent_Revit_* handlers forward to the single
 * Instance when one exists, gated by the isHandledApplicationEvents and
 * isHandledNotificationEvents flags. When no instance exists, some of them update static caches
 * instead, under a lock. Dialog callbacks are attached to and detached from the form as one set,
 * and closing the form clears Instance and drops the Revit and results subscriptions. Internal
 * events are stored under syncInternalEvent in two priority queues or in single critical and
 * view-changed slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.UI.Events;

using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;

using Timer = System.Timers.Timer;
using ResultsExplorer.Forms;
using ResultsExplorer.Sdx;
using ResultsExplorer.Explorer;

namespace ResultsExplorer.Explorer
{
    public partial class ResultsExplorerClass : AvfClient, IWin32Window, IDisposable
    {
        /// <summary>
        /// A System.Timers timer, as the alias above selects, not the Windows Forms timer, so its
        /// Elapsed callback runs on a thread-pool thread rather than on the dialog's UI thread.
        /// </summary>
        private Timer QueueTimer { get; set; }

        /// <summary>
        /// Replaces dataView.Result with one node per header group, each holding measure and
        /// physical nodes that carry the ids, scale and style used to draw that result. Envelope or
        /// combination loads change the shape: deformation and live-load-reduction groups are
        /// dropped, and listed measures get MAX/MIN child leaves. On a null view, a null header or
        /// an invalid header, it returns false with a resource message and leaves dataView.Result
        /// untouched.
        /// </summary>
        protected virtual bool Dialog_SetResultsTreeForCurrLoad(bool isEnvelopeOrCombination, DialogDataView dataView, SdxHeader header, out string error)
        {
            error = string.Empty;
            if (dataView == null || header == null || !header.IsValid())
            {
                error = Properties.Resources.Info_CanNotReadHeader;
                return false;
            }

            // The capacity is only a hint, because skipped groups leave the list shorter than
            // header.Tree.Count.
            dataView.Result = new List<DialogGridTreeResult>(header.Tree.Count);

            for (int i = 0, I = header.Tree.Count; i < I; i++)
            {
                SdxTreeGroup group = header.Tree[i];

                // Because of this skip, the deformation case below is reached only for plain load
                // cases.
                if (group.Group == SdxData.EGroup.I_VG_RESULT_DEFORMATION && isEnvelopeOrCombination)
                    continue;

                DialogGridTreeResult groupResult = new DialogGridTreeResult(GetFriendlyName(group.Group.ToString()), Array.Empty<DialogGridTreeResult>());

                groupResult.IdGroup = (int)group.Group;

                // The LTD groups become flat lists of physical leaves with no measure level.
                // Deformation becomes a single selectable leaf. All other groups become a
                // three-level group → measure → physical tree.
                switch (group.Group)
                {
                    case SdxData.EGroup.I_VG_LTD_BAR:
                    case SdxData.EGroup.I_VG_LTD_SURF:
                    case SdxData.EGroup.I_VG_LTD_LIVE_LOAD_REDUCTION:
                    case SdxData.EGroup.I_VG_LTD_REACTIONS:

                        // This continue applies to the enclosing for loop, not to the switch, so
                        // the group node is thrown away and never added to dataView.Result.
                        if (group.Group == SdxData.EGroup.I_VG_LTD_LIVE_LOAD_REDUCTION && isEnvelopeOrCombination)
                            continue;

                        // group.Count is the number of measures, but the children added here are
                        // physicals gathered across every measure, so this value is only an
                        // initial capacity.
                        groupResult.Children = new List<DialogGridTreeResult>(group.Count);
                        for (int j = 0, J = group.Count; j < J; j++)
                        {
                            SdxTreeMeasure measure = group[j];
                            foreach (SdxTreePhysical physical in measure)
                            {
                                string strPhys = GetFriendlyName(physical.Physical.ToString());

                                DialogGridTreeResult physResult = new DialogGridTreeResult(strPhys, Array.Empty<DialogGridTreeResult>());

                                physResult.IdPhysical = (int)physical.Physical;

                                physResult.IsPhysical = true;
                                physResult.IdMeasure = (int)measure.Measure;
                                physResult.ScaleFactor = 1;

                                // The visualization kind is looked up from the physical id, and
                                // the style is then chosen from that visualization together with
                                // the measure. Any change to IdPhysical must therefore happen
                                // before these two lines.
                                physResult.IdVisualization = (int)GetVisualization(physResult.IdPhysical);
                                physResult.Style = GetStyle(physResult.IdVisualization, physResult.IdMeasure, false);

                                groupResult.Children.Add(physResult);
                            }
                        }

                        break;
                    case SdxData.EGroup.I_VG_RESULT_DEFORMATION:
                        // The group node itself is the leaf here: it selects the deformed node
                        // location, measured as a length, and it gets an empty, collapsed child
                        // list.
                        groupResult.IdPhysical = (int)SdxData.EPhysical.I_RES_NODE_DEFORMED_LOCATION;
                        groupResult.IsPhysical = true;
                        groupResult.IdMeasure = (int)SdxData.EMeasure.I_UT_LENGTH;
                        groupResult.ScaleFactor = group.Group == SdxData.EGroup.I_VG_RESULT_SURFACE ? -1 : 1;
                        groupResult.IdVisualization = (int)GetVisualization(groupResult.IdPhysical);
                        groupResult.Style = GetStyle(groupResult.IdVisualization, groupResult.IdMeasure, false);
                        groupResult.Children = new List<DialogGridTreeResult>();
                        groupResult.IsExpanded = false;
                        break;
                    // IsExcludingParent is set on the group node only for the surface result
                    // group. Further down, the same flag is set on measure nodes for the listed
                    // surface measures.
                    case SdxData.EGroup.I_VG_OTHER:
                    default:
                        groupResult.Children = new List<DialogGridTreeResult>(group.Count);
                        groupResult.IsExcludingParent = group.Group == SdxData.EGroup.I_VG_RESULT_SURFACE;

                        for (int j = 0, J = group.Count; j < J; j++)
                        {
                            SdxTreeMeasure measure = group[j];

                            // Add measure group
                            DialogGridTreeResult measureResult = new DialogGridTreeResult(GetFriendlyName(measure.Measure.ToString()), Array.Empty<DialogGridTreeResult>());

                            measureResult.Children = new List<DialogGridTreeResult>(measure.Count);

                            // Within the other and reinforcement groups, only the other-surface
                            // and reinforcement-area-surface measures are flagged. Every other
                            // measure node keeps the flag's default.
                            if (group.Group == SdxData.EGroup.I_VG_OTHER || group.Group == SdxData.EGroup.I_VG_RESULT_REINFORCEMENT)
                            {
                                if (measure.Measure == SdxData.EMeasure.I_UT_OTHER_SURFACE || measure.Measure == SdxData.EMeasure.I_UT_REINF_AREA_SURFACE)
                                {
                                    measureResult.IsExcludingParent = true;
                                }
                            }

                            measureResult.IsExpanded = false;
                            measureResult.IdMeasure = (int)measure.Measure;

                            // The counter is reset for each measure and pre-incremented, so the
                            // first "other" physical gets its base id plus 0 and the next gets
                            // plus 1. For example, three I_RES_OTHER_BAR entries get base, base+1
                            // and base+2. All four "other" kinds share this one counter.
                            int otherKey = -1;

                            foreach (SdxTreePhysical physical in measure)
                            {
                                DialogGridTreeResult physResult = null;
                                DialogGridTreeResult physMaxResult = null;
                                DialogGridTreeResult physMinResult = null;

                                switch (physical.Physical)
                                {
                                    case SdxData.EPhysical.I_RES_OTHER_NODE:
                                    case SdxData.EPhysical.I_RES_OTHER_BAR:
                                    case SdxData.EPhysical.I_RES_OTHER_SURF:
                                    case SdxData.EPhysical.I_RES_OTHER_SCALAR:
                                        // These entries are labelled with the name carried in the
                                        // data rather than a friendly name derived from the enum.
                                        physResult = new DialogGridTreeResult(physical.PhysicalName, Array.Empty<DialogGridTreeResult>());
                                        physResult.PhysicalName = physical.PhysicalName;

                                        // We should occupy the single Id for each entry.
                                        physResult.IdPhysical = (int)physical.Physical + (++otherKey);
                                        break;

                                    default:
                                        string strFriendlyName = GetFriendlyName(physical.Physical.ToString());
                                        physResult = new DialogGridTreeResult(strFriendlyName, Array.Empty<DialogGridTreeResult>());

                                        // The negated chain of != tests is true when the measure
                                        // is one of the listed force, moment, stress,
                                        // displacement, rotation or reaction measures. Surface
                                        // node displacement also qualifies. Only then, and only
                                        // for envelope or combination loads, does the node become
                                        // a parent of MAX and MIN leaves.
                                        if (isEnvelopeOrCombination &&
                                            (!(measure.Measure != SdxData.EMeasure.I_UT_FORCE &&
                                            measure.Measure != SdxData.EMeasure.I_UT_MOMENT &&
                                            measure.Measure != SdxData.EMeasure.I_UT_STRESS &&
                                            measure.Measure != SdxData.EMeasure.I_UT_DISPLACEMENT &&
                                            measure.Measure != SdxData.EMeasure.I_UT_ROTATION &&
                                            measure.Measure != SdxData.EMeasure.I_UT_LINEAR_FORCE &&
                                            measure.Measure != SdxData.EMeasure.I_UT_LINEAR_MOMENT &&
                                            measure.Measure != SdxData.EMeasure.I_UT_LINEAR_STRESS &&
                                            measure.Measure != SdxData.EMeasure.I_UT_REACTION_FORCE &&
                                            measure.Measure != SdxData.EMeasure.I_UT_REACTION_MOMENT &&
                                            measure.Measure != SdxData.EMeasure.I_UT_BAR_DISPLACEMENT) ||
                                            measure.Measure == SdxData.EMeasure.I_UT_SURFACE_NODE_DISPLACEMENT))
                                        {
                                            physResult.Children = new List<DialogGridTreeResult>();

                                            physMaxResult = new DialogGridTreeResult(Properties.Resources.String_MAX, Array.Empty<DialogGridTreeResult>());
                                            physMaxResult.IsPhysical = true;
                                            physMaxResult.IsEnvelope = true;
                                            // MAX and MIN take the base physical id plus 1 and
                                            // plus 2. For a physical value P, they get ids P+1 and
                                            // P+2 and both look up GetVisualization(P). When this
                                            // branch runs, physResult's own IdPhysical is not
                                            // assigned.
                                            physMaxResult.IdPhysical = (int)physical.Physical + 1;
                                            physMaxResult.IdMeasure = (int)measure.Measure;
                                            // The scale is -1 for the surface result group and 1
                                            // otherwise, matching the rule applied to plain leaves
                                            // below.
                                            physMaxResult.ScaleFactor = group.Group == SdxData.EGroup.I_VG_RESULT_SURFACE ? -1 : 1;
                                            physMaxResult.IdVisualization = (int)GetVisualization(physMaxResult.IdPhysical - 1); // Physical value is decremented by 1.
                                            physMaxResult.Style = GetStyle(physMaxResult.IdVisualization, physMaxResult.IdMeasure, false);
                                            physResult.Children.Add(physMaxResult);

                                            physMinResult = new DialogGridTreeResult(Properties.Resources.String_MIN, Array.Empty<DialogGridTreeResult>());
                                            physMinResult.IsPhysical = true;
                                            physMinResult.IsEnvelope = true;
                                            physMinResult.IdPhysical = (int)physical.Physical + 2;
                                            physMinResult.IdMeasure = (int)measure.Measure;
                                            physMinResult.ScaleFactor = group.Group == SdxData.EGroup.I_VG_RESULT_SURFACE ? -1 : 1;
                                            physMinResult.IdVisualization = (int)GetVisualization(physMinResult.IdPhysical - 2); // Physical value is decremented by 2.
                                            physMinResult.Style = GetStyle(physMinResult.IdVisualization, physMinResult.IdMeasure, false);
                                            physResult.Children.Add(physMinResult);
                                        }
                                        else
                                            physResult.IdPhysical = (int)physical.Physical;

                                        break;
                                }

                                // For plain load cases the physical node itself is the selectable
                                // leaf. In envelope or combination mode, the selection data set
                                // above lives on the MAX/MIN children instead.
                                if (!isEnvelopeOrCombination)
                                {
                                    physResult.IsPhysical = true;

                                    // The energy dissipation density result uses its own measure.
                                    if (physResult.IdPhysical == (int)SdxData.EPhysical.I_RES_DENSITY_ENERGY_DISSIP)
                                    {
                                        physResult.IdMeasure = (int)SdxData.EMeasureCivil.I_UT_DENSITY_ED;
                                    }
                                    else
                                        physResult.IdMeasure = (int)measure.Measure;

                                    physResult.ScaleFactor = group.Group == SdxData.EGroup.I_VG_RESULT_SURFACE ? -1 : 1;
                                    physResult.IdVisualization = (int)GetVisualization(physResult.IdPhysical);
                                    physResult.Style = GetStyle(physResult.IdVisualization, physResult.IdMeasure, false);
                                }

                                measureResult.Children.Add(physResult);
                            }

                            groupResult.Children.Add(measureResult);
                        }

                        break;
                }
                dataView.Result.Add(groupResult);
            }

            return true;
        }

        /// <summary>
        /// Runs the delegate on the form's UI thread through Control.Invoke, which blocks until the
        /// call finishes. It returns true only if the form is visible and the call completes. Any
        /// exception, whether from the invoke or thrown by the delegate itself, is swallowed and
        /// reported as false.
        /// </summary>
        private bool Dialog_TryToInvoke(Delegate method, params object[] args)
        {
            try
            {
                if (Dialog_IsVisible())
                {
                    // A call with no arguments uses the overload without an argument array, so
                    // parameterless delegates such as setters that take nothing are not handed an
                    // empty array.
                    if (args.IsNullOrEmpty())
                        Dialog_ResultsForm.Invoke(method);
                    else
                        Dialog_ResultsForm.Invoke(method, args);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        #region Event handling

        /// <summary>
        /// Application events are enabled only once the dialog has been shown and are disabled
        /// again when it closes, so documents opened while the dialog is absent or hidden are
        /// ignored here.
        /// </summary>
        internal static void OnEvent_Revit_DocumentOpened(object sender, Autodesk.Revit.DB.Events.DocumentOpenedEventArgs e)
        {
            if (Instance != null)
                if (Instance.isHandledApplicationEvents)
                    Instance.InternalEvent_OnOpenedDocument(null);
        }

        internal static void OnEvent_Revit_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            if (Instance != null)
            {
                if (Instance.isHandledApplicationEvents)
                {
                    // While the verification panel runs, isContinueVerification records whether
                    // the newly active view belongs to this explorer's document, compared by
                    // PathName. Switching to another document therefore turns it false.
                    if (Instance.isDialogVerificationPanelInRun)
                    {
                        Instance.isContinueVerification = e.Document.PathName.Equals(Instance.RevitDocument.PathName);
                    }

                    Instance.Dialog_OnChangedDocumentView(e.Document, e.CurrentActiveView);
                }
            }
        }

        /// <summary>
        /// Sign-out goes into the single critical slot rather than a queue, so it replaces any
        /// critical event that has not yet been taken.
        /// </summary>
        internal static void OnEvent_Revit_SignedOut()
        {
            if (Instance != null)
                if (Instance.isHandledNotificationEvents)
                    Instance.InternalEvent_SetCritical(new InternalEvent(HandleSignedOut, null));
        }

        internal static void OnEvent_Revit_ProjectUpdate(string idProject)
        {
            //Nothing done.
        }

        internal static void OnEvent_Revit_AnalysisSubmitted(string idProject, string idModel, string idAnalysis)
        {
            //Nothing done.
        }

        /// <summary>
        /// With no explorer instance, the static dialog data is updated directly under
        /// syncStaticEvent. With an instance, the update goes through the instance and only while
        /// notification events are handled.
        /// </summary>
        internal static void OnEvent_Revit_AnalysisCompleted(string idProject, string idModel, System.Guid idAnalysis, string idResult)
        {
            NitrogenId nitrogenId = new NitrogenId() { Project = idProject, Model = idModel, AnalysisGuid = idAnalysis, Result = idResult };

            if (Instance == null)
            {
                lock (syncStaticEvent)
                    Project_UpdateDialogData_AddAnalysis(nitrogenId);
            }
            else
                if (Instance.isHandledNotificationEvents)
                Instance.Project_UpdateDialogData_AddAnalysis_Handle(nitrogenId);
        }

        /// <summary>
        /// This follows the same split as analysis completion: a static update under the lock when
        /// there is no instance, and a handled instance update otherwise.
        /// </summary>
        internal static void OnEvent_Revit_AnalysisRemoved(Document doc, string idProject, string idModel, System.Guid idAnalysis)
        {
            NitrogenId nitrogenId = new NitrogenId() { Project = idProject, Model = idModel, AnalysisGuid = idAnalysis };

            if (Instance == null)
            {
                lock (syncStaticEvent)
                    Project_UpdateDialogData_RemoveAnalysis(nitrogenId);
            }
            else
            {
                if (Instance.isHandledNotificationEvents)
                    Instance.Project_UpdateDialogData_RemoveAnalysis_Handle(doc, nitrogenId);
            }
        }

        internal static void OnEvent_Revit_AnalysisChanged(System.Guid guid)
        {
            if (Instance != null)
                Instance.OnEvent_Handle_Revit_AnalysisChanged(guid);
        }

        /// <summary>
        /// The identifier is built even when no instance exists, but nothing is done with it in
        /// that case.
        /// </summary>
        internal static void OnEvent_Revit_AnalysisModified(string idProject, string idModel, System.Guid idAnalysis, string analysisName)
        {
            NitrogenId nitrogenId = new NitrogenId() { Project = idProject, Model = idModel, AnalysisGuid = idAnalysis, AnalysisName = analysisName};

            if (Instance == null)
            {
            }
            else
            {
                if (Instance.isHandledNotificationEvents)
                    Instance.Project_UpdateDialogData_ModifiedAnalysis_Handle(nitrogenId);
            }
        }

        internal static void OnEvent_Revit_ModelChanged(Document document)
        {
            if (Instance != null)
                Instance.OnEvent_Handle_Revit_ModelChanged(document);
        }

        /// <summary>
        /// With no instance, the new combinations are written into the cached project data keyed by
        /// document path. Each combination id is added with its element name to every analysis's
        /// load-case map.
        /// </summary>
        internal static void OnEvent_Revit_LoadsCombinationAdded(Document document, ICollection<ElementId> loads)
        {
            if (Instance != null)
                Instance.OnEvent_Dialog_LoadsCombinationAdded(document, loads);
            else
            {
                if (DataCacheProject != null)
                {
                    if (DataCacheProject.ContainsKey(document.PathName))
                    {
                        var dataProject = DataCacheProject[document.PathName];
                        foreach (var keyAnalysis in dataProject.DataLoadCase.Keys)
                        {
                            var tLoadCaseAnalysis = dataProject.DataLoadCase[keyAnalysis];
                            // contains Pseudo Analysis
                            if (tLoadCaseAnalysis.Count == 1 && tLoadCaseAnalysis.Keys.ElementAt(0).IntegerValue == -1)
                                continue;

                            foreach (var tIdLoadCase in loads)
                            {
                                var tLoad = document.GetElement(tIdLoadCase);
                                tLoadCaseAnalysis.Add(tIdLoadCase, tLoad.Name);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Each deleted id is removed from every analysis map, pseudo analyses included. The
        /// ContainsKey guard makes ids that are not present a no-op.
        /// </summary>
        internal static void OnEvent_Revit_LoadsCombinationDeleted(string pathName, ICollection<ElementId> loads)
        {
            if (Instance != null)
                Instance.OnEvent_Dialog_LoadsCombinationDeleted(loads);
            else
            {
                if (DataCacheProject != null)
                {
                    if (DataCacheProject.ContainsKey(pathName))
                    {
                        var dataProject = DataCacheProject[pathName];
                        foreach (var keyAnalysis in dataProject.DataLoadCase.Keys)
                        {
                            var tLoadCaseAnalysis = dataProject.DataLoadCase[keyAnalysis];
                            foreach (var tIdLoadCase in loads)
                                if (tLoadCaseAnalysis.ContainsKey(tIdLoadCase))
                                    tLoadCaseAnalysis.Remove(tIdLoadCase);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Saving under a new name can change PathName, so the view-change path is rerun with the
        /// document's active view to rebind the dialog.
        /// </summary>
        internal static void OnEvent_Revit_DocumentSavedAs(object sender, Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs e)
        {
            if (Instance != null)
                if (Instance.isHandledApplicationEvents)
                    Instance.Dialog_OnChangedDocumentView(e.Document, e.Document.ActiveView);
        }

        internal static void OnEvent_Revit_DocumentClosing(object sender, Autodesk.Revit.DB.Events.DocumentClosingEventArgs e)
        {
            if (Instance != null)
                if (Instance.isHandledApplicationEvents)
                    Instance.InternalEvent_Handle_OnClosingDocument(e.Document.PathName);
        }

        /// <summary>
        /// The closed-document work is queued with high priority and handled later, not run inside
        /// Revit's callback.
        /// </summary>
        internal static void OnEvent_Revit_DocumentClosed(object sender, Autodesk.Revit.DB.Events.DocumentClosedEventArgs e)
        {
            if (Instance != null)
                if (Instance.isHandledApplicationEvents)
                    Instance.InternalEvent_Enqueue(new InternalEvent(Instance.InternalEvent_Handle_OnClosedAllDocuments, null), true);
        }

        /// <summary>
        /// Help and Results Manager run only while the dialog callbacks are attached. Apply is
        /// called without that check.
        /// </summary>
        protected virtual void OnEvent_Dialog_HelpClicked(object sender, EventArgs e)
        {
            if (isHandledDialogEvents)
                    RunHelp(null);
        }

        protected virtual void OnEvent_Dialog_ApplyClicked(object sender, EventArgs e)
        {
            Visualizer_Apply();
        }

        protected virtual void OnEvent_Dialog_ResultsManagerClicked(object sender, EventArgs e)
        {
            if (isHandledDialogEvents)
                ResultsManager_Execution();
        }

        /// <summary>
        /// The status flag is true when there is no project or the project is invalid. The call
        /// reaches the form only if it is visible.
        /// </summary>
        protected virtual void OnEvent_Handle_Revit_AnalysisChanged(Guid guid)
        {
            if (isHandledApplicationEvents)
            {
                Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatusAnalysis), Dialog_DataSet.Project == null || !Dialog_DataSet.Project.IsValid());
            }
        }

        /// <summary>
        /// isModelChanged latches: only the first change to this explorer's own document, matched
        /// by PathName, updates the form. Later changes are ignored while the flag stays true.
        /// </summary>
        protected virtual void OnEvent_Handle_Revit_ModelChanged(Document document)
        {
            if (isHandledApplicationEvents)
            {
                if (!isModelChanged)
                {
                    if (RevitDocument.PathName == document.PathName)
                    {
                        isModelChanged = true;
                        Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatus), Dialog_DataSet.Project == null || !Dialog_DataSet.Project.IsValid());
                    }
                }
            }
        }

        /// <summary>
        /// Tears down in this order: results-access and provider subscriptions, the static
        /// Instance, application events, the form callbacks, and then the external event. Clearing
        /// Instance makes the static handlers stop forwarding and lets Create build a new explorer.
        /// Detaching the callbacks here also removes this handler from FormClosing.
        /// </summary>
        protected virtual void OnEvent_Dialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            ResultsAccess.PackagesStatusChanged -= ResultsAccess_PackagesStatusChanged;
            ResultsAccess.PackagesAdded         -= ResultsAccess_PackagesAdded;
            ResultsAccess.PackagesDeleted       -= ResultsAccess_PackagesDeleted;
            ResultsAccess.PackagesModified      -= ResultsAccess_PackedModified;

            ResultsProvidersEventsManager.ProviderEvent -= ResultsProvidersEventsManager_ProviderEvent;
            RemoteResultsAccess.ResultsDescriptorsChanged -= RemoteResultsAccess_ResultsDescriptorsChanged;

            Instance = null;
            isHandledApplicationEvents = false;

            OnEvent_SetResultsDialogEventsHandlers(false);
            externalEvent?.Dispose();
            resultsBuilderExternalEvent = null;

            externalEvent = null;
            externalEventHandler = null;
        }

        protected virtual void OnEvent_Dialog_Shown(object sender, EventArgs e)
        {
            isHandledApplicationEvents = true;
        }

        /// <summary>
        /// The lock covers only reading the reference. The caller then uses the data set outside
        /// syncDialogDataSet.
        /// </summary>
        protected virtual DialogDataSet OnEvent_Dialog_ProvideDataSet()
        {
            lock (syncDialogDataSet)
                return Dialog_DataSet;
        }

        /// <summary>
        /// Every model id is reported as coherent.
        /// </summary>
        protected bool OnEvent_Dialog_ProvideModelCoherency(string idModel)
        {
            return true;
        }

        /// <summary>
        /// An analysis counts as ready when its status is anything but InProgress. The local
        /// package's status is preferred, and the remote descriptor's status is the fallback. When
        /// neither exists the status stays InProgress, so the method returns false.
        /// </summary>
        protected bool OnEvent_Dialog_ProvideAnalysisCoherency(Guid guid)
        {
            ResultsStatus resultStatus = ResultsStatus.InProgress;

            RemoteResultsAccess r = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
            ResultsPackage package = ((ResultsAccess)r).GetResultsPackage(guid);
            ResultsPackageDescriptor descriptorPackage = r.GetResultsPackageDescriptor(guid);

            if (package == null)
            {
                if (descriptorPackage != null)
                    resultStatus = descriptorPackage.ResultsStatus;
            }
            else
            {
                resultStatus = package.GetResultsStatus();
            }

            return resultStatus != ResultsStatus.InProgress;
        }

        protected virtual void OnEvent_Dialog_ChangeAnalysis(string idModel, Guid idAnalysis)
        {
            Dialog_OnChangeAnalysis(idModel, idAnalysis);
        }

        protected virtual void OnEvent_Dialog_LoadsCombinationAdded(Document doc, ICollection<ElementId> loads)
        {
            Dialog_OnAddedLoadsCombination(doc, loads);
        }

        protected virtual void OnEvent_Dialog_LoadsCombinationDeleted(ICollection<ElementId> loads)
        {
            Dialog_OnDeletedLoadsCombination(loads);
        }


        /// <summary>
        /// isStartDialog is cleared on the first load-case change, and the change is then always
        /// applied.
        /// </summary>
        protected virtual void OnEvent_Dialog_ChangeLoadCase(string idModel, Guid idAnalysis, ElementId idLoadCase)
        {
            if (isStartDialog)
            {
                isStartDialog = false;
            }
            Dialog_OnChangeLoadCase(idModel, idAnalysis, idLoadCase);
        }

        /// <summary>
        /// Does nothing if there is no form. isHandledDialogEvents makes repeated set or unset
        /// calls no-ops. Callbacks are assigned as delegate properties, so each assignment replaces
        /// any earlier handler instead of adding to it.
        /// </summary>
        protected virtual void OnEvent_SetResultsDialogEventsHandlers(bool set)
        {
            if (Dialog_ResultsForm != null)
            {
                if (set && !isHandledDialogEvents)
                {
                    Dialog_ResultsForm.Shown                                    += OnEvent_Dialog_Shown;
                    Dialog_ResultsForm.FormClosing                              += OnEvent_Dialog_FormClosing;

                    Dialog_ResultsForm.DataSetProvider                          = new AvfSelectResultForm.DataSetProvideHandler(OnEvent_Dialog_ProvideDataSet);
                    Dialog_ResultsForm.CheckModelCoherency                      = new AvfSelectResultForm.ModelCoherencyCheckHandler(OnEvent_Dialog_ProvideModelCoherency);
                    Dialog_ResultsForm.CheckAnalysisCoherency                   = new AvfSelectResultForm.AnalysisCoherencyCheckHandler(OnEvent_Dialog_ProvideAnalysisCoherency);
                    Dialog_ResultsForm.ChangeAnalysis                           = new AvfSelectResultForm.AnalysisChangeHandler(OnEvent_Dialog_ChangeAnalysis);
                    Dialog_ResultsForm.ChangeLoadCase                           = new AvfSelectResultForm.LoadCaseChangeHandler(OnEvent_Dialog_ChangeLoadCase);
                    Dialog_ResultsForm.ApplyClicked                             = new EventHandler<EventArgs>(OnEvent_Dialog_ApplyClicked);
                    Dialog_ResultsForm.HelpClicked                              = new EventHandler<EventArgs>(OnEvent_Dialog_HelpClicked);
                    Dialog_ResultsForm.ResultsManagerClicked = new EventHandler<EventArgs>(OnEvent_Dialog_ResultsManagerClicked);

                    isHandledDialogEvents = true;
                }
                else if (!set && isHandledDialogEvents)
                {
                    Dialog_ResultsForm.Shown                                    -= OnEvent_Dialog_Shown;
                    Dialog_ResultsForm.FormClosing                              -= OnEvent_Dialog_FormClosing;

                    Dialog_ResultsForm.ApplyClicked                             = null;
                    Dialog_ResultsForm.HelpClicked                              = null;
                    Dialog_ResultsForm.CheckModelCoherency                      = null;
                    Dialog_ResultsForm.ChangeAnalysis                           = null;
                    Dialog_ResultsForm.ChangeLoadCase                           = null;
                    Dialog_ResultsForm.DataSetProvider                          = null;
                    Dialog_ResultsForm.ResultsManagerClicked = null;
                    isHandledDialogEvents = false;
                }
            }
        }

        #endregion

        #region IExternalHandle

        /// <summary>
        /// Runs when Revit raises the external event, with externalAction and externalActionArgs
        /// already set by the caller. The work happens in a transaction named after the action,
        /// which is committed on success and rolled back on failure or exception. The finally block
        /// clears the request and releases one waiter through externalActionSignalFinished, even
        /// when the method returns early.
        /// </summary>
        private void External_OnRaiseEvent(UIApplication app)
        {
            bool isSucceeded = true;
            Transaction ta = null;

            try
            {
                // Returning here still runs the finally block, so a caller waiting on the signal
                // is released even when no action was requested or there is no active document.
                if (externalAction == EActionExternal.Null)
                    return;

                if (app == null || app.ActiveUIDocument == null || app.ActiveUIDocument.Document == null)
                    return;

                ta = new Transaction(app.ActiveUIDocument.Document);
                ta.SetName(externalAction.ToString());
                ta.Start();

                switch (externalAction)
                {
                    case EActionExternal.OnInitializeStyles:
                        SetStyles(app.ActiveUIDocument.Document);
                        break;

                    case EActionExternal.OnClearVisualization:
                        Visualization_Clear(app.ActiveUIDocument.Document, app.ActiveUIDocument.Document.ActiveView, false, false, false);
                        break;

                    case EActionExternal.OnExecuteAction:
                        // The arguments must be a ToHandleExternalAction delegate. Anything else
                        // counts as failure, so the transaction is rolled back.
                        if ((externalActionArgs != null) && (externalActionArgs is ToHandleExternalAction))
                            isSucceeded = (externalActionArgs as ToHandleExternalAction)(app);
                        else
                            isSucceeded = false;
                        break;

                    // The visualization is committed in its own transaction before the legend is
                    // positioned in a second transaction with the same name. If positioning fails,
                    // only the second transaction is rolled back and the visualization stays.
                    case EActionExternal.OnCreateVisualization:
                        isSucceeded = Visualizer_Create(app);
                        if (isSucceeded)
                        {
                            ta.Commit();
                            ta = new Transaction(app.ActiveUIDocument.Document);
                            ta.SetName(externalAction.ToString());
                            ta.Start();
                            isSucceeded = Visualizer_SetLegendPosition(app, GetSpatialFieldManager(app.ActiveUIDocument.Document, app.ActiveUIDocument.ActiveView, null, null));
                        }

                        break;

                    // If the arguments are not a ToHandleExternalAction delegate, isSucceeded
                    // keeps its initial true and the still-empty transaction is committed.
                    // ResultsManager_Run is reached only after the delegate succeeds.
                    case EActionExternal.OnExecuteManager:
                        if (externalActionArgs != null && externalActionArgs is ToHandleExternalAction)
                        {
                            isSucceeded = (externalActionArgs as ToHandleExternalAction)(app);
                            if (isSucceeded)
                            {
                                ResultsManager_Run();
                            }
                        }
                        break;
                }

                if (isSucceeded)
                    ta.Commit();
                else
                    ta.RollBack();

            }
            catch
            {
                // The transaction is null when the exception happens before it is created, hence
                // the conditional call.
                ta?.RollBack();
            }
            finally
            {
                externalAction = EActionExternal.Null;
                externalActionArgs = null;

                if (externalActionSignalFinished != null)
                {
                    externalActionSignalFinished.Set();
                    // The handle is cleared after it is set, so each request releases its waiter
                    // once and a later request must supply a new handle.
                    externalActionSignalFinished = null;
                }
            }
        }

        #endregion

        #region Static creator and instance

        /// <summary>
        /// This single static reference is what every static Revit handler checks. Its setter is
        /// private, so it changes only in Create and when the form closes.
        /// </summary>
        internal static ResultsExplorerClass Instance
        {
            get { return objInstance; }
            private set { objInstance = value; }
        }

        /// <summary>
        /// Returns the current explorer, creating one under syncInstance when Instance is null.
        /// While an instance exists, repeated calls return that same object.
        /// </summary>
        internal static ResultsExplorerClass Create()
        {
            if (Instance == null)
            {
                lock (syncInstance)
                     Instance = new ResultsExplorerClass();
            }

            return Instance;
        }

        public static bool IsCreated()
        {
            return Instance != null;
        }

        #endregion

        #region InternalEvent

        /// <summary>
        /// High- and low-priority events are kept in separate queues. Both enqueue paths share
        /// syncInternalEvent with the critical and view-changed slots.
        /// </summary>
        protected void InternalEvent_Enqueue(InternalEvent newEvent, bool isHighPriority)
        {
            lock (syncInternalEvent)
            {
                if (isHighPriority)
                    eventHighPriorityQueue.Enqueue(newEvent);
                else
                    eventLowPriorityQueue.Enqueue(newEvent);
            }
        }

        /// <summary>
        /// The critical slot holds one event, so a newer event overwrites an older one that has not
        /// yet been taken.
        /// </summary>
        protected void InternalEvent_SetCritical(InternalEvent newEvent)
        {
            lock (syncInternalEvent)
                eventCritical = newEvent;
        }

        /// <summary>
        /// Only the latest view change is kept. Earlier pending view changes are overwritten rather
        /// than queued.
        /// </summary>
        protected void InternalEvent_SetViewChanged(InternalEvent newEvent)
        {
            lock (syncInternalEvent)
                eventChangedView = newEvent;
        }

        #endregion

        /// <summary>
        /// Releases whoever waits on the internal-event signal, if a handle is set. It then hides
        /// the form's progress indicator on the UI thread, which silently does nothing when the
        /// form is not visible.
        /// </summary>
        protected void InternalEvent_SignalFinished()
        {
            if (signalInternalEventFinished != null)
                signalInternalEventFinished.Set();
            Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatusProgressVisible), false);
        }
    }
}
