// Stand-in for StructuralRibbon.dll (Autodesk.Revit.UI.StructuralRibbon): keeps the panels and buttons an add-in puts on the
// ribbon - name, text, position, assembly path, class to run, enabled - for the host to show. The ribbon is not drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI.StructuralRibbon
{
  public class StructuralRibbonPanel
  {
    internal StructuralRibbonPanel(string name, int position) { Name = name; Position = position; }
    public string Name { get; }
    internal int Position { get; }
    // host side: the buttons on the panel
    public IList<StructuralRibbonButton> Buttons { get; } = new List<StructuralRibbonButton>();
  }

  // host side: a button as an add-in defined it; pressing it runs ClassName (an IExternalCommand) from AssemblyPath
  public class StructuralRibbonButton
  {
    internal StructuralRibbonButton() { }
    public string Name { get; internal set; }
    public string Text { get; internal set; }
    internal int Position { get; set; }
    public string AssemblyPath { get; internal set; }
    public string ClassName { get; internal set; }
    public bool Enabled { get; internal set; } = true;
  }

  public static class StructuralRibbonIntegrator
  {
    private static readonly List<StructuralRibbonPanel> panels = new List<StructuralRibbonPanel>();

    /// <summary>Starts the ribbon for the application that starts; panels and buttons of an earlier start are dropped.</summary>
    public static void Startup(UIControlledApplication application) => panels.Clear();

    /// <summary>The panel of that name on the Analyze tab, made when it is not there yet.</summary>
    public static StructuralRibbonPanel AnalyzePanel(string name, string text, int position)
    {
      StructuralRibbonPanel panel = panels.FirstOrDefault(p => p.Name == name);
      if (panel == null)
      {
        panel = new StructuralRibbonPanel(name, position);
        panels.Add(panel);
        panels.Sort((a, b) => a.Position.CompareTo(b.Position));
      }
      return panel;
    }

    /// <summary>Adds a button (or redefines the one of that name) to a panel made by AnalyzePanel. Tab, images and texts other than the button's are not kept.</summary>
    public static void PushButton(string tab, string panelName, string name, string text, int position, string assemblyPath, string className,
      object smallImage, object largeImage, string toolTip, string longDescription, string videoText, string helpTopic)
    {
      StructuralRibbonPanel panel = panels.FirstOrDefault(p => p.Name == panelName)
        ?? throw new ArgumentException("No panel " + panelName + "; make it with AnalyzePanel first.");
      StructuralRibbonButton button = Find(name);
      if (button == null)
      {
        button = new StructuralRibbonButton { Name = name };
        panel.Buttons.Add(button);
      }
      button.Text = text;
      button.Position = position;
      button.AssemblyPath = assemblyPath;
      button.ClassName = className;
      var sorted = panel.Buttons.OrderBy(b => b.Position).ToList();
      panel.Buttons.Clear();
      foreach (var b in sorted)
        panel.Buttons.Add(b);
    }

    public static void EnableItem(string name, bool enable)
    {
      StructuralRibbonButton button = Find(name);
      if (button != null)
        button.Enabled = enable;
    }

    private static StructuralRibbonButton Find(string name) => panels.SelectMany(p => p.Buttons).FirstOrDefault(b => b.Name == name);

    // host side: the panels made since the last start
    public static IList<StructuralRibbonPanel> Panels => panels.AsReadOnly();
  }
}
