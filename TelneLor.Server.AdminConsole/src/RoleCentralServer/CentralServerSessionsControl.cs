/*
 * Lists the central server's licensed sessions in a read-only grid and lets the user end selected
 * ones. RefreshTabCentralServerSessions rebuilds the grid's data source from LicensedSessionList.
 * TerminateSelectedCentralServerSession releases each selected session by its ticket, then
 * refreshes the grid and reselects rows by the ticket values it saved beforehand. Row selection
 * and the check box column are kept in step: a selection change writes each row's Selected state
 * into its check box cell, and Ctrl+A and mouse-up work the other way through grid extensions.
 * Both public actions first raise a cancelable event so the host can veto them, and
 * ToolbarIconsStateChanged tells the host that the selection may have changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Infragistics.Win.UltraWinGrid;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class CentralServerSessionsControl : UserControl
    {
        /// <summary>
        /// These keys match the column keys given to the grid and data source columns in
        /// InitializeComponent, and every keyed Columns and Cells lookup below relies on them.
        /// </summary>
        private const string ColumnKeyCentralServerSessionUser = "ColumnKey_CentralServerSession User";
        private const string ColumnKeySelect = "ColumnKey_Select";
        private const string ColumnKeyCentralServerSessionTicket = "ColumnKey_CentralServerSession Ticket";
        private const string ColumnKeyCentralServerSessionConsoleType = "ColumnKey_CentralServerSession ConsoleType";
        private const string ColumnKeyCentralServerSessionCreationTime = "ColumnKey_CentralServerSession CreationTime";
        private const string ColumnKeyCentralServerSessionLastRefresh = "ColumnKey_CentralServerSession LastRefresh";
        /// <summary>
        /// Used only as an argument to SelectGridRowsWithValues after a termination.
        /// </summary>
        private const string TabKeyCentralServerSessions = "Key_CentralServer_Sessions";
        private static readonly ISWLogger _log = new SWLogger();

        public event EventHandler ToolbarIconsStateChanged;
        public event EventHandler<CancelEventArgs> BeforeTerminateSelectedSession;
        public event EventHandler<CancelEventArgs> BeforeRefreshSessionDetails;

        /// <summary>
        /// InitializeComponent must run first, because AttachEvents and SetUpGrid both reach the
        /// grid and columns it creates.
        /// </summary>
        public CentralServerSessionsControl()
        {
            InitializeComponent();
            AttachEvents();
            SetUpGrid();
        }

        /// <summary>
        /// Two KeyDown handlers are attached: one handles Ctrl+A and the other handles Delete and
        /// F5. They run in the order they are attached.
        /// </summary>
        private void AttachEvents()
        {
            ultraGridSessionsCentralServer.KeyDown += UltraGrid_KeyDown;
            ultraGridSessionsCentralServer.AfterSelectChange += UltraGridSessionsCentralServer_AfterSelectChange;
            ultraGridSessionsCentralServer.BeforeCellActivate += UltraGrid_BeforeCellActivate;
            ultraGridSessionsCentralServer.MouseUp += UltraGrid_MouseUp;
            ultraGridSessionsCentralServer.KeyDown += UltraGridSessionsCentralServer_KeyDown;
        }

        private void SetUpGrid()
        {
            // Set up grid header captions
            ultraGridSessionsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Header.Caption = string.Empty; // header for check box column is empty

            Utils.NoFocusRect nofocusRect = new Utils.NoFocusRect();
            ultraGridSessionsCentralServer.DrawFilter = nofocusRect;

            // Application does it's own checkbox handling for this column.
            ultraGridSessionsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKeySelect].CellClickAction = CellClickAction.Edit;

            // Combines the current thread culture's short date and long time patterns, for example
            // "M/d/yyyy h:mm:ss tt" under en-US. The culture is read once, when the control is
            // built.
            var timeFormat = string.Format("{0} {1}", Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern, Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern);
            ultraGridSessionsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKeyCentralServerSessionCreationTime].Format = timeFormat;
            ultraGridSessionsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKeyCentralServerSessionLastRefresh].Format = timeFormat;

            // Set up column sorting functionality
            ultraGridSessionsCentralServer.ConfigureSorting(ColumnKeyCentralServerSessionUser);
        }

        private void OnToolbarIconsStateChanged()
        {
            if (ToolbarIconsStateChanged != null)
            {
                ToolbarIconsStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Subscribers may set args.Cancel. The caller reads it after this returns and stops if it
        /// is set.
        /// </summary>
        private void OnBeforeRefreshSessionDetails(CancelEventArgs args)
        {
            if (BeforeRefreshSessionDetails != null)
            {
                BeforeRefreshSessionDetails(this, args);
            }
        }

        private void OnBeforeTerminateSelectedSession(CancelEventArgs args)
        {
            if (BeforeTerminateSelectedSession != null)
            {
                BeforeTerminateSelectedSession(this, args);
            }
        }

        /// <summary>
        /// Ctrl+A checks the header check box across all rows, then selects every row through the
        /// extension. Every other key falls through unhandled.
        /// </summary>
        private void UltraGrid_KeyDown(object sender, KeyEventArgs e)
        {
            var grid = (UltraGrid)sender;
            switch (e.KeyCode)
            {
                case Keys.A:
                    if (e.Control)
                    {
                        grid.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(grid.Rows, CheckState.Checked);
                        grid.SelectAllGridRowsIfHeaderChecked(ColumnKeySelect);
                    }
                    break;
            }
        }

        /// <summary>
        /// Delete still goes through the veto event and the confirmation dialog inside
        /// TerminateSelectedCentralServerSession.
        /// </summary>
        private void UltraGridSessionsCentralServer_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    TerminateSelectedCentralServerSession();
                    break;
                case Keys.F5:
                    RefreshTabCentralServerSessions();
                    break;
            }
        }

        /// <summary>
        /// Every cell activation is cancelled, so no cell becomes active or editable. The Select
        /// column changes only through this class's code and the grid extensions.
        /// </summary>
        private void UltraGrid_BeforeCellActivate(object sender, CancelableCellEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Visits every top-level row and writes true or false, so rows that lose their selection
        /// also lose their check mark.
        /// </summary>
        private void UltraGridSessionsCentralServer_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // Change the values of the checkboxes of selected rows.
            foreach (UltraGridRow row in ultraGridSessionsCentralServer.Rows)
            {
                row.Cells[ColumnKeySelect].Value = row.Selected;
            }
            OnToolbarIconsStateChanged();
        }

        /// <summary>
        /// Runs after every mouse button release and passes the Select column key to the extension.
        /// </summary>
        private void UltraGrid_MouseUp(object sender, MouseEventArgs e)
        {
            var grid = (UltraGrid)sender;
            grid.HandleSelectionUsingCheckboxes(ColumnKeySelect);
        }

        /// <summary>
        /// The veto event is raised before the selection is read or the license is checked, so a
        /// cancelled call changes nothing.
        /// </summary>
        public void TerminateSelectedCentralServerSession()
        {
            var cancelEventArgs = new CancelEventArgs();
            OnBeforeTerminateSelectedSession(cancelEventArgs);
            if (cancelEventArgs.Cancel)
            {
                return;
            }

            // NOTE: We need to store the selected rows before we begin processing.
            // Operations that cause the grid to update will invalidate selections,
            // so if we need to select rows after the grid has been refreshed, we need to get it's values.
            // This information is being saved into [selectedRowValues], and we need to select the rows when we're done.
            // See usage of CommonExtensions.SelectGridRowsWithValues
            var selectedRowValues = ultraGridSessionsCentralServer.GetGridSelectedRowsValues(ColumnKeyCentralServerSessionTicket);
            // This flag is set before the loop starts. If one release throws partway through, the
            // grid is still refreshed for the sessions already handled.
            bool performRefresh = false;
            try
            {
                // If this throws, control jumps to the catch block with performRefresh still
                // false, so the grid is left as it was.
                RoleHelper.GetLicenseOrThrowException();

                DialogResult confirmResult = MessageBox.Show(Resources.DWGUICODE_OK0_61, Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (confirmResult == DialogResult.Yes)
                {
                    performRefresh = true;

                    foreach (UltraGridRow row in ultraGridSessionsCentralServer.Selected.Rows)
                    {
                        // The data source declares the ticket column as Guid, so this unboxing
                        // cast matches the stored value.
                        var ticket = (Guid)row.GetCellValue(ColumnKeyCentralServerSessionTicket);

                        _log.InfoFormat("Terminating session with Ticket [{0}].", ticket);

                        // A null result means the session no longer exists. That case is logged as
                        // already terminated, not treated as an error.
                        LicensedSession session = LicensedSession.GetLicensedSession(ticket);
                        if (session == null)
                        {
                            _log.InfoFormat("Session with Ticket [{0}] is already terminated.", ticket);
                        }
                        else
                        {
                            session.ReleaseLicensedSession();
                            _log.InfoFormat("Session with Ticket [{0}] has been terminated.", ticket);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during terminated session in central server.", ex);
                AppManagement.AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }

            if (performRefresh)
            {
                // The refresh replaces every row, so earlier selections are gone. Rows are then
                // reselected by the ticket values captured before termination.
                RefreshTabCentralServerSessions();
                ultraGridSessionsCentralServer.SelectGridRowsWithValues(ColumnKeyCentralServerSessionTicket, selectedRowValues, TabKeyCentralServerSessions);
                OnToolbarIconsStateChanged();
            }
        }

        /// <summary>
        /// The veto is checked before anything is cleared, so a cancelled refresh leaves the
        /// current rows in place.
        /// </summary>
        public void RefreshTabCentralServerSessions()
        {
            _log.InfoFormat("Refreshing list of sessions for central server.");

            var cancelEventArgs = new CancelEventArgs();
            OnBeforeRefreshSessionDetails(cancelEventArgs);
            if (cancelEventArgs.Cancel)
            {
                return;
            }

            // Rows are cleared and the header check box is unchecked before the license check. If
            // that check or a later step fails, the grid stays empty or holds only the rows added
            // so far.
            ultraDataSourceSessionsCentralServer.Rows.Clear();
            ultraGridSessionsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(ultraGridSessionsCentralServer.Rows, CheckState.Unchecked);
            try
            {
                RoleHelper.GetLicenseOrThrowException();

                // Maps each added ticket to its console type, so the tooltip pass below can find
                // it. Add throws on a duplicate ticket, and the catch block below handles that.
                var sessionTypes = new Dictionary<Guid, LicensedSession.EConsoleType>();
                // Holds only these two console types. Any other type that passes the MobileGateway
                // filter throws KeyNotFoundException at the lookup below, which stops the loop.
                var consoleTypeDescriptions = new Dictionary<LicensedSession.EConsoleType, string>
                {
                    { LicensedSession.EConsoleType.MRC, Resources.DWGUICODE_LK0_1 },
                    { LicensedSession.EConsoleType.DRS, Resources.DWGUICODE_LK0_2 },
                };

                var licensedSessions = LicensedSessionList.GetLicensedSessions();
                // Internal sessions are not listed.
                foreach (var session in licensedSessions.Where(s => s.ConsoleType != LicensedSession.EConsoleType.MobileGateway))
                {
                    sessionTypes.Add(session.Ticket ,session.ConsoleType);
                    // When no user is found, the login name cell is null and the User column shows
                    // it blank.
                    var user = LicensedUser.GetLicensedUser(session.UserId, string.Empty);
                    // The element order must follow the data source column order set in
                    // InitializeComponent, because Rows.Add fills columns by position.
                    var rowData = new object[]
                    {
                        session.Ticket,  // Value for column [ColumnKeyCentralServerSessionTicket]
                        consoleTypeDescriptions[session.ConsoleType],  // [ColumnKeyCentralServerSessionConsoleType]
                        (user == null ? null : user.LoginName),  // [ColumnKeyCentralServerSessionUser]
                        session.ComputerName,  // [ColumnKey_CentralServerSession ComputerName]
                        session.CreationTime.ToLocalTime(),  // [ColumnKeyCentralServerSessionCreationTime]
                        session.LastRefresh.ToLocalTime(),  // [ColumnKeyCentralServerSessionLastRefresh]
                        false,  // [ColumnKeySelect]
                    };

                    ultraDataSourceSessionsCentralServer.Rows.Add(rowData);
                }

                // The grid rows here come from the data source rows added in this call, so every
                // ticket looked up has an entry in sessionTypes.
                foreach (UltraGridRow row in ultraGridSessionsCentralServer.Rows)
                {
                    if (sessionTypes[(Guid)row.GetCellValue(ColumnKeyCentralServerSessionTicket)] == LicensedSession.EConsoleType.MRC)
                    {
                        row.Cells[ColumnKeyCentralServerSessionConsoleType].ToolTipText = Resources.DWGUICODE_LK0_3;
                    }
                    else if (sessionTypes[(Guid)row.GetCellValue(ColumnKeyCentralServerSessionTicket)] == LicensedSession.EConsoleType.DRS)
                    {
                        row.Cells[ColumnKeyCentralServerSessionConsoleType].ToolTipText = Resources.DWGUICODE_LK0_4;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during refreshing Central Server sessions.", ex);
                AppManagement.AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }

            // Scroll our grid to the first item in the list.
            if (ultraGridSessionsCentralServer.Rows.Count > 0)
            {
                ultraGridSessionsCentralServer.ActiveRowScrollRegion.ScrollRowIntoView(ultraGridSessionsCentralServer.Rows[0]);
            }
        }

        public void SetGridFocus()
        {
            ultraGridSessionsCentralServer.Focus();
        }

        /// <summary>
        /// Exposes the grid itself, so the host can read its selection directly.
        /// </summary>
        public UltraGrid Grid
        {
            get { return ultraGridSessionsCentralServer; }
        }
    }
}
