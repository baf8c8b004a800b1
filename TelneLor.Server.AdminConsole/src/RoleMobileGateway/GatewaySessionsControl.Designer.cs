namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
    partial class GatewaySessionsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnID = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySessionsID);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnUserName = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySessionsGatewayUser);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnMobileClientIpAddress = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySessionsMobileClientIP);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnTargetAgent = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySessionsHost);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnCreationTime = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySessionsStartTime);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnLastActivityTime = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySessionsLastActivity);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnSendReceived = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySessionsSendReceived);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumnSelect = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySelect);
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewaySessionsControl));
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySessionsID);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySessionsGatewayUser, -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySessionsMobileClientIP);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySessionsHost);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySessionsStartTime);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySessionsLastActivity);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySessionsSendReceived);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumnSelect = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySelect);
            this.ultraDataSourceSessions = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.ultraGridSessions = new Infragistics.Win.UltraWinGrid.UltraGrid();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSessions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSessions)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraDataSourceSessions
            // 
            ultraDataColumnID.DataType = typeof(System.Guid);
            ultraDataColumnCreationTime.DataType = typeof(System.DateTime);
            ultraDataColumnLastActivityTime.DataType = typeof(System.DateTime);
            ultraDataColumnSelect.DataType = typeof(bool);
            this.ultraDataSourceSessions.Band.Columns.AddRange(new object[] {
            ultraDataColumnID,
            ultraDataColumnUserName,
            ultraDataColumnMobileClientIpAddress,
            ultraDataColumnTargetAgent,
            ultraDataColumnCreationTime,
            ultraDataColumnLastActivityTime,
            ultraDataColumnSendReceived,
            ultraDataColumnSelect});
            // 
            // ultraGridSessions
            // 
            this.ultraGridSessions.DataSource = this.ultraDataSourceSessions;
            this.ultraGridSessions.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Hidden = true;
            ultraGridColumn1.Width = 145;
            ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn2.Header, "ultraGridColumn2.Header");
            ultraGridColumn2.Header.VisiblePosition = 4;
            ultraGridColumn2.Width = 165;
            ultraGridColumn2.ForceApplyResources = "Header";
            ultraGridColumn3.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn3.Header, "ultraGridColumn3.Header");
            ultraGridColumn3.Header.VisiblePosition = 3;
            ultraGridColumn3.Width = 146;
            ultraGridColumn3.ForceApplyResources = "Header";
            ultraGridColumn4.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn4.Header, "ultraGridColumn4.Header");
            ultraGridColumn4.Header.VisiblePosition = 2;
            ultraGridColumn4.Width = 43;
            ultraGridColumn4.ForceApplyResources = "Header";
            ultraGridColumn5.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn5.Header, "ultraGridColumn5.Header");
            ultraGridColumn5.Header.VisiblePosition = 5;
            ultraGridColumn5.Width = 126;
            ultraGridColumn5.ForceApplyResources = "Header";
            ultraGridColumn6.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
            ultraGridColumn6.Header.VisiblePosition = 6;
            ultraGridColumn6.Width = 124;
            ultraGridColumn6.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
            ultraGridColumn7.Header.VisiblePosition = 7;
            ultraGridColumn7.Width = 88;
            ultraGridColumn7.ForceApplyResources = "Header";
            ultraGridColumnSelect.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            ultraGridColumnSelect.Header.CheckBoxAlignment = Infragistics.Win.UltraWinGrid.HeaderCheckBoxAlignment.Center;
            ultraGridColumnSelect.Header.CheckBoxSynchronization = Infragistics.Win.UltraWinGrid.HeaderCheckBoxSynchronization.Band;
            ultraGridColumnSelect.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
            ultraGridColumnSelect.Header.VisiblePosition = 1;
            ultraGridColumnSelect.LockedWidth = true;
            ultraGridColumnSelect.MaxWidth = 20;
            ultraGridColumnSelect.MinWidth = 20;
            ultraGridColumnSelect.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
            ultraGridColumnSelect.Width = 20;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumnSelect});
            this.ultraGridSessions.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridSessions.DisplayLayout.MaxRowScrollRegions = 1;
            this.ultraGridSessions.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ultraGridSessions.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSessions.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSessions.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.ultraGridSessions.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSessions.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridSessions.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridSessions.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            this.ultraGridSessions.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.ultraGridSessions.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridSessions.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
            resources.ApplyResources(this.ultraGridSessions, "ultraGridSessions");
            this.ultraGridSessions.Name = "ultraGridSessions";
            // 
            // GatewaySessionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraGridSessions);
            this.Name = "GatewaySessionsControl";
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSessions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSessions)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSourceSessions;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridSessions;
    }
}
