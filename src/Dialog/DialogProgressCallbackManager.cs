/*
 * Each callback is made by the manager and held in its pending list under a lock until it
 * finishes. While running, a callback passes start and update percentages to its grid cell through
 * a DialogRemoteCallback; OnComplete lets the OnCompleting handlers read the downloaded result,
 * then shows 100% and finishes even if a handler throws, and OnAbort shows 0% and finishes.
 * Finishing removes the callback from the list before OnFinalize is raised.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using ResultsExplorer.GridTree;

namespace ResultsExplorer.Dialog
{
  /// <summary>
  /// Hands out progress callbacks (one per result to download) and keeps those not finished yet.
  /// Each callback that finishes is released and reported through OnFinalize;
  /// IsEmpty() tells when none is pending.
  /// </summary>
  public class DialogProgressCallbackManager
  {
    #region Nested Types

    public delegate void OnFinalizeHandler(Callback callback);

    public class Callback : IProgress
    {
      public delegate void OnCompletingHandler(Callback callback, Guid idPackage, ElementId idLoadCase, int idPhysical, string physicalName);

      public event OnCompletingHandler OnCompleting;

      private readonly DialogProgressCallbackManager manager;
      private readonly DialogRemoteCallback remoteCallback;
      private readonly IGridTreeProgressCell progressCell;
      /// <summary>
      /// Makes Finish act once: after OnComplete or OnAbort, a further call of either leaves the
      /// list alone and raises no second OnFinalize.
      /// </summary>
      private bool isFinished;

      internal Callback(DialogProgressCallbackManager manager, DialogRemoteCallback remoteCallback, IGridTreeProgressCell progressCell)
      {
        this.manager = manager;
        this.remoteCallback = remoteCallback;
        this.progressCell = progressCell;
      }

      public string Name { get; set; }

      public void OnStart(int size)
      {
        SetProgress(0);
      }

      public void OnUpdate(int percent)
      {
        SetProgress(percent);
      }

      /// <summary>
      /// The result is downloaded: the handlers read it, then the callback is finished.
      /// </summary>
      public void OnComplete(Guid idPackage, ElementId idLoadCase, int idPhysical, string physicalName)
      {
        try
        {
          // Handlers run before progress reaches 100 and before release, so OnFinalize listeners
          // see a result the handlers have already read.
          if(OnCompleting != null)
          {
            OnCompleting(this, idPackage, idLoadCase, idPhysical, physicalName);
          }
        }
        finally
        {
          SetProgress(100);
          Finish();
        }
      }

      public void OnAbort()
      {
        SetProgress(0);
        Finish();
      }

      /// <summary>
      /// Without a remote callback or a cell, as from the parameterless CreateProgressCallback,
      /// progress is dropped, but finishing still releases the callback.
      /// </summary>
      private void SetProgress(double percent)
      {
        if(remoteCallback != null && progressCell != null)
        {
          remoteCallback.SetProgress(progressCell, percent);
        }
      }

      private void Finish()
      {
        if(isFinished)
        {
          return;
        }

        isFinished = true;
        // Release runs on the thread that called OnComplete or OnAbort, and so do the OnFinalize
        // handlers.
        manager.Release(this);
      }
    }

    #endregion

    #region Construction

    public DialogProgressCallbackManager()
    {
      pending = new List<Callback>();
    }

    #endregion

    #region Events

    public event OnFinalizeHandler OnFinalize;

    #endregion

    #region Methods

    public bool IsEmpty()
    {
      lock(syncPending)
      {
        return pending.Count == 0;
      }
    }

    public Callback CreateProgressCallback()
    {
      return CreateProgressCallback(null, null);
    }

    /// <summary>
    /// Creates a callback that shows its progress in the given cell, through the dialog's thread.
    /// </summary>
    public Callback CreateProgressCallback(DialogRemoteCallback remoteCallback, IGridTreeProgressCell progressCell)
    {
      var callback = new Callback(this, remoteCallback, progressCell);

      lock(syncPending)
      {
        // Added before the callback is returned, so IsEmpty is false from creation until that
        // callback finishes.
        pending.Add(callback);
      }

      return callback;
    }

    #endregion

    #region Private Methods

    private void Release(Callback callback)
    {
      lock(syncPending)
      {
        pending.Remove(callback);
      }

      // Raised after the lock is left, so other threads can add or check callbacks while handlers
      // run; IsEmpty already counts this callback as gone.
      if(OnFinalize != null)
      {
        OnFinalize(callback);
      }
    }

    #endregion

    #region Private Members

    private readonly List<Callback> pending;
    /// <summary>
    /// Every access to pending is made under this lock.
    /// </summary>
    private readonly object syncPending = new object();

    #endregion
  }
}
