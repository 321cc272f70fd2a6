using System;

namespace ResultsExplorer
{
  public interface IProgress
  {
    void OnStart(int size);
    void OnComplete(Guid idPackageName, Autodesk.Revit.DB.ElementId idRevit, int j, string phyName);
    void OnUpdate(int percent);
    void OnAbort();
  }
}
