// Stand-in for part of the Revit API (Autodesk.Revit.DB.Events): arguments of the document events.
using System;

namespace Autodesk.Revit.DB.Events
{
  public enum RevitAPIEventStatus { Succeeded }
  public enum UndoOperation { TransactionCommitted, TransactionRedone }

  public class DocumentOpenedEventArgs : EventArgs
  {
    internal DocumentOpenedEventArgs(Document document) { Document = document; }
    public Document Document { get; }
  }

  public class DocumentCreatedEventArgs : EventArgs
  {
    public Document Document { get; }
  }

  public class DocumentClosingEventArgs : EventArgs
  {
    internal DocumentClosingEventArgs(Document document) { Document = document; }
    public Document Document { get; }
  }

  public class DocumentClosedEventArgs : EventArgs { }

  public class DocumentSavedAsEventArgs : EventArgs
  {
    internal DocumentSavedAsEventArgs(Document document) { Document = document; }
    public Document Document { get; }
    /// <summary>
    /// This is fixed to Succeeded, while Revit can also report Failed or Cancelled.
    /// </summary>
    public RevitAPIEventStatus Status => RevitAPIEventStatus.Succeeded;
  }

  public class DocumentChangedEventArgs : EventArgs
  {
    private readonly Document document;
    internal DocumentChangedEventArgs(Document document, UndoOperation operation) { this.document = document; Operation = operation; }
    public UndoOperation Operation { get; }
    public Document GetDocument() => document;
  }
}
