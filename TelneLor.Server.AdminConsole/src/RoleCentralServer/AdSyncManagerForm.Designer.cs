namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
	partial class AdSyncManagerForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdSyncManagerForm));
			Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_Name", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_SyncAction");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_LastSynchronization");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn10 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_LastSynchronizationStatus");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn11 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_NextSynchronization");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Column_Selected");
			this.panel1 = new System.Windows.Forms.Panel();
			this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
			this.linkLabelKnowledgeBase = new System.Windows.Forms.LinkLabel();
			this.labelSeparator = new System.Windows.Forms.Label();
			this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
			this.ultraGridAdSyncSources = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.buttonAddNewSource = new Infragistics.Win.Misc.UltraButton();
			this.buttonRefreshGrid = new Infragistics.Win.Misc.UltraButton();
			this.buttonSynchronizeAllSyncSourcesNow = new Infragistics.Win.Misc.UltraButton();
			this.buttonEditSyncSource = new Infragistics.Win.Misc.UltraButton();
			this.buttonDeleteSyncSource = new Infragistics.Win.Misc.UltraButton();
			this.buttonSynchronizeSyncSourceNow = new Infragistics.Win.Misc.UltraButton();
			this.buttonStopSynchronization = new Infragistics.Win.Misc.UltraButton();
			this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
			this.labelLastRefresh = new Infragistics.Win.Misc.UltraLabel();
			this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraGridAdSyncSources)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.ultraPictureBox1);
			this.panel1.Controls.Add(this.label1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// ultraPictureBox1
			// 
			this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
			this.ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
			this.ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
			resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
			this.ultraPictureBox1.Name = "ultraPictureBox1";
			this.ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.OnlyWhenNeeded;
			this.ultraPictureBox1.UseAppStyling = false;
			this.ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
			this.ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ultraLabel2
			// 
			resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
			this.ultraLabel2.Name = "ultraLabel2";
			// 
			// linkLabelKnowledgeBase
			// 
			resources.ApplyResources(this.linkLabelKnowledgeBase, "linkLabelKnowledgeBase");
			this.linkLabelKnowledgeBase.LinkColor = System.Drawing.Color.RoyalBlue;
			this.linkLabelKnowledgeBase.Name = "linkLabelKnowledgeBase";
			this.linkLabelKnowledgeBase.TabStop = true;
			this.linkLabelKnowledgeBase.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelKnowledgeBase_LinkClicked);
			// 
			// labelSeparator
			// 
			resources.ApplyResources(this.labelSeparator, "labelSeparator");
			this.labelSeparator.BackColor = System.Drawing.Color.Black;
			this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelSeparator.Name = "labelSeparator";
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// ultraGridAdSyncSources
			// 
			resources.ApplyResources(this.ultraGridAdSyncSources, "ultraGridAdSyncSources");
			this.ultraGridAdSyncSources.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
			ultraGridColumn7.Header.VisiblePosition = 1;
			ultraGridColumn7.Width = 92;
			ultraGridColumn7.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn1.Header, "ultraGridColumn1.Header");
			ultraGridColumn1.Header.VisiblePosition = 2;
			ultraGridColumn1.Width = 121;
			ultraGridColumn1.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn9.Header, "ultraGridColumn9.Header");
			ultraGridColumn9.Header.VisiblePosition = 3;
			ultraGridColumn9.Width = 133;
			ultraGridColumn9.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn10.Header, "ultraGridColumn10.Header");
			ultraGridColumn10.Header.VisiblePosition = 4;
			ultraGridColumn10.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.FormattedTextEditor;
			ultraGridColumn10.Width = 276;
			ultraGridColumn10.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn11.Header, "ultraGridColumn11.Header");
			ultraGridColumn11.Header.VisiblePosition = 5;
			ultraGridColumn11.Width = 135;
			ultraGridColumn11.ForceApplyResources = "Header";
			ultraGridColumn3.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.EditAndSelectText;
			resources.ApplyResources(ultraGridColumn3.Header, "ultraGridColumn3.Header");
			ultraGridColumn3.Header.CheckBoxSynchronization = Infragistics.Win.UltraWinGrid.HeaderCheckBoxSynchronization.RowsCollection;
			ultraGridColumn3.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
			ultraGridColumn3.Header.VisiblePosition = 0;
			ultraGridColumn3.MaxWidth = 35;
			ultraGridColumn3.MinWidth = 35;
			ultraGridColumn3.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
			ultraGridColumn3.Width = 35;
			ultraGridColumn3.ForceApplyResources = "Header";
			ultraGridBand1.Columns.AddRange(new object[] {
				ultraGridColumn7,
				ultraGridColumn1,
				ultraGridColumn9,
				ultraGridColumn10,
				ultraGridColumn11,
				ultraGridColumn3});
			this.ultraGridAdSyncSources.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
			this.ultraGridAdSyncSources.DisplayLayout.MaxRowScrollRegions = 1;
			this.ultraGridAdSyncSources.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
			this.ultraGridAdSyncSources.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			this.ultraGridAdSyncSources.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
			this.ultraGridAdSyncSources.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
			this.ultraGridAdSyncSources.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			this.ultraGridAdSyncSources.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.ultraGridAdSyncSources.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.ultraGridAdSyncSources.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
			this.ultraGridAdSyncSources.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
			this.ultraGridAdSyncSources.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.ultraGridAdSyncSources.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
			this.ultraGridAdSyncSources.Name = "ultraGridAdSyncSources";
			this.ultraGridAdSyncSources.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
			this.ultraGridAdSyncSources.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(this.ultraGridAdSyncSources_InitializeLayout);
			this.ultraGridAdSyncSources.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGridAdSyncSources_AfterSelectChange);
			this.ultraGridAdSyncSources.BeforeCellActivate += new Infragistics.Win.UltraWinGrid.CancelableCellEventHandler(this.ultraGridAdSyncSources_BeforeCellActivate);
			this.ultraGridAdSyncSources.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.ultraGridAdSyncSources_DoubleClickRow);
			this.ultraGridAdSyncSources.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ultraGridAdSyncSources_KeyDown);
			this.ultraGridAdSyncSources.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ultraGridAdSyncSources_MouseDown);
			// 
			// buttonAddNewSource
			// 
			resources.ApplyResources(this.buttonAddNewSource, "buttonAddNewSource");
			this.buttonAddNewSource.Name = "buttonAddNewSource";
			this.buttonAddNewSource.Click += new System.EventHandler(this.buttonAddNewSource_Click);
			// 
			// buttonRefreshGrid
			// 
			resources.ApplyResources(this.buttonRefreshGrid, "buttonRefreshGrid");
			this.buttonRefreshGrid.Name = "buttonRefreshGrid";
			this.buttonRefreshGrid.Click += new System.EventHandler(this.buttonRefreshGrid_Click);
			// 
			// buttonSynchronizeAllSyncSourcesNow
			// 
			resources.ApplyResources(this.buttonSynchronizeAllSyncSourcesNow, "buttonSynchronizeAllSyncSourcesNow");
			this.buttonSynchronizeAllSyncSourcesNow.Name = "buttonSynchronizeAllSyncSourcesNow";
			this.buttonSynchronizeAllSyncSourcesNow.Click += new System.EventHandler(this.buttonSynchronizeAllSyncSourcesNow_Click);
			// 
			// buttonEditSyncSource
			// 
			resources.ApplyResources(this.buttonEditSyncSource, "buttonEditSyncSource");
			this.buttonEditSyncSource.Name = "buttonEditSyncSource";
			this.buttonEditSyncSource.Click += new System.EventHandler(this.buttonEditSyncSource_Click);
			// 
			// buttonDeleteSyncSource
			// 
			resources.ApplyResources(this.buttonDeleteSyncSource, "buttonDeleteSyncSource");
			this.buttonDeleteSyncSource.Name = "buttonDeleteSyncSource";
			this.buttonDeleteSyncSource.Click += new System.EventHandler(this.buttonDeleteSyncSource_Click);
			// 
			// buttonSynchronizeSyncSourceNow
			// 
			resources.ApplyResources(this.buttonSynchronizeSyncSourceNow, "buttonSynchronizeSyncSourceNow");
			this.buttonSynchronizeSyncSourceNow.Name = "buttonSynchronizeSyncSourceNow";
			this.buttonSynchronizeSyncSourceNow.Click += new System.EventHandler(this.buttonSynchronizeSyncSourceNow_Click);
			// 
			// buttonStopSynchronization
			// 
			resources.ApplyResources(this.buttonStopSynchronization, "buttonStopSynchronization");
			this.buttonStopSynchronization.Name = "buttonStopSynchronization";
			this.buttonStopSynchronization.Click += new System.EventHandler(this.buttonStopSynchronization_Click);
			// 
			// ultraLabel1
			// 
			resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
			this.ultraLabel1.Name = "ultraLabel1";
			// 
			// labelLastRefresh
			// 
			resources.ApplyResources(this.labelLastRefresh, "labelLastRefresh");
			this.labelLastRefresh.Name = "labelLastRefresh";
			// 
			// ultraLabel3
			// 
			resources.ApplyResources(this.ultraLabel3, "ultraLabel3");
			this.ultraLabel3.Name = "ultraLabel3";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.ultraLabel3, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.ultraGridAdSyncSources, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// AdSyncManagerForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.labelLastRefresh);
			this.Controls.Add(this.ultraLabel1);
			this.Controls.Add(this.buttonStopSynchronization);
			this.Controls.Add(this.buttonSynchronizeSyncSourceNow);
			this.Controls.Add(this.buttonDeleteSyncSource);
			this.Controls.Add(this.buttonEditSyncSource);
			this.Controls.Add(this.buttonSynchronizeAllSyncSourcesNow);
			this.Controls.Add(this.buttonRefreshGrid);
			this.Controls.Add(this.buttonAddNewSource);
			this.Controls.Add(this.labelSeparator);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.ultraLabel2);
			this.Controls.Add(this.linkLabelKnowledgeBase);
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdSyncManagerForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.AdManagerForm_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraGridAdSyncSources)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Panel panel1;
		private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
		private System.Windows.Forms.Label label1;
		private Infragistics.Win.Misc.UltraLabel ultraLabel2;
		private System.Windows.Forms.LinkLabel linkLabelKnowledgeBase;
		private System.Windows.Forms.Label labelSeparator;
		private Infragistics.Win.Misc.UltraButton buttonCancel;
		private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridAdSyncSources;
		private Infragistics.Win.Misc.UltraButton buttonAddNewSource;
		private Infragistics.Win.Misc.UltraButton buttonRefreshGrid;
		private Infragistics.Win.Misc.UltraButton buttonSynchronizeAllSyncSourcesNow;
		private Infragistics.Win.Misc.UltraButton buttonEditSyncSource;
		private Infragistics.Win.Misc.UltraButton buttonDeleteSyncSource;
		private Infragistics.Win.Misc.UltraButton buttonSynchronizeSyncSourceNow;
		private Infragistics.Win.Misc.UltraButton buttonStopSynchronization;
		private Infragistics.Win.Misc.UltraLabel ultraLabel1;
		private Infragistics.Win.Misc.UltraLabel labelLastRefresh;
		private Infragistics.Win.Misc.UltraLabel ultraLabel3;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	}
}
