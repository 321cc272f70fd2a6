// The example's main window, standing for Revit's: the add-in's ribbon buttons, each creating and executing its external
// command as Revit does; raised external events run when idle; a text box shows what the active view's
// SpatialFieldManager holds (measurements, legend, result schemas, primitives with their element, points and values).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.StructuralRibbon;

namespace Example
{
  /// <summary>
  /// Drives the add-in's commands from buttons and polls the host on a 100 ms timer. On each tick,
  /// and again right after a command, OnIdle runs pending external events, refreshes each button's
  /// enabled state from its stored predicate and rebuilds the text describing the active view's
  /// analysis results. Execute creates a fresh command instance for each click and reports its
  /// Result, or the exception's type and message, in the status bar and on the console. Describe
  /// formats the view's SpatialFieldManager through static helpers that print numbers invariantly,
  /// and the text box is rewritten only when that text differs from the last one shown.
  /// </summary>
  internal class MainWindow : Form
  {
    private readonly UIApplication uiApplication;
    private readonly FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
    private readonly TextBox avf = new TextBox
    {
      Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
      Font = new Font(FontFamily.GenericMonospace, 9)
    };
    private readonly Label status = new Label { Dock = DockStyle.Bottom, Height = 22 };
    private readonly Timer idle = new Timer { Interval = 100 };
    /// <summary>
    /// The last text put in the text box; comparing against it keeps the box from being rewritten
    /// on every tick when nothing changed.
    /// </summary>
    private string shown;
    /// <summary>
    /// Set while RunPending runs, so a nested OnIdle call reached during it returns at once instead
    /// of running the events a second time.
    /// </summary>
    private bool busy;

    /// <param name="notStarted">The add-in's application class when its start-up could not run: its COMMAND_ constants give the buttons.</param>
    public MainWindow(UIApplication uiApplication, string assemblyPath, Type notStarted)
    {
      this.uiApplication = uiApplication;
      Text = "Revit (example host) - " + System.IO.Path.GetFileName(uiApplication.ActiveUIDocument.Document.PathName);
      Size = new Size(900, 600);
      // WinForms docks controls in reverse order of the Controls collection, so the Fill text box,
      // added first, is laid out last and takes the space left between the ribbon at the top and
      // the status label at the bottom.
      Controls.Add(avf);
      Controls.Add(ribbon);
      Controls.Add(status);
      // Without a started application no ribbon panels were registered, so the buttons come from
      // the class's constants instead.
      if (notStarted == null)
      {
        // Each predicate reads the ribbon button's own Enabled flag on every idle pass, so the
        // add-in can switch its buttons on and off.
        foreach (StructuralRibbonButton b in StructuralRibbonIntegrator.Panels.SelectMany(p => p.Buttons))
          AddButton(b.Text.Replace("\n", " "), b.AssemblyPath, b.ClassName, () => b.Enabled);
      }
      else
      {
        // Only public static literal fields named COMMAND_ qualify. The text is the rest of the
        // name in title case, so COMMAND_SHOW_RESULTS gives "Show Results", and the constant's
        // value is the class name. These buttons get no predicate and stay enabled.
        foreach (FieldInfo f in notStarted.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.Name.StartsWith("COMMAND_")))
          AddButton(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(f.Name.Substring(8).Replace('_', ' ').ToLowerInvariant()),
            assemblyPath, (string)f.GetRawConstantValue(), null);
      }
      idle.Tick += (s, e) => OnIdle();
      idle.Start();
      FormClosing += (s, e) => idle.Stop();
    }

    private void AddButton(string text, string assemblyPath, string className, Func<bool> enabled)
    {
      // OnIdle updates only the buttons whose Tag is a Func<bool>, so a null predicate leaves the
      // button enabled.
      var button = new Button { Text = text, AutoSize = true, Tag = enabled };
      button.Click += (s, e) => Execute(assemblyPath, className);
      ribbon.Controls.Add(button);
    }

    /// <summary>A new instance of the command class, executed on the active document, as Revit does on a button click.</summary>
    private void Execute(string assemblyPath, string className)
    {
      // Passed by ref, so the command can fill it with the text shown after the result.
      string message = "";
      Result result;
      try
      {
        // GetType with true throws when the class is absent; the catch turns that, like any
        // failure of the command, into a Failed result with the exception's message.
        var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(assemblyPath).GetType(className, true));
        result = command.Execute(new ExternalCommandData(uiApplication), ref message, new ElementSet());
      }
      catch (Exception e)
      {
        result = Result.Failed;
        message = e.GetType().Name + ": " + e.Message;
      }
      Report(className + ": " + result + (string.IsNullOrEmpty(message) ? "" : " - " + message));
      // Runs an idle pass at once, so events the command raised and what it put into the view show
      // without waiting for the next tick.
      OnIdle();
    }

    /// <summary>Runs the raised external events, updates the buttons' state and shows what the active view holds when it changed.</summary>
    private void OnIdle()
    {
      if (busy)
        return;
      busy = true;
      try
      {
        ExternalEvent.RunPending(uiApplication);
      }
      catch (Exception e)
      {
        Report("External event failed: " + e.GetType().Name + ": " + e.Message);
      }
      finally
      {
        // Cleared in finally, so an event that throws does not leave every later OnIdle returning
        // early.
        busy = false;
      }
      // The ribbon only ever holds the buttons made by AddButton, so every control casts to
      // Button.
      foreach (Button b in ribbon.Controls)
        if (b.Tag is Func<bool> enabled)
          b.Enabled = enabled();
      string text = Describe(uiApplication.ActiveUIDocument?.Document);
      if (text != shown)
        avf.Text = shown = text;
    }

    private void Report(string text)
    {
      status.Text = text;
      Console.WriteLine(text);
    }

    private static string Describe(Document doc)
    {
      if (doc == null)
        return "No document is open.";
      var s = new StringBuilder();
      SpatialFieldManager sfm = SpatialFieldManager.GetSpatialFieldManager(doc.ActiveView);
      s.Append("Active view: " + doc.ActiveView.Name + "\r\n");
      if (sfm == null)
        return s.Append("It has no spatial field manager: no results are shown.\r\n").ToString();
      // Zip pairs each measurement name with the description at the same position and stops at the
      // shorter list.
      s.Append("Measurements (legend): " + string.Join(", ", sfm.GetMeasurementNames().Zip(sfm.GetMeasurementDescriptions(), (n, d) => n + ": " + d)) + "\r\n");
      s.Append("Legend at " + Xyz(sfm.LegendPosition) + "\r\n");
      foreach (int i in sfm.GetRegisteredResults())
      {
        AnalysisResultSchema r = sfm.GetResultSchema(i);
        // Unit names are paired with their multipliers, so names m and mm with multipliers 1 and
        // 1000 print as "m x1, mm x1000". The style prints as "none" when its id gives no element.
        s.Append("Schema " + i + ": " + r.Name + " - " + r.Description + "; units " + string.Join(", ", r.GetUnitNames().Zip(r.GetUnitMultipliers(), (n, m) => n + " x" + F(m)))
          + " (current " + r.CurrentUnits + "); style " + (doc.GetElement(r.AnalysisDisplayStyleId)?.Name ?? "none") + "; scale " + F(r.Scale) + "\r\n");
      }
      foreach (SpatialFieldPrimitive p in sfm.Primitives)
      {
        // A primitive without a reference was made for free points.
        Element e = p.Reference == null ? null : doc.GetElement(p.Reference.ElementId);
        s.Append("Primitive " + p.Index + " on " + (e == null ? "free points" : "element " + e.Id.IntegerValue + " " + e.Name)
          + (p.Geometry == null ? "" : " (" + p.Geometry.GetType().Name + ")") + ", schema " + p.ResultIndex + "\r\n");
        List<string> points = Points(p.Points);
        // Scalar values are used first; when they are null the vectors are used, and a primitive
        // with no values yet gives an empty list. Each entry joins one point's per-measurement
        // values with spaces.
        List<string> values = p.Values?.Values?.Select(v => string.Join(" ", v.Values.Select(F))).ToList()
          ?? p.Values?.Vectors.Select(v => string.Join(" ", v.Vectors.Select(Xyz))).ToList() ?? new List<string>();
        // A primitive that has not been updated has no points, so only its header line is written;
        // a point without a matching value gets an empty value text.
        for (int k = 0; k < points.Count; k++)
          s.Append("  " + points[k] + ": " + (k < values.Count ? values[k] : "") + "\r\n");
      }
      return s.ToString();
    }

    private static List<string> Points(FieldDomainPoints points)
    {
      if (points is FieldDomainPointsByUV uv)
        return uv.Points.Select(p => "uv " + F(p.U) + " " + F(p.V)).ToList();
      if (points is FieldDomainPointsByParameter t)
        return t.Parameters.Select(p => "t " + F(p)).ToList();
      if (points is FieldDomainPointsByXYZ xyz)
        return xyz.Points.Select(Xyz).ToList();
      // Null points, or any other kind of points, give no lines.
      return new List<string>();
    }

    private static string Xyz(XYZ p) => "(" + F(p.X) + " " + F(p.Y) + " " + F(p.Z) + ")";
    /// <summary>
    /// Six significant digits with an invariant decimal point, so 1234.56789 prints as 1234.57 on
    /// any machine's culture.
    /// </summary>
    private static string F(double d) => d.ToString("G6", CultureInfo.InvariantCulture);
  }
}
