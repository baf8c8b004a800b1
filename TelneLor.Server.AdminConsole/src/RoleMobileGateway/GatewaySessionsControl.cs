/*
 * Lists mobile gateway sessions in a grid where rows can be picked by row selection or by a
 * checkbox column, and lets the user view or terminate them. Refresh, show-details and terminate
 * each raise a cancelable Before event first so a host can veto the action, then check the gateway
 * license and call the session business objects. Any exception from those calls goes to the
 * application exception dialog and is not rethrown. Selection changes keep the checkbox column in
 * step with the selected rows and raise ToolbarIconsStateChanged, so a host can update its
 * toolbar. A confirmed termination reloads the list and reselects the same session IDs.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using TelneLor.Server.AdminConsole.Properties;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
    public partial class GatewaySessionsControl : UserControl
    {
        #region Constants

        /// <summary>
        /// These keys are used by InitializeComponent for both the data source columns and the grid
        /// columns, and SetUpGrid and the handlers look columns up by them, so each string must
        /// stay identical in every place that uses it.
        /// </summary>
        private const string ColumnKeySelect = "ColumnKey_Select";
        private const string ColumnKeySessionsGatewayUser = "ColumnKey_Login Name";
        private const string ColumnKeySessionsMobileClientIP = "ColumnKey_Source IP";
        private const string ColumnKeySessionsHost = "ColumnKey_Target";
        private const string ColumnKeySessionsStartTime = "ColumnKey_Start Time";
        private const string ColumnKeySessionsLastActivity = "ColumnKey_Last Activity";
        private const string ColumnKeySessionsSendReceived = "ColumnKey_Traffic";
        private const string ColumnKeySessionsID = "ColumnKey_Session ID";

        /// <summary>
        /// Passed only to SelectGridRowsWithValues when rows are reselected after a termination.
        /// </summary>
        private const string TabKeySessions = "Key_Sessions";

        #endregion


        #region Fields

        private static readonly ISWLogger _log = new SWLogger();
        #endregion


        #region Events

        /// <summary>
        /// Raised after every selection change and after a confirmed termination.
        /// </summary>
        public event EventHandler ToolbarIconsStateChanged;

        /// <summary>
        /// Occurs before the details for the selected sessions are going to be displayed.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeShowSelectedSessionDetails;

        /// <summary>
        /// Occurs before the details for a gateway session are going to be displayed.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeShowGatewaySessionDetails;

        /// <summary>
        /// Occurs before the selected session session(s) are going to be terminated.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeTerminateSelectedSession;

        /// <summary>
        /// Occurs before the list of sessions is refreshed.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeRefreshSessionDetails;

        #endregion


        #region Constructor

        /// <summary>
        /// InitializeComponent must run first, because AttachEvents and SetUpGrid use the grid and
        /// its band columns, which that method creates.
        /// </summary>
        public GatewaySessionsControl()
        {
            InitializeComponent();
            AttachEvents();
            SetUpGrid();
        }

        private void AttachEvents()
        {
            // Two KeyDown handlers are attached and both run on each key press: this one handles
            // Ctrl+A, while UltraGridSessions_KeyDown below handles Return, Delete and F5.
            this.ultraGridSessions.KeyDown += new KeyEventHandler(UltraGrid_KeyDown);
            this.ultraGridSessions.AfterSelectChange += new AfterSelectChangeEventHandler(UltraGridSessions_AfterSelectChange);
            this.ultraGridSessions.BeforeCellActivate += new CancelableCellEventHandler(UltraGrid_BeforeCellActivate);
            this.ultraGridSessions.DoubleClickRow += new DoubleClickRowEventHandler(UltraGridSessions_DoubleClickRow);
            this.ultraGridSessions.KeyDown += new KeyEventHandler(UltraGridSessions_KeyDown);
            this.ultraGridSessions.MouseUp += new MouseEventHandler(UltraGrid_MouseUp);
        }

        /// <summary>
        /// The widths set here replace the widths set in the designer once the control is built.
        /// </summary>
        private void SetUpGrid()
        {
            // set column width
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Width = 20;
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySessionsHost].Width = 130;
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySessionsMobileClientIP].Width = 125;
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySessionsStartTime].Width = 140;
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySessionsLastActivity].Width = 140;
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySessionsGatewayUser].Width = 180;
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySessionsSendReceived].Width = 100;

            // The blank caption leaves only the header checkbox visible in the narrow select
            // column.
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Header.Caption = string.Empty;
            var noFocus = new Utils.NoFocusRect();
            this.ultraGridSessions.DrawFilter = noFocus;

            // The grid-wide click action is RowSelect, but this column is switched to Edit.
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySelect].CellClickAction = CellClickAction.Edit;

            // The designer also gives the login-name column an ascending sort indicator.
            this.ultraGridSessions.ConfigureSorting(ColumnKeySessionsGatewayUser);
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Raises the <see cref="E:BeforeRefreshSessionDetails"/> event.
        /// </summary>
        /// <param name="args">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
        private void OnBeforeRefreshSessionDetails(CancelEventArgs args)
        {
            // A handler can set args.Cancel, and each public caller returns early when it is set.
            if (BeforeRefreshSessionDetails != null) BeforeRefreshSessionDetails(this, args);
        }

        /// <summary>
        /// Raises the <see cref="E:BeforeTerminateSelectedSession"/> event.
        /// </summary>
        /// <param name="args">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
        private void OnBeforeTerminateSelectedSession(CancelEventArgs args)
        {
            if (BeforeTerminateSelectedSession != null) BeforeTerminateSelectedSession(this, args);
        }

        /// <summary>
        /// Raises the <see cref="E:BeforeShowSelectedSessionDetails"/> event.
        /// </summary>
        /// <param name="args">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
        private void OnBeforeShowSelectedSessionDetails(CancelEventArgs args)
        {
            if (BeforeShowSelectedSessionDetails != null) BeforeShowSelectedSessionDetails(this, args);
        }

        /// <summary>
        /// Raises the <see cref="E:BeforeShowGatewaySessionDetails"/> event.
        /// </summary>
        /// <param name="args">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
        private void OnBeforeShowGatewaySessionDetails(CancelEventArgs args)
        {
            if (BeforeShowGatewaySessionDetails != null) BeforeShowGatewaySessionDetails(this, args);
        }

        /// <summary>
        /// Raises the <see cref="E:ToolbarIconsStateChanged"/> event.
        /// </summary>
        private void OnToolbarIconsStateChanged()
        {
            if (ToolbarIconsStateChanged != null) ToolbarIconsStateChanged(this, EventArgs.Empty);
        }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Writes every row's Selected flag into its checkbox cell, so that checked rows always
        /// match selected rows, whatever caused the change.
        /// </summary>
        private void UltraGridSessions_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            foreach (UltraGridRow row in this.ultraGridSessions.Rows)
            {
                row.Cells[ColumnKeySelect].Value = row.Selected;                
            }

            this.OnToolbarIconsStateChanged();
        }

        /// <summary>
        /// On Ctrl+A, checks the header checkbox for the grid's rows and then selects rows through
        /// the extension, which is given the select column. The header state is set first, before
        /// the selection call.
        /// </summary>
        void UltraGrid_KeyDown(object sender, KeyEventArgs e)
        {
            var gridTasks = (UltraGrid)sender;
            switch (e.KeyCode)
            {
                case Keys.A:
                    if (e.Control)
                    {
                        gridTasks.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(gridTasks.Rows, CheckState.Checked);
                        gridTasks.SelectAllGridRowsIfHeaderChecked(ColumnKeySelect);
                    }
                    break;
            }
        }

        /// <summary>
        /// Every cell activation is cancelled, so no cell becomes active or editable. Together with
        /// NoEdit and AllowUpdate set to false, this keeps the grid read-only.
        /// </summary>
        void UltraGrid_BeforeCellActivate(object sender, CancelableCellEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Goes through ShowSelectedSessionDetails so that BeforeShowSelectedSessionDetails fires
        /// for double-clicks as well.
        /// </summary>
        void UltraGridSessions_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            this.ShowSelectedSessionDetails();
        }

        void UltraGridSessions_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    // Only opens details when a row is selected, because ShowGatewaySessionDetails
                    // reads Selected.Rows[0].
                    if (this.ultraGridSessions.Selected.Rows.Count > 0)
                        this.ShowSelectedSessionDetails();
                    break;

                case Keys.Delete:
                    // Delete goes straight to TerminateSelectedSession, which asks for
                    // confirmation before anything is terminated.
                    this.TerminateSelectedSession();
                    break;

                case Keys.F5:
                    this.RefreshTabSessions();
                    break;
            }
        }

        void UltraGrid_MouseUp(object sender, MouseEventArgs e)
        {
            var gridTasks = (UltraGrid)sender;
            // Hands the click to the extension so that selection can follow the checkbox column.
            gridTasks.HandleSelectionUsingCheckboxes(ColumnKeySelect);
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Sets the focus to the sessions grid.
        /// </summary>
        public void SetGridFocus()
        {
            this.ultraGridSessions.Focus();
        }

        /// <summary>
        /// Refreshes the list of sessions.
        /// </summary>
        public void RefreshTabSessions()
        {
            _log.InfoFormat("Refreshing list of sessions.");
            var args = new CancelEventArgs();
            // A handler that cancels leaves the current rows and the header state untouched.
            this.OnBeforeRefreshSessionDetails(args);
            if (args.Cancel)
                return;

            // The old rows are cleared and the header checkbox is unchecked before loading. If the
            // license check or GetSessions throws, the grid stays empty, or holds the rows added
            // before the failure, while the image pass and scroll below still run.
            this.ultraDataSourceSessions.Rows.Clear();
            this.ultraGridSessions.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(
                this.ultraGridSessions.Rows, CheckState.Unchecked);

            // This exact string instance is stored for empty IPs, because the image pass below
            // compares cell values by reference and not by content.
            var notSetString = Resources.DWGUICODE_OK0_14;

            try
            {
                MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

                var sessions = SessionList.GetSessions();
                foreach (var session in sessions)
                {
                    // Counts traffic in both directions. For example, 1000 bytes sent to the agent
                    // plus 500 bytes sent to the client gives 1500, which is passed to
                    // FormatTransmissionValue.
                    var bytesTransmited = session.BytesSentToAgent + session.BytesSentToClient;

                    // The element order must match the data source columns added in
                    // InitializeComponent: ID, user, IP, target, start, last activity, traffic,
                    // select. Times are converted to local time, and the checkbox starts
                    // unchecked.
                    var sessionsRow = new object[]
                    {
                        session.ID,
                        session.LoginName,
                        string.IsNullOrEmpty(session.MobileClientIpAddress) ? notSetString : session.MobileClientIpAddress,
                        session.TargetAgent,
                        session.CreationTime.ToLocalTime(),
                        session.LastActivityTime.ToLocalTime(),
                        Utils.FormatTransmissionValue(bytesTransmited, true),
                        false
                    };

                    this.ultraDataSourceSessions.Rows.Add(sessionsRow);
                }
            }
            catch (Exception exc)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(exc, TelneLor.Server.Common.ExceptionHandler.PostExceptionAction.Continue);
            }

            var downImage = Resources.Sessions_Status_Down_16;
            var upImage = Resources.Sessions_Status_Up_16;
            foreach (UltraGridRow row in this.ultraGridSessions.Rows)
            {
                var ipCell = row.Cells[ColumnKeySessionsMobileClientIP];
                // Cells holding the placeholder instance get the down image; every other row,
                // including one whose IP text happens to match, gets the up image.
                if ((object)ipCell.Value == (object)notSetString)
                {
                    ipCell.Appearance.Image = downImage;
                }
                else
                {
                    ipCell.Appearance.Image = upImage;
                }
            }

            // Scroll to the top
            if (this.ultraGridSessions.Rows.Count > 0)
            {
                var firstRow = this.ultraGridSessions.Rows[0];
                this.ultraGridSessions.ActiveRowScrollRegion.ScrollRowIntoView(firstRow);
            }
        }

        /// <summary>
        /// Shows the details for the selected sessions - if more than one session is selected, only the details of the first one is shown.
        /// </summary>
        public void ShowSelectedSessionDetails()
        {
            var args = new CancelEventArgs();
            // This is the first of two cancelable events; ShowGatewaySessionDetails raises
            // BeforeShowGatewaySessionDetails next, and either handler can stop the dialog.
            this.OnBeforeShowSelectedSessionDetails(args);
            if (args.Cancel)
                return;

            this.ShowGatewaySessionDetails();
        }

        /// <summary>
        /// Shows the details of the first selected gateway session.
        /// </summary>
        public void ShowGatewaySessionDetails()
        {
            var args = new CancelEventArgs();
            this.OnBeforeShowGatewaySessionDetails(args);
            if (args.Cancel)
                return;

            try
            {
                MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

                // Only the first selected row is used. With no selection this index throws, and
                // the catch below shows the exception dialog.
                var selectedRow = ultraGridSessions.Selected.Rows[0];
                // The ID column is typed as Guid in the designer, so the cast matches what the
                // refresh loop stores.
                var sessionID = (Guid)selectedRow.GetCellValue(ColumnKeySessionsID);

                _log.InfoFormat("Showing details for session with ID [{0}].", sessionID);
                var selectedSession = TelneLor.Server.RoleMobileGateway.BusinessObjects.Session.GetSession(sessionID);

                // A null result, meaning the session is no longer found, shows a warning instead
                // of the details form.
                if (selectedSession != null)
                {
                    var sessionDetailsForm = new SessionDetailsForm(selectedSession);
                    // Modal: control returns here only after the details form closes.
                    sessionDetailsForm.ShowDialog();
                }
                else
                {
                    _log.Info("The selected session no longer exists.");
                    MessageBox.Show(Resources.DWGUICODE_OK0_60, Resources.DWGUICODE_OK0_10, 
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception exc_)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(exc_, TelneLor.Server.Common.ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Terminates the selected session(s).
        /// </summary>
        public void TerminateSelectedSession()
        {
            var cancelArgs = new CancelEventArgs();
            this.OnBeforeTerminateSelectedSession(cancelArgs);
            if (cancelArgs.Cancel)
                return;

            // The selected IDs are captured before anything changes, because the refresh after
            // termination clears all rows and the selection; they are used afterwards to reselect
            // rows by ID.
            var selectedRows = this.ultraGridSessions.GetGridSelectedRowsValues(ColumnKeySessionsID);
            var wasTerminateSelectedSessionsCompleted = false;

            try
            {
                MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

                var result = MessageBox.Show(Resources.DWGUICODE_OK0_61, Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    // The flag is set as soon as the user confirms and before any call, so the
                    // list is refreshed even if a termination throws partway through the loop.
                    wasTerminateSelectedSessionsCompleted = true;

                    foreach (UltraGridRow row in this.ultraGridSessions.Selected.Rows)
                    {
                        var sessionID = (Guid)row.GetCellValue(ColumnKeySessionsID);
                        _log.InfoFormat("Terminating session with ID [{0}].", sessionID);

                         // A false result means the session was already gone. It is only logged,
                         // and the user sees no message.
                         var sessionExisted = TelneLor.Server.RoleMobileGateway.BusinessObjects.Session.TerminateSession(sessionID);

                        if (sessionExisted)
                        {
                            _log.InfoFormat("Session with ID [{0}] has been terminated.", sessionID);
                        }
                        else
                        {
                            _log.InfoFormat("Termination of session with ID [{0}] failed - session does not exist.", sessionID);
                        }
                    }
                }               
            }
            catch (Exception exc_)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(exc_, TelneLor.Server.Common.ExceptionHandler.PostExceptionAction.Continue);
            }

            // Choosing No, or a failed license check, skips the refresh, reselection and toolbar
            // event.
            if (wasTerminateSelectedSessionsCompleted == true)
            {
                this.RefreshTabSessions();
                this.ultraGridSessions.SelectGridRowsWithValues(ColumnKeySessionsID, selectedRows, TabKeySessions);
                this.OnToolbarIconsStateChanged();
            }
        }

        #endregion

        /// <summary>
        /// Exposes the inner grid so a host can work with it directly.
        /// </summary>
        public UltraGrid Grid
        {
            get { return this.ultraGridSessions; }
        }
    }
}
