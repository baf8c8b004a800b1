/*
 * Lists directory synchronization sources in a grid and lets the user add, edit, delete, queue a
 * manual sync, or stop a running sync for them. RefreshList fetches sources with
 * SyncSourceList.GetSyncSources, wraps each in a SyncSourceRow and rebinds the grid. Almost every
 * action ends by clicking the refresh button in code, so RefreshList is where data, selection, the
 * last-refresh label and action icons are rebuilt. Selection lives both in grid row selection and
 * in each row's Column_Selected flag; the static SelectedChange event and AfterSelectChange copy
 * it between the two. UpdateButtonsState decides which buttons are enabled from the Action flags
 * of the selected rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Common.WinControls;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Infragistics.Win;
using Infragistics.Win.FormattedLinkLabel;
using Infragistics.Win.UltraWinGrid;
using Utils = TelneLor.Server.AdminConsole.Utils;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
	public partial class AdSyncManagerForm : Form
	{
		/// <summary>
		/// 30,000 ms, so the "last refresh" label is rewritten every 30 seconds.
		/// </summary>
		private const int LastRefreshTimerInterval = 30 * 1000;
		private const string CopyErrorKey = "CopyError";
		private const string CopyPathKey = "CopyFilePath";
		/// <summary>
		/// One logger shared by every instance of the form.
		/// </summary>
		private static readonly ISWLogger Log = new SWLogger();
		private static readonly string learnMoreAboutADirectorySyncManagerLinkTarget = Resources.DWGUICODE_VI0_7;
		/// <summary>
		/// The grid column keys come from SyncSourceRow property names, so they match the designer
		/// keys "Column_Selected" and "Column_LastSynchronizationStatus" as long as the properties
		/// keep those names.
		/// </summary>
		private readonly string selectColumnKey;
		private readonly string statusColumnKey;
		/// <summary>
		/// Drives only the elapsed-time label; it does not refresh the data.
		/// </summary>
		private readonly Timer _lastRefreshTimer;
		/// <summary>
		/// Set here and after every RefreshList; UpdateLastRefreshLabel measures elapsed time from
		/// it.
		/// </summary>
		private DateTime _lastRefreshTime;
		/// <summary>
		/// Makes sure the LinkClicked handler is attached only once, even if InitializeLayout is
		/// raised again on a later rebinding.
		/// </summary>
		private bool isDatagridInitialized = false;

		public AdSyncManagerForm()
		{
			this.selectColumnKey = Utils.GetPropertyStringName<SyncSourceRow>(o => o.Column_Selected);
			this.statusColumnKey = Utils.GetPropertyStringName<SyncSourceRow>(o => o.Column_LastSynchronizationStatus);

			InitializeComponent();

			this.ultraGridAdSyncSources.DrawFilter = new Utils.NoFocusRect();
			this.ultraGridAdSyncSources.DisplayLayout.Override.BorderStyleCell = UIElementBorderStyle.Solid;

			// The event is static, so it fires for a checkbox change on any SyncSourceRow
			// instance.
			SyncSourceRow.SelectedChange += this.SyncSourceRow_SelectedChange;

			this._lastRefreshTime = DateTime.Now;
			// The timer is created here but only started in the Load handler, after the first
			// refresh.
			this._lastRefreshTimer = new Timer();
			this._lastRefreshTimer.Tick += (timerSender, timerEvent) => UpdateLastRefreshLabel();
			this._lastRefreshTimer.Interval = LastRefreshTimerInterval;

			// With no rows bound yet, no row is selected and no row has Action None, so all five
			// action buttons start disabled.
			UpdateButtonsState();
		}

		/// <summary>
		/// Raised when a row's checkbox is toggled, and copies every row's Column_Selected flag
		/// into grid selection. Any AfterSelectChange this causes writes the flags back through
		/// SetSelectedWithoutNotification, which does not raise SelectedChange again, so the two
		/// never loop.
		/// </summary>
		private void SyncSourceRow_SelectedChange()
		{
			foreach (UltraGridRow row in this.ultraGridAdSyncSources.Rows)
			{
				SyncSourceRow sourceRow = row.ListObject as SyncSourceRow;

				if (sourceRow.Column_Selected)
					row.Selected = true;
				else
					row.Selected = false;
			}
		}

		#region FORM EVENTS
		private void AdManagerForm_Load(object sender, EventArgs e)
		{
			Utils.NoFocusRect noFocusRectFilter = new Utils.NoFocusRect();
			this.ultraGridAdSyncSources.DrawFilter = noFocusRectFilter;
			// The first data load goes through the refresh button, just like a user refresh.
			this.buttonRefreshGrid.PerformClick();
			this._lastRefreshTimer.Start();
		}

		private void UpdateLastRefreshLabel()
		{
			// Example: a refresh at 10:00:00 and a tick at 10:01:00 pass a one-minute TimeSpan to
			// Utils.FormatTimeDuration.
			string lastRefreshTime = Utils.FormatTimeDuration(DateTime.Now - this._lastRefreshTime);
			this.labelLastRefresh.Text = string.Format(Resources.DWGUICODE_PN0_23, lastRefreshTime);
		}

		#region BUTTONS CLICK EVENTS

		private void buttonAddNewSource_Click(object sender, EventArgs e)
		{
			Log.Debug("Click on button AddNewSource");
			// Add mode passes no source id; the wizard supplies the created SyncSource when it
			// returns OK.
			ADImportSyncWizard wizardForm = new ADImportSyncWizard(ADImportSyncWizard.WizardStrategy.SyncAdd, null);
			if (wizardForm.ShowDialog() == DialogResult.OK)
			{
				SyncSource newSyncSource = wizardForm.SyncSource;
				this.buttonRefreshGrid.PerformClick();
				// After rebinding, the new source is looked up by ID so that only it is selected.
				// If the refresh failed and the row is missing, the selection RefreshList chose is
				// kept.
				UltraGridRow newRow = this.ultraGridAdSyncSources.Rows.FirstOrDefault(o => (o.ListObject as SyncSourceRow).Id == newSyncSource.ID);
				if (newRow != null)
				{
					this.ultraGridAdSyncSources.Selected.Rows.Clear();
					this.ultraGridAdSyncSources.Selected.Rows.Add(newRow);
				}
			}
		}

		private void buttonEditSyncSource_Click(object sender, EventArgs e)
		{
			Log.Debug("Click on button EditSyncSource");
			// The keyboard and double-click paths reach this through PerformClick, so the handler
			// checks Enabled itself and skips the action when the button is disabled.
			if (!this.buttonEditSyncSource.Enabled)
			{
				Log.Debug("Button EditSyncSource disabled, skipping action.");
				return;
			}

			// Safe to index 0 here: Edit is enabled only when exactly one row is selected.
			SyncSourceRow sourceRow = this.ultraGridAdSyncSources.Selected.Rows[0].ListObject as SyncSourceRow;
			try
			{
				ADImportSyncWizard wizardForm = new ADImportSyncWizard(ADImportSyncWizard.WizardStrategy.SyncEdit, sourceRow.Id);
				if (wizardForm.ShowDialog() == DialogResult.OK)
				{
					this.buttonRefreshGrid.PerformClick();
				}
			}
			catch (Exception exception)
			{
				// A failing wizard is logged and reported, and the grid is still refreshed so it
				// shows the current server state.
				string exceptionMessage = String.Format("Error while editing syncSource ID {0}, Exception:{1}", sourceRow.Id, exception.ToString());
				Log.WarnFormat(exceptionMessage);
				MessageBox.Show(Resources.DWGUICODE_YS0_8, Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.buttonRefreshGrid.PerformClick();
			}
		}

		private void buttonDeleteSyncSource_Click(object sender, EventArgs e)
		{
			Log.Debug("Click on button DeleteSyncSource");
			if (!this.buttonDeleteSyncSource.Enabled)
			{
				Log.Debug("Button DeleteSyncSource disabled, skipping action.");
				return;
			}

			if (MessageBox.Show(Resources.DWGUICODE_PC0_1, Resources.DWGUICODE_PC0_6, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				// Deferred query, evaluated by the foreach below over every selected row.
				var sources = this.ultraGridAdSyncSources.Selected.Rows.All.Cast<UltraGridRow>().Select(o => o.ListObject as SyncSourceRow);

				bool errorOccurs = false;

				// Each source is marked on its own, so one failure does not stop the rest; a
				// single warning is shown at the end if any failed.
				foreach (SyncSourceRow row in sources)
				{
					try
					{
						// Only an exception counts as a failure here; the bool result of AddAction
						// is not checked in this handler.
						SyncSource.AddAction(row.Id, SyncSource.SourceActions.MarkForDelete);
					}
					catch (Exception exception)
					{
						string exceptionMessage = String.Format("Error while mark for deleting syncSource ID {0}, Exception:{1}", row.Id, exception.ToString());
						Log.WarnFormat(exceptionMessage);
						errorOccurs = true;
					}
				}

				if (errorOccurs)
				{
					MessageBox.Show(Resources.DWGUICODE_PC0_2, Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				this.buttonRefreshGrid.PerformClick();
			}
		}

		private void buttonSynchronizeSyncSourceNow_Click(object sender, EventArgs e)
		{
			Log.Debug("Click on button SynchronizeSyncSourceNow");
			if (!this.buttonSynchronizeSyncSourceNow.Enabled)
			{
				Log.Debug("Button SynchronizeSyncSourceNow disabled, skipping action.");
				return;
			}

			if (MessageBox.Show(Resources.DWGUICODE_PC0_3, Resources.DWGUICODE_PC0_6, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				IEnumerable<SyncSourceRow> sources = this.ultraGridAdSyncSources.Selected.Rows.All.Cast<UltraGridRow>().Select(o => o.ListObject as SyncSourceRow);

				bool errorOcurs = false;

				foreach (SyncSourceRow row in sources)
				{
					try
					{
						// A false result from AddAction is treated as a failure, the same as an
						// exception.
						if (!SyncSource.AddAction(row.Id, SyncSource.SourceActions.MarkForManualSync))
						{
							string exceptionMessage = String.Format("Error while making syncSource ID {0} to start synchronize now.", row.Id);
							Log.WarnFormat(exceptionMessage);
							errorOcurs = true;
						}
					}
					catch (Exception exception)
					{
						string exceptionMessage = String.Format("Error while making syncSource ID {0} to start synchronize now, Exception:{1}", row.Id, exception.ToString());
						Log.WarnFormat(exceptionMessage);
						errorOcurs = true;
					}
				}

				if (errorOcurs)
				{
					MessageBox.Show(Resources.DWGUICODE_PC0_4, Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				this.buttonRefreshGrid.PerformClick();
			}
		}

		private void buttonSynchronizeAllSyncSourcesNow_Click(object sender, EventArgs e)
		{
			Log.Debug("Click on button SynchronizeAllSyncSourcesNow");
			if (!this.buttonSynchronizeAllSyncSourcesNow.Enabled)
			{
				Log.Debug("Button SynchronizeAllSyncSourcesNow disabled, skipping action.");
				return;
			}

			if (MessageBox.Show(Resources.DWGUICODE_PC0_5, Resources.DWGUICODE_PC0_6, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				bool errorOcurs = false;
				// Starts empty, so if fetching throws, the loop below is skipped and only the
				// warning is shown.
				IEnumerable<SyncSource> sources = Enumerable.Empty<SyncSource>();
				try
				{
					// Uses a fresh server list rather than the grid, and queues only sources with
					// no pending action. Example: three sources with None, Synchronizing and None
					// get two MarkForManualSync requests.
					sources = SyncSourceList.GetSyncSources().Where(o => o.Action == SyncSource.SourceActions.None);
				}
				catch (Exception exception)
				{
					string exceptionMessage = String.Format("Error while getting all syncSources to start synchronize now, Exception:{0}", exception.ToString());
					Log.WarnFormat(exceptionMessage);
					errorOcurs = true;
				}

				if (!errorOcurs)
				{
					foreach (SyncSource source in sources)
					{
						try
						{
							if (!SyncSource.AddAction(source.ID, SyncSource.SourceActions.MarkForManualSync))
							{
								string exceptionMessage = String.Format("Error while making syncSource ID {0} to start synchronize now.", source.ID);
								Log.WarnFormat(exceptionMessage);
								errorOcurs = true;
							}
						}
						catch (Exception exception)
						{
							string exceptionMessage = String.Format("Error while making syncSource ID {0} to start synchronize now, Exception:{1}", source.ID, exception.ToString());
							Log.WarnFormat(exceptionMessage);
							errorOcurs = true;
						}
					}
				}
				if (errorOcurs)
				{
					MessageBox.Show(Resources.DWGUICODE_PC0_4, Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				this.buttonRefreshGrid.PerformClick();
			}
		}

		private void buttonStopSynchronization_Click(object sender, EventArgs e)
		{
			Log.Debug("Click on button StopSynchronization");
			if (!this.buttonStopSynchronization.Enabled)
			{
				Log.Debug("Button StopSynchronization disabled, skipping action.");
				return;
			}

			var dialogResult = MessageBox.Show(Resources.DWGUICODE_VI0_6, Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dialogResult == DialogResult.Yes)
			{
				// The stop requests run inside the progress-bar wrapper.
				ProgressForm.WrapWithProgressBar(() => StopSynchronization());
			}
		}

		/// <summary>
		/// Sends a stop request for each selected source and logs any failure without telling the
		/// user. The result is always true.
		/// </summary>
		private bool StopSynchronization()
		{
			var selectedIds = this.ultraGridAdSyncSources.Selected.Rows.Cast<UltraGridRow>().Select(row => ((SyncSourceRow)row.ListObject).Id);
			foreach (var selectedId in selectedIds)
			{
				try
				{
					Log.InfoFormat("Trying to stop synchronization of Source with id [{0}].", selectedId);
					SyncSource.StopSynchronization(selectedId);
				}
				catch (Exception exception)
				{
					Log.ErrorFormat("Exception happended while stopping synchronization of sources with id [{0}]. {1}, stack trace: {2}", selectedId, exception.Message, exception.StackTrace);
				}
			}

			// RefreshList touches grid controls, so it is routed through InvokeControlAction.
			this.InvokeControlAction(() =>
			{
				RefreshList();
			});

			return true;
		}

		private void buttonRefreshGrid_Click(object sender, EventArgs e)
		{
			Log.Debug("Click on button RefreshGrid");
			RefreshList();
		}

		/// <summary>
		/// Rebuilds the grid from the server and keeps the user's selection across the rebind.
		/// </summary>
		private void RefreshList()
		{
			var rememberedSelectedSources = new List<Guid>();
			try
			{
				// If the license check throws, no ids are remembered and nothing is rebound. The
				// selection and label steps below still run on the old rows.
				RoleHelper.GetLicenseOrThrowException();
				// Ids are recorded before rebinding because SetDataBinding replaces every row
				// object, and the old selection is lost.
				rememberedSelectedSources.AddRange(this.ultraGridAdSyncSources.Selected.Rows.Cast<UltraGridRow>().Select(row => ((SyncSourceRow)row.ListObject).Id));

				SyncSourceList scList = SyncSourceList.GetSyncSources();
				Log.DebugFormat("Received {0} Active Directory Synchronization Sources from Central server.", scList.Count);
				var rows = scList.Select(source => new SyncSourceRow(source)).ToList();
				// The third argument hides columns not defined in the designer layout, so
				// properties such as Id, Action and Enabled stay out of view.
				this.ultraGridAdSyncSources.SetDataBinding(rows, null, true);
			}
			catch (Exception exception)
			{
				Log.Error("Exception occured during refreshing Central Server Active Directory Synchronization Sources.", exception);
				AppExceptionHandler.ShowThreadExceptionDialog(exception);
			}

			// Rows whose ids were selected before are selected again; ids of sources that no
			// longer exist simply match nothing.
			if (rememberedSelectedSources.Any())
			{
				this.ultraGridAdSyncSources.Selected.Rows.AddRange(this.ultraGridAdSyncSources.Rows.All.Cast<UltraGridRow>()
					.Where(row => rememberedSelectedSources.Contains(((SyncSourceRow)row.ListObject).Id)).ToArray());
			}

			// If nothing ends up selected (for example, every previously selected source was
			// deleted), the first row is selected instead, so the buttons have a target.
			if (this.ultraGridAdSyncSources.Selected.Rows.Count > 0)
			{
				this.ultraGridAdSyncSources.ActiveRowScrollRegion.ScrollRowIntoView((UltraGridRow)this.ultraGridAdSyncSources.Selected.Rows.All.Last());
			}
			else if (this.ultraGridAdSyncSources.Rows.Count > 0)
			{
				UltraGridRow firstRow = this.ultraGridAdSyncSources.Rows[0];
				this.ultraGridAdSyncSources.Selected.Rows.Add(firstRow);
			}

			this.ultraGridAdSyncSources.Focus();

			// The timestamp is reset whether the fetch succeeded or failed.
			this._lastRefreshTime = DateTime.Now;
			this.UpdateLastRefreshLabel();
			// Icons live on cell appearances of the new rows, so they must be applied again after
			// each rebind.
			this.UpdateCellsImages();
		}

		/// <summary>
		/// Sets the action-column icon of each row with the same precedence FormatSyncAction uses
		/// for its text. With no action, the schedule type picks the icon; otherwise Synchronizing
		/// wins over MarkForDelete, which wins over MarkForManualSync. For example, Synchronizing
		/// together with MarkForManualSync shows the in-progress icon.
		/// </summary>
		private void UpdateCellsImages()
		{
			foreach (UltraGridRow row in this.ultraGridAdSyncSources.Rows)
			{
				SyncSourceRow sourceRow = row.ListObject as SyncSourceRow;
				var cell = row.Cells[Utils.GetPropertyStringName<SyncSourceRow>(o => o.Column_SyncAction)];
				if (sourceRow.Action == SyncSource.SourceActions.None)
				{
					if (sourceRow.SyncScheduleType == SyncSource.SyncScheduleType.NotSynchronize)
						cell.Appearance.Image = BitmapCache.SyncAction_notScheduled;
					else
						cell.Appearance.Image = BitmapCache.SyncAction_scheduled;
				}
				else
				{
					if (sourceRow.Action.HasFlag(SyncSource.SourceActions.Synchronizing))
					{
						cell.Appearance.Image = BitmapCache.SyncAction_inProgress;
					}
					else if (sourceRow.Action.HasFlag(SyncSource.SourceActions.MarkForDelete))
					{
						cell.Appearance.Image = BitmapCache.SyncAction_delete;
					}
					else if (sourceRow.Action.HasFlag(SyncSource.SourceActions.MarkForManualSync))
					{
						cell.Appearance.Image = BitmapCache.SyncAction_manual;
					}
					else
					{
						cell.Appearance.Image = BitmapCache.SyncAction_unknown;
					}
				}
			}
		}

		#endregion

		#region LABEL LINK CLICK EVENTS
		private void linkLabelKnowledgeBase_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Log.Info("Opening \"Learn more about Active Directory Synchronization Manager\" link.");
			Utils.OpenUrlInBrowser(learnMoreAboutADirectorySyncManagerLinkTarget);
		}
		#endregion

		/// <summary>
		/// Grid selection is the source of truth here. Button states are recomputed, then each
		/// row's flag is set to match through the no-notification setter so
		/// SyncSourceRow_SelectedChange is not raised again.
		/// </summary>
		private void ultraGridAdSyncSources_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
		{
			UpdateButtonsState();

			foreach (UltraGridRow row in this.ultraGridAdSyncSources.Rows.Except(this.ultraGridAdSyncSources.Selected.Rows.Cast<UltraGridRow>()))
			{
				SyncSourceRow sourceRow = row.ListObject as SyncSourceRow;
				sourceRow.SetSelectedWithoutNotification(false);
			}

			foreach (UltraGridRow row in this.ultraGridAdSyncSources.Selected.Rows)
			{
				SyncSourceRow sourceRow = row.ListObject as SyncSourceRow;
				sourceRow.SetSelectedWithoutNotification(true);
			}

			UltraGridColumn selectColumn = this.ultraGridAdSyncSources.DisplayLayout.Bands[0].Columns[this.selectColumnKey];
			// The header checkbox synchronization is switched off and back to RowsCollection, so
			// it is set up again against the row values just changed.
			selectColumn.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.None;
			selectColumn.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.RowsCollection;
		}

		/// <summary>
		/// Enable rules, e.g. with two rows selected, one Synchronizing and one None: Edit is off
		/// because two are selected, Delete and Sync Now are off because one is in progress, Stop
		/// is off because one has no action, and Sync All is on because some row has Action None.
		/// </summary>
		private void UpdateButtonsState()
		{
			Log.Debug("Updating states of buttons.");
			bool isAnySelected = this.ultraGridAdSyncSources.Selected.Rows.Count > 0;
			bool isOnlyOneSelected = this.ultraGridAdSyncSources.Selected.Rows.Count == 1;
			// Despite its name, this turns false only when a selected row carries MarkForDelete.
			bool isAllSelectedHasNoneAction = true;

			bool isAnyInProgress = false;
			bool isAnyManual = false;

			foreach (UltraGridRow row in this.ultraGridAdSyncSources.Selected.Rows.All as object[])
			{
				SyncSource.SourceActions action = ((SyncSourceRow)row.ListObject).Action;
				if (action.HasFlag(SyncSource.SourceActions.MarkForDelete))
					isAllSelectedHasNoneAction = false;
				if (action.HasFlag(SyncSource.SourceActions.Synchronizing))
					isAnyInProgress = true;
				if (action.HasFlag(SyncSource.SourceActions.MarkForManualSync))
					isAnyManual = true;
			}

			// True when at least one selected row has no pending action; this blocks Stop, which
			// needs every selected row to be manual or synchronizing.
			var editable = this.ultraGridAdSyncSources.Selected.Rows.Cast<UltraGridRow>().Any(row => ((SyncSourceRow)row.ListObject).Action == SyncSource.SourceActions.None);
			// Checks all rows, not just the selection, because Sync All works on every idle
			// source.
			var anyEditable = this.ultraGridAdSyncSources.Rows.Cast<UltraGridRow>().Any(row => ((SyncSourceRow)row.ListObject).Action == SyncSource.SourceActions.None);

			this.buttonEditSyncSource.Enabled = isOnlyOneSelected && isAllSelectedHasNoneAction;
			this.buttonDeleteSyncSource.Enabled = isAnySelected && isAllSelectedHasNoneAction && !isAnyInProgress;
			this.buttonSynchronizeSyncSourceNow.Enabled = isAnySelected && !isAnyManual && !isAnyInProgress && isAllSelectedHasNoneAction;
			this.buttonSynchronizeAllSyncSourcesNow.Enabled = anyEditable;
			this.buttonStopSynchronization.Enabled = isAnySelected && !editable && (isAnyManual || isAnyInProgress);
		}

		private void ultraGridAdSyncSources_KeyDown(object sender, KeyEventArgs e)
		{
			var grid = (UltraGrid)sender;

			switch (e.KeyCode)
			{
				case Keys.A:
					if (e.Control)
					{
						// Ctrl+A selects every row; the other keys go through the buttons so their
						// Enabled checks apply.
						grid.Selected.Rows.AddRange((UltraGridRow[])grid.Rows.All);
					}
					break;
				case Keys.Delete:
					this.buttonDeleteSyncSource.PerformClick();
					break;
				case Keys.Insert:
					this.buttonAddNewSource.PerformClick();
					break;
				case Keys.Return:
					this.buttonEditSyncSource.PerformClick();
					break;
				default:
					break;
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// F5 refreshes from anywhere on the form; returning true marks the key as handled.
			if (keyData == Keys.F5)
			{
				this.buttonRefreshGrid.PerformClick();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void ultraGridAdSyncSources_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
		{
			// Double-click is the same as Edit, including its single-selection requirement.
			this.buttonEditSyncSource.PerformClick();
		}

		/// <summary>
		/// Cell activation is cancelled for every column except the status column, whose link must
		/// be clickable. A click in the select column instead flips the row's flag, which updates
		/// grid selection through SelectedChange.
		/// </summary>
		private void ultraGridAdSyncSources_BeforeCellActivate(object sender, CancelableCellEventArgs e)
		{
			if (e.Cell.Column.Key == this.selectColumnKey)
			{
				SyncSourceRow sourceRow = e.Cell.Row.ListObject as SyncSourceRow;
				sourceRow.Column_Selected = !(sourceRow.Column_Selected);
			}
			else if (e.Cell.Column.Key == this.statusColumnKey)
				return;

			e.Cancel = true;
		}

		private void ultraGridAdSyncSources_MouseDown(object sender, MouseEventArgs e)
		{
			// A right-click on an unselected row makes it the only selection. A right-click on a
			// selected row keeps a multi-row selection, and clicks outside any row are ignored.
			if (e.Button == MouseButtons.Right)
			{
				UIElement uiElement = this.ultraGridAdSyncSources.DisplayLayout.UIElement.ElementFromPoint(e.Location);

				if (uiElement == null)
					return;

				RowUIElement rowUI = uiElement.GetAncestor(typeof(RowUIElement)) as RowUIElement;

				if (rowUI == null)
					return;

				UltraGridRow row = rowUI.Row;

				if (row.Selected)
					return;

				this.ultraGridAdSyncSources.Selected.Rows.Clear();
				row.Selected = true;
			}
		}

		/// <summary>
		/// Hooks the status column's formatted-link editor (the designer gives the column the
		/// FormattedTextEditor style) so its links open log files.
		/// </summary>
		private void ultraGridAdSyncSources_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			if (this.isDatagridInitialized)
			{
				return;
			}
			this.isDatagridInitialized = true;
			var logFileColumn = e.Layout.Bands[0].Columns[this.statusColumnKey];
			var linkEditor = logFileColumn.Editor as FormattedLinkEditor;
			linkEditor.LinkClicked += (linkSender, linkArgs) =>
			{
				// The default link handling is turned off, and the href from
				// FormatLastStatusMessage is passed to OpenLogFile.
				linkArgs.AddToVisitedLinks = false;
				linkArgs.OpenLink = false;
				OpenLogFile((string)linkArgs.LinkRef);
				// Relies on the clicked cell's row being active, and makes it the selected row
				// again after the log is opened.
				this.ultraGridAdSyncSources.ActiveRow.Activate();
				this.ultraGridAdSyncSources.ActiveRow.Selected = true;
			};
		}

		/// <summary>
		/// Opens a local file directly if the path exists; otherwise downloads it from the server
		/// and opens a temporary copy. An empty or whitespace name throws.
		/// </summary>
		private void OpenLogFile(string fileName)
		{
			if (string.IsNullOrWhiteSpace(fileName))
			{
				throw new ArgumentException("filename");
			}

			// File exists - show it.
			if (File.Exists(fileName))
			{
				Log.Info("Try to show SyncSource synchronization log file.");
				System.Diagnostics.Process.Start(fileName);
				return;
			}

			// File doesn't exists, try to download it.
			Log.Info("Try to download SyncSource synchronization log file.");
			// The download runs inside the progress-bar wrapper, and its State picks the branch
			// below.
			var response = ProgressForm.WrapWithProgressBar(() => FileTransfer.Download(fileName));
			switch (response.State)
			{
				case FileTransfer.ResponseState.OK:
					// Only the last path segment is kept, e.g. "logs\sync.log" becomes "sync.log"
					// in the temp folder, overwriting any earlier copy of that name.
					var tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(fileName));
					File.WriteAllBytes(tempPath, response.GetData());
					Log.Info("Try to show SyncSource synchronization log file");
					System.Diagnostics.Process.Start(tempPath);
					break;
				case FileTransfer.ResponseState.FileNotFound:
					Log.Warn("SyncSource synchronization log file not found on server side.");
					MessageBox.Show(string.Format(Resources.DWGUICODE_PC0_16, fileName), Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
				case FileTransfer.ResponseState.FileExtensionNotAllowed:
					Log.Warn("SyncSource synchronization log file has extension which is not allowed.");
					MessageBox.Show(string.Format(Resources.DWGUICODE_PC0_17, fileName), Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
				case FileTransfer.ResponseState.InternalError:
					Log.Warn("Unknown internal error occur during downloading syncSource synchronization log file.");
					MessageBox.Show(string.Format(Resources.DWGUICODE_PC0_17, fileName), Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
				default:
					Log.Warn("Unknown error occur during downloading syncSource synchronization log file.");
					MessageBox.Show(string.Format(Resources.DWGUICODE_PC0_17, fileName), Resources.DWGUICODE_PC0_6, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					// An unrecognized state is reported to the user and then also thrown.
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion

		#region ROW CLASS FOR DATAGRID

		/// <summary>
		/// A read-only snapshot of one SyncSource for binding; the display strings are built once
		/// in the constructor. Only the selection flag changes afterwards.
		/// </summary>
		private sealed class SyncSourceRow : INotifyPropertyChanged
		{
			private bool _columnSelected;

			/// <summary>
			/// Static, so one subscription sees checkbox changes from every row.
			/// </summary>
			public static event Action SelectedChange;

			private static void OnSelectedChange()
			{
				Action handler = SelectedChange;
				if (handler != null)
					handler();
			}

			/// <summary>
			/// Updates the flag and raises PropertyChanged so the grid redraws the checkbox, but
			/// skips SelectedChange. Setting the same value does nothing.
			/// </summary>
			public void SetSelectedWithoutNotification(bool value)
			{
				if (this._columnSelected == value)
					return;
				this._columnSelected = value;
				this.OnPropertyChanged("Column_Selected");
			}

			public bool Column_Selected
			{
				get { return this._columnSelected; }
				// A user toggle raises both PropertyChanged and SelectedChange, which pushes the
				// change into grid selection.
				set
				{
					if (this._columnSelected == value)
						return;
					this._columnSelected = value;
					OnPropertyChanged("Column_Selected");
					OnSelectedChange();
				}
			}
			/// <summary>
			/// These names are the grid column keys; the designer columns bind to them by name.
			/// </summary>
			public String Column_Name { get; private set; }
			public String Column_SyncAction { get; private set; }
			public String Column_LastSynchronization { get; private set; }
			public String Column_LastSynchronizationStatus { get; private set; }
			public String Column_NextSynchronization { get; private set; }

			public Guid Id { get; private set; }
			public SyncSource.SourceActions Action { get; private set; }

			public Boolean Enabled { get; private set; }
			public SyncSource.SyncScheduleType SyncScheduleType { get; private set; }
			public DateTime? LastSync { get; private set; }
			public DateTime NextSync { get; private set; }
			public SyncSource.LastSyncStatusCode LastStatus { get; private set; }

			public SyncSourceRow(SyncSource syncSource)
			{
				this.Id = syncSource.ID;
				this.Action = syncSource.Action;
				this.Enabled = syncSource.Enabled;
				this.SyncScheduleType = syncSource.ScheduledSyncType;
				this.LastSync = syncSource.LastSync;
				this.NextSync = syncSource.NextSync;
				this.LastStatus = syncSource.LastSyncStatus;

				this.Column_Name = syncSource.Name;
				this.Column_SyncAction = FormatSyncAction();
				this.Column_LastSynchronization = FormatLastSync();
				this.Column_LastSynchronizationStatus = FormatLastStatusMessage(syncSource);
				this.Column_NextSynchronization = FormatNextSync();
			}

			/// <summary>
			/// Builds formatted-link markup: a status icon, the message text, and a link whose
			/// target OpenLogFile later receives. LastSyncStateMessage must split on '|' into
			/// exactly three parts; e.g. "a|b|c" gives text "a" and href "c". Any other shape, or
			/// an empty message, returns null and leaves the cell blank.
			/// </summary>
			private string FormatLastStatusMessage(SyncSource syncSource)
			{
				Image img;
				// Status None gives no image; any status other than None, Success or Warning uses
				// the fail icon.
				if (syncSource.LastSyncStatus == SyncSource.LastSyncStatusCode.None)
					img = null;
				else if (syncSource.LastSyncStatus == SyncSource.LastSyncStatusCode.Success)
					img = BitmapCache.SyncStatus_ok;
				else if (syncSource.LastSyncStatus == SyncSource.LastSyncStatusCode.Warning)
					img = BitmapCache.SyncStatus_warn;
				else
					img = BitmapCache.SyncStatus_fail;

				if (!string.IsNullOrWhiteSpace(syncSource.LastSyncStateMessage))
				{
					var split = syncSource.LastSyncStateMessage.Split('|');

					if (split.Count() == 3)
					{
						string message = split[0];
						string link = split[2];

						return string.Format(" {0} {1} <a href = \"{2}\">{3}</a>", GetImageTag(img), message, link, Resources.DWGUICODE_OF0_16);
					}
				}

				return null;
			}

			/// <summary>
			/// The image is embedded inline through FormattedLinkEditor.EncodeImage; a null image
			/// gives an empty string, so only the text and link are shown.
			/// </summary>
			private static string GetImageTag(Image image)
			{
				if (image == null)
				{
					return string.Empty;
				}

				return string.Format("<img style=\"width:{0}px; height:{1}px;\" data=\"{2}\"/>", image.Width, image.Height, FormattedLinkEditor.EncodeImage(image));
			}

			/// <summary>
			/// The text counterpart of UpdateCellsImages, with the same precedence of flags.
			/// </summary>
			private string FormatSyncAction()
			{
				if (Action == SyncSource.SourceActions.None)
				{
					if (SyncScheduleType != SyncSource.SyncScheduleType.NotSynchronize)
					{
						return Resources.DWGUICODE_PN0_12;
					}
					return Resources.DWGUICODE_PN0_11;
				}
				else if (Action.HasFlag(SyncSource.SourceActions.Synchronizing))
				{
					return Resources.DWGUICODE_PN0_13;
				}
				else if (Action.HasFlag(SyncSource.SourceActions.MarkForDelete))
				{
					return Resources.DWGUICODE_PN0_14;
				}
				else if (Action.HasFlag(SyncSource.SourceActions.MarkForManualSync))
				{
					return Resources.DWGUICODE_PN0_15;
				}
				return Resources.DWGUICODE_PN0_10;
			}

			private string FormatLastSync()
			{
				// Null becomes an empty cell; otherwise the value uses DateTime.ToString in the
				// current culture.
				string result = LastSync == null ? string.Empty : LastSync.Value.ToString();

				return result;
			}

			private string FormatNextSync()
			{
				// Until Service picks it up, it's a manual sync.
				if (Action.HasFlag(SyncSource.SourceActions.MarkForManualSync))
				{
					return Resources.DWGUICODE_PN0_16;
				}
				if (SyncScheduleType == SyncSource.SyncScheduleType.NotSynchronize)
				{
					return Resources.DWGUICODE_PN0_9;
				}
				// Shown only for scheduled sources without a queued manual sync.
				return NextSync.ToString();
			}

			public event PropertyChangedEventHandler PropertyChanged;

			private void OnPropertyChanged(string propertyName)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Loads each resource bitmap once, in the static constructor, and reuses it for every row
		/// and cell.
		/// </summary>
		private static class BitmapCache
		{
			static BitmapCache()
			{
				SyncStatus_ok = Resources.syncStatus_ok;
				SyncStatus_fail = Resources.syncStatus_fail;
				SyncAction_delete = Resources.syncAction_delete;
				SyncAction_inProgress = Resources.syncAction_inProgress;
				SyncAction_manual = Resources.syncAction_manual;
				SyncAction_notScheduled = Resources.syncAction_notScheduled;
				SyncAction_scheduled = Resources.syncAction_scheduled;
				SyncAction_unknown = Resources.syncAction_unknown;
				SyncStatus_warn = Resources.syncStatus_warn;
			}

			public static Bitmap SyncStatus_ok { get; private set; }
			public static Bitmap SyncStatus_fail { get; private set; }
			public static Bitmap SyncAction_delete { get; private set; }
			public static Bitmap SyncAction_inProgress { get; private set; }
			public static Bitmap SyncAction_manual { get; private set; }
			public static Bitmap SyncAction_notScheduled { get; private set; }
			public static Bitmap SyncAction_scheduled { get; private set; }
			public static Bitmap SyncAction_unknown { get; private set; }
			public static Bitmap SyncStatus_warn { get; private set; }
		}

		#endregion
	}
}
