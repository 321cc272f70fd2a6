using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;

using Microsoft.Win32;

using ResultsManager;

using ResultsExplorer.Addin;
using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;
using ResultsExplorer.Explorer;
using ResultsExplorer.Controls;
using ResultsExplorer.Forms;

using View = Autodesk.Revit.DB.View;

namespace ResultsExplorer.Explorer
{
    /// <summary>
    /// Base functionality for ResultsManager execution from Explorer.
    /// The AvfClient contains the transactions manager for Revit document updates and handles the full business logic of events.
    /// </summary>
    public partial class ResultsExplorerClass: AvfClient, IWin32Window, IDisposable
    {        
        private const int InternalTimerPeriod = 300;
        private Queue<ResultsExplorerClass.InternalEvent> eventLowPriorityQueue;
        private Queue<ResultsExplorerClass.InternalEvent> eventHighPriorityQueue;
        private ResultsExplorerClass.InternalEvent eventCritical = null;
        private ResultsExplorerClass.InternalEvent eventChangedView = null;
        /// <summary>
        /// Signaled while no internal event is running; the timer waits on it before starting the
        /// next queued event.
        /// </summary>
        private ManualResetEvent signalInternalEventFinished;
        // Filter to get results from requirements
        private const string ProjectAnalysisStatusFilter = "complete";
        public UIApplication RevitAppExtEvent;
        public Guid guidExtEvent;
        private bool isDialogKeepSelectionForNewView = false;
        /// <summary>
        /// Selections are kept when the analysis changes but, by default, not when a new view is
        /// opened.
        /// </summary>
        private bool isDialogKeepSelectionForAnalysisChanged = true;

        // Started external execution by Raise is completed
        private ManualResetEvent externalActionSignalFinished;
        // Indicates that the verification panel has started
        private bool isDialogVerificationPanelInRun = false;
        // Indicates that the verification process should be continued
        private bool isContinueVerification = false;
        // Indicates that the first generation of the dialog box is in progress. After the alert, the Dialog, which was started without a document, should be regenerated
        public bool isStartDialog = false;
        // Used to indicate the data of the Explorer form are in use
        private Object syncDialogDataSet = new System.Object();

        // Used for a long transaction (from the results builder) to consolidate the explorer-related action within transaction
        public bool isInTransaction = false;

        // Used for tracking form related events
        private bool isHandledDialogEvents = false;
        // Used for tracking application related events
        private bool isHandledApplicationEvents = false;
        // Used for tracking notification events
        private bool isHandledNotificationEvents = true;
        // Used for tracking opened Revit documents
        private bool isAnyDocumentOpened = false;
        // Indicates flow from Analysis to Explorer
        private bool isModelChanged = false;
        // Used for action on the main thread of execution
        internal void ResultsManager_Execution()
        {
            // With no external event there is no way to reach the Revit API context, so nothing is
            // queued and the selection handler is not attached either.
            if (null != externalEvent)
            {
                ResultsManager_AddSelectedResultsHandler();
                // The action and its argument must be stored before Raise, because the external
                // event handler reads them when Revit later calls it in the API context.
                externalAction = EActionExternal.OnExecuteManager;
                externalActionArgs = new ToHandleExternalAction(ResultsManager_Create);
                externalEvent.Raise();
            }

        }
        internal void ResultsManager_AddSelectedResultsHandler()
        {
            // Removing the handler before adding it keeps at most one subscription, so calling
            // this repeatedly never makes one SelectedResults event run the handler twice.
            ResultsManager.Command.SelectedResults -= Command_SelectedResults;
            ResultsManager.Command.SelectedResults += Command_SelectedResults;

        }
        // ResultsManager with an execution method.
        // First, we should have all the data about projects already displayed, that why external event handling is needed.
        private bool ResultsManager_Create(UIApplication app)
        {
            // Any exception from creating the executor is swallowed, and the finally block still
            // signals completion so the internal event queue is not left waiting.
            try
            {
                // Main program thread
                ResultsManager.Executor.Create(RevitDocument);
            }
            catch (Exception)
            {
                // Mechanisms of Failure Mode
            }
            finally
            {
                // Notifying message of data processing completion
                InternalEvent_SignalFinished();
            }
            // Determine from the new module the moment when the action completed
            return ResultsManager.Executor.Created;
        }

        private void ResultsManager_Run()
        {
            if(ResultsManager.Executor.Created)
            {
                ResultsManager.Executor.Instance.Run(Dialog_ResultsForm.GetActiveResultsGuid());
            }
        }
        private void Command_SelectedResults(object sender, SelectedResultsEventArgs e)
        {
            // A background thread keeps the caller from blocking on the results lookup and does
            // not keep the process alive on exit.
            ParameterizedThreadStart threadStart = DialogResultsFormSelectResults;
            var thread = new Thread(threadStart);
            thread.IsBackground = true;
            // The Guid is boxed into the thread argument and unboxed in
            // DialogResultsFormSelectResults, so the argument must always be a Guid.
            thread.Start(e.SelectedResultsGuid);
        }

        private void DialogResultsFormSelectResults(object obj)
        {
            if(ResultsManager.Executor.Created)
            {
                ResultsManager.Executor.Instance.TotalEventsExecute("OnSelectedResults", () => 
                                {  
                                    Guid guidPackage = (Guid)obj;
                                    RemoteResultsAccess remoteResultsAccess = RemoteResultsAccess.CreateRemoteResultsAccess(RevitDocument);
                                    // A local package takes priority; the remote descriptor is
                                    // only consulted when no local package exists, and model_name
                                    // stays empty when neither is found.
                                    ResultsPackage package = ((ResultsAccess)remoteResultsAccess).GetResultsPackage(guidPackage);
                                    string model_name = string.Empty;
                                    if(package != null)
                                    {
                                        model_name = package.ModelName;
                                    }
                                    else
                                    {
                                        ResultsPackageDescriptor pd = remoteResultsAccess.GetResultsPackageDescriptor(guidPackage);
                                        if(null != pd)
                                        {
                                            model_name = pd.ModelName;
                                        }
                                    }
                                    // Exceptions from selecting the results in the form are
                                    // ignored so a failed selection does not abort the executor's
                                    // event.
                                    try
                                    {
                                        Dialog_ResultsForm.SelectResults(model_name, guidPackage); // по guidPackage проверка, если таких результатов нет, то будут ошибки
                                    }
                                    catch (Exception)
                                    {}
                                },
                                null,
                                true);                
            }
        }

        #region Explorer Extension updated by using external events

        private EActionExternal externalAction = EActionExternal.Null;
        // External event handles a processing method of a results manager
        private Object externalActionArgs = null;
        /// <summary>
        /// Delegate for handling the event in the external method
        /// </summary>
        private ExternalEventHandler externalEventHandler = null;
        /// <summary>
        /// The context of the external event for working in external methods from UIAPI Revit
        /// </summary>
        private Autodesk.Revit.UI.ExternalEvent externalEvent = null;

        #endregion
        #region Results Builder Extension updated by using external events

        /// <summary>
        /// External events to results builder
        /// </summary>
        private ResultsBuilderExternalEvent resultsBuilderExternalEvent = null;
        public ResultsBuilderExternalEvent ResultsBuilderExternalEvent
        {
            get { return resultsBuilderExternalEvent; }
        }

        #endregion

        #region Using external event handing 

        // The object is to syncronize access to Explorer dialog internal structures
        private readonly Object syncInternalEvent = new Object();
        // The object is to comply with the sequence of actions in the Explorer in a multi-threaded way
        private readonly Object syncInternalEventExecute = new Object();

        /// <summary>
        /// Indicates whether the model to verify is remote
        /// </summary>
        public Dictionary<String, String> DataModelExtEvent = new Dictionary<String, String>();
        /// <summary>
        /// Stores a guid of analysis and a name for ResultsManager.GUID indicated
        /// </summary>
        public Dictionary<String, Dictionary<Guid, String>> DataAnalysisExtEvent = new Dictionary<String, Dictionary<Guid, String>>();
        /// <summary>
        /// Indicates which analysis was selected and their parameters
        /// </summary>
        public Dictionary<Guid, DialogDataProject.AnalysisParameters> DataAnalysisParametersExtEvent = new Dictionary<Guid, DialogDataProject.AnalysisParameters>();

        #endregion

        private Object syncVisualizerRegularData = new Object();
        private Object syncVisualizerComplementaryData = new Object();

        /// <summary>
        /// Create instance of the Explorer
        /// </summary>
        protected ResultsExplorerClass()
        {
            Visualizer_UseSelection = true;
            StartUpApp.ForceCultureInfo();
            // Initialize cross session cache
            DataCache_Initialize();
            // External events    
            externalEventHandler = new ResultsExplorerClass.ExternalEventHandler(External_OnRaiseEvent);
            // Create external event base for results form manager
            externalEvent = Autodesk.Revit.UI.ExternalEvent.Create(externalEventHandler);
            // Create instance of the class that provides mechanism to run event's handlers while
            // we wait terminate of external events to complete
            resultsBuilderExternalEvent = new ResultsBuilderExternalEvent();
            // initialize results queues
            eventHighPriorityQueue = new Queue<ResultsExplorerClass.InternalEvent>();
            // Both queues must exist before the timer starts below, because the Elapsed handler
            // can fire on a thread-pool thread as soon as Start is called.
            eventLowPriorityQueue = new Queue<ResultsExplorerClass.InternalEvent>();
            // Start the internal event queue
            signalInternalEventFinished = new ManualResetEvent(true);
            // The timer polls the internal event queues every InternalTimerPeriod milliseconds,
            // here 300 ms.
            QueueTimer = new System.Timers.Timer(InternalTimerPeriod);
            QueueTimer.Elapsed += InternalTimer_Elapsed;
            QueueTimer.Start();
            // Create dialogue
            Dialog_ResultsForm = new AvfSelectResultForm();
            Dialog_DataSet = new DialogDataSet();
            // Before fill out the dialog not need to show verification panel
            OnEvent_SetResultsDialogEventsHandlers(true);
            Dialog_IsVerificationPanelSet = false;
            isModelChanged = false;
            // The dialog gets the Revit main window as owner only when the process reports a main
            // window handle; with a zero handle it is shown without an owner.
            Dialog_ResultsForm.Show(Handle == IntPtr.Zero ? null : this);
        }

        /// <summary>
        /// Window handle of the hosting application
        /// </summary>
        public IntPtr Handle
        {
            // This is zero when the current process has no main window, which the constructor
            // checks before using this object as the dialog owner.
            get { return Process.GetCurrentProcess().MainWindowHandle; }
        }

        /// <summary>
        /// Current Revit document
        /// </summary>
        public Document RevitDocument { get; set; }

        /// <summary>
        /// Current Revit view
        /// </summary>
        protected View RevitView { get; set; }

        /// <summary>
        /// Disposing of the Explorer resources
        /// </summary>
        public void Dispose()
        {
            // The timer is disposed first so no further Elapsed callbacks start while the signal
            // and the form are being released.
            if (QueueTimer != null)
            {
                QueueTimer.Dispose();
            }
            QueueTimer = null;
            if(signalInternalEventFinished != null)
            {
                signalInternalEventFinished.Dispose();
            }
            // The form is disposed only if it is still alive, so calling Dispose after the user
            // has closed the dialog does not dispose it twice.
            if (null != Dialog_ResultsForm && !Dialog_ResultsForm.IsDisposed)
            {
                Dialog_ResultsForm.Dispose();
            }
            Dialog_ResultsForm = null;
        }
        /// <summary>
        /// Runs a new Explorer instance for Revit document be called from the command
        /// </summary>
        /// <param name="document">The project to revit</param>
        /// <param name="view">The view to revit</param>
        /// <param name="analysisFromManager">The id of analysis from ResultsManager</param>
        /// <param name="message">Running results</param>
        /// <returns></returns>
        protected internal Result Run(Document document, View view, Guid analysisFromManager, ref string message)
        {
            // Check dialog validity
            if (null == Dialog_ResultsForm || Dialog_ResultsForm.IsDisposed || !Dialog_ResultsForm.Visible)
            {
                message = ResultsExplorer.Properties.Resources.Dialog_CannotGetDialog;
                return Autodesk.Revit.UI.Result.Failed;
            }
            this.RevitDocument = document;
            Dialog_ResultsForm.RevitDocument = document; // Form (Explorer's dialog)
            GuidFromResultsManger = analysisFromManager;
            // A non-empty analysis id from ResultsManager marks the run as part of a results
            // builder transaction; an empty id clears the flag.
            isInTransaction = GuidFromResultsManger != Guid.Empty ? true : false;
            Dialog_ResultsForm.Focus();
            Dialog_OnChangedDocumentView(document, view);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        protected static void HandleException(System.Exception ex)
        {
            HandleError(ex.Message);
        }
        protected static void HandleError(string error, bool debugOnly)
        {
            // Messages flagged as debug-only are dropped and never shown to the user.
            if (debugOnly)
            {
            }
            else
            {
                HandleError(error);
            }
        }
        // Handle errors in the Dialog
        protected static void HandleError(string error)
        {
            HandleMessage(new KeyValuePair<string, string>(ResultsExplorer.Properties.Resources.String_CaptionError, error));
        }
        // Handle warnings in the Dialog
        protected static void HandleWarning(string warning)
        {
            HandleMessage(new KeyValuePair<string, string>(ResultsExplorer.Properties.Resources.String_CaptionWarning, warning));
        }
        // Handle messages in the Dialog
        protected static void HandleMessage(KeyValuePair<string, string> message)
        {
            RunTaskDialog(message.Key, message.Value);
        }
        #region Work with dialog
        protected static void HandleSignedOut(object args)
        {
            HandleMessage(new KeyValuePair<string, string>(ResultsExplorer.Properties.Resources.String_CaptionWarning, ResultsExplorer.Properties.Resources.Info_SignedOut));
            // The dialog is closed through Dialog_TryToInvoke so the Close runs on the form's
            // thread, and completion is signaled so queued events do not stall after sign-out.
            if (null != Instance)
            {
                Instance.Dialog_TryToInvoke(new System.Action(Instance.Dialog_ResultsForm.Close));
                Instance.InternalEvent_SignalFinished();
            }
        }
        protected static TaskDialogResult RunTaskDialog(string title, string message)
        {
            TaskDialog taskDialog = new TaskDialog(title);
            taskDialog.TitleAutoPrefix = false;
            taskDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
            taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
            taskDialog.MainInstruction = message;
            taskDialog.TitleAutoPrefix = false;
            return taskDialog.Show();
        }
        protected void RunHelp(object myUrl)
        {
            ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.ContextId, "CONC_RESULTS_EXPLORER_DIALOG");
            contextualHelp.Launch();
            // Completion is signaled after launching help so the internal event queue can
            // continue.
            InternalEvent_SignalFinished();
        }
        #endregion
        #region Dialog data cache

        internal static Dictionary<String, DialogDataProject> DataCacheProject
        {
            get; set;
        }
        internal static Dictionary<String, Dictionary<String, DialogDataView>> DataCacheView
        {
            get; set;
        }
        /// <summary>
        /// Stores verification results in memory
        /// </summary>
        protected internal static Dictionary<string, VerificationTablePanel.VerificationData> DataCacheVerification { get; set; }

        /// <summary>
        /// Initialize all cash variables
        /// </summary>
        internal static void DataCache_Initialize()
        {
            // Each cache has its own lock, so initializing one never blocks readers of the others.
            lock (syncDataCacheProject)
            {
                if (null == DataCacheProject)
                {
                    DataCacheProject = new Dictionary<String, DialogDataProject>();
                }
            }
            lock (syncDataCacheView)
            {
                if (null == DataCacheView)
                {
                    DataCacheView = new Dictionary<String, Dictionary<String, DialogDataView>>();
                }
            }
            lock (syncDataCacheVerification)
            {
                if (null == DataCacheVerification)
                {
                    DataCacheVerification = new Dictionary<String, VerificationTablePanel.VerificationData>();
                }
            }
        }
        /// <summary>
        /// Clear the data for verification table
        /// </summary>
        internal static void DataCache_RemoveVerification(string path)
        {
            lock (syncDataCacheVerification)
            {
                // A null or empty cache has nothing to remove, so the call is a no-op.
                if (DataCacheVerification.IsNullOrEmpty())
                {
                    return;
                }
                if (DataCacheVerification.ContainsKey(path))
                {
                    DataCacheVerification.Remove(path);
                }
            }
        }
        /// <summary>
        /// Clear overall project data
        /// </summary>
        /// <param name="keyProject"></param>
        internal static void DataCache_RemoveProject(string keyProject)
        {
            lock (syncDataCacheProject)
            {
                if (DataCacheProject.IsNullOrEmpty())
                {
                    return;
                }
                if (DataCacheProject.ContainsKey(keyProject))
                {
                    DataCacheProject.Remove(keyProject);
                }
            }
        }
        /// <summary>
        /// Clear all data about analysis
        /// </summary>
        /// <param name="keyProject"></param>
        internal static void DataCache_RemoveView(string keyProject)
        {
            lock (syncDataCacheView)
            {
                if (DataCacheView.IsNullOrEmpty())
                {
                    return;
                }
                if (DataCacheView.ContainsKey(keyProject))
                {
                    DataCacheView.Remove(keyProject);
                }
            }
        }
        /// <summary>
        /// Clear data about analysis for the detailed view consistently with one document
        /// </summary>
        /// <param name="keyProject"></param>
        /// <param name="keyView"></param>
        internal static void DataCache_RemoveView(string keyProject, string keyView)
        {
            lock (syncDataCacheView)
            {
                if (DataCacheView.IsNullOrEmpty())
                {
                    return;
                }
                if (DataCacheView.ContainsKey(keyProject))
                {
                    if (DataCacheView[keyProject].ContainsKey(keyView))
                    {
                        DataCacheView[keyProject].Remove(keyView);
                    }
                }
            }
        }
        /// <summary>
        /// Removes from the cache all views of results for the selected analysis
        /// </summary>
        /// <param name="keyProject">modal view</param>
        /// <param name="idAnalysis">analysis id</param>
        internal static void DataCache_RemoveViewByAnalysis(string keyProject, Guid idAnalysis)
        {
            lock (syncDataCacheView)
            {
                if (DataCacheView.IsNullOrEmpty())
                {
                    return;
                }
                if (DataCacheView.ContainsKey(keyProject))
                {
                    // The project's view dictionary is rebuilt without the views whose selected
                    // analysis matches idAnalysis; views of other projects are untouched.
                    DataCacheView[keyProject] = DataCacheView[keyProject]
                        .Where(data => !data.Value.SelectedAnalysisId.Equals(idAnalysis))
                        .ToDictionary(item => item.Key, item => item.Value);
                }
            }
        }
        /// <summary>
        /// Save overall data about document 
        /// </summary>
        /// <param name="path"></param>
        /// <param name="data"></param>
        internal static void DataCache_UpdateVerification(string path, VerificationTablePanel.VerificationData data)
        {
            // A null or empty path is ignored without error; an existing entry for the same path
            // is overwritten.
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            lock (syncDataCacheVerification)
            {
                if (null == DataCacheVerification)
                {
                    DataCacheVerification = new Dictionary<String, VerificationTablePanel.VerificationData>();
                }
                DataCacheVerification[path] = data;
            }
        }
        /// <summary>
        /// Save overall project data
        /// </summary>
        /// <param name="keyProject"></param>
        /// <param name="data"></param>
        internal static void DataCache_UpdateProject(string keyProject, DialogDataProject data)
        {
            if (String.IsNullOrEmpty(keyProject))
            {
                return;
            }
            lock (syncDataCacheProject)
            {
                if (null == DataCacheProject)
                {
                    DataCacheProject = new Dictionary<String, DialogDataProject>();
                }
                // Assigning by key overwrites an existing project entry instead of throwing as Add
                // would.
                DataCacheProject[keyProject] = data;
            }
        }
        /// <summary>
        /// Save analysis data for detailed view for one document
        /// </summary>
        /// <param name="keyProject"></param>
        /// <param name="keyView"></param>
        /// <param name="data"></param>
        internal static void DataCache_UpdateView(string keyProject, string keyView, DialogDataView data)
        {
            if (String.IsNullOrEmpty(keyProject) || String.IsNullOrEmpty(keyView))
            {
                return;
            }
            lock (syncDataCacheView)
            {
                if (null == DataCacheView)
                {
                    DataCacheView = new Dictionary<String, Dictionary<String, DialogDataView>>();
                }
                if (!DataCacheView.ContainsKey(keyProject))
                {
                    DataCacheView.Add(keyProject, new Dictionary<String, DialogDataView>());
                }
                // A new DialogDataView is built from data, so the cache never holds the caller's
                // instance.
                DataCacheView[keyProject][keyView] = new DialogDataView(data);
            }
        }
        /// <summary>
        /// Get verification data by path to the model
        /// </summary>
        /// <param name="path">the full model path</param>
        /// <returns></returns>
        internal static VerificationTablePanel.VerificationData DataCache_GetVerification(string path)
        {
            // The null check runs outside the lock; path must not be null, since TryGetValue
            // throws ArgumentNullException for a null key.
            if (null == DataCacheVerification)
            {
                return null;
            }
            lock (syncDataCacheVerification)
            {
                VerificationTablePanel.VerificationData data;
                if (DataCacheVerification.TryGetValue(path, out data))
                {
                    return data;
                }
                return null;
            }
        }
        internal static DialogDataProject DataCache_GetProject(string keyProject)
        {
            if (null == DataCacheProject)
            {
                return null;
            }
            lock (syncDataCacheProject)
            {
                DialogDataProject data;
                if (DataCacheProject.TryGetValue(keyProject, out data))
                {
                    return data;
                }
                return null;
            }
        }
        internal static DialogDataView DataCache_GetView(string keyProject, string keyView)
        {
            if (null == DataCacheView)
            {
                return null;
            }
            if (String.IsNullOrEmpty(keyProject) || String.IsNullOrEmpty(keyView))
            {
                return null;
            }
            lock (syncDataCacheView)
            {
                if (DataCacheView.ContainsKey(keyProject))
                {
                    if (DataCacheView[keyProject].ContainsKey(keyView))
                    {
                        // The caller receives a new DialogDataView built from the cached one,
                        // never the cached instance itself.
                        return new DialogDataView(DataCacheView[keyProject][keyView]);
                    }
                    return null;
                }
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Explorer's dialog
        /// </summary>
        protected AvfSelectResultForm Dialog_ResultsForm { get; set; }

        /// <summary>
        /// Data for the methods used to fill the dialog
        /// </summary>
        protected DialogDataSet Dialog_DataSet { get; set; }

        /// <summary>
        /// Verification table visibility is set
        /// </summary>
        protected bool Dialog_IsVerificationPanelSet { get; set; }
        #region Valid after closing the form 

        /// <summary>
        /// Selection for the Explorer's dialog
        /// </summary>
        /// <returns></returns>
        public Guid GuidToResultsManger()
        {
            // Returns Guid.Empty when no view data has been loaded, for example when the project
            // failed to load.
            return Dialog_DataSet.View != null ? Dialog_DataSet.View.SelectedAnalysisId : Guid.Empty;
        }
        /// <summary>
        /// Initial ResultsManager selection
        /// </summary>
        public Guid GuidFromResultsManger { get; set; }

        #endregion
        #region Private methods

        protected bool Dialog_IsVisible()
        {
            return null != Dialog_ResultsForm && !Dialog_ResultsForm.IsDisposed && Dialog_ResultsForm.Visible;
        }
        public void Dialog_Focus()
        {
            if (Dialog_IsVisible())
            {
                Dialog_ResultsForm.Focus();
            }
        }
        protected bool Dialog_IsVerificationCancelled()
        {
            return !isContinueVerification;
        }
        protected virtual void Dialog_OnChangedDocumentView(Document document, View view)
        {
            // Reading PathName is only a probe: it throws InvalidObjectException when the document
            // is no longer valid, and then the event is finished without touching the form.
            try
            {
                string path = document.PathName;
            }
            catch (Autodesk.Revit.Exceptions.InvalidObjectException)
            {
                InternalEvent_SignalFinished();
                return;
            }
            #region Fill the Form

            bool toRefresh;
            bool toRefreshView;
            isAnyDocumentOpened = true;
            // A full reload is needed when no project or view data is loaded or when the document
            // differs from the current one.
            toRefresh = Dialog_DataSet.Project == null || Dialog_DataSet.View == null || RevitDocument != document;
            RevitDocument = document;
            // Each event below is unsubscribed and then resubscribed, so switching documents or
            // views many times leaves exactly one subscription per handler.
            ResultsAccess.PackagesStatusChanged -= ResultsAccess_PackagesStatusChanged;
            ResultsAccess.PackagesStatusChanged += ResultsAccess_PackagesStatusChanged;
            RemoteResultsAccess.ResultsDescriptorsChanged -= RemoteResultsAccess_ResultsDescriptorsChanged;
            RemoteResultsAccess.ResultsDescriptorsChanged += RemoteResultsAccess_ResultsDescriptorsChanged;
            ResultsAccess.PackagesAdded -= ResultsAccess_PackagesAdded;
            ResultsAccess.PackagesAdded += ResultsAccess_PackagesAdded;
            ResultsAccess.PackagesDeleted -= ResultsAccess_PackagesDeleted;
            ResultsAccess.PackagesDeleted += ResultsAccess_PackagesDeleted;
            ResultsAccess.PackagesModified -= ResultsAccess_PackedModified;
            ResultsAccess.PackagesModified += ResultsAccess_PackedModified;
            ResultsProvidersEventsManager.ProviderEvent -= ResultsProvidersEventsManager_ProviderEvent;
            ResultsProvidersEventsManager.ProviderEvent += ResultsProvidersEventsManager_ProviderEvent;
            // Only the view part is refreshed when the document is unchanged but the active view
            // differs.
            toRefreshView = RevitView != view ? true : false;
            RevitView = view;
            Dialog_TryToInvoke(new System.Action(Dialog_SetCaption));
            // A ResultsManager analysis id forces a full reload even for the same document, and it
            // is cleared afterwards so later view changes do not reload again.
            if (toRefresh || GuidFromResultsManger != Guid.Empty)
            {
                Dialog_TryToInvoke(new DelegateToSetText(Dialog_ResultsForm.SetStatusText), ResultsExplorer.Properties.Resources.Dialog_Connecting);
                Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetGridPanelVisible), false);
                Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetVerificationPanelVisible), false);
                Dialog_OnShowProject();
                GuidFromResultsManger = Guid.Empty;
            }
            else if (toRefreshView)
            {
                Dialog_OnShowView();
            }
            else
            {
                // With neither document nor view changed, only the grid is shown again and the
                // event is marked finished.
                Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetGridPanelVisible), true);
                InternalEvent_SignalFinished();
            }
            #endregion
        }

        // Use RemoteResults.ResultsProvidersEventsManager_ProviderEvent upon events completion
        #region From RemoteResults.ResultsProvidersEventsManager_ProviderEvent

        public void ResultsProvidersEventsManager_ProviderEvent(object sender, ResultsProviderEventArgs e)
        {
            ResultsProviderEventType eventType = e.Type;
            // Only model download failures are reported; all other provider events are ignored and
            // do not signal completion here.
            if (ResultsProviderEventType.ModelDownloadFailed == eventType)
            {
                System.Windows.Forms.MessageBox.Show(String.Format("Description =   {0}", e.Message.Description));
                InternalEvent_SignalFinished();
            }
        }

        /// <summary>
        /// RemoteResults.ResultsDescriptorsChanged event handler
        /// This event used to maintain:
        /// Analysis added, analysis removed, analysis get remote
        /// Remote changes in analysis might be made before the work with the document started and
        /// will never be triggered
        /// </summary>
        public void RemoteResultsAccess_ResultsDescriptorsChanged(object sender, ResultsDescriptorsChangedEventArgs e)
        {
            switch (e.Action)
            {
                case ResultsDescriptorsChangedAction.Added:
                    {
                        // Added descriptors make the event's document the current one before each
                        // analysis is reported.
                        RevitDocument = e.Document;
                        foreach (ResultsPackageDescriptor package in e.Descriptors)
                        {
                            OnEvent_Revit_AnalysisCompleted(e.Document.PathName, package.ModelName, package.PackageGuid, package.AnalysisName);
                        }
                    }
                    break;
                case ResultsDescriptorsChangedAction.Removed:
                    {
                        foreach (ResultsPackageDescriptor package in e.Descriptors)
                        {
                            OnEvent_Revit_AnalysisRemoved(e.Document, e.Document.PathName, package.ModelName, package.PackageGuid);
                        }
                    }
                    break;
                default:
                    break; // Everything else is ignored is unsupported
            }
        }
        #endregion
        #region From ResultsAccess

        /// <summary>
        /// ResultsAccess.PackagesDeleted event handler
        /// This event used to maintain analysis removed
        /// </summary>
        public void ResultsAccess_PackagesDeleted(object sender, PackagesDeletedEventArgs e)
        {
            foreach (Guid guid in e.DeletedPackages)
            {
                string model_path = string.Empty;
                // model_path stays empty when no project data is loaded or no model in it contains
                // the deleted package.
                if (Dialog_DataSet.Project != null)
                {
                    foreach (string model in Dialog_DataSet.Project.DataAnalysis.Keys)
                    {
                        if (Dialog_DataSet.Project.DataAnalysis[model].Keys.Contains(guid))
                        {
                            model_path = model;
                            break;
                        }
                    }
                }
                OnEvent_Revit_AnalysisRemoved(e.Document, e.Document.PathName, model_path, guid); // If model dosn't contain the result nothing happend any way
            }
        }
        /// <summary>
        /// ResultsAccess.PackagesStatusChanged event handler
        /// This event used to maintain analysis status changed
        /// </summary>
        public void ResultsAccess_PackagesStatusChanged(object sender, PackagesStatusChangedEventArgs e)
        {
            ResultsAccess access = ResultsAccess.CreateResultsAccess(e.Document);
            foreach (Guid package in e.ChangedPackages)
            {
                ResultsPackage updated_package = access.GetResultsPackage(package);
                foreach (ResultsPackage current_package in access.ResultsPackages)
                {
                    OnEvent_Revit_AnalysisChanged(package);
                }
            }
        }
        /// <summary>
        /// ResultsAccess.PackagesAdded event handler
        /// This event used to maintain:
        /// Analysis added, analysis removed, analysis get remote
        /// Analysis changed triggered (from completed/did not run to completed)
        /// </summary>
        public void ResultsAccess_PackagesAdded(object sender, PackagesAddedEventArgs e)
        {
            ResultsAccess access = ResultsAccess.CreateResultsAccess(e.Document);
            foreach (Guid package in e.AddedPackages)
            {
                ResultsPackage current_package = access.GetResultsPackage(package);
                OnEvent_Revit_AnalysisCompleted(e.Document.PathName, current_package.ModelName, current_package.GUID, current_package.AnalysisName);
            }
        }
        /// <summary>
        /// ResultsAccess.PackagesModified event handler
        /// This event used to maintain:
        /// Analysis added, analysis removed, analysis get remote
        /// Analysis changed triggered (from completed/did not run to completed)
        /// </summary>
        public void ResultsAccess_PackedModified(object sender, PackagesModifiedEventArgs e)
        {
            ResultsAccess access = ResultsAccess.CreateResultsAccess(e.Document);
            foreach (Guid package in e.AddedPackages)  // e.ModifiedPackages doesn't work. Revit bug.
            {
                ResultsPackage current_package = access.GetResultsPackage(package);
                OnEvent_Revit_AnalysisModified(e.Document.PathName, current_package.ModelName, current_package.GUID, current_package.AnalysisName);
            }
        }

        #endregion
        #region From Revit events (needed to handle to fill the dialog)
        protected virtual void Dialog_OnShowView()
        {
            try
            {
                #region View data's found
                DialogDataView viewData;
                // View data is cached per Revit view, keyed by the view's UniqueId.
                if (!Dialog_ReadDataViewFromCache(Dialog_DataSet.Project, RevitView.UniqueId.ToString(), out viewData))
                {
                    // Building new view data uses the current selection; a missing analysis or
                    // load case key throws and is reported by the catch block below.
                    if (Project_GetDialogDataView(Dialog_DataSet.Project, Dialog_DataSet.View.SelectedModelId, Dialog_DataSet.View.SelectedAnalysisId, Dialog_DataSet.View.SelectedLoadCaseId,
                        Dialog_DataSet.Project.DataLoadCase[Dialog_DataSet.View.SelectedAnalysisId][Dialog_DataSet.View.SelectedLoadCaseId], out viewData) && isDialogKeepSelectionForNewView)
                    {
                        // The previous view's state is copied only when
                        // isDialogKeepSelectionForNewView is set, which is false by default.
                        Dialog_DataSet.View.CopyViewStateTo(viewData);
                    }
                }
                // When no view data could be found or built, the form keeps showing its previous
                // content.
                if(null != viewData)
                {
                    Dialog_DataSet.View = viewData;
                    Dialog_TryToInvoke(new System.Action(Dialog_ResultsForm.ShowProject));
                    Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetGridPanelVisible), true);
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // The state of the Explorer is clean
                InternalEvent_SignalFinished();
            }
        }
        /// <summary>
        /// Fill out Dialog with valid data 
        /// </summary>
        protected virtual void Dialog_OnShowProject()
        {
            bool is_loaded = true;
            DialogDataProject projectData = null;
            DialogDataView viewData = null;
            try
            {
                #region Load the project and view data
                // Project and view are cleared under the data set lock so other threads never see
                // a project paired with a view from the previous document.
                lock (syncDialogDataSet)
                {
                    Dialog_DataSet.Project = null;
                    Dialog_DataSet.View = null;
                }
                // On a cache hit with no ResultsManager id, the cached view data for this view is
                // preferred and built only when missing.
                if ((is_loaded = Dialog_ReadDataProjectFromCache(RevitDocument, RevitDocument.PathName, out projectData)))
                {
                    if (GuidExtensions.IsNullOrEmpty(GuidFromResultsManger))
                    {
                        if (!Dialog_ReadDataViewFromCache(projectData, RevitView.UniqueId.ToString(), out viewData))
                        {
                            is_loaded = Project_GetDialogDataView(projectData, out viewData);
                        }
                    }
                    else
                    {
                        // With a ResultsManager id, view data is always rebuilt from the project
                        // so the requested analysis is applied instead of a cached view.
                        is_loaded = Project_GetDialogDataView(projectData, out viewData);
                    }
                }
                else
                {
                    // Projects missing from the cache are read and verified from the document
                    // path, which yields both project and view data.
                    is_loaded = Dialog_ReadDataProjectVerified(RevitDocument.PathName,  out projectData, out viewData);                    
                }
                if (is_loaded)
                {
                    lock (syncDialogDataSet)
                    {
                        Dialog_DataSet.Project = projectData;
                        // The project cache is keyed by projectData.Id, which need not be the
                        // document path used for the lookup above.
                        DataCache_UpdateProject(projectData.Id, Dialog_DataSet.Project);
                        Dialog_DataSet.View = viewData;
                    }
                    Dialog_TryToInvoke(new System.Action(Dialog_ResultsForm.ShowProject));
                    // Set complementary data state
                    Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetVerificationPanelVisible), false);
                    Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetGridPanelVisible), true);
                }
                else
                {
                    // When loading fails, only the form status is switched and the grid stays
                    // hidden.
                    Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatus), true);
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // The state of the Explorer is clean
                InternalEvent_SignalFinished();
            }
        }
        #endregion
        #endregion
    }
}
