/*
 * Tests the results manager window and how it works with the explorer: the manager command or the
 * explorer's button opens it, and its view-result button points the explorer at the package
 * selected in its list. AddOlderPackage puts a second package into the model first, so there is a
 * choice to make. The manager is the shared Executor.Instance, so Dispose closes its window after
 * each test.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.UI;
using ResultsExplorer.Addin;
using ResultsExplorer.Explorer;
using ResultsManager;
using Xunit;

namespace ResultsExplorer.Tests
{
  [Collection("WinForms")]
  public class ResultsManagerTests : IDisposable
  {
    /// <summary>
    /// Each item's Tag holds the GUID of a results package.
    /// </summary>
    private static ListView List => (ListView)Executor.Instance.Window.Controls["listResults"];

    /// <summary>A second, older analysis of the model ("Modal") with one bar result.</summary>
    private static ResultsPackage AddOlderPackage(SdxModel model)
    {
      var package = new ResultsPackage(Guid.NewGuid(), "Frame", "Modal", ResultsPackageTypes.StaticAnalysis, DateTimeOffset.Now.AddDays(-1));
      package.AddMeasurement(new MeasurementDescription("Fz", MeasurementResultType.LinearDisplacement, UnitType.UT_Force, DisplayUnitType.DUT_KILONEWTONS));
      package.AddResults(new LineGraph(model.Bar1.Id, model.Dead.Id, LinearResultType.Fz, new[] { new UV(0, 1), new UV(6, 2) }));
      // Adding the package to the document's results access lets the manager list it and the
      // explorer's analysis combo offer it.
      ResultsAccess.CreateResultsAccess(model.Doc).AddPackage(package);
      return package;
    }

    private static void ViewResult(Guid package)
    {
      // Only the item for the given package stays selected before the button is clicked.
      foreach (ListViewItem item in List.Items)
        item.Selected = (Guid)item.Tag == package;
      ((Button)Executor.Instance.Window.Controls["buttonViewResult"]).PerformClick();
    }

    private static Result ExecuteManagerCommand(ExplorerHost host)
    {
      // Execute needs a message passed by reference; the test does not read it.
      string message = "";
      return new ResultsManagerCommand().Execute(new ExternalCommandData(host.App), ref message, new ElementSet());
    }

    [Fact]
    public void ResultsManagerCommandOpensTheManagerWhoseViewResultOpensTheExplorerOnThatPackage()
    {
      using (var host = new ExplorerHost(new SdxModel(path: @"C:\models\manager.rvt")))
      {
        ResultsPackage modal = AddOlderPackage(host.Model);
        Assert.Equal(Result.Succeeded, ExecuteManagerCommand(host));
        Assert.True(Executor.Instance.Window.Visible);

        ViewResult(modal.GUID);
        // Pump keeps processing until the explorer form exists and shows the "Modal" analysis, and
        // returns false if that never happens.
        Assert.True(host.Pump(() => host.Form != null && host.Find<ComboBox>("cboAnalysis").Text == "Modal"));
      }
    }

    [Fact]
    public void ViewResultFocusesTheOpenExplorerOnThatPackage()
    {
      using (var host = StartUpTests.OpenExplorer("manager-open"))
      {
        ResultsPackage modal = AddOlderPackage(host.Model);
        // Waits until pending external events have run and the explorer lists both analyses before
        // opening the manager.
        Assert.True(host.Pump(() => ExternalEvent.RunPending(host.App) == 0 && host.Find<ComboBox>("cboAnalysis").Items.Count == 2));
        Assert.Equal(Result.Succeeded, ExecuteManagerCommand(host));
        // The manager opens with the open explorer's package selected.
        Assert.Equal(host.Model.Package.GUID, (Guid)List.SelectedItems[0].Tag);

        ViewResult(modal.GUID);
        Assert.True(host.Pump(() => ExternalEvent.RunPending(host.App) == 0 && host.Find<ComboBox>("cboAnalysis").Text == "Modal"));
      }
    }

    [Fact]
    public void ExplorersResultsManagerButtonOpensTheManagerOnItsPackage()
    {
      using (var host = StartUpTests.OpenExplorer("manager-button"))
      {
        host.Find<Button>("btnPackagesManager").PerformClick();
        Assert.True(host.Pump(() => Executor.Created && Executor.Instance.Window.Visible));
        // The manager works on the explorer's own document.
        Assert.Same(host.Model.Doc, Executor.Instance.Document);
        Assert.Equal(host.Model.Package.GUID, (Guid)List.SelectedItems[0].Tag);
      }
    }

    public void Dispose()
    {
      // The window is closed only when a test actually created the manager.
      if (Executor.Created)
        Executor.Instance.Window.Close();
    }
  }
}
