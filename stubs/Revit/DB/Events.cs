// Stand-in for part of the Revit API (Autodesk.Revit.DB.Events): arguments of the document events.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
  public enum RevitAPIEventStatus { Failed = -1, Succeeded = 0, Cancelled = 1 }
  public enum UndoOperation { TransactionCommitted, TransactionUndone, TransactionRedone, TransactionRolledBack, TransactionGroupRolledBack }

  public class DocumentOpenedEventArgs : EventArgs
  {
    internal DocumentOpenedEventArgs(Document document) { Document = document; }
    public Document Document { get; }
    public RevitAPIEventStatus Status => RevitAPIEventStatus.Succeeded;
  }

  public class DocumentCreatedEventArgs : EventArgs
  {
    internal DocumentCreatedEventArgs(Document document) { Document = document; }
    public Document Document { get; }
  }

  public class DocumentClosingEventArgs : EventArgs
  {
    internal DocumentClosingEventArgs(Document document) { Document = document; }
    public Document Document { get; }
  }

  public class DocumentClosedEventArgs : EventArgs
  {
    internal DocumentClosedEventArgs(int documentId) { DocumentId = documentId; }
    public int DocumentId { get; }
  }

  public class DocumentSavedAsEventArgs : EventArgs
  {
    internal DocumentSavedAsEventArgs(Document document, string originalPath) { Document = document; OriginalPath = originalPath; }
    public Document Document { get; }
    public string OriginalPath { get; }
    public RevitAPIEventStatus Status => RevitAPIEventStatus.Succeeded;
  }

  public class DocumentChangedEventArgs : EventArgs
  {
    private readonly Document document;
    private readonly ICollection<ElementId> added, deleted, modified;
    internal DocumentChangedEventArgs(Document document, UndoOperation operation, ICollection<ElementId> added, ICollection<ElementId> deleted, ICollection<ElementId> modified)
    {
      this.document = document;
      Operation = operation;
      this.added = added;
      this.deleted = deleted;
      this.modified = modified;
    }
    public UndoOperation Operation { get; }
    public Document GetDocument() => document;
    public ICollection<ElementId> GetAddedElementIds() => added;
    public ICollection<ElementId> GetDeletedElementIds() => deleted;
    public ICollection<ElementId> GetModifiedElementIds() => modified;
  }
}
