namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    partial class SelectADGroupWizard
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectADGroupWizard));
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Name", 0, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("IsChecked", 1, null, 1, Infragistics.Win.UltraWinGrid.SortIndicator.Descending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CanonicalName", 2);
            Infragistics.Win.UltraWinEditors.EditorButton editorButton1 = new Infragistics.Win.UltraWinEditors.EditorButton();
            this.buttonSelect = new Infragistics.Win.Misc.UltraButton();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.panelServer = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelCaption = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelLocation = new Infragistics.Win.Misc.UltraLabel();
            this.ultraCheckBoxSSL = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraOptionSetLocation = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.ultraLabelServer = new Infragistics.Win.Misc.UltraLabel();
            this.textServer = new System.Windows.Forms.TextBox();
            this.ultraLabelUserName = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelPassword = new Infragistics.Win.Misc.UltraLabel();
            this.textUserName = new System.Windows.Forms.TextBox();
            this.textPassword = new System.Windows.Forms.TextBox();
            this.ultraLabelUserNameDescription = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelServerDescription = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelPasswordDescription = new Infragistics.Win.Misc.UltraLabel();
            this.panelGroup = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.ultraLabelGroupCaption = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraGridGroups = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraLabel9 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraTextSearch = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.buttonBack = new Infragistics.Win.Misc.UltraButton();
            this.ultraLabelStateServer = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelStateGroups = new Infragistics.Win.Misc.UltraLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panelServer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCheckBoxSSL)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetLocation)).BeginInit();
            this.panelGroup.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridGroups)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextSearch)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // panelServer
            // 
            resources.ApplyResources(this.panelServer, "panelServer");
            this.panelServer.Controls.Add(this.tableLayoutPanel1);
            this.panelServer.Name = "panelServer";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.ultraLabel5, 0, 11);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabel3, 2, 12);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabel2, 0, 9);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelCaption, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelLocation, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.ultraCheckBoxSSL, 2, 11);
            this.tableLayoutPanel1.Controls.Add(this.ultraOptionSetLocation, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabel1, 2, 10);
            this.tableLayoutPanel1.Controls.Add(this.textBoxPort, 2, 9);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelServer, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.textServer, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelUserName, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelPassword, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.textUserName, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.textPassword, 2, 7);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelUserNameDescription, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelServerDescription, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.ultraLabelPasswordDescription, 2, 8);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ultraLabel5
            // 
            resources.ApplyResources(this.ultraLabel5, "ultraLabel5");
            this.ultraLabel5.Name = "ultraLabel5";
            // 
            // ultraLabel3
            // 
            resources.ApplyResources(this.ultraLabel3, "ultraLabel3");
            appearance7.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
            resources.ApplyResources(appearance7, "appearance7");
            appearance7.ForceApplyResources = "FontData|";
            this.ultraLabel3.Appearance = appearance7;
            this.ultraLabel3.Name = "ultraLabel3";
            // 
            // ultraLabel2
            // 
            resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
            this.ultraLabel2.Name = "ultraLabel2";
            // 
            // ultraLabelCaption
            // 
            resources.ApplyResources(this.ultraLabelCaption, "ultraLabelCaption");
            this.tableLayoutPanel1.SetColumnSpan(this.ultraLabelCaption, 3);
            this.ultraLabelCaption.Name = "ultraLabelCaption";
            this.ultraLabelCaption.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabelLocation
            // 
            resources.ApplyResources(this.ultraLabelLocation, "ultraLabelLocation");
            this.ultraLabelLocation.Name = "ultraLabelLocation";
            // 
            // ultraCheckBoxSSL
            // 
            resources.ApplyResources(this.ultraCheckBoxSSL, "ultraCheckBoxSSL");
            this.ultraCheckBoxSSL.Name = "ultraCheckBoxSSL";
            this.ultraCheckBoxSSL.CheckedChanged += new System.EventHandler(this.ultraCheckBoxSSL_CheckedChanged);
            // 
            // ultraOptionSetLocation
            // 
            resources.ApplyResources(this.ultraOptionSetLocation, "ultraOptionSetLocation");
            this.ultraOptionSetLocation.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem1.CheckState = System.Windows.Forms.CheckState.Checked;
            valueListItem1.DataValue = true;
            resources.ApplyResources(valueListItem1, "valueListItem1");
            valueListItem1.ForceApplyResources = "";
            valueListItem2.DataValue = false;
            resources.ApplyResources(valueListItem2, "valueListItem2");
            valueListItem2.ForceApplyResources = "";
            this.ultraOptionSetLocation.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2});
            this.ultraOptionSetLocation.ItemSpacingVertical = 10;
            this.ultraOptionSetLocation.MinColumnWidth = 222;
            this.ultraOptionSetLocation.Name = "ultraOptionSetLocation";
            this.ultraOptionSetLocation.TextIndentation = 5;
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            appearance2.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.ultraLabel1.Appearance = appearance2;
            this.ultraLabel1.Name = "ultraLabel1";
            // 
            // textBoxPort
            // 
            resources.ApplyResources(this.textBoxPort, "textBoxPort");
            this.textBoxPort.Name = "textBoxPort";
            // 
            // ultraLabelServer
            // 
            resources.ApplyResources(this.ultraLabelServer, "ultraLabelServer");
            this.ultraLabelServer.Name = "ultraLabelServer";
            // 
            // textServer
            // 
            resources.ApplyResources(this.textServer, "textServer");
            this.textServer.Name = "textServer";
            // 
            // ultraLabelUserName
            // 
            resources.ApplyResources(this.ultraLabelUserName, "ultraLabelUserName");
            this.ultraLabelUserName.Name = "ultraLabelUserName";
            // 
            // ultraLabelPassword
            // 
            resources.ApplyResources(this.ultraLabelPassword, "ultraLabelPassword");
            this.ultraLabelPassword.Name = "ultraLabelPassword";
            // 
            // textUserName
            // 
            resources.ApplyResources(this.textUserName, "textUserName");
            this.textUserName.Name = "textUserName";
            // 
            // textPassword
            // 
            resources.ApplyResources(this.textPassword, "textPassword");
            this.textPassword.Name = "textPassword";
            this.textPassword.UseSystemPasswordChar = true;
            // 
            // ultraLabelUserNameDescription
            // 
            resources.ApplyResources(this.ultraLabelUserNameDescription, "ultraLabelUserNameDescription");
            appearance6.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            this.ultraLabelUserNameDescription.Appearance = appearance6;
            this.ultraLabelUserNameDescription.Name = "ultraLabelUserNameDescription";
            // 
            // ultraLabelServerDescription
            // 
            resources.ApplyResources(this.ultraLabelServerDescription, "ultraLabelServerDescription");
            appearance8.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance8.FontData, "appearance8.FontData");
            resources.ApplyResources(appearance8, "appearance8");
            appearance8.ForceApplyResources = "FontData|";
            this.ultraLabelServerDescription.Appearance = appearance8;
            this.ultraLabelServerDescription.Name = "ultraLabelServerDescription";
            // 
            // ultraLabelPasswordDescription
            // 
            resources.ApplyResources(this.ultraLabelPasswordDescription, "ultraLabelPasswordDescription");
            appearance5.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            resources.ApplyResources(appearance5, "appearance5");
            appearance5.ForceApplyResources = "FontData|";
            this.ultraLabelPasswordDescription.Appearance = appearance5;
            this.ultraLabelPasswordDescription.Name = "ultraLabelPasswordDescription";
            // 
            // panelGroup
            // 
            resources.ApplyResources(this.panelGroup, "panelGroup");
            this.panelGroup.Controls.Add(this.tableLayoutPanel2);
            this.panelGroup.Name = "panelGroup";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.ultraLabelGroupCaption, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.ultraLabel6, 0, 4);
            this.tableLayoutPanel2.Controls.Add(this.ultraGridGroups, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.ultraLabel9, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.ultraTextSearch, 2, 4);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // ultraLabelGroupCaption
            // 
            resources.ApplyResources(this.ultraLabelGroupCaption, "ultraLabelGroupCaption");
            this.tableLayoutPanel2.SetColumnSpan(this.ultraLabelGroupCaption, 3);
            this.ultraLabelGroupCaption.Name = "ultraLabelGroupCaption";
            this.ultraLabelGroupCaption.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabel6
            // 
            resources.ApplyResources(this.ultraLabel6, "ultraLabel6");
            this.ultraLabel6.Name = "ultraLabel6";
            // 
            // ultraGridGroups
            // 
            resources.ApplyResources(this.ultraGridGroups, "ultraGridGroups");
            this.tableLayoutPanel2.SetColumnSpan(this.ultraGridGroups, 3);
            this.ultraGridGroups.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn5.Header.VisiblePosition = 1;
            ultraGridColumn5.SortComparisonType = Infragistics.Win.UltraWinGrid.SortComparisonType.CaseInsensitive;
            ultraGridColumn5.Width = 169;
            ultraGridColumn6.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
            ultraGridColumn6.DataType = typeof(bool);
            resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
            ultraGridColumn6.Header.CheckBoxSynchronization = Infragistics.Win.UltraWinGrid.HeaderCheckBoxSynchronization.Band;
            ultraGridColumn6.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
            ultraGridColumn6.Header.VisiblePosition = 0;
            ultraGridColumn6.LockedWidth = true;
            ultraGridColumn6.MaxWidth = 35;
            ultraGridColumn6.MinWidth = 35;
            ultraGridColumn6.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            ultraGridColumn6.Width = 35;
            ultraGridColumn6.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
            ultraGridColumn7.Header.VisiblePosition = 2;
            ultraGridColumn7.Width = 222;
            ultraGridColumn7.ForceApplyResources = "Header";
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7});
            this.ultraGridGroups.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridGroups.DisplayLayout.MaxRowScrollRegions = 1;
            this.ultraGridGroups.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ultraGridGroups.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridGroups.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            this.ultraGridGroups.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.ultraGridGroups.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridGroups.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridGroups.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridGroups.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.ultraGridGroups.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.ultraGridGroups.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridGroups.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
            this.ultraGridGroups.Name = "ultraGridGroups";
            this.ultraGridGroups.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnCellChangeOrLostFocus;
            this.ultraGridGroups.BeforeCellActivate += new Infragistics.Win.UltraWinGrid.CancelableCellEventHandler(this.ultraGridGroups_BeforeCellActivate);
            this.ultraGridGroups.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ultraGridGroups_KeyDown);
            // 
            // ultraLabel9
            // 
            resources.ApplyResources(this.ultraLabel9, "ultraLabel9");
            this.tableLayoutPanel2.SetColumnSpan(this.ultraLabel9, 3);
            this.ultraLabel9.Name = "ultraLabel9";
            // 
            // ultraTextSearch
            // 
            resources.ApplyResources(this.ultraTextSearch, "ultraTextSearch");
            resources.ApplyResources(editorButton1, "editorButton1");
            this.ultraTextSearch.ButtonsRight.Add(editorButton1);
            this.ultraTextSearch.Name = "ultraTextSearch";
            this.ultraTextSearch.ValueChanged += new System.EventHandler(this.ultraTextSearch_ValueChanged);
            this.ultraTextSearch.EditorButtonClick += new Infragistics.Win.UltraWinEditors.EditorButtonEventHandler(this.ultraTextSearch_EditorButtonClick);
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // ultraLabelStateServer
            // 
            resources.ApplyResources(this.ultraLabelStateServer, "ultraLabelStateServer");
            this.ultraLabelStateServer.Name = "ultraLabelStateServer";
            this.ultraLabelStateServer.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabelStateGroups
            // 
            resources.ApplyResources(this.ultraLabelStateGroups, "ultraLabelStateGroups");
            this.ultraLabelStateGroups.Name = "ultraLabelStateGroups";
            this.ultraLabelStateGroups.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Black;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Name = "label1";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.ultraPictureBox1);
            this.panel1.Controls.Add(this.label2);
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
            this.ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.ultraPictureBox1.UseAppStyling = false;
            this.ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // SelectADGroupWizard
            // 
            this.AcceptButton = this.buttonSelect;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraLabelStateGroups);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ultraLabelStateServer);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.panelServer);
            this.Controls.Add(this.panelGroup);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectADGroupWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectADGroupWizard_FormClosing);
            this.panelServer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraCheckBoxSSL)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetLocation)).EndInit();
            this.panelGroup.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridGroups)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTextSearch)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Infragistics.Win.Misc.UltraButton buttonSelect;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private System.Windows.Forms.Label labelSeparator;
        private System.Windows.Forms.Panel panelServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabelCaption;
        private Infragistics.Win.Misc.UltraLabel ultraLabelServerDescription;
        private System.Windows.Forms.TextBox textServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabelServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabelPasswordDescription;
        private System.Windows.Forms.TextBox textPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabelPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabelUserNameDescription;
        private System.Windows.Forms.TextBox textUserName;
        private Infragistics.Win.Misc.UltraLabel ultraLabelUserName;
        private Infragistics.Win.Misc.UltraButton buttonBack;
        private Infragistics.Win.Misc.UltraLabel ultraLabelStateServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabelStateGroups;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelGroup;
        private Infragistics.Win.Misc.UltraLabel ultraLabelGroupCaption;
        private Infragistics.Win.Misc.UltraLabel ultraLabel9;
        private Infragistics.Win.Misc.UltraLabel ultraLabelLocation;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetLocation;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private System.Windows.Forms.TextBox textBoxPort;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckBoxSSL;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTextSearch;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridGroups;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    }
}
