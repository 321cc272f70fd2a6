/*
 * Shows a dialog for picking analysis results: model, analysis and load case combos sit above a
 * tree grid with style, unit, scale and max/min columns, beside a verification panel and a status
 * strip. Every read of data goes through the DataSetProvider delegate, whose Project holds lookup
 * tables and whose View holds the current selections and result tree. Callers set that delegate
 * and the other public delegates, then call ShowProject, ShowAnalysis and ShowLoadCase to fill the
 * combos and the grid. Combo changes report back through ChangeAnalysis and ChangeLoadCase. Size,
 * narrow mode and column widths are saved in a static snapshot when the form closes and restored
 * when the next one is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using ResultsExplorer.Controls;
using ResultsExplorer.Dialog;
using ResultsExplorer.Explorer;
using ResultsExplorer.GridTree;
using ResultsExplorer.Properties;
using Color = System.Drawing.Color;
using Form = System.Windows.Forms.Form;
using Point = System.Drawing.Point;

namespace ResultsExplorer.Forms
{
    /// <summary>
    /// Implements IMessageFilter so that SetMouseMessages can register the form to inspect, and
    /// swallow, messages before the application's controls receive them.
    /// </summary>
    public class AvfSelectResultForm : Form, IMessageFilter
    {
        /// <summary>
        /// Each read calls DataSetProvider again. Any exception, including the one thrown while the
        /// delegate is still null, gives null. Callers therefore check IsDialogDataValid before
        /// indexing into the project tables.
        /// </summary>
        private DialogDataProject DataProject
        {
            get
            {
                try { return DataSetProvider().Project; }
                catch { return null; }
            }
        }

        /// <summary>
        /// Works like DataProject: it returns the View part of a fresh provider call, or null if
        /// that call throws.
        /// </summary>
        private DialogDataView DataView
        {
            get
            {
                try { return DataSetProvider().View; }
                catch { return null; }
            }
        }

        public Document RevitDocument
        {
            get;
            set;
        }

        #region Constructors

        /// <summary>
        /// Order matters here. SetExtremes computes the narrow width and frame thickness that
        /// SetDefaultDimensions, InitializeComboBoxes and SetMainPanelsDimensions all use. The
        /// Initialize calls run after that, and each one places controls relative to controls
        /// placed before it.
        /// </summary>
        public AvfSelectResultForm()
        {
            InitializeComponent();
            // Keeps OnComboSelectedIndexChanged silent while the combos are filled during
            // construction; the last line of the constructor turns it back on.
            IsEventHandlerEnabled = false;
            // Narrow is the starting mode. A saved snapshot can switch to wide through
            // SetNarrowMode, which returns early when the mode does not change.
            narrowMode = true;

            SetExtremes();
            SetDefaultDimensions();

            // ReadLastDimensions returns null until some instance of this form has closed, and
            // SetDimensions then keeps the defaults set just above.
            SetDimensions(ReadLastDimensions());

            // The three main panels come first because the button, checkbox and grid layouts below
            // are measured from the status strip and the client area they share.
            InitializeMainPanels();
            InitializeComboBoxes();
            InitializeButtons();
            InitializeButtonRight();
            InitializeCheckBox();
            // Must follow InitializeComboBoxes and InitializeButtons, because SetGridDimensions
            // places the grid between the load case row and the checkbox stack, which sits above
            // btnOk.
            InitializeGrid();
            InitializeInfoPanel();
            SetToolTip();

            // Applies the model coherence state to the status strip and info panel before any data
            // is shown.
            SetStatus();
            SetButtonState(btnNarrowMode, true, true);

            IsEventHandlerEnabled = true;
        }

        #endregion

        /// <summary>
        /// Refills the model combo from the project and refreshes both coherence indicators.
        /// SetStatusAnalysis runs last, so its verdict decides the final status colour, icon,
        /// tooltip and info panel. Nothing happens while provider data is missing or invalid.
        /// </summary>
        public void ShowProject()
        {
            if (IsDialogDataValid())
            {
                ChangeDialogData();
                SetStatus();
                SetStatusAnalysis();
            }
        }

        /// <summary>
        /// Refills only the model combo; unlike ShowProject it leaves the status strip as it is.
        /// </summary>
        public void ShowView()
        {
            if (IsDialogDataValid())
            {
                ChangeDialogData();
            }
        }

        /// <summary>
        /// While registered, PreFilterMessage sees each message this thread's loop dispatches, so
        /// the listed codes are swallowed for every window on the thread. Pass false to remove the
        /// filter.
        /// </summary>
        public void SetMouseMessages(bool state)
        {
            if (state)
            {
                Application.AddMessageFilter(this);
            }
            else
            {
                Application.RemoveMessageFilter(this);
            }
        }

        /// <summary>
        /// Fills the load case combo for the selected analysis. A null or unknown
        /// SelectedLoadCaseId is first replaced with the first key, so the index found below is
        /// never -1. If the analysis has no load cases, the whole block is skipped and the combo
        /// keeps its previous items and enabled state.
        /// </summary>
        public void ShowAnalysis()
        {
            if (!IsDialogDataValid())
            {
                return;
            }

            int idxLoadCase = 0;
            // With -1 no separator is inserted, because SetSeparatorComboItems adds one only when
            // its loop index equals this value.
            int idSeparator = -1;

            if (DataProject.DataLoadCase[DataView.SelectedAnalysisId].Count > 0)
            {
                if (null == DataView.SelectedLoadCaseId ||
                    !DataProject.DataLoadCase[DataView.SelectedAnalysisId].ContainsKey(DataView.SelectedLoadCaseId))
                {
                    DataView.SelectedLoadCaseId =
                        DataProject.DataLoadCase[DataView.SelectedAnalysisId].Keys.ElementAt(0);
                }

                List<ElementId> loadCaseKeys = DataProject.DataLoadCase[DataView.SelectedAnalysisId].Keys.ToList();
                // The position comes from the dictionary's key order, which matches the Values
                // order passed next. Combo index i therefore maps back to Keys.ElementAt(i) in
                // ChangeLoadCaseSelection.
                idxLoadCase = loadCaseKeys.IndexOf(DataView.SelectedLoadCaseId);

                SetSeparatorComboItems(
                    cboLoadCase,
                    DataProject.DataLoadCase[DataView.SelectedAnalysisId].Values.ToArray(),
                    idxLoadCase,
                    idSeparator);

                // Disabled only when the sole load case has integer id -1, the same id
                // ChangeLoadCaseSelection uses when there is none. For example: one entry with id
                // -1 gives false; one entry with id 5 gives true; two entries of any kind give
                // true.
                bool enabled = 1 != DataProject.DataLoadCase[DataView.SelectedAnalysisId].Count ||
                               DataProject.DataLoadCase[DataView.SelectedAnalysisId].Keys.ElementAt(0).IntegerValue !=
                               -1;
                lblLoadCase.Enabled = enabled;
                cboLoadCase.Enabled = enabled;
            }
        }

        /// <summary>
        /// Rebuilds the whole grid from DataView.Result for the current selection.
        /// </summary>
        public void ShowLoadCase()
        {
            if (IsDialogDataValid())
            {
                GridShow();
            }
        }

        /// <summary>
        /// This method and the Verification methods after it forward straight to panelVerification.
        /// Here the default state is assigned before Initialize receives the labels.
        /// </summary>
        public void SetVerificationPanel(List<string> labels,
                                         VerificationTablePanel.VerificationState initialState)
        {
            panelVerification.DefaultState = initialState;
            panelVerification.Initialize(labels);
        }

        public void SetVerificationBreak(int index, string info)
        {
            panelVerification.SetBreakInfoAndHide(index, info, true);
        }

        public void SetVerificationState(int index, VerificationTablePanel.VerificationState state)
        {
            panelVerification.SetState(index, state);
        }

        public void SetVerificationPanelData(VerificationTablePanel.VerificationData verificationData)
        {
            panelVerification.SetData(verificationData);
        }

        public VerificationTablePanel.VerificationData GetVerificationPanelData()
        {
            return panelVerification.GetData();
        }

        /// <summary>
        /// Overload without an index; it applies one state to every row through SetStateAll.
        /// </summary>
        public void SetVerificationState(VerificationTablePanel.VerificationState state)
        {
            panelVerification.SetStateAll(state);
        }

        public void SetVerificationText(List<string> labels)
        {
            panelVerification.SetText(labels);
        }

        /// <summary>
        /// panelGrid and panelVerification are both placed at the origin with the same size, so
        /// callers swap views by toggling these two. Both start hidden.
        /// </summary>
        public void SetVerificationPanelVisible(bool isVisible)
        {
            panelVerification.Visible = isVisible;
        }

        public void SetGridPanelVisible(bool isVisible)
        {
            panelGrid.Visible = isVisible;
        }

        /// <summary>
        /// Raises ResultsManagerClicked if a handler is set; otherwise the click does nothing.
        /// </summary>
        private void btnPackagesManager_Click(object sender, EventArgs e)
        {
            if (ResultsManagerClicked != null)
                ResultsManagerClicked(sender, e);
        }

        /// <summary>
        /// Unlike the DataView property, this calls the provider directly, so a missing provider or
        /// a failing call throws instead of returning null.
        /// </summary>
        public Guid GetActiveResultsGuid()
        {
            return DataSetProvider().View.SelectedAnalysisId;
        }

        /// <summary>
        /// The order matters. The model id is stored and the model combo is refilled to point at
        /// it. Then the analysis id is stored and ChangeModelSelection refills the analysis combo
        /// around it. ChangeModelSelection reads the model back from the combo, so an unknown model
        /// id (IndexOf gives -1, clamped to 0) ends up as the first model.
        /// </summary>
        public void SelectResults(string model, Guid analysisId)
        {
            if (DataView != null)
            {
                DataView.SelectedModelId = model;
                UpdateComboModel();
                DataView.SelectedAnalysisId = analysisId;
                UpdateComboAnalysis();
                SetStatusAnalysis();
            }
        }

        #region Events

        /// <summary>
        /// Only raises ApplyClicked; any validation of the selection is left to the handler, for
        /// example through IsGridResultSelected.
        /// </summary>
        private void BtnApply_Click(object sender, EventArgs e)
        {
            if (ApplyClicked != null) ApplyClicked(sender, e);
        }

        /// <summary>
        /// btnHelp also carries DialogResult.Cancel, which closes the form when it is shown
        /// modally.
        /// </summary>
        private void BtnHelp_Click(object sender, EventArgs e)
        {
            if (HelpClicked != null) HelpClicked(sender, e);
        }

        /// <summary>
        /// Close leads to OnClosed, which stores the current dimensions for the next instance.
        /// </summary>
        private void BtnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnNarrowMode_Click(object sender, EventArgs e)
        {
            // The toggle runs through the external event instead of directly. The lambda reads
            // narrowMode when it executes, not at click time, so two quick clicks flip the mode
            // twice.
            ResultsExplorerClass.Instance.ResultsBuilderExternalEvent.Execute(() => SetNarrowMode(!narrowMode));
        }

        private void ChkSpanDirection_CheckedChanged(object sender, EventArgs e)
        {
            // Copies the checkbox state into DataView.SpanDirection. GridShow does not write this
            // box back from the data.
            if (DataView != null && sender is CheckBox)
            {
                DataView.SpanDirection.IsChecked = (sender as CheckBox).Checked;
            }
        }

        private void chLocalSystemSurfaces_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the same SpanDirection flag as chkSpanDirection. GridShow restores this box,
            // not chkSpanDirection, from that flag.
            if (DataView != null && sender is CheckBox)
            {
                DataView.SpanDirection.IsChecked = (sender as CheckBox).Checked;
            }
        }

        private void chkGlobalSystem_CheckedChanged(object sender, EventArgs e)
        {
            // GridShow copies GlobalSystem back into this box after each rebuild.
            if (DataView != null && sender is CheckBox)
            {
                DataView.GlobalSystem.IsChecked = (sender as CheckBox).Checked;
            }
        }

        private void chkLocalSystem_CheckedChanged(object sender, EventArgs e)
        {
            // Shares the LocalSystem flag with chLocalSystemMembers; only chLocalSystemMembers is
            // restored from it in GridShow.
            if (DataView != null && sender is CheckBox)
            { 
                DataView.LocalSystem.IsChecked = (sender as CheckBox).Checked;
            }
        }

        private void chLocalSystemMembers_CheckedChanged(object sender, EventArgs e)
        {
            if (DataView != null && sender is CheckBox)
            {
                DataView.LocalSystem.IsChecked = (sender as CheckBox).Checked;
            }
        }


        public bool PreFilterMessage(ref Message m)
        {
            // Returning true consumes the message so it is never dispatched. This covers the six
            // listed codes only; every other message passes on.
            if (m.Msg == 0x201 || m.Msg == 0x202 || m.Msg == 0x203)
                return true;
            if (m.Msg == 0x204 || m.Msg == 0x205 || m.Msg == 0x206)
                return true;
            return false;
        }

        #endregion

        #region Designer Generated Code

        /// <summary>
        /// The components container holds the toolTip created in InitializeComponent, so disposing
        /// it frees the tooltip as well.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AvfSelectResultForm));
            this.statusMain = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.progressStatus = new System.Windows.Forms.ToolStripProgressBar();
            this.panelToolTipLabels = new System.Windows.Forms.Panel();
            this.lblHooverSelfWeight = new System.Windows.Forms.Label();
            this.lblHooverAnalysisProfile = new System.Windows.Forms.Label();
            this.lblReady = new System.Windows.Forms.Label();
            this.lblDataIncoherentFull_02 = new System.Windows.Forms.Label();
            this.lblDataIncoherentFull_01 = new System.Windows.Forms.Label();
            this.lblDataIncoherent = new System.Windows.Forms.Label();
            this.lblProjectName = new System.Windows.Forms.Label();
            this.lblProject = new System.Windows.Forms.Label();
            this.lblGridLabelUnits = new System.Windows.Forms.Label();
            this.lblGridLabelStyle = new System.Windows.Forms.Label();
            this.lblGridLabelScale = new System.Windows.Forms.Label();
            this.lblGridLabelResult = new System.Windows.Forms.Label();
            this.lblGridLabelMin = new System.Windows.Forms.Label();
            this.lblGridLabelMax = new System.Windows.Forms.Label();
            this.lblTipLblStatusReady = new System.Windows.Forms.Label();
            this.lblTipLblStatusCoherenceError = new System.Windows.Forms.Label();
            this.lblTipChkSpanDirection = new System.Windows.Forms.Label();
            this.lblTipCboModel = new System.Windows.Forms.Label();
            this.lblTipCboLoadCase = new System.Windows.Forms.Label();
            this.lblTipCboAnalysis = new System.Windows.Forms.Label();
            this.lblTipBtnOk = new System.Windows.Forms.Label();
            this.lblTipBtnNarrowMode = new System.Windows.Forms.Label();
            this.lblTipBtnHelp = new System.Windows.Forms.Label();
            this.lblTipBtnCancel = new System.Windows.Forms.Label();
            this.panelGrid = new System.Windows.Forms.Panel();
            this.btnPackagesManager = new System.Windows.Forms.Button();
            this.chkGlobalSystem = new System.Windows.Forms.CheckBox();
            this.chkLocalSystem = new System.Windows.Forms.CheckBox();
            this.cboModel = new ResultsExplorer.Controls.SeparatorComboBox();
            this.chkSpanDirection = new System.Windows.Forms.CheckBox();
            this.cboAnalysis = new ResultsExplorer.Controls.SeparatorComboBox();
            this.btnNarrowMode = new System.Windows.Forms.Button();
            this.lblLoadCase = new ResultsExplorer.Controls.ResizableLabel();
            this.gridTreeView = new ResultsExplorer.GridTree.GridTreeView();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.txtExclamation = new System.Windows.Forms.TextBox();
            this.picExclamation = new System.Windows.Forms.PictureBox();
            this.btnHelp = new System.Windows.Forms.Button();
            this.lblAnalysis = new System.Windows.Forms.Label();
            this.lblModel = new System.Windows.Forms.Label();
            this.cboLoadCase = new ResultsExplorer.Controls.SeparatorComboBox();
            this.chLocalSystemSurfaces = new System.Windows.Forms.CheckBox();
            this.chLocalSystemMembers = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelVerification = new ResultsExplorer.Controls.VerificationTablePanel();
            this.panelCover = new ResultsExplorer.Controls.TransparentPanel();
            this.statusMain.SuspendLayout();
            this.panelToolTipLabels.SuspendLayout();
            this.panelGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridTreeView)).BeginInit();
            this.panelInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picExclamation)).BeginInit();
            this.SuspendLayout();
            // 
            // statusMain
            // 
            this.statusMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.progressStatus});
            resources.ApplyResources(this.statusMain, "statusMain");
            this.statusMain.Name = "statusMain";
            // 
            // lblStatus
            // 
            this.lblStatus.Margin = new System.Windows.Forms.Padding(2, 3, 0, 2);
            this.lblStatus.Name = "lblStatus";
            resources.ApplyResources(this.lblStatus, "lblStatus");
            // 
            // progressStatus
            // 
            this.progressStatus.Name = "progressStatus";
            resources.ApplyResources(this.progressStatus, "progressStatus");
            // 
            // panelToolTipLabels
            // 
            this.panelToolTipLabels.Controls.Add(this.lblHooverSelfWeight);
            this.panelToolTipLabels.Controls.Add(this.lblHooverAnalysisProfile);
            this.panelToolTipLabels.Controls.Add(this.lblReady);
            this.panelToolTipLabels.Controls.Add(this.lblDataIncoherentFull_02);
            this.panelToolTipLabels.Controls.Add(this.lblDataIncoherentFull_01);
            this.panelToolTipLabels.Controls.Add(this.lblDataIncoherent);
            this.panelToolTipLabels.Controls.Add(this.lblProjectName);
            this.panelToolTipLabels.Controls.Add(this.lblProject);
            this.panelToolTipLabels.Controls.Add(this.lblGridLabelUnits);
            this.panelToolTipLabels.Controls.Add(this.lblGridLabelStyle);
            this.panelToolTipLabels.Controls.Add(this.lblGridLabelScale);
            this.panelToolTipLabels.Controls.Add(this.lblGridLabelResult);
            this.panelToolTipLabels.Controls.Add(this.lblGridLabelMin);
            this.panelToolTipLabels.Controls.Add(this.lblGridLabelMax);
            this.panelToolTipLabels.Controls.Add(this.lblTipLblStatusReady);
            this.panelToolTipLabels.Controls.Add(this.lblTipLblStatusCoherenceError);
            this.panelToolTipLabels.Controls.Add(this.lblTipChkSpanDirection);
            this.panelToolTipLabels.Controls.Add(this.lblTipCboModel);
            this.panelToolTipLabels.Controls.Add(this.lblTipCboLoadCase);
            this.panelToolTipLabels.Controls.Add(this.lblTipCboAnalysis);
            this.panelToolTipLabels.Controls.Add(this.lblTipBtnOk);
            this.panelToolTipLabels.Controls.Add(this.lblTipBtnNarrowMode);
            this.panelToolTipLabels.Controls.Add(this.lblTipBtnHelp);
            this.panelToolTipLabels.Controls.Add(this.lblTipBtnCancel);
            resources.ApplyResources(this.panelToolTipLabels, "panelToolTipLabels");
            this.panelToolTipLabels.Name = "panelToolTipLabels";
            // 
            // lblHooverSelfWeight
            // 
            resources.ApplyResources(this.lblHooverSelfWeight, "lblHooverSelfWeight");
            this.lblHooverSelfWeight.Name = "lblHooverSelfWeight";
            // 
            // lblHooverAnalysisProfile
            // 
            resources.ApplyResources(this.lblHooverAnalysisProfile, "lblHooverAnalysisProfile");
            this.lblHooverAnalysisProfile.Name = "lblHooverAnalysisProfile";
            // 
            // lblReady
            // 
            resources.ApplyResources(this.lblReady, "lblReady");
            this.lblReady.Name = "lblReady";
            // 
            // lblDataIncoherentFull_02
            // 
            resources.ApplyResources(this.lblDataIncoherentFull_02, "lblDataIncoherentFull_02");
            this.lblDataIncoherentFull_02.Name = "lblDataIncoherentFull_02";
            // 
            // lblDataIncoherentFull_01
            // 
            resources.ApplyResources(this.lblDataIncoherentFull_01, "lblDataIncoherentFull_01");
            this.lblDataIncoherentFull_01.Name = "lblDataIncoherentFull_01";
            // 
            // lblDataIncoherent
            // 
            resources.ApplyResources(this.lblDataIncoherent, "lblDataIncoherent");
            this.lblDataIncoherent.Name = "lblDataIncoherent";
            // 
            // lblProjectName
            // 
            resources.ApplyResources(this.lblProjectName, "lblProjectName");
            this.lblProjectName.Name = "lblProjectName";
            // 
            // lblProject
            // 
            resources.ApplyResources(this.lblProject, "lblProject");
            this.lblProject.Name = "lblProject";
            // 
            // lblGridLabelUnits
            // 
            resources.ApplyResources(this.lblGridLabelUnits, "lblGridLabelUnits");
            this.lblGridLabelUnits.Name = "lblGridLabelUnits";
            // 
            // lblGridLabelStyle
            // 
            resources.ApplyResources(this.lblGridLabelStyle, "lblGridLabelStyle");
            this.lblGridLabelStyle.Name = "lblGridLabelStyle";
            // 
            // lblGridLabelScale
            // 
            resources.ApplyResources(this.lblGridLabelScale, "lblGridLabelScale");
            this.lblGridLabelScale.Name = "lblGridLabelScale";
            // 
            // lblGridLabelResult
            // 
            resources.ApplyResources(this.lblGridLabelResult, "lblGridLabelResult");
            this.lblGridLabelResult.Name = "lblGridLabelResult";
            // 
            // lblGridLabelMin
            // 
            resources.ApplyResources(this.lblGridLabelMin, "lblGridLabelMin");
            this.lblGridLabelMin.Name = "lblGridLabelMin";
            // 
            // lblGridLabelMax
            // 
            resources.ApplyResources(this.lblGridLabelMax, "lblGridLabelMax");
            this.lblGridLabelMax.Name = "lblGridLabelMax";
            // 
            // lblTipLblStatusReady
            // 
            resources.ApplyResources(this.lblTipLblStatusReady, "lblTipLblStatusReady");
            this.lblTipLblStatusReady.Name = "lblTipLblStatusReady";
            // 
            // lblTipLblStatusCoherenceError
            // 
            resources.ApplyResources(this.lblTipLblStatusCoherenceError, "lblTipLblStatusCoherenceError");
            this.lblTipLblStatusCoherenceError.Name = "lblTipLblStatusCoherenceError";
            // 
            // lblTipChkSpanDirection
            // 
            resources.ApplyResources(this.lblTipChkSpanDirection, "lblTipChkSpanDirection");
            this.lblTipChkSpanDirection.Name = "lblTipChkSpanDirection";
            // 
            // lblTipCboModel
            // 
            resources.ApplyResources(this.lblTipCboModel, "lblTipCboModel");
            this.lblTipCboModel.Name = "lblTipCboModel";
            // 
            // lblTipCboLoadCase
            // 
            resources.ApplyResources(this.lblTipCboLoadCase, "lblTipCboLoadCase");
            this.lblTipCboLoadCase.Name = "lblTipCboLoadCase";
            // 
            // lblTipCboAnalysis
            // 
            resources.ApplyResources(this.lblTipCboAnalysis, "lblTipCboAnalysis");
            this.lblTipCboAnalysis.Name = "lblTipCboAnalysis";
            // 
            // lblTipBtnOk
            // 
            resources.ApplyResources(this.lblTipBtnOk, "lblTipBtnOk");
            this.lblTipBtnOk.Name = "lblTipBtnOk";
            // 
            // lblTipBtnNarrowMode
            // 
            resources.ApplyResources(this.lblTipBtnNarrowMode, "lblTipBtnNarrowMode");
            this.lblTipBtnNarrowMode.Name = "lblTipBtnNarrowMode";
            // 
            // lblTipBtnHelp
            // 
            resources.ApplyResources(this.lblTipBtnHelp, "lblTipBtnHelp");
            this.lblTipBtnHelp.Name = "lblTipBtnHelp";
            // 
            // lblTipBtnCancel
            // 
            resources.ApplyResources(this.lblTipBtnCancel, "lblTipBtnCancel");
            this.lblTipBtnCancel.Name = "lblTipBtnCancel";
            // 
            // panelGrid
            // 
            this.panelGrid.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.panelGrid.Controls.Add(this.btnPackagesManager);
            this.panelGrid.Controls.Add(this.chkGlobalSystem);
            this.panelGrid.Controls.Add(this.cboModel);
            this.panelGrid.Controls.Add(this.cboAnalysis);
            this.panelGrid.Controls.Add(this.btnNarrowMode);
            this.panelGrid.Controls.Add(this.lblLoadCase);
            this.panelGrid.Controls.Add(this.gridTreeView);
            this.panelGrid.Controls.Add(this.btnOk);
            this.panelGrid.Controls.Add(this.btnCancel);
            this.panelGrid.Controls.Add(this.panelInfo);
            this.panelGrid.Controls.Add(this.btnHelp);
            this.panelGrid.Controls.Add(this.lblAnalysis);
            this.panelGrid.Controls.Add(this.lblModel);
            this.panelGrid.Controls.Add(this.cboLoadCase);
            this.panelGrid.Controls.Add(this.chLocalSystemSurfaces);
            this.panelGrid.Controls.Add(this.chLocalSystemMembers);
            this.panelGrid.Controls.Add(this.chkLocalSystem);
            this.panelGrid.Controls.Add(this.chkSpanDirection);
            resources.ApplyResources(this.panelGrid, "panelGrid");
            this.panelGrid.Name = "panelGrid";
            // 
            // btnPackagesManager
            // 
            resources.ApplyResources(this.btnPackagesManager, "btnPackagesManager");
            this.btnPackagesManager.Name = "btnPackagesManager";
            this.btnPackagesManager.UseVisualStyleBackColor = true;
            this.btnPackagesManager.Click += new System.EventHandler(this.btnPackagesManager_Click);
            // 
            // chkGlobalSystem
            // 
            resources.ApplyResources(this.chkGlobalSystem, "chkGlobalSystem");
            this.chkGlobalSystem.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkGlobalSystem.Name = "chkGlobalSystem";
            this.chkGlobalSystem.UseVisualStyleBackColor = true;
            this.chkGlobalSystem.CheckedChanged += new System.EventHandler(this.chkGlobalSystem_CheckedChanged);
            // 
            // chkLocalSystem
            // 
            resources.ApplyResources(this.chkLocalSystem, "chkLocalSystem");
            this.chkLocalSystem.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkLocalSystem.Name = "chkLocalSystem";
            this.chkLocalSystem.UseVisualStyleBackColor = true;
            this.chkLocalSystem.CheckedChanged += new System.EventHandler(this.chkLocalSystem_CheckedChanged);
            // 
            // cboModel
            // 
            this.cboModel.AutoAdjustItemHeight = false;
            this.cboModel.BackColor = System.Drawing.SystemColors.Window;
            this.cboModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboModel, "cboModel");
            this.cboModel.Name = "cboModel";
            this.cboModel.SeparatorColor = System.Drawing.Color.Empty;
            this.cboModel.SeparatorMargin = 0;
            this.cboModel.SeparatorStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.cboModel.SeparatorWidth = 0;
            this.cboModel.ToolTipInfo = null;
            this.cboModel.SelectedIndexChanged += new System.EventHandler(this.OnComboSelectedIndexChanged);
            // 
            // chkSpanDirection
            // 
            resources.ApplyResources(this.chkSpanDirection, "chkSpanDirection");
            this.chkSpanDirection.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkSpanDirection.Name = "chkSpanDirection";
            this.chkSpanDirection.UseVisualStyleBackColor = true;
            this.chkSpanDirection.CheckedChanged += new System.EventHandler(this.ChkSpanDirection_CheckedChanged);
            // 
            // cboAnalysis
            // 
            this.cboAnalysis.AutoAdjustItemHeight = false;
            this.cboAnalysis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboAnalysis, "cboAnalysis");
            this.cboAnalysis.Name = "cboAnalysis";
            this.cboAnalysis.SeparatorColor = System.Drawing.Color.Empty;
            this.cboAnalysis.SeparatorMargin = 0;
            this.cboAnalysis.SeparatorStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.cboAnalysis.SeparatorWidth = 0;
            this.cboAnalysis.ToolTipInfo = null;
            this.cboAnalysis.SelectedIndexChanged += new System.EventHandler(this.OnComboSelectedIndexChanged);
            // 
            // btnNarrowMode
            // 
            resources.ApplyResources(this.btnNarrowMode, "btnNarrowMode");
            this.btnNarrowMode.Name = "btnNarrowMode";
            this.btnNarrowMode.UseVisualStyleBackColor = true;
            this.btnNarrowMode.Click += new System.EventHandler(this.BtnNarrowMode_Click);
            // 
            // lblLoadCase
            // 
            resources.ApplyResources(this.lblLoadCase, "lblLoadCase");
            this.lblLoadCase.Name = "lblLoadCase";
            // 
            // gridTreeView
            // 
            this.gridTreeView.AllowUserToAddRows = false;
            this.gridTreeView.AllowUserToDeleteRows = false;
            this.gridTreeView.AllowUserToResizeRows = false;
            this.gridTreeView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridTreeView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridTreeView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridTreeView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridTreeView.KeepSelection = false;
            resources.ApplyResources(this.gridTreeView, "gridTreeView");
            this.gridTreeView.Name = "gridTreeView";
            this.gridTreeView.RowHeadersVisible = false;
            this.gridTreeView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.gridTreeView.RowTemplate.Height = 24;
            this.gridTreeView.RowTemplate.ReadOnly = true;
            this.gridTreeView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.ColumnHeaderSelect;
            this.gridTreeView.ShowEditingIcon = false;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.BtnApply_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // panelInfo
            // 
            this.panelInfo.BackColor = System.Drawing.SystemColors.Control;
            this.panelInfo.Controls.Add(this.txtExclamation);
            this.panelInfo.Controls.Add(this.picExclamation);
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.panelInfo.Name = "panelInfo";
            // 
            // txtExclamation
            // 
            this.txtExclamation.BackColor = System.Drawing.SystemColors.Control;
            this.txtExclamation.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtExclamation, "txtExclamation");
            this.txtExclamation.Name = "txtExclamation";
            // 
            // picExclamation
            // 
            resources.ApplyResources(this.picExclamation, "picExclamation");
            this.picExclamation.Name = "picExclamation";
            this.picExclamation.TabStop = false;
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.BtnHelp_Click);
            // 
            // lblAnalysis
            // 
            resources.ApplyResources(this.lblAnalysis, "lblAnalysis");
            this.lblAnalysis.Name = "lblAnalysis";
            // 
            // lblModel
            // 
            resources.ApplyResources(this.lblModel, "lblModel");
            this.lblModel.Name = "lblModel";
            // 
            // cboLoadCase
            // 
            this.cboLoadCase.AutoAdjustItemHeight = false;
            this.cboLoadCase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cboLoadCase, "cboLoadCase");
            this.cboLoadCase.Name = "cboLoadCase";
            this.cboLoadCase.SeparatorColor = System.Drawing.Color.Empty;
            this.cboLoadCase.SeparatorMargin = 0;
            this.cboLoadCase.SeparatorStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.cboLoadCase.SeparatorWidth = 0;
            this.cboLoadCase.ToolTipInfo = null;
            this.cboLoadCase.SelectedIndexChanged += new System.EventHandler(this.OnComboSelectedIndexChanged);
            // 
            // chLocalSystemSurfaces
            // 
            resources.ApplyResources(this.chLocalSystemSurfaces, "chLocalSystemSurfaces");
            this.chLocalSystemSurfaces.Cursor = System.Windows.Forms.Cursors.Default;
            this.chLocalSystemSurfaces.Name = "chLocalSystemSurfaces";
            this.chLocalSystemSurfaces.UseVisualStyleBackColor = true;
            this.chLocalSystemSurfaces.CheckedChanged += new System.EventHandler(this.chLocalSystemSurfaces_CheckedChanged);
            // 
            // chLocalSystemMembers
            // 
            resources.ApplyResources(this.chLocalSystemMembers, "chLocalSystemMembers");
            this.chLocalSystemMembers.Cursor = System.Windows.Forms.Cursors.Default;
            this.chLocalSystemMembers.Name = "chLocalSystemMembers";
            this.chLocalSystemMembers.UseVisualStyleBackColor = true;
            this.chLocalSystemMembers.CheckedChanged += new System.EventHandler(this.chLocalSystemMembers_CheckedChanged);
            // 
            // panelVerification
            // 
            this.panelVerification.AbsoluteWidth = false;
            this.panelVerification.BackColor = System.Drawing.SystemColors.Window;
            this.panelVerification.ColumnWidthLabel = 75F;
            this.panelVerification.ColumnWidthPicture = 25F;
            this.panelVerification.DefaultRowHeight = 50F;
            this.panelVerification.DefaultState = ResultsExplorer.Controls.VerificationTablePanel.VerificationState.Unknown;
            resources.ApplyResources(this.panelVerification, "panelVerification");
            this.panelVerification.Name = "panelVerification";
            // 
            // panelCover
            // 
            resources.ApplyResources(this.panelCover, "panelCover");
            this.panelCover.Name = "panelCover";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.panelCover);
            this.Controls.Add(this.panelVerification);
            this.Controls.Add(this.statusMain);
            this.Controls.Add(this.panelToolTipLabels);
            this.Controls.Add(this.panelGrid);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AvfSelectResultForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.statusMain.ResumeLayout(false);
            this.statusMain.PerformLayout();
            this.panelToolTipLabels.ResumeLayout(false);
            this.panelToolTipLabels.PerformLayout();
            this.panelGrid.ResumeLayout(false);
            this.panelGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridTreeView)).EndInit();
            this.panelInfo.ResumeLayout(false);
            this.panelInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picExclamation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Owns the toolTip, which was created with this container; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusMain;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.ToolStripProgressBar progressStatus;
        /// <summary>
        /// Its labels carry text loaded from the form's resources, which code reads for status
        /// messages, tooltips, hover lines and grid column headers.
        /// </summary>
        private System.Windows.Forms.Panel panelToolTipLabels;
        private System.Windows.Forms.Label lblProjectName;
        private System.Windows.Forms.Label lblProject;
        private System.Windows.Forms.Label lblGridLabelUnits;
        private System.Windows.Forms.Label lblGridLabelStyle;
        private System.Windows.Forms.Label lblGridLabelScale;
        private System.Windows.Forms.Label lblGridLabelResult;
        private System.Windows.Forms.Label lblGridLabelMin;
        private System.Windows.Forms.Label lblGridLabelMax;
        private System.Windows.Forms.Label lblTipLblStatusReady;
        private System.Windows.Forms.Label lblTipLblStatusCoherenceError;
        private System.Windows.Forms.Label lblTipChkSpanDirection;
        private System.Windows.Forms.Label lblTipCboModel;
        private System.Windows.Forms.Label lblTipCboLoadCase;
        private System.Windows.Forms.Label lblTipCboAnalysis;
        private System.Windows.Forms.Label lblTipBtnOk;
        private System.Windows.Forms.Label lblTipBtnNarrowMode;
        private System.Windows.Forms.Label lblTipBtnHelp;
        private System.Windows.Forms.Label lblTipBtnCancel;
        private System.Windows.Forms.Panel panelGrid;
        private ResultsExplorer.Controls.SeparatorComboBox cboModel;
        private System.Windows.Forms.CheckBox chkSpanDirection;
        private ResultsExplorer.Controls.SeparatorComboBox cboAnalysis;
        private System.Windows.Forms.Button btnNarrowMode;
        private ResultsExplorer.Controls.ResizableLabel lblLoadCase;
        private ResultsExplorer.GridTree.GridTreeView gridTreeView;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.TextBox txtExclamation;
        private System.Windows.Forms.PictureBox picExclamation;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Label lblAnalysis;
        private System.Windows.Forms.Label lblModel;
        private ResultsExplorer.Controls.SeparatorComboBox cboLoadCase;
        private System.Windows.Forms.ToolTip toolTip;
        /// <summary>
        /// Shares the grid panel's area; SetMainPanelsDimensions switches it to absolute column
        /// widths taken from the narrow width.
        /// </summary>
        private ResultsExplorer.Controls.VerificationTablePanel panelVerification;
        private System.Windows.Forms.Label lblDataIncoherent;
        private System.Windows.Forms.Label lblDataIncoherentFull_02;
        private System.Windows.Forms.Label lblDataIncoherentFull_01;
        private System.Windows.Forms.Label lblReady;
        private System.Windows.Forms.Label lblHooverAnalysisProfile;
        private System.Windows.Forms.Label lblHooverSelfWeight;
        /// <summary>
        /// Brought to the front and sized to the full client area. SetInteraction shows it to cover
        /// the controls while interaction is disabled.
        /// </summary>
        private ResultsExplorer.Controls.TransparentPanel panelCover;
        private System.Windows.Forms.CheckBox chkGlobalSystem;
        private System.Windows.Forms.CheckBox chkLocalSystem;
        private System.Windows.Forms.Button btnPackagesManager;
        private System.Windows.Forms.CheckBox chLocalSystemMembers;
        private System.Windows.Forms.CheckBox chLocalSystemSurfaces;
        #endregion

        #region Last dimensions

        /// <summary>
        /// A snapshot of one form's layout that the next instance restores: mode, screen position,
        /// outer size and per-column grid widths.
        /// </summary>
        private class DimensionsData
        {
            public bool NarrowMode { get; set; }

            public Point Location { get; set; }

            public Size Size { get; set; }

            public List<int> ColumnWidth { get; set; }
        }

        /// <summary>
        /// Static, so one snapshot is shared by every instance in the process. The lock orders
        /// writes in WriteLastDimensions against reads in ReadLastDimensions.
        /// </summary>
        private static DimensionsData lastDimensions = null;
        private static object syncLastDimensions = new object();

        private void WriteLastDimensions()
        {
            // A new object is built for each write instead of changing the shared one, so a reader
            // holding the old reference never sees a half-updated snapshot.
            DimensionsData dimensions = new DimensionsData();

            dimensions.NarrowMode = narrowMode;
            dimensions.Location = Location;
            dimensions.Size = Size;
            // Column widths are stored by index, matching the EGridColumnLabel order in which the
            // columns were added.
            dimensions.ColumnWidth = new List<int>(gridTreeView.Columns.Count);
            foreach (DataGridViewColumn column in gridTreeView.Columns)
            {
                dimensions.ColumnWidth.Add(column.Width);
            }

            lock (syncLastDimensions)
            {
                lastDimensions = dimensions;
            }
        }

        private DimensionsData ReadLastDimensions()
        {
            lock (syncLastDimensions)
            {
                return lastDimensions;
            }
        }

        /// <summary>
        /// Narrow mode is applied first because SetNarrowMode changes MaximumSize. If a saved wide
        /// Size were assigned while the narrow maximum still held, it would be clamped to the
        /// narrow width.
        /// </summary>
        private void SetDimensions(DimensionsData dimensions)
        {
            if (dimensions == null)
            {
                return;
            }

            SetNarrowMode(dimensions.NarrowMode);
            Location = dimensions.Location;
            Size = dimensions.Size;
            SetGridColumnsWidths(dimensions.ColumnWidth);
        }

        #endregion

        #region Dimensions

        /// <summary>
        /// Derives the layout limits that later code depends on. Example: an outer width of 946
        /// with a client width of 930 gives a frame of 8. A first column of 258 plus a 17-pixel
        /// scroll bar plus 20 gives a narrow client width of 295, or 298 when the grid border is
        /// FixedSingle.
        /// </summary>
        private void SetExtremes()
        {
            // The out argument is the field itself. CalculateButtonsSize reads its starting value
            // of 258 before overwriting it with the larger of that value and the button-derived
            // width.
            CalculateButtonsSize(out minimumGridNodeColumnWidth);
            clientFrameThickness = (Size.Width - ClientSize.Width) / 2;
            clientWidthNotNarrow = DefaultClientSize.Width;
            clientWidthNarrow = minimumGridNodeColumnWidth + SystemInformation.VerticalScrollBarWidth + 20;
            switch (gridTreeView.BorderStyle)
            {
                case BorderStyle.FixedSingle:
                    clientWidthNarrow += 3;
                    break;
                case BorderStyle.Fixed3D:
                    clientWidthNarrow += 5;
                    break;
            }

            // The minimum outer size adds the frame on both sides to the narrow client width and
            // to the default client height of 650.
            MinimumSize = new Size(clientWidthNarrow + 2 * clientFrameThickness, DefaultClientSize.Height + 2 * clientFrameThickness);

            // Measured on the screen that holds the form. The working area caps both the wide
            // width and the height.
            Rectangle workingArea = Screen.FromControl(this).WorkingArea;
            clientMaxWidthNotNarrow = workingArea.Size.Width;
            clientMaxHeight = workingArea.Size.Height;
        }

        /// <summary>
        /// In narrow mode the maximum width equals the narrow outer width, so the user can only
        /// resize vertically. Wide mode allows the full working-area width.
        /// </summary>
        private void SetDefaultSize()
        {
            if (narrowMode)
            {
                MaximumSize =
                    new Size(clientWidthNarrow + 2 * clientFrameThickness, clientMaxHeight);
                ClientSize = new Size(clientWidthNarrow, DefaultClientSize.Height);
            }
            else
            {
                MaximumSize = new Size(clientMaxWidthNotNarrow, clientMaxHeight);
                ClientSize = DefaultClientSize;
            }
        }

        private void SetDefaultLocation()
        {
            if (narrowMode)
            {
                // In narrow mode the form sits at screen point (10, 30); in wide mode it is
                // centred instead.
                Location = DefaultClientLocation;
            }
            else
            {
                CenterToScreen();
            }
        }

        private void SetDefaultDimensions()
        {
            SetDefaultSize();
            SetDefaultLocation();
        }

        #endregion

        #region Grid
        /// <summary>
        /// Shows up to two decimals with no trailing zeros: 3.14159 becomes "3.14" and 2.0 becomes
        /// "2".
        /// </summary>
        private const string FormatMaxMin = "{0:0.##}";
        /// <summary>
        /// Cells and columns are looked up by Columns[(int)label] and Cells[(int)label].
        /// GetGridColumnsNames and GridAddItem add entries in this same order, so these values
        /// serve as column indexes and must stay in step with both.
        /// </summary>
        enum EGridColumnLabel
        {
            Result,
            Style,
            Unit,
            Scale,
            Max,
            Min
        };

        /// <summary>
        /// Callback types supplied by the host. The coherency checks return false to flag results
        /// that no longer match the model or analysis.
        /// </summary>
        public delegate bool ModelCoherencyCheckHandler(string idModel);
        public delegate bool AnalysisCoherencyCheckHandler(Guid idAnalysis);
        public delegate void LoadCaseChangeHandler(string idModel, Guid idAnalysis, ElementId idLoadCase);
        public delegate void AnalysisChangeHandler(string idModel, Guid idAnalysis);
        public delegate DialogDataSet DataSetProvideHandler();

        /// <summary>
        /// Must be set before any Show call. Until then DataProject and DataView read as null and
        /// IsDialogDataValid decides whether anything happens.
        /// </summary>
        public DataSetProvideHandler DataSetProvider = null;
        public EventHandler<EventArgs> ApplyClicked = null;
        public EventHandler<EventArgs> HelpClicked = null;
        public EventHandler<EventArgs> ResultsManagerClicked = null;
        /// <summary>
        /// When this is null, or it throws, the model counts as coherent and no error appears.
        /// </summary>
        public ModelCoherencyCheckHandler CheckModelCoherency = null;
        public AnalysisCoherencyCheckHandler CheckAnalysisCoherency = null;
        /// <summary>
        /// Receives the model and the newly picked analysis. The form itself does not change
        /// DataView.SelectedAnalysisId, so the host must update it and call ShowAnalysis.
        /// </summary>
        public AnalysisChangeHandler ChangeAnalysis = null;
        /// <summary>
        /// Called with load case id -1 when the selected analysis has no load cases.
        /// </summary>
        public LoadCaseChangeHandler ChangeLoadCase = null;

        private const int ControlMargin = 10;
        private const int ControlSpacing = 3;
        /// <summary>
        /// The wide-mode client size, and the client height used in both modes.
        /// </summary>
        private readonly Size DefaultClientSize = new Size(930, 650);
        private readonly Point DefaultClientLocation = new Point(ControlMargin, 30);
        /// <summary>
        /// 258 is the starting floor; CalculateButtonsSize raises it when the bottom buttons need
        /// more width.
        /// </summary>
        private int minimumGridNodeColumnWidth = 258;
        private int clientWidthNarrow;
        /// <summary>
        /// Remembers the last wide client width. OnSizeChanged updates it only in wide mode, so
        /// switching back from narrow restores it.
        /// </summary>
        private int clientWidthNotNarrow;
        private int clientMaxWidthNotNarrow;
        private int clientMaxHeight;
        private int clientFrameThickness;
        private bool narrowMode;
        private Dictionary<EGridColumnLabel, string> GridColumnNames
        {
            get;
            set;
        }

        /// <summary>
        /// Maps measure id to unit name to multiplier for the selected analysis. GridSetUnits
        /// rebuilds it on every GridShow, and unit changes read their multiplier from it.
        /// </summary>
        private Dictionary<int, Dictionary<string, double>> GridUnits
        {
            get;
            set;
        }

        /// <summary>
        /// Created on first use in GetGridSelectedResultCallbackList and then shared by every
        /// progress callback.
        /// </summary>
        private DialogRemoteCallback RemoteCallback
        {
            get;
            set;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Some actions during dialog construction will be called this handler before this.Created=true.
            if (!this.Created)
            {
                return;
            }

            if (!narrowMode)
            {
                clientWidthNotNarrow = ClientSize.Width;
            }

            // Order matters. Buttons are placed from the status strip. The checkbox stack and the
            // grid height are both measured from btnOk. The info panel depends on the combo
            // positions.
            SetMainPanelsDimensions();
            SetButtonsDimensions();
            SetCheckBoxDimensions();
            SetGridDimensions();
            SetInfoPanelDimensions();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs before base.OnClosed raises Closed, so handlers of that event find the snapshot
            // already stored.
            WriteLastDimensions();
            base.OnClosed(e);
        }

        private void OnComboSelectedIndexChanged(object sender, EventArgs e)
        {
            // Set false during construction and through SetHandleEvents, so filling the combos
            // from code does not trigger selection callbacks.
            if (!IsEventHandlerEnabled)
            {
                return;
            }

            ComboBox combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }

            if (combo == cboAnalysis)
            {
                // During a start dialog the change runs at once on the UI thread. Otherwise it is
                // queued on the external event and the callbacks fire only when that event
                // executes.
                if (ResultsExplorerClass.Instance.isStartDialog) ChangeAnalysisSelection();
                else
                    ResultsExplorerClass.Instance.ResultsBuilderExternalEvent.Execute(() => ChangeAnalysisSelection());
            }
            else if (combo == cboModel)
            {
                if (ResultsExplorerClass.Instance.isStartDialog) ChangeModelSelection();
                else
                    ResultsExplorerClass.Instance.ResultsBuilderExternalEvent.Execute(() => ChangeModelSelection());
            }
            else if (combo == cboLoadCase)
            {
                if (ResultsExplorerClass.Instance.isStartDialog) ChangeLoadCaseSelection();
                else
                    ResultsExplorerClass.Instance.ResultsBuilderExternalEvent.Execute(() => ChangeLoadCaseSelection());
            }
        }

        // The grid can be initialized only once.
        private void InitializeGrid()
        {
            // A fixed 8-point sans-serif font, independent of the form's own font.
            gridTreeView.Font = new Font(FontFamily.GenericSansSerif, 8);
            // These are set on the painter type, so they apply to every grid that draws progress
            // with it, not just this one.
            GridTreeProgressPainter.UseSingleColor = true;
            GridTreeProgressPainter.SingleColor = Color.SkyBlue;
            SetGridDimensions();
            // The grid is hidden while columns are added; showing it again also applies the
            // narrow-mode column visibility.
            SetGridVisible(false);
            InitializeGridColumns();
            SetGridVisible(true);
        }

        private void SetGridDimensions()
        {
            int gridPosY = GetGridPosY();
            // Leaves a 10-pixel margin on each side. Its height runs from below the load case row
            // to a margin above the checkbox stack.
            int gridWidth = ClientSize.Width - 20;
            int gridHeight = GetCheckBoxPosY() - gridPosY - ControlMargin;
            gridTreeView.Location = new Point(ControlMargin, gridPosY);
            gridTreeView.Size = new Size(gridWidth, gridHeight);
        }

        private int GetGridPosY()
        {
            // Takes whichever bottom is lower, the load case combo's or its label's, since the
            // label can be taller. Then it adds the margin.
            return Math.Max(cboLoadCase.Location.Y + cboLoadCase.Height, lblLoadCase.Location.Y + lblLoadCase.Height) + ControlMargin;
        }

        private void SetGridVisible(bool isVisible)
        {
            if (isVisible)
            {
                SetGridColumnsVisibility();
            }

            gridTreeView.Visible = isVisible;
        }

        private void InitializeButtonRight()
        {
            // Both upper combos get the same width, so this x is also the model combo's right edge
            // plus spacing. y is the model row, so the button sits beside the model combo.
            int x = cboAnalysis.Location.X + cboAnalysis.Width + ControlSpacing;
            btnPackagesManager.Location = new System.Drawing.Point(x, ControlMargin);
            btnPackagesManager.Image = Resources.ResultsManager_32;
        }

        private void InitializeButtons()
        {
            SetButtonNarrowText();
            SetButtonsDimensions();
            // Shows and enables all four bottom buttons.
            SetButtonState(true, true);
        }

        private void SetButtonsDimensions()
        {
            int buttonsPosY = GetButtonsPosY();
            // Buttons are laid out right to left in the order narrow, help, cancel, OK. Example
            // with client width 298 and widths 25/75/75/75: x starts at 291, then the buttons land
            // at 263, 185, 107 and 29. The narrow button's right edge is 288, which is the width
            // minus the margin.
            int x = ClientRectangle.Left + ClientSize.Width - ControlMargin + ControlSpacing;
            List<Button> buttons = new List<Button>();
            buttons.Add(btnNarrowMode);
            buttons.Add(btnHelp);
            buttons.Add(btnCancel);
            buttons.Add(btnOk);
            foreach (Button button in buttons)
            {
                x -= button.Width + ControlSpacing;
                button.Location = new Point(x, buttonsPosY);
            }
        }

        private int GetButtonsPosY()
        {
            // The button row sits 3 pixels above the status strip.
            return statusMain.Location.Y - ControlSpacing - btnOk.Height;
        }

        private void SetButtonState(bool isVisible, bool isEnabled)
        {
            SetButtonState(btnOk, isVisible, isEnabled);
            SetButtonState(btnCancel, isVisible, isEnabled);
            SetButtonState(btnHelp, isVisible, isEnabled);
            SetButtonState(btnNarrowMode, isVisible, isEnabled);
        }

        private void SetButtonState(Button button, bool isVisible, bool isEnabled)
        {
            if (button == null)
            {
                return;
            }

            button.Visible = isVisible;
            button.Enabled = isEnabled;
        }

        // Border and border style are not taken into account, only buttons.
        private void CalculateButtonsSize(out int minimumColumnWidth)
        {
            // All four buttons take the tallest height. OK, Cancel and Help share the widest of
            // their widths, while the narrow button keeps its own width. AutoSize is turned off so
            // these sizes stick. Example: widths 75 and 25 give 3*(75+3)+25 = 259, and minus a
            // 17-pixel scroll bar that is 242, so the floor of 258 remains.
            int maxHeight = Math.Max(Math.Max(btnOk.Height, btnCancel.Height), Math.Max(btnHelp.Height, btnNarrowMode.Height));
            int maxWidth = Math.Max(Math.Max(btnOk.Width, btnCancel.Width), btnHelp.Width);
            SetButtonSize(btnNarrowMode, false, new Size(btnNarrowMode.Width, maxHeight));
            SetButtonSize(btnOk, false, new Size(maxWidth, maxHeight));
            SetButtonSize(btnCancel, false, new Size(maxWidth, maxHeight));
            SetButtonSize(btnHelp, false, new Size(maxWidth, maxHeight));
            int buttonsWidthSum = 3 * (maxWidth + ControlSpacing) + btnNarrowMode.Width;
            minimumColumnWidth = Math.Max(minimumGridNodeColumnWidth, buttonsWidthSum - SystemInformation.VerticalScrollBarWidth);
        }

        private void SetButtonSize(Button button, bool autosize, System.Drawing.Size size)
        {
            if (button == null)
            {
                return;
            }

            button.AutoSize = autosize;
            button.Size = size;
        }

        private void InitializeComboBoxes()
        {
            // Combos start after the widest of the three labels. For example, a 60-pixel label
            // gives comboX = 73.
            int comboX = Math.Max(Math.Max(lblAnalysis.Size.Width, lblLoadCase.Size.Width), lblModel.Size.Width);
            comboX += ControlMargin + ControlSpacing;

            int labelX = ClientRectangle.Left + ControlMargin;
            // The width comes from the narrow client width, so the combos fit in both modes.
            // Example: 298 - 10 - 73 = 215. The model and analysis combos are then shortened by
            // the manager button's width plus spacing, leaving room for that button, while every
            // drop-down keeps the full 215.
            int comboWidth = clientWidthNarrow - ControlMargin - comboX;
            int widthDropDown = comboWidth;

            int comboY = ControlMargin;

            
            SetComboBoxDimensions(cboModel, new Size(comboWidth-(btnPackagesManager.Width+ControlSpacing), cboModel.Size.Height), new Point(comboX, comboY), widthDropDown);
            lblModel.Location = new Point(labelX, comboY + ControlSpacing);
            comboY += cboModel.Size.Height + ControlSpacing;

            SetComboBoxDimensions(cboAnalysis, new Size(comboWidth - (btnPackagesManager.Width + ControlSpacing), cboAnalysis.Size.Height), new Point(comboX, comboY), widthDropDown);
            lblAnalysis.Location = new Point(labelX, comboY + ControlSpacing);
            comboY += cboAnalysis.Size.Height + ControlSpacing; 

            SetComboBoxDimensions(cboLoadCase, new Size(comboWidth, cboLoadCase.Size.Height), new Point(comboX, comboY), widthDropDown);
            lblLoadCase.Location = new Point(labelX, comboY + ControlSpacing);

            // A load case label taller than the analysis label is centred on its combo. Example:
            // label 30 and combo 21 give y = comboY - (int)4.5, which is 4 pixels higher.
            if (lblLoadCase.Height > lblAnalysis.Height)
            {
                lblLoadCase.Location = new Point(labelX, cboLoadCase.Location.Y - (int)(0.5 * (lblLoadCase.Height - cboLoadCase.Height)));
            }

            // Initialization must be invoked only after SeparatorComboBox.Size is set.
            cboLoadCase.InitSeparatorMode();
        }

        /// <summary>
        /// A null combo is ignored. Otherwise the drop-down width is set apart from the box width,
        /// so the list can be wider than the shortened combo.
        /// </summary>
        private void SetComboBoxDimensions(ComboBox combo, Size size, Point location, int widthDropDown)
        {
            if (combo == null)
            {
                return;
            }

            combo.Size = size;
            combo.Location = location;
            combo.DropDownWidth = widthDropDown;
        }

        private void InitializeMainPanels()
        {
            // The three panels overlap at the origin with the cover on top. All start hidden, and
            // callers choose which to show.
            panelGrid.Location = new System.Drawing.Point(0, 0);
            panelVerification.Location = new System.Drawing.Point(0, 0);
            panelCover.Location = new Point(0, 0);
            panelCover.BringToFront();
            SetMainPanelsDimensions();
            panelGrid.Visible = false;
            panelVerification.Visible = false;
            panelCover.Visible = false;
        }

        private void SetMainPanelsDimensions()
        {
            // The panel height stops at the top of the status strip, keeping the strip uncovered.
            panelGrid.Size = new Size(ClientRectangle.Width, statusMain.Location.Y);
            panelVerification.Size = panelGrid.Size;
            panelVerification.AbsoluteWidth = true;
            // The split is 70/30 of the narrow width minus padding, whatever the current width.
            // Example: 298 with no padding gives 208.6 and 89.4.
            float columnWidth = clientWidthNarrow - panelVerification.Padding.Left - panelVerification.Padding.Right;
            panelVerification.ColumnWidthLabel = 0.7f * columnWidth;
            panelVerification.ColumnWidthPicture = 0.3f * columnWidth;
            panelCover.Size = new Size(ClientRectangle.Width, ClientRectangle.Height);
        }

        private void InitializeInfoPanel()
        {
            // The info panel starts hidden and is shown only by an incoherent status in wide mode.
            SetInfoPanel(false, true);
            SetInfoPanelDimensions();
        }

        private void SetInfoPanelDimensions()
        {
            int x = cboModel.Location.X + cboModel.Size.Width + ControlMargin;
            int y = cboModel.Location.Y;
            // The panel starts right of the manager button. It reaches down to the bottom of the
            // load case combo and across to the right margin.
            int cx = x + btnPackagesManager.Width + ControlMargin;

            panelInfo.Location = new Point(cx, y);
            panelInfo.Size = new Size(ClientRectangle.Right - cx - ControlMargin, cboLoadCase.Location.Y + cboLoadCase.Size.Height - y);

            txtExclamation.Location = new Point(picExclamation.Location.X + picExclamation.Size.Width + ControlMargin, picExclamation.Location.Y);
            txtExclamation.Size = new Size(panelInfo.Size.Width - picExclamation.Size.Width - ControlMargin - ControlSpacing, panelInfo.Size.Height - picExclamation.Location.Y);
        }

        private void InitializeCheckBox()
        {
            SetCheckBoxDimensions();
        }

        private void SetCheckBoxDimensions()
        {
            // Stacks the members, surfaces and global boxes downward from GetCheckBoxPosY.
            // chkLocalSystem and chkSpanDirection are not moved here.
            chLocalSystemMembers.Location = new Point(ControlMargin, GetCheckBoxPosY());
            chLocalSystemSurfaces.Location = new Point(ControlMargin, GetCheckBoxPosY() + chLocalSystemMembers.Height + ControlSpacing);
            chkGlobalSystem.Location = new Point(ControlMargin, chLocalSystemSurfaces.Location.Y + chLocalSystemSurfaces.Height + ControlSpacing);
        }

        private int GetCheckBoxPosY()
        {
            // The top of the stack is chosen so the three boxes, with 3-pixel gaps, end 3 pixels
            // above OK. Example: OK at y 580 and box heights of 17 give 520, so the boxes sit at
            // 520, 540 and 560, and the last one ends at 577.
            return btnOk.Location.Y - ControlSpacing - chLocalSystemMembers.Height - ControlSpacing - chLocalSystemSurfaces.Height - ControlSpacing - chkGlobalSystem.Height;
        }

        private void SetNarrowMode(bool isNarrow)
        {
            // Returns early on no change, so the constructor and SetDimensions can call this
            // freely.
            if (narrowMode == isNarrow)
            {
                return;
            }

            narrowMode = isNarrow;
            SetButtonNarrowText();
            SetSizeOnNarrowModeChange();
            SetGridColumnsVisibility();

            // The status is refreshed because SetInfoPanel shows the incoherence panel only in
            // wide mode.
            SetStatus();
            SetStatusAnalysis();
        }

        private void SetSizeOnNarrowModeChange()
        {
            // MaximumSize is set before ClientSize so that widening from narrow is not clamped by
            // the old narrow maximum. The height is kept.
            int width = narrowMode ? clientWidthNarrow + 2 * clientFrameThickness : clientMaxWidthNotNarrow;
            MaximumSize = new Size(width, MaximumSize.Height);
            // Wide mode goes back to clientWidthNotNarrow, the width last used in wide mode.
            width = narrowMode ? clientWidthNarrow : clientWidthNotNarrow;
            ClientSize = new Size(width, ClientSize.Height);
        }

        private void SetButtonNarrowText()
        {
            btnNarrowMode.Text = narrowMode ? ">" : "<";
        }

        /// <summary>
        /// Each column's width also becomes its minimum, so the user cannot drag a column narrower
        /// than its starting size. Result gets the computed first-column width, Style 200, Scale 68
        /// and the rest 100.
        /// </summary>
        private void InitializeGridColumns()
        {
            GridColumnNames = GetGridColumnsNames();

            foreach (EGridColumnLabel columnKey in GridColumnNames.Keys)
            {
                GridTreeColumn column = new GridTreeColumn();
                if (columnKey == EGridColumnLabel.Result)
                {
                    column.MinimumWidth = column.Width = minimumGridNodeColumnWidth;
                }
                else if (columnKey == EGridColumnLabel.Style)
                {
                    column.MinimumWidth = column.Width = 200;
                }
                else if (columnKey == EGridColumnLabel.Scale)
                {
                    column.MinimumWidth = column.Width = 68;
                }
                else
                {
                    column.MinimumWidth = column.Width = 100;
                }
                
                column.Name = GridColumnNames[columnKey];
                gridTreeView.Columns.Add(column);
            }
        }

        private void GridShow()
        {
            if (!IsDialogDataValid())
            {
                return;
            }

            // Both the tree's children and the flat row list are cleared, so no rows from the
            // previous selection remain.
            gridTreeView.Root.Children.Clear();
            gridTreeView.Rows.Clear();

            // Units are loaded before rows are built because the unit combos and multipliers read
            // GridUnits.
            GridSetUnits();
            foreach (DialogGridTreeResult item in DataView.Result)
            {
                GridAddItem(item, gridTreeView.Root);
            }

            // True is passed when there are no results at all.
            gridTreeView.UpdateLayout(DataView.Result.Count == 0);
            // After the rebuild, three boxes are set from the view data; setting them can fire
            // their CheckedChanged handlers, which write the same values back.
            chkGlobalSystem.Checked = DataView.GlobalSystem.IsChecked;
            chLocalSystemMembers.Checked = DataView.LocalSystem.IsChecked;
            chLocalSystemSurfaces.Checked = DataView.SpanDirection.IsChecked;
        }

        private void GridAddItem(DialogGridTreeResult item, GridTreeRow parent)
        {
            // An unavailable item is skipped together with its whole subtree.
            if (!item.IsAvailable)
            {
                return;
            }

            GridTreeRow row = GridCreateGridTreeRow(item);
            parent.Children.Add(row);

            GridTreeNode node = GridCreateGridTreeNodeResult(row, item);
            row.Cells.Add(node);
            node.ReadOnly = true;

            // Physical results get all six cells in column order. Style and unit are editable,
            // while scale and the extremes are read-only cells.
            if (item.IsPhysical)
            {
                GridTreeComboBox comboBox = GridCreateGridTreeStyleCombo(row, item);
                row.Cells.Add(comboBox);
                comboBox.ReadOnly = false;

                comboBox = GridCreateGridTreeUnitCombo(row, item);
                row.Cells.Add(comboBox);
                comboBox.ReadOnly = false;

                GridTreeNumericUpDown numeric = GridCreateGridTreeScaleNumeric(row, item);
                row.Cells.Add(numeric);
                numeric.ReadOnly = true;

                GridTreeTextBoxCell cell = GridCreateGridTreeExtremeTextBox(row, item, EGridColumnLabel.Max);
                row.Cells.Add(cell);
                cell.ReadOnly = true;

                cell = GridCreateGridTreeExtremeTextBox(row, item, EGridColumnLabel.Min);
                row.Cells.Add(cell);
                cell.ReadOnly = true;
            }
            else
            {
                // Non-physical rows keep the Result node and fill each remaining column with an
                // empty read-only cell, so every row has one cell per column.
                for (int i = 1; i < GridColumnNames.Count; i += 1)
                {
                    GridTreeTextBoxCell cell = GridTreeTextBoxCell.Empty();
                    row.Cells.Add(cell);
                    cell.ReadOnly = true;
                    cell.NoSelectionHighlight = false;
                }
            }

            // The row is added before its children are recursed, so each parent comes before its
            // descendants in the grid.
            gridTreeView.Add(row);

            if (item.IsParent)
            {
                foreach (DialogGridTreeResult child in item.Children)
                {
                    GridAddItem(child, row);
                }
            }
        }

        private GridTreeTextBoxCell GridCreateGridTreeExtremeTextBox(GridTreeRow row, DialogGridTreeResult result, EGridColumnLabel label)
        {
            GridTreeTextBoxCell cell = new GridTreeTextBoxCell(row, gridTreeView.Columns[(int)label] as GridTree.GridTreeColumn);
            cell.Style.ForeColor = SystemColors.GrayText;
            // The displayed extreme is the raw value times the unit multiplier. Example: a max of
            // 2500 with multiplier 0.001 shows "2.5".
            GridSetMinMaxValue(cell, result.UnitMultiplier * (label == EGridColumnLabel.Max ? result.MaxValue : result.MinValue));

            cell.NoSelectionHighlight = false;

            return cell;
        }

        private GridTreeNumericUpDown GridCreateGridTreeScaleNumeric(GridTreeRow row, DialogGridTreeResult result)
        {
            GridTreeNumericUpDown numeric = new GridTreeNumericUpDown(row, gridTreeView.Columns[(int)EGridColumnLabel.Scale] as GridTree.GridTreeColumn);
            // Only a positive scale factor makes the cell active, with a range of 0.01 to 100000
            // and a base step of 0.01, shown as a percentage. A zero or negative factor leaves it
            // inactive and greyed.
            if (0 < result.ScaleFactor)
            {
                numeric.Minimum = 0.01;
                numeric.Maximum = 100000;
                numeric.Step = 0.01;
                numeric.AddStepUpChange(0.1, 0.1);
                numeric.AddStepUpChange(10, 1);
                numeric.AddStepUpChange(100, 10);
                numeric.AddStepUpChange(1000, 100);
                numeric.SetValue(result.ScaleFactor);
                numeric.ViewPercent = true;
            }
            else
            {
                numeric.Style.BackColor = SystemColors.Control;
                numeric.IsActive = false;
            }

            // The handler is attached in both cases, but GridTreeScaleNumeric_OnValueChanged
            // ignores inactive cells.
            numeric.OnValueChanged += GridTreeScaleNumeric_OnValueChanged;

            return numeric;
        }

        private void GridTreeScaleNumeric_OnValueChanged(IGridTreeNodeObject node, GridTreeNumericUpDown numUpDown)
        {
            DialogGridTreeResult result = node as DialogGridTreeResult;
            if (result == null || numUpDown == null || !result.IsPhysical)
            {
                return;
            }

            // Writes back only from active cells. A conversion or setter failure is swallowed,
            // leaving the previous ScaleFactor in place.
            if (numUpDown.IsActive)
            {
                try
                {
                    result.ScaleFactor = (double)numUpDown.Value;
                }
                catch (Exception)
                { }
            }
        }

        private GridTreeComboBox GridCreateGridTreeUnitCombo(GridTreeRow row, DialogGridTreeResult result)
        {
            GridTreeComboBox combo = new GridTreeComboBox(row, gridTreeView.Columns[(int)EGridColumnLabel.Unit] as GridTree.GridTreeColumn);
            // The list comes from GridUnits for the result's measure, or just the current unit
            // when that measure is missing.
            combo.Items.AddRange(GridGetUnits(result.IdMeasure, result.Unit));
            combo.Value = result.Unit;
            combo.OnValueChanged += GridTreeUnitCombo_OnValueChanged;

            return combo;
        }

        private GridTreeComboBox GridCreateGridTreeStyleCombo(GridTreeRow row, DialogGridTreeResult result)
        {
            GridTreeComboBox combo = new GridTreeComboBox(row, gridTreeView.Columns[(int)EGridColumnLabel.Style] as GridTree.GridTreeColumn);
            combo.Items.AddRange(GridGetStyles(result.IdVisualization, result.Style));
            combo.Value = result.Style;
            combo.OnValueChanged += GridTreeStyleCombo_OnValueChanged;

            return combo;
        }

        private void GridTreeStyleCombo_OnValueChanged(IGridTreeNodeObject node, GridTreeComboBox combo)
        {
            DialogGridTreeResult result = node as DialogGridTreeResult;
            if (result == null || combo == null)
            {
                return;
            }

            // The chosen name is stored on the result object; nothing in the grid changes.
            result.Style = combo.Value.ToString();
        }

        private void GridTreeUnitCombo_OnValueChanged(IGridTreeNodeObject node, GridTreeComboBox combo)
        {
            DialogGridTreeResult result = node as DialogGridTreeResult;
            if (result == null || combo == null)
            {
                return;
            }

            result.Unit = combo.Value.ToString();
            // The multiplier is looked up by the measure id and the new unit name, so both must
            // exist in GridUnits.
            result.UnitMultiplier = GridUnits[result.IdMeasure][result.Unit];

            GridTreeRow row = combo.GetOwner();
            if (row == null)
            {
                return;
            }

            // Max and Min are redrawn in the combo's own row with the new multiplier, using the
            // enum values as cell indexes.
            Dictionary<int, double> valuesForColumn = new Dictionary<int, double>()
            {
                { (int)EGridColumnLabel.Max, result.MaxValue },
                { (int)EGridColumnLabel.Min, result.MinValue }
            };

            foreach (int column in valuesForColumn.Keys)
            {
                DataGridViewTextBoxCell cell = gridTreeView.Rows[combo.RowIndex].Cells[column] as DataGridViewTextBoxCell;
                if (cell != null)
                {
                    GridSetMinMaxValue(cell, result.UnitMultiplier * valuesForColumn[column]);
                }
            }
        }

        private void GridSetMinMaxValue(DataGridViewTextBoxCell cell, double value)
        {
            if (cell == null)
                return;

            // An infinite extreme is shown as "N/A" instead of a number.
            if (Double.IsInfinity(value))
            {
                value = 0;
                cell.Value = string.Format("{0}", "N/A");
            }
            else
                cell.Value = string.Format(FormatMaxMin, value);
        }

        private string[] GridGetStyles(int idVisualization, string styleName)
        {
            List<string> styles = null;
            // A missing or empty style list gives just the current style. When the list exists,
            // the current style is appended to the stored project list itself, so it stays there
            // for later rows.
            if (DataProject.DataStyle.TryGetValue(idVisualization, out styles) && styles.Count > 0)
            {
                if (!styles.Contains(styleName))
                {
                    styles.Add(styleName);
                }

                return styles.ToArray();
            }
            else
            {
                return new string[1] { styleName };
            }
        }

        private string[] GridGetUnits(int idMeasure, string unit)
        {
            // Unlike GridGetStyles, the current unit is not added when it is absent from the
            // measure's units.
            if (GridUnits.ContainsKey(idMeasure))
            {
                return GridUnits[idMeasure].Keys.ToArray();
            }
            else
            {
                return new string[1] { unit };
            }
        }

        private GridTreeRow GridCreateGridTreeRow(DialogGridTreeResult result)
        {
            GridTreeRow row = new GridTreeRow(result);
            // An excluding parent marks itself as its own excluding root.
            // GridCreateGridTreeNodeResult tells that root apart from its members by comparing
            // ExcludingRoot with the row.
            if (result.IsExcludingParent)
            {
                row.IsExcluding = true;
                row.ExcludingRoot = row;
            }

            return row;
        }

        public void SetMinMaxValueForCell(int idPhysical)
        {
            // Searches the top-level rows. A row with children is searched only at the grandchild
            // level, while a row without children is checked itself. Updates the first physical
            // match with this IdPhysical and stops there.
            for (int i = 0; i < gridTreeView.Rows.Count; ++i)
            {
                if (gridTreeView.Rows[i] is GridTree.GridTreeRow)
                {
                    GridTree.GridTreeRow row = gridTreeView.Rows[i] as GridTree.GridTreeRow;
                    if (row.Children.Count > 0)
                    {
                        for (int j = 0; j < row.Children.Count; ++j)
                        {
                            GridTree.GridTreeRow row1 = row.Children[j];
                            for (int k = 0; k < row1.Children.Count; ++k)
                            {
                                DialogGridTreeResult resalt = row1.Children[k].MyNodeObject as DialogGridTreeResult;
                                if (resalt.IsPhysical)
                                {
                                    if (resalt.IdPhysical == idPhysical)
                                    {
                                        DataGridViewTextBoxCell cellMax = row1.Children[k].Cells[(int)EGridColumnLabel.Max] as DataGridViewTextBoxCell;
                                        GridSetMinMaxValue(cellMax, resalt.UnitMultiplier * resalt.MaxValue);
                                        cellMax = row1.Children[k].Cells[(int)EGridColumnLabel.Min] as DataGridViewTextBoxCell;
                                        GridSetMinMaxValue(cellMax, resalt.UnitMultiplier * resalt.MinValue);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        DialogGridTreeResult resalt = row.MyNodeObject as DialogGridTreeResult;
                        if (resalt.IsPhysical)
                        {
                            if (resalt.IdPhysical == idPhysical)
                            {
                                DataGridViewTextBoxCell cellMax = row.Cells[(int)EGridColumnLabel.Max] as DataGridViewTextBoxCell;
                                GridSetMinMaxValue(cellMax, resalt.UnitMultiplier * resalt.MaxValue);
                                cellMax = row.Cells[(int)EGridColumnLabel.Min] as DataGridViewTextBoxCell;
                                GridSetMinMaxValue(cellMax, resalt.UnitMultiplier * resalt.MinValue);
                                return;
                            }
                        }
                    }
                }
            }
        }

        private GridTreeNode GridCreateGridTreeNodeResult(GridTreeRow row, DialogGridTreeResult result)
        {
            if (row == null || result == null)
            {
                return null;
            }

            GridTreeNode node = new GridTreeNode(row, gridTreeView.Columns[(int)EGridColumnLabel.Result] as GridTree.GridTreeColumn);

            node.Value = result.Text;
            // Only a checked result sets the node's state, leaving a new node's default otherwise.
            if (result.IsChecked)
            {
                node.Checked = GridTreeNode.ECheckState.Checked;
            }
            // Drops this row out of the exclusion rules, so it keeps a plain checkbox.
            if (result.IsIgnoringExcludingRules)
            {
                row.IsExcluding = false;
            }

            node.ControlMode = GridTreeNode.EControlMode.CheckBox;
            // Inside an excluding group, parents below the root get no control and leaves become
            // radio buttons. Only the first checked leaf stays checked: if leaves A and B both
            // arrive checked, A is recorded as ExcludingSelected and B is unchecked in both the
            // node and the result data.
            if (row.IsExcluding && row.ExcludingRoot != row)
            {
                if (result.IsParent)
                {
                    node.ControlMode = GridTreeNode.EControlMode.None;
                }
                else
                {
                    node.ControlMode = GridTreeNode.EControlMode.RadioButton;
                    if (node.Checked == GridTreeNode.ECheckState.Checked)
                    {
                        if (row.ExcludingRoot.ExcludingSelected == null)
                        {
                            row.ExcludingRoot.ExcludingSelected = row;
                        }
                        else
                        {
                            node.Checked = GridTreeNode.ECheckState.Unchecked;
                            result.IsChecked = false;
                        }
                    }
                }
            }

            // Physical rows show a progress bar in the Result cell, full when the result is local
            // and empty otherwise.
            if (result.IsPhysical)
            {
                node.ProgressMode = true;
                node.SetProgress(result.IsLocal ? 100 : 0);
            }

            return node;
        }

        private void GridSetUnits()
        {
            // An analysis without unit data leaves GridUnits empty, so every unit combo offers
            // only its current unit.
            if (!DataProject.DataUnits.ContainsKey(DataView.SelectedAnalysisId))
            {
                GridUnits = new Dictionary<int, Dictionary<string, double>>();
                return;
            }

            GridUnits = new Dictionary<int, Dictionary<string, double>>(DataProject.DataUnits[DataView.SelectedAnalysisId].Count);

            foreach (int id in DataProject.DataUnits[DataView.SelectedAnalysisId].Keys)
            {
                int count = DataProject.DataUnits[DataView.SelectedAnalysisId][id].Count;
                Dictionary<string, double> item = new Dictionary<string, double>(count);

                // Copies the ordered unit list into a dictionary. A unit name repeated within one
                // measure makes Add throw.
                for (int i = 0; i < count; i++)
                {
                    KeyValuePair<string, double> keyValue = DataProject.DataUnits[DataView.SelectedAnalysisId][id][i];
                    item.Add(keyValue.Key, keyValue.Value);
                }

                GridUnits.Add(id, item);
            }
        }

        private Dictionary<EGridColumnLabel, string> GetGridColumnsNames()
        {
            // This is only initialization ...
            Dictionary<EGridColumnLabel, string> collection = new Dictionary<EGridColumnLabel, string>();
            // The header text comes from the resource-driven labels, in the same order as
            // EGridColumnLabel.
            collection.Add(EGridColumnLabel.Result, lblGridLabelResult.Text);
            collection.Add(EGridColumnLabel.Style, lblGridLabelStyle.Text);
            collection.Add(EGridColumnLabel.Unit, lblGridLabelUnits.Text);
            collection.Add(EGridColumnLabel.Scale, lblGridLabelScale.Text);
            collection.Add(EGridColumnLabel.Max, lblGridLabelMax.Text);
            collection.Add(EGridColumnLabel.Min, lblGridLabelMin.Text);

            return collection;
        }

        private void SetGridColumnsVisibility()
        {
            if (gridTreeView == null || gridTreeView.Columns == null)
            {
                return;
            }

            int lastIndex = 0;
            for (int i = 0, count = gridTreeView.Columns.Count; i < count; ++i)
            {
                // In narrow mode only column 0, Result, is shown; in wide mode every column is.
                gridTreeView.Columns[i].Visible = !narrowMode || i == lastIndex;
            }
        }

        private void SetGridColumnsWidths(List<int> width)
        {
            if (gridTreeView == null || gridTreeView.Columns == null || width == null || width.Count == 0)
            {
                return;
            }

            // Widths are applied up to the shorter of the two counts. Extra saved widths are
            // ignored, and extra columns keep their current width.
            for (int i = 0, count = Math.Min(width.Count, gridTreeView.Columns.Count); i < count; ++i)
            {
                gridTreeView.Columns[i].Width = width[i];
            }
        }

        public bool IsGridResultSelected()
        {
            if (gridTreeView != null)
            {
                // Checks top-level rows only. Any state other than Unchecked counts as a
                // selection, including a partly checked parent.
                foreach (GridTreeRow row in gridTreeView.Root.Children)
                {
                    if (row.Checked() != GridTreeNode.ECheckState.Unchecked)
                    {
                        return true;
                    }
                }
            }

            // With no checked row, a checked span direction alone still counts as a selection.
            return DataView.SpanDirection.IsChecked;
        }

        /// <summary>
        /// Maps each checked physical result to a progress callback bound to its row's Result cell,
        /// so progress can be shown in that row while the result is processed.
        /// </summary>
        public Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback> GetGridSelectedResultCallback(DialogProgressCallbackManager callbackManager)
        {
            Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback> collection =
                new Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback>();
            GetGridSelectedResultCallbackList(gridTreeView.Root.Children, callbackManager, collection);
            return collection;
        }

        private void GetGridSelectedResultCallbackList(GridTreeRowList gridTreeRowList, DialogProgressCallbackManager callbackManager, Dictionary<DialogGridTreeResult, DialogProgressCallbackManager.Callback> resultCollection)
        {
            if (RemoteCallback == null)
            {
                RemoteCallback = new DialogRemoteCallback(this);
            }

            foreach (GridTreeRow row in gridTreeRowList)
            {
                DialogGridTreeResult result = row.GetDataObject() as DialogGridTreeResult;
                if (result != null)
                {
                    // Uses the result's IsChecked data, not the node's displayed state, to decide
                    // inclusion.
                    if (result.IsPhysical && result.IsChecked)
                    {
                        resultCollection.Add(result, callbackManager.CreateProgressCallback(RemoteCallback, row.Cells[(int)EGridColumnLabel.Result] as IGridTreeProgressCell));
                    }

                    if (result.IsParent)
                    {
                        // Recurses only into rows whose data object is a DialogGridTreeResult
                        // parent.
                        GetGridSelectedResultCallbackList(row.Children, callbackManager, resultCollection);
                    }
                }
            }
        }
        #endregion
        
        #region Status strip

        #region Status progress bar
        public void SetStatusText(string text)
        {
            lblStatus.Text = text;
            // Update repaints at once, so the text appears even while the UI thread is busy with
            // long work.
            this.Update();
        }

        public void SetStatusTextDefault()
        {
            SetStatusTextDefault(false);
        }

        public void SetStatusTextDefault(bool forceCoherent)
        {
            // Chooses the ready text or the incoherent text from the resource labels, using the
            // model check unless forced.
            SetStatusText((forceCoherent || IsResultsCoherentWithModel()) ? lblReady.Text : lblDataIncoherent.Text);
        }

        public void SetStatusTextDefaultAnalysis(bool forceCoherent)
        {
            SetStatusText((forceCoherent || IsResultsCoherentWithAnalysis()) ? lblReady.Text : lblDataIncoherent.Text);
        }

        public void SetCursor(Cursor cursor)
        {
            this.Cursor = cursor;
        }

        /// <summary>
        /// Gates only OnComboSelectedIndexChanged; the checkbox handlers ignore it.
        /// </summary>
        private bool IsEventHandlerEnabled
        {
            get;
            set;
        }

        public void SetHandleEvents(bool enabled)
        {
            IsEventHandlerEnabled = enabled;
        }

        public void SetInteraction(bool enabled)
        {
            panelCover.Visible = !enabled;
        }

        public void SetStatusProgressData(int minimum, int maximum, int value = 0, int step = 1)
        {
            // Minimum and Maximum are set before Value because the progress bar throws when Value
            // lies outside its range.
            progressStatus.Minimum = minimum;
            progressStatus.Maximum = maximum;
            progressStatus.Value = value;
            progressStatus.Step = step;
            this.Update();
        }

        public bool GetStatusProgressData(out int minimum, out int maximum, out int value, out int step)
        {
            minimum = progressStatus.Minimum;
            maximum = progressStatus.Maximum;
            value = progressStatus.Value;
            step = progressStatus.Step;

            // Reports visibility, so the caller can restore both the range and whether the bar was
            // shown.
            return progressStatus.Visible;
        }

        public void SetStatusProgressVisible(bool visible)
        {
            // The bar is never shown in narrow mode, whatever is requested.
            progressStatus.Visible = visible && !narrowMode;
        }

        public void PerformStatusProgressStep()
        {
            // Steps only when a full step still fits. Example: Maximum 100, Step 10 and Value 95
            // leave the value at 95.
            if (progressStatus.Value <= progressStatus.Maximum - progressStatus.Step)
            {
                progressStatus.PerformStep();
            }

            this.Update();
        }
        #endregion

        #region Status Image
        public void SetSelectedLoadCase(ElementId idLoadCase)
        {
            // The index is the key's position in the dictionary order the combo was filled from.
            // An unknown id leaves the selection unchanged.
            if (DataProject.DataLoadCase[DataView.SelectedAnalysisId].ContainsKey(idLoadCase))
            {
                cboLoadCase.SelectedIndex = DataProject.DataLoadCase[DataView.SelectedAnalysisId].Keys.ToList().IndexOf(idLoadCase);
            }
        }

        public void SetSelectedAnalysis(Guid idAnalysis)
        {
            // The analysis position is found in the same key order that ChangeModelSelection used
            // to fill the combo; an unknown id changes nothing.
            if (DataProject.DataAnalysis[DataView.SelectedModelId].Keys.Contains(idAnalysis))
            {
                cboAnalysis.SelectedIndex = DataProject.DataAnalysis[DataView.SelectedModelId].Keys.ToList().IndexOf(idAnalysis);
            }
        }

        public void SetStatusAnalysis()
        {
            SetStatusAnalysis(false);
        }

        public void SetStatus()
        {
            SetStatus(false);
        }

        public void SetStatus(bool forceCoherent)
        {
            // On an incoherent model the text turns red, or white when the label background is
            // red. A fresh 16-pixel exclamation bitmap replaces the old image, which is then
            // disposed. The info panel appears only in wide mode.
            if (!(forceCoherent || IsResultsCoherentWithModel()))
            {
                lblStatus.ForeColor = (lblStatus.BackColor == System.Drawing.Color.Red) ? Color.White : Color.Red;
                Icon errorIcon = new Icon(SystemIcons.Exclamation, 16, 16);
                Image statusImage = lblStatus.Image;
                lblStatus.Image = errorIcon.ToBitmap();
                // The icon is disposed right after ToBitmap, since the bitmap is a separate image.
                errorIcon.Dispose();
                if (statusImage != null) statusImage.Dispose();
                toolTip.SetToolTip(statusMain, lblTipLblStatusCoherenceError.Text);

                SetInfoPanel(!narrowMode, false);
            }
            else
            {
                // Coherent: the default colour is restored, the image is removed and disposed, and
                // the info panel is hidden.
                lblStatus.ForeColor = SystemColors.ControlText;
                Image statusImage = lblStatus.Image;
                lblStatus.Image = null;
                if (statusImage != null) statusImage.Dispose();
                toolTip.SetToolTip(statusMain, lblTipLblStatusReady.Text);

                SetInfoPanel(false, true);
            }

            SetStatusTextDefault(forceCoherent);
        }

        public void SetStatusAnalysis(bool forceCoherent)
        {
            // Same steps as SetStatus, but the verdict comes from CheckAnalysisCoherency for the
            // selected analysis.
            if (!(forceCoherent || IsResultsCoherentWithAnalysis()))
            {
                lblStatus.ForeColor = (lblStatus.BackColor == System.Drawing.Color.Red) ? Color.White : Color.Red;
                Icon errorIcon = new Icon(SystemIcons.Exclamation, 16, 16);
                Image statusImage = lblStatus.Image;
                lblStatus.Image = errorIcon.ToBitmap();
                errorIcon.Dispose();
                if (statusImage != null) statusImage.Dispose();
                toolTip.SetToolTip(statusMain, lblTipLblStatusCoherenceError.Text);

                SetInfoPanel(!narrowMode, false);

            }
            else
            {
                lblStatus.ForeColor = SystemColors.ControlText;
                Image statusImage = lblStatus.Image;
                lblStatus.Image = null;
                if (statusImage != null) statusImage.Dispose();
                toolTip.SetToolTip(statusMain, lblTipLblStatusReady.Text);

                SetInfoPanel(false, true);
            }

            SetStatusTextDefaultAnalysis(forceCoherent);
        }

        #endregion

        #region Controls

        public void UpdateComboModel()
        {
            // Refills the model combo from the current project data.
            ChangeDialogData();
        }

        public void UpdateComboAnalysis()
        {
            // Rebuilds the analysis list for the model currently selected in the combo.
            ChangeModelSelection();
        }

        private void SetInfoPanel(bool isVisible, bool isCoherent)
        {
            panelInfo.Visible = isVisible;

            // Image and text are replaced only when the panel is shown for incoherent data; hiding
            // it leaves the old content.
            if (isVisible && !isCoherent)
            {
                Icon errorIcon = new Icon(SystemIcons.Exclamation, 32, 32);
                Image exclamationImage = picExclamation.Image;
                picExclamation.Image = errorIcon.ToBitmap();
                errorIcon.Dispose();
                if (exclamationImage != null) exclamationImage.Dispose();
                txtExclamation.Text = lblDataIncoherentFull_01.Text
                    + Environment.NewLine + lblDataIncoherentFull_02.Text;
            }
        }

        private bool IsResultsCoherentWithModel()
        {
            // A missing delegate, or one that throws, counts as coherent, so failures in the check
            // never raise the error banner.
            if (CheckModelCoherency == null)
            {
                return true;
            }

            try
            {
                return CheckModelCoherency(DataView.SelectedModelId);
            }
            catch
            {
                return true;
            }
        }

        private bool IsResultsCoherentWithAnalysis()
        {
            if (CheckAnalysisCoherency == null)
            {
                return true;
            }

            try
            {
                return CheckAnalysisCoherency(DataView.SelectedAnalysisId);
            }
            catch
            {
                return true;
            }

        }

        private void SetSeparatorComboItems(SeparatorComboBox combo, string[] values, int selectedIndex, int separatorIndex = -1)
        {
            combo.Clear();
            // Null or empty values leave the combo disabled with two blank items and index 0.
            if ((values == null) || (values.Count() == 0))
            {
                combo.Enabled = false;
                combo.AddItem("");
                combo.AddItem("");
                combo.SelectedIndex = 0;
            }
            else
            {
                combo.Enabled = true;
                for (int i = 0, count = values.Count(); i < count; ++i)
                {
                    // The separator goes just before the item at separatorIndex; -1 means none.
                    if (i == separatorIndex)
                    {
                        combo.AddSeparator();
                    }
                    combo.AddItem(values[i]);
                }

                // Negative and too-large indexes both fall back to 0. Example: with 3 values, -1
                // and 5 both select the first item.
                selectedIndex = Math.Max(selectedIndex, 0);
                combo.SelectedIndex = (selectedIndex < combo.Items.Count) ? selectedIndex : 0;
            }
        }

        private void ChangeDialogData()
        {
            if (!IsDialogDataValid())
            {
                return;
            }

            int index = 0;
            // With no model id the first model is selected. An unknown id gives -1, which
            // SetSeparatorComboItems also turns into the first model.
            if (DataView != null && DataView.SelectedModelId != null && DataView.SelectedModelId != "")
            {
                var keys = DataProject.DataModel.Keys.ToList();
                index = keys.IndexOf(DataView.SelectedModelId);
            }

            SetSeparatorComboItems(cboModel, DataProject.DataModel.Values.ToArray(), index);
        }

        private void ChangeLoadCaseSelection()
        {
            if (!IsDialogDataValid())
            {
                return;
            }

            ElementId idLoadCase = new ElementId(-1);
            // With no load cases the id stays -1. Otherwise the combo index picks the key in the
            // order the combo was filled, so index 2 gives the third key.
            if(DataProject.DataLoadCase[DataView.SelectedAnalysisId].Count >0)
                idLoadCase = DataProject.DataLoadCase[DataView.SelectedAnalysisId].Keys.ElementAt(cboLoadCase.SelectedIndex);

            if (ChangeLoadCase != null)
            {
                ChangeLoadCase(DataView.SelectedModelId, DataView.SelectedAnalysisId, idLoadCase);
            }
        }

        private void ChangeModelSelection()
        {
            if (!IsDialogDataValid())
            {
                return;
            }

            // The model comes from the combo position in DataModel key order, matching how
            // ChangeDialogData filled it.
            DataView.SelectedModelId = DataProject.DataModel.Keys.ElementAt(cboModel.SelectedIndex);

            int index = 0;
            // An empty analysis id selects the first analysis. An id missing from this model gives
            // -1, which also becomes the first one. SelectedAnalysisId itself is not changed here.
            if (!GuidExtensions.IsNullOrEmpty(DataView.SelectedAnalysisId))
            {
                var keys = DataProject.DataAnalysis[DataView.SelectedModelId].Keys.ToList();
                index = keys.IndexOf(DataView.SelectedAnalysisId);
            }
            SetSeparatorComboItems(cboAnalysis, DataProject.DataAnalysis[DataView.SelectedModelId].Values.ToArray(), index);

            SetStatus();
            SetStatusAnalysis();
        }

        private void ChangeAnalysisSelection()
        {
            if (!IsDialogDataValid())
            {
                return;
            }

            // Maps the combo position back to an analysis id through the same key order used to
            // fill the combo.
            Guid newIdAnalysis = DataProject.DataAnalysis[DataView.SelectedModelId].Keys.ElementAt(cboAnalysis.SelectedIndex);

            if (ChangeAnalysis != null)
            {
                ChangeAnalysis(DataView.SelectedModelId, newIdAnalysis);

                // The status is refreshed only when the host handles the change, since nothing
                // else has changed yet.
                SetStatusAnalysis();
            }
        }

        private bool IsDialogDataValid()
        {
            // Both the null-or-empty checks and IsValid must pass before any lookup into the
            // project tables.
            if (DialogDataProject.IsNullOrEmpty(DataProject) || DialogDataView.IsNullOrEmpty(DataView))
            {
                return false;
            }

            if (!DataProject.IsValid() || !DataView.IsValid())
            {
                return false;
            }

            return true;
        }

        private void SetToolTip()
        {
            toolTip.SetToolTip(btnOk, btnOk.Text);
            toolTip.SetToolTip(btnCancel, btnCancel.Text);
            toolTip.SetToolTip(btnHelp, lblTipBtnHelp.Text);
            toolTip.SetToolTip(btnNarrowMode, lblTipBtnNarrowMode.Text);
            toolTip.SetToolTip(chkSpanDirection, lblTipChkSpanDirection.Text);

            cboModel.ToolTipInfo = toolTip;
            cboAnalysis.ToolTipInfo = toolTip;
            // The analysis combo alone gets a formatter, which adds parameter lines to each item's
            // hover text.
            cboAnalysis.FormattedToolTipText = new SeparatorComboBox.GetFormattedToolTipValueHandler(GetFormattedAnalysisToolTipText);
            cboLoadCase.ToolTipInfo = toolTip;
        }

        // Adjust combo items tooltip.
        private string GetFormattedAnalysisToolTipText(int index, string text)
        {
            // Adds lines for the analysis profile and dead load case names. A failed lookup or
            // exception, or missing parameters, returns the plain item text.
            try
            {
                if (IsDialogDataValid())
                {
                    Guid analysisId = DataProject.DataAnalysis[DataView.SelectedModelId].Keys.ElementAt(index);
                    DialogDataProject.AnalysisParameters parameters = null;
                    if (DataProject.DataAnalysisParameters.TryGetValue(analysisId, out parameters))
                    {
                        string lineformat = "{0} {1}";
                        StringBuilder result = new StringBuilder();
                        result.AppendLine(text);
                        result.AppendLine(string.Format(lineformat, lblHooverAnalysisProfile.Text, parameters.ProfileName));
                        result.AppendLine(string.Format(lineformat, lblHooverSelfWeight.Text, parameters.DeadLoadCaseName));
                        return result.ToString();
                    }
                }
            }
            catch
            { }

            return text;
        }
        #endregion

        #endregion

    }
}
