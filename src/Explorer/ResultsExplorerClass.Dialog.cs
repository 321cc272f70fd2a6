/*
 * Keeps the results dialog's project data in step with its sources and drives the dialog's
 * verification panel and selection changes. Model sync methods fill a removedModels list, which
 * the matching analysis sync method then takes as input, so the model sync has to run first.
 * Cached projects and views are refreshed from Results Builder storage, and views whose selection
 * no longer exists are evicted. Verification runs up to four steps, indexed 0 to 3, on the form's
 * panel and caches the panel state when a run fails. Handlers for analysis, load case and
 * load-combination changes update Dialog_DataSet and then redraw the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;

using static ResultsExplorer.Controls.VerificationTablePanel;

using ResultsExplorer.Avf;
using ResultsExplorer.Forms;
using ResultsExplorer.Dialog;
using ResultsExplorer.Sdx;

using Autodesk.Revit.Attributes;

namespace ResultsExplorer.Explorer
{
 public partial class ResultsExplorerClass : AvfClient, IWin32Window, System.IDisposable
 {
    #region EXTEVENT - Dialog

    #region EXTEVENT - Dialog Project

    /// <summary>
    /// Merges DataModelExtEvent into data.DataModel and always returns true. For example, existing
    /// keys {A,B} with ext-event keys {B,C} adds C, removes A, and outputs removedModels = [A].
    /// </summary>
    protected bool Dialog_GetNewModelFromExtEvent(DialogDataProject data, out List<string> removedModels)
    {
        // The snapshot is taken before any keys are added, so newly added models can never appear
        // in the removed list.
        removedModels = data.DataModel.Keys.ToList();
        foreach (var key in DataModelExtEvent.Keys.ToList())
        {
            if (!data.DataModel.Keys.Contains(key))
            {
                data.DataModel.Add(key, DataModelExtEvent[key]);
            }
        }

        removedModels = removedModels.Where(val => !DataModelExtEvent.Keys.Contains(val)).ToList();
        foreach (var key in removedModels)
        {
            data.DataModel.Remove(key);
        }

        return true;
    }

    /// <summary>
    /// Does the same merge as the ext-event version, but the source is the ResultsAccess packages
    /// and descriptors of RevitDocument, with the model name used as both key and value. A model
    /// listed in either collection counts as current.
    /// </summary>
    protected bool Dialog_GetNewModelFromResultsBuilder(DialogDataProject data, out List<string> removedModels)
    {
        ResultsAccess resultsAccess = ResultsAccess.CreateResultsAccess(RevitDocument);

        List<string> actualModels = new List<string>();
        removedModels = data.DataModel.Keys.ToList();
        foreach (ResultsPackage package in resultsAccess.ResultsPackages)
        {
            // Several packages can share one model name, so actualModels is deduplicated.
            if (!actualModels.Contains(package.ModelName)) actualModels.Add(package.ModelName);
            if (!data.DataModel.Keys.Contains(package.ModelName))
            {
                data.DataModel.Add(package.ModelName, package.ModelName);
            }
        }
        foreach (ResultsPackageDescriptor descriptor in resultsAccess.ResultsDescriptors)
        {
            if (!actualModels.Contains(descriptor.ModelName)) actualModels.Add(descriptor.ModelName);
            if (!data.DataModel.Keys.Contains(descriptor.ModelName))
            {
                data.DataModel.Add(descriptor.ModelName, descriptor.ModelName);
            }
        }

        // Models that were present before but are absent from both packages and descriptors are
        // reported and removed.
        removedModels = removedModels.Where(val => !actualModels.Contains(val)).ToList();
        foreach (var key in removedModels)
        {
            data.DataModel.Remove(key);
        }

        return true;
    }

    /// <summary>
    /// Syncs DataAnalysis (model to analysis GUID to name) and DataAnalysisParameters with the
    /// ext-event dictionaries. removedModels should come from a model sync call. GUIDs are copied
    /// only for models not yet in DataAnalysis, so an existing model does not gain new GUIDs here.
    /// </summary>
    protected bool Dialog_GetNewAnalysisFromExtEvent(DialogDataProject data, List<string> removedModels)
    {
        List<Guid> actualGuids = new List<Guid>();
        List<Guid> removedAnalysis = new List<Guid>();

        // Dictionary.Remove returns false for a missing key, so names absent from DataAnalysis are
        // harmless.
        foreach (string model in removedModels)
        {
            data.DataAnalysis.Remove(model);
        }

        // Every GUID still present is a removal candidate until the ext-event data confirms it.
        foreach (string model in data.DataAnalysis.Keys)
        {
            removedAnalysis.AddRange(data.DataAnalysis[model].Keys);
        }

        foreach (string key in DataAnalysisExtEvent.Keys.ToList())
        {
            if (!data.DataAnalysis.Keys.Contains(key))
            {
                Dictionary<Guid, string> dict_AnalysisGuid = new Dictionary<Guid, string>();

                foreach (var guid in DataAnalysisExtEvent[key].Keys.ToList())
                {
                    dict_AnalysisGuid.Add(guid, DataAnalysisExtEvent[key][guid]);
                }

                data.DataAnalysis.Add(key, dict_AnalysisGuid);
            }

            // All ext-event GUIDs count as current, including those of models that were already
            // present.
            actualGuids.AddRange(DataAnalysisExtEvent[key].Keys.ToList());
        }
        removedAnalysis = removedAnalysis.Where(val => !actualGuids.Contains(val)).ToList();

        foreach (var analysis in removedAnalysis)
        {
            // Only the inner dictionaries are changed, so iterating the outer key collection stays
            // valid.
            foreach (var key in data.DataAnalysis.Keys)
            {
                if (data.DataAnalysis[key].Keys.Contains(analysis)) data.DataAnalysis[key].Remove(analysis);
            }

            if (data.DataAnalysisParameters.Keys.Contains(analysis))
            {
                data.DataAnalysisParameters.Remove(analysis);
            }
        }

        // A new parameters entry copies only AnalysisInfo, and its other fields keep their
        // defaults.
        foreach (Guid key in DataAnalysisParametersExtEvent.Keys.ToList())
        {
            if (!data.DataAnalysisParameters.Keys.Contains(key))
            {
                DialogDataProject.AnalysisParameters val = new DialogDataProject.AnalysisParameters();
                val.AnalysisInfo = DataAnalysisParametersExtEvent[key].AnalysisInfo;

                data.DataAnalysisParameters.Add(key, val);
            }
        }

        return true;
    }

    /// <summary>
    /// The Results Builder variant reads RemoteResultsAccess. Unlike the ext-event version, it also
    /// adds new GUIDs under models already present. For example, {M1:{g1}} with packages (M1,g2)
    /// and (M2,g3), and no descriptors, gives M1:{g2} and M2:{g3}, and g1 is dropped along with its
    /// parameters entry.
    /// </summary>
    protected bool Dialog_GetNewAnalysisFromResultsBuilder(DialogDataProject data, List<string> removedModels)
    {
        RemoteResultsAccess remoteResultsAccess = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);

        List<Guid> actualGuids = new List<Guid>();
        List<Guid> removedAnalysis = new List<Guid>();

        foreach (string model in removedModels)
        {
            data.DataAnalysis.Remove(model);
        }

        foreach (string model in data.DataAnalysis.Keys)
        {
            removedAnalysis.AddRange(data.DataAnalysis[model].Keys);
        }

        // Packages are keyed by GUID, while the descriptors in the next loop are keyed by
        // PackageGuid.
        foreach (ResultsPackage package in remoteResultsAccess.ResultsPackages)
        {
            actualGuids.Add(package.GUID);
            if (!data.DataAnalysis.Keys.Contains(package.ModelName))
            {
                Dictionary<Guid, string> dict_AnalysisGuid = new Dictionary<Guid, string>();
                dict_AnalysisGuid.Add(package.GUID, package.AnalysisName);
                data.DataAnalysis.Add(package.ModelName, dict_AnalysisGuid);
            }
            else
            {
                Dictionary<Guid, string> dict_AnalysisGuid = data.DataAnalysis[package.ModelName];
                if (!dict_AnalysisGuid.Keys.Contains(package.GUID)) dict_AnalysisGuid.Add(package.GUID, package.AnalysisName);
            }
        }
        foreach (ResultsPackageDescriptor descriptor in remoteResultsAccess.ResultsDescriptors)
        {
            actualGuids.Add(descriptor.PackageGuid);
            if (!data.DataAnalysis.Keys.Contains(descriptor.ModelName))
            {
                Dictionary<Guid, string> dict_AnalysisGuid = new Dictionary<Guid, string>();
                dict_AnalysisGuid.Add(descriptor.PackageGuid, descriptor.AnalysisName);
                data.DataAnalysis.Add(descriptor.ModelName, dict_AnalysisGuid);
            }
            else
            {
                Dictionary<Guid, string> dict_AnalysisGuid = data.DataAnalysis[descriptor.ModelName];
                if (!dict_AnalysisGuid.Keys.Contains(descriptor.PackageGuid)) dict_AnalysisGuid.Add(descriptor.PackageGuid, descriptor.AnalysisName);
            }
        }

        removedAnalysis = removedAnalysis.Where(val => !actualGuids.Contains(val)).ToList();

        foreach (var analysis in removedAnalysis)
        {
            foreach (var key in data.DataAnalysis.Keys)
            {
                if (data.DataAnalysis[key].Keys.Contains(analysis)) data.DataAnalysis[key].Remove(analysis);
            }
            // No key check is needed, because Remove on a missing GUID does nothing.
            data.DataAnalysisParameters.Remove(analysis);
        }

        // Parameters are added after the removal pass. Only GUIDs without an entry get one, so
        // existing entries keep their contents.
        foreach (ResultsPackage package in remoteResultsAccess.ResultsPackages)
        {
            if (!data.DataAnalysisParameters.Keys.Contains(package.GUID))
            {
                var value = new DialogDataProject.AnalysisParameters();
                value.AnalysisInfo = package.AnalysisInfo;

                data.DataAnalysisParameters.Add(package.GUID, value);
            }
        }
        foreach (ResultsPackageDescriptor descriptor in remoteResultsAccess.ResultsDescriptors)
        {
            if (!data.DataAnalysisParameters.Keys.Contains(descriptor.PackageGuid))
            {
                var value = new DialogDataProject.AnalysisParameters();
                value.AnalysisInfo = descriptor.AnalysisInfo;

                data.DataAnalysisParameters.Add(descriptor.PackageGuid, value);
            }
        }

        return true;
    }

    /// <summary>
    /// Resolves the project id through Project_GetNitrogenId and loads the cached project under
    /// that id. A cache hit is refreshed in this order: models, then analyses (which need
    /// removedModels), then styles, then default units. An exception goes to HandleException and
    /// the method returns false.
    /// </summary>
    protected virtual bool Dialog_ReadDataProjectFromCache(Document doc, string path, out DialogDataProject dataProject)
    {
        dataProject = null;

        try
        {
            string nitrogenId;
            string installId;
            if (!Project_GetNitrogenId(doc, path, out nitrogenId, out installId))
            {
                return false;
            }

            dataProject = DataCache_GetProject(nitrogenId);
            if (dataProject != null)
            {
                // This initial list is replaced by the out argument of the model sync call.
                List<string> removedModels = new List<string>();
                Dialog_GetNewModelFromResultsBuilder(dataProject, out removedModels);
                Dialog_GetNewAnalysisFromResultsBuilder(dataProject, removedModels);
                Dialog_SetResultsDataStyle(dataProject);
                Dialog_SetResultsDataUnits_DefaultUnits(dataProject);

                return true;
            }

            // Only reached when the cache had no project, so this always returns false.
            return dataProject != null;
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return false;
        }
    }

    /// <summary>
    /// Under syncDialogDataSet, keeps a cached view only if its selected model and analysis still
    /// exist in dataProject.DataAnalysis, and then applies the default units and style. Otherwise
    /// the view is evicted from the cache so a stale selection is not reused.
    /// </summary>
    protected virtual bool Dialog_ReadDataViewFromCache(DialogDataProject dataProject, string idView, out DialogDataView dataView)
    {
        dataView = null;

        try
        {
            lock (syncDialogDataSet)
            {
                dataView = DataCache_GetView(dataProject.Id, idView);
                if (dataView != null && dataProject.DataAnalysis.Keys.Contains(dataView.SelectedModelId) && dataProject.DataAnalysis[dataView.SelectedModelId].Keys.Contains(dataView.SelectedAnalysisId))
                {
                    Dialog_SetResultsDataPhysical_DefaultUnits(dataProject, dataView);
                    Dialog_SetResultsDataPhysical_DefaultStyle(dataProject, dataView);
                }
                else
                {
                    DataCache_RemoveView(dataProject.Id, idView);
                    dataView = null;
                }
            }

            return dataView != null;
        }
        catch (Exception ex)
        {
            HandleException(ex);
            return false;
        }
    }

    /// <summary>
    /// Runs up to four verification steps on the form's panel. Each step runs only while
    /// isContinueVerification and the previous result are true. Each step shows InProgress, then
    /// Verified or Failed in its finally block. The outer finally clears
    /// isDialogVerificationPanelInRun on every exit, including early returns.
    /// </summary>
    protected virtual bool Dialog_ReadDataProjectVerified(string path, out DialogDataProject dataProject, out DialogDataView dataView)
    {
        bool onlyNone = false;
        bool noErrors = false;

        // While a ModifyResultsPackageContent operation is still pending, a failed model check in
        // step 1 is accepted as success.
        if (ResultsProvidersEventsManager.GetAsyncOperationCounter(ResultsProviderOperationType.ModifyResultsPackageContent) > 0)
        {
            noErrors = true;
        }

        try
        {
            // This flag is checked before every step, so clearing it between steps stops the
            // sequence.
            isContinueVerification = true;
            isDialogVerificationPanelInRun = true;
            isStartDialog = true;

            dataProject = null;
            dataView = null;

            // A false result means cached verification data for this path was shown instead. No
            // steps run, and the method returns false.
            bool result = Dialog_SetNewVerificationPanel(path);

            if (result)
            {
                Dialog_ResultsForm.SetStatusText(Properties.Resources.Dialog_Connecting);
            }

            Dialog_ResultsForm.SetVerificationPanelVisible(true);
            Dialog_ResultsForm.SetGridPanelVisible(false);

            if (!result)
            {
                return false;
            }

            isContinueVerification = true;
            result = true;

            DelegateToSetDialogVerificationState dlgSetDialogVerificationState = new DelegateToSetDialogVerificationState(Dialog_ResultsForm.SetVerificationState);
            DelegateToSetDialogVerificationBreak dlgSetDialogVerificationBreak = new DelegateToSetDialogVerificationBreak(Dialog_ResultsForm.SetVerificationBreak);
            DelegateToGetBool dlgIsVerificationCancelled = new DelegateToGetBool(Dialog_IsVerificationCancelled);

            // Maps a step's bool result to the panel state shown when the step ends.
            Dictionary<bool, VerificationState> dict_VerificationState = new Dictionary<bool, VerificationState>() { { true, VerificationState.Verified }, { false, VerificationState.Failed } };

            if (isContinueVerification && result)
            {
                try
                {
                    Dialog_ResultsForm.SetVerificationState(0, VerificationState.InProgress);
                    // The assignment inside the condition leaves result false when the project
                    // data cannot be loaded.
                    if (result = Project_GetNitrogenData(out dataProject))
                    {
                        Reset();
                        // Step 0 fails when no external event exists.
                        if (externalEvent == null)
                        {
                            result = false;
                        }
                        else
                        {
                            // Inside an existing transaction, styles go through
                            // Dialog_SetResultsDataStyle. Otherwise a dedicated transaction
                            // creates them first, and then the diagram length and the styles by
                            // visualization (key cast to int) are copied into dataProject.
                            if (isInTransaction)
                            {
                                result = Dialog_SetResultsDataStyle(dataProject);
                                isInTransaction = false;
                            }
                            else
                            {
                                // SetStyles changes the document, and Revit allows document
                                // changes only inside a started transaction.
                                Transaction transaction = new Transaction(RevitDocument);
                                transaction.SetName(ResultsExplorerClass.EActionExternal.OnInitializeStyles.ToString());
                                transaction.Start();
                                SetStyles(RevitDocument);
                                transaction.Commit();

                                dataProject.MaxDiagramLenght = MaxDiagramLength;

                                var dict_Style = GetDefinedStylesByVisualization(RevitDocument);
                                dataProject.DataStyle = new Dictionary<int, List<string>>(dict_Style.Count);
                                foreach (var key in dict_Style.Keys)
                                {
                                    dataProject.DataStyle.Add((int)key, dict_Style[key]);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    HandleException(ex);
                }
                finally
                {
                    // Runs in finally so the panel always receives a final state. The catch sets
                    // result to false, so the dictionary lookup always finds its key.
                    Dialog_ResultsForm.SetVerificationState(0, dict_VerificationState[result]);
                    if (!result)
                    {
                        // A failed step writes its break message at the next index, here 1.
                        Dialog_ResultsForm.SetVerificationBreak(1, Properties.Resources.Dialog_Verification_NoProject);
                    }
                }
            }

            if (isContinueVerification && result)
            {
                try
                {
                    Dialog_ResultsForm.SetVerificationState(1, VerificationState.InProgress);
                    // Step 1 checks the model data, subject to the pending-operation exception
                    // described above.
                    result = Project_GetNitrogenModelDataVerified(dataProject);
                    if (!result)
                    {
                        if (noErrors)
                        {
                            result = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    HandleException(ex);
                }
                finally
                {
                    Dialog_ResultsForm.SetVerificationState(1, dict_VerificationState[result]);
                    if (!result)
                    {
                        Dialog_ResultsForm.SetVerificationBreak(2, Properties.Resources.Dialog_Verification_NoResults);
                    }
                }
            }

            // Step 2 only marks progress, so it fails only if updating the panel throws.
            if (isContinueVerification && result)
            {
                try
                {
                    Dialog_ResultsForm.SetVerificationState(2, VerificationState.InProgress);
                }
                catch (Exception ex)
                {
                    result = false;
                    HandleException(ex);
                }
                finally
                {
                    Dialog_ResultsForm.SetVerificationState(2, dict_VerificationState[result]);
                    if (!result)
                    {
                        Dialog_ResultsForm.SetVerificationBreak(3, Properties.Resources.Dialog_Verification_NoResults);
                    }
                }
            }

            if (isContinueVerification && result)
            {
                try
                {
                    Dialog_ResultsForm.SetVerificationState(3, VerificationState.InProgress);
                    // Step 3 builds the initial view. A failure here sets the Failed state but
                    // writes no break message.
                    result = Project_GetDialogDataView(dataProject, out dataView);
                    onlyNone = result;
                }
                catch (Exception ex)
                {
                    result = false;
                    HandleException(ex);
                }
                finally
                {
                    Dialog_ResultsForm.SetVerificationState(3, dict_VerificationState[result]);
                }
            }

            // A successful run clears the cached panel for RevitDocument.PathName. A failed run
            // stores it, so a later call with that same path shows the stored panel and stops at
            // Dialog_SetNewVerificationPanel.
            if (result)
            {
                DataCache_RemoveVerification(RevitDocument.PathName);
            }
            else
            {
                DataCache_UpdateVerification(RevitDocument.PathName, Dialog_ResultsForm.GetVerificationPanelData());
            }

            // Even when every step passed, the method returns false if isContinueVerification was
            // cleared.
            return isContinueVerification && result;
        }
        finally
        {
            isDialogVerificationPanelInRun = false;
        }
    }

    /// <summary>
    /// Carries the current load case over to the new analysis when it is listed under the currently
    /// selected analysis. Otherwise a null id and an empty name are passed. On failure the form's
    /// analysis selection is reset to the current one.
    /// </summary>
    protected virtual void Dialog_OnChangeAnalysis(string idModel, Guid idAnalysis)
    {
        DialogDataView dataView = null;

        ElementId loadCaseId = null;
        string loadCaseName = string.Empty;
        if (Dialog_DataSet.Project.DataLoadCase.ContainsKey(Dialog_DataSet.View.SelectedAnalysisId))
        {
            if (Dialog_DataSet.Project.DataLoadCase[Dialog_DataSet.View.SelectedAnalysisId].ContainsKey(Dialog_DataSet.View.SelectedLoadCaseId))
            {
                loadCaseId = Dialog_DataSet.View.SelectedLoadCaseId;
                loadCaseName = Dialog_DataSet.Project.DataLoadCase[Dialog_DataSet.View.SelectedAnalysisId][loadCaseId];
            }
        }

        if (Project_GetDialogDataView(Dialog_DataSet.Project, idModel, idAnalysis, loadCaseId, loadCaseName, out dataView))
        {
            // When enabled, the user's view state is copied onto the new view before it replaces
            // the current one.
            if (isDialogKeepSelectionForAnalysisChanged)
            {
                Dialog_DataSet.View.CopyViewStateTo(dataView);
            }
            Dialog_DataSet.View = dataView;
            if (Dialog_IsVisible())
            {
                Dialog_TryToInvoke(new Action(Dialog_ResultsForm.ShowAnalysis));
            }
        }
        else
        {            
            Dialog_TryToInvoke(new DelegateToSetGuid(Dialog_ResultsForm.SetSelectedAnalysis), Dialog_DataSet.View.SelectedAnalysisId);
        }
    }

    /// <summary>
    /// Removes the deleted load ids from every analysis's load-case map. A header entry is removed
    /// only when exactly one entry matches, so repeating this for later analyses does nothing. The
    /// form is redrawn directly on the current thread.
    /// </summary>
    protected virtual void Dialog_OnDeletedLoadsCombination(ICollection<ElementId> loads)
    {
        DialogDataProject dstProject = Dialog_DataSet.Project;
        DialogDataView dstView = Dialog_DataSet.View;
        foreach (Guid guid in dstProject.DataLoadCase.Keys)
        {
            Dictionary<ElementId, string> dict_loadCaseId = dstProject.DataLoadCase[guid];
            foreach (ElementId lId in loads)
            {
                if (dict_loadCaseId.ContainsKey(lId)) dict_loadCaseId.Remove(lId);
                List<SdxLoadCase> lcs = Project_Header.LoadCase.Where(lc => lc.Id == lId).ToList();
                if (lcs.Count == 1) Project_Header.LoadCase.Remove(lcs[0]);
            }
        }
        Dialog_ResultsForm.ShowAnalysis();
    }

    /// <summary>
    /// Adds the new loads to every analysis map, named after their document elements. The
    /// IsEnvelope flag is true only for a LoadCombination of Envelope type. Dictionary.Add throws
    /// if an id is already present in a map.
    /// </summary>
    protected virtual void Dialog_OnAddedLoadsCombination(Document doc, ICollection<ElementId> loads)
    {
        DialogDataProject dstProject = Dialog_DataSet.Project;
        DialogDataView dstView = Dialog_DataSet.View;
        foreach (Guid guid in dstProject.DataLoadCase.Keys)
        {
            Dictionary<ElementId, string> dict_loadCaseId = dstProject.DataLoadCase[guid];
            // A map whose only key has IntegerValue -1 is skipped. For example, {-1:name} receives
            // no new loads.
            if (dict_loadCaseId.Count == 1 && dict_loadCaseId.Keys.ElementAt(0).IntegerValue == -1)
            {
                continue;
            }
            foreach (ElementId lid in loads)
            {
                var e = doc.GetElement(lid);

                dict_loadCaseId.Add(lid, e.Name);

                SdxLoadCase lcs = new SdxLoadCase();
                lcs.Id = lid;
                lcs.Name = e.Name;
                lcs.IsNotEmpty = true;
                lcs.IsEnvelope = false;

                if (e is Autodesk.Revit.DB.Structure.LoadCombination)
                {
                    lcs.IsEnvelope = (e as Autodesk.Revit.DB.Structure.LoadCombination).Type == Autodesk.Revit.DB.Structure.LoadCombinationType.Envelope;
                }

                // The header is shared across analyses, so each load is added to it only once.
                if (!Project_Header.LoadCase.Any(lc => lc.Id == lid)) Project_Header.LoadCase.Add(lcs);
            }
        }
        Dialog_ResultsForm.ShowAnalysis();
    }

    /// <summary>
    /// Reselecting the current analysis and load case only redraws the form. Otherwise the physical
    /// results are rebuilt for the new load case. On failure the out string is reported through
    /// HandleError and the form's selection reverts.
    /// </summary>
    protected virtual void Dialog_OnChangeLoadCase(string idModel, Guid idAnalysis, ElementId idLoadCase)
    {
        string selectedLoadCaseName;
        if ((Dialog_DataSet.View.SelectedAnalysisId.Equals(idAnalysis)) && (Dialog_DataSet.View.SelectedLoadCaseId.Equals(idLoadCase)))
        {            
            Dialog_TryToInvoke(new Action(Dialog_ResultsForm.ShowLoadCase));
        }
        else if (Dialog_SetResultsDataPhysical(Dialog_DataSet.Project, Dialog_DataSet.View, Project_Header, idLoadCase, out selectedLoadCaseName))
        {
            Dialog_DataSet.View.SelectedLoadCaseId = idLoadCase;
            Dialog_TryToInvoke(new Action(Dialog_ResultsForm.ShowLoadCase));
        }
        else
        {
            HandleError(selectedLoadCaseName);

            Dialog_TryToInvoke(new DelegateToSetElementId(Dialog_ResultsForm.SetSelectedLoadCase), Dialog_DataSet.View.SelectedLoadCaseId);
        }
    }

    #endregion

    #region EXTEVENT - Dialog Other

    /// <summary>
    /// When a document is open, the caption shows the document file name without extension and the
    /// view name. Formatting errors are swallowed and leave the caption as it was. If RevitDocument
    /// or RevitView is null, the caption is not changed.
    /// </summary>
    protected virtual void Dialog_SetCaption()
    {
        if (Dialog_ResultsForm != null)
        {
            if (isAnyDocumentOpened)
            {
                if (RevitDocument != null && RevitView != null)
                {
                    try
                    {
                        Dialog_ResultsForm.Text = string.Format(Properties.Resources.CAPTION_FORMAT_ForResultsDialog,
                            Path.GetFileNameWithoutExtension(RevitDocument.PathName), RevitView.Name);
                    }
                    catch
                    {

                    }
                }
            }
            else
            {
                Dialog_ResultsForm.Text = Properties.Resources.CAPTION_Default;
            }
        }
    }

    /// <summary>
    /// Returns true after setting up a fresh panel with four Unknown steps. Returns false after
    /// showing cached verification data for the path, which makes Dialog_ReadDataProjectVerified
    /// stop.
    /// </summary>
    protected virtual bool Dialog_SetNewVerificationPanel(string path)
    {
        VerificationData varificationData = DataCache_GetVerification(path);

        if (varificationData == null)
        {
            // The order of these names matches step indices 0 to 3 used during verification.
            List<string> nameList = new List<string>()
            {
                Properties.Resources.Dialog_Verification_Status,
                Properties.Resources.Dialog_Verification_Models,
                Properties.Resources.Dialog_Verification_Consistency,
                Properties.Resources.Dialog_Verification_SetData,
            };

            // The capacity of 4 matches the four step names.
            varificationData = new VerificationData(4);
            Dialog_TryToInvoke(new DelegateToSetDialogVerificationData(Dialog_ResultsForm.SetVerificationPanelData), varificationData);

            // After the first build, only the texts and states are reset, so the panel controls
            // are not created again.
            if (Dialog_IsVerificationPanelSet)
            {
                Dialog_TryToInvoke(new DelegateToSetDialogVerificationText(Dialog_ResultsForm.SetVerificationText), nameList);
                Dialog_TryToInvoke(new DelegateToSetDialogVerificationStateAll(Dialog_ResultsForm.SetVerificationState), VerificationState.Unknown);
            }
            else
            {
                Dialog_TryToInvoke(new DelegateToSetDialogVerificationPanel(Dialog_ResultsForm.SetVerificationPanel), nameList, VerificationState.Unknown);
                Dialog_IsVerificationPanelSet = true;
            }
            return true;
        }
        else
        {
            Dialog_TryToInvoke(new DelegateToSetDialogVerificationData(Dialog_ResultsForm.SetVerificationPanelData), varificationData);
            return false;
        }
    }

    #endregion

    #endregion
 }
}
