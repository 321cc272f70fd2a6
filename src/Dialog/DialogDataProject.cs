using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace ResultsExplorer.Dialog
{
  /// <summary>
  /// Dialog data of one project; IsValid is false until DataModel holds at least one model.
  /// </summary>
  public class DialogDataProject
  {
    #region Nested Types

    /// <summary>
    /// Settings of one analysis, keyed by its guid in DataAnalysisParameters.
    /// </summary>
    public class AnalysisParameters
    {
      public AnalysisParameters()
      {}

      public string AnalysisInfo { get; set; }
      public string ProfileName { get; set; }
      public string DeadLoadCaseName { get; set; }
    }

    #endregion

    #region Construction

    /// <summary>
    /// Every dictionary starts empty, not null, so callers can add without checks; the new instance
    /// is still invalid.
    /// </summary>
    public DialogDataProject()
    {
      DataModel = new Dictionary<string, string>();
      DataAnalysis = new Dictionary<string, Dictionary<Guid, string>>();
      DataAnalysisParameters = new Dictionary<Guid, AnalysisParameters>();
      DataLoadCase = new Dictionary<Guid, Dictionary<ElementId, string>>();
      DataEnvelope = new Dictionary<Guid, Dictionary<ElementId, int>>();
      DataUnits = new Dictionary<Guid, Dictionary<int, List<KeyValuePair<string, double>>>>();
      DataStyle = new Dictionary<int, List<string>>();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Document path; the key of the project in the explorer's caches.
    /// </summary>
    public string Id { get; set; }
    public string Name { get; set; }

    /// <summary>
    /// Model id to model name, in the order of the model combo box.
    /// </summary>
    public Dictionary<string, string> DataModel { get; set; }

    /// <summary>
    /// Model id to its analyses (results package guid to analysis name).
    /// </summary>
    public Dictionary<string, Dictionary<Guid, string>> DataAnalysis { get; set; }
    public Dictionary<Guid, AnalysisParameters> DataAnalysisParameters { get; set; }

    /// <summary>
    /// Analysis to its load cases (id -1: analysis without loads).
    /// </summary>
    public Dictionary<Guid, Dictionary<ElementId, string>> DataLoadCase { get; set; }

    /// <summary>
    /// Analysis to the source of each load case (AvfClient.ESource).
    /// </summary>
    public Dictionary<Guid, Dictionary<ElementId, int>> DataEnvelope { get; set; }

    /// <summary>
    /// Analysis to the units of each measure; the first unit is the default one.
    /// </summary>
    public Dictionary<Guid, Dictionary<int, List<KeyValuePair<string, double>>>> DataUnits { get; set; }

    /// <summary>
    /// Visualization id to the names of its display styles.
    /// </summary>
    public Dictionary<int, List<string>> DataStyle { get; set; }
    public double MaxDiagramLenght { get; set; }

    #endregion

    #region Static

    public static bool IsNullOrEmpty(DialogDataProject dataProject)
    {
      // Only DataModel decides emptiness; analyses, load cases and the other maps are not checked.
      return dataProject == null || dataProject.DataModel == null || dataProject.DataModel.Count == 0;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns true if this instance contains valuable data.
    /// </summary>
    public bool IsValid()
    {
      return !IsNullOrEmpty(this);
    }

    #endregion
  }
}
