namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
  partial class GatewayUsersControl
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
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_User ID");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Login Name");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Display Name");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Description");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Enabled");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_EnabledIcon");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn7 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Creation Date");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn8 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Last Modified");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn9 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Last Password Change");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn10 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Select");
      Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn11 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Administrator");
      Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GatewayUsersControl));
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_User ID");
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Login Name", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Display Name");
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Description");
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Enabled");
      Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_EnabledIcon");
      Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Creation Date");
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Last Modified");
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Last Password Change");
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn10 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Select");
      Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
      Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn11 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Administrator");
      Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
      this.ultraDataSourceUsers = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
      this.ultraGridUsers = new Infragistics.Win.UltraWinGrid.UltraGrid();
      ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceUsers)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGridUsers)).BeginInit();
      this.SuspendLayout();
      // 
      // ultraDataSourceUsers
      // 
      ultraDataColumn1.DataType = typeof(System.Guid);
      ultraDataColumn5.DataType = typeof(bool);
      ultraDataColumn6.DataType = typeof(System.Drawing.Bitmap);
      ultraDataColumn7.DataType = typeof(System.DateTime);
      ultraDataColumn8.DataType = typeof(System.DateTime);
      ultraDataColumn9.DataType = typeof(System.DateTime);
      ultraDataColumn10.DataType = typeof(bool);
      ultraDataColumn11.DataType = typeof(System.Drawing.Bitmap);
      this.ultraDataSourceUsers.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3,
            ultraDataColumn4,
            ultraDataColumn5,
            ultraDataColumn6,
            ultraDataColumn7,
            ultraDataColumn8,
            ultraDataColumn9,
            ultraDataColumn10,
            ultraDataColumn11});
      this.ultraDataSourceUsers.Band.ReadOnly = Infragistics.Win.DefaultableBoolean.False;
      // 
      // ultraGridUsers
      // 
      this.ultraGridUsers.DataSource = this.ultraDataSourceUsers;
      this.ultraGridUsers.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
      ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      ultraGridColumn1.Header.VisiblePosition = 10;
      ultraGridColumn1.Hidden = true;
      ultraGridColumn1.Width = 104;
      ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      resources.ApplyResources(ultraGridColumn2.Header, "ultraGridColumn2.Header");
      ultraGridColumn2.Header.VisiblePosition = 1;
      ultraGridColumn2.Width = 27;
      ultraGridColumn2.ForceApplyResources = "Header";
      ultraGridColumn3.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      resources.ApplyResources(ultraGridColumn3.Header, "ultraGridColumn3.Header");
      ultraGridColumn3.Header.VisiblePosition = 5;
      ultraGridColumn3.Width = 111;
      ultraGridColumn3.ForceApplyResources = "Header";
      ultraGridColumn4.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      resources.ApplyResources(ultraGridColumn4.Header, "ultraGridColumn4.Header");
      ultraGridColumn4.Header.VisiblePosition = 6;
      ultraGridColumn4.Width = 175;
      ultraGridColumn4.ForceApplyResources = "Header";
      ultraGridColumn5.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      appearance1.ImageHAlign = Infragistics.Win.HAlign.Left;
      appearance1.ImageVAlign = Infragistics.Win.VAlign.Middle;
      resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
      resources.ApplyResources(appearance1, "appearance1");
      appearance1.ForceApplyResources = "FontData|";
      ultraGridColumn5.CellAppearance = appearance1;
      resources.ApplyResources(ultraGridColumn5.Header, "ultraGridColumn5.Header");
      ultraGridColumn5.Header.VisiblePosition = 2;
      ultraGridColumn5.Hidden = true;
      ultraGridColumn5.Width = 61;
      ultraGridColumn5.ForceApplyResources = "Header";
      ultraGridColumn6.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance2.ImageVAlign = Infragistics.Win.VAlign.Middle;
      resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
      resources.ApplyResources(appearance2, "appearance2");
      appearance2.ForceApplyResources = "FontData|";
      ultraGridColumn6.CellAppearance = appearance2;
      resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
      ultraGridColumn6.Header.VisiblePosition = 3;
      ultraGridColumn6.Width = 131;
      ultraGridColumn6.ForceApplyResources = "Header";
      ultraGridColumn7.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
      ultraGridColumn7.Header.VisiblePosition = 7;
      ultraGridColumn7.Hidden = true;
      ultraGridColumn7.Width = 174;
      ultraGridColumn7.ForceApplyResources = "Header";
      ultraGridColumn8.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      resources.ApplyResources(ultraGridColumn8.Header, "ultraGridColumn8.Header");
      ultraGridColumn8.Header.VisiblePosition = 8;
      ultraGridColumn8.Hidden = true;
      ultraGridColumn8.Width = 101;
      ultraGridColumn8.ForceApplyResources = "Header";
      ultraGridColumn9.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      resources.ApplyResources(ultraGridColumn9.Header, "ultraGridColumn9.Header");
      ultraGridColumn9.Header.VisiblePosition = 9;
      ultraGridColumn9.Width = 74;
      ultraGridColumn9.ForceApplyResources = "Header";
      ultraGridColumn10.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      appearance3.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
      resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
      resources.ApplyResources(appearance3, "appearance3");
      appearance3.ForceApplyResources = "FontData|";
      ultraGridColumn10.Header.Appearance = appearance3;
      ultraGridColumn10.Header.CheckBoxAlignment = Infragistics.Win.UltraWinGrid.HeaderCheckBoxAlignment.Center;
      ultraGridColumn10.Header.CheckBoxSynchronization = Infragistics.Win.UltraWinGrid.HeaderCheckBoxSynchronization.RowsCollection;
      ultraGridColumn10.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
      ultraGridColumn10.Header.VisiblePosition = 0;
      ultraGridColumn10.LockedWidth = true;
      ultraGridColumn10.MaxWidth = 20;
      ultraGridColumn10.MinWidth = 20;
      ultraGridColumn10.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
      ultraGridColumn10.Width = 20;
      ultraGridColumn11.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
      appearance4.ImageHAlign = Infragistics.Win.HAlign.Center;
      appearance4.ImageVAlign = Infragistics.Win.VAlign.Middle;
      resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
      resources.ApplyResources(appearance4, "appearance4");
      appearance4.ForceApplyResources = "FontData|";
      ultraGridColumn11.CellAppearance = appearance4;
      resources.ApplyResources(ultraGridColumn11.Header, "ultraGridColumn11.Header");
      ultraGridColumn11.Header.VisiblePosition = 4;
      ultraGridColumn11.Width = 65;
      ultraGridColumn11.ForceApplyResources = "Header";
      ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumn8,
            ultraGridColumn9,
            ultraGridColumn10,
            ultraGridColumn11});
      this.ultraGridUsers.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
      this.ultraGridUsers.DisplayLayout.MaxRowScrollRegions = 1;
      this.ultraGridUsers.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
      this.ultraGridUsers.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
      this.ultraGridUsers.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
      this.ultraGridUsers.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
      this.ultraGridUsers.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
      this.ultraGridUsers.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
      this.ultraGridUsers.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
      this.ultraGridUsers.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
      this.ultraGridUsers.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
      this.ultraGridUsers.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
      this.ultraGridUsers.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
      resources.ApplyResources(this.ultraGridUsers, "ultraGridUsers");
      this.ultraGridUsers.Name = "ultraGridUsers";
      // 
      // GatewayUsersControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.ultraGridUsers);
      this.Name = "GatewayUsersControl";
      ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceUsers)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ultraGridUsers)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSourceUsers;
    private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridUsers;
  }
}
