/*
 * Handles the explorer's queued internal events and keeps each project's dialog data (its models,
 * its analyses per model and its analysis parameters) matched to the open Revit documents and
 * their results packages. A timer callback takes one pending event per tick, in priority order,
 * and runs its DoWork under an execution lock. It then blocks until the handler sets the finished
 * signal, which the document and analysis handlers do through InternalEvent_SignalFinished, most
 * of them in a finally block. Analysis changes fetch a DialogDataProject from the data cache, edit
 * it, and then write it back or drop it. The readers build model and analysis dictionaries from
 * the ResultsAccess descriptors and packages, into either a DialogDataProject or the ExtEvent
 * fields.
 */
using Autodesk.Revit.UI;
using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using ResultsExplorer.Addin;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ResultsBuilder.RemoteResults;
using ResultsExplorer.Forms;
using ResultsExplorer.Sdx;
using Autodesk.Revit.DB.ResultsBuilder;
using Resources = ResultsExplorer.Properties.Resources;
using View = Autodesk.Revit.DB.View;
using System.IO;

namespace ResultsExplorer.Explorer
{
	public partial class ResultsExplorerClass : AvfClient, IWin32Window, IDisposable
	{		
		#region auxiliar methods

		/// <summary>
		/// Clears the modified flag and records that a document is open, so a later closed-all
		/// event leaves the form open. It then marks the dialog status and releases the timer
		/// thread waiting in InternalTimer_Elapsed.
		/// </summary>
		protected virtual void InternalEvent_OnOpenedDocument(object args)
		{
			isModelChanged = false;
			isAnyDocumentOpened = true;

			Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatus), true);

			InternalEvent_SignalFinished();
		}

		protected virtual void InternalEvent_Handle_OnChangedDocumentView(object args)
		{
			// args must be a boxed KeyValuePair<Document, View>; any other type makes this cast
			// throw InvalidCastException.
			var docNView = (KeyValuePair<Document, View>)args;

			if (docNView.Key == null || docNView.Value == null)
			{
				HandleError(Resources.Exception_DataNotConsistent);
			}

			// The change is forwarded only while the dialog is shown.
			if (Dialog_IsVisible())
			{
				Dialog_OnChangedDocumentView(docNView.Key, docNView.Value);
			}
		}

		/// <summary>
		/// Runs inside a try whose finally sets the finished signal, so the waiting timer thread is
		/// released on the early return too.
		/// </summary>
		protected virtual void InternalEvent_Handle_OnClosingDocument(string path)
		{
			try
			{
				if (string.IsNullOrEmpty(path))
				{
					HandleError(Resources.Exception_DataNotConsistent);
					return;
				}

				// Clearing this flag lets a following closed-all event close the results form.
				isAnyDocumentOpened = false;

				string id; string error;
				// With a null document the id is the path itself, so the view cache entry keyed by
				// this document path is removed.
				if (this.Project_GetNitrogenId(null, path, out id, out error))
				{
					DataCache_RemoveView(id);
				}

				DataCache_RemoveVerification(path);

				// id is always assigned by the out call above. The dialog's project is detached
				// only when it belongs to the closing document, which leaves another open project
				// untouched.
				if (this.Dialog_DataSet.Project != null && this.Dialog_DataSet.Project.Id.Equals(id))
				{
					RevitDocument = null;
					RevitView = null;

					// Dialog_DataSet is shared with other code that locks syncDialogDataSet, so
					// the project is cleared under the same lock.
					lock (syncDialogDataSet)
					{
						Dialog_DataSet.Project = null;
					}
				}
			}
			finally
			{
				InternalEvent_SignalFinished();
			}
		}

		protected virtual void InternalEvent_Handle_OnClosedAllDocuments(object args)
		{
			// Becomes true again if a document opens between the closing and closed-all events,
			// and then the form stays open.
			if (isAnyDocumentOpened == false)
			{
				Dialog_TryToInvoke(new Action(Dialog_ResultsForm.Close));
			}

			InternalEvent_SignalFinished();
		}

		/// <summary>
		/// Exceptions from the cache update are caught here, so finally always releases the timer
		/// thread.
		/// </summary>
		protected virtual void InternalEvent_Handle_OnRemovedAnalysis(object args)
		{
			try
			{
				var nitrogenId = args as NitrogenId;

				if (nitrogenId == null)
				{
					HandleError(Resources.Exception_DataNotConsistent);
				}

				Project_UpdateDialogData_RemoveAnalysis_Handle(null, nitrogenId);
			}
			catch (Exception) { }
			finally
			{
				InternalEvent_SignalFinished();
			}
		}

		protected virtual void InternalEvent_Handle_OnCalculatedAnalysis(object args)
		{
			try
			{
				var nitrogenId = args as NitrogenId;

				if (nitrogenId == null)
				{
					HandleError(Resources.Exception_DataNotConsistent);
				}

				Project_UpdateDialogData_AddAnalysis_Handle(nitrogenId);
			}
			catch { }
			finally
			{
				InternalEvent_SignalFinished();
			}
		}

		protected virtual void InternalEvent_Handle_OnModifiedAnalysis(object args)
		{
			try
			{
				var nitrogenId = args as NitrogenId;

				if (nitrogenId == null)
				{
					HandleError(Resources.Exception_DataNotConsistent);
				}

				Project_UpdateDialogData_ModifiedAnalysis_Handle(nitrogenId);
			}
			catch { }
			finally
			{
				InternalEvent_SignalFinished();
			}
		}

		protected virtual void InternalEvent_Handle_OnApplyClicked(object args)
		{
			isModelChanged = false;
			// The status flag is true when no project is loaded or it is not valid. The analysis
			// status is cleared before the visualization is applied.
			Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatus), Dialog_DataSet.Project == null || !Dialog_DataSet.Project.IsValid());

			Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatusAnalysis), false);

			this.Visualizer_Apply();
		}

		protected virtual void InternalEvent_Handle_OnResultsManagerClicked(object args)
		{
			isModelChanged = false;
			// Sets the same status as the apply handler, then opens the results manager.
			Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatus), Dialog_DataSet.Project == null || !Dialog_DataSet.Project.IsValid());

			Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetStatusAnalysis), false);

			this.ResultsManager_Execution();
		}

		/// <summary>
		/// Takes at most one event per tick. Stopping the timer first keeps ticks from overlapping
		/// while an event runs, and finally restarts it even if selection or execution throws.
		/// </summary>
		private void InternalTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			var state = false;

			try
			{
				QueueTimer.Stop();

				InternalEvent ev = null;

				lock (syncInternalEvent)
				{
					// Priority goes critical event, then changed view, then the high queue, then
					// the low queue. The first two are single fields that are set to null once
					// taken, so each runs once.
					if (eventCritical != null)
					{
						ev = this.eventCritical;
						this.eventCritical = null;
					}
					else if (eventChangedView != null)
					{
						ev = this.eventChangedView;
						this.eventChangedView = null;
					}
					else if (!eventHighPriorityQueue.IsNullOrEmpty())
					{
						ev = this.eventHighPriorityQueue.Dequeue();
					}
					else if ((ev == null) && !eventLowPriorityQueue.IsNullOrEmpty())
					{
						ev = this.eventLowPriorityQueue.Dequeue();
					}
				}

				// syncInternalEventExecute serializes execution, so no two events run at the same
				// time.
				lock (syncInternalEventExecute)
				{
					if (ev != null && ev.DoWork != null)
					{
						// Forces the culture on this timer thread before the handler formats or
						// parses any values.
						StartUpApp.ForceCultureInfo();

						// The reset must come before DoWork, so WaitOne blocks until the handler
						// calls InternalEvent_SignalFinished, possibly from another thread.
						this.signalInternalEventFinished.Reset();
						state = true;

						Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetInteraction), false);
						Dialog_TryToInvoke(new DelegateToSetCursor(Dialog_ResultsForm.SetCursor), Cursors.WaitCursor);

						try
						{
							ev.DoWork(ev.Args);
						}
						catch 
						{ 
							// If DoWork throws, the signal is set here so WaitOne below does not
							// wait forever.
							this.InternalEvent_SignalFinished();
						}						

						this.signalInternalEventFinished.WaitOne();
					}
				}
			}
			finally
			{
				// state is true only when an event actually ran, so the form's interaction and
				// cursor are restored only after they were changed.
				if (state)
				{
					Dialog_TryToInvoke(new DelegateToSetBool(Dialog_ResultsForm.SetInteraction), true);
					Dialog_TryToInvoke(new DelegateToSetCursor(Dialog_ResultsForm.SetCursor), Cursors.Default);
				}

				this.QueueTimer.Start();
			}
		}

		private SdxHeader Project_Header { get; set; }

		private SdxStructure Project_Structure { get; set; }
				

		#region get/update data

		protected static bool Project_GetNitrogenData_Handle(string id, out string error)
		{
			error = string.Empty;

			if (String.IsNullOrEmpty(id))
			{
				error = ResultsExplorer.Properties.Resources.PARSER_ERROR_ProjectIdIsNullOrEmpty;
			}

			try
			{
				error = ResultsExplorer.Properties.Resources.PARSER_ERROR_ProjectNotFound;
				return false;
			}
			catch
			{
				error = ResultsExplorer.Properties.Resources.PARSER_ERROR_DesktopClientNull;
				return false;
			}
		}

		/// <summary>
		/// Returns false when the id, its Project or its Model is missing. An exception from
		/// CanReadSdx also yields false.
		/// </summary>
		protected static bool Project_UpdateDialogData_IsAnalysisOk(NitrogenId id)
		{
			if (id == null || String.IsNullOrEmpty(id.Project) || String.IsNullOrEmpty(id.Model))
			{
				return false;
			}
			try
			{
				return CanReadSdx(id);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Builds new model, analysis and parameter dictionaries and assigns them only at the end,
		/// so any exception returns false and leaves dataProject as it was. The new entries are
		/// added first and the existing ones copied after. For example, DataModel {A:A} with model
		/// B and analysis g gives {B:B, A:A} and DataAnalysis {B:{g:result}, A:{...}}. A duplicate
		/// guid makes Add throw and the method return false. A null DataAnalysis or
		/// DataAnalysisParameters does the same.
		/// </summary>
		protected static bool Project_UpdateDialogData_UpdateProjectData(DialogDataProject dataProject, string project, string model, Guid analysis, string result)
		{
			try
			{
				if (dataProject.DataModel == null)
				{
					dataProject.DataModel = new Dictionary<string, string>();
				}

				var modelDataModified = new Dictionary<string, string>();
				modelDataModified.Add(model, model);

				foreach (var oldModel in dataProject.DataModel.Keys)
				{
					// Existing models keep their stored value; only the new model maps to itself.
					if (!modelDataModified.Keys.Contains(oldModel)) modelDataModified.Add(oldModel, dataProject.DataModel[oldModel]);
				}

				var analysisDataModified = new Dictionary<string, Dictionary<Guid, string>>();
				analysisDataModified.Add(model, new Dictionary<Guid, string>());
				analysisDataModified[model].Add(analysis, result);

				foreach (var oldModel in dataProject.DataAnalysis.Keys)
				{
					if (!analysisDataModified.Keys.Contains(oldModel))
					{
						analysisDataModified.Add(oldModel, new Dictionary<Guid, string>());
					}

					foreach (var oldAnalysis in dataProject.DataAnalysis[oldModel].Keys)
					{
						analysisDataModified[oldModel].Add(oldAnalysis, dataProject.DataAnalysis[oldModel][oldAnalysis]);
					}
				}
				var analysisParametersModified = new Dictionary<Guid, DialogDataProject.AnalysisParameters>();
				// Parameters for the new analysis come from GetNitrogenAnalysisParameters, which
				// gives a profile name and a dead load case default.
				analysisParametersModified.Add(analysis, GetNitrogenAnalysisParameters(analysis));

				foreach (var oldAnalysis in dataProject.DataAnalysisParameters.Keys)
				{
					analysisParametersModified.Add(oldAnalysis, dataProject.DataAnalysisParameters[oldAnalysis]);
				}

				dataProject.DataModel = modelDataModified;
				dataProject.DataAnalysis = analysisDataModified;
				dataProject.DataAnalysisParameters = analysisParametersModified;

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Does nothing when the id fails Project_UpdateDialogData_IsAnalysisOk or no project is
		/// cached for it.
		/// </summary>
		protected static void Project_UpdateDialogData_AddAnalysis(NitrogenId id)
		{
			if (!Project_UpdateDialogData_IsAnalysisOk(id))
			{
				return;
			}

			var project = DataCache_GetProject(id.Project);

			if (project == null)
			{
				string idFromPath = string.Empty;
				if (!string.IsNullOrEmpty(idFromPath))
				{
					DataCache_RemoveVerification(idFromPath);
				}

				
			}
			else
			{
				// The cached project is written back only when the merge succeeded.
				if (Project_UpdateDialogData_UpdateProjectData(project, id.Project, id.Model, id.AnalysisGuid, id.Result))
				{
					DataCache_UpdateProject(id.Project, project);
				}
			}
		}

		/// <summary>
		/// The action depends on which parts of the id are set. With no model, everything cached
		/// for the project is dropped. With no cached project, only the analysis views are dropped.
		/// With no analysis, the whole model is removed. Otherwise one analysis is removed, and
		/// emptied models and projects are removed with it.
		/// </summary>
		protected static void Project_UpdateDialogData_RemoveAnalysis(NitrogenId id)
		{
			if (id == null || String.IsNullOrEmpty(id.Project))
			{
				return;
			}

			if (String.IsNullOrEmpty(id.Model))
			{
				// The project, verification and view caches are all keyed by the project id here.
				DataCache_RemoveProject(id.Project);

				DataCache_RemoveVerification(id.Project);
				
				DataCache_RemoveView(id.Project);

				return;
			}

			var project = DataCache_GetProject(id.Project);

			if (project == null)
			{
				if (!GuidExtensions.IsNullOrEmpty(id.AnalysisGuid))
				{
					DataCache_RemoveViewByAnalysis(id.Project, id.AnalysisGuid);
				}
			}
			else
			{
				if (GuidExtensions.IsNullOrEmpty(id.AnalysisGuid))
				{
					Project_UpdateDialogData_RemoveModel(project, id.Model);

					// A project left with no models is removed from the cache rather than stored
					// empty.
					if (project.DataModel.Count > 0)
					{
						DataCache_UpdateProject(id.Project, project);
					}
					else
					{
						DataCache_RemoveProject(id.Project);
					}
				}
				else
				{
					Project_UpdateDialogData_RemoveAnalysis(project, id.Model, id.AnalysisGuid);

					// Removing the last analysis of a model also removes the model. If that was
					// the last model, the project's verification and view entries go too.
					if (project.DataAnalysis.ContainsKey(id.Model) && project.DataAnalysis[id.Model].Count == 0)
					{
						Project_UpdateDialogData_RemoveModel(project, id.Model);

						if (project.DataModel.Count == 0)
						{
							DataCache_RemoveProject(id.Project);

							DataCache_RemoveVerification(project.Id);
							
							DataCache_RemoveView(id.Project);
						}
						else
						{
							DataCache_UpdateProject(id.Project, project);
						}
					}
					else
					{
						DataCache_UpdateProject(id.Project, project);
					}
				}
			}
		}


		/// <summary>
		/// Does nothing for a null or invalid project or an empty model id.
		/// </summary>
		protected static void Project_UpdateDialogData_RemoveModel(DialogDataProject dataProject, string idModel)
		{
			if (dataProject == null || !dataProject.IsValid() || String.IsNullOrEmpty(idModel))
			{
				return;
			}

			try
			{
				if (dataProject.DataAnalysis.ContainsKey(idModel))
				{
					// The keys are copied with ToList because each call below removes from this
					// same dictionary, and removing while enumerating its Keys would throw.
					var analysisList = dataProject.DataAnalysis[idModel].Keys.ToList();

					foreach (var analysis in analysisList)
					{
						Project_UpdateDialogData_RemoveAnalysis(dataProject, idModel, analysis);
					}

					dataProject.DataAnalysis.Remove(idModel);
				}

				if (dataProject.DataModel.Keys.Contains(idModel))
				{
					dataProject.DataModel.Remove(idModel);
				}
			}
			catch { }
		}

		/// <summary>
		/// Removes the analysis from each per-analysis dictionary it appears in; missing keys are
		/// skipped. It then drops that analysis's cached views.
		/// </summary>
		protected static void Project_UpdateDialogData_RemoveAnalysis(DialogDataProject dataProject, string idModel, Guid idAnalysis)
		{
			if (dataProject == null || !dataProject.IsValid() || String.IsNullOrEmpty(idModel) || GuidExtensions.IsNullOrEmpty(idAnalysis))
			{
				return;
			}

			try
			{
				if (dataProject.DataAnalysis.ContainsKey(idModel))
				{
					if (dataProject.DataAnalysis[idModel].Keys.Contains(idAnalysis))
					{
						dataProject.DataAnalysis[idModel].Remove(idAnalysis);
					}
				}

				if (dataProject.DataAnalysisParameters.ContainsKey(idAnalysis))
				{
					dataProject.DataAnalysisParameters.Remove(idAnalysis);
				}

				if (dataProject.DataEnvelope.ContainsKey(idAnalysis))
				{
					dataProject.DataEnvelope.Remove(idAnalysis);
				}

				if (dataProject.DataLoadCase.ContainsKey(idAnalysis))
				{
					dataProject.DataLoadCase.Remove(idAnalysis);
				}

				if (dataProject.DataUnits.ContainsKey(idAnalysis))
				{
					dataProject.DataUnits.Remove(idAnalysis);
				}

				DataCache_RemoveViewByAnalysis(dataProject.Id, idAnalysis);
			}
			catch { }
		}

		protected static bool Project_GetFile(NitrogenId id, string fileName, out string path, out string error)
		{
			path = string.Empty;
			error = string.Empty;

			// An empty id fails at once with PARSER_ERROR_IdNotValid.
			if (NitrogenId.IsNullOrEmpty(id))
			{
				error = Resources.PARSER_ERROR_IdNotValid;

				return false;
			}

			// MAXTIME counts attempts, not seconds: five failed checks with a 250 ms pause each is
			// about 1.25 s of waiting.
			const int MAXTIME = 5;
			var count = 0;
			var pathOk = false;

			try
			{
				while (pathOk == false && count < MAXTIME)
				{
					pathOk = true;

					try
					{
						if ((String.IsNullOrEmpty(path) || new FileInfo(path).Length == 0))
						{
						}
					}
					catch
                    {
						count++;

						Thread.Sleep(250);
						pathOk = false;
					}
				}
			}
			catch
			{
				error = Resources.PARSER_ERROR_DesktopClientNull;
			}

			return true;
		}

		#endregion
				
		protected static DialogDataProject.AnalysisParameters GetNitrogenAnalysisParameters(Guid analysis)
		{
			// An empty guid gives null rather than default parameters.
			if (GuidExtensions.IsNullOrEmpty(analysis))
			{
				return null;
			}

			var desktopClient = string.Empty;

			var dataParameters =new DialogDataProject.AnalysisParameters
			{
				ProfileName = desktopClient,
				DeadLoadCaseName = Resources.AnalysisSelfWeightIgnore
			};

			return dataParameters;
		}

		protected static bool CanReadSdx(NitrogenId id)
		{
			return true;
		}

		#endregion

		#region interface methods

		protected bool Project_GetNitrogenData(string id, out string error)
		{
			error = string.Empty;

			return false;
		}
		#endregion

		protected virtual bool Project_IsFromNitrogen(string id)
		{
			return true;
		}

		protected bool Project_GetNitrogenDataFromPath(string path, out string error)
		{
			error = string.Empty;
			return false;
		}

		/// <summary>
		/// Uses the document's PathName when a document is given and the path otherwise, so the
		/// same file yields the same id either way.
		/// </summary>
		protected bool Project_GetNitrogenId(Document doc, string path, out string id, out string error)
		{
			id = doc != null ? doc.PathName : path;
			error = String.Empty;
			return true;
		}

		/// <summary>
		/// RevitDocument must be set; the project id is that document's path.
		/// </summary>
		protected bool Project_GetNitrogenData(out DialogDataProject data)
		{
			data = new DialogDataProject();
			data.Id = RevitDocument.PathName;
			data.Name = "Test project";
			return true;
		}

		/// <summary>
		/// Refills DataModelExtEvent from the given document with each distinct model name, mapped
		/// to itself. Package names are added before descriptor names. Clearing first makes a
		/// repeat call replace rather than merge.
		/// </summary>
		protected bool Project_SetNitrogenModelDataVerified(Document docExtEvent)
		{
			DataModelExtEvent.Clear();
			ResultsAccess ra = ResultsAccess.CreateResultsAccess(docExtEvent);
			foreach (ResultsPackage rp in ra.ResultsPackages)
			{
				if (!DataModelExtEvent.Keys.Contains(rp.ModelName))
				{
					DataModelExtEvent.Add(rp.ModelName, rp.ModelName);
				}
			}
			foreach (ResultsPackageDescriptor rpd in ra.ResultsDescriptors)
			{
				if (!DataModelExtEvent.Keys.Contains(rpd.ModelName))
				{
					DataModelExtEvent.Add(rpd.ModelName, rpd.ModelName);
				}
			}
			return true;
		}

		protected void VoidProject_SetNitrogenModelDataVerified()
		{
			// Unlike the overload that takes a document, this one reads RevitDocument and creates
			// ResultsAccess before clearing. If creation throws, the earlier model names are kept.
			ResultsAccess ra = ResultsAccess.CreateResultsAccess(this.RevitDocument);
			DataModelExtEvent.Clear();
			
			foreach (ResultsPackage rp in ra.ResultsPackages)
			{
				if (!DataModelExtEvent.Keys.Contains(rp.ModelName))
				{
					DataModelExtEvent.Add(rp.ModelName, rp.ModelName);
				}
			}
			foreach (ResultsPackageDescriptor rpd in ra.ResultsDescriptors)
			{
				if (!DataModelExtEvent.Keys.Contains(rpd.ModelName))
				{
					DataModelExtEvent.Add(rpd.ModelName, rpd.ModelName);
				}
			}
		}

		/// <summary>
		/// Replaces data.DataModel with a copy of DataModelExtEvent, so models set on data before
		/// are discarded. The keys are taken as a list before copying.
		/// </summary>
		protected bool Project_GetNitrogenModelDataVerifiedFromExtEvent(DialogDataProject data)
		{
			data.DataModel = new Dictionary<string, string>();
			List<string> values = DataModelExtEvent.Keys.ToList();
			foreach (string x in values)
			{
				data.DataModel.Add(x, DataModelExtEvent[x]);
			}
			return true;
		}

		/// <summary>
		/// Rebuilds all three dictionaries of data from RevitDocument. Sorted descriptors are read
		/// before sorted packages. A guid found twice makes Add throw, and nothing here catches it.
		/// For example, descriptor (M1, g1, Static) and package (M1, g2, Modal) give DataModel
		/// {M1:M1}, DataAnalysis {M1:{g1:Static, g2:Modal}}, parameters for g1 and g2, and true.
		/// </summary>
		protected bool Project_GetNitrogenModelDataVerified(DialogDataProject data)
		{
			data.DataModel = new Dictionary<string, string>();

			ResultsAccess ra = ResultsAccess.CreateResultsAccess(this.RevitDocument);
			List<ResultsPackageDescriptor> dataFromServer = ra.ResultsDescriptors.ToList();
			CustomResultsPackageDescriptorComparer rpdc = new CustomResultsPackageDescriptorComparer();
			dataFromServer.Sort(rpdc);
			foreach (ResultsPackageDescriptor x in dataFromServer)
			{
				// Each model name is added once, whether it comes from descriptors or packages.
				if (!data.DataModel.Keys.Contains(x.ModelName))
				{
					data.DataModel.Add(x.ModelName, x.ModelName);
				}
			}

			List<ResultsPackage> dataFromLocal = ra.ResultsPackages.ToList();
			CustomResultsPackageComparer rpc = new CustomResultsPackageComparer();
			dataFromLocal.Sort(rpc);
			foreach (ResultsPackage x in dataFromLocal)
			{
				if (!data.DataModel.Keys.Contains(x.ModelName))
				{
					data.DataModel.Add(x.ModelName, x.ModelName);
				}
			}

			data.DataAnalysis = new Dictionary<string, Dictionary<Guid, string>>();

			// Descriptor analyses are keyed by PackageGuid; the package loop below keys by GUID.
			foreach (ResultsPackageDescriptor rpd in dataFromServer)
			{
				if (!data.DataAnalysis.Keys.Contains(rpd.ModelName))
				{
					var newDic = new Dictionary<Guid, string>();
					newDic.Add(rpd.PackageGuid, rpd.AnalysisName);
					data.DataAnalysis.Add(rpd.ModelName, newDic);
				}
				else
				{
					data.DataAnalysis[rpd.ModelName].Add(rpd.PackageGuid, rpd.AnalysisName);
				}
			}

			foreach (ResultsPackage rpd in dataFromLocal)
			{
				if (!data.DataAnalysis.Keys.Contains(rpd.ModelName))
				{
					var newDic = new Dictionary<Guid, string>();
					newDic.Add(rpd.GUID, rpd.AnalysisName);
					data.DataAnalysis.Add(rpd.ModelName, newDic);
				}
				else
				{
					data.DataAnalysis[rpd.ModelName].Add(rpd.GUID, rpd.AnalysisName);
				}
			}

			data.DataAnalysisParameters = new Dictionary<Guid, DialogDataProject.AnalysisParameters>();

			foreach (ResultsPackageDescriptor rpd in dataFromServer)
			{
				DialogDataProject.AnalysisParameters param = new DialogDataProject.AnalysisParameters { AnalysisInfo = rpd.AnalysisInfo };
				data.DataAnalysisParameters.Add(rpd.PackageGuid, param);
			}

			foreach (ResultsPackage rpd in dataFromLocal)
			{
				DialogDataProject.AnalysisParameters param = new DialogDataProject.AnalysisParameters { AnalysisInfo = rpd.AnalysisInfo };
				data.DataAnalysisParameters.Add(rpd.GUID, param);
			}

			// True only when at least one descriptor or package was found.
			return data.DataAnalysis.Count > 0;
		}


		/// <summary>
		/// Refreshes only the model list from RevitDocument and leaves the analysis and parameter
		/// dictionaries of data unchanged.
		/// </summary>
		protected void VoidProject_GetNitrogenModelDataVerified(DialogDataProject data)
		{
			data.DataModel = new Dictionary<string, string>();

			ResultsAccess ra = ResultsAccess.CreateResultsAccess(this.RevitDocument);
			foreach (ResultsPackageDescriptor rpd in ra.ResultsDescriptors)
			{
				if (!data.DataModel.Keys.Contains(rpd.ModelName))
				{
					data.DataModel.Add(rpd.ModelName, rpd.ModelName);
				}
			}
			foreach (ResultsPackage rpd in ra.ResultsPackages)
			{
				if (!data.DataModel.Keys.Contains(rpd.ModelName))
				{
					data.DataModel.Add(rpd.ModelName, rpd.ModelName);
				}
			}
		}

		public void SetRevitApplication(UIApplication app)
		{
			this.RevitAppExtEvent = app;
		}

		/// <summary>
		/// Same grouping as Project_GetNitrogenModelDataVerified, but unsorted, from the given
		/// document, and stored in the ExtEvent fields. Both fields are cleared first. A repeated
		/// guid throws after DataAnalysisExtEvent is partly filled.
		/// </summary>
		protected bool Project_SetNitrogenAnalysisData(Document docExtEvent)
		{
			DataAnalysisExtEvent.Clear();
			ResultsAccess ra = ResultsAccess.CreateResultsAccess(docExtEvent);
			foreach (ResultsPackageDescriptor rpd in ra.ResultsDescriptors)
			{
				if (!this.DataAnalysisExtEvent.Keys.Contains(rpd.ModelName))
				{
					var newDic = new Dictionary<Guid, string>();
					newDic.Add(rpd.PackageGuid, rpd.AnalysisName);
					this.DataAnalysisExtEvent.Add(rpd.ModelName, newDic);
				}
				else
				{
					DataAnalysisExtEvent[rpd.ModelName].Add(rpd.PackageGuid, rpd.AnalysisName);
				}
			}

			foreach (ResultsPackage rpd in ra.ResultsPackages)
			{
				if (!this.DataAnalysisExtEvent.Keys.Contains(rpd.ModelName))
				{
					var newDic = new Dictionary<Guid, string>();
					newDic.Add(rpd.GUID, rpd.AnalysisName);
					this.DataAnalysisExtEvent.Add(rpd.ModelName, newDic);
				}
				else
				{
					DataAnalysisExtEvent[rpd.ModelName].Add(rpd.GUID, rpd.AnalysisName);
				}
			}
			// Parameters are cleared separately, so a throw in the analysis loops leaves the
			// previous parameters in place.
			DataAnalysisParametersExtEvent.Clear();

			foreach (ResultsPackageDescriptor rpd in ra.ResultsDescriptors)
			{
				DialogDataProject.AnalysisParameters param = new DialogDataProject.AnalysisParameters { AnalysisInfo = rpd.AnalysisInfo };
				this.DataAnalysisParametersExtEvent.Add(rpd.PackageGuid, param);
			}

			foreach (ResultsPackage rpd in ra.ResultsPackages)
			{
				DialogDataProject.AnalysisParameters param = new DialogDataProject.AnalysisParameters { AnalysisInfo = rpd.AnalysisInfo };
				this.DataAnalysisParametersExtEvent.Add(rpd.GUID, param);
			}

			return true;
		}

		/// <summary>
		/// Variant that reads RevitDocument and returns nothing. DataAnalysisExtEvent is cleared
		/// before ResultsAccess is created, so a failure there leaves it empty.
		/// </summary>
		protected void VoidProject_SetNitrogenAnalysisData()
		{
			DataAnalysisExtEvent.Clear();
			ResultsAccess ra = ResultsAccess.CreateResultsAccess(this.RevitDocument);
			foreach (ResultsPackageDescriptor rpd in ra.ResultsDescriptors)
			{
				if (!this.DataAnalysisExtEvent.Keys.Contains(rpd.ModelName))
				{
					var newDic = new Dictionary<Guid, string>();
					newDic.Add(rpd.PackageGuid, rpd.AnalysisName);
					this.DataAnalysisExtEvent.Add(rpd.ModelName, newDic);
				}
				else
				{
					DataAnalysisExtEvent[rpd.ModelName].Add(rpd.PackageGuid, rpd.AnalysisName);
				}
			}

			foreach (ResultsPackage rpd in ra.ResultsPackages)
			{
				if (!this.DataAnalysisExtEvent.Keys.Contains(rpd.ModelName))
				{
					var newDic = new Dictionary<Guid, string>();
					newDic.Add(rpd.GUID, rpd.AnalysisName);
					this.DataAnalysisExtEvent.Add(rpd.ModelName, newDic);
				}
				else
				{
					DataAnalysisExtEvent[rpd.ModelName].Add(rpd.GUID, rpd.AnalysisName);
				}
			}
			DataAnalysisParametersExtEvent.Clear();

			foreach (ResultsPackageDescriptor rpd in ra.ResultsDescriptors)
			{
				DialogDataProject.AnalysisParameters param = new DialogDataProject.AnalysisParameters { AnalysisInfo = rpd.AnalysisInfo };
				this.DataAnalysisParametersExtEvent.Add(rpd.PackageGuid, param);
			}

			foreach (ResultsPackage rpd in ra.ResultsPackages)
			{
				DialogDataProject.AnalysisParameters param = new DialogDataProject.AnalysisParameters { AnalysisInfo = rpd.AnalysisInfo };
				this.DataAnalysisParametersExtEvent.Add(rpd.GUID, param);
			}
		}
	}
}
