// Stand-in for part of the Revit API (Autodesk.Revit.UI): external events, task dialogs and contextual help.
// Revit runs a raised external event's handler when it is idle; here the host does so by calling ExternalEvent.RunPending.
// A task dialog writes its text to the console and answers its default button; help writes and records the topic.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
  public interface IExternalEventHandler
  {
    void Execute(UIApplication app);
    string GetName();
  }

  public class ExternalEvent : IDisposable
  {
    private static readonly object sync = new object();
    private static readonly List<ExternalEvent> pending = new List<ExternalEvent>();
    private readonly IExternalEventHandler handler;
    private bool disposed;

    private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

    public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler ?? throw new ArgumentNullException(nameof(handler)));

    public bool IsPending { get { lock (sync) return pending.Contains(this); } }

    /// <summary>Asks for the handler to run when the application is idle; a request already waiting stays one request.</summary>
    public void Raise()
    {
      lock (sync)
      {
        if (!disposed && !pending.Contains(this))
          pending.Add(this);
      }
    }

    public void Dispose()
    {
      lock (sync)
      {
        disposed = true;
        pending.Remove(this);
      }
    }

    // host side
    /// <summary>Runs, once and in the order raised, the handlers of the events raised so far; returns how many ran.</summary>
    public static int RunPending(UIApplication app)
    {
      List<ExternalEvent> run;
      lock (sync)
      {
        run = pending.ToList();
        pending.Clear();
      }
      foreach (ExternalEvent e in run)
        e.handler.Execute(app);
      return run.Count;
    }
  }

  public enum TaskDialogIcon { TaskDialogIconWarning }

  [Flags]
  public enum TaskDialogCommonButtons { Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

  public enum TaskDialogResult { Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }

  public class TaskDialog
  {
    private readonly string title;
    public TaskDialog(string title) { this.title = title; }

    public bool TitleAutoPrefix { get; set; } = true;
    public TaskDialogIcon MainIcon { get; set; }
    public TaskDialogCommonButtons CommonButtons { get; set; }
    public string MainInstruction { get; set; }

    /// <summary>Writes the dialog to the console and answers its first common button (Close when it has none).</summary>
    public TaskDialogResult Show()
    {
      Console.WriteLine("[TaskDialog] " + (TitleAutoPrefix ? "Revit - " : "") + title + ": " + MainInstruction);
      var order = new[]
      {
        (TaskDialogCommonButtons.Ok, TaskDialogResult.Ok), (TaskDialogCommonButtons.Yes, TaskDialogResult.Yes), (TaskDialogCommonButtons.No, TaskDialogResult.No),
        (TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel), (TaskDialogCommonButtons.Retry, TaskDialogResult.Retry), (TaskDialogCommonButtons.Close, TaskDialogResult.Close)
      };
      return order.Where(o => CommonButtons.HasFlag(o.Item1)).Select(o => o.Item2).DefaultIfEmpty(TaskDialogResult.Close).First();
    }
  }

  public enum ContextualHelpType { ContextId }

  public class ContextualHelp
  {
    private readonly ContextualHelpType helpType;
    private readonly string helpPath;
    public ContextualHelp(ContextualHelpType helpType, string helpPath) { this.helpType = helpType; this.helpPath = helpPath; }

    // host side: the topics launched so far
    public static IList<string> LaunchedTopics { get; } = new List<string>();

    public void Launch()
    {
      lock (LaunchedTopics)
        LaunchedTopics.Add(helpPath);
      Console.WriteLine("[Help] " + helpType + ": " + helpPath);
    }
  }
}
