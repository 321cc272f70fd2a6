// Stand-in for the Results Manager module (ResultsManager.dll): a small modeless window that lists the active document's
// results packages and remote descriptors. Its "View Result" raises Command.SelectedResults and then runs
// Command.ResultsExplorer in API context, through an external event, as Revit runs add-in code when idle.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using Autodesk.Revit.UI;

namespace ResultsManager
{
  public class SelectedResultsEventArgs : EventArgs
  {
    public SelectedResultsEventArgs(Guid selectedResultsGuid) { SelectedResultsGuid = selectedResultsGuid; }
    public Guid SelectedResultsGuid { get; }
  }

  /// <summary>The command that opens the manager.</summary>
  public class Command
  {
    /// <summary>Raised by "View Result" with the package chosen.</summary>
    public static event EventHandler<SelectedResultsEventArgs> SelectedResults;

    /// <summary>What "View Result" runs in API context after SelectedResults (the add-in opens its explorer there).</summary>
    public static Action ResultsExplorer { get; set; }

    /// <summary>Opens the manager on the active document with <paramref name="current"/> selected; returns while the window stays open.</summary>
    public Result Execute(ExternalCommandData commandData, Guid current)
    {
      Document document = commandData.Application.ActiveUIDocument?.Document;
      if (document == null)
        return Result.Failed;
      Executor.Create(document);
      Executor.Instance.Run(current);
      return Result.Succeeded;
    }

    internal static void ViewResult(Guid package)
    {
      SelectedResults?.Invoke(null, new SelectedResultsEventArgs(package));
      if (ResultsExplorer != null)
        Executor.Instance.TotalEventsExecute("OnViewElements", ResultsExplorer, null, true);
    }
  }

  /// <summary>Runs the manager: its window, its document, and the actions it asks to run in API context.</summary>
  public class Executor : IExternalEventHandler
  {
    private readonly ExternalEvent externalEvent;
    private readonly Queue<KeyValuePair<string, Action>> actions = new Queue<KeyValuePair<string, Action>>();
    private readonly ManagerForm window;

    private Executor(Document document)
    {
      Document = document;
      externalEvent = ExternalEvent.Create(this);
      window = new ManagerForm();
    }

    public static Executor Instance { get; private set; }
    public static bool Created => Instance != null && !Instance.window.IsDisposed;

    /// <summary>The key of the action running now through TotalEventsExecute (null when none runs).</summary>
    public static string ActiveActionKey { get; private set; }

    public Document Document { get; private set; }

    /// <summary>Makes the manager for a document, or gives the open one that document.</summary>
    public static void Create(Document document)
    {
      if (Created)
        Instance.Document = document;
      else
        Instance = new Executor(document);
      Instance.window.Fill(document);
    }

    /// <summary>Refreshes the open manager's list from a document (null: the document closed, the list empties).</summary>
    public static void Update(Document document)
    {
      if (!Created)
        return;
      if (document != null)
        Instance.Document = document;
      Instance.window.Fill(document);
    }

    /// <summary>Shows the window with the package <paramref name="current"/> selected.</summary>
    public void Run(Guid current)
    {
      window.Show();
      window.Select(current);
      window.Activate();
    }

    /// <summary>
    /// Runs an action with ActiveActionKey set to <paramref name="key"/> while it runs: through the external event (in API
    /// context, when the application is idle, inside a transaction of the manager's document) when <paramref name="external"/>,
    /// else at once. The list is refreshed from
    /// <paramref name="document"/> afterwards when one is given.
    /// </summary>
    public void TotalEventsExecute(string key, Action action, object document, bool external)
    {
      Action run = document is Document doc ? () => { action(); Update(doc); } : action;
      if (!external)
      {
        Execute(key, run);
        return;
      }
      lock (actions)
        actions.Enqueue(new KeyValuePair<string, Action>(key, run));
      externalEvent.Raise();
    }

    void IExternalEventHandler.Execute(UIApplication app)
    {
      while (true)
      {
        KeyValuePair<string, Action> next;
        lock (actions)
        {
          if (actions.Count == 0)
            return;
          next = actions.Dequeue();
        }
        // in API context the manager's actions change the document inside a transaction of their own (named by the key)
        using (var transaction = new Transaction(Document))
        {
          transaction.SetName(next.Key);
          transaction.Start();
          Execute(next.Key, next.Value);
          transaction.Commit();
        }
      }
    }

    string IExternalEventHandler.GetName() => "RESULTS_MANAGER";

    private static void Execute(string key, Action action)
    {
      string previous = ActiveActionKey;
      ActiveActionKey = key;
      try
      {
        action();
      }
      finally
      {
        ActiveActionKey = previous;
      }
    }

    // host side: the window, to be shown and used
    public Form Window => window;
  }

  internal class ManagerForm : Form
  {
    private readonly ListView list = new ListView { Name = "listResults", Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
    private readonly Button viewResult = new Button { Name = "buttonViewResult", Text = "View Result", Dock = DockStyle.Bottom, Height = 30 };

    public ManagerForm()
    {
      Text = "Results Manager";
      Size = new Size(620, 300);
      StartPosition = FormStartPosition.CenterScreen;
      foreach (string c in new[] { "Model", "Analysis", "Kind", "Status", "Created" })
        list.Columns.Add(c, c == "Analysis" ? 180 : 100);
      viewResult.Click += (s, e) =>
      {
        if (list.SelectedItems.Count == 1)
          Command.ViewResult((Guid)list.SelectedItems[0].Tag);
      };
      list.SelectedIndexChanged += (s, e) => viewResult.Enabled = list.SelectedItems.Count == 1;
      Controls.Add(list);
      Controls.Add(viewResult);
      viewResult.Enabled = false;
    }

    /// <summary>Lists the document's local packages, then the remote descriptors not downloaded yet, newest first.</summary>
    public void Fill(Document document)
    {
      if (InvokeRequired)
      {
        Invoke(new Action<Document>(Fill), document);
        return;
      }
      list.Items.Clear();
      if (document == null)
        return;
      ResultsAccess access = RemoteResultsAccess.CreateRemoteResultsAccess(document);
      var rows = access.ResultsPackages.Select(p => new { Guid = p.GUID, p.ModelName, p.AnalysisName, Kind = "local", Status = p.GetResultsStatus(), p.CreationTime })
        .Concat(access.ResultsDescriptors.Where(d => access.GetResultsPackage(d.PackageGuid) == null)
          .Select(d => new { Guid = d.PackageGuid, d.ModelName, d.AnalysisName, Kind = "remote", Status = d.ResultsStatus, d.CreationTime }));
      foreach (var r in rows.OrderByDescending(r => r.CreationTime))
        list.Items.Add(new ListViewItem(new[] { r.ModelName, r.AnalysisName, r.Kind, r.Status.ToString(), r.CreationTime.ToString("g") }) { Tag = r.Guid });
    }

    public void Select(Guid package)
    {
      foreach (ListViewItem item in list.Items)
        item.Selected = (Guid)item.Tag == package;
    }
  }
}
