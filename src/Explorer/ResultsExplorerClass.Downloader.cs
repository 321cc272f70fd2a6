/*
 * Prepares and runs asynchronous downloads of analysis results for the selected project, model,
 * analysis and load case, and builds the legend for the spatial field that displays them.
 * Downloader_InitializeAsyncDownload registers one download per selected grid result on a
 * DownloadCallbackManager and attaches a completion handler that depends on whether the load case
 * and the result are envelopes. Each download later runs Downloader_DownloadAsync, which reports
 * completion to the row's progress callback and caches the result's min/max extremes on the grid
 * row. The Convert* methods map SDX physical ids onto Revit ResultsBuilder linear and surface
 * result types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;

using ResultsExplorer.Avf;
using ResultsExplorer.Dialog;
using ResultsExplorer.Explorer;
using ResultsExplorer.Forms;
using ResultsExplorer.Sdx;

namespace ResultsExplorer.Explorer
{
	public partial class ResultsExplorerClass :
		AvfClient
	{
		#region Downloader_dowload_information
		private DownloadCallbackManager Downloader_Manager { get; set; }
		#endregion

		#region Private Methods

		/// <summary>
		/// Builds the legend text for the current selection and returns a spatial field manager for
		/// the active view. If the analysis has no load-case entries, strLegend stays null and is
		/// passed on as null.
		/// </summary>
		private SpatialFieldManager Visualizer_GetSpatialFieldManager(UIApplication app)
		{
			NitrogenId projectId = NitrogenId.GetSelected(this.Dialog_DataSet.Project, this.Dialog_DataSet.View);
			String message = String.Empty;
			String[] strLegend = null;

			// A single load-case entry whose id is -1 takes a legend format with three arguments
			// and no load-case name. Any other non-empty set uses a four-argument format that
			// includes the selected load case.
			if (Dialog_DataSet.Project.DataLoadCase[projectId.AnalysisGuid].Count == 1 && Dialog_DataSet.Project.DataLoadCase[projectId.AnalysisGuid].Keys.ElementAt(0).IntegerValue == -1)
			{
				// The analysis coherency check picks between the regular and the "incoherent"
				// wording of the same format. Both wordings must accept the same argument list.
				message = OnEvent_Dialog_ProvideAnalysisCoherency(projectId.AnalysisGuid) ? Properties.Resources.Info_LegendNameWithoutLoads : Properties.Resources.Info_LegendNameIncoherentWithoutLoads;
				strLegend = new String[]
				{
					String.Format(message,
					Dialog_DataSet.Project.DataModel[projectId.Model],
					Dialog_DataSet.Project.DataAnalysis[projectId.Model][projectId.AnalysisGuid],
					Dialog_DataSet.Project.DataAnalysisParameters[projectId.AnalysisGuid].AnalysisInfo)
				};
			}
			else if (Dialog_DataSet.Project.DataLoadCase[projectId.AnalysisGuid].Count > 0)
			{
				message = OnEvent_Dialog_ProvideAnalysisCoherency(projectId.AnalysisGuid) ? Properties.Resources.Info_LegendName : Properties.Resources.Info_LegendNameIncoherent;
				strLegend = new String[]
				{
					String.Format(message,
					Dialog_DataSet.Project.DataModel[projectId.Model],
					Dialog_DataSet.Project.DataAnalysis[projectId.Model][projectId.AnalysisGuid],
					Dialog_DataSet.Project.DataLoadCase[projectId.AnalysisGuid][projectId.LoadCase],
					Dialog_DataSet.Project.DataAnalysisParameters[projectId.AnalysisGuid].AnalysisInfo)
				};
			}

			return GetSpatialFieldManager(app.ActiveUIDocument.Document, app.ActiveUIDocument.ActiveView, strLegend, null);
		}

		/// <summary>
		/// Shows the message only while Visualizer_IsShowNoModelMessage is true and then clears the
		/// flag. Later calls do nothing while it stays false.
		/// </summary>
		private void Visualizer_ShowNoModelMessage(KeyValuePair<String, String> message)
		{
			if (Visualizer_IsShowNoModelMessage)
			{
				HandleMessage(message);
				Visualizer_IsShowNoModelMessage = false;
			}
		}

		#endregion

		#region Protected Methods

		#region Downloader_dowload_information
		/// <summary>
		/// Registers one async download on the manager for each result selected in the grid and
		/// returns true when the manager holds at least one download. Envelope load cases return
		/// their results through complementaryResults. All other cases use results. The out value
		/// that no branch assigns stays null, and both stay null when Project_Header has no load
		/// cases.
		/// </summary>
		protected virtual Boolean Downloader_InitializeAsyncDownload(DownloadCallbackManager manager, out List<DialogGridTreeResult> results, out List<DialogGridTreeResult> complementaryResults)
		{
			results = null;
			complementaryResults = null;

			NitrogenId nitrogenId = NitrogenId.GetSelected(Dialog_DataSet.Project, Dialog_DataSet.View);
			// A header with exactly one load case whose id is -1 is handled the same way as the
			// legend's no-load-case branch. Every selected result is downloaded with the regular
			// completion handler.
			if (Project_Header.LoadCase.Count == 1 && Project_Header.LoadCase[0].Id.IntegerValue == -1)
			{
				Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback> callbacksDictionary = this.Dialog_ResultsForm.GetGridSelectedResultCallback(manager);
				foreach (DialogGridTreeResult result in callbacksDictionary.Keys)
				{
					DownloadCallbackManager.AsyncDownload asyncDownload = manager.CreateAsyncDownload(nitrogenId, result, this.Downloader_DownloadAsync, callbacksDictionary[result]);
					asyncDownload.Callback.OnCompleting += Downloader_OnCompleting_ResultRegular;
				}

				results = callbacksDictionary.Keys.ToList();
			}
			else if (Project_Header.LoadCase.Count > 0)
			{
				// Single requires exactly one header load case with the selected id. It throws
				// InvalidOperationException if none or several match.
				SdxLoadCase sdxLoadCase = Project_Header.LoadCase.Single(item => item.Id.Equals(nitrogenId.LoadCase));
				if (sdxLoadCase.IsNotEmpty)
				{
					// For an envelope load case, each result gets a completion handler that
					// matches its own kind. Envelope results use the complementary handler and
					// non-envelope results use the regular one. Every selected result, of either
					// kind, is returned in complementaryResults.
					if (sdxLoadCase.IsEnvelope)
					{
						Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback> callbacksDictionary = this.Dialog_ResultsForm.GetGridSelectedResultCallback(manager);
						foreach (DialogGridTreeResult result in callbacksDictionary.Keys)
						{
							if (result.IsEnvelope)
							{
								DownloadCallbackManager.AsyncDownload asyncDownload = manager.CreateAsyncDownload(nitrogenId, result, this.Downloader_DownloadAsync, callbacksDictionary[result]);
								asyncDownload.Callback.OnCompleting += Downloader_OnCompleting_ResultComplementary;
							}
							else
							{
								DownloadCallbackManager.AsyncDownload asyncDownload = manager.CreateAsyncDownload(nitrogenId, result, this.Downloader_DownloadAsync, callbacksDictionary[result]);
								asyncDownload.Callback.OnCompleting += Downloader_OnCompleting_ResultRegular;
							}
						}

						complementaryResults = callbacksDictionary.Keys.ToList();
					}
					else
					{
						Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback> callbacksDictionary = this.Dialog_ResultsForm.GetGridSelectedResultCallback(manager);
						foreach (DialogGridTreeResult result in callbacksDictionary.Keys)
						{
							DownloadCallbackManager.AsyncDownload asyncDownload = manager.CreateAsyncDownload(nitrogenId, result, this.Downloader_DownloadAsync, callbacksDictionary[result]);
							asyncDownload.Callback.OnCompleting += Downloader_OnCompleting_ResultRegular;
						}

						results = callbacksDictionary.Keys.ToList();
					}
				}
				else
				{
					// The load case has no data. The selected result names are joined into the
					// warning instead of being downloaded. For results "A" and "B" the loop builds
					// "\nA,\nB", and the trailing newline makes it "\nA,\nB\n".
					Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback> callbacksDictionary = this.Dialog_ResultsForm.GetGridSelectedResultCallback(manager);
					String resultNames = "\n";
					Int32 index = 0;
					foreach (DialogGridTreeResult result in callbacksDictionary.Keys)
					{
						resultNames += result.Text;
						if(index<callbacksDictionary.Keys.Count-1) resultNames += ",\n";
						index++;
					}
                    resultNames += "\n";
					String message = String.Format(Properties.Resources.Dialog_Verification_NoResults_For_LoadCase, resultNames);

					// After the warning, the finished signal is raised and the form's status is
					// reset. No downloads were created, so the caller gets false and both out
					// lists stay null.
					HandleMessage(new KeyValuePair<String, String>(Properties.Resources.String_CaptionWarning, message));
                    InternalEvent_SignalFinished();
                    Dialog_ResultsForm.SetStatusTextDefault();
                    Dialog_ResultsForm.SetStatusAnalysis();
                    return false;
				}
			}

			return manager.Downloads.Count > 0;
		}

		/// <summary>
		/// Advances the visualizer's progress by one step for each callback that finalizes.
		/// </summary>
		protected virtual void Downloader_DownloadManager_OnFinalize(DialogProgressCallbackManager.Callback callback)
		{
			this.Visualizer_ProgressStep();
		}

		/// <summary>
		/// Runs for each registered download, since it is passed to CreateAsyncDownload as the
		/// download delegate. It does nothing without a result file or a callback.
		/// </summary>
		protected void Downloader_DownloadAsync(DownloadCallbackManager.AsyncDownload downloader)
		{
			if (downloader != null && downloader.ResultFile != null)
			{
				if (downloader.Callback != null)
				{
					// Files that are not grid rows report physical id -1 and a null name to
					// OnComplete, and they skip the extreme caching below.
					Int32 idPhysical = -1;
					String physicalName = null;
					if (downloader.ResultFile is DialogGridTreeResult)
					{
						idPhysical = (downloader.ResultFile as DialogGridTreeResult).IdPhysical;
						physicalName = (downloader.ResultFile as DialogGridTreeResult).PhysicalName;
					}

					// Completion is reported before the extremes are read, so the callback runs
					// even when no extremes are available for this load case.
					downloader.Callback.OnComplete(downloader.Id.AnalysisGuid, downloader.Id.LoadCase, idPhysical, physicalName);

					if (downloader.ResultFile is DialogGridTreeResult)
					{
						var resultFile = (downloader.ResultFile as DialogGridTreeResult);
						// Extremes are copied to the row only once. When the load case is missing
						// from LoadCaseExtremes, the flag stays false and a later download of the
						// same row tries again.
						if (!resultFile.IsSetMinAndMaxValue)
						{
							Double maxValue = 0;
							Double minValue = 0;
							// Project_Header.Result is indexed by the physical id, which must
							// exist there for any grid-row result file.
							if (Project_Header.Result[idPhysical].LoadCaseExtremes.Keys.Contains(downloader.Id.LoadCase))
							{
								maxValue = Project_Header.Result[idPhysical].LoadCaseExtremes[downloader.Id.LoadCase].Max;
								minValue = Project_Header.Result[idPhysical].LoadCaseExtremes[downloader.Id.LoadCase].MinValue;

								resultFile.MaxValue = maxValue;
								resultFile.MinValue = minValue;
								resultFile.IsSetMinAndMaxValue = true;
								// Refreshes the grid cell for this physical id so that the newly
								// stored min and max are shown.
								Dialog_ResultsForm.SetMinMaxValueForCell(idPhysical);
							}
						}
					}
				}
			}
		}
		#endregion

		#endregion

		#region Conversions of SDX results to Results Builder types
		/// <summary>
		/// Maps a nodal SDX physical id of a bar to a linear result type. Ids without a case return
		/// the enum's zero value, so callers cannot tell an unmapped id from that member.
		/// </summary>
		private Autodesk.Revit.DB.ResultsBuilder.LinearResultType ConvertBarNodeTypeResultsSdxToResBuilder(Int32 id)
		{
			Autodesk.Revit.DB.ResultsBuilder.LinearResultType type = default(Autodesk.Revit.DB.ResultsBuilder.LinearResultType);
			switch ((SdxData.EPhysical)id)
			{
				case SdxData.EPhysical.I_EVT_REACTION_FX: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionForceX; break;
				case SdxData.EPhysical.I_EVT_REACTION_FY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionForceY; break;
				case SdxData.EPhysical.I_EVT_REACTION_FZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionForceZ; break;

				// The point reaction id shares AnalyzedReactionForceZ with I_EVT_REACTION_FZ, so
				// both produce the same linear type.
				case SdxData.EPhysical.I_LTD_REACTIONS_POINT: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionForceZ; break;

				case SdxData.EPhysical.I_EVT_REACTION_MX: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionMomentX; break;
				case SdxData.EPhysical.I_EVT_REACTION_MY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionMomentY; break;
				case SdxData.EPhysical.I_EVT_REACTION_MZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionMomentZ; break;

				case SdxData.EPhysical.I_LTD_POINT_LOAD_BAR_FZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.PointLoadForceZ; break;
			}
			return type;
		}
		/// <summary>
		/// Envelope version of the bar nodal mapping. The BOTTOM and TOP ids of each force or
		/// moment component fold into one result type. For example, FX_BOTTOM and FX_TOP both give
		/// AnalyzedReactionForceX, so the bound cannot be recovered from the returned type.
		/// Unlisted ids return the enum's zero value.
		/// </summary>
		private Autodesk.Revit.DB.ResultsBuilder.LinearResultType ConvertBarNodeTypeResultsEnvelopeSdxToResBuilder(Int32 id)
		{
			Autodesk.Revit.DB.ResultsBuilder.LinearResultType type = default(Autodesk.Revit.DB.ResultsBuilder.LinearResultType);
			switch ((SdxData.EPhysical)id)
			{
				case SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_FX_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionForceX;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_FY_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionForceY;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_FZ_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionForceZ;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_MX_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionMomentX;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_MY_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionMomentY;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_MZ_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedReactionMomentZ;
					break;
			}
			return type;
		}

		/// <summary>
		/// Maps a nodal SDX physical id of a surface to a surface result type. Unlike the linear
		/// mappings, unmatched ids return SurfaceResultType.None explicitly.
		/// </summary>
		private Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType ConvertSurfNodeTypeResultsSdxToResBuilder(Int32 id)
		{
			Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.None;
			switch ((SdxData.EPhysical)id)
			{
				case SdxData.EPhysical.I_EVT_REACTION_FX: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionForceX; break;
				case SdxData.EPhysical.I_EVT_REACTION_FY: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionForceY; break;
				case SdxData.EPhysical.I_EVT_REACTION_FZ: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionForceZ; break;

				case SdxData.EPhysical.I_EVT_REACTION_MX: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionMomentX; break;
				case SdxData.EPhysical.I_EVT_REACTION_MY: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionMomentY; break;
				case SdxData.EPhysical.I_EVT_REACTION_MZ: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionMomentZ; break;

				// Surface point loads use their own SDX id, I_LTD_POINT_LOAD_SURF_FZ, distinct
				// from the bar id handled in the linear mapping.
				case SdxData.EPhysical.I_LTD_POINT_LOAD_SURF_FZ: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.PointLoadForceZ; break;

				// As in the bar mapping, point reactions are reported as the Z reaction force.
				case SdxData.EPhysical.I_LTD_REACTIONS_POINT: type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionForceZ; break;
			}
			return type;
		}
		/// <summary>
		/// Envelope version of the surface nodal mapping. The TOP and BOTTOM ids of each component
		/// share one surface type, and unlisted ids yield None.
		/// </summary>
		private Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType ConvertSurfNodeTypeResultsEnvelopeSdxToResBuilder(Int32 id)
		{
			Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.None;
			switch ((SdxData.EPhysical)id)
			{
				case SdxData.EPhysical.I_EVT_REACTION_FX_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_FX_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionForceX;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_FY_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_FY_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionForceY;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_FZ_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_FZ_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionForceZ;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_MX_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_MX_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionMomentX;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_MY_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_MY_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionMomentY;
					break;
				case SdxData.EPhysical.I_EVT_REACTION_MZ_BOTTOM:
				case SdxData.EPhysical.I_EVT_REACTION_MZ_TOP:
					type = Autodesk.Revit.DB.ResultsBuilder.SurfaceResultType.AnalyzedReactionMomentZ;
					break;
			}
			return type;
		}

		/// <summary>
		/// Maps SDX bar element results to linear result types. These cover internal forces,
		/// displacements, stresses, stiffness, reinforcement and load takedown. Unlisted ids return
		/// the enum's zero value.
		/// </summary>
		private Autodesk.Revit.DB.ResultsBuilder.LinearResultType ConvertBarTypeResultsSdxToResBuilder(Int32 id)
		{
			Autodesk.Revit.DB.ResultsBuilder.LinearResultType type = default(Autodesk.Revit.DB.ResultsBuilder.LinearResultType);
			switch ((SdxData.EPhysical)id)
			{
				case SdxData.EPhysical.I_EVT_FORCE_BAR_FX: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedElementForceX; break;
				case SdxData.EPhysical.I_EVT_FORCE_BAR_FY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedElementForceY; break;
				case SdxData.EPhysical.I_EVT_FORCE_BAR_FZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedElementForceZ; break;

				case SdxData.EPhysical.I_EVT_FORCE_BAR_MX: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedElementMomentX; break;
				case SdxData.EPhysical.I_EVT_FORCE_BAR_MY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedElementMomentY; break;
				case SdxData.EPhysical.I_EVT_FORCE_BAR_MZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedElementMomentZ; break;

				case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UX: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedDisplacementX; break;
				case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedDisplacementY; break;
				case SdxData.EPhysical.I_EVT_DISPLACEMENT_BAR_UZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AnalyzedDisplacementZ; break;

				case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressMin; break;
				case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressMax; break;
				// The _MY stress ids map to the Major types and the _MZ ids to the Minor types.
				// The same pairing holds for the SMIN variants below.
				case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressMaxMajor; break;
				case SdxData.EPhysical.I_EVT_STRESS_BAR_SMAX_MZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressMaxMinor; break;

				case SdxData.EPhysical.I_EVT_STRESS_BAR_SFX: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressAxial; break;
				case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Y: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressShearY; break;
				case SdxData.EPhysical.I_EVT_STRESS_BAR_SHEAR_Z: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressShearZ; break;

				case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressMinMajor; break;
				case SdxData.EPhysical.I_EVT_STRESS_BAR_SMIN_MZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StressMinMinor; break;

				case SdxData.EPhysical.I_BAR_REACTION_KY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StiffnessY; break;
				case SdxData.EPhysical.I_BAR_REACTION_KZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.StiffnessZ; break;

				case SdxData.EPhysical.I_REINF_BAR_AS_TOP: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.RebarTop; break;
				case SdxData.EPhysical.I_REINF_BAR_AS_BOTTOM: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.RebarBottom; break;
				case SdxData.EPhysical.I_REINF_BAR_AS_LEFT: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.RebarLeft; break;
				case SdxData.EPhysical.I_REINF_BAR_AS_RIGHT: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.RebarRight; break;

				case SdxData.EPhysical.I_REINF_BAR_TRANS_DENSITY: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.RebarTrans; break;

				// Both reduction ids, the factor and the percentage, return ReductionFactor, so
				// the two sources are not distinguished in the output type.
				case SdxData.EPhysical.I_LTD_REDUCTION_FACTORS: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.ReductionFactor; break;
				case SdxData.EPhysical.I_LTD_LOAD_BAR_FZ: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.LineLoadForceZ; break;
				case SdxData.EPhysical.I_LTD_REDUCTION_PERCENTAGE: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.ReductionFactor; break;
				// Linear load-takedown reactions are reported as AxialForce, not as a reaction
				// type.
				case SdxData.EPhysical.I_LTD_REACTIONS_LINEAR: type = Autodesk.Revit.DB.ResultsBuilder.LinearResultType.AxialForce; break;

			}
			return type;
		}

		#endregion
	}
}
