/*
 * Shows the OTI proxy sessions in a grid and lets the operator terminate selected sessions or
 * reload the list. The constructor builds the designer layout, wires grid events, then applies
 * captions, date formats and default sorting. RefreshTabOTIProxySession empties the data source
 * and adds one row per session from OtiSessionList, looking up each login name.
 * TerminateSelectedOTIProxySession lets the host veto, asks for confirmation, stops each selected
 * session, reloads the list and reselects the previous IDs. Row selection is mirrored into the
 * checkbox column, and each selection change or termination raises ToolbarIconsStateChanged so the
 * host can update its toolbar.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using static TelneLor.Server.Common.ExceptionHandler;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;
using PostExceptionAction = TelneLor.Server.Common.ExceptionHandler.PostExceptionAction;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole.RoleOtiProxy
{
	public partial class OtiProxySessionsControl : UserControl
	{
		#region Members

		/// <summary>
		/// One logger shared by every instance, created in the static constructor.
		/// </summary>
		private static readonly ISWLogger _log;
		/// <summary>
		/// These keys must equal the column keys created in InitializeComponent, or lookups by key
		/// will not find the columns.
		/// </summary>
		private const string ColumnKeySelect = "ColumnKey_Select";
		private const string ColumnKey_OTIProxyCreationDate = "ColumnKey_OTIProxy CreationDate";
		private const string ColumnKey_OTIProxyLastModified = "ColumnKey_OTIProxy LastModified";
		private const string ColumnKey_OTIProxySessionId = "ColumnKey_OTIProxy SessionId";
		private const string ColumnKey_OTIProxyUserName = "ColumnKey_OTIProxy UserName";
		private const string TabKeyOTIProxySessions = "Key_OTIProxy_Sessions";

		#endregion

		#region Events

		public event EventHandler ToolbarIconsStateChanged;
		/// <summary>
		/// Handlers can set Cancel to stop the terminate or refresh before it touches the grid.
		/// </summary>
		public event EventHandler<CancelEventArgs> BeforeTerminateSelectedSession;
		public event EventHandler<CancelEventArgs> BeforeRefreshSessionDetails;

		#endregion

		#region Constructor / dtor

		static OtiProxySessionsControl()
		{
			_log = new SWLogger();
		}

		public OtiProxySessionsControl()
		{
			// Must run first, because AttachEvents and SetUpGrid use the grid it creates.
			InitializeComponent();

			AttachEvents();
			SetUpGrid();
		}

		private void AttachEvents()
		{
			ultraGridSessionOTIProxy.KeyDown += ultraGrid_KeyDown;
			ultraGridSessionOTIProxy.AfterSelectChange += ultraGridSessionOTIProxy_AfterSelectChange;
			ultraGridSessionOTIProxy.MouseUp += ultraGrid_MouseUp;
			// A second KeyDown handler on the same grid: the first handles Ctrl+A, this one
			// handles Delete and F5.
			ultraGridSessionOTIProxy.KeyDown += ultraGridSessionsOTIProxy_KeyDown;
		}

		private void SetUpGrid()
		{
			// hide checkbox-selector-column's header
			ultraGridSessionOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Width = 20;
			ultraGridSessionOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Header.Caption = string.Empty;

			// prevent selection-chkbox from having focus rectangle
			Utils.NoFocusRect drawFilter = new Utils.NoFocusRect();
			ultraGridSessionOTIProxy.DrawFilter = drawFilter;

			ultraGridSessionOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKeySelect].CellClickAction = CellClickAction.RowSelect;

			// Combines the current culture's patterns; under en-US, "M/d/yyyy" and "h:mm:ss tt"
			// give "M/d/yyyy h:mm:ss tt". The culture is read once, at construction.
			string formatDateTime = string.Format("{0} {1}",
													Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern,
													Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern);

			ultraGridSessionOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKey_OTIProxyCreationDate].Format = formatDateTime;
			ultraGridSessionOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKey_OTIProxyLastModified].Format = formatDateTime;

			// set default sorting
			ultraGridSessionOTIProxy.ConfigureSorting(ColumnKey_OTIProxyUserName);
		}

		#endregion

		#region Public functions

		public void SetGridFocus()
		{
			ultraGridSessionOTIProxy.Focus();
		}

		public void TerminateSelectedOTIProxySession()
		{
			var cancelEventArgs = new CancelEventArgs();
			OnBeforeTerminateSelectedSession(cancelEventArgs);
			if (cancelEventArgs.Cancel) return;

			// store the values of selected items
			var selectedSIDs = ultraGridSessionOTIProxy.GetGridSelectedRowsValues(ColumnKey_OTIProxySessionId);

			// Stays false when the user answers No, so no reload or reselection follows.
			var hasDoneSessionTermination = false;
			var answerToAsk = MessageBox.Show(
												Resources.DWGUICODE_OK0_61,
												Resources.DWGUICODE_OK0_10,
												MessageBoxButtons.YesNo,
												MessageBoxIcon.Question);

			if (DialogResult.Yes == answerToAsk)
			{
				hasDoneSessionTermination = true;

				// ReSharper disable InconsistentNaming
				string SessionID;
				// ReSharper restore InconsistentNaming

				foreach (UltraGridRow selectedRow in ultraGridSessionOTIProxy.Selected.Rows)
				{
					// The SessionId cell holds the string added during refresh.
					SessionID = (string)selectedRow.GetCellValue(ColumnKey_OTIProxySessionId);
					_log.InfoFormat("Terminating session with Id [{0}].", SessionID);
					OtiSession.StopSession(SessionID, true);
					_log.InfoFormat("Session with Id [{0}] has been terminated.", SessionID);
				}
			}

			if (hasDoneSessionTermination)
			{
				RefreshTabOTIProxySession();

				// select again the grid's items that were selected before
				ultraGridSessionOTIProxy.SelectGridRowsWithValues(
																	ColumnKey_OTIProxySessionId,
																	selectedSIDs,
																	TabKeyOTIProxySessions);

				OnToolbarIconsStateChanged();
			}
		}

		public void RefreshTabOTIProxySession()
		{
			_log.InfoFormat("Refreshing list OTI Proxy sessions.");

			var cancelEventArgs = new CancelEventArgs();
			OnBeforeRefreshSessionDetails(cancelEventArgs);
			if (cancelEventArgs.Cancel) return;

			// Clearing first keeps stale sessions from remaining; if loading fails midway, rows
			// added before the failure stay in the grid.
			ultraDataSourceOTIProxy.Rows.Clear();
			// The header checkbox is reset because no rows are selected after a reload.
			ultraGridSessionOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(ultraGridSessionOTIProxy.Rows, CheckState.Unchecked);

			try
			{
				OtiSessionList otiSessionList = OtiSessionList.GetSessionList();
				LicensedUser licensedUser;

				foreach (OtiSession otiSession in otiSessionList)
				{
					// When no licensed user is found, the UserName cell is left null.
					licensedUser = LicensedUser.GetLicensedUser(otiSession.UserId, string.Empty);
					// Values must follow the data source column order: SessionId, CreationDate,
					// LastModified, IpAdress, SessionState, UserName, Traffic, Select. Dates are
					// shown in local time and every new row starts unchecked.
					object[] row =
						{
							// ReSharper disable PossibleNullReferenceException
							// ReSharper disable AssignNullToNotNullAttribute
							otiSession.SessionId,
							otiSession.CreationDate.ToLocalTime(),
							otiSession.LastModified.ToLocalTime(),
							otiSession.IpAddress,
							otiSession.SessionState.ToString(),
							licensedUser == null ? null : licensedUser.LoginName,
							otiSession.Traffic,
							false
							// ReSharper restore PossibleNullReferenceException
							// ReSharper restore AssignNullToNotNullAttribute
						};

					ultraDataSourceOTIProxy.Rows.Add(row);
				}
			}
			catch (Exception ex)
			{
				// The error is shown and execution continues, so the scroll below still runs on
				// whatever rows were loaded.
				AppExceptionHandler.ShowThreadExceptionDialog(ex, PostExceptionAction.Continue);
			}

			if (ultraGridSessionOTIProxy.Rows.Count > 0)
			{
				UltraGridRow firstRow = ultraGridSessionOTIProxy.Rows[0];
				ultraGridSessionOTIProxy.ActiveRowScrollRegion.ScrollRowIntoView(firstRow);
			}
		}

		#endregion

		#region Private functions

		private void OnBeforeRefreshSessionDetails(CancelEventArgs args)
		{
			// Raised only when a handler is attached; with none, Cancel stays false and the
			// operation proceeds.
			if (BeforeRefreshSessionDetails != null)
				BeforeRefreshSessionDetails(this, args);
		}

		private void OnBeforeTerminateSelectedSession(CancelEventArgs args)
		{
			if (BeforeTerminateSelectedSession != null)
				BeforeTerminateSelectedSession(this, args);
		}

		private void OnToolbarIconsStateChanged()
		{
			if (ToolbarIconsStateChanged != null)
				ToolbarIconsStateChanged(this, EventArgs.Empty);
		}

		#endregion

		# region UI events

		private void ultraGrid_KeyDown(object sender, KeyEventArgs e)
		{
			var ultraGrid = (UltraGrid)sender;
			switch (e.KeyCode)
			{
				case Keys.A:
					if (e.Control)
					{
						// Check the header's checkbox
						ultraGrid.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(ultraGrid.Rows, CheckState.Checked);
						ultraGrid.SelectAllGridRowsIfHeaderChecked(ColumnKeySelect);
					}
					break;
			}
		}

		private void ultraGrid_MouseUp(object sender, MouseEventArgs e)
		{
			var ultraGrid = (UltraGrid)sender;
			// Applies the selection implied by the clicked checkboxes.
			ultraGrid.HandleSelectionUsingCheckboxes(ColumnKeySelect);
		}

		private void ultraGridSessionsOTIProxy_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Delete:
					TerminateSelectedOTIProxySession();
					break;
				case Keys.F5:
					RefreshTabOTIProxySession();
					break;
			}
		}

		private void ultraGridSessionOTIProxy_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
		{
			foreach (UltraGridRow row in ultraGridSessionOTIProxy.Rows)
			{
				// Keeps each Select checkbox equal to the row's selection, whether the selection
				// came from a click, keyboard or code.
				row.Cells[ColumnKeySelect].Value = row.Selected;
			}
			OnToolbarIconsStateChanged();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gives the host direct access to the grid.
		/// </summary>
		public UltraGrid Grid
		{
			get { return ultraGridSessionOTIProxy; }
		}

		#endregion

	}
}
