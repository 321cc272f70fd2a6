/*
 * Progress listener: started with a size, updated by percent, completed per result or aborted.
 */
using System;

namespace ResultsExplorer
{
  public interface IProgress
  {
    void OnStart(int size);
    void OnComplete(Guid idPackage, Autodesk.Revit.DB.ElementId idLoadCase, int idPhysical, string physicalName);
    void OnUpdate(int percent);
    void OnAbort();
  }
}
