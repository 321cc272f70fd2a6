/*
 * Collects the analysis results stored with a Revit document, either from the Results Builder API
 * or from dictionaries filled earlier by an external event, and turns them into the dialog's
 * per-project data: model name to analysis GUID to analysis name, plus per-analysis parameters.
 * The overloads of Project_GetDialogDataView pick a model, an analysis and a load case, and then
 * Project_GetAnalysisData loads a matching SdxHeader into Project_Header before load cases, units
 * and physical results are filled from it. The three Project_UpdateDialogData handlers react to
 * added, renamed and removed analyses by editing the cached project and refreshing the dialog's
 * combos, or by rebuilding the dialog when what it shows is gone. Visualizer_Apply hands drawing
 * or clearing to a Revit external event. Project_Header, Project_Structure, the data cache and
 * Dialog_DataSet are shared state, and Dialog_DataSet.Project is swapped only under
 * syncDialogDataSet.
 */
using ResultsExplorer.Sdx;
using ResultsExplorer.Dialog;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;
using ResultsExplorer.Properties;
using System.IO;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;

namespace ResultsExplorer.Explorer
{
    public partial class ResultsExplorerClass : ResultsExplorer.Avf.AvfClient
    {
        /// <summary>
        /// Builds the dialog's analysis data from DataAnalysisExtEvent and
        /// DataAnalysisParametersExtEvent, putting every entry into new dictionaries. Later edits
        /// to the source dictionaries do not add or remove entries here, and only AnalysisInfo is
        /// carried into each new parameters object. Empty sources give empty dictionaries, and the
        /// method always returns true.
        /// </summary>
        protected bool Project_GetNitrogenAnalysisDataFromExtEvent(DialogDataProject data)
        {
            data.DataAnalysis = new Dictionary<string, Dictionary<Guid, string>>();
            // Keys are snapshotted with ToList before the loop that reads the source dictionary.
            foreach(var keyModel in DataAnalysisExtEvent.Keys.ToList())
            {
                var dicModel = DataAnalysisExtEvent[keyModel];
                var dicModelCopy = new Dictionary<Guid, string>();

                foreach (var keyAnalysis in dicModel.Keys.ToList())
                {
                    dicModelCopy.Add(keyAnalysis, dicModel[keyAnalysis]);
                }

                data.DataAnalysis.Add(keyModel, dicModelCopy);
            }


            data.DataAnalysisParameters = new Dictionary<Guid, DialogDataProject.AnalysisParameters>();
            DialogDataProject.AnalysisParameters analysisParameters = new DialogDataProject.AnalysisParameters();
            foreach (var keyAnalysisParameters in DataAnalysisParametersExtEvent.Keys.ToList())
            {
                analysisParameters = DataAnalysisParametersExtEvent[keyAnalysisParameters];
                DialogDataProject.AnalysisParameters analysisParametersCopy = new DialogDataProject.AnalysisParameters();
                analysisParametersCopy.AnalysisInfo = analysisParameters.AnalysisInfo;


                data.DataAnalysisParameters.Add(keyAnalysisParameters, analysisParametersCopy);
            }


            return true;
        }

        /// <summary>
        /// Reads every results package descriptor and every results package of RevitDocument
        /// through ResultsAccess and groups them by model name. Descriptors are added first, then
        /// packages, so a model's map holds entries from both. A GUID that appears twice within one
        /// model, or twice across descriptors and packages, makes Dictionary.Add throw
        /// ArgumentException. The method always returns true when it completes.
        /// </summary>
        protected bool Project_GetNitrogenAnalysisData(DialogDataProject data, DelegateToGetBool isCancelled)
        {
            var caseAccess = ResultsAccess.CreateResultsAccess(RevitDocument);

            data.DataAnalysis = new Dictionary<string, Dictionary<Guid, string>>();

            var resultsPackageDescriptors = caseAccess.ResultsDescriptors.ToList();

            CustomResultsPackageDescriptorComparer descriptorComparer = new CustomResultsPackageDescriptorComparer();
            // The sort decides the order in which models and analyses are inserted, and that order
            // is what later ElementAt(0) picks see as the first model or analysis.
            resultsPackageDescriptors.Sort(descriptorComparer);

            foreach (var packageDescriptor in resultsPackageDescriptors)
            {
                // The first descriptor of a model creates that model's map and continues; later
                // descriptors of the same model are appended below.
                if (!data.DataAnalysis.Keys.Contains(packageDescriptor.ModelName))
                {
                    var modelAnalysis = new Dictionary<Guid, string>();
                    modelAnalysis.Add(packageDescriptor.PackageGuid, packageDescriptor.AnalysisName);
                    data.DataAnalysis.Add(packageDescriptor.ModelName, modelAnalysis);
                    continue;
                }

                data.DataAnalysis[packageDescriptor.ModelName].Add(packageDescriptor.PackageGuid, packageDescriptor.AnalysisName);
            }

            var resultsPackages = caseAccess.ResultsPackages.ToList();

            CustomResultsPackageComparer resultsPackagecomparer = new CustomResultsPackageComparer();
            resultsPackages.Sort(resultsPackagecomparer);

            // The same grouping is repeated for stored packages, keyed by their GUID instead of
            // PackageGuid.
            foreach (var resultsPackage in resultsPackages)
            {
                if (!data.DataAnalysis.Keys.Contains(resultsPackage.ModelName))
                {
                    var modelAnalysis = new Dictionary<Guid, string>();
                    modelAnalysis.Add(resultsPackage.GUID, resultsPackage.AnalysisName);
                    data.DataAnalysis.Add(resultsPackage.ModelName, modelAnalysis);
                    continue;
                }

                data.DataAnalysis[resultsPackage.ModelName].Add(resultsPackage.GUID, resultsPackage.AnalysisName);
            }


            // Parameters are keyed by GUID alone, without the model name, so one map covers the
            // analyses of all models.
            data.DataAnalysisParameters = new Dictionary<Guid, DialogDataProject.AnalysisParameters>();
            DialogDataProject.AnalysisParameters analysisParameters;
            foreach (var packageDescriptor in resultsPackageDescriptors)
            {
                analysisParameters = new DialogDataProject.AnalysisParameters();
                analysisParameters.AnalysisInfo = packageDescriptor.AnalysisInfo;


                data.DataAnalysisParameters.Add(packageDescriptor.PackageGuid, analysisParameters);
            }

            foreach (var resultsPackage in resultsPackages)
            {
                analysisParameters = new DialogDataProject.AnalysisParameters();
                analysisParameters.AnalysisInfo = resultsPackage.AnalysisInfo;


                data.DataAnalysisParameters.Add(resultsPackage.GUID, analysisParameters);
            }

            return true;
        }

        /// <summary>
        /// Opens the dialog on the analysis named by GuidFromResultsManger when one is set;
        /// otherwise it passes an empty model and an empty GUID so that the overload below picks
        /// the first model and its first analysis.
        /// </summary>
        protected virtual bool Project_GetDialogDataView(DialogDataProject dataProject, out DialogDataView dataView)
        {
            if (GuidFromResultsManger.IsNullOrEmpty()) return Project_GetDialogDataView(dataProject, string.Empty, Guid.Empty, null, string.Empty, out dataView);

            var caseAccess = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
            // The stored package is tried first and the remote descriptor is the fallback; if
            // neither is found, idModel stays empty.
            var model = caseAccess.GetResultsPackage(GuidFromResultsManger);
            var descriptor = caseAccess.GetResultsPackageDescriptor(GuidFromResultsManger);
            string idModel = string.Empty;
            if (model == null)
            {
                if (descriptor != null)
                {
                    idModel = descriptor.ModelName;
                } 
                
            }
            else
            {
                idModel = model.ModelName;
            }
                
            // With an empty idModel the overload below replaces the model with the first one and
            // clears the GUID, so a GUID whose package cannot be found is not kept.
            return Project_GetDialogDataView(dataProject, idModel, GuidFromResultsManger, null, string.Empty, out dataView);
        }

        /// <summary>
        /// Fills dataView for the given model and analysis, and can then switch it to the given
        /// load case. An empty model name picks the first model and resets the analysis, and an
        /// empty analysis GUID picks the model's first analysis. Example: idModel "" with models A
        /// and B gives A plus A's first analysis, even if idAnalysis was set. Returns false when
        /// the project is empty or loading fails.
        /// </summary>
        protected virtual bool Project_GetDialogDataView(DialogDataProject dataProject,
                                                 string idModel,
                                                 Guid idAnalysis,
                                                 ElementId idLoadCase,
                                                 string nameLoadCase,
                                                 out DialogDataView dataView)
        {
            dataView = null;

            if (DialogDataProject.IsNullOrEmpty(dataProject)) { return false; }
            if (string.IsNullOrEmpty(idModel) && dataProject.DataModel.Count > 0)
            {
                idModel = dataProject.DataModel.Keys.ElementAt(0);
                idAnalysis = Guid.Empty;
            }
            if (idAnalysis.IsNullOrEmpty() && dataProject.DataAnalysis.ContainsKey(idModel) && dataProject.DataAnalysis[idModel].Count > 0)
            {
                idAnalysis = dataProject.DataAnalysis[idModel].Keys.ElementAt(0);
            }

            if (Project_GetAnalysisData(dataProject, idModel, idAnalysis, out dataView))
            {
                // A null idLoadCase keeps the first load case chosen by Project_GetAnalysisData.
                if (null != idLoadCase)
                {
                    // The load case is applied only when its id exists for the selected analysis
                    // and its stored name equals nameLoadCase, so an id without a matching name is
                    // ignored and the default load case stays.
                    if (dataProject.DataLoadCase[dataView.SelectedAnalysisId].ContainsKey(idLoadCase) &&
                        nameLoadCase.Equals(dataProject.DataLoadCase[dataView.SelectedAnalysisId][idLoadCase]))
                    {
                        if (!Dialog_SetResultsDataPhysical(dataProject, dataView, Project_Header, idLoadCase, out string error))
                        {
                            HandleError(error);
                            // dataView has already been set by Project_GetAnalysisData at this
                            // point, so it is non-null even though false is returned.
                            return false;
                        }
                        dataView.SelectedLoadCaseId = idLoadCase;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /////////////////////////////////////////////////////////////////////////////


        public virtual void Project_UpdateDialogData_AddAnalysis_Handle(NitrogenId id)
        {
            bool isChangedDocument = false;
            try
            {
                var dataProject = DataCache_GetProject(id.Project);
                if (dataProject == null)
                {
                    string pathName = RevitDocument.PathName;
                    if (!string.IsNullOrEmpty(pathName))
                    {
                        // The verification entry is keyed by the document path read just above.
                        DataCache_RemoveVerification(pathName);
                        try
                        {
                            // True when RevitDocument still reports the path read before the
                            // removal; any exception while reading it counts as no change, so no
                            // rebuild follows.
                            isChangedDocument = RevitDocument != null && RevitDocument.PathName.Equals(pathName);
                        }
                        catch
                        {
                            isChangedDocument = false;
                        }
                    }
                }
                else
                {
                    // The cache and the dialog are touched only when the update reports a change.
                    if (Project_UpdateDialogData_UpdateProjectData(dataProject, id.Project, id.Model, id.AnalysisGuid, id.Result))
                    {
                        DataCache_UpdateProject(id.Project, dataProject);
                        // The dialog is refreshed only when it is visible and shows the same
                        // project id.
                        if (Dialog_IsVisible() && Dialog_DataSet.Project != null && Dialog_DataSet.Project.Id.Equals(id.Project))
                        {
                            if (Dialog_DataSet.View.SelectedAnalysisId == id.AnalysisGuid)
                            {
                                // When the added GUID equals the analysis already selected, the
                                // dialog reloads that analysis first.
                                Dialog_OnChangeAnalysis(id.Model, id.AnalysisGuid);
                            }
                            // Dialog_DataSet.Project is replaced under syncDialogDataSet, the same
                            // lock used when the project is cleared in the remove handler.
                            lock (syncDialogDataSet)
                            {
                                Dialog_DataSet.Project = dataProject;
                            }
                            // Event handling on the form is switched off while both combos are
                            // repopulated and switched back on afterwards; the four calls are kept
                            // in this order.
                            Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, false);
                            Dialog_TryToInvoke((Action)Dialog_ResultsForm.UpdateComboModel);
                            Dialog_TryToInvoke((Action)Dialog_ResultsForm.UpdateComboAnalysis);
                            Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, true);
                        }
                    }
                }
            }
            finally
            {
                if (isChangedDocument)
                {
                    // Runs on every exit from the try block, including when an exception leaves
                    // it.
                    Instance.Dialog_OnChangedDocumentView(RevitDocument, RevitView);
                }
            }
        }

        /// <summary>
        /// Handles a changed analysis: updates its cached name when it differs, reloads
        /// Project_Header when the dialog shows that analysis, and refreshes the analysis combo
        /// only when the name changed. Projects that are not cached are ignored.
        /// </summary>
        protected virtual void Project_UpdateDialogData_ModifiedAnalysis_Handle(NitrogenId id)
        {
            try
            {
                var dataProject = DataCache_GetProject(id.Project);
                if (dataProject == null)
                {
                    return;
                }

                bool isAnalysisUpdated = false;
                // The model key is indexed directly, so id.Model has to be present in DataAnalysis
                // for this line to pass.
                if (dataProject.DataAnalysis[id.Model].ContainsKey(id.AnalysisGuid))
                {
                    if (dataProject.DataAnalysis[id.Model][id.AnalysisGuid] != id.AnalysisName)
                    {
                        dataProject.DataAnalysis[id.Model][id.AnalysisGuid] = id.AnalysisName;
                        isAnalysisUpdated = true;
                    }
                }

                if (Dialog_IsVisible())
                {
                    if (Dialog_DataSet.View.SelectedAnalysisId.Equals(id.AnalysisGuid))
                    {
                        // The header is reloaded for the selected analysis even when the name did
                        // not change; if reading fails, the old header is kept and no error is
                        // shown.
                        if (GetSdxHeader(id.AnalysisGuid, out var header, out _))
                        {
                            Project_Header = header;
                        }
                    }
                    if (isAnalysisUpdated)
                    {
                        Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, false);
                        Dialog_TryToInvoke((Action)Dialog_ResultsForm.UpdateComboAnalysis);
                        Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, true);
                    }
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Handles removal notifications by which id fields are set: an empty Model means the file
        /// was deleted, a project that is not cached only drops cached views, an empty AnalysisGuid
        /// removes a model, and anything else removes one analysis. Removing a model's last
        /// analysis also removes the model, and removing the last model drops the project from the
        /// cache. When the dialog shows what was removed, the finally block clears its project and
        /// rebuilds it from doc.
        /// </summary>
        protected virtual void Project_UpdateDialogData_RemoveAnalysis_Handle(Autodesk.Revit.DB.Document doc, NitrogenId id)
        {
            if (id == null || string.IsNullOrEmpty(id.Project))
            {
                return;
            }

            bool isChangedProject = false;
            try
            {
                //File deleted
                if (string.IsNullOrEmpty(id.Model))
                {
                    // Project, verification and view caches are all cleared; verification is keyed
                    // by RevitDocument.PathName, while the rebuild below uses doc.
                    DataCache_RemoveProject(id.Project);
                    DataCache_RemoveVerification(RevitDocument.PathName);
                    DataCache_RemoveView(id.Project);

                    if (Dialog_IsVisible())
                    {
                        isChangedProject = Dialog_DataSet.Project != null && Dialog_DataSet.Project.Id.Equals(id.Project);
                    }
                    // This return still runs the finally block, which rebuilds the dialog when it
                    // was showing the deleted project.
                    return;
                }

                //Delete Project
                var dataProject = DataCache_GetProject(id.Project);
                if (DialogDataProject.IsNullOrEmpty(dataProject))
                {
                    if (!id.AnalysisGuid.IsNullOrEmpty())
                    {
                        DataCache_RemoveViewByAnalysis(id.Project, id.AnalysisGuid);
                    }
                    // When no cached views remain, the dialog is closed.
                    if (DataCacheView.Values.Count == 0)
                    {
                        //close
                        if (Dialog_IsVisible())
                        {
                            Dialog_TryToInvoke((Action)Dialog_ResultsForm.Close);
                        }
                    }
                    return;
                }

                //Delete Model
                if (id.AnalysisGuid.IsNullOrEmpty())
                {
                    Project_UpdateDialogData_RemoveModel(dataProject, id.Model);
                    // Surviving models keep the project cached; the dialog rebuilds only when the
                    // removed model was the selected one, and otherwise just repopulates the model
                    // combo.
                    if (dataProject.DataModel.Count > 0)
                    {
                        DataCache_UpdateProject(id.Project, dataProject);
                        if (Dialog_IsVisible())
                        {
                            isChangedProject = Dialog_DataSet.View.SelectedModelId.Equals(id.Model);
                            if (!isChangedProject)
                            {
                                Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, false);
                                Dialog_TryToInvoke((Action)Dialog_ResultsForm.UpdateComboModel);
                                Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, true);
                            }
                        }
                    }
                    else
                    {
                        // With no models left, the project is dropped and a rebuild is flagged,
                        // but the dialog is not closed in this branch.
                        DataCache_RemoveProject(id.Project);
                        isChangedProject = true;
                    }
                    return;
                }

                Project_UpdateDialogData_RemoveAnalysis(dataProject, id.Model, id.AnalysisGuid);
                // ContainsKey guards the count check, since the model entry may no longer be
                // present after the analysis was removed.
                if (dataProject.DataAnalysis.ContainsKey(id.Model) && dataProject.DataAnalysis[id.Model].Count == 0)
                {
                    Project_UpdateDialogData_RemoveModel(dataProject, id.Model);
                    if (dataProject.DataModel.Count > 0)
                    {
                        DataCache_UpdateProject(id.Project, dataProject);
                        if (Dialog_IsVisible())
                        {
                            isChangedProject = Dialog_DataSet.View.SelectedModelId.Equals(id.Model);
                            if (!isChangedProject)
                            {
                                Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, false);
                                Dialog_TryToInvoke((Action)Dialog_ResultsForm.UpdateComboModel);
                                Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, true);
                            }
                        }
                    }
                    else
                    {
                        // The last analysis of the last model was removed, so the project leaves
                        // the cache and the dialog is closed before the finally block checks
                        // whether it is still visible.
                        DataCache_RemoveProject(id.Project);
                        isChangedProject = true;
                        if (Dialog_IsVisible())
                        {
                            Dialog_TryToInvoke((Action)Dialog_ResultsForm.Close);
                        }
                    }
                }
                else
                {
                    DataCache_UpdateProject(id.Project, dataProject);
                    if (Dialog_IsVisible())
                    {
                        // Only removing the selected analysis forces a rebuild; removing any other
                        // analysis just repopulates the analysis combo.
                        isChangedProject = Dialog_DataSet.View.SelectedAnalysisId.Equals(id.AnalysisGuid);
                        if (!isChangedProject)
                        {
                            Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, false);
                            Dialog_TryToInvoke((Action)Dialog_ResultsForm.UpdateComboAnalysis);
                            Dialog_TryToInvoke((ResultsExplorerClass.DelegateToSetBool)Dialog_ResultsForm.SetHandleEvents, true);
                        }
                    }
                }
            }
            finally
            {
                // Clearing Dialog_DataSet.Project under syncDialogDataSet before
                // Dialog_OnChangedDocumentView makes the dialog refill from the document rather
                // than keep the removed data.
                if (isChangedProject && Dialog_IsVisible())
                {
                    // the shown analysis or model is gone: fill the dialog anew
                    lock (syncDialogDataSet)
                    {
                        Dialog_DataSet.Project = null;
                    }
                    Dialog_OnChangedDocumentView(doc, RevitView);
                }
            }
        }
        /////////////////////////////////////////////////////////////////////////////

        protected virtual bool Project_GetAnalysisData(DialogDataProject dataProject,
                                               string idModel,
                                               Guid idAnalysis,
                                               out DialogDataView dataView)
        {
            dataView = null;

            if (DialogDataProject.IsNullOrEmpty(dataProject)) { return false; }

            dataView = new DialogDataView();
            dataView.SelectedModelId = idModel;
            dataView.SelectedAnalysisId = idAnalysis;

            NitrogenId id = NitrogenId.GetSelected(dataProject, dataView);

            // The header is reused unless it is missing, belongs to another package or reports
            // itself invalid, so switching back to the same analysis does not read it again.
            if (Project_Header == null || !Project_Header.CurrentPackageName.Equals(idAnalysis) || !Project_Header.IsValid())
            {
                // guidExtEvent is set to the analysis before the header is read.
                guidExtEvent = idAnalysis;
                if (!GetSdxHeader(idAnalysis, out var header, out string error))
                {
                    HandleError(error);
                    return false;
                }
                Project_Header = header;
            }

            if (!Dialog_SetResultsDataLoadCase(dataProject, Project_Header, idAnalysis, out string loadCaseError))
            {
                HandleError(loadCaseError);
                return false;
            }
            if (!Dialog_SetResultsDataUnits(dataProject, Project_Header, idAnalysis, out string unitsError))
            {
                HandleError(unitsError);
                return false;
            }

            ElementId idLoadCase = null;
            // DataLoadCase is indexed by idAnalysis only after Dialog_SetResultsDataLoadCase has
            // run for this analysis; with no load cases, idLoadCase stays null and is still passed
            // on.
            if (dataProject.DataLoadCase[idAnalysis].Count > 0) idLoadCase = dataProject.DataLoadCase[idAnalysis].Keys.ElementAt(0);
            if (!Dialog_SetResultsDataPhysical(dataProject, dataView, Project_Header, idLoadCase, out string physicalError))
            {
                HandleError(physicalError);
                return false;
            }
            dataView.SelectedLoadCaseId = idLoadCase;

            return true;
        }

        /// <summary>
        /// Joins the folder of RevitDocument's path with fileName using a backslash. Example: a
        /// document at C:\Jobs\Tower.rvt and fileName "r.sdx" give C:\Jobs\r.sdx.
        /// </summary>
        protected string Project_GetLocalPath(NitrogenId id, string fileName, bool forceDownload = false)
        {
            return string.Format(@"{0}\{1}", Path.GetDirectoryName(RevitDocument.PathName), fileName);
        }

        /////////////////////////////////////////////////////////////////////////////

        public void SetSdxHeader(Guid guid)
        {
            SdxHeader header = SdxHeader.Create();
            header.CurrentPackageName = guid;
            var caseAccess = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
            var model = caseAccess.GetResultsPackage(guid);
            var descriptor = caseAccess.GetResultsPackageDescriptor(guid);
            if (model != null || descriptor != null)
            {
                if (model != null) header.ReadResultsBuilder(model, RevitDocument);
                else header.ReadResultsFromCloud(descriptor, RevitDocument);
            }

            Project_Header = header;
        }

        /// <summary>
        /// Like SetSdxHeader, but it returns false with a resource error message when neither a
        /// package nor a descriptor exists, and leaves Project_Header to the caller. On success it
        /// also replaces Project_Structure with a new structure whose element node is the header's
        /// node, so the structure always follows the last header read here.
        /// </summary>
        protected bool GetSdxHeader(Guid packageGuid, out SdxHeader header, out string error)
        {
            header = null;
            header = SdxHeader.Create();
            header.CurrentPackageName = packageGuid;
            var caseAccess = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
            var model = caseAccess.GetResultsPackage(packageGuid);
            var descriptor = caseAccess.GetResultsPackageDescriptor(packageGuid);
            if (model == null && descriptor == null)
            {
                error = Resources.PARSER_ERROR_CanNotSetReader;
                return false;
            }

            if (model != null) header.ReadResultsBuilder(model, RevitDocument);
            else header.ReadResultsFromCloud(descriptor, RevitDocument);
            Project_Structure = SdxStructure.Create();
            Project_Structure.Element.Node = header.Node;

            error = string.Empty;
            return true;
        }

        //Visualizer
        private List<DialogGridTreeResult> Visualizer_ResultRegular { get; set; }
        /// <summary>
        /// The regular and complementary result lists each have a matching dictionary of
        /// SdxPhysical keyed by int.
        /// </summary>
        private List<DialogGridTreeResult> Visualizer_ResultComplementary { get; set; }
        private Dictionary<int, SdxPhysical> Visualizer_ResultRegularData { get; set; }
        private Dictionary<int, SdxPhysical> Visualizer_ResultComplementaryData { get; set; }
        /// <summary>
        /// Both analytical id maps are null until assigned.
        /// </summary>
        private Dictionary<int, int> Visualizer_ElementAnalyticalId { get; set; } = null;
        private Dictionary<int, int> Visualizer_SelectedElementAnalyticalId { get; set; } = null;
        private bool Visualizer_UseSelection { get; set; } = false;

        private bool Visualizer_IsShowNoModelMessage { get; set; } = true;
        private bool Visualizer_IsShowNoResultMessage { get; set; } = true;
        /// <summary>
        /// Starts drawing results for the current dialog selection. Every early return calls
        /// InternalEvent_SignalFinished; the path that queues Visualizer_CheckAndRun does not call
        /// it here.
        /// </summary>
        protected virtual void Visualizer_Apply()
        {
            if (Dialog_ResultsForm == null)
            {
                InternalEvent_SignalFinished();
                return;
            }

            // With no result checked, the cached view for this project and the current view's
            // UniqueId is dropped, and the clear action is queued instead of a draw.
            if (!Dialog_DataSet.View.IsAnyResultChecked())
            {
                DataCache_RemoveView(Dialog_DataSet.Project.Id, RevitView.UniqueId.ToString());
                if (externalEvent != null)
                {
                    // externalAction and its args are set before Raise, so the handler reads them
                    // when Revit runs the external event in API context.
                    externalAction = EActionExternal.OnClearVisualization;
                    externalEvent.Raise();
                }
                InternalEvent_SignalFinished();
                return;
            }

            NitrogenId id = NitrogenId.GetSelected(Dialog_DataSet.Project, Dialog_DataSet.View);
            // The selection must belong to a project for which Project_IsFromNitrogen returns
            // true; otherwise an error is shown and nothing is queued.
            if (!Project_IsFromNitrogen(id.Project))
            {
                HandleError(Resources.Exception_NoProject);
                InternalEvent_SignalFinished();
                return;
            }

            if (externalEvent != null)
            {
                externalAction = EActionExternal.OnExecuteAction;
                externalActionArgs = new ToHandleExternalAction(Visualizer_CheckAndRun);
                externalEvent.Raise();
            }
        }
    }
}
