using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ResultsBuilder;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using ResultsExplorer.Avf;
using ResultsExplorer.Sdx;
using ResultsExplorer.Forms;

using ResultsExplorer.Dialog;
using REX.Common.Geometry;

namespace ResultsExplorer.Explorer
{
    public partial class ResultsExplorerClass : AvfClient
    {      
        #region CREATE RESULTS VISUALIZATION

        /// <summary>
        /// Every early exit calls InternalEvent_SignalFinished so the waiting side is released.
        /// Paths that go on to Visualizer_Run leave the signal to it or to Visualizer_Finalize.
        /// Returns false only for a different document or view, or a selection with no results.
        /// </summary>
        protected virtual bool Visualizer_CheckAndRun(UIApplication app)
        {
            // VERIFY ACTIVE DOCUMENT

            if (!Visualizer_VerifyActiveDocument(app))
            {
                InternalEvent_SignalFinished();
                return false;
            }

            // PORTAL

            bool isDownloaded = false;

            Guid id = Dialog_DataSet.View.SelectedAnalysisId;
            RemoteResultsAccess access = RemoteResultsAccess.CreateRemoteResultsAccess(app.ActiveUIDocument.Document);
            ResultsPackage resultsPackage = access.GetResultsPackage(id);
            ResultsPackageDescriptor resultsPackageDescriptor = access.GetResultsPackageDescriptor(id);

            // isDownloaded is true when only the descriptor is available, meaning the results
            // still have to be fetched. It only changes the status text below.
            if (resultsPackage == null)
            {
                if (resultsPackageDescriptor != null)
                {
                    isDownloaded = true; // -> REQUIRED LOCAL DOWNLOAD
                }
            }

            // SELECTION

            Visualizer_SelectedElementAnalyticalId = null;

            // The selected analytical ids were cleared just before this. When selection is off or
            // matches nothing, a previous run's selection does not carry over.
            if (Visualizer_UseSelection)
            {
                List<int> selectedRevitId = null;

                if (RevitHelpers.GetSelectedModelElementId(app.ActiveUIDocument.Document, app.ActiveUIDocument.Selection.GetElementIds(), out selectedRevitId))
                {
                    // model elements

                    List<ElementId> selectedElementsId;
                    RevitHelpers.GetSelectedAnalAndPhyModelElementId(app.ActiveUIDocument.Document, app.ActiveUIDocument.Selection.GetElementIds(),
                        out selectedElementsId);

                    if (!selectedElementsId.IsNullOrEmpty())
                    {
                        int count = 0;

                        // With neither package nor descriptor, count stays 0. A selection of model
                        // elements then ends with the no-results warning.
                        if (resultsPackage == null)
                        {
                            if (resultsPackageDescriptor != null)
                            {
                                count = resultsPackageDescriptor.Elements.Where(e => selectedElementsId.Contains(e)).ToList().Count;
                            }
                        }
                        else
                        {
                            count = resultsPackage.ElementIds.Where(e => selectedElementsId.Contains(e)).ToList().Count;
                        }

                        if (count == 0)
                        {
                            HandleMessage(new KeyValuePair<string,string>(ResultsExplorer.Properties.Resources.String_CaptionWarning, ResultsExplorer.Properties.Resources.Dialog_Verification_NoResults_Selection));
                            InternalEvent_SignalFinished();

                            return false;
                        }

                        Visualizer_SelectedElementAnalyticalId = RevitHelpers.GetElementAnalyticalModelIds(app.ActiveUIDocument.Document, selectedRevitId);
                    }
                }
            }

            // WAIT DOWNLOAD

            Visualizer_IsShowNoModelMessage = true;
            Visualizer_IsShowNoResultMessage = false;

            Dictionary<int, int> elementsId;
            // False here means nothing to show. The branch below clears the view, redraws only the
            // global system if checked, stores the view settings and releases the waiting side.
            if (Visualizer_GetElementIds(app, Dialog_DataSet.View.GetCheckedResultIds(), out elementsId))
            {
                // SET ELEMENT(S) ID SET

                Visualizer_ElementAnalyticalId = elementsId;

                if (isDownloaded)
                {
                    Dialog_ResultsForm.SetStatusText(Properties.Resources.Dialog_ResumeDownload);
                }

                // INITIALIZE ASYNC DOWNLOAD

                Downloader_Manager = new DownloadCallbackManager();
                // A new manager is created and subscribed on every run, so downloads from an
                // earlier run are not counted here.
                Downloader_Manager.OnFinalize += new DialogProgressCallbackManager.OnFinalizeHandler(Downloader_DownloadManager_OnFinalize);

                List<DialogGridTreeResult> _results;
                List<DialogGridTreeResult> _resultsComplementary;
                if (Downloader_InitializeAsyncDownload(Downloader_Manager, out _results, out _resultsComplementary))
                {
                    // RESULT(S) COLLECTION(S)

                    if (_results.IsNullOrEmpty())
                    {
                        // When the download setup yields no result list, the results checked in
                        // the dialog are used instead.
                        _results = Dialog_DataSet.View.GetCheckedResults();
                    }

                    Visualizer_ResultRegular = _results;

                    // The capacity is only a size hint. The dictionaries start empty either way.
                    if (Visualizer_ResultRegular != null && Visualizer_ResultRegular.Count > 0) 
                         { Visualizer_ResultRegularData = new Dictionary<int, SdxPhysical>(Visualizer_ResultRegular.Count); }
                    else { Visualizer_ResultRegularData = new Dictionary<int, SdxPhysical>(); }

                    if (_resultsComplementary.IsNullOrEmpty())
                    {
                        // check if analysis is only enveloped results - therefore, we show complementary results (shear/moment)
                        if (Project_Header.LoadCase.Count > 0)
                        {
                            // Expects exactly one load case with the selected id. Single throws
                            // for none or several.
                            SdxLoadCase selectedLoadCase = Project_Header.LoadCase.Single(lc => lc.Id == Dialog_DataSet.View.SelectedLoadCaseId);
                            if (selectedLoadCase.IsEnvelope)
                            {
                                 // Complementary results are derived only when downloads produced
                                 // none and the selected load case is an envelope.
                                 _resultsComplementary = Visualizer_GetComplementaryResults(NitrogenId.GetSelected(Dialog_DataSet.Project, Dialog_DataSet.View), Visualizer_ResultRegular);
                            }
                        }
                    }

                    Visualizer_ResultComplementary = _resultsComplementary;

                    if (Visualizer_ResultComplementary != null && Visualizer_ResultComplementary.Count > 0)
                         { Visualizer_ResultComplementaryData = new Dictionary<int, SdxPhysical>(Visualizer_ResultComplementary.Count); }
                    else { Visualizer_ResultComplementaryData = new Dictionary<int, SdxPhysical>(); }

                    // START DOWNLOAD(S)

                    Dialog_ResultsForm.SetStatusProgressVisible(true);
                    // The progress range allows two units per download. The loop below takes one
                    // per download before starting it. For example, 3 downloads give a range of 6,
                    // with 3 used before any download finishes.
                    Dialog_ResultsForm.SetStatusProgressData(0, 2 * Downloader_Manager.Downloads.Count, 0, 1);

                    foreach (DownloadCallbackManager.AsyncDownload download in Downloader_Manager.Downloads)
                    {
                        Visualizer_ProgressStep();
                        download.Execute();
                    }

                    // START TIMER(S)

                    SafeTimer _timer = new SafeTimer(500);
                        
                    _timer.CheckMethod = Downloader_Manager.IsEmpty;
                    _timer.CallMethod = Visualizer_Run;
                    _timer.CallMethodArgs = app;
                        
                    _timer.Start();
                }
                else
                {
                    // No asynchronous downloads were set up, so the run continues at once without
                    // a timer.
                    Visualizer_Run(app);
                }
            }
            else
            {
                // CLEAR VISUALIZATION

                Visualization_Clear(app.ActiveUIDocument.Document, app.ActiveUIDocument.ActiveView, Dialog_DataSet.View.LocalSystem.IsChecked, Dialog_DataSet.View.SpanDirection.IsChecked, false);

                // GLOBAL SYSTEM IF THERE NO RESULTS AND GLOBAL SYSTEM IS CHECKED

                if (Dialog_DataSet.View.GlobalSystem.IsChecked)
                {
                    // Drawn even when there are no results, so the axes stay visible with an empty
                    // result set.
                    Visualier_CreateGlobalSystem(app);
                }
                
                // SET DEFAULT VIEW

                DataCache_UpdateView(Dialog_DataSet.Project.Id, RevitView.UniqueId.ToString(), Dialog_DataSet.View);

                // UNLOCK VISUALIZER
                
                InternalEvent_SignalFinished();
            }

            return true;
        }

        #region COMPLEMENTARY RESULTS

        /// <summary>
        /// Returns one copy per result whose physical has an envelope. Expects non-null id and
        /// results. An exception on one result is reported and that result is skipped, so the
        /// others are still returned.
        /// </summary>
        protected virtual List<DialogGridTreeResult> Visualizer_GetComplementaryResults(NitrogenId id, List<DialogGridTreeResult> results)
        {
            List<DialogGridTreeResult> _resultsComplementar = new List<DialogGridTreeResult>(results.Count);

            ElementId scidComplementar = id.LoadCase;

            foreach (var result in results)
            {
                int resultIdPhysical = result.IdPhysical;
                try
                {
                    if (Project_Header.Result[resultIdPhysical].HasEnvelope)
                    {
                        DialogGridTreeResult complementar = new DialogGridTreeResult(result);
                        complementar.FileName = string.Empty;
                        // Min and max come from the extremes of the selected load case when it has
                        // an entry. Otherwise the limits copied from the source result stay.
                        if (Project_Header.Result[resultIdPhysical].LoadCaseExtremes.Keys.Contains(scidComplementar))
                        {
                            complementar.MaxValue = Project_Header.Result[resultIdPhysical].LoadCaseExtremes[scidComplementar].Max;
                            complementar.MinValue = Project_Header.Result[resultIdPhysical].LoadCaseExtremes[scidComplementar].MinValue;
                        }
                        else
                        {
                            // Eurocode envelope results: no extremes available for the load case.
                        }
                        // The last argument marks the style as complementary.
                        complementar.Style = GetStyle(complementar.IdVisualization, complementar.IdMeasure, true);

                        _resultsComplementar.Add(complementar);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }

            return _resultsComplementar;
        }

        #endregion

        protected virtual void Visualizer_Run(object args)
        {
            // The timer passes its CallMethodArgs here. Anything other than a UIApplication just
            // releases the waiting side.
            if (!(args is UIApplication))
            {
                InternalEvent_SignalFinished();
            }
            else
            {
                UIApplication app = (UIApplication)args;
                // The document or view may have changed while downloads were pending, so it is
                // checked again.
                if (!Visualizer_VerifyActiveDocument(app))
                {
                    InternalEvent_SignalFinished();
                    return;
                }

                // RAISE EXTERNAL EVENT
                if (externalEvent != null)
                {
                    // The handler reads externalAction and externalActionArgs, so both are set
                    // before Raise. The visualization is then built when Revit runs the handler in
                    // API context.
                    externalAction = EActionExternal.OnCreateVisualization;
                    externalActionArgs = null;
                    externalEvent.Raise(); // FINISH -> *** EXECUTEEVENT ***
                }
            }
        }

        protected virtual void Visualizer_Finalize()
        {
            Dialog_ResultsForm.SetStatusTextDefault();
            Dialog_ResultsForm.SetStatusTextDefault();
            Dialog_ResultsForm.SetStatusAnalysis();

            Dialog_ResultsForm.SetStatusProgressVisible(false);

            InternalEvent_SignalFinished();
        }

        /// <summary>
        /// Valid only while the active document's path and active view's unique id still match the
        /// ones captured earlier. Any exception, such as no active document, yields false.
        /// </summary>
        protected bool Visualizer_VerifyActiveDocument(UIApplication app)
        {
            try
            {
                return app.ActiveUIDocument.Document.PathName.Equals(RevitDocument.PathName) && app.ActiveUIDocument.ActiveView.UniqueId.Equals(RevitView.UniqueId);
            }
            catch 
            {   
            }
            
            return false;
        }

        /// <summary>
        /// The document check is repeated before each long step because the user can switch view
        /// meanwhile. The finally block always runs Visualizer_Finalize, which releases the waiting
        /// side on every return. Returns true only if at least one element was drawn, and false
        /// after any exception.
        /// </summary>
        protected virtual bool Visualizer_Create(UIApplication app)
        {
            bool isAnythingDisplayed = false;

            try
            {
                // VERIFY ACTIVE DOCUMENT

                if (!Visualizer_VerifyActiveDocument(app))
                {
                    return false;
                }

                // MAXIMUM DIAGRAM LENGTH

                SetMaxDiagramLength(app.ActiveUIDocument.Document);

                // GET ANALYSIS SET ID

                if (Project_Header.LoadCase.Count > 0)
                {
                    SdxLoadCase loadCase = Project_Header.LoadCase.Single(lc => lc.Id == Dialog_DataSet.View.SelectedLoadCaseId);

                    // An empty load case still gets data: zero values on every node, so the
                    // elements are drawn with that value.
                    if (!loadCase.IsNotEmpty) 
                    {                        
                        Visualizer_SetEmptyResultsData(loadCase);
                    }
                }

                // GET SFM
                if (!Visualizer_ElementAnalyticalId.IsNullOrEmpty())
                {

                    SpatialFieldManager sfm = null;

                    // GET GEOMETRY FROM REMOTE RESULTS ACCESS
                    Dictionary<int, KeyValuePair<GeometryObject, Reference>> elementGeometryReference, elementGeometryReferenceCollection;
                    if (Visualizer_GetGeometry(app.ActiveUIDocument.Document, Visualizer_ElementAnalyticalId, out elementGeometryReference, out elementGeometryReferenceCollection))
                    {
                        // VERIFY ACTIVE DOCUMENT
                        if (!Visualizer_VerifyActiveDocument(app))
                        {
                            return false;
                        }


                        // GET ELEMENT NODES

                        Dictionary<int, List<int>> elementPointIndices = null;
                        // Key 0 in the element map marks multiple-element mode. Only then are
                        // per-element point indices gathered.
                        if (Visualizer_ElementAnalyticalId.ContainsKey(0)) 
                        {
                            Visualizer_GetElementNodes(Visualizer_ElementAnalyticalId, elementGeometryReference, out elementPointIndices);
                        }
                        
                        // CLEAR ALL
                        Visualization_Clear(app.ActiveUIDocument.Document, app.ActiveUIDocument.ActiveView, false, false, false);

                        sfm = Visualizer_GetSpatialFieldManager(app);

                        // Key 0 holds regular and key 1 complementary results. SortedList iterates
                        // in key order, so regular results are drawn first, and key 1 is what sets
                        // the complementary flag below.
                        SortedList<int, List<DialogGridTreeResult>> list_result = new SortedList<int, List<DialogGridTreeResult>>() { {0, Visualizer_ResultRegular }, {1, Visualizer_ResultComplementary } };
                        SortedList<int, Dictionary<int, SdxPhysical>> list_result_data = new SortedList<int, Dictionary<int, SdxPhysical>>() { {0, Visualizer_ResultRegularData }, {1, Visualizer_ResultComplementaryData } };


                        Dialog_TryToInvoke(new DelegateToSetText(Dialog_ResultsForm.SetStatusText), Properties.Resources.Dialog_CreateView);
                        foreach (var resultRegularOrComplementary in list_result.Keys)
                        {
                            if (list_result[resultRegularOrComplementary].IsNullOrEmpty())
                            {
                                continue;
                            }

                            // VERIFY ACTIVE DOCUMENT
                            if (!Visualizer_VerifyActiveDocument(app))
                            {
                                return false;
                            }


                            // RESULT(S) COLLECTION(S)

                            Dictionary<int, string> styleName;
                            Dictionary<int, string> unitName;
                            Dictionary<int, double> unitMultiplier;
                            Dictionary<int, double> scaleFactor;
                            Dictionary<int, double> minValue;
                            Dictionary<int, double> maxValue;

                            if (Visualizer_GetResultsData(list_result[resultRegularOrComplementary], out styleName, out unitName, out unitMultiplier, out scaleFactor, out minValue, out maxValue))
                            {
                                // CREATE VISUALIZATION FOR EACH ELEMENT

                                IEnumerable<KeyValuePair<int, int>> elementsContainingResults = Visualizer_ElementAnalyticalId
                                    .Where(pair => Project_Header.Element[pair.Key].Result.Keys.Any(phys => styleName.Keys.Contains(phys)));
                                
                                foreach (KeyValuePair<int, int> pair in elementsContainingResults)
                                {
                                    // VERIFY ACTIVE DOCUMENT
                                    if (!Visualizer_VerifyActiveDocument(app))
                                    {
                                        return false;
                                    }

                                    // ELEMENT DATA

                                    int idElement = pair.Key;
                                    VisualizationData visualizationData = new VisualizationData(idElement);

                                    // POPULATE VISUALIZATION DATA

                                    if (Visualizer_SetElementResultData(visualizationData, list_result_data[resultRegularOrComplementary], styleName, unitName, unitMultiplier, scaleFactor, minValue, maxValue
                                        , (resultRegularOrComplementary == 1) // check complementary
                                        ))
                                    {
                                        // POPULATE VISUALIZATION VALUES

                                        if (Visualizer_SetElementResultValues(visualizationData, list_result_data[resultRegularOrComplementary]))
                                        {
                                            // POPULATE VISUALIZATION UNITS
                                            if (Visualizer_SetElementResultUnits(visualizationData, Dialog_DataSet.Project, Dialog_DataSet.View))
                                            {                                                 
                                                // The combined entry with Id 0 gets the whole
                                                // collections. A single element gets a one-entry map
                                                // keyed by its own Id, which is the key
                                                // VisualizationData looks up outside
                                                // multiple-element mode.
                                                if (visualizationData.Id == 0)
                                                {
                                                    visualizationData.ElementGeometryReferenceCollection = elementGeometryReferenceCollection;
                                                    visualizationData.ElementPointIndicesCollection = elementPointIndices;
                                                }
                                                else
                                                {
                                                    // ONLY SINGLE ELEMENT
                                                    visualizationData.ElementGeometryReferenceCollection = new Dictionary<int, KeyValuePair<GeometryObject, Reference>>() {
                                                { visualizationData.Id, elementGeometryReference[visualizationData.Id] } };
                                                }


                                                // CREATE VISUALIZATION

                                                isAnythingDisplayed |= Visualization_Create(sfm, visualizationData);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // GLOBAL SYSTEM (always needs to be created after results visualization
                        if (Dialog_DataSet.View.GlobalSystem.IsChecked)
                        {
                            Visualier_CreateGlobalSystem(app, sfm);
                        }

                        // SET VIEW
                        DataCache_UpdateView(Dialog_DataSet.Project.Id, RevitView.UniqueId.ToString(), Dialog_DataSet.View);
                    }

                    // SPAN DIRECTION
                    Category spanDirectionLocalAxesCategory = app.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_AnalyticalSpanDirectionLocalAxes];
                    // Category visibility is applied whenever element ids exist, even when
                    // geometry could not be read. It affects only the active view.
                    spanDirectionLocalAxesCategory.set_Visible(app.ActiveUIDocument.ActiveView, Dialog_DataSet.View.SpanDirection.IsChecked);
                    Category spanDirectionGlobalAxesCategory = app.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_AnalyticalSpanDirectionGlobalAxes];
                    spanDirectionGlobalAxesCategory.set_Visible(app.ActiveUIDocument.ActiveView, Dialog_DataSet.View.SpanDirection.IsChecked);
                    Category spanDirectionSymbol = app.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_AnalyticalSpanDirectionSymbol];
                    spanDirectionSymbol.set_Visible(app.ActiveUIDocument.ActiveView, Dialog_DataSet.View.SpanDirection.IsChecked);

                    // LOCAL SYSTEM
                    Category localSystemSymbol = app.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_AnalyticalLocalSystemSymbol];
                    localSystemSymbol.set_Visible(app.ActiveUIDocument.ActiveView, Dialog_DataSet.View.LocalSystem.IsChecked);
                    Category localSystemWSymbol = app.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_AnalyticalLocalWSystemSymbol];
                    localSystemWSymbol.set_Visible(app.ActiveUIDocument.ActiveView, Dialog_DataSet.View.LocalSystem.IsChecked);
                    Category shadingSymbol = app.ActiveUIDocument.Document.Settings.Categories[BuiltInCategory.OST_AnalyticalShadingSymbol];
                    shadingSymbol.set_Visible(app.ActiveUIDocument.ActiveView, Dialog_DataSet.View.LocalSystem.IsChecked);
                }
            }
            catch (Exception ex)
            {   
                isAnythingDisplayed = false;    
                HandleException(ex);
            }
            finally
            {
                Visualizer_Finalize();
            }

            return isAnythingDisplayed;
        }
        /// <summary>
        /// Only an empty load case is handled. For regular (i = 0) and complementary (i = 1) rows
        /// it builds one zero value per structure node of every element holding that physical. Data
        /// is replaced only for non-empty collections. Two rows with the same IdPhysical make Add
        /// throw. An element with no node entry in Project_Structure also throws.
        /// </summary>
        private void Visualizer_SetEmptyResultsData(SdxLoadCase loadCase)
        {
            if (loadCase == null || loadCase.IsNotEmpty)
            {
                return;
            }
            
            if (Project_Header == null || Project_Structure == null)
            {
                return;
            }

            for (int i = 0; i < 2; i++)
            {
                var collection = i == 0 ? Visualizer_ResultRegular : Visualizer_ResultComplementary;
                if (collection.IsNullOrEmpty())
                {
                    continue;
                }

                Dictionary<int, SdxPhysical> result = new Dictionary<int, SdxPhysical>(collection.Count);
                foreach (DialogGridTreeResult row in collection)
                {
                    // PHYSICAL ID
                    SdxData.EPhysical idPhysical = (SdxData.EPhysical)row.IdPhysical;

                    int idPhysicalInt = row.IdPhysical;

                    // PHYSICAL

                    SdxPhysical physical = SdxPhysical.Create();
                    physical.Id = idPhysical;
                    physical.IdLoadCase = loadCase.Id;

                    // SET ERROR PHYSICAL VALUE(S)

                    var modelItems = Project_Header.Element.Where(pair => pair.Value.Result.ContainsKey(idPhysicalInt));
                    foreach (var modelItemPair in modelItems)
                    {
                        var modelItem = modelItemPair.Value;
                        SortedList<int, SdxNode> nodes = Project_Structure.Element.Node[modelItem.IdRevit];

                        foreach (int node in nodes.Keys)
                        {
                            SdxPhysicalValue value = SdxPhysicalValue.Create(physical);
                            value.IdRevit = modelItem.IdRevit;
                            value.IdNode = node;
                            value.Value = 0;

                            physical.Add(value);
                        }
                    }

                    // PHYSICAL
                    result.Add(row.IdPhysical, physical);
                }

                if (i == 0)
                {
                    Visualizer_ResultRegularData = result;
                }
                else
                {
                    Visualizer_ResultComplementaryData = result;
                }
            }
        }

        /// <summary>
        /// Positions the legend once, until IsLegendPositionSet is reset. Returns false when the
        /// view check fails, the position is already set or there is no manager. Otherwise it
        /// returns true, even when the previous position had to be restored.
        /// </summary>
        private bool Visualizer_SetLegendPosition(UIApplication app, SpatialFieldManager sfm)
        {
            // VERIFY ACTIVE DOCUMENT
            if (!Visualizer_VerifyActiveDocument(app))
            {
                return false;
            }

            // is legend position already set?
            if (IsLegendPositionSet || sfm == null)
            {
                return false;
            }

            // get previous position
            XYZ xyzPrevious = sfm.LegendPosition;

            double horizontal = 0;
            double vertical = 0;

            try
            {
                // vertical

                var offset1 = sfm.get_Parameter(BuiltInParameter.LEGEND_OFFSET_FROM_BUBBLE);
                double offsetFromBubble = offset1.AsDouble();

                var offset2 = sfm.get_Parameter(BuiltInParameter.LEGEND_BUBBLE_OFFSET_FROM_DATAWALL);
                double bubbleOffsetFromDatawall = offset2.AsDouble();

                // For example, a bubble offset of 10 gives a horizontal offset of -25, in the
                // parameters' internal units. If the parameters cannot be read, both offsets stay
                // 0.
                horizontal = -0.5 * bubbleOffsetFromDatawall - 20.0f;
                vertical = offsetFromBubble;
            }
            catch
            {
            }

            // force update position
            try
            {
                // legend
                AnalysisDisplayLegend legend = sfm.GetLegend();

                // get view
                Autodesk.Revit.DB.View view = app.ActiveUIDocument.ActiveView;

                // get model bounding box
                List<Element> elements = RevitHelpers.GetElements(app.ActiveUIDocument.Document, view);

                // The box starts at opposite infinities so the first element sets both corners. An
                // element with no box in this view throws, and the catch restores the previous
                // position.
                var bbMin = SdxXyz.Create(double.PositiveInfinity,double.PositiveInfinity,double.PositiveInfinity);
                var bbMax = SdxXyz.Create(double.NegativeInfinity,double.NegativeInfinity,double.NegativeInfinity);

                foreach (Element element in elements)
                {
                    BoundingBoxXYZ bb = element.get_BoundingBox(view);
                    bbMin = SdxXyz.Create(Math.Min(bbMin.X, bb.Min.X), Math.Min(bbMin.Y, bb.Min.Y), Math.Min(bbMin.Z, bb.Min.Z));
                    bbMax = SdxXyz.Create(Math.Max(bbMax.X, bb.Max.X), Math.Max(bbMax.Y, bb.Max.Y), Math.Max(bbMax.Z, bb.Max.Z));
                }

                // transformation parameter
                TransformREXxyz transf = new TransformREXxyz();
                // X follows the view's right direction, Y its view direction and Z its up
                // direction. In local coordinates X runs across the screen, Z runs upward and Y is
                // depth.
                transf.BasisX = new REXxyz(view.RightDirection.X, view.RightDirection.Y, view.RightDirection.Z);
                transf.BasisY = new REXxyz(view.ViewDirection.X, view.ViewDirection.Y, view.ViewDirection.Z);
                transf.BasisZ = new REXxyz(view.UpDirection.X, view.UpDirection.Y, view.UpDirection.Z);
                transf.Origin = new REXxyz();

                // fictitious points
                List<REXxyz> pts = new List<REXxyz>();
                // The eight corners of the world-aligned box are re-boxed in view coordinates. The
                // resulting minimum is the lower-left corner as seen on screen.
                pts.Add(new REXxyz(bbMax.X, bbMax.Y, bbMax.Z));
                pts.Add(new REXxyz(bbMax.X, bbMin.Y, bbMax.Z));
                pts.Add(new REXxyz(bbMin.X, bbMin.Y, bbMax.Z));
                pts.Add(new REXxyz(bbMin.X, bbMax.Y, bbMax.Z));
                pts.Add(new REXxyz(bbMax.X, bbMax.Y, bbMin.Z));
                pts.Add(new REXxyz(bbMax.X, bbMin.Y, bbMin.Z));
                pts.Add(new REXxyz(bbMin.X, bbMin.Y, bbMin.Z));
                pts.Add(new REXxyz(bbMin.X, bbMax.Y, bbMin.Z));

                // transform to local
                bbMin = SdxXyz.Create(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
                bbMax = SdxXyz.Create(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);
                pts = (List<REXxyz>)REXGeometry.TransformManyPt2Local(pts, transf);
                foreach (REXxyz pt in pts)
                {
                    bbMin = SdxXyz.Create(Math.Min(bbMin.X, pt.x), Math.Min(bbMin.Y, pt.y), Math.Min(bbMin.Z, pt.z));
                    bbMax = SdxXyz.Create(Math.Max(bbMax.X, pt.x), Math.Max(bbMax.Y, pt.y), Math.Max(bbMax.Z, pt.z));
                }

                // bounding box min to global
                REXxyz min2G = REXGeometry.TransformSinglePt2Global(new REXxyz(bbMin.X, bbMin.Y, bbMin.Z), transf);

                // move
                horizontal = Math.Abs(horizontal) < 0.001 ? -20d : horizontal;
                // A negative horizontal value moves the legend left of the lower-left corner. The
                // vertical value moves it up by the bubble offset.
                sfm.LegendPosition = new XYZ(min2G.x, min2G.y, min2G.z) + horizontal * view.RightDirection + vertical * view.UpDirection;

                // position is set!
                IsLegendPositionSet = true;
            }
            catch
            {
                // in case of any excepion or error recover the last "valid" position!
                sfm.LegendPosition = xyzPrevious;
            }
            return true;
        }

        #region SPAN DIRECTION

        private void Visualizer_CreateSpanDirection(UIApplication app)
        {
            Visualizer_CreateSpanDirection(app, null, null);
        }

        #endregion

		#region LOCAL SYSTEM

        private void Visualier_CreateLocalSystem(UIApplication app)
        {
            Visualier_CreateLocalSystem(app, null, null);
        }

        #endregion

        #region GLOBAL SYSTEM

        private void Visualier_CreateGlobalSystem(UIApplication app)
        {
            Visualier_CreateGlobalSystem(app, null);
        }

        private void Visualier_CreateGlobalSystem(UIApplication app, SpatialFieldManager sfm)
        {    
            // When no manager is passed in, one is obtained from the active view.
            if (sfm == null)
            {
                sfm = Visualizer_GetSpatialFieldManager(app);
            }

            string styleName = string.Empty;

            XYZ orientation_x = new XYZ(1, 0, 0);
            XYZ orientation_y = new XYZ(0, 1, 0);
            XYZ orientation_z = new XYZ(0, 0, 1);

            // One false-result visualization per global axis, each along a unit vector and drawn
            // with its own style.
            styleName = GetStyle((int)EVisualization.GLOBAL_SYSTEM_DIR_X, 0, false);
            Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM_DIR_X, orientation_x, styleName);

            styleName = GetStyle((int)EVisualization.GLOBAL_SYSTEM_DIR_Y, 0, false);
            Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM_DIR_Y, orientation_y, styleName);

            styleName = GetStyle((int)EVisualization.GLOBAL_SYSTEM_DIR_Z, 0, false);
            Visualization_CreateFalseResultVisualization(sfm, SdxData.EFalsePhysical.I_FLS_GLOBAL_SYSTEM_DIR_Z, orientation_z, styleName);
        }

        #endregion

        #endregion
    }
}
