using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;

namespace TelneLor.Server.AdminConsole.RoleOtiProxy
{
	partial class OtiProxySessionsControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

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
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_OTIProxy SessionId");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_OTIProxy CreationDate");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_OTIProxy LastModified");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_OTIProxy IpAdress");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_OTIProxy SessionState");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_OTIProxy UserName");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn7 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_OTIProxy Traffic");
			Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn8 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("ColumnKey_Select");
			Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_OTIProxy SessionId");
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OtiProxySessionsControl));
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_OTIProxy CreationDate");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_OTIProxy LastModified");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_OTIProxy IpAdress");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_OTIProxy SessionState");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_OTIProxy UserName", -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_OTIProxy Traffic");
			Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("ColumnKey_Select");
			this.ultraDataSourceOTIProxy = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
			this.ultraGridSessionOTIProxy = new Infragistics.Win.UltraWinGrid.UltraGrid();
			((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceOTIProxy)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGridSessionOTIProxy)).BeginInit();
			this.SuspendLayout();
			// 
			// ultraDataSourceOTIProxy
			// 
			ultraDataColumn2.DataType = typeof(System.DateTime);
			ultraDataColumn1.DataType = typeof(System.DateTime);
			ultraDataColumn7.DataType = typeof(long);
			ultraDataColumn8.DataType = typeof(bool);
			this.ultraDataSourceOTIProxy.Band.Columns.AddRange(new object[] {
            ultraDataColumn3,
            ultraDataColumn2,
            ultraDataColumn1,
            ultraDataColumn4,
            ultraDataColumn5,
            ultraDataColumn6,
            ultraDataColumn7,
            ultraDataColumn8});
			// 
			// ultraGridSessionOTIProxy
			// 
			this.ultraGridSessionOTIProxy.DataSource = this.ultraDataSourceOTIProxy;
			this.ultraGridSessionOTIProxy.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
			resources.ApplyResources(ultraGridColumn1.Header, "ultraGridColumn1.Header");
			ultraGridColumn1.Header.VisiblePosition = 1;
			ultraGridColumn1.Width = 88;
			ultraGridColumn1.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn2.Header, "ultraGridColumn2.Header");
			ultraGridColumn2.Header.VisiblePosition = 2;
			ultraGridColumn2.Width = 151;
			ultraGridColumn2.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn3.Header, "ultraGridColumn3.Header");
			ultraGridColumn3.Header.VisiblePosition = 3;
			ultraGridColumn3.Width = 121;
			ultraGridColumn3.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn4.Header, "ultraGridColumn4.Header");
			ultraGridColumn4.Header.VisiblePosition = 4;
			ultraGridColumn4.Width = 112;
			ultraGridColumn4.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn5.Header, "ultraGridColumn5.Header");
			ultraGridColumn5.Header.VisiblePosition = 5;
			ultraGridColumn5.Width = 120;
			ultraGridColumn5.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
			ultraGridColumn6.Header.VisiblePosition = 6;
			ultraGridColumn6.Width = 80;
			ultraGridColumn6.ForceApplyResources = "Header";
			resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
			ultraGridColumn7.Header.VisiblePosition = 7;
			ultraGridColumn7.Width = 155;
			ultraGridColumn7.ForceApplyResources = "Header";
			ultraGridColumn8.CellActivation = Infragistics.Win.UltraWinGrid.Activation.Disabled;
			resources.ApplyResources(ultraGridColumn8.Header, "ultraGridColumn8.Header");
			ultraGridColumn8.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
			ultraGridColumn8.Header.VisiblePosition = 0;
			ultraGridColumn8.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
			ultraGridColumn8.Width = 17;
			ultraGridColumn8.ForceApplyResources = "Header";
			ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn1,
            ultraGridColumn2,
            ultraGridColumn3,
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumn8});
			this.ultraGridSessionOTIProxy.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
			this.ultraGridSessionOTIProxy.DisplayLayout.MaxRowScrollRegions = 1;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.CellSelect;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
			this.ultraGridSessionOTIProxy.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
			this.ultraGridSessionOTIProxy.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
			this.ultraGridSessionOTIProxy.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
			this.ultraGridSessionOTIProxy.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
			resources.ApplyResources(this.ultraGridSessionOTIProxy, "ultraGridSessionOTIProxy");
			this.ultraGridSessionOTIProxy.Name = "ultraGridSessionOTIProxy";
			// 
			// OtiProxySessionsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ultraGridSessionOTIProxy);
			this.Name = "OtiProxySessionsControl";
			((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceOTIProxy)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ultraGridSessionOTIProxy)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private UltraDataSource ultraDataSourceOTIProxy;
		private UltraGrid ultraGridSessionOTIProxy;
	}
}
