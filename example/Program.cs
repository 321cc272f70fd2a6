// The example host: plays Revit's part for the Results Explorer add-in. It builds the document of an input file in the
// Revit stand-in, loads the add-in named by its manifest as Revit does, starts it, opens the document and shows a
// small main window with the add-in's ribbon buttons (see README.md).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Example
{
  internal static class Program
  {
    [STAThread]
    private static int Main(string[] args)
    {
      if (args.Length < 1 || args.Length > 2)
      {
        Console.Error.WriteLine("usage: Example.exe INPUT-FILE [ADDIN-MANIFEST]");
        return 2;
      }
      Document doc;
      IExternalApplication addIn;
      string assemblyPath;
      try
      {
        doc = ModelReader.Read(args[0]);
        string manifest = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ResultsExplorer.addin");
        addIn = LoadApplication(manifest, out assemblyPath);
      }
      catch (Exception e)
      {
        Console.Error.WriteLine("Example cannot start: " + e.Message);
        return 2;
      }

      var application = new ControlledApplication(ProductType.Structure, LanguageType.English_USA);
      var controlled = new UIControlledApplication(application);
      var uiApplication = new UIApplication();
      bool started = Start(addIn, controlled);
      uiApplication.SetActiveDocument(doc);
      application.RaiseDocumentOpened(doc);
      controlled.ActivateView(doc.ActiveView);

      Application.EnableVisualStyles();
      var window = new MainWindow(uiApplication, assemblyPath, started ? null : addIn.GetType());
      window.FormClosed += (s, e) => Console.WriteLine(addIn.GetType().FullName + ".OnShutdown: " + addIn.OnShutdown(controlled));
      Application.Run(window);
      return 0;
    }

    /// <summary>Reads the manifest's application add-in and makes an instance of the class it names, as Revit does.</summary>
    private static IExternalApplication LoadApplication(string manifest, out string assemblyPath)
    {
      XElement addIn = XDocument.Load(manifest).Root.Elements("AddIn").FirstOrDefault(a => (string)a.Attribute("Type") == "Application")
        ?? throw new FormatException(manifest + ": no <AddIn Type=\"Application\">");
      string assembly = ((string)addIn.Element("Assembly") ?? throw new FormatException(manifest + ": no <Assembly>")).Replace('\\', Path.DirectorySeparatorChar);
      string className = (string)addIn.Element("FullClassName") ?? throw new FormatException(manifest + ": no <FullClassName>");
      assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), assembly);
      Type type = Assembly.LoadFrom(assemblyPath).GetType(className, true);
      Console.WriteLine("Loaded " + className + " from " + assemblyPath);
      return (IExternalApplication)Activator.CreateInstance(type);
    }

    /// <summary>Calls OnStartup; says in one line why when it cannot run (under Mono WPF's BitmapImage is missing).</summary>
    private static bool Start(IExternalApplication addIn, UIControlledApplication controlled)
    {
      try
      {
        Result result = addIn.OnStartup(controlled);
        Console.WriteLine(addIn.GetType().FullName + ".OnStartup: " + result);
        return result == Result.Succeeded;
      }
      catch (Exception e)
      {
        Console.WriteLine(addIn.GetType().FullName + ".OnStartup could not run (" + e.GetType().Name + ": " + e.Message.Split('\n')[0].Trim()
          + "); the window offers the commands the application names instead.");
        return false;
      }
    }
  }
}
