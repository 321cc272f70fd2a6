/*
 * Drives the explorer window the way a user does and checks what it shows and remembers. Each test
 * builds an SdxModel, sometimes with extra packages, opens the window through ExplorerHost, and
 * then chooses combo items, checks or edits grid rows and clicks buttons. Every action is followed
 * by a Pump until the window has caught up, because the window works through external events that
 * run only in that simulated idle time. Rows are found by their own text and their parent's text
 * in a pre-order walk of the grid tree. Some tests open the window twice to check what it
 * restores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.UI;
using ResultsExplorer.Controls;
using ResultsExplorer.Dialog;
using ResultsExplorer.Explorer;
using ResultsExplorer.GridTree;
using Xunit;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// The explorer window (jobs 3, 4, 6, 8, 11, 12) driven as a user drives it: through ResultsCmd, its combo boxes, buttons and
  /// grid rows, with Revit's idle time played by ExplorerHost.Pump.
  /// </summary>
  [Collection("WinForms")]
  public class ExplorerWindowTests
  {
    /// <summary>
    /// xUnit builds a new instance for each test, so the three caches are cleared before every
    /// test.
    /// </summary>
    public ExplorerWindowTests()
    {
      // every test reads its own document: drop what earlier explorers cached by document path
      ResultsExplorerClass.DataCacheProject = null;
      ResultsExplorerClass.DataCacheView = null;
      ResultsExplorerClass.DataCacheVerification = null;
    }

    /// <summary>A second analysis of the model, one hour newer than the first, with a bar Fz for Dead (kN values).</summary>
    static ResultsPackage AddPackage(SdxModel model, string analysis, double hours, string modelName = "Frame")
    {
      // Creation time is the model package's time plus the given hours. +1 makes this analysis
      // newer, so it is listed first; -1 makes it older.
      var package = new ResultsPackage(Guid.NewGuid(), modelName, analysis, ResultsPackageTypes.StaticAnalysis, model.Package.CreationTime.AddHours(hours));
      package.AddMeasurement(new MeasurementDescription("Fz", MeasurementResultType.LinearDisplacement, UnitType.UT_Force, DisplayUnitType.DUT_KILONEWTONS));
      package.AddResults(new LineGraph(model.Bar1.Id, model.Dead.Id, LinearResultType.Fz, new[] { new UV(0, -12000), new UV(6, 18000) }));
      // Adding the package through ResultsAccess also reaches a window that is already open, as
      // the add/delete test relies on.
      ResultsAccess.CreateResultsAccess(model.Doc).AddPackage(package);
      return package;
    }

    /// <summary>
    /// Waiting only for the form is not enough: the grid panel must be visible and the tree must
    /// hold rows before a test can look up cells.
    /// </summary>
    static ExplorerHost Open(SdxModel model)
    {
      var host = new ExplorerHost(model);
      Assert.Equal(Result.Succeeded, host.Open());
      // the window is filled once the results tree of the first load case is shown
      Assert.True(host.Pump(() => host.Form != null && host.Find<Panel>("panelGrid").Visible && host.Find<GridTreeView>("gridTreeView").Root.Children.Count > 0));
      return host;
    }

    /// <summary>
    /// Item texts joined by "|" in list order, e.g. "Static 2|Static".
    /// </summary>
    static string Items(ExplorerHost host, string combo) => string.Join("|", host.Find<ComboBox>(combo).Items.Cast<object>());

    /// <summary>Chooses a combo item as a user does and waits until the window has followed.</summary>
    static void Choose(ExplorerHost host, string combo, string item, Func<bool> done)
    {
      ComboBox box = host.Find<ComboBox>(combo);
      // IndexOf gives -1 for an absent item, which clears the selection, and the Pump then fails
      // with the combo and item named in the message.
      box.SelectedIndex = box.Items.IndexOf(item);
      Assert.True(host.Pump(done), combo + " " + item);
    }

    /// <summary>
    /// Pre-order flattening: each row is followed by all of its descendants before its next
    /// sibling.
    /// </summary>
    static IEnumerable<GridTreeRow> Rows(GridTreeRow parent) => parent.Children.Cast<GridTreeRow>().SelectMany(r => new[] { r }.Concat(Rows(r)));

    /// <summary>
    /// First throws when no row matches, so a predicate using it inside Pump fails at once instead
    /// of waiting.
    /// </summary>
    static GridTreeRow Row(ExplorerHost host, string parent, string text)
      => Rows(host.Find<GridTreeView>("gridTreeView").Root).First(r => (string)r.Cells[0].Value == text && (string)r.Parent.Cells[0].Value == parent);

    /// <summary>Result, style, unit, scale, max, min of a row as the grid shows them.</summary>
    static string Cells(GridTreeRow row) => string.Join(" ; ", row.Cells.Cast<DataGridViewCell>().Select(c => c.Value));

    /// <summary>
    /// The analysis one hour newer comes first and is shown. Its line graph from -12000 to 18000
    /// appears in kN as min -12 and max 18.
    /// </summary>
    [Fact]
    public void ResultsCmdOpensTheExplorerOnTheDocumentWithItsModelsAnalysesAndLoadCases()
    {
      var model = new SdxModel();
      AddPackage(model, "Static 2", 1);
      using (ExplorerHost host = Open(model))
      {
        VerificationTablePanel.VerificationData steps = host.Find<VerificationTablePanel>("panelVerification").GetData();
        // All four verification steps pass, and the panel is then hidden in favour of the grid.
        Assert.Equal(4, steps.State.Count(s => s == VerificationTablePanel.VerificationState.Verified));
        Assert.False(host.Find<VerificationTablePanel>("panelVerification").Visible);
        Assert.EndsWith("frame - {3D}", host.Form.Text);

        Assert.Equal("Frame", Items(host, "cboModel"));
        Assert.Equal("Static 2|Static", Items(host, "cboAnalysis"));
        Assert.Equal("Static 2", host.Find<ComboBox>("cboAnalysis").Text);
        Assert.Equal("Dead|Live|Env", Items(host, "cboLoadCase"));
        Assert.Equal("Fz ; Results Explorer - Diagram ; (Default) kN ; 1 ; 18 ; -12", Cells(Row(host, "Forces", "Fz")));
      }
    }

    /// <summary>
    /// Checks and applies Fz for Live, then closes the window. A second window must reopen on Live
    /// with Fz still checked, even though the area unit is one the explorer cannot offer.
    /// </summary>
    [Fact]
    public void TheExplorerOpensAgainOnTheLoadCaseAndResultsLastApplied()
    {
      // the package holds bar reinforcement areas, which the document shows in m², a unit the explorer does not list for them
      var model = new SdxModel();
      model.Doc.GetUnits().SetFormatOptions(UnitType.UT_Reinforcement_Area, new FormatOptions(DisplayUnitType.DUT_SQUARE_METERS));
      model.Package.AddMeasurement(new MeasurementDescription("AsTop", MeasurementResultType.LinearDisplacement, UnitType.UT_Reinforcement_Area, DisplayUnitType.DUT_SQUARE_CENTIMETERS));
      model.Package.AddResults(new LineGraph(model.Bar1.Id, model.Dead.Id, LinearResultType.AsTop, new[] { new UV(0, 0.0001), new UV(6, 0.0002) }));
      using (ExplorerHost host = Open(model))
      {
        // Live has no extremes yet, so the last two cells read N/A once the tree for Live is
        // shown.
        Choose(host, "cboLoadCase", "Live", () => Cells(Row(host, "Forces", "Fz")).EndsWith("N/A ; N/A"));
        Row(host, "Bar results", "Forces").Expand();
        GridTreeRow fz = Row(host, "Forces", "Fz");
        // The row is expanded and its first cell checked before OK applies it; OK draws into the
        // active view's field manager.
        fz.SetCheck((GridTreeNode)fz.Cells[0], 0, true);
        host.Find<Button>("btnOk").PerformClick();
        Assert.True(host.Pump(() => SpatialFieldManager.GetSpatialFieldManager(model.Doc.ActiveView)?.Primitives.Count > 0));
      }

      using (ExplorerHost host = Open(model))
      {
        // Restoring the load case happens after the tree first appears, so this waits again.
        Assert.True(host.Pump(() => host.Find<ComboBox>("cboLoadCase").Text == "Live"));
        Assert.True(((DialogGridTreeResult)Row(host, "Forces", "Fz").GetDataObject()).IsChecked);
      }
    }

    /// <summary>
    /// Static 2 has no Live results, so its tree for Live is empty. Switching to Static keeps Live
    /// chosen and shows three groups.
    /// </summary>
    [Fact]
    public void ChoosingAnAnalysisAndALoadCaseFillsTheResultsTree()
    {
      var model = new SdxModel();
      AddPackage(model, "Static 2", 1);
      using (ExplorerHost host = Open(model))
      {
        var grid = host.Find<GridTreeView>("gridTreeView");
        // Static 2 has no results for Live; Static has them, with extremes once they are downloaded
        Choose(host, "cboLoadCase", "Live", () => grid.Root.Children.Count == 0);
        Choose(host, "cboAnalysis", "Static", () => grid.Root.Children.Count == 3);
        Assert.Equal("Live", host.Find<ComboBox>("cboLoadCase").Text);
        Assert.Equal("Reactions,Reaction forces,Fx,Fy,Fz,Bar results,Forces,Fz,Surface results,Linear moments,Mxx",
          string.Join(",", Rows(grid.Root).Select(r => r.Cells[0].Value)));
        Assert.Equal("Fz ; Results Explorer - Diagram ; (Default) kN ; 1 ; N/A ; N/A", Cells(Row(host, "Forces", "Fz")));

        // Reaction extremes read 0.06 and 0.04 for Dead.
        Choose(host, "cboLoadCase", "Dead", () => Cells(Row(host, "Reaction forces", "Fz")).EndsWith("0.06 ; 0.04"));
        Assert.Equal("Fz ; Results Explorer - Vector ; (Default) kN ; 1 ; 0.06 ; 0.04", Cells(Row(host, "Reaction forces", "Fz")));
        // surface results have no scale
        Assert.Equal("Mxx ; Results Explorer - Color map ; (Default) kN-m/m ;  ; 0 ; 0", Cells(Row(host, "Linear moments", "Mxx")));
        var styles = (GridTreeComboBox)Row(host, "Forces", "Fz").Cells[1];
        Assert.Contains("Results Explorer - Moment diagram", styles.Items.Cast<string>());
      }
    }

    /// <summary>
    /// The package is remote, so extremes stay N/A and progress stays 0 until applying downloads
    /// it. The extra bar-end and slab-node reactions (-20 and -10) show as -0.02 and -0.01 kN in
    /// the minimum cells.
    /// </summary>
    [Fact]
    public void RemoteResultsDownloadWithProgressWhenApplied()
    {
      var model = new SdxModel(remote: true);
      // reactions at a bar's end (Dead) and at a slab's node (Live) join those of the supports in their load case's extremes
      model.Package.AddResults(new BarNodeResult(model.Bar2.Id, model.Dead.Id, LinearResultType.AnalyzedReactionForceZ, 6, -20),
        new SurfaceNodeResult(model.Slab.Id, model.Live.Id, SurfaceResultType.AnalyzedReactionForceZ, new XYZ(6, 6, 3), -10));
      using (ExplorerHost host = Open(model))
      {
        GridTreeRow fz = Row(host, "Reaction forces", "Fz");
        var cell = (GridTreeNode)fz.Cells[0];
        Assert.Equal(0, cell.GetProgress());
        Assert.Equal("N/A", fz.Cells[4].Value);

        fz.Parent.Expand();
        fz.SetCheck(cell, 0, true);
        host.Find<Button>("btnOk").PerformClick();
        // The download counts to 100 on the row, and the maximum becomes 0.06 once the data
        // arrives.
        Assert.True(host.Pump(() => cell.GetProgress() == 100 && (string)fz.Cells[4].Value == "0.06"));

        var progress = (ToolStripProgressBar)host.Find<StatusStrip>("statusMain").Items["progressStatus"];
        // The status bar counts two download steps, and both are done.
        Assert.Equal(2, progress.Maximum);
        Assert.Equal(2, progress.Value);
        Assert.Equal("-0.02", fz.Cells[5].Value);
        // After the download the package is present in the document's local results.
        Assert.NotNull(ResultsAccess.CreateResultsAccess(model.Doc).GetResultsPackage(model.Package.GUID));

        Choose(host, "cboLoadCase", "Live", () => Cells(Row(host, "Reaction forces", "Fz")).EndsWith("N/A ; N/A"));
        // Fz stays checked
        fz = Row(host, "Reaction forces", "Fz");
        host.Find<Button>("btnOk").PerformClick();
        // No new check is needed: OK applies Live and fills its extremes, 0.1 and -0.01.
        Assert.True(host.Pump(() => (string)fz.Cells[4].Value == "0.1"));
        Assert.Equal("-0.01", fz.Cells[5].Value);
      }
    }

    /// <summary>
    /// Packages added or deleted while the window is open reach the analysis combo without a
    /// restart, once events are pumped.
    /// </summary>
    [Fact]
    public void AddingAndDeletingAPackageUpdatesTheWindow()
    {
      var model = new SdxModel();
      using (ExplorerHost host = Open(model))
      {
        ResultsPackage added = AddPackage(model, "Static 2", 1);
        Assert.True(host.Pump(() => Items(host, "cboAnalysis") == "Static 2|Static"));

        ResultsAccess.CreateResultsAccess(model.Doc).DeletePackage(added.GUID);
        Assert.True(host.Pump(() => Items(host, "cboAnalysis") == "Static"));
      }
    }

    [Fact]
    public void HelpLaunchesTheExplorersHelpTopic()
    {
      using (ExplorerHost host = Open(new SdxModel()))
      {
        // Counting topics first means only the topic launched by this click is checked, whatever
        // earlier tests launched.
        int launched = ContextualHelp.LaunchedTopics.Count;
        host.Find<Button>("btnHelp").PerformClick();
        Assert.Equal("CONC_RESULTS_EXPLORER_DIALOG", ContextualHelp.LaunchedTopics.Skip(launched).Single());
      }
    }

    /// <summary>
    /// The narrow button reads "&gt;" in narrow mode and "&lt;" in wide mode. Narrow shows only the
    /// first column. A reopened window restores wide mode, its bounds and place, and returns to the
    /// same narrow width.
    /// </summary>
    [Fact]
    public void NarrowModeSwitchesAndTheWindowRemembersItsModeSizeAndPlace()
    {
      var model = new SdxModel();
      int narrowWidth;
      System.Drawing.Rectangle wide;
      using (ExplorerHost host = Open(model))
      {
        var grid = host.Find<GridTreeView>("gridTreeView");
        // The window may open in either mode, so narrow mode is forced first to measure it.
        if (host.Find<Button>("btnNarrowMode").Text == "<")
          Toggle(host, ">");
        narrowWidth = host.Form.Width;
        Assert.Equal(1, grid.Columns.Cast<DataGridViewColumn>().Count(c => c.Visible));

        Toggle(host, "<");
        Assert.True(grid.Columns.Cast<DataGridViewColumn>().All(c => c.Visible));
        Assert.True(host.Form.Width > narrowWidth);
        // Moving the form makes the remembered place differ from any default.
        host.Form.Location = new System.Drawing.Point(40, 50);
        wide = host.Form.Bounds;
      }

      using (ExplorerHost host = Open(model))
      {
        Assert.Equal("<", host.Find<Button>("btnNarrowMode").Text);
        Assert.Equal(wide, host.Form.Bounds);
        Assert.True(host.Find<GridTreeView>("gridTreeView").Columns.Cast<DataGridViewColumn>().All(c => c.Visible));

        Toggle(host, ">");
        Assert.Equal(narrowWidth, host.Form.Width);
      }
    }

    // Rules the jobs rest on

    [Fact]
    public void UnitsOfferTheDocumentsUnitFirstAndAChosenUnitRescalesTheExtremes()
    {
      // With forces shown in N, the unit list starts with "(Default) N". Picking daN divides by
      // 10, so max 7 and min -5 become 0.7 and -0.5.
      var model = new SdxModel();
      model.Doc.GetUnits().SetFormatOptions(UnitType.UT_Force, new FormatOptions(DisplayUnitType.DUT_NEWTONS));
      using (ExplorerHost host = Open(model))
      {
        Row(host, "Bar results", "Forces").Expand();
        var unit = (GridTreeComboBox)Row(host, "Forces", "Fz").Cells[2];
        Assert.Equal("(Default) N,N,daN,kN,MN,kip,kgf,Tf,lb", string.Join(",", unit.Items.Cast<string>()));
        Assert.Equal("Fz ; Results Explorer - Diagram ; (Default) N ; 1 ; 7 ; -5", Cells(Row(host, "Forces", "Fz")));

        // chosen as a user does in the wide window: the cell's list opens and an item is picked; max and min follow at once
        var grid = host.Find<GridTreeView>("gridTreeView");
        // The unit column shows only in wide mode, since narrow mode leaves the first column
        // alone.
        if (host.Find<Button>("btnNarrowMode").Text == ">")
          Toggle(host, "<");
        // Making the unit cell current opens its editor, which is then a ComboBox.
        grid.CurrentCell = unit;
        var list = (ComboBox)grid.EditingControl;
        list.SelectedIndex = list.Items.IndexOf("daN");
        Assert.Equal("Fz ; Results Explorer - Diagram ; daN ; 1 ; 0.7 ; -0.5", Cells(Row(host, "Forces", "Fz")));
        // The chosen unit is stored on the row's data object, not just in the cell.
        Assert.Equal("daN", ((DialogGridTreeResult)Row(host, "Forces", "Fz").GetDataObject()).Unit);
      }
    }

    [Fact]
    public void ClosingTheWindowFromCodeWhileAUnitIsEditedClosesItAndTheExplorerOpensAgain()
    {
      // Closes the form from code while a unit cell is still being edited; no exception may reach
      // the thread handler, and a new window must open afterwards.
      var model = new SdxModel();
      using (ExplorerHost host = Open(model))
      {
        Row(host, "Bar results", "Forces").Expand();
        var grid = host.Find<GridTreeView>("gridTreeView");
        if (host.Find<Button>("btnNarrowMode").Text == ">")
          Toggle(host, "<");
        grid.CurrentCell = Row(host, "Forces", "Fz").Cells[2];
        var list = (ComboBox)grid.EditingControl;
        list.SelectedIndex = list.Items.IndexOf("daN");

        // as the explorer does when the last document closes: no Close button takes the focus and ends the edit first
        var thrown = new List<Exception>();
        // Exceptions raised in WinForms event handlers go to Application.ThreadException instead
        // of the test, so they are collected here and checked as empty.
        ThreadExceptionEventHandler caught = (sender, e) => thrown.Add(e.Exception);
        Application.ThreadException += caught;
        try
        {
          host.Form.Close();
          Assert.True(host.Pump(() => !ResultsExplorerClass.IsCreated()));
        }
        finally
        {
          // Unhooked in finally, so a failed close does not leave the handler on for later tests.
          Application.ThreadException -= caught;
        }
        Assert.Empty(thrown);
        Assert.Null(host.Form);
      }
      using (ExplorerHost host = Open(model))
        Assert.True(host.Form.Visible);
    }

    /// <summary>
    /// For an envelope load case, each result row gets Max and Min children. The parent row's style
    /// cell stays empty, and the styles sit on the children.
    /// </summary>
    [Fact]
    public void AnEnvelopeLoadCaseShowsMaxAndMinUnderEachResult()
    {
      using (ExplorerHost host = Open(new SdxModel()))
      {
        Choose(host, "cboLoadCase", "Env", () => Rows(host.Find<GridTreeView>("gridTreeView").Root).Any(r => (string)r.Cells[0].Value == "Max"));
        GridTreeRow fz = Row(host, "Forces", "Fz");
        Assert.Equal("Max,Min", string.Join(",", fz.Children.Cast<GridTreeRow>().Select(r => r.Cells[0].Value)));
        Assert.Null(fz.Cells[1].Value);
        var max = (DialogGridTreeResult)fz.Children[0].GetDataObject();
        Assert.True(max.IsEnvelope && max.IsPhysical);
        Assert.Equal("Results Explorer - Diagram", fz.Children[1].Cells[1].Value);
      }
    }

    [Fact]
    public void ADocumentWithoutResultsStopsTheVerificationAtTheModels()
    {
      // Uses the host directly instead of Open, because Open waits for a filled grid that never
      // appears here.
      var model = new SdxModel();
      ResultsAccess.CreateResultsAccess(model.Doc).DeletePackage(model.Package.GUID);
      using (var host = new ExplorerHost(model))
      {
        host.Open();
        var panel = host.Find<VerificationTablePanel>("panelVerification");
        // Step 1 (models) fails, step 2 shows the reason as Info, step 3 is hidden and the grid
        // stays hidden.
        Assert.True(host.Pump(() => panel.Visible && panel.GetData().State[1] == VerificationTablePanel.VerificationState.Failed));
        Assert.Equal(VerificationTablePanel.VerificationState.Info, panel.GetData().State[2]);
        Assert.Equal("No analysis results were found for the analytical model.", panel.GetData().Text[2]);
        Assert.Equal(VerificationTablePanel.VerificationState.Hidden, panel.GetData().State[3]);
        Assert.False(host.Find<Panel>("panelGrid").Visible);
      }
    }

    [Fact]
    public void DeletingTheShownAnalysisShowsTheNextOneAndDeletingTheLastClosesTheWindow()
    {
      // Static 2 is one hour older, so Static is shown first. Deleting it moves the window to
      // Static 2 with its three rows (Bar results, Forces, Fz). Deleting Static 2 closes the
      // window.
      var model = new SdxModel();
      ResultsPackage other = AddPackage(model, "Static 2", -1);
      var access = ResultsAccess.CreateResultsAccess(model.Doc);
      using (ExplorerHost host = Open(model))
      {
        Assert.Equal("Static", host.Find<ComboBox>("cboAnalysis").Text);
        access.DeletePackage(model.Package.GUID);
        Assert.True(host.Pump(() => Items(host, "cboAnalysis") == "Static 2" && Rows(host.Find<GridTreeView>("gridTreeView").Root).Count() == 3));
        Assert.Equal("Fz ; Results Explorer - Diagram ; (Default) kN ; 1 ; 18 ; -12", Cells(Row(host, "Forces", "Fz")));

        access.DeletePackage(other.GUID);
        Assert.True(host.Pump(() => host.Form == null));
      }
    }

    [Fact]
    public void AStatusChangeOfTheShownPackageMarksTheResultsOutOfDate()
    {
      var model = new SdxModel();
      using (ExplorerHost host = Open(model))
      {
        ToolStripItem status = host.Find<StatusStrip>("statusMain").Items["lblStatus"];
        Assert.Equal("Ready", status.Text);
        // No Pump sits between the status change and the check, so the label must update at once.
        model.Package.SetResultsStatus(ResultsStatus.InProgress);
        Assert.Equal("Results out of date", status.Text);
        model.Package.SetResultsStatus(ResultsStatus.Completed);
        Assert.Equal("Ready", status.Text);
      }
    }

    [Fact]
    public void ResultsAddedToTheShownPackageAppearWithTheNextLoadCase()
    {
      // Results added to the shown package after opening show only from the next load case chosen.
      // Before that the tree still holds only Bar results.
      var model = new SdxModel();
      ResultsPackage package = AddPackage(model, "Static 2", 1);
      using (ExplorerHost host = Open(model))
      {
        var grid = host.Find<GridTreeView>("gridTreeView");
        Assert.Equal("Bar results", string.Join(",", grid.Root.Children.Cast<GridTreeRow>().Select(r => r.Cells[0].Value)));
        package.AddMeasurement(new MeasurementDescription("MXX", MeasurementResultType.SurfaceDisplacement, UnitType.UT_LinearMoment, DisplayUnitType.DUT_KILONEWTON_METERS_PER_METER));
        package.AddResults(new SurfaceGraph(model.Slab.Id, model.Live.Id, SurfaceResultType.MXX, new[] { new XYZ(0, 0, 3) }, new double[] { 5 }));

        Choose(host, "cboLoadCase", "Live", () => grid.Root.Children.Count == 2);
        Assert.Equal("Bar results,Surface results", string.Join(",", grid.Root.Children.Cast<GridTreeRow>().Select(r => r.Cells[0].Value)));
      }
    }

    [Fact]
    public void ADescriptorAddedOrRemovedUpdatesTheAnalyses()
    {
      // A remote descriptor two hours newer than the model's package is listed before it and
      // disappears when removed.
      var model = new SdxModel();
      var remote = new ResultsPackage(Guid.NewGuid(), "Frame", "Cloud", ResultsPackageTypes.StaticAnalysis, model.Package.CreationTime.AddHours(2));
      var access = RemoteResultsAccess.CreateRemoteResultsAccess(model.Doc);
      using (ExplorerHost host = Open(model))
      {
        access.AddDescriptor(new ResultsPackageDescriptor(remote));
        Assert.True(host.Pump(() => Items(host, "cboAnalysis") == "Cloud|Static"));
        access.RemoveDescriptor(remote.GUID);
        Assert.True(host.Pump(() => Items(host, "cboAnalysis") == "Static"));
      }
    }

    /// <summary>
    /// Clicks the narrow-mode button and waits until its text shows the expected mode.
    /// </summary>
    static void Toggle(ExplorerHost host, string text)
    {
      host.Find<Button>("btnNarrowMode").PerformClick();
      Assert.True(host.Pump(() => host.Find<Button>("btnNarrowMode").Text == text));
    }
  }
}
