namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    partial class CentralServerSessionsControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn32 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_CentralServerSession Ticket");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CentralServerSessionsControl));
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn33 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_CentralServerSession ConsoleType");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn34 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_CentralServerSession User", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn35 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_CentralServerSession ComputerName");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn36 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_CentralServerSession CreationTime");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn37 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_CentralServerSession LastRefresh");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn38 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Select");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_CentralServerSession Ticket");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_CentralServerSession ConsoleType");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_CentralServerSession User");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_CentralServerSession ComputerName");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_CentralServerSession CreationTime");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_CentralServerSession LastRefresh");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn7 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Select");
            this.ultraGridSessionsCentralServer = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraDataSourceSessionsCentralServer = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSessionsCentralServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSessionsCentralServer)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraGridSessionsCentralServer
            // 
            this.ultraGridSessionsCentralServer.DataSource = this.ultraDataSourceSessionsCentralServer;
            this.ultraGridSessionsCentralServer.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn32.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn32.Header, "ultraGridColumn32.Header");
            ultraGridColumn32.Header.VisiblePosition = 0;
            ultraGridColumn32.Hidden = true;
            ultraGridColumn32.Width = 130;
            ultraGridColumn32.ForceApplyResources = "Header";
            ultraGridColumn33.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn33.Header, "ultraGridColumn33.Header");
            ultraGridColumn33.Header.VisiblePosition = 4;
            ultraGridColumn33.Width = 159;
            ultraGridColumn33.ForceApplyResources = "Header";
            ultraGridColumn34.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn34.Header, "ultraGridColumn34.Header");
            ultraGridColumn34.Header.VisiblePosition = 2;
            ultraGridColumn34.Width = 70;
            ultraGridColumn34.ForceApplyResources = "Header";
            ultraGridColumn35.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn35.Header, "ultraGridColumn35.Header");
            ultraGridColumn35.Header.VisiblePosition = 3;
            ultraGridColumn35.Width = 217;
            ultraGridColumn35.ForceApplyResources = "Header";
            ultraGridColumn36.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn36.Header, "ultraGridColumn36.Header");
            ultraGridColumn36.Header.VisiblePosition = 5;
            ultraGridColumn36.Width = 156;
            ultraGridColumn36.ForceApplyResources = "Header";
            ultraGridColumn37.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn37.Header, "ultraGridColumn37.Header");
            ultraGridColumn37.Header.VisiblePosition = 6;
            ultraGridColumn37.Width = 151;
            ultraGridColumn37.ForceApplyResources = "Header";
            ultraGridColumn38.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn38.Header, "ultraGridColumn38.Header");
            ultraGridColumn38.Header.CheckBoxAlignment = Infragistics.Win.UltraWinGrid.HeaderCheckBoxAlignment.Center;
            ultraGridColumn38.Header.CheckBoxSynchronization = Infragistics.Win.UltraWinGrid.HeaderCheckBoxSynchronization.RowsCollection;
            ultraGridColumn38.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
            ultraGridColumn38.Header.VisiblePosition = 1;
            ultraGridColumn38.LockedWidth = true;
            ultraGridColumn38.MaxWidth = 20;
            ultraGridColumn38.MinWidth = 20;
            ultraGridColumn38.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
            ultraGridColumn38.Width = 20;
            ultraGridColumn38.ForceApplyResources = "Header";
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn32,
            ultraGridColumn33,
            ultraGridColumn34,
            ultraGridColumn35,
            ultraGridColumn36,
            ultraGridColumn37,
            ultraGridColumn38});
            this.ultraGridSessionsCentralServer.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridSessionsCentralServer.DisplayLayout.MaxRowScrollRegions = 1;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridSessionsCentralServer.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            this.ultraGridSessionsCentralServer.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.ultraGridSessionsCentralServer.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridSessionsCentralServer.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
            resources.ApplyResources(this.ultraGridSessionsCentralServer, "ultraGridSessionsCentralServer");
            this.ultraGridSessionsCentralServer.Name = "ultraGridSessionsCentralServer";
            // 
            // ultraDataSourceSessionsCentralServer
            // 
            ultraDataColumn1.DataType = typeof(System.Guid);
            ultraDataColumn5.DataType = typeof(System.DateTime);
            ultraDataColumn6.DataType = typeof(System.DateTime);
            ultraDataColumn7.DataType = typeof(bool);
            this.ultraDataSourceSessionsCentralServer.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5,
            ultraDataColumn6,
            ultraDataColumn7});
            // 
            // CentralServerSessionsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraGridSessionsCentralServer);
            this.Name = "CentralServerSessionsControl";
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSessionsCentralServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSessionsCentralServer)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridSessionsCentralServer;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSourceSessionsCentralServer;
    }
}
