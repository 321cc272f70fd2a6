// Stand-in for part of the Revit API (Autodesk.Revit.UI, .UI.Selection, .UI.Events, .ApplicationServices, .Attributes):
// the running application and its documents, the selection, commands and applications of add-ins, and application events.
// Revit's window is not rebuilt; a host (a test or the example program) plays its part through the members marked host side.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
  public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

  public enum Tab { Analyze }

  public interface IExternalCommand
  {
    Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
  }

  public interface IExternalApplication
  {
    Result OnStartup(UIControlledApplication application);
    Result OnShutdown(UIControlledApplication application);
  }

  public class ElementSet : List<Element> { }

  public class ExternalCommandData
  {
    // host side
    public ExternalCommandData(UIApplication application) { Application = application; }
    public UIApplication Application { get; }
  }

  /// <summary>The running application with the document shown in its active window.</summary>
  public class UIApplication
  {
    public UIDocument ActiveUIDocument { get; private set; }

    /// <summary>host side: shows a document in the active window (null: none is open).</summary>
    public void SetActiveDocument(Document document) => ActiveUIDocument = document == null ? null : new UIDocument(document);
  }

  public class UIDocument
  {
    internal UIDocument(Document document) { Document = document; }
    public Document Document { get; }
    public Selection.Selection Selection { get; } = new Selection.Selection();
    public View ActiveView => Document.ActiveView;
  }

  /// <summary>The application as an add-in's IExternalApplication sees it while starting and shutting down.</summary>
  public class UIControlledApplication
  {
    // host side
    public UIControlledApplication(ControlledApplication application) { ControlledApplication = application; }

    public ControlledApplication ControlledApplication { get; }
    public event EventHandler<ViewActivatedEventArgs> ViewActivated;

    /// <summary>host side: makes the view active in its document and raises ViewActivated.</summary>
    public void ActivateView(View view)
    {
      view.Document.ActiveView = view;
      ViewActivated?.Invoke(this, new ViewActivatedEventArgs(view.Document, view));
    }
  }
}

namespace Autodesk.Revit.UI.Selection
{
  public class Selection
  {
    private List<ElementId> ids = new List<ElementId>();
    public ICollection<ElementId> GetElementIds() => ids.ToList();
    // host side: what the user selected
    public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.ToList();
  }
}

namespace Autodesk.Revit.UI.Events
{
  public class ViewActivatedEventArgs : EventArgs
  {
    internal ViewActivatedEventArgs(Document document, View current) { Document = document; CurrentActiveView = current; }
    public Document Document { get; }
    public View CurrentActiveView { get; }
  }
}

namespace Autodesk.Revit.ApplicationServices
{
  public enum ProductType { Revit, Structure }

  public enum LanguageType
  {
    English_USA, German, Spanish, French, Italian, Dutch, Chinese_Simplified, Chinese_Traditional, Japanese, Korean,
    Russian, Czech, Polish, Hungarian, Brazilian_Portuguese
  }

  /// <summary>The application with its document events; the host raises them as Revit would.</summary>
  public class ControlledApplication
  {
    // host side
    public ControlledApplication(ProductType product, LanguageType language) { Product = product; Language = language; }

    public ProductType Product { get; }
    public LanguageType Language { get; }

    public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
    public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
    public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
    public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
    public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;
    public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

    #region host side
    public void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
    /// <summary>Gives the document its new path and raises DocumentSavedAs.</summary>
    public void RaiseDocumentSavedAs(Document document, string newPath)
    {
      document.PathName = newPath;
      DocumentSavedAs?.Invoke(this, new DocumentSavedAsEventArgs(document));
    }

    /// <summary>Raises DocumentClosing, closes the document (its members then throw InvalidObjectException) and raises DocumentClosed.</summary>
    public void CloseDocument(Document document)
    {
      DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
      document.Close();
      DocumentClosed?.Invoke(this, new DocumentClosedEventArgs());
    }

    /// <summary>Raises DocumentChanged as after a committed transaction.</summary>
    public void RaiseDocumentChanged(Document document) => DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(document, UndoOperation.TransactionCommitted));
    #endregion
  }
}

namespace Autodesk.Revit.Attributes
{
  public enum TransactionMode { Manual }
  public enum RegenerationOption { Manual }

  [AttributeUsage(AttributeTargets.Class)]
  public class TransactionAttribute : Attribute
  {
    public TransactionAttribute(TransactionMode mode) { }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public class RegenerationAttribute : Attribute
  {
    public RegenerationAttribute(RegenerationOption option) { }
  }
}
