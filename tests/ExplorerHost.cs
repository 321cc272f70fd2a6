using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultsExplorer.Addin;
using ResultsExplorer.Explorer;
using ResultsExplorer.Forms;

namespace ResultsExplorer.Tests
{
  /// <summary>
  /// Plays Revit's part for the explorer tests: opens the explorer through ResultsCmd on a model, pumps the window's
  /// messages and the pending external events (Revit's idle time), and closes the window again.
  /// </summary>
  internal sealed class ExplorerHost : IDisposable
  {
    public readonly SdxModel Model;
    public readonly UIApplication App = new UIApplication();

    public ExplorerHost(SdxModel model = null)
    {
      Model = model ?? new SdxModel();
      App.SetActiveDocument(Model.Doc);
    }

    /// <summary>
    /// Null while no explorer window is open.
    /// </summary>
    public AvfSelectResultForm Form => Application.OpenForms.OfType<AvfSelectResultForm>().FirstOrDefault();

    public Result Open()
    {
      string message = "";
      Result result = new ResultsCmd().Execute(new ExternalCommandData(App), ref message, new ElementSet());
      return result;
    }

    /// <summary>Runs the window's messages and Revit's idle work until the condition holds (false after the timeout).</summary>
    public bool Pump(Func<bool> until, int milliseconds = 10000)
    {
      var watch = Stopwatch.StartNew();
      // Runs at least one round, even with a timeout of zero. The condition is checked after each
      // round's events.
      do
      {
        Application.DoEvents();
        ExternalEvent.RunPending(App);
        if (until())
          return true;
        System.Threading.Thread.Sleep(20);
      }
      while (watch.ElapsedMilliseconds < milliseconds);
      return false;
    }

    /// <summary>
    /// Needs an open window; First throws when no control has the name.
    /// </summary>
    public T Find<T>(string name) where T : Control => All(Form).OfType<T>().First(c => c.Name == name);

    /// <summary>
    /// Depth first, each control before its children.
    /// </summary>
    private static IEnumerable<Control> All(Control control)
    {
      foreach (Control child in control.Controls)
      {
        yield return child;
        foreach (Control grandChild in All(child))
          yield return grandChild;
      }
    }

    public void Dispose()
    {
      Form?.Close();
      // Waits up to 3 s for the explorer to be gone, so the next test starts without one. A
      // timeout is not an error here.
      Pump(() => !ResultsExplorerClass.IsCreated(), 3000);
      Form?.Dispose();
    }
  }
}
