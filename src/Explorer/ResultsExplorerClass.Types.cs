/*
 * Nested types of the explorer class that carry work to Revit's thread and to the UI, and carry
 * data to drawing. Revit-side work goes through an external-event handler that forwards to a
 * replaceable delegate. UI-side waits use a Forms timer that polls a check and then calls a method
 * once. A selected result is named by an identifier built from dialog data. Downloads are recorded
 * by a manager that runs each one at most once. VisualizationData holds parallel per-measure
 * arrays that the AVF client reads by measure index and part index when it draws an element's
 * results.
 */
using System;
using System.Collections.Generic;
using ResultsExplorer.Sdx;
using ResultsExplorer.Avf;
using ResultsExplorer.Controls;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Text;
using ResultsExplorer.Dialog;

namespace ResultsExplorer.Explorer
{
  public partial class ResultsExplorerClass : AvfClient, System.Windows.Forms.IWin32Window, IDisposable
  {
    /// <summary>
    /// Static, so each lock object is shared by every instance of the class; objInstance holds the
    /// one instance the external event reads.
    /// </summary>
    private static object syncDataCacheProject = new object();
    private static object syncDataCacheView = new object();
    private static object syncDataCacheVerification = new object();
    private static readonly object syncStaticEvent = new object();
    private static ResultsExplorerClass objInstance;
    private static object syncInstance = new object();
    /// <summary>
    /// Pairs a delegate that takes an object with the argument to pass it, so a piece of work can
    /// be stored or passed as one value.
    /// </summary>
    protected class InternalEvent
    {
      public InternalEvent(Action<object> doWork, object args)
      {
        DoWork = doWork;
        Args = args;
      }
      private InternalEvent()
      {
      }

      public Action<object> DoWork { get; set; }
      public object Args { get; set; }
    }
    //=============================================
    private enum EActionExternal
    {
      /// <summary>
      /// Null is zero, the value of an unset field of this type.
      /// </summary>
      Null = 0,
      OnInitializeStyles,
      OnClearVisualization,
      OnExecuteAction,
      OnCreateVisualization,
      OnExecuteManager
    }
    private delegate bool ToHandleExternalAction(Autodesk.Revit.UI.UIApplication app);
    /// <summary>
    /// Forwards Revit's Execute call to a delegate that can be replaced at any time. With no
    /// delegate set, the call does nothing.
    /// </summary>
    private class ExternalEventHandler : IExternalEventHandler
    {
      private const string HandlerName = "RESULTS_EXPLORER_EXTERNAL_EVENT_HANDLER";
      public ExternalEventHandler(HandlerMethodDelegate methodToExecute)
      {
        HandlerMethod = methodToExecute;
      }
      public HandlerMethodDelegate HandlerMethod { get; set; }

      public void Execute(Autodesk.Revit.UI.UIApplication app)
      {
        if (HandlerMethod != null)
          HandlerMethod(app);
      }

      public string GetName() { return HandlerName; }

      public delegate void HandlerMethodDelegate(Autodesk.Revit.UI.UIApplication app);
    }
    /// <summary>
    /// Names a result by project, model, analysis, result, load case and physical. The copy
    /// constructor copies each property, and a null source gives an empty id.
    /// </summary>
    public class NitrogenId
    {
      public NitrogenId()
      {

      }
      public NitrogenId(NitrogenId id)
      {
        if (id != null)
        {
          Project = id.Project;
          Model = id.Model;
          AnalysisGuid = id.AnalysisGuid;
          AnalysisName = id.AnalysisName;
          Result = id.Result;
          LoadCase = id.LoadCase;
          Physical = id.Physical;
        }
      }

      public string Project { get; set; }
      public string Model { get; set; }
      public Guid AnalysisGuid { get; set; }
      public string AnalysisName { get; set; }
      public string Result { get; set; }
      public ElementId LoadCase { get; set; }
      public string Physical { get; set; }

      /// <summary>
      /// Builds an id from the dialog selection. When the selected model is not in the project, the
      /// first model and its first analysis are selected and written back into the view data, so
      /// the dialog state changes as a side effect. Result starts empty and AnalysisName and
      /// Physical stay unset, so IsNullOrEmpty reports this id as empty until those are filled in.
      /// </summary>
      public static NitrogenId GetSelected(DialogDataProject dataProject, DialogDataView dataView)
      {
        if (dataProject == null || dataView == null)
          return null;

        NitrogenId id = new NitrogenId();

        id.Project = dataProject.Id;
        // Needs at least one model, and at least one analysis for it; ElementAt(0) throws on an
        // empty collection.
        if (dataProject.DataModel.Keys.Contains(dataView.SelectedModelId) == false)
        {
          dataView.SelectedModelId = dataProject.DataModel.Keys.ElementAt(0);
          dataView.SelectedAnalysisId = dataProject.DataAnalysis[dataView.SelectedModelId].Keys.ElementAt(0);
        }
        id.Model = dataView.SelectedModelId;
        id.AnalysisGuid = dataView.SelectedAnalysisId;
        id.Result = string.Empty;
        id.LoadCase = dataView.SelectedLoadCaseId;
        return id;
      }

      /// <summary>
      /// An id is empty when any of project, model, analysis guid, analysis name or result is
      /// missing; load case and physical are not checked.
      /// </summary>
      public static bool IsNullOrEmpty(NitrogenId id)
      {
        return id == null
          || string.IsNullOrEmpty(id.Project)
          || string.IsNullOrEmpty(id.Model)
          || id.AnalysisGuid.IsNullOrEmpty()
          || string.IsNullOrEmpty(id.AnalysisName)
          || string.IsNullOrEmpty(id.Result);
      }

      public string ToStringData()
      {
        var sb = new StringBuilder();
        // Each label is left-aligned in ten characters and followed by a space, e.g. "MODEL"
        // becomes "MODEL" plus five spaces, then one more space, then the model. AnalysisName is
        // not printed.
        string format = "{0, -10} {1}";
        sb.AppendLine(string.Format(format, "PROJECT", Project));
        sb.AppendLine(string.Format(format, "MODEL", Model));
        sb.AppendLine(string.Format(format, "ANALYSIS", AnalysisGuid));
        sb.AppendLine(string.Format(format, "RESULT", Result));
        sb.AppendLine(string.Format(format, "LOAD CASE", LoadCase));
        sb.AppendLine(string.Format(format, "PHYSICAL", Physical));
        return sb.ToString();
      }
    }
    /// <summary>
    /// Forms timer whose tick polls a check delegate. Once the check returns true, or when no check
    /// is set, it stops itself and calls the call delegate once with the stored argument. The locks
    /// guard only the reads and writes of the delegate and argument fields; the ticks themselves
    /// run on the thread that owns the timer.
    /// </summary>
    public class SafeTimer : System.Windows.Forms.Timer
    {
      // Methods to check and to call
      public delegate bool CheckHandler();
      public delegate void CallHandler(object args);
      // Thead safety members
      private object syncCallMethod = new object();
      private object syncCallMethodArgs = new object();
      private object syncCheckMethod = new object();
      // Members
      private CheckHandler methodToCheck = null;
      private CallHandler methodToCall = null;
      private object methodToCallArgs = new object();

      //---------------------------------------------------------------

      public SafeTimer(int interval)
      {
        // Interval is in milliseconds, as for any Forms timer. The timer is not started here, so a
        // caller must call Start.
        Interval = interval;
        Tick += new EventHandler(CheckAndCall);
      }
      //---------------------------------------------------------------

      public CheckHandler CheckMethod
      {
        get
        {
          lock (syncCheckMethod)
          {
            return methodToCheck;
          }
        }
        set
        {
          lock (syncCheckMethod)
          {
            methodToCheck = value;
          }
        }
      }

      public CallHandler CallMethod
      {
        get
        {
          lock (syncCallMethod)
          {
            return methodToCall;
          }
        }
        set
        {
          lock (syncCallMethod)
          {
            methodToCall = value;
          }
        }
      }
      public object CallMethodArgs
      {
        get
        {
          lock (syncCallMethodArgs)
          {
            return methodToCallArgs;
          }
        }
        set
        {
          lock (syncCallMethodArgs)
          {
            methodToCallArgs = value;
          }
        }
      }
      //---------------------------------------------------------------

      private void CheckAndCall(object sender, EventArgs e)
      {
        // Reads the delegates and the argument through the raising timer's locked properties.
        if (sender is SafeTimer timer)
        {
          // "false != CheckMethod()" means the check returned true. Stop comes before the call, so
          // further ticks cannot run the call again, and the call runs once per Start.
          if (timer.CheckMethod == null || false != timer.CheckMethod())
          {
            timer.Stop();
            if (timer.CallMethod != null)
              timer.CallMethod(timer.CallMethodArgs);
          }
        }
      }
    }
    /// <summary>
    /// Keeps every download it creates in Downloads, in creation order, and gives each its own new
    /// progress callback unless one is passed in.
    /// </summary>
    protected internal class DownloadCallbackManager : DialogProgressCallbackManager
    {
      public DownloadCallbackManager() : base()
      {
        Downloads = new List<AsyncDownload>();
      }
      public List<AsyncDownload> Downloads { get; private set; }

      internal AsyncDownload CreateAsyncDownload(
        NitrogenId id,
        DialogGridTreeFile resultFile,
        AsyncDownload.OnRunDownloadHandler handler)
      {
        return CreateAsyncDownload(id, resultFile, handler, CreateProgressCallback());
      }

      internal AsyncDownload CreateAsyncDownload(
        NitrogenId id,
        DialogGridTreeFile resultFile,
        AsyncDownload.OnRunDownloadHandler handler,
        DialogProgressCallbackManager.Callback callback)
      {
        var download = new AsyncDownload(id, resultFile, callback);
        // The download links back to this manager; Downloads grows here only and is never trimmed
        // in this class.
        download.Manager = this;
        download.OnRunDownload += handler;
        Downloads.Add(download);
        return download;
      }

      public class AsyncDownload
      {
        internal AsyncDownload(NitrogenId id, DialogGridTreeFile resultFile, Callback callback)
        {
          Id = id;
          ResultFile = resultFile;
          Callback = callback;
          // The callback takes the result file's name, so both resultFile and callback must be
          // non-null.
          Callback.Name = resultFile.FileName;
          IsExecuted = false;
        }
        public OnRunDownloadHandler OnRunDownload { get; set; }
        public NitrogenId Id { get; set; }
        public DialogGridTreeFile ResultFile { get; set; }
        public DialogProgressCallbackManager.Callback Callback { get; set; }
        public DownloadCallbackManager Manager { get; set; }
        public bool IsExecuted { get; private set; }
        
        /// <summary>
        /// Runs the handler at most once. IsExecuted is set after the call even when no handler is
        /// attached, so later calls do nothing. If the handler throws, IsExecuted stays false and a
        /// later Execute runs it again.
        /// </summary>
        public virtual void Execute()
        {
          if (!IsExecuted)
          {
            if (OnRunDownload != null)
              OnRunDownload(this);
            IsExecuted = true;
          }
        }
        public delegate void OnRunDownloadHandler(AsyncDownload download);
      }
    }
    //=============================================
    private class VisualizationData : IAvfClientData
    {
      /// <summary>
      /// Outside multiple element mode, geometry and reference are looked up under this Id,
      /// whatever argument is passed.
      /// </summary>
      public VisualizationData(int id)
      {
        this.Id = id;
      }
      public int Id
      {
        get;
        private set;
      }
      public Autodesk.Revit.DB.ElementId IdRevit
      {
        get;
        set;
      }
      public XYZ[] Lcs
      {
        get;
        set;
      }
      public int[] PhysicalMeasureIdArr
      {
        get;
        set;
      }
      public string[] PhysicalMeasureNameArr
      {
        get;
        set;
      }
      public XYZ[][] PointsArr
      {
        get;
        set;
      }
      /// <summary>
      /// Indexed [measure][part][point][value]; each point can carry several values.
      /// </summary>
      public double[][][][] PhysicalMeasureValuesArr
      {
        get;
        set;
      }
      /// <summary>
      /// Indexed [measure][part][point]. The number of parts per measure is what NumIndenticalElems
      /// reports, and it bounds the part index used for values and deformations.
      /// </summary>
      public XYZ[][][] PhysicalMeasurePointsArr;
      public XYZ[][][] PhysicalMeasureDeformationsArr
      {
        get;
        set;
      }
      public XYZ[] ValueDeformationArr
      {
        get;
        set;
      }
      //
      public string[] PhysicalMeasureStyleNameArr
      {
        get;
        set;
      }
      public string[] PhysicalMeasureUnitNameArr
      {
        get;
        set;
      }
      public double[] PhysicalMeasureScaleFactorArr
      {
        get;
        set;
      }
      // In case of multiple element mode, a dictionary of ElementId and its curve geometry, otherwise only one key pair whose key is zero
      public Dictionary<int, KeyValuePair<GeometryObject, Reference>> ElementGeometryReferenceCollection
      {
        get;
        set;
      }
      /// <summary>
      /// Per element key, indices into a part's point array. Any entry at all switches the object
      /// to multiple element mode.
      /// </summary>
      public Dictionary<int, List<int>> ElementPointIndicesCollection
      {
        get;
        set;
      }
      public bool[] IsPhysicalMeasureVectorArr
      {
        get;
        set;
      }
      public SdxData.EDisplaType[] PhysicalMeasureDisplayArr
      {
        get;
        set;
      }
      public XYZ[] PhysicalMeasureVectorArr
      {
        get;
        set;
      }
      public double[] PhysicalMeasureAbsoluteMaximumArr
      {
        get;
        set;
      }
      public List<KeyValuePair<string, double>>[] PhysicalMeasureUnitsArr
      {
        get;
        set;
      }
      //=============================================
      //
      public int PhysicalMeasureCount()
      {
        // The measure count is the length of the id array, and every other per-measure array is
        // read with the same index, so each must be at least this long.
        return PhysicalMeasureIdArr.Count();
      }
      public string PhysicalMeasureId(int index)
      {
        // The numeric id is returned as text; the AVF client uses it as the result schema's
        // description, to tell apart results of the same name.
        return PhysicalMeasureIdArr[index].ToString();
      }
      public string PhysicalMeasureName(int index)
      {
        return PhysicalMeasureNameArr[index];
      }
      public XYZ[] Points(int id)
      {
        return PointsArr[id];
      }
      public XYZ[] PhysicalMeasurePoints(int index, int id)
      {
        return PhysicalMeasurePointsArr[index][id];
      }
      public double[][] PhysicalMeasureValues(int index, int id)
      {
        return PhysicalMeasureValuesArr[index][id];
      }
      /// <summary>
      /// Zero when the measure has no point arrays, which makes the drawing loop skip that measure
      /// entirely.
      /// </summary>
      public int NumIndenticalElems(int index)
      {
        int val = 0;
        if (PhysicalMeasurePointsArr[index] != null)
          val = PhysicalMeasurePointsArr[index].Count();
        return val;
      }
      public XYZ[] PhysicalMeasureDeformations(int index, int id)
      {
        return PhysicalMeasureDeformationsArr[index][id];
      }
      public XYZ[] ValueDeformation()
      {
        return ValueDeformationArr;
      }
      public string PhysicalMeasureStyleName(int index)
      {
        return PhysicalMeasureStyleNameArr[index];
      }
      public string PhysicalMeasureUnitName(int index)
      {
        return PhysicalMeasureUnitNameArr[index];
      }
      public double PhysicalMeasureScaleFactor(int index)
      {
        return PhysicalMeasureScaleFactorArr[index];
      }
      //
      /// <summary>
      /// Return default element reference (element, first node)
      /// </summary>
      public Reference ElementReference()
      {
        return ElementReference(0);
      }
      /// <summary>
      /// Return element reference by its Revit ID (element, first node)
      /// </summary>
      public Reference ElementReference(int idRevit)
      {
        // In multiple element mode the argument is the key; otherwise the key is Id. A missing key
        // throws KeyNotFoundException.
        if (IsMultipleElementMode() == true)
          return ElementGeometryReferenceCollection[idRevit].Value;
        return ElementGeometryReferenceCollection[Id].Value;
      }
      /// <summary>
      /// Return default element's geometry ( element, geometry)
      /// </summary>
      public GeometryObject ElementGeometry()
      {
        return ElementGeometry(0);
      }
      /// <summary>
      /// Return element's geometry by its Revit ID ( element, geometry)
      /// </summary>
      public GeometryObject ElementGeometry(int idRevit)
      {
        if (IsMultipleElementMode() == true)
          return ElementGeometryReferenceCollection[idRevit].Key;
        return ElementGeometryReferenceCollection[Id].Key;
      }
      /// <summary>
      /// Decided by the point-index map alone, not by the geometry map.
      /// </summary>
      public bool IsMultipleElementMode()
      {
        return (ElementPointIndicesCollection.IsNullOrEmpty() == false);
      }
      public int[] MultipleElementIds()
      {
        // Returns every geometry key. The drawing loop skips keys that have no point indices,
        // because MultipleElementPointIndices returns null for them.
        if (ElementGeometryReferenceCollection.IsNullOrEmpty())
          return null;
        return ElementGeometryReferenceCollection.Keys.ToArray();
      }
      /// <summary>
      /// Null for an absent key or an empty index list, never an empty array.
      /// </summary>
      public int[] MultipleElementPointIndices(int idRevit)
      {
        List<int> point_indices = null;
        if (ElementPointIndicesCollection.IsNullOrEmpty())
          return null;
        if (ElementPointIndicesCollection.TryGetValue(idRevit, out point_indices) == true && point_indices.IsNullOrEmpty() == false)
          return point_indices.ToArray();
        return null;
      }
      public bool IsPhysicalMeasureVector(int index)
      {
        return IsPhysicalMeasureVectorArr[index];
      }
      public XYZ PhysicalMeasureVector(int index)
      {
        return PhysicalMeasureVectorArr[index];
      }
      public SdxData.EDisplaType PhysicalMeasureDisplay(int index)
      {
        return PhysicalMeasureDisplayArr[index];
      }
      public double PhysicalMeasureAbsoluteMaximum(int index)
      {
        return PhysicalMeasureAbsoluteMaximumArr[index];
      }
      public List<KeyValuePair<string, double>> PhysicalMeasureUnits(int index)
      {
        return PhysicalMeasureUnitsArr[index];
      }
      public ElementId ElementId()
      {
        return IdRevit;
      }
    }
    #region Visualizer helpers
    private class Visualizer_NodeComparerByDistance : Comparer<KeyValuePair<double, int>>
    {
      /// <summary>
      /// Orders pairs by their double key only, e.g. (2.5, 7) comes before (3.0, 1). Pairs with
      /// equal keys compare equal whatever their ints.
      /// </summary>
      public override int Compare(KeyValuePair<double, int> x, KeyValuePair<double, int> y)
      {
        return x.Key.CompareTo(y.Key);
      }
    }
    private delegate double Visualizer_GetEnvelopedValueHandler(double a, double b);

    #endregion

    protected delegate bool DelegateToGetBool();
    protected delegate void DelegateToSetBool(bool value);
    protected delegate void DelegateToSetCursor(System.Windows.Forms.Cursor cursor);
    protected delegate void DelegateToSetDialogVerificationBreak(int index, string info);
    protected delegate void DelegateToSetDialogVerificationData(VerificationTablePanel.VerificationData data);
    protected delegate void DelegateToSetDialogVerificationPanel(List<string> labels, VerificationTablePanel.VerificationState state);
    protected delegate void DelegateToSetDialogVerificationState(int index, VerificationTablePanel.VerificationState state);
    protected delegate void DelegateToSetDialogVerificationStateAll(VerificationTablePanel.VerificationState state);
    protected delegate void DelegateToSetDialogVerificationText(List<string> text);
    protected delegate void DelegateToSetElementId(ElementId id);
    protected delegate void DelegateToSetGuid(Guid guid);
    protected delegate void DelegateToSetText(string text);
  }
}
