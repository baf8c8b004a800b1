/*
 * Shows the central server's unattended agents in a grid and runs approve, block and delete on the
 * ones the user has picked. RefreshGrid loads the agents as data objects, wraps each in an
 * AgentRowView, binds that list to the grid, and can restore a previous selection by agent ID.
 * Grid row selection and each wrapper's IsSelected flag are kept in step by the selection,
 * cell-activation, header-checkbox and filter handlers. The bulk actions and the CanExecute checks
 * read only IsSelected, so the grid selection must be mirrored into it first.
 * ToolbarIconsStateChanged tells the host to query the CanExecute methods again.
 */
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Infragistics.Shared;
using Infragistics.Win.SupportDialogs.FilterUIProvider;
using Infragistics.Win.UltraWinGrid;
using Csla;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class UnattendedEndpointsUserControl : UserControl
    {
        public UnattendedEndpointsUserControl()
        {
            InitializeComponent();

            // Replaces the grid's draw filter with Utils.NoFocusRect for all painting.
            ultraGridCentralServerAgents.DrawFilter = new Utils.NoFocusRect();

            // The filter provider is created here so its AfterMenuPopulate event can be hooked to
            // trim the menus of the IsOnline and Status columns.
            var filterUiProvider = new UltraGridFilterUIProvider();
            ultraGridCentralServerAgents.DisplayLayout.Override.FilterUIProvider = filterUiProvider;

            filterUiProvider.AfterMenuPopulate += new AfterMenuPopulateEventHandler(excelLikeFilter_AfterMenuPopulate);

            ultraGridCentralServerAgents.AfterRowFilterChanged += ultraGridCentralServerAgents_AfterRowFilterChanged;
        }

        /// <summary>
        /// Keeps only the selected rows that are still visible after a filter change, so rows
        /// hidden by the new filter stop counting as selected. The KeyDown handler relies on
        /// selection changes raising the grid's selection handler, and that handler then rebuilds
        /// IsSelected from this reduced set.
        /// </summary>
        private void ultraGridCentralServerAgents_AfterRowFilterChanged(object sender, AfterRowFilterChangedEventArgs e)
        {
            UltraGridRow[] selectedOnPageRows = ultraGridCentralServerAgents.Rows.Where(o => !o.IsFilteredOut && o.Selected).ToArray();

            this.ultraGridCentralServerAgents.Selected.Rows.Clear();
            this.ultraGridCentralServerAgents.Selected.Rows.AddRange(selectedOnPageRows);
        }

        #region Properties 

        /// <summary>
        /// Backing list bound to the grid. It is cleared and refilled in place on every refresh,
        /// and the bulk actions and CanExecute checks read it rather than the grid rows.
        /// </summary>
        private List<AgentRowView> agentList = new List<AgentRowView>();

        /// <summary>
        /// Read-only row view over one agent DTO. Only IsSelected can be written, and its value
        /// lives here, not in the DTO.
        /// </summary>
        public class AgentRowView
        {
            public AgentRowView(UnattendedAgentDTO agent)
            {
                this.agent = agent;
            }

            public UnattendedAgentDTO Agent
            {
                get { return agent; }
            }

            private UnattendedAgentDTO agent;

            /// <summary>
            /// Checkbox column value. It is driven by grid selection rather than by editing the
            /// cell, and it is reset on every refresh because new wrappers are created.
            /// </summary>
            public bool IsSelected { get; set; }

            public string IsOnline
            {
                get
                {
                    // Turns the online flag into display text. The matching icon is set separately
                    // in InitializeRow.
                    return (agent.IsOnline) ?
                               Resources.DWGUICODE_PC0_23 :
                               Resources.DWGUICODE_PC0_24;
                }
            }

            public string ComputerName
            {
                get
                {
                    return agent.ComputerName;
                }
            }

            public string Status
            {
                get
                {
                    // Any status other than the three handled here logs and throws. InitializeRow
                    // does the same, so a new status value needs a case in both places.
                    switch (agent.Status)
                    {
                        case UnattendedAgent.AgentStatus.Pending:
                            return Resources.DWGUICODE_PC0_26;
                        case UnattendedAgent.AgentStatus.Approved:
                            return Resources.DWGUICODE_PC0_25;
                        case UnattendedAgent.AgentStatus.Blocked:
                            return Resources.DWGUICODE_PC0_27;
                        default:
                            Log.Error("AgentStatus has new undefined state.");
                            throw new ArgumentOutOfRangeException("status");
                    }
                }
            }

            public DateTime? LastInSessionDate
            {
                get
                {
                    return agent.LastInSessionDate;
                }
            }

            public string LastInSessionTechName
            {
                get
                {
                    return agent.LastInSessionTechName;
                }
            }

            public string LastInSessionUserName
            {
                get
                {
                    return agent.LastInSessionUserName;
                }
            }
        }

        #endregion 




        #region Events

        private static readonly ISWLogger Log = new SWLogger();

        public event EventHandler ToolbarIconsStateChanged;


        /// <summary>
        /// Fires to notify that the state of the toolbar icons may have changed.
        /// </summary>
        protected virtual void OnToolbarIconsStateChanged()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null reference.
            EventHandler handler = ToolbarIconsStateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion 



        #region Public members 

        /// <summary>
        /// Set by RefreshGrid from the freshly loaded agents. It stays at the previous value until
        /// the next refresh.
        /// </summary>
        public int CountOfPendingAgents
        {
            get;
            private set;
        }

        /// <summary>
        /// Optional set of agent IDs whose rows should be selected again after rebinding. Pass null
        /// or an empty set to leave nothing selected.
        /// </summary>
        public void RefreshGrid(HashSet<Guid> selectedEndpoints = null)
        {
            // Starts empty so that a failed load still runs the rest of the method: the grid is
            // bound to an empty list and CountOfPendingAgents becomes 0.
            List<UnattendedAgentDTO> agents = new List<UnattendedAgentDTO>();
            try
            {
                agents = ProgressForm.WrapWithProgressBar(() =>
                {
                    return UnattendedAgentList.GetUnattendedAgentsByFilterAsDto(null, null);
                });// <-- WrapWithProgressBar
            }
            catch (Exception exc)
            {
                Log.Error("Exception occured during refreshing Central Server Unattended Agents List", exc);
                AppExceptionHandler.ShowThreadExceptionDialog(exc,
                                                              ExceptionHandler.PostExceptionAction.Continue);
            }// <-- Catch 

            // Fresh wrappers are built for each load, so earlier IsSelected flags are dropped.
            // Selection survives only through selectedEndpoints.
            agentList.Clear();

            foreach (var agent in agents)
            {
                agentList.Add(new AgentRowView(agent));
            }

            CountOfPendingAgents = agents.Count(el => el.Status == UnattendedAgent.AgentStatus.Pending);

            // Rebinding the grid drops its row selection, which is why the ID-based restore below
            // is needed.
            ultraGridCentralServerAgents.SetDataBinding(agentList, null, true);

            // Restore selection of active grid rows - we lost them in resetting DataBinding  
            if (selectedEndpoints != null && selectedEndpoints.Count > 0)
            {
                var gridRows = new List<UltraGridRow>();
                foreach (UltraGridRow eRow in ultraGridCentralServerAgents.Rows)
                {
                    var idRow = eRow.ListObject as AgentRowView;
                    // Each bound row is expected to wrap an AgentRowView. The 'as' cast is not
                    // null-checked.
                    if (selectedEndpoints.Contains(idRow.Agent.ID))
                    {
                        gridRows.Add(eRow);
                    }
                }

                if (gridRows.Count > 0)
                {
                    // Adding rows here should raise the selection handler, which sets IsSelected
                    // again. The last matched row is then scrolled into view.
                    ultraGridCentralServerAgents.Selected.Rows.AddRange(gridRows.ToArray());
                    ultraGridCentralServerAgents.ActiveRowScrollRegion.ScrollRowIntoView(gridRows.Last());
                }
            }

            // Update auto-approve banner  
            MainForm.Instance.RefreshAutoApproveBanner();
        }

        private void ultraGridCentralServerAgents_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.A:
                    if (e.Control)
                    {
                        // Select all.
                        // Changes selection in the grid. We don't need selecting code here
                        // because we have handler subscribed for such event. 
                        ultraGridCentralServerAgents.Selected.Rows.AddRange((UltraGridRow[])ultraGridCentralServerAgents.Rows.All);
                    }
                    break;
                case Keys.Delete:
                    // Delete asks for confirmation inside DeleteEndpoints. F5 reloads without
                    // restoring the selection.
                    DeleteEndpoints();
                    break;
                case Keys.F5:
                    RefreshGrid();
                    break;
            }
        }

        /// <summary>
        /// Approve selected endpoint.
        /// </summary>
        public void ApproveEndpoints()
        {
            // Rows that are already approved are skipped. For example, if three rows are selected
            // and one is Approved, two IDs are sent, and after the refresh only those two are
            // selected again.
            var selectedRows = new HashSet<Guid>(agentList
                                                    .Where(o => o.IsSelected && o.Agent.Status != UnattendedAgent.AgentStatus.Approved)
                                                    .Select(o => o.Agent.ID));

            // Each ID becomes a one-element argument array, giving the bulk wrapper one argument
            // set per agent. The lambda is passed along with those arrays.
            var idArray = selectedRows.Select(o => new object[] { o }).ToList();

            // Nothing selected or eligible means no server call and no refresh.
            if (idArray.Count == 0) return;

            try
            {
                Log.InfoFormat("Approving {0} endpoints from Central Server.", idArray.Count);

                var result = ObserverProgressForm.WrapBulkOperationWithProgressBar<bool>(
                        () => UnattendedAgent.ApproveAgent(Guid.Empty),
                        idArray.ToArray(),
                        Resources.DWGUICODE_PC0_28);


                // Failures on single items are reported inside the wrapper, so the cases here only
                // log. A status not listed falls through silently.
                switch (result.ResultStatus)
                {
                    case ObserverProgressForm.ResultType.Ok:
                        {
                            Log.InfoFormat("Approving {0} endpoints on Central Server is done.", idArray.Count);
                        }
                        break;

                    case ObserverProgressForm.ResultType.SomeErrors:
                        {
                            // We only can operate here with .ResultStatus. Messages shown by 
                            // WrapBulkOperationWithProgressBar internally.   

                            Log.Warn("WrapBulkOperationWithProgressBar return ObserverProgressForm.ResultType.SomeErrors");
                        }
                        break;

                    case ObserverProgressForm.ResultType.Canceled:
                        {
                            Log.InfoFormat("Approving {0} endpoints on Central Server was canceled. {1} of {2} was processed.",
                                             idArray.Count, result.CompletedComandsCount, result.TotalCommandsCount);
                        }
                        break;
                }

            }
            catch (Exception exc)
            {
                Log.Error("RoleCentralServer: Failed to approve endpoints.", exc);
                AppExceptionHandler.ShowThreadExceptionDialog(exc, ExceptionHandler.PostExceptionAction.Continue);
            }

            // Selection is restored only for the agents that were sent for approval.
            RefreshGrid(selectedRows);
        }

        /// <summary>
        /// Block selected endpoints.
        /// </summary>
        public void BlockEndpoints()
        {
            // Mirrors ApproveEndpoints: rows that are already blocked are excluded, and only the
            // blocked IDs are selected again after the refresh.
            var selectedRows = new HashSet<Guid>(
                                    agentList.Where(o => o.IsSelected && o.Agent.Status != UnattendedAgent.AgentStatus.Blocked)
                                             .Select(o => o.Agent.ID));  
            
            var idArray = selectedRows.Select(o => new object[] { o }).ToList();
            if (idArray.Count == 0) return;

            try
            {
                Log.InfoFormat("Blocking {0} endpoints from Central Server.", idArray.Count);

                var result = ObserverProgressForm.WrapBulkOperationWithProgressBar<bool>(
                                    () => UnattendedAgent.BlockAgent(Guid.Empty),
                                    idArray.ToArray(),
                                    Resources.DWGUICODE_PC0_29);

                switch (result.ResultStatus)
                {
                    case ObserverProgressForm.ResultType.Ok:
                        {
                            Log.InfoFormat("Blocking {0} endpoints on Central Server is done.", idArray.Count);
                        }
                        break;

                    case ObserverProgressForm.ResultType.SomeErrors:
                        {
                            // We only can operate here with .ResultStatus. Messages shown by 
                            // WrapBulkOperationWithProgressBar internally.   
                            Log.Warn("WrapBulkOperationWithProgressBar return ObserverProgressForm.ResultType.SomeErrors");
                        }
                        break;

                    case ObserverProgressForm.ResultType.Canceled:
                        {
                            Log.InfoFormat("Blocking {0} endpoints on Central Server was canceled. {1} of {2} was processed.",
                                             idArray.Count, result.CompletedComandsCount, result.TotalCommandsCount);
                        }
                        break;
                }

            }
            catch (Exception exc)
            {
                Log.Error("RoleCentralServer: Failed to block endpoints.", exc);
                AppExceptionHandler.ShowThreadExceptionDialog(exc, ExceptionHandler.PostExceptionAction.Continue);
            }

            RefreshGrid(selectedRows);

        }

        /// <summary>
        /// Delete selected endpoint.
        /// </summary>
        public void DeleteEndpoints()
        {
            // Every selected row is deleted, whatever its status.
            var selectedRows = new HashSet<Guid>(
                                    agentList.Where(o => o.IsSelected)
                                             .Select(o => o.Agent.ID));

            var idArray = selectedRows.Select(o => new object[] { o }).ToList();
            if (idArray.Count == 0) return;

            // The count is formatted into the confirmation text. Any answer other than Yes cancels
            // with no server call.
            if (MessageBox.Show(string.Format(Resources.DWGUICODE_PC0_31, idArray.Count),
                                Resources.DWGUICODE_OK0_10,
                                MessageBoxButtons.YesNo, 
                                MessageBoxIcon.Question) != DialogResult.Yes) return;

            try
            {
                Log.InfoFormat("Deleting {0} endpoints from Central Server.", idArray.Count);

                var result = ObserverProgressForm.WrapBulkOperationWithProgressBar<bool>(
                                    () => UnattendedAgent.MarkAsDeleted(Guid.Empty),
                                    idArray.ToArray(),
                                    Resources.DWGUICODE_PC0_30);

                switch (result.ResultStatus)
                {
                    case ObserverProgressForm.ResultType.Ok:
                        {
                            Log.InfoFormat("Deleting {0} endpoints on Central Server is done.", idArray.Count);
                        }
                        break;

                    case ObserverProgressForm.ResultType.SomeErrors:
                        {
                            // We only can operate here with .ResultStatus. Messages shown by 
                            // WrapBulkOperationWithProgressBar internally.   
                            Log.Warn("WrapBulkOperationWithProgressBar return ObserverProgressForm.ResultType.SomeErrors");
                        }
                        break;

                    case ObserverProgressForm.ResultType.Canceled:
                        {
                            Log.InfoFormat("Deleting {0} endpoints on Central Server was canceled. {1} of {2} was processed.",
                                             idArray.Count, result.CompletedComandsCount, result.TotalCommandsCount);
                        }
                        break;
                }

            }
            catch (Exception exc)
            {
                Log.Error("RoleCentralServer: Failed to delete endpoints.", exc);
                AppExceptionHandler.ShowThreadExceptionDialog(exc, ExceptionHandler.PostExceptionAction.Continue);
            }

            // The refresh after a delete restores no selection.
            RefreshGrid(null);
        }


        /// <summary>
        /// Check if at list one selected endpoint is not in Approved status.
        /// </summary>
        /// <returns></returns>
        public bool CanExecuteApprove()
        {
            // Example: with one Approved row and one Blocked row selected, this returns true
            // because of the Blocked row. ApproveEndpoints then sends only the Blocked one.
            bool flag =  agentList.Any(o => o.IsSelected && (o.Agent.Status == UnattendedAgent.AgentStatus.Pending || o.Agent.Status == UnattendedAgent.AgentStatus.Blocked));

            return flag; 
        }

        /// <summary>
        /// Check if at list one selected endpoint has state Pending or Approved.
        /// </summary>
        /// <returns></returns>
        public bool CanExecuteBlock()
        {
            // The counterpart of CanExecuteApprove. It is true when any selected row is not yet
            // Blocked.
            bool flag =  agentList.Any(o => o.IsSelected && (o.Agent.Status == UnattendedAgent.AgentStatus.Pending || o.Agent.Status == UnattendedAgent.AgentStatus.Approved));

            return flag; 
        }

        /// <summary>
        /// Check if at list one endpoint is selected.
        /// </summary>
        /// <returns></returns>
        public bool CanExecuteDelete()
        {
            // This has no status condition, which matches DeleteEndpoints.
            bool flag = agentList.Any(o => o.IsSelected);
            return flag; 
        }

        /// <summary>
        /// Changes focus to Agents grid.
        /// </summary>
        public void SetFocusOnGrid()
        {
            ultraGridCentralServerAgents.Focus();
        }

        #endregion 




        /// <summary>
        /// For the IsOnline and Status columns, removes the first FilterMenuTool from the filter
        /// menu. Other columns keep the full menu.
        /// </summary>
        private void excelLikeFilter_AfterMenuPopulate(object sender, AfterMenuPopulateEventArgs e)
        {
            // FirstOrDefault can return null when no such tool exists, and the Remove call is made
            // in that case too.
            if (e.ColumnFilter.Column.Key == isOnlineKey || e.ColumnFilter.Column.Key == statusKey)
                e.MenuItems.Remove(e.MenuItems.OfType<FilterMenuTool>().FirstOrDefault());
        }

        #region Image rendering 

        /// <summary>
        /// Column keys are taken from the AgentRowView property names, so they match the bound
        /// column keys IsOnline, Status and IsSelected used by the grid layout.
        /// </summary>
        private static string isOnlineKey = Utils.GetPropertyStringName<AgentRowView>(o => o.IsOnline);
        private static string statusKey = Utils.GetPropertyStringName<AgentRowView>(o => o.Status);
        private static string isSelectedKey = Utils.GetPropertyStringName<AgentRowView>(o => o.IsSelected);


        /// <summary>
        /// Shared static bitmaps, assigned by reference to cell appearances for every row.
        /// </summary>
        private static Bitmap onlineBitmap = Resources.Sessions_Status_Up_16;

        private static Bitmap offlineBitmap = Resources.Sessions_Status_Down_16;

        private static Bitmap pendingBitmap = Resources.Endpoint_icons16x16_pendingV1;

        private static Bitmap blockedBitmap = Resources.Endpoint_icons16x16_blocked;

        private static Bitmap approvedBitmap = Resources.syncStatus_ok;


        /// <summary>
        /// Raised for each row as it is bound. It sets the icons next to the online and status
        /// text, based on the wrapped DTO rather than the display strings.
        /// </summary>
        private void ultraGridCentralServerAgents_InitializeRow(object sender, InitializeRowEventArgs e)
        {
            var dataRow = e.Row.ListObject as AgentRowView;

            if (dataRow.Agent.IsOnline)
            {
                e.Row.Cells[isOnlineKey].Appearance.Image = onlineBitmap;
            }
            else
            {
                e.Row.Cells[isOnlineKey].Appearance.Image = offlineBitmap;
            }

            switch (dataRow.Agent.Status)
            {
                case UnattendedAgent.AgentStatus.Pending:
                    {
                        e.Row.Cells[statusKey].Appearance.Image = pendingBitmap;
                    }
                    break;

                case UnattendedAgent.AgentStatus.Approved:
                    {
                        e.Row.Cells[statusKey].Appearance.Image = approvedBitmap;
                    }
                    break;

                case UnattendedAgent.AgentStatus.Blocked:
                    {
                        e.Row.Cells[statusKey].Appearance.Image = blockedBitmap;
                    }
                    break;
                // This throws from inside the grid's row initialization when the status value is
                // unknown.
                default:
                    { Log.Error("AgentStatus has new undefined state."); throw new ArgumentOutOfRangeException("status"); }
            }


        }
        #endregion 




        private void ultraGridCentralServerAgents_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // Set while the header-checkbox handler rewrites the selection, so its own changes do
            // not rebuild IsSelected here.
            if (supressSelectChange) return;

            // Only visible selected rows count. A selected row that is hidden by a filter ends up
            // with IsSelected false.
            var selectedRows = ultraGridCentralServerAgents.Rows.Where(o => o.Selected && !o.IsFilteredOut).ToArray();

            // Turn off all
            foreach (var row in agentList)
            {
                row.IsSelected = false;
            }

            // Select active
            foreach (var row in selectedRows.Select(o => o.ListObject as AgentRowView))
            {
                row.IsSelected = true;
            }

            // Switching the header synchronization off and back to Band makes the header checkbox
            // state be worked out again from the new IsSelected values.
            var checkBoxColumn = ultraGridCentralServerAgents.DisplayLayout.Bands[0].Columns[isSelectedKey];
            checkBoxColumn.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.None;
            checkBoxColumn.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.Band;
            // The toolbar is told after IsSelected is final, so the CanExecute checks see the new
            // state.
            OnToolbarIconsStateChanged();
        }


        #region Disable Check state changing by clicking 

        private void ultraGridCentralServerAgents_BeforeCellActivate(object sender, CancelableCellEventArgs e)
        {
            // Every cell activation is cancelled, which keeps all cells read-only. A click on the
            // checkbox cell instead toggles the row's selection, and the selection handler then
            // updates IsSelected.
            e.Cancel = true;

            if (e.Cell.Column.Key == isSelectedKey)
            {
                e.Cell.Row.Selected = !e.Cell.Row.Selected;
            }
        }

        #endregion 




        /// <summary>
        /// After the header checkbox changes, IsSelected on the visible rows is taken as the
        /// source, and the grid selection is rebuilt to match it.
        /// </summary>
        private void ultraGridCentralServerAgents_AfterHeaderCheckStateChanged(object sender, AfterHeaderCheckStateChangedEventArgs e)
        {
            // This is cleared only at the end. An exception in between would leave selection
            // syncing turned off.
            this.supressSelectChange = true;

            // GetFilteredInNonGroupByRows skips rows hidden by filters, so a header check leaves
            // hidden rows unselected.
            var selectedRows = ultraGridCentralServerAgents.Rows.GetFilteredInNonGroupByRows().Where(o=>(o.ListObject as AgentRowView).IsSelected).ToArray();
            this.ultraGridCentralServerAgents.Selected.Rows.Clear();
            this.ultraGridCentralServerAgents.Selected.Rows.AddRange(selectedRows);

            // Only rows that are visible and selected stay marked for bulk actions.
            var visibleSelected = new HashSet<AgentRowView>(selectedRows.Select(o => o.ListObject as AgentRowView));
            foreach (var row in agentList)
            {
                row.IsSelected = visibleSelected.Contains(row);
            }

            this.supressSelectChange = false;
            OnToolbarIconsStateChanged();
        }

        /// <summary>
        /// This is true only while AfterHeaderCheckStateChanged is running, and it makes
        /// AfterSelectChange return early.
        /// </summary>
        bool supressSelectChange;


    }
}
