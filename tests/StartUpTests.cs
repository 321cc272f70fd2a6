/*
 * Runs the add-in's startup in a test host and drives the Results Explorer through application
 * events. AddinHost sets the add-in's private application field and its culture, builds the
 * analysis panel with two buttons, binds the add-in's private event handlers to the application
 * and registers LoadsUpdater with its triggers. Disposing the host shuts the add-in down unless a
 * test already did. Each test pairs a host with an explorer opened by OpenExplorer on its own
 * file, then raises document, view, transaction or results changes and waits through the host's
 * Pump for the form or the static caches to follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.StructuralRibbon;
using ResultsExplorer.Addin;
using ResultsExplorer.Dialog;
using ResultsExplorer.Explorer;
using ResultsExplorer.Updaters;
using Xunit;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// Plays Revit's part for the add-in application. StartUpApp.OnStartup cannot run under Mono: OnStartupInternal makes WPF
  /// BitmapImage icons and PresentationCore is absent, so the method does not compile at all. What it does besides the icons
  /// is done here as it does it: the panel and its two buttons (no images), its private handlers subscribed to the
  /// application's events (through reflection), LoadsUpdater registered with its three triggers. Dispose calls OnShutdown.
  /// </summary>
  internal sealed class AddinHost : IDisposable
  {
    /// <summary>
    /// German is the product language; the shutdown test expects the forced culture de-DE from it.
    /// </summary>
    public readonly UIControlledApplication App = new UIControlledApplication(new ControlledApplication(ProductType.Structure, LanguageType.German));
    public readonly StartUpApp Addin = new StartUpApp();

    public AddinHost()
    {
      // The private app field is set before any handler or GetLocale runs.
      typeof(StartUpApp).GetField("app", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Addin, App);
      // GetLocale is a private parameterless method returning a culture name. ForcedCulture is
      // static, so the value outlives this host.
      StartUpApp.ForcedCulture = new System.Globalization.CultureInfo((string)typeof(StartUpApp).GetMethod("GetLocale", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Addin, null));
      StructuralRibbonIntegrator.Startup(App);
      StructuralRibbonPanel panel = StructuralRibbonIntegrator.AnalyzePanel("Structural Analysis", "Structural Analysis", 100);
      StructuralRibbonIntegrator.PushButton("Analyze", panel.Name, "ResultsManager", "Results\nManager", 400, "", StartUpApp.COMMAND_RESULTS_MANAGER, null, null, "", "", null, "");
      // Only ResultsManager is enabled here. ResultsExplorer's state is left to the add-in's
      // document handlers, as the button test checks.
      StructuralRibbonIntegrator.EnableItem("ResultsManager", true);
      StructuralRibbonIntegrator.PushButton("Analyze", panel.Name, "ResultsExplorer", "Results\nExplorer", 500, "", StartUpApp.COMMAND_RESULTS_EXPLORER, null, null, "", "", null, "");

      ControlledApplication c = App.ControlledApplication;
      // Each name must match a private instance method of StartUpApp with the event's handler
      // signature, or CreateDelegate throws while the host is being built.
      c.DocumentCreated += Handler<DocumentCreatedEventArgs>("ControlledApplication_DocumentCreated");
      c.DocumentOpened += Handler<DocumentOpenedEventArgs>("ControlledApplication_DocumentOpened");
      c.DocumentClosing += Handler<DocumentClosingEventArgs>("ControlledApplication_DocumentClosing");
      c.DocumentClosed += Handler<DocumentClosedEventArgs>("ControlledApplication_DocumentClosed");
      c.DocumentSavedAs += Handler<DocumentSavedAsEventArgs>("ControlledApplication_DocumentSavedAs");
      App.ViewActivated += Handler<ViewActivatedEventArgs>("application_ViewActivated");
      c.DocumentChanged += Handler<DocumentChangedEventArgs>("ControlledApplication_DocumentChanged");

      // The updater lives in StartUpApp's static field, which both OnShutdown and Dispose read.
      StartUpApp.loadsUpdater = new LoadsUpdater();
      UpdaterRegistry.RegisterUpdater(StartUpApp.loadsUpdater);
      UpdaterId id = StartUpApp.loadsUpdater.GetUpdaterId();
      // Triggers: adding a load combination, deleting a load case and deleting a load combination.
      // Adding a load case is not among them.
      UpdaterRegistry.AddTrigger(id, new ElementClassFilter(typeof(LoadCombination)), Element.GetChangeTypeElementAddition());
      UpdaterRegistry.AddTrigger(id, new ElementClassFilter(typeof(LoadCase)), Element.GetChangeTypeElementDeletion());
      UpdaterRegistry.AddTrigger(id, new ElementClassFilter(typeof(LoadCombination)), Element.GetChangeTypeElementDeletion());
    }

    /// <summary>
    /// First throws when no panel holds a button of that name.
    /// </summary>
    public static StructuralRibbonButton Button(string name) => StructuralRibbonIntegrator.Panels.SelectMany(p => p.Buttons).First(b => b.Name == name);

    /// <summary>
    /// Binds the named method to this Addin instance, so the handlers act on the add-in whose field
    /// was set above.
    /// </summary>
    private EventHandler<T> Handler<T>(string name) => (EventHandler<T>)Delegate.CreateDelegate(typeof(EventHandler<T>), Addin, name);

    public void Dispose()
    {
      // Skips OnShutdown once the updater is unregistered, as after the shutdown test's own call,
      // so each host shuts the add-in down at most once.
      if (UpdaterRegistry.IsUpdaterRegistered(StartUpApp.loadsUpdater.GetUpdaterId()))
        Addin.OnShutdown(App);
    }
  }

  /// <summary>
  /// Shares the WinForms collection, so xunit never runs these tests alongside the others in it.
  /// </summary>
  [Collection("WinForms")]
  public class StartUpTests
  {
    /// <summary>The explorer opened through ResultsCmd on a model of its own file (the caches are keyed by the path).</summary>
    internal static ExplorerHost OpenExplorer(string file)
    {
      // The file name goes into the document path, which gives each test its own cache entries.
      var host = new ExplorerHost(new SdxModel(path: @"C:\models\" + file + ".rvt"));
      Assert.Equal(Result.Succeeded, host.Open());
      // A successful Open is not enough, because the form and its load-case list fill later; the
      // pump waits until both exist.
      Assert.True(host.Pump(() => host.Form != null && host.Find<ComboBox>("cboLoadCase").Items.Count > 0));
      return host;
    }

    [Fact]
    public void ShutdownUnregistersTheLoadsUpdaterAndDisposesTheExplorer()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("shutdown"))
      {
        // The culture comes from the German product language that AddinHost sets up.
        Assert.Equal("de-DE", StartUpApp.ForcedCulture.Name);
        Form form = host.Form;
        // The form and the instance are captured before shutdown disposes the form.
        ResultsExplorerClass explorer = ResultsExplorerClass.Instance;
        Assert.Equal(Result.Succeeded, addin.Addin.OnShutdown(addin.App));
        Assert.False(UpdaterRegistry.IsUpdaterRegistered(StartUpApp.loadsUpdater.GetUpdaterId()));
        Assert.True(form.IsDisposed);
        // Revit's process ends here; a disposed window raises no FormClosing, so its clean-up (unsubscribing the static
        // results events, resetting the singleton) is called through reflection for the tests that follow.
        typeof(ResultsExplorerClass).GetMethod("OnEvent_Dialog_FormClosing", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(explorer, new object[] { null, null });
      }
    }

    [Fact]
    public void ResultsExplorerButtonIsEnabledOnlyWhileTheDocumentHasPackagesOrDescriptors()
    {
      using (var addin = new AddinHost())
      {
        // An empty document is announced through the application's event, so the add-in's handler
        // sees it.
        var doc = new Document(@"C:\models\empty.rvt");
        addin.App.ControlledApplication.RaiseDocumentOpened(doc);
        Assert.False(AddinHost.Button("ResultsExplorer").Enabled);

        var package = new ResultsPackage(Guid.NewGuid(), "M", "A", ResultsPackageTypes.StaticAnalysis, DateTimeOffset.Now);
        // Adding or deleting a package, or adding a descriptor, toggles the button without the
        // test raising any document event.
        ResultsAccess.CreateResultsAccess(doc).AddPackage(package);
        Assert.True(AddinHost.Button("ResultsExplorer").Enabled);
        ResultsAccess.CreateResultsAccess(doc).DeletePackage(package.GUID);
        Assert.False(AddinHost.Button("ResultsExplorer").Enabled);
        RemoteResultsAccess.CreateRemoteResultsAccess(doc).AddDescriptor(new ResultsPackageDescriptor(package));
        Assert.True(AddinHost.Button("ResultsExplorer").Enabled);
      }
    }

    [Fact]
    public void LoadsUpdaterAddsAndRemovesCommittedLoadCombinationsInTheExplorer()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("loads"))
      {
        ComboBox loadCases = host.Find<ComboBox>("cboLoadCase");

        // Both changes share one committed transaction, and the updater's triggers cover the
        // addition and the deletion.
        using (var t = new Transaction(host.Model.Doc))
        {
          t.Start();
          host.Model.Doc.AddLoadCombination("ULS", LoadCombinationType.Linear);
          host.Model.Doc.Delete(host.Model.Envelope.Id);
          t.Commit();
        }
        // Env is gone and ULS follows Live; on failure the message shows the actual list.
        Assert.True(host.Pump(() => string.Join("|", loadCases.Items.Cast<object>()) == "Dead|Live|ULS"), string.Join("|", loadCases.Items.Cast<object>()));
      }
    }

    [Fact]
    public void ACombinationCommittedWhileTwoAnalysesAreListedCanBeChosen()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("loads-two"))
      {
        // a second analysis, shown once
        var package = new ResultsPackage(Guid.NewGuid(), "Frame", "Static 2", ResultsPackageTypes.StaticAnalysis, host.Model.Package.CreationTime.AddHours(1));
        package.AddMeasurement(new MeasurementDescription("Fz", MeasurementResultType.LinearDisplacement, UnitType.UT_Force, DisplayUnitType.DUT_KILONEWTONS));
        package.AddResults(new LineGraph(host.Model.Bar1.Id, host.Model.Dead.Id, LinearResultType.Fz, new[] { new UV(0, -12000), new UV(6, 18000) }));
        // A second package, created an hour after the first, holding only B1's Dead Fz.
        ResultsAccess.CreateResultsAccess(host.Model.Doc).AddPackage(package);
        ComboBox analyses = host.Find<ComboBox>("cboAnalysis"), loadCases = host.Find<ComboBox>("cboLoadCase");
        Assert.True(host.Pump(() => analyses.Items.Count == 2));
        // Selects by display text. The grid then shows one root child for the one result group of
        // that package.
        analyses.SelectedIndex = analyses.Items.IndexOf("Static 2");
        Assert.True(host.Pump(() => host.Find<GridTree.GridTreeView>("gridTreeView").Root.Children.Count == 1));

        using (var t = new Transaction(host.Model.Doc))
        {
          t.Start();
          host.Model.Doc.AddLoadCombination("ULS", LoadCombinationType.Linear);
          t.Commit();
        }
        Assert.True(host.Pump(() => loadCases.Items.Contains("ULS")));
        loadCases.SelectedIndex = loadCases.Items.IndexOf("ULS");
        // Pumps for a full second with a condition that never holds, so queued work runs and the
        // check below sees whether the selection survives it.
        host.Pump(() => false, 1000);
        Assert.Equal("ULS", loadCases.Text);
      }
    }

    [Fact]
    public void LoadsUpdaterWithTheExplorerClosedUpdatesTheCachedLoadCases()
    {
      using (var addin = new AddinHost())
      {
        SdxModel model;
        // The explorer is disposed before the transaction, so the updater has only the static
        // cache to update.
        using (var host = OpenExplorer("loads-closed"))
          model = host.Model;
        using (var t = new Transaction(model.Doc))
        {
          t.Start();
          model.Doc.AddLoadCombination("ULS", LoadCombinationType.Linear);
          model.Doc.Delete(model.Envelope.Id);
          t.Commit();
        }
        // The cache is keyed by document path and then by package GUID, and its values are the
        // load-case names in list order.
        var loadCases = ResultsExplorerClass.DataCacheProject[model.Doc.PathName].DataLoadCase[model.Package.GUID];
        Assert.Equal("Dead|Live|ULS", string.Join("|", loadCases.Values));
      }
    }

    [Fact]
    public void ExplorerOpensOnTheActiveViewAndFollowsTheViewActivated()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("view"))
      {
        // The form opens on the document's active view, which shows in the caption as {3D}.
        Assert.Contains("{3D}", host.Form.Text);
        addin.App.ActivateView(host.Model.Doc.AddView("Level 2"));
        // Each poll runs pending external events, through which the view change reaches the form,
        // then checks the caption.
        Assert.True(host.Pump(() => ExternalEvent.RunPending(host.App) == 0 && host.Form.Text.Contains("Level 2")), host.Form.Text);
      }
    }

    [Fact]
    public void ModelChangedRefreshesTheStatusWhichTheModelsCoherencyKeepsReady()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("changed"))
      {
        ToolStripItem status = host.Find<StatusStrip>("statusMain").Items["lblStatus"];
        // Setting the package status updates the label at once, without a pump.
        host.Model.Package.SetResultsStatus(ResultsStatus.InProgress);
        Assert.Equal("Results out of date", status.Text);
        // the model coherency answers true (DocumentChanged follows the explorer's own transactions too)
        addin.App.ControlledApplication.RaiseDocumentChanged(host.Model.Doc);
        Assert.Equal("Ready", status.Text);
      }
    }

    [Fact]
    public void SavedAsShowsTheNewFileInTheCaption()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("saved"))
      {
        // The new file name from Save As must reach the caption.
        addin.App.ControlledApplication.RaiseDocumentSavedAs(host.Model.Doc, @"C:\models\frame-saved.rvt");
        Assert.Contains("frame-saved", host.Form.Text);
      }
    }

    [Fact]
    public void ClosingTheLastDocumentDropsItsCachesAndClosesTheExplorer()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("closing"))
      {
        string path = host.Model.Doc.PathName;
        // An entry is placed in the view cache as Apply would leave it, so its removal on close
        // can be checked.
        ResultsExplorerClass.DataCacheView[path] = new Dictionary<string, DialogDataView>(); // as Apply leaves it
        // Closing the explorer's only document removes its cache entry at once and closes the
        // explorer after pumping.
        addin.App.ControlledApplication.CloseDocument(host.Model.Doc);
        Assert.False(ResultsExplorerClass.DataCacheView.ContainsKey(path));
        Assert.True(host.Pump(() => !ResultsExplorerClass.IsCreated()));
      }
    }

    [Fact]
    public void ClosingAnotherDocumentKeepsTheExplorerOnTheOneThatStaysActive()
    {
      using (var addin = new AddinHost())
      using (var host = OpenExplorer("stays"))
      {
        // A document the explorer never showed is closed, and then the remaining document's view
        // is activated.
        addin.App.ControlledApplication.CloseDocument(new Document(@"C:\models\other.rvt"));
        addin.App.ActivateView(host.Model.Doc.ActiveView);
        // Pump gives up after a second; false means the explorer stayed created the whole time.
        Assert.False(host.Pump(() => !ResultsExplorerClass.IsCreated(), 1000));
      }
    }
  }
}
