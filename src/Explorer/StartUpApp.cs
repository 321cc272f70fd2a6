using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.StructuralRibbon;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using System.Windows.Forms;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.ApplicationServices;
using System.Globalization;
using ResultsExplorer.Updaters;
using ResultsExplorer.Explorer;
using System.Threading;

namespace ResultsExplorer.Addin
{
    /// <summary>
    /// Revit application entry point. It builds the two ribbon buttons, keeps their enabled state
    /// in line with the document's results, and forwards document and view events to the explorer
    /// and manager. It is active only for the Revit and Revit Structure products.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class StartUpApp : IExternalApplication
    {
        /// <summary>
        /// Updater listening to load case and load combination changes
        /// </summary>
        internal static LoadsUpdater loadsUpdater = null;
        
        /// <summary>
        /// Special string for analysis
        /// </summary>
        private const string COMMAND_ANALYSIS_IN_CLOUD = "Autodesk.Stratus.Client.Revit.Addin.AnalysisCmd";

        /// <summary>
        /// <see cref="ResultsManagerCommand"/>
        /// </summary>
        public const string COMMAND_RESULTS_MANAGER = "ResultsExplorer.Addin.ResultsManagerCommand";

        /// <summary>
        /// <see cref="ResultsCmd"/>
        /// </summary>
        public const string COMMAND_RESULTS_EXPLORER = "ResultsExplorer.Addin.ResultsCmd";

        /// <summary>
        /// Force the culture info
        /// </summary>
        public static CultureInfo ForcedCulture = null;

        /// <summary>
        /// Application instance for general usage
        /// </summary>
        private UIControlledApplication app = null;
        /// <summary>
        /// Registered in the constructor so it is active before OnStartup touches any dependency.
        /// </summary>
        public StartUpApp()
        {
            // AppDomain.AssemblyResolve needed for Autodesk.Graphics.dll is not found
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            //This handler is called only when the common language runtime tries to bind to the assembly and fails.
            //Retrieve the list of referenced assemblies in an array of AssemblyName.
            Assembly MyAssembly, objExecutingAssemblies;
            string strTempAssmbPath = "";
            objExecutingAssemblies = Assembly.GetExecutingAssembly();
            AssemblyName[] arrReferencedAssmbNames = objExecutingAssemblies.GetReferencedAssemblies();

            //Loop through the array of referenced assembly names.
            foreach (AssemblyName strAssmbName in arrReferencedAssmbNames)
            {
                //Check for the assembly names that have raised the "AssemblyResolve" event.
                if (strAssmbName.FullName.Equals(args.Name))
                {
                    MyAssembly = objExecutingAssemblies;

                    //Build the path of the assembly from where it has to be loaded.
                    strTempAssmbPath = string.Format("{0}\\{1}.dll", Directory.GetParent(MyAssembly.Location).FullName, strAssmbName.Name);
                    if (File.Exists(strTempAssmbPath))
                        return Assembly.LoadFile(strTempAssmbPath);
                    // A matching name with no file on disk ends the search and returns null.
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Called at the start of each command because culture is per thread. Before startup,
        /// ForcedCulture is null and the thread keeps its culture.
        /// </summary>
        public static void ForceCultureInfo()
        {
            if (ForcedCulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = ForcedCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = ForcedCulture;
            }
        }

        /// <summary>
        /// For other products startup returned early and registered nothing, so there is nothing to
        /// undo.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
             //Unregister our updater
            if ((application.ControlledApplication.Product != ProductType.Revit) &&
                (application.ControlledApplication.Product != ProductType.Structure))
            {
                return Result.Succeeded;
            }

            if (loadsUpdater != null)
            {
                if (UpdaterRegistry.IsUpdaterRegistered(loadsUpdater.GetUpdaterId()))
                {
                    UpdaterRegistry.UnregisterUpdater(loadsUpdater.GetUpdaterId());
                }
            }

            if (ResultsExplorerClass.Instance != null)
            {
                ResultsExplorerClass.Instance.Dispose();
            }
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            // The resolver must be hooked first. OnStartupInternal uses StructuralRibbon types,
            // which are bound when that method is first compiled, so the handler that locates
            // StructuralRibbon.dll must already be in place.
            StructuralRibbonResolver.Initialize(application);
            return OnStartupInternal(application);
        }

        public bool IsUr1()
        {
            //ssonet.DLL version is 2020.0.XYZZ where x=position after 2020; yy=UR + 1...
            var path = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "ssonet.dll");
            var v = System.Diagnostics.FileVersionInfo.GetVersionInfo(path);
            if (v.ProductPrivatePart < 322) //...so this is to check if it is UR1 and over
                return false;
            else
                return true;
        }

        public Result OnStartupInternal(UIControlledApplication application)
        {
            if ((application.ControlledApplication.Product != ProductType.Revit) &&
                 (application.ControlledApplication.Product != ProductType.Structure))
            {
                // Returns before any buttons, events or updater are set up.
                return Result.Cancelled; //not cased for Results Explorer
            }

            // app must be set before GetLocale, which reads its language.
            this.app = application;
            // Languages not listed in GetLocale fall back to en-US.
            ForcedCulture = new System.Globalization.CultureInfo(GetLocale());

            // Find out where my DLL is located
            string entryFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Create the ribbon panel with two buttons
            StructuralRibbonPanel panel = StructuralRibbonIntegrator.AnalyzePanel("Structural Analysis", Properties.Resources.SA_panelName, 100);

            // The button names "ResultsManager" and "ResultsExplorer" are the keys later passed to
            // EnableItem, so they must stay in step. The command strings must be the full type
            // names of the command classes.
            StructuralRibbonIntegrator.PushButton(Autodesk.Revit.UI.Tab.Analyze.ToString(), panel.Name,
                                                    "ResultsManager",//name
                                                    LineBreakOnFirstSpace(Properties.Resources.String_ResultsManager),//text
                                                    400,//positon
                                                    Assembly.GetExecutingAssembly().Location, //location
                                                    COMMAND_RESULTS_MANAGER,  //command
                                                    new BitmapImage(new Uri(Path.Combine(entryFolder, "Icons\\Results_16.png"), UriKind.Absolute)), // small
                                                    new BitmapImage(new Uri(Path.Combine(entryFolder, "Icons\\ResultsManager_32.png"), UriKind.Absolute)), // large
                                                    Properties.Resources.String_ResultsManager_Tittle,//tooltip
                                                    Properties.Resources.String_ResultsManager_LongDescription,//longDescription
                                                    null, //videoText
                                                    "CONC_RESULTS_MANAGER_DIALOG" //longDescritionHelpTopic
        );

            // Results Manager is enabled whether or not a document is open.
            StructuralRibbonIntegrator.EnableItem("ResultsManager", true);

            StructuralRibbonIntegrator.PushButton(Autodesk.Revit.UI.Tab.Analyze.ToString(), panel.Name,
                                                                                 "ResultsExplorer",// name
                                                                                 LineBreakOnFirstSpace(Properties.Resources.String_ResultsExplorer), //text
                                                                                 500, //position
                                                                                 Assembly.GetExecutingAssembly().Location, //location
                                                                                 COMMAND_RESULTS_EXPLORER,  //command
                                                                                 new BitmapImage(new Uri(Path.Combine(entryFolder, "Icons\\Results_16.png"), UriKind.Absolute)), // small
                                                                                 new BitmapImage(new Uri(Path.Combine(entryFolder, "Icons\\Results_32.png"), UriKind.Absolute)), // large
                                                                                 Properties.Resources.String_ResultsExplorer_Tittle, // tooltip
                                                                                 Properties.Resources.String_ResultsExplorer_LongDescription, //longDescription
                                                                                 null, //videoText
                                                                                 "CONC_RESULTS_EXPLORER_DIALOG" //longDescritionHelpTopic
                                                                                 );
            
            if (application != null)
            {
                application.ControlledApplication.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(ControlledApplication_DocumentCreated);
                application.ControlledApplication.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(ControlledApplication_DocumentOpened);
                application.ControlledApplication.DocumentClosing +=new EventHandler<DocumentClosingEventArgs>(ControlledApplication_DocumentClosing);
                application.ControlledApplication.DocumentClosed += new EventHandler<DocumentClosedEventArgs>(ControlledApplication_DocumentClosed);
                application.ControlledApplication.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(ControlledApplication_DocumentSavedAs);
                application.ViewActivated += new EventHandler<ViewActivatedEventArgs>(application_ViewActivated);
                application.ControlledApplication.DocumentChanged += new EventHandler<DocumentChangedEventArgs>(ControlledApplication_DocumentChanged);
            }

            // Register an Updater, so we can listen to model changes.
            loadsUpdater = new LoadsUpdater();
            // The updater must be registered before AddTrigger, which refers to its id.
            UpdaterRegistry.RegisterUpdater(loadsUpdater);

            // Setup filter to get notified when elements are added/deleted.
            ElementClassFilter loadCaseFilter = new ElementClassFilter(typeof(LoadCase));
            ElementClassFilter loadCombinationFilter = new ElementClassFilter(typeof(LoadCombination));
            // Load combinations trigger on addition and deletion; load cases trigger on deletion
            // only.
            UpdaterRegistry.AddTrigger(loadsUpdater.GetUpdaterId(), loadCombinationFilter, Element.GetChangeTypeElementAddition());
            UpdaterRegistry.AddTrigger(loadsUpdater.GetUpdaterId(), loadCaseFilter, Element.GetChangeTypeElementDeletion());
            UpdaterRegistry.AddTrigger(loadsUpdater.GetUpdaterId(), loadCombinationFilter, Element.GetChangeTypeElementDeletion());

            return Result.Succeeded;
        }

        private void ControlledApplication_DocumentClosed(object sender, DocumentClosedEventArgs e)
        {
            // Next method assures to reset the new reference
            ResultsExplorerClass.OnEvent_Revit_DocumentClosed(sender, e);
        }

        private void ControlledApplication_DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            // Only a successful save-as is forwarded to the explorer.
            if (e.Status == RevitAPIEventStatus.Succeeded)
            {
                ResultsExplorerClass.OnEvent_Revit_DocumentSavedAs(sender, e);
            }
        }

        private void ControlledApplication_DocumentCreated(object sender, DocumentCreatedEventArgs e)
        {
            // Subscribe to ONLY ONE event. In 2021 ResultsBuilder is an auto-update Api, and in this way it is not needed to subscribe to other events
            ResultsAccess.PackagesAdded -= ResultsAccess_PackagesAdded;
            // Remove then add keeps exactly one subscription to each static event, however many
            // documents are created or opened.
            ResultsAccess.PackagesAdded += ResultsAccess_PackagesAdded;
            ResultsAccess.PackagesDeleted -= ResultsAccess_PackagesDeleted;
            ResultsAccess.PackagesDeleted += ResultsAccess_PackagesDeleted;

            EnableRBandRE(e.Document);
            ResultsManager.Executor.Update(e.Document);
        }

        private void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            // Subscribe to ONLY ONE event. In 2021 ResultsBuilder is an auto-update Api, and in this way it is not needed to subscribe to other events
            ResultsAccess.PackagesAdded -= ResultsAccess_PackagesAdded;
            ResultsAccess.PackagesDeleted -= ResultsAccess_PackagesDeleted;
            ResultsAccess.PackagesAdded += ResultsAccess_PackagesAdded;
            ResultsAccess.PackagesDeleted += ResultsAccess_PackagesDeleted;

            EnableRBandRE(e.Document);

            // Next method assures to rest & attach Events in current Dialog attached to the new document just opened
            ResultsExplorerClass.OnEvent_Revit_DocumentOpened(sender, e);
            ResultsManager.Executor.Update(e.Document);
        }

        private void ControlledApplication_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // Undo operations are ignored; only commits and redos refresh the explorer and
            // manager.
            if (e.Operation == UndoOperation.TransactionCommitted || e.Operation == UndoOperation.TransactionRedone)
            {
                Document doc = e.GetDocument();
                if (doc != null)
                {
                    // Prevent infinite loop 
                    if (ResultsManager.Executor.ActiveActionKey != "OnViewElements")

                    {
                        ResultsExplorerClass.OnEvent_Revit_ModelChanged(doc);
                        ResultsManager.Executor.Update(doc);
                    }
                }
            }
        }

        private void application_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            // Ribbon state is refreshed even while OnViewElements is active; only the explorer and
            // manager updates are skipped.
            EnableRBandRE(e.Document);
            // Prevent infinite loop when clicking "View Results" icon from ResultsManager
            if (ResultsManager.Executor.ActiveActionKey != "OnViewElements")
            {
                // Next method assures to update Views in "In Progress" window (when change Revit active view)
                ResultsExplorerClass.OnEvent_Revit_ViewActivated(sender, e);
                ResultsManager.Executor.Update(e.Document);
            }
        }

        private void ControlledApplication_DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // Unsubscribe events to avoid duplicated evens when opening a new document
            if (ResultsExplorerClass.Instance != null)
            {
                //IMPORTANT: One method that RE have to implement Results before opening
                //If current opened document is closed (Explorer opened or not) RE has to auto-select another previous Results of opened document
                ResultsAccess.PackagesStatusChanged -= ResultsExplorerClass.Instance.ResultsAccess_PackagesStatusChanged;

                //IMPORTANT: Without it, dialog refresh too many times after Editing Results (duplicated events)
                ResultsAccess.PackagesAdded -= ResultsExplorerClass.Instance.ResultsAccess_PackagesAdded;
                ResultsAccess.PackagesDeleted -= ResultsExplorerClass.Instance.ResultsAccess_PackagesDeleted;
                ResultsAccess.PackagesModified -= ResultsExplorerClass.Instance.ResultsAccess_PackedModified;

                //IMPORTANT: Without it remote results after editing the explorer window are duplicated every time (duplicated events)
                ResultsProvidersEventsManager.ProviderEvent -= ResultsExplorerClass.Instance.ResultsProvidersEventsManager_ProviderEvent;
                RemoteResultsAccess.ResultsDescriptorsChanged -= ResultsExplorerClass.Instance.RemoteResultsAccess_ResultsDescriptorsChanged;
            }
            // Next method assures to unsubscribe events in Form, and the garbage collector will clean up the resources used in the form if there are no object references. 
            ResultsExplorerClass.OnEvent_Revit_DocumentClosing(sender, e);

            EnableRBandRE(e.Document);
            ResultsManager.Executor.Update(null);
        }

        /// <summary>
        /// The explorer button is enabled when the document has at least one local results package
        /// or, failing that, at least one remote descriptor. The manager button is always enabled.
        /// A null document leaves the explorer disabled.
        /// </summary>
        private void EnableRBandRE(Document doc)
        {
            bool enableRE = false;
            if (doc != null)
            {
                // Removed first so each call leaves at most one subscription. It is re-added only
                // when no local package exists, so a later descriptor change can enable the
                // button.
                RemoteResultsAccess.ResultsDescriptorsChanged -= ResultsAccess_ResultsDescriptorsChanged;

                ResultsAccess access = RemoteResultsAccess.CreateRemoteResultsAccess(doc);
                // Any single element is enough; the loop only tests whether the collection is
                // empty.
                foreach (ResultsPackage package in access.ResultsPackages)
                {
                    enableRE = true;
                    break;
                }
                if (!enableRE)
                {
                    RemoteResultsAccess.ResultsDescriptorsChanged += ResultsAccess_ResultsDescriptorsChanged;
                    foreach (ResultsPackageDescriptor package in access.ResultsDescriptors)
                    {
                        enableRE = true;
                        break;
                    }
                }
            }
          
            StructuralRibbonIntegrator.EnableItem("ResultsManager", true);
            StructuralRibbonIntegrator.EnableItem("ResultsExplorer", enableRE);
        }

        private string LineBreakOnFirstSpace(string text)
        {
            // Example: "Results Manager" becomes "Results\nManager" for a two-line button caption.
            // Because of index > 0, a text with no space, or one starting with a space, is
            // returned unchanged.
            int index = text.IndexOf(" ");
            if (index > 0)
                return text.Remove(index, 1).Insert(index, "\n");
            else
                return text;
        }

       private void ResultsAccess_PackagesDeleted(object sender, PackagesDeletedEventArgs e)
        {
            EnableRBandRE(e.Document);
        }
        private void ResultsAccess_PackagesAdded(object sender, PackagesAddedEventArgs e)
        {
            EnableRBandRE(e.Document);
        }
        private void ResultsAccess_ResultsDescriptorsChanged(object sender, ResultsDescriptorsChangedEventArgs e)
        {
            EnableRBandRE(e.Document);
        }

        /// <summary>
        /// Maps Revit's UI language to a culture name. Any language not listed, including English,
        /// gives en-US.
        /// </summary>
        private string GetLocale()
        {
            string locale = "en-US";
            switch (app.ControlledApplication.Language)
            {
                case LanguageType.German: { locale = "de-DE"; break; }
                case LanguageType.Spanish: { locale = "es-ES"; break; }
                case LanguageType.French: { locale = "fr-FR"; break; }
                case LanguageType.Italian: { locale = "it-IT"; break; }
                case LanguageType.Dutch: { locale = "nl-NL"; break; }
                case LanguageType.Chinese_Simplified: { locale = "zh-CN"; break; }
                case LanguageType.Chinese_Traditional: { locale = "zh-TW"; break; }
                case LanguageType.Japanese: { locale = "ja-JP"; break; }
                case LanguageType.Korean: { locale = "ko-KR"; break; }
                case LanguageType.Russian: { locale = "ru-RU"; break; }
                case LanguageType.Czech: { locale = "cs-CZ"; break; }
                case LanguageType.Polish: { locale = "pl-PL"; break; }
                case LanguageType.Hungarian: { locale = "hu-HU"; break; }
                case LanguageType.Brazilian_Portuguese: { locale = "pt-BR"; break; }
            }

            return locale;
        }
    }

    /// <summary>
    /// For Bug 888019
    /// UI callbacks are being issued to the event handler after the Revit
    /// transaction has been committed. This appears to be new behaviour since
    /// Revit 2017. This should be checked against other applications to see if
    /// the forced loading of StructuralRibbon.dll is a good enough fix or this
    /// workaround needs integration into this code.
    /// Workaround integrated into current StructuralRibbon.dll
    /// </summary>
    internal static class StructuralRibbonResolver
    {
        private static string structuralRibbonFileName = "StructuralRibbon.dll";
        private static UIControlledApplication application;

        /// <summary>
        /// Hooks a second AssemblyResolve handler that answers only for StructuralRibbon.dll. It
        /// loads the file from the shared plug-ins folder and runs its static Startup with the
        /// Revit application.
        /// </summary>
        public static void Initialize(UIControlledApplication application)
        {
            // Stored because Startup is invoked later, inside the resolve callback, and needs the
            // application.
            StructuralRibbonResolver.application = application;
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        private static string GetFileNameFromAssemblyName(string fullName)
        {
            // Example: "StructuralRibbon, Version=..., Culture=neutral" gives
            // "StructuralRibbon.dll"; a bare name just gets ".dll" appended.
            string name = fullName;
            if (name.IndexOf(",") > -1)
                return name.Substring(0, name.IndexOf(",")) + ".dll";
            else
                return name + ".dll";
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string fileName = GetFileNameFromAssemblyName(args.Name);
            // The comparison ignores case. Every other assembly is left to other handlers.
            if (string.Compare(fileName, structuralRibbonFileName, true) != 0)
                return null;
            string assemblyFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Autodesk", "ApplicationPlugins");
            // Searches every subfolder under CommonApplicationData\Autodesk\ApplicationPlugins and
            // takes the first hit. If several copies exist, the one loaded follows the order
            // GetFiles returns.
            var fullFileNameArr = System.IO.Directory.GetFiles(assemblyFolderPath, structuralRibbonFileName,
                System.IO.SearchOption.AllDirectories);
            if (fullFileNameArr.Length == 0) return null;
            string fullFileName = fullFileNameArr[0];
            if (System.IO.File.Exists(fullFileName))
            {
                // LoadFrom lets the ribbon's own dependencies be found beside it.
                Assembly assembly = System.Reflection.Assembly.LoadFrom(fullFileName);
                try
                {
                    // A failing Startup is ignored, and the assembly is still returned so the
                    // binding succeeds.
                    assembly.GetType("Autodesk.Revit.UI.StructuralRibbon.StructuralRibbonIntegrator").GetMethod("Startup",
                        BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { application });
                }
                catch { }// Dont worry if fails to sub in Revit 2018
                return assembly;
            }
            return null;
        }
    }
}
