/*
 * Shows one session's details in a small modal dialog, as property and value rows in a read-only
 * grid. The constructor first builds the controls in InitializeComponent, then fills the data
 * source one row at a time through AddDetailsRow. It then walks the grid rows and sets an up or
 * down image on the client IP row, which it finds by a hidden ID column. Pressing Ctrl+C in the
 * grid copies every row to the clipboard as text.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinDataSource;
using System.Globalization;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole
{
    public class SessionDetailsForm : Form
    {            
        /// <summary>
        /// Values for the hidden ID column. Only the client IP row gets RowIdMobileClientIP, so the
        /// image loop can find that row without relying on its caption.
        /// </summary>
        private const string RowIdGeneral = "0";
        private const string RowIdMobileClientIP = "1";
 
        /// <summary>
        /// Each key names both a grid column and a data-source column, so the grid binds by
        /// matching these names.
        /// </summary>
        private const string ColumnKeyId = "Key_ID";
        private const string ColumnKeyProperty = "Key_Property";
        private const string ColumnKeyValue = "Key_Value";

        private System.ComponentModel.IContainer components;
        private UltraGrid ultraGridSessionDetails;
        private UltraDataSource ultraDataSourceSessionDetails;
        private Label labelTitle;
        private UltraButton buttonClose;
        private Label labelSeparator;

        public SessionDetailsForm(Session session)
        {
            InitializeComponent();

            // These columns exist only after InitializeComponent has run, and these widths replace
            // the 259 and 257 set there.
            ultraGridSessionDetails.DisplayLayout.Bands[0].Columns[ColumnKeyProperty].Width = 100;
            ultraGridSessionDetails.DisplayLayout.Bands[0].Columns[ColumnKeyValue].Width = 100;
            Utils.NoFocusRect drawFilter = new Utils.NoFocusRect();
            ultraGridSessionDetails.DrawFilter = drawFilter;
            
            // Row: Session ID
            AddDetailsRow(Resources.DWGUICODE_OK0_77, session.ID.ToString(), RowIdGeneral);
            // Row: Target Agent
            AddDetailsRow(Resources.DWGUICODE_OK0_78, session.TargetAgent, RowIdGeneral);
            // Row: Mobile Client IPV4 Address
            string downString = Resources.DWGUICODE_OK0_87;
            // A null or empty address shows the resource text used for a down client instead of a
            // blank cell.
            string formattedMobileClientIp = (string.IsNullOrEmpty(session.MobileClientIpAddress) ? downString : session.MobileClientIpAddress);
            AddDetailsRow(Resources.DWGUICODE_OK0_79, formattedMobileClientIp, RowIdMobileClientIP);
            // Row: Login Name
            AddDetailsRow(Resources.DWGUICODE_OK0_80, session.LoginName, RowIdGeneral);
            // Row: Started
            AddDetailsRow(Resources.DWGUICODE_OK0_81, session.CreationTime.ToLocalTime().ToString("G", CultureInfo.CurrentCulture), RowIdGeneral);
            // Row: Last Activity
            AddDetailsRow(Resources.DWGUICODE_OK0_82, session.LastActivityTime.ToLocalTime().ToString("G", CultureInfo.CurrentCulture), RowIdGeneral);
            // Row: Duration
            TimeSpan sessionDuration = (session.LastActivityTime - session.CreationTime).Duration();
            // Hours come from the truncated TotalHours, so they do not wrap at 24; 26 h 5 min 7 s
            // shows as "26:05:07". Duration() keeps the value non-negative even if the two times
            // are out of order.
            string durationDisplayString = String.Format("{0:0}:{1:00}:{2:00}", Math.Truncate(sessionDuration.TotalHours), sessionDuration.Minutes, sessionDuration.Seconds);
            AddDetailsRow(Resources.DWGUICODE_OK0_83, durationDisplayString, RowIdGeneral);
            // Row: Total Bytes
            AddDetailsRow(Resources.DWGUICODE_OK0_84, Utils.FormatTransmissionValue(session.BytesSentToAgent + session.BytesSentToClient, true), RowIdGeneral);
            // Row: Bytes sent from client
            AddDetailsRow(Resources.DWGUICODE_OK0_85, Utils.FormatTransmissionValue(session.BytesSentToAgent, true), RowIdGeneral);
            // Row: Bytes sent from agent
            AddDetailsRow(Resources.DWGUICODE_OK0_86, Utils.FormatTransmissionValue(session.BytesSentToClient, true), RowIdGeneral);

            // Update the Mobile Client IPV4 Address row with images
            foreach (UltraGridRow row in ultraGridSessionDetails.Rows)
            {
                // The ID cell is always set by AddDetailsRow, so the cast reads a string.
                string rowID = (string)row.GetCellValue(ColumnKeyId);
                if (rowID == RowIdMobileClientIP)
                {
                    UltraGridCell mobileClientIPRowValueCell = row.Cells[ColumnKeyValue];
                    // The cast to object makes this a reference comparison, not a string-equality
                    // test.
                    if (mobileClientIPRowValueCell.Value == (object)downString)
                    {
                        mobileClientIPRowValueCell.Appearance.Image = Resources.Sessions_Status_Down_16;
                    }
                    else
                    {
                        mobileClientIPRowValueCell.Appearance.Image = Resources.Sessions_Status_Up_16;
                    }
                }
            }
        }

        /// <summary>
        /// Values must follow the data source's column order: property, then value, then ID.
        /// </summary>
        private void AddDetailsRow(string property, string value, string rowId)
        {
            object[] sessionRowValues = new object[] { property, value, rowId };

            ultraDataSourceSessionDetails.Rows.Add(sessionRowValues);
        }

        /// <summary>
        /// Each row becomes one "Property: Value" line, in the grid's current row order.
        /// </summary>
        private void ultraGridSessionDetails_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.C)
            {
                StringBuilder sessionDetails = new StringBuilder();
                foreach (UltraGridRow row in ultraGridSessionDetails.Rows)
                {
                    string property = (string)row.GetCellValue(ColumnKeyProperty);
                    string value = (string)row.GetCellValue(ColumnKeyValue);

                    sessionDetails.Append(property);
                    sessionDetails.Append(": ");
                    sessionDetails.AppendLine(value);
                }
                
                string sessionDetailsString = sessionDetails.ToString();

                // An empty grid gives an empty string, and the clipboard is left alone because
                // Clipboard.SetText rejects empty text.
                if (!String.IsNullOrEmpty(sessionDetailsString))
                {
                    Clipboard.SetText(sessionDetailsString);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the data source, so disposing the container also releases it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only, selects one whole row at a time, and hides the ID column. The
        /// close button is both the accept and the cancel button, so Enter and Esc both close the
        /// dialog with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            UltraGridBand ultraGridBand1 = new UltraGridBand("Band 0", -1);
            UltraGridColumn ultraGridColumn4 = new UltraGridColumn(ColumnKeyProperty);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SessionDetailsForm));
            UltraGridColumn ultraGridColumn5 = new UltraGridColumn(ColumnKeyValue);
            UltraGridColumn ultraGridColumn6 = new UltraGridColumn(ColumnKeyId);
            UltraDataColumn ultraDataColumn1 = new UltraDataColumn(ColumnKeyProperty);
            UltraDataColumn ultraDataColumn2 = new UltraDataColumn(ColumnKeyValue);
            UltraDataColumn ultraDataColumn3 = new UltraDataColumn(ColumnKeyId);
            this.ultraGridSessionDetails = new UltraGrid();
            this.ultraDataSourceSessionDetails = new UltraDataSource(this.components);
            this.labelTitle = new Label();
            this.buttonClose = new UltraButton();
            this.labelSeparator = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSessionDetails)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSessionDetails)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraGridSessionDetails
            // 
            this.ultraGridSessionDetails.DataSource = this.ultraDataSourceSessionDetails;
            this.ultraGridSessionDetails.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            resources.ApplyResources(ultraGridColumn4.Header, "ultraGridColumn4.Header");
            ultraGridColumn4.Header.VisiblePosition = 0;
            ultraGridColumn4.Width = 259;
            ultraGridColumn4.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn5.Header, "ultraGridColumn5.Header");
            ultraGridColumn5.Header.VisiblePosition = 1;
            ultraGridColumn5.Width = 257;
            ultraGridColumn5.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
            ultraGridColumn6.Header.VisiblePosition = 2;
            ultraGridColumn6.Hidden = true;
            ultraGridColumn6.Width = 83;
            ultraGridColumn6.ForceApplyResources = "Header";
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn4,
            ultraGridColumn5,
            ultraGridColumn6});
            this.ultraGridSessionDetails.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridSessionDetails.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.ultraGridSessionDetails.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.ultraGridSessionDetails.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            this.ultraGridSessionDetails.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            this.ultraGridSessionDetails.DisplayLayout.Override.HeaderClickAction = HeaderClickAction.Select;
            this.ultraGridSessionDetails.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            this.ultraGridSessionDetails.DisplayLayout.Override.SelectTypeCol = SelectType.None;
            this.ultraGridSessionDetails.DisplayLayout.Override.SelectTypeRow = SelectType.Single;
            this.ultraGridSessionDetails.DisplayLayout.ScrollBounds = ScrollBounds.ScrollToLastItem;
            this.ultraGridSessionDetails.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            resources.ApplyResources(this.ultraGridSessionDetails, "ultraGridSessionDetails");
            this.ultraGridSessionDetails.Name = "ultraGridSessionDetails";
            this.ultraGridSessionDetails.KeyDown += new KeyEventHandler(this.ultraGridSessionDetails_KeyDown);
            // 
            // ultraDataSourceSessionDetails
            // 
            this.ultraDataSourceSessionDetails.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3});
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            // 
            // labelSeparator
            // 
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.Name = "labelSeparator";
            // 
            // SessionDetailsForm
            // 
            this.AcceptButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.ultraGridSessionDetails);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SessionDetailsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSessionDetails)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSessionDetails)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
