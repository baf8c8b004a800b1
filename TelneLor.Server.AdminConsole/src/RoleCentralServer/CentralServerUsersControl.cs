/*
 * Shows the central server's licensed users in an Infragistics grid and runs the user actions on
 * them: add, edit, delete, enable or disable, change license, change permissions and change
 * password. RefreshTabCentralServerUsers rebuilds the data source from LicensedUser.GetUserAsDTO
 * and stores each DTO in its data row's Tag, and the enable/disable filters later read that Tag
 * back. The add, edit, delete and refresh paths first raise a cancelable Before* event. A typical
 * action checks the license through RoleHelper, shows a dialog, and applies the change either
 * directly or through ObserverProgressForm's bulk wrapper. It then refreshes the list, reselects
 * the user IDs captured beforehand and raises ToolbarIconsStateChanged. Row selection is mirrored
 * into a checkbox column, and failures are logged and shown through AppExceptionHandler with the
 * Continue action.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Security.Permissions;

using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Strings;
using TelneLor.Server.Common;
using TelneLor.Server.AdminConsole.Extensions;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinDataSource;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.AdminConsole.RoleCentralServer.Licensing;
using License = TelneLor.Server.RoleCentralServer.BusinessObjects.License;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class CentralServerUsersControl : UserControl
    {
        #region Constructors and Destructors
        /// <summary>
        /// Order matters here: InitializeComponent creates the grid, data source and keyed columns,
        /// and both AttachEvents and SetUpGrid index into those objects.
        /// </summary>
        public CentralServerUsersControl()
        {
            InitializeComponent();
            AttachEvents();

            // Runs after the designer layout so that its widths, formats and sort comparers
            // replace the designer values.
            SetUpGrid();
        }

        #endregion

        #region TabKeys

        /// <summary>
        /// Passed as the last argument to SelectGridRowsWithValues every time the previous
        /// selection is restored after a refresh.
        /// </summary>
        const string TabKeyCentralServerUsers = "Key_CentralServer_Users";

        #endregion

        #region GridKeys

        /// <summary>
        /// Key of the hidden Guid column (ultraGridColumn1.Hidden is true). Every action uses it to
        /// find the user behind a row and to reselect rows after a refresh.
        /// </summary>
        const string ColumnKeyUserID = "ColumnKey_User ID";
        /// <summary>
        /// Key of the bool checkbox column. AfterSelectChange and the Ctrl+A handler keep it in
        /// step with row selection.
        /// </summary>
        const string ColumnKeySelect = "ColumnKey_Select";

		/// <summary>
		/// The key we use for the bool indicator whether the user is enabled or not.
		/// </summary>
		const string ColumnKeyUsersEnabled = "ColumnKey_Enabled";
		/// <summary>
		/// The key for the column containing a bitmap informing about whether the user is enabled or not.
		/// </summary>
		const string ColumnKeyUsersEnabledIcon = "ColumnKey_EnabledIcon";
        /// <summary>
        /// The user login name.
        /// </summary>
        const string ColumnKeyUsersLoginName = "ColumnKey_Login Name";

        /// <summary>
        /// The user description.
        /// </summary>
        const string ColumnKeyUsersDescription = "ColumnKey_Description";

        /// <summary>
        /// Last time the user's password was modified.
        /// </summary>
        const string ColumnKeyUsersPasswordChanged = "ColumnKey_Last Password Change";

        /// <summary>
        /// What kind of license the user uses (support, mobile).
        /// </summary>
        const string ColumnKeyUsersLicence = "ColumnKey_Licence";

		/// <summary>
		/// The key for the bitmap indicator whether the user is administrator or not.
		/// </summary>
		const string ColumnKeyUsersAdministrator = "ColumnKey_Administrator";

		/// <summary>
		/// The user's full name.
		/// </summary>
		const string ColumnKeyUsersFullName = "ColumnKey_Full Name";
		/// <summary>
		/// Synchronization source for a user. Synchronized user has this field other than null.
		/// </summary>
		const string ColumnKeyUsersSyncSource = "ColumnKey_Synchronized from AD";

		#endregion

		#region Log
		/// <summary>
		/// Static, so every instance of the control writes to one logger.
		/// </summary>
		private static readonly ISWLogger _log = new SWLogger();
		#endregion

		#region String Resource Manager
		/// <summary>
		/// Looks up a localized text using a user's Description as the resource key.
		/// RefreshTabCentralServerUsers falls back to the raw description when the lookup returns
		/// nothing or whitespace.
		/// </summary>
		private static readonly System.Resources.ResourceManager SettingResourceManager = new System.Resources.ResourceManager(typeof(TelneLor.Server.Strings.Resources).FullName, typeof(TelneLor.Server.Strings.Resources).Assembly);
		#endregion
		#region Icons

		/// <summary>
		/// Used as the cell value in both the enabled-icon column and the administrator column.
		/// TwoStatesColumnComparer and ChangePermissionsForUsers identify states by reference
		/// equality against these exact instances, so the cells must hold these fields and not
		/// fresh copies.
		/// </summary>
		private Bitmap bitmapUserEnabled = Properties.Resources.Users_Enabled_16;
		private Bitmap bitmapUserDisabled = Properties.Resources.Users_Disabled_16;
		#endregion

		#region Events
		/// <summary>
		/// Raised first by EditSelectedCentralServerUser. A handler that sets Cancel stops the edit
		/// before any license check, dialog or server call.
		/// </summary>
		public event EventHandler<CancelEventArgs> BeforeEditSelectedUser;
		private void OnBeforeEditSelectedUser(CancelEventArgs args)
		{
			if (BeforeEditSelectedUser != null)
				BeforeEditSelectedUser(this, args);
		}

        /// <summary>
        /// Raised first by AddNewCentralServerUser. Setting Cancel returns before the license is
        /// fetched.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeAddNewUser;
        private void OnBeforeAddNewUser(CancelEventArgs args)
        {
            if (BeforeAddNewUser != null)
                BeforeAddNewUser(this, args);
        }

		/// <summary>
		/// Raised first by DeleteSelectedCentralServerUsers. Setting Cancel returns before the
		/// current-user check and the confirmation prompt.
		/// </summary>
		public event EventHandler<CancelEventArgs> BeforeDeleteUser;
		private void OnBeforeDeleteUser(CancelEventArgs args)
		{
			if (BeforeDeleteUser != null)
				BeforeDeleteUser(this, args);
		}
		
		/// <summary>
		/// Raised by RefreshTabCentralServerUsers before the grid is cleared, so a cancel leaves
		/// the existing rows untouched. Every action that refreshes after a change goes through
		/// this event as well.
		/// </summary>
		public event EventHandler<CancelEventArgs> BeforeRefreshUser;
		private void OnBeforeRefreshUser(CancelEventArgs args)
		{
			if (BeforeRefreshUser != null)
				BeforeRefreshUser(this, args);
		}

        /// <summary>
        /// Carries the login name of the server identity returned by
        /// UsersUtils.SetCurrentUserProperties when an edit, permission change or password change
        /// touched that user.
        /// </summary>
        public event EventHandler<ValueEventArgs<string>> CurrentIdentityChanged;
        private void OnCurrentIdentityChanged(string loginName)
        {
            if (CurrentIdentityChanged != null)
                CurrentIdentityChanged(this, new ValueEventArgs<string>(loginName));
        }

        /// <summary>
        /// Raised after the selection changes and after each completed change, so the host can
        /// recompute which toolbar buttons apply.
        /// </summary>
        public event EventHandler ToolbarIconsStateChanged;
        private void OnToolbarIconsStateChanged()
        {
            if (ToolbarIconsStateChanged != null)
                ToolbarIconsStateChanged(this, EventArgs.Empty);
        }

        #endregion



        #region Event Handlers
        /// <summary>
        /// KeyDown gets two handlers. ultraGrid_KeyDown handles Ctrl+A, and
        /// ultraGridCentralServerUsers_KeyDown handles Insert, Enter, Delete and F5. Both run on
        /// every key press, in the order they were subscribed.
        /// </summary>
        private void AttachEvents()
        {
			ultraGridCentralServerUsers.KeyDown += new KeyEventHandler(ultraGrid_KeyDown);
			ultraGridCentralServerUsers.AfterSelectChange +=new AfterSelectChangeEventHandler(ultraGridCentralServerUsers_AfterSelectChange);
            ultraGridCentralServerUsers.BeforeCellActivate+=new CancelableCellEventHandler(ultraGrid_BeforeCellActivate);
			ultraGridCentralServerUsers.DoubleClickRow+=new DoubleClickRowEventHandler(ultraGridCentralServerUsers_DoubleClickRow);
			ultraGridCentralServerUsers.KeyDown += new KeyEventHandler(ultraGridCentralServerUsers_KeyDown);
			ultraGridCentralServerUsers.MouseUp += new MouseEventHandler(ultraGrid_MouseUp);
		}
		#endregion

		#region Form Methods and Functions
		/// <summary>
		/// Replaces the designer widths for the visible columns and removes the checkbox column's
		/// header caption. It also gives the select column edit-on-click, formats the password date
		/// and installs the sort setup. Each column key used here must exist in the band built by
		/// InitializeComponent, or the indexer throws.
		/// </summary>
		private void SetUpGrid()
		{
			ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Width=20;
			ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersLoginName].Width=160;
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersEnabled].Width = 55;
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersLicence].Width = 260;
			ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersAdministrator].Width = 100;
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersSyncSource].Width = 160;
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersFullName].Width = 190;
			ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersDescription].Width=190;
			ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersPasswordChanged].Width=125;

            //removing unnecessary titles
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Header.Caption=string.Empty;
			//removing dotted lines
			Infragistics.Win.IUIElementDrawFilter filter = new Utils.NoFocusRect();			
			// NoFocusRect is installed as the grid's draw filter so the focus rectangle around
			// cells is not drawn.
			ultraGridCentralServerUsers.DrawFilter = filter;
			// The designer sets RowSelect as the grid-wide click action; the select column alone
			// is switched to Edit here.
			ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].CellClickAction=Infragistics.Win.UltraWinGrid.CellClickAction.Edit;

            // Joins the current culture's short date and long time patterns with a space. For
            // en-US this gives "M/d/yyyy h:mm:ss tt", for example 3/4/2021 2:05:09 PM.
            string customFormat = string.Format("{0} {1}", System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern, System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern);

            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersPasswordChanged].Format = customFormat;

            // ConfigureSorting is a grid extension that receives the login name column key.
            ultraGridCentralServerUsers.ConfigureSorting(ColumnKeyUsersLoginName);
            // The icon columns hold Bitmap values, which have no natural ordering. This comparer
            // orders them by which of the two known bitmap instances a cell holds.
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersEnabledIcon].SortComparer = new TwoStatesColumnComparer(ColumnKeyUsersEnabledIcon, bitmapUserEnabled, bitmapUserDisabled);
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersAdministrator].SortComparer = new TwoStatesColumnComparer(ColumnKeyUsersAdministrator, bitmapUserEnabled, bitmapUserDisabled);
		}

		/// <summary>
		/// Cancels activation of every cell, so no cell ever enters edit mode. Checkbox values
		/// change only through code: AfterSelectChange, the Ctrl+A path and the checkbox extension
		/// called on MouseUp.
		/// </summary>
		void ultraGrid_BeforeCellActivate(object sender, CancelableCellEventArgs e)
		{
			//prevent in cell editing
			e.Cancel = true;
		}

		/// <summary>
		/// After every mouse button release, the grid extension HandleSelectionUsingCheckboxes
		/// reconciles selection with the select column.
		/// </summary>
		void ultraGrid_MouseUp(object sender, MouseEventArgs e)
		{
			var grid = (UltraGrid)sender;
			grid.HandleSelectionUsingCheckboxes(ColumnKeySelect);
		}

		/// <summary>
		/// Only Ctrl+A is handled here. A plain A, or any other key, falls through with no effect.
		/// </summary>
		private void ultraGrid_KeyDown(object sender, KeyEventArgs e)
		{
			var grid = (UltraGrid)sender;
			switch (e.KeyCode)
			{
				case Keys.A:
					//ctrl + a 
					if (e.Control)
					{
						// Checks the header checkbox for the whole Rows collection first.
						// SelectAllGridRowsIfHeaderChecked then selects the rows based on that
						// header state, so these two calls must stay in this order.
						grid.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(grid.Rows, CheckState.Checked);
						grid.SelectAllGridRowsIfHeaderChecked(ColumnKeySelect);
					}
					break;
			}
		}
		/// <summary>
		/// Double-clicking a row opens the same edit path as the Enter key.
		/// </summary>
		private void ultraGridCentralServerUsers_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
		{
			EditSelectedCentralServerUser();
		}
		/// <summary>
		/// Copies each row's Selected flag into its select cell. Selecting rows 1 and 3 of four
		/// sets the cells to true, false, true, false. Every row is visited, not just the changed
		/// ones.
		/// </summary>
		private void ultraGridCentralServerUsers_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
		{
			foreach (UltraGridRow row in ultraGridCentralServerUsers.Rows)
			{
				row.Cells[ColumnKeySelect].Value = row.Selected;
			}
			OnToolbarIconsStateChanged();
		}

		/// <summary>
		/// Insert adds, Delete deletes and F5 refreshes. Enter edits only when at least one row is
		/// selected, because the edit path reads Selected.Rows[0].
		/// </summary>
		private void ultraGridCentralServerUsers_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Insert:
					AddNewCentralServerUser();
					break;
				case Keys.Enter:
					if (ultraGridCentralServerUsers.Selected.Rows.Count > 0)
						EditSelectedCentralServerUser();
					break;
                case Keys.Delete:
					DeleteSelectedCentralServerUsers();
					break;
				case Keys.F5:
					RefreshTabCentralServerUsers();
					break;
				default:
					break;
			}
		}
        #endregion

        #region Methods and Functions

		/// <summary>
		/// Builds the text for the synchronization-source column. A user without a SID gets null,
		/// which leaves the cell empty. A user with a SID gets either source names or the
		/// placeholder resource text, both non-empty, and IsAdUserSelected relies on this
		/// difference.
		/// </summary>
		private string GetSyncSourceNames(IEnumerable<SyncSource> sourceList, LicenseUserDTO user)
		{
			if (string.IsNullOrWhiteSpace(user.SID))
			{
				return null;
			}

			// A user with a SID but no source IDs is logged as a warning and shown with the
			// placeholder text.
			if (user.SyncSourceIDs == null || user.SyncSourceIDs.Count == 0)
			{
				_log.WarnFormat("SyncSourceId is missing for User with SID [{0}]", user.SID);
				return Properties.Resources.DWGUICODE_YO0_16;
			}
			// Inner join on source ID: names come out in the order of the user's IDs, and IDs with
			// no matching source are dropped. With IDs [A, B] and sources {A: "Corp", C: "Lab"},
			// the result is "Corp".
			var syncSourceNamesUser = from userSourceID in user.SyncSourceIDs
									  join syncSource in sourceList on userSourceID equals syncSource.ID
									  select syncSource.Name;
			string syncSourceNames = string.Join(", ", syncSourceNamesUser);
			// The join produced no names, meaning none of the user's IDs matched a known source,
			// so the placeholder text is returned after a warning.
			if (string.IsNullOrEmpty(syncSourceNames))
			{
				_log.WarnFormat("Cannot find any source for User with SID [{0}]", user.SID);
				return Properties.Resources.DWGUICODE_YO0_16;
			}
			return syncSourceNames;
		}

        /// <summary>
        /// Moves keyboard focus to the grid so the key handlers above receive input.
        /// </summary>
        public void SetGridFocus()
        {
            ultraGridCentralServerUsers.Focus();
        }

        /// <summary>
        /// Rebuilds the whole list from the server. The cancelable event comes first. The data
        /// source is then cleared and the header checkbox unchecked before the license check, so a
        /// license exception leaves an empty grid behind the error dialog.
        /// </summary>
        public void RefreshTabCentralServerUsers()
        {
			_log.InfoFormat("Refreshing list of central server users.");
			var args = new CancelEventArgs();
			OnBeforeRefreshUser(args);
			if (args.Cancel)
			{
				return;
			}
			this.ultraDataSourceCentralServerUsers.Rows.Clear();
            ultraGridCentralServerUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(ultraGridCentralServerUsers.Rows, CheckState.Unchecked);
			try
			{
                //Check for licensing errors and throw ex if any.
                RoleHelper.GetLicenseOrThrowException();

			    // Maps each user ID to its license type so the tooltip loop below can find the
			    // type from the hidden ID cell.
			    var userTypes = new Dictionary<Guid, LicensedUser.UserLicenseType>();
                // Display text for the three license types that can be shown. A type missing from
                // this map makes the indexer below throw, which ends the loop in the catch block
                // with only the earlier rows added.
                var userTypePrints = new Dictionary<LicensedUser.UserLicenseType, string>
			                         {
			                             {LicensedUser.UserLicenseType.DRS, Properties.Resources.DWGUICODE_DK0_1},
                                         { LicensedUser.UserLicenseType.MRC, Properties.Resources.DWGUICODE_DK0_2 },
                                         { LicensedUser.UserLicenseType.None, Properties.Resources.DWGUICODE_LK0_5 }
			                         };

            	var licensedUserList = LicensedUser.GetUserAsDTO(LicensedUserList.SearchCriteriaEnum.All);
            	// Loaded once per refresh and shared by every GetSyncSourceNames call in the loop.
            	var syncSources = SyncSourceList.GetSyncSources().Cast<SyncSource>().ToList();
                foreach (LicenseUserDTO licensedUser in licensedUserList)
                {
                    // Dictionary.Add throws on a repeated UserId, which also ends the refresh in
                    // the catch block with a partial list.
                    userTypes.Add(licensedUser.UserId, licensedUser.LicenseType);
                    var localizedDescription = SettingResourceManager.GetString(licensedUser.Description);
                    if (string.IsNullOrWhiteSpace(localizedDescription))
                    {
                        localizedDescription = licensedUser.Description;
                    }

                    // The values must follow the data source's column order from
                    // InitializeComponent: ID, Select, LoginName, Enabled, EnabledIcon, Licence,
                    // Administrator, FullName, Description, PasswordChanged, SyncSource. The
                    // Select value starts as false for each new row. The password date is shown
                    // only for users without a SID, converted from UTC to local time; users with a
                    // SID get null.
                    var row = new object[] {
                        licensedUser.UserId,
                        false,
                        licensedUser.LoginName,
                        licensedUser.UserEnabled,
                        licensedUser.UserEnabled ? bitmapUserEnabled : bitmapUserDisabled,
                        userTypePrints[licensedUser.LicenseType],
                        licensedUser.Admin ? bitmapUserEnabled : bitmapUserDisabled,
                        licensedUser.FullName,
                        localizedDescription,
                        string.IsNullOrEmpty(licensedUser.SID) ? licensedUser.PasswordLastModifiedUtc.ToLocalTime() : (DateTime?)null,
						GetSyncSourceNames(syncSources, licensedUser)
                    };

                    var dataRow = ultraDataSourceCentralServerUsers.Rows.Add(row);
                    // The DTO kept in Tag is read back by the filters in
                    // EnableSelectedCentralServerUsers(bool) to test each row's enabled state and
                    // license type.
                    dataRow.Tag = licensedUser;
                }

				// Runs after all rows are added so the grid rows exist. Each row's license cell
				// gets a tooltip chosen by the type looked up through its hidden ID.
				foreach (UltraGridRow gridRow in ultraGridCentralServerUsers.Rows)
				{
					if (userTypes[(Guid)gridRow.GetCellValue(ColumnKeyUserID)] == LicensedUser.UserLicenseType.DRS)
					{
						gridRow.Cells[ColumnKeyUsersLicence].ToolTipText = Properties.Resources.DWGUICODE_DK0_3;
					}
					else if (userTypes[(Guid)gridRow.GetCellValue(ColumnKeyUserID)] == LicensedUser.UserLicenseType.MRC)
					{
						gridRow.Cells[ColumnKeyUsersLicence].ToolTipText = Properties.Resources.DWGUICODE_DK0_4;				
					}
					else if (userTypes[(Guid)gridRow.GetCellValue(ColumnKeyUserID)] == LicensedUser.UserLicenseType.None)
					{
						gridRow.Cells[ColumnKeyUsersLicence].ToolTipText = Properties.Resources.DWGUICODE_LK0_6;
					}
				}
            }
            catch (Exception ex)
            {
				_log.Error("Exception occured during refreshing licensed user list.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
			}
			// Runs after the try/catch as well, so the first row is scrolled into view even after
			// a partial load. It is skipped only when the grid is empty or the refresh was
			// canceled.
			if (ultraGridCentralServerUsers.Rows.Count > 0)
			{
				var activeRow = ultraGridCentralServerUsers.Rows[0];				
				ultraGridCentralServerUsers.ActiveRowScrollRegion.ScrollRowIntoView(activeRow);
			}
		}

		/// <summary>
		/// Edits the first selected user. The user is re-read from the server and shown in
		/// AddOrEditLicensedUserForm with the available license counts, and is saved only when the
		/// dialog changed something.
		/// </summary>
		public void EditSelectedCentralServerUser()
		{
			var args = new CancelEventArgs();
			OnBeforeEditSelectedUser(args);
			if (args.Cancel)
			{
				return;
			}

            // Shows a warning when the signed-in user is among the selected rows, but does not
            // return, so the edit still continues.
            if (UsersUtils.IsCurrentUserIdSelected(ultraGridCentralServerUsers, ColumnKeyUserID))
            {
                MessageBox.Show(Properties.Resources.DWGUICODE_LK0_27, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Captured before any change so the same IDs can be reselected after the refresh.
            var selectedUsersRowIDs = ultraGridCentralServerUsers.GetGridSelectedRowsValues(ColumnKeyUserID); //store selected rows

			try
			{
                License license = RoleHelper.GetLicenseOrThrowException();
                // Reports any exceeded license to the operator without stopping the edit.
                RoleHelper.ShowCentralServerLicenseErrorsIfAny(license, LicenseHelper.CommonErrorReportingCases.AnyLicenseExceeded);

                var maxSupportTechLicenses = license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.DRS);
                var maxMobileUsers = license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.MRC);

				// Only the first selected row is edited. With no selection this indexer throws and
				// the catch block shows the error.
				var gridRow = ultraGridCentralServerUsers.Selected.Rows[0];				
				var userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
				var loginName = (string)gridRow.GetCellValue(ColumnKeyUsersLoginName);

				_log.InfoFormat("RoleCentralServer: Getting licensed user [{0}] with ID [{1}].", loginName, userId);
                // The user is re-fetched by ID and login name, not taken from the grid row. A null
                // result means the user was removed since the last refresh.
                var licensedUser = LicensedUser.GetLicensedUser(userId, loginName);

                if (licensedUser != null)
                {
                    _log.InfoFormat("RoleCentralServer: Showing edit user dialog for user [{0}] with ID [{1}], Full Name [{2}], Administrator rights [{3}], License type [{4}], Description [{5}].", licensedUser.LoginName, userId, licensedUser.FullName, licensedUser.Admin, licensedUser.LicenseType, licensedUser.Description);
                        var editedUserDialog = new AddOrEditLicensedUserForm(maxSupportTechLicenses,
                                                                             maxMobileUsers,
                                                                             userId,
                                                                             licensedUser.LoginName, 
                                                                             licensedUser.FullName,
                                                                             licensedUser.Admin,
                                                                             licensedUser.LicenseType,
                                                                             licensedUser.Description);
                    // When the dialog is closed with anything other than OK, nothing is copied and
                    // nothing is saved.
                    var editUserDialogResult = editedUserDialog.ShowDialog();
                        if (editUserDialogResult == DialogResult.OK)
                        {
							licensedUser.LoginName = editedUserDialog.LoginName;
							licensedUser.FullName = editedUserDialog.FullName;
                            licensedUser.Admin = editedUserDialog.IsAdministrator;
                            licensedUser.LicenseType = editedUserDialog.LicenseType;
                            licensedUser.Description = editedUserDialog.Description;
                            _log.InfoFormat("RoleCentralServer: Set edited information to licensed user object for user [{0}] with ID [{1}], Full Name [{2}], Administrator rights [{3}], License type [{4}], Description [{5}].", licensedUser.LoginName, userId, licensedUser.FullName, licensedUser.Admin, licensedUser.LicenseType, licensedUser.Description);
                            // IsDirty is checked after the dialog values are assigned. Pressing OK
                            // without changing anything therefore makes no server call and no
                            // refresh.
                            if (licensedUser.IsDirty)
                            {
                                _log.Info("RoleCentralServer: Saving updated user information.");
                                licensedUser.Save();

                                // If the edited user is the current server identity, listeners
                                // receive the new login name.
                                var serverIdentity = UsersUtils.SetCurrentUserProperties(licensedUser.UserId);
                                if (serverIdentity != null)
                                    OnCurrentIdentityChanged(serverIdentity.LoginName);

                                // The refresh replaces every grid row, so the saved IDs are used
                                // to restore the selection and the toolbar state afterwards.
                                RefreshTabCentralServerUsers();
                                ultraGridCentralServerUsers.SelectGridRowsWithValues(ColumnKeyUserID, selectedUsersRowIDs, TabKeyCentralServerUsers);
                                OnToolbarIconsStateChanged();
                            }
                            else
                            {
                                _log.Debug("RoleCentralServer: No changes made.");
                            }
                        }
                }
                else
                {
                    _log.Info("RoleCentralServer: The selected user no longer exists.");
                    MessageBox.Show(Properties.Resources.DWGUICODE_OK0_8, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
			}
			catch (Exception ex)
			{
				_log.Error("RoleCentralServer: Failed to edit user.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
			}
		}

        /// <summary>
        /// Applies one license type to every selected user in a single bulk operation, after
        /// checking that users can be added to a license at all.
        /// </summary>
        public void ChangeLicenseForUsers()
        {
            _log.DebugFormat("RoleCentralServer: Showing 'Change license' dialog.");
            try
            {                
                License license = RoleHelper.GetLicenseOrThrowException();
                RoleHelper.ShowCentralServerLicenseErrorsIfAny(license, LicenseHelper.CommonErrorReportingCases.CannotAddUserToAnyLicense);
                // When the license forbids adding users, the errors have already been shown by the
                // previous call, so the method just returns.
                bool cannotAddUser = license.AnyTrue(LicenseHelper.CommonCheckCases.CannotAddUser);
                
                if (cannotAddUser)
                {
                    return;
                }

                var rowsData = ultraGridCentralServerUsers.GetGridSelectedRowValues(ColumnKeyUserID, ColumnKeyUsersLoginName);
                var maxSupportTechUsersLicense = license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.DRS);
                var maxMobileUsersLicense = license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.MRC);
                var currentLicenseUsed = LicensedUser.UserLicenseType.None;
                // The current license type is preset in the dialog only for a single selection.
                // Several selected users start the dialog from None.
                if (rowsData.Count == 1)
                {
                    LicensedUser userLic = LicensedUser.GetLicensedUser((Guid)rowsData[0][ColumnKeyUserID], (string)rowsData[0][ColumnKeyUsersLoginName]);
                    currentLicenseUsed = userLic.LicenseType;
                }

                var changeLicenseForUsersDialog = new ChangeLicenseForUsersForm(rowsData.Count, maxSupportTechUsersLicense, maxMobileUsersLicense, currentLicenseUsed);
                if (changeLicenseForUsersDialog.ShowDialog() == DialogResult.OK)
                {
					// One argument array per user, holding the ID, the login name and the chosen
					// license type, in the same order as ChangeLicense's parameters.
					var users = (rowsData.Select(row => new object[] { row[ColumnKeyUserID], row[ColumnKeyUsersLoginName], changeLicenseForUsersDialog.LicenseType })).ToArray();
					_log.InfoFormat("RoleCentralServer: Selected {0} rows for change license to {1}", users.Length, currentLicenseUsed);
                    // Limits the batch to the available count for the chosen type, keeping
                    // selection order. With 5 users selected, 3 licenses of this type available
                    // and this type chosen, only the first 3 are sent and the other 2 keep their
                    // license. A None target is never limited.
                    if (changeLicenseForUsersDialog.LicenseType == LicensedUser.UserLicenseType.MRC && users.Length > (int)maxMobileUsersLicense)
                    {
                        users = users.Take((int)maxMobileUsersLicense).ToArray();
                    }
                    if (changeLicenseForUsersDialog.LicenseType == LicensedUser.UserLicenseType.DRS && users.Length > (int)maxSupportTechUsersLicense)
                    {
                        users = users.Take((int)maxSupportTechUsersLicense).ToArray();
                    }

                    _log.DebugFormat("RoleCentralServer: Sending bulk license change for {0} rows.", users.Length);

                    Expression<Func<bool>> command = () => LicensedUser.ChangeLicense(Guid.Empty, null, LicensedUser.UserLicenseType.None);
                    // The bulk wrapper shows a progress form and returns an overall status, one
                    // bool per processed command and completed/total counts.
                    var result = ObserverProgressForm.WrapBulkOperationWithProgressBar<bool>(command, users, Properties.Resources.DWGUICODE_PC0_18 );
                    switch (result.ResultStatus)
                    {
                        case ObserverProgressForm.ResultType.Ok:
                            _log.InfoFormat("Changing license {0} users from Central Server is done.", users.Length);
                            break;
                        case ObserverProgressForm.ResultType.SomeErrors:
                            // Each false entry in Results is one user whose license did not
                            // change.
                            _log.WarnFormat("Changing license for {0} users from Central Server was ended with some errors. ({1} users not changed)", users.Length, result.Results.Count(o => !o));
                            break;
                        case ObserverProgressForm.ResultType.Canceled:
                            _log.WarnFormat("Changing license {0} users from Central Server was canceled. {1} of {2} was processed.", users.Length, result.CompletedComandsCount, result.TotalCommandsCount);
                            break;
                    }
                    RefreshTabCentralServerUsers();
                    // Reselects every originally selected ID, including users cut from the batch
                    // by the limit above.
                    ultraGridCentralServerUsers.SelectGridRowsWithValues(ColumnKeyUserID, rowsData.Select(row => row[ColumnKeyUserID]).ToList(), TabKeyCentralServerUsers);
                    OnToolbarIconsStateChanged();
                }
            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to change license for users.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Sets or clears administrator rights for every selected user through one bulk operation.
        /// Selecting the current user gives a warning but does not stop the change.
        /// </summary>
        public void ChangePermissionsForUsers()
        {
            if (UsersUtils.IsCurrentUserIdSelected(ultraGridCentralServerUsers, ColumnKeyUserID))
            {
                MessageBox.Show(Properties.Resources.DWGUICODE_LK0_27, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            _log.DebugFormat("RoleCentralServer: Showing 'Change permissions' dialog.");
            try
            {
                RoleHelper.GetLicenseOrThrowException();
                var rowsData = ultraGridCentralServerUsers.GetGridSelectedRowValues(ColumnKeyUserID, ColumnKeyUsersLoginName, ColumnKeyUsersAdministrator);
                // Counts administrators by reference equality of the cell bitmap with
                // bitmapUserEnabled. Four selected rows with one administrator give the dialog (4,
                // 1).
                var adminUsersCount = rowsData.Count(user => (Bitmap)user[ColumnKeyUsersAdministrator] == bitmapUserEnabled);

                var changePermissionsForUsersDialog = new ChangePermissionsForUsersForm(rowsData.Count, adminUsersCount);
                if (changePermissionsForUsersDialog.ShowDialog() == DialogResult.OK)
                {
					// Per-user arrays holding the ID, the login name and the new administrator
					// flag, in the parameter order of ChangePermission.
					var users = (rowsData.Select(row => new object[] { row[ColumnKeyUserID], row[ColumnKeyUsersLoginName], changePermissionsForUsersDialog.IsAdministrator })).ToArray();

                    Expression<Func<bool>> command = () => LicensedUser.ChangePermission(Guid.Empty, null, false);
                    var result = ObserverProgressForm.WrapBulkOperationWithProgressBar<bool>(command, users, Properties.Resources.DWGUICODE_PC0_19);
                    switch (result.ResultStatus)
                    {
                        case ObserverProgressForm.ResultType.Ok:
                            _log.InfoFormat("Changing permissions for {0} users from Central Server is done.", users.Length);
                            break;
                        case ObserverProgressForm.ResultType.SomeErrors:
                            _log.WarnFormat("Changing permissions for {0} users from Central Server was ended with some errors. ({1} users not changed)", users.Length, result.Results.Count(o => !o));
                            break;
                        case ObserverProgressForm.ResultType.Canceled:
                            _log.WarnFormat("Changing permissions {0} users from Central Server was canceled. {1} of {2} was processed.", users.Length, result.CompletedComandsCount, result.TotalCommandsCount);
                            break;
                    }
                    // Walks the changed users until SetCurrentUserProperties returns an identity
                    // for one of them. It raises CurrentIdentityChanged once for that user and
                    // then stops, so at most one notification is sent.
                    foreach (var user in users)
                    {
                        var identity = UsersUtils.SetCurrentUserProperties((Guid)user[0]);
                        if (identity != null)
                        {
                            // Invoke runs the raise on the control's UI thread; called from that
                            // thread, it runs synchronously.
                            Invoke((Action)(() =>
                            {
                                OnCurrentIdentityChanged(identity.LoginName);
                            }));
                            break;
                        }
                    }
                    
                    RefreshTabCentralServerUsers();
                    ultraGridCentralServerUsers.SelectGridRowsWithValues(ColumnKeyUserID, rowsData.Select(row => row[ColumnKeyUserID]).ToList(), TabKeyCentralServerUsers);
                    OnToolbarIconsStateChanged();
                }
            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to change permissions for users.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

		/// <summary>
		/// Adds a user from the add dialog, saves it, and leaves only the new row selected.
		/// </summary>
		public void AddNewCentralServerUser()
		{			
			_log.DebugFormat("RoleCentralServer: Showing 'Add new user' dialog.");
			var args = new CancelEventArgs();
			OnBeforeAddNewUser(args);
			if (args.Cancel)
			{
				return;
			}
            // These license calls sit outside the try block, so an exception here reaches the
            // caller (for example the Insert key handler) instead of this method's error dialog.
            License license = RoleHelper.GetLicenseOrThrowException();
            // A true result means a license violation was found; the method then returns before
            // the dialog is shown.
            bool licenseIssues = RoleHelper.CheckCentralServerLicensesViolation(license, true, false, true);
            if (licenseIssues)
            {
                return;
            }
			try 
            {
                var maxSuporLic = license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.DRS);
                var maxMobileLic = license.GetAvailableLicensesCount(LicensedUser.UserLicenseType.MRC);
                var addLicensedUserForm = new AddOrEditLicensedUserForm(maxSuporLic, maxMobileLic);
                addLicensedUserForm.ShowDialog();
                if (addLicensedUserForm.DialogResult == DialogResult.OK)
                {
                    _log.InfoFormat("RoleCentralServer: Creating new user [{0}], full name [{1}], description [{2}].", addLicensedUserForm.LoginName, addLicensedUserForm.FullName, addLicensedUserForm.Description);
                    var licensedUser = LicensedUser.NewLicensedUser(addLicensedUserForm.LoginName,
                                                                    addLicensedUserForm.FullName,
                                                                    addLicensedUserForm.Password,
                                                                    addLicensedUserForm.IsAdministrator,
                                                                    addLicensedUserForm.LicenseType,
                                                                    addLicensedUserForm.Description);
                	_log.InfoFormat("RoleCentralServer: Adding new user [{0}] with ID [{1}] to the database.", licensedUser.LoginName, licensedUser.UserId);
                    licensedUser.Save();
                    RefreshTabCentralServerUsers();
                    // After the refresh only the newly saved user's ID is selected; the previous
                    // selection is discarded.
                    var selectedRowIds = new List<Guid>();
                    selectedRowIds.Add(licensedUser.UserId);
                    ultraGridCentralServerUsers.SelectGridRowsWithValues(ColumnKeyUserID, selectedRowIds, TabKeyCentralServerUsers);
                    OnToolbarIconsStateChanged();
                }
            }
			catch (Exception ex)
			{
				_log.Error("RoleCentralServer: Failed to add new user.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
			}
		}

		/// <summary>
		/// Deletes every selected user through one bulk operation after a yes/no confirmation. It
		/// refuses outright when the signed-in user is selected.
		/// </summary>
		public void DeleteSelectedCentralServerUsers()
		{
			var args = new CancelEventArgs();
			OnBeforeDeleteUser(args);
			if (args.Cancel)
			{
				return;
			}

            //the current user cannot be deleted
            if (UsersUtils.IsCurrentUserIdSelected(ultraGridCentralServerUsers, ColumnKeyUserID))
            {
                MessageBox.Show(Properties.Resources.DWGUICODE_LK0_25, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returns before any deletion, even when other selected users could be deleted.
                return;
            }

            var selectedUsersRowIDs = ultraGridCentralServerUsers.GetGridSelectedRowsValues(ColumnKeyUserID); //store selected rows
			// Set as soon as the operator confirms. The refresh after the catch block then runs
			// even if the bulk delete throws.
			bool anyChange = false;
			try
			{
                RoleHelper.GetLicenseOrThrowException();
				// When any selected row has synchronization-source text, a different confirmation
				// message is shown.
				var userResponse = MessageBox.Show(IsAdUserSelected ? Properties.Resources.DWGUICODE_VI0_5 : Properties.Resources.DWGUICODE_OK0_52 , Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (userResponse == DialogResult.Yes)
                {
					anyChange = true;
					var users = new List<object[]>();
					// Reads the ID and login name from every selected row into the per-user arrays
					// for DeleteLicensedUserWrap.
					foreach (UltraGridRow gridRow in ultraGridCentralServerUsers.Selected.Rows)
					{					
						var userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
						var loginName = (string)gridRow.GetCellValue(ColumnKeyUsersLoginName);
						users.Add(new object[] { userId, loginName });
					}
					_log.InfoFormat("Deleting {0} users from Central Server.", users.Count);

                    Expression<Func<bool>> command = () => LicensedUser.DeleteLicensedUserWrap(Guid.Empty, null);
                    var result = ObserverProgressForm.WrapBulkOperationWithProgressBar(command, users.ToArray(), Properties.Resources.DWGUICODE_PC0_22);
                    switch (result.ResultStatus)
                    {
                        case ObserverProgressForm.ResultType.Ok:
                            _log.InfoFormat("Deleting {0} users from Central Server is done.", users.Count);
                            break;
                        case ObserverProgressForm.ResultType.Canceled:
							_log.InfoFormat("Deleting {0} users from Central Server was canceled. {1} of {2} was processed.", users.Count, result.CompletedComandsCount, result.TotalCommandsCount);
                            break;
                    }
					
                }
            }
			catch (Exception ex)
			{
				_log.Error("Exception occured during deleting user(s) from Central Server.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
			}
			// Reselects the stored IDs. Deleted users no longer have rows, so only users that
			// still exist can be selected again.
			if (anyChange)
			{
				RefreshTabCentralServerUsers();
				ultraGridCentralServerUsers.SelectGridRowsWithValues(ColumnKeyUserID, selectedUsersRowIDs, TabKeyCentralServerUsers);
				OnToolbarIconsStateChanged();
			}
		}

        /// <summary>
        /// Changes the password of the first selected user. The list is refreshed only when the
        /// change reported success.
        /// </summary>
        public void ChangeCentralServerUserPassword()
        {
			var selectedUsersRowIDs = ultraGridCentralServerUsers.GetGridSelectedRowsValues(ColumnKeyUserID); //store selected rows
			var anyChange = false;
			try
			{
                RoleHelper.GetLicenseOrThrowException();
                // Throws when nothing is selected; the catch block below shows the error.
                var gridRow = ultraGridCentralServerUsers.Selected.Rows[0];
                var userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
                var loginName = (string)gridRow.GetCellValue(ColumnKeyUsersLoginName);
                var fullName = (string)gridRow.GetCellValue(ColumnKeyUsersFullName);

                bool? changePasswordResult = InvokeChangeCentralServerUserPassword(userId, loginName, fullName, ChangeLicensedUserPasswordForm.ShowMode.OnUserSelected);
                // The helper returns true on success, false on a failed attempt and null on
                // cancel; only true counts as a change.
                anyChange = changePasswordResult.HasValue ? changePasswordResult.Value : false;
			}
			catch (Exception ex)
			{
                _log.Error("RoleCentralServer: Failed to change user password.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
			}
			if (anyChange)
			{
				RefreshTabCentralServerUsers();
				ultraGridCentralServerUsers.SelectGridRowsWithValues(ColumnKeyUserID, selectedUsersRowIDs, TabKeyCentralServerUsers);
				OnToolbarIconsStateChanged();
			}
		}

        /// <summary>
        /// Shows the password dialog and sends the change to the server. Returns true on success,
        /// false when the server rejects the change, and null when the dialog is not confirmed. The
        /// admin-mode flag from Utils and the caller's show mode are passed through to the form.
        /// </summary>
        public bool? InvokeChangeCentralServerUserPassword(Guid userId, string loginName, string fullName, ChangeLicensedUserPasswordForm.ShowMode showMode)
        {
            _log.DebugFormat("RoleCentralServer: Showing change password dialog for user [{0}] with ID [{1}].", loginName, userId);
            // Starts as false so each reported failure case below returns false without setting it
            // again.
            bool? result = false;
            var form = new ChangeLicensedUserPasswordForm(loginName, fullName, Utils.IsAdminMode, showMode);
            var dialogResult = form.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                var changePasswordResult = LicensedUser.ChangePassword(userId, loginName, form.CurrentPassword, form.NewPassword);
                switch (changePasswordResult)
                {
                    case LicensedUser.ChangePasswordResult.Success:							
						result = true;
						// A successful change to the current server identity's password also
						// notifies CurrentIdentityChanged listeners.
						var serverIdentity = UsersUtils.SetCurrentUserProperties(userId);
						if (serverIdentity != null)
							OnCurrentIdentityChanged(serverIdentity.LoginName);
						
						_log.Info("RoleCentralServer: Password successfully changed.");
                        break;
                    case LicensedUser.ChangePasswordResult.WrongCurrentPassword:
                        _log.Error("RoleCentralServer: The entered current password is not the valid password for the selected user.");
                        Utils.ShowErrorMessage(Properties.Resources.DWGUICODE_OK0_53, Properties.Resources.DWGUICODE_OK0_10);
                        break;
                    case LicensedUser.ChangePasswordResult.UserNotFound:
                        _log.Info("RoleCentralServer: The selected user no longer exists in the database.");
                        MessageBox.Show(Properties.Resources.DWGUICODE_OK0_8, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case LicensedUser.ChangePasswordResult.UnknownResult:
                        _log.Error("RoleCentralServer: Unknown error while processing LicensedUser.ChangePassword command.");
                        Utils.ShowErrorMessage(Properties.Resources.DWGUICODE_OK0_54, Properties.Resources.DWGUICODE_OK0_10);
                        break;
                    // Any result value not handled above is logged and thrown as
                    // ArgumentOutOfRangeException. ChangeCentralServerUserPassword catches it and
                    // shows it.
                    default:
                        var message = string.Format("Unknown ChangePasswordResult value [{0}].", changePasswordResult);
                        _log.Error(message);
                        throw new ArgumentOutOfRangeException(message);
                }
            }
            else
            {
                result = null;
            }
            return result;
        }

		/// <summary>
		/// Enables or disables the given rows in one bulk operation without any license checks and
		/// without refreshing the grid; callers do both. A null or empty sequence does nothing.
		/// </summary>
		public void EnableSelectedCentralServerUsers(IEnumerable<UltraGridRow> userRows, bool enable)
		{
            // The sequence may be a lazy Where query over the selection; it is enumerated here and
            // again by the loop below.
            if (userRows == null || !userRows.Any())
            {
                return;
            }

            var users = new List<object[]>();
			foreach (UltraGridRow gridRow in userRows)
			{					
				var userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
				var loginName = (string)gridRow.GetCellValue(ColumnKeyUsersLoginName);
				// Per-user arrays holding the ID, the login name and the target state, in the
				// parameter order of EnableUser.
				users.Add(new object[] { userId, loginName, enable });
			}
			
            if (users.Count == 1)
            {
				_log.InfoFormat("{0} user [{1}] with ID [{2}] in central server.", enable ? "Enabling" : "Disabling", users[0][1], users[0][0]);
            }
            else
            {
                _log.InfoFormat("Bulk {0} for {1} users in central server.", enable? "enabling" : "disabling", users.Count);
            }

            Expression<Func<bool>> command = () => LicensedUser.EnableUser(Guid.Empty, null, false);

			var result = ObserverProgressForm.WrapBulkOperationWithProgressBar<bool>(command,users.ToArray(), enable ? Properties.Resources.DWGUICODE_PC0_20 : Properties.Resources.DWGUICODE_PC0_21);
            switch (result.ResultStatus)
            {
                case ObserverProgressForm.ResultType.Ok:
                    _log.InfoFormat("All selected users was {0} in central server.", enable ? "enabled" : "disabled");
                    break;
                // Partial failure is logged with the completed/total counts and also reported to
                // the operator with a warning box.
                case ObserverProgressForm.ResultType.SomeErrors:
                    _log.ErrorFormat("In opperation {0} users occurs some errors. {1} are processed of total {2}.", enable ? "enabling" : "disabling",  result.CompletedComandsCount, result.TotalCommandsCount);
                    MessageBox.Show(Properties.Resources.DWGUICODE_OK0_55, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                case ObserverProgressForm.ResultType.Canceled:
                    _log.InfoFormat("Operation {0} users was canceled by user. {1} are processed of total {2}.", enable ? "enabling" : "disabling", result.CompletedComandsCount, result.TotalCommandsCount);
                    break;
            }
		}

        /// <summary>
        /// Applies one license type's limit before enabling its rows and returns the message to
        /// show, or an empty string. Disabling skips every license check, changes all rows and
        /// returns an empty string.
        /// </summary>
        public string EnableSelectedCentralServerUsers(IEnumerable<UltraGridRow> userRows, bool enable, LicenseInformation licenseInfo, LicenseStatus status, int activeUsers, LicensedUser.UserLicenseType userLicenseType)
        {
            var message = string.Empty;
            bool exceeded = false;
            // Materialized once so the count and the later Take work on the same rows.
            var ultraGridRows = userRows.ToArray();
            var rowsCountToChange = (ulong)ultraGridRows.Length;
            if (0ul == rowsCountToChange)
            {
                return message;
            }
            // Enabling without a license for this type changes nothing and returns the no-license
            // message.
            if (enable && status == LicenseStatus.LicenseNotFound)
            {
                message = LicenseHelper.FormNoLicenseMessage(userLicenseType);
                return message;
            }

            if (enable)
            {
                // Any status other than UsersCountInLimit blocks every enable for this type: the
                // count becomes 0, and Take(0) leaves the inner call with an empty sequence, which
                // it ignores.
                exceeded = !(status == LicenseStatus.UsersCountInLimit);
                if (exceeded)
                {
                    rowsCountToChange = 0;
                }
                else
                {
                    // Free slots equal the license maximum minus the users already enabled. With a
                    // maximum of 10, 8 enabled and 5 rows requested, 2 are free, so only the first
                    // 2 rows are enabled and the exceeded message is returned.
                    ulong availableUsersToEnable = licenseInfo.MaxEnabledUsers - (ulong)activeUsers;
                    exceeded = rowsCountToChange > availableUsersToEnable;
                    if (exceeded)
                    {
                        rowsCountToChange = availableUsersToEnable;
                    }
                }
            }
            EnableSelectedCentralServerUsers(ultraGridRows.Take((int)rowsCountToChange), enable);
            if (exceeded)
            {
                message = LicenseHelper.FormNondetailedLicenseExceededMessage(userLicenseType);
            }
            return message;
        }

		/// <summary>
		/// Enables or disables the selected users. License-bound types are handled separately, and
		/// rows already in the target state are skipped.
		/// </summary>
		public void EnableSelectedCentralServerUsers(bool enable)
		{
            // Disabling is refused when the signed-in user is selected. Enabling has no such
            // check.
            if (!enable && UsersUtils.IsCurrentUserIdSelected(ultraGridCentralServerUsers, ColumnKeyUserID))
            {
                MessageBox.Show(Properties.Resources.DWGUICODE_LK0_26, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            var selectedUsersRowIDs = ultraGridCentralServerUsers.GetGridSelectedRowsValues(ColumnKeyUserID); //store selected rows
            try
            {
                License license = RoleHelper.GetLicenseOrThrowException();

                // Reads the DTO stored in the row's Tag. The filter keeps rows whose current
                // enabled flag equals the given value and whose license type matches, so rows
                // already in the target state are left out.
                Func<UltraGridRow, LicensedUser.UserLicenseType, bool, bool> filter = (testee, licenseType, enabled) =>
                {
                    UltraDataRow dataRow = (UltraDataRow)testee.ListObject;
                    var user = (LicenseUserDTO)dataRow.Tag;
                    return (user.UserEnabled == enabled && licenseType == user.LicenseType);
                };
                // Enabled-user counts come from the server, not from the grid, and are the active
                // counts checked against each license maximum.
                var usersEnabledCount = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly, LicensedUser.UserLicenseType.DRS);
                var mobileUsersEnabledCount = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledOnly, LicensedUser.UserLicenseType.MRC);

                var selectedRows = ultraGridCentralServerUsers.Selected.Rows.OfType<UltraGridRow>();

                var selectedSupportUsers = selectedRows.Where(testee => filter(testee, LicensedUser.UserLicenseType.DRS, !enable));
                // Each license-bound type is checked against its own license information and
                // status. The two resulting messages are combined and shown once.
                var msg = EnableSelectedCentralServerUsers(selectedSupportUsers, enable, license.LicenseInformationDRS, license.LicenseStatusDRS, usersEnabledCount, LicensedUser.UserLicenseType.DRS);

                var selectedMobileUsers = selectedRows.Where(testee => filter(testee, LicensedUser.UserLicenseType.MRC, !enable));
                var msgMRC = EnableSelectedCentralServerUsers(selectedMobileUsers, enable, license.LicenseInformationMRC, license.LicenseStatusMRC, mobileUsersEnabledCount, LicensedUser.UserLicenseType.MRC);

                var allMsg = Utils.CombineMessages(new[] { msg, msgMRC });
                if (!string.IsNullOrEmpty(allMsg))
                {
                    Utils.ShowErrorMessage(allMsg, Properties.Resources.DWGUICODE_OK0_10);
                }

                // Selects rows whose type is neither of the two license-bound types. These are
                // changed with no limit check.
                Func<UltraGridRow, bool, bool> otherUsersFilter = (testee, enabled) =>
                {
                    UltraDataRow dataRow = (UltraDataRow)testee.ListObject;
                    var user = (LicenseUserDTO)dataRow.Tag;
                    return (user.UserEnabled == enabled && (LicensedUser.UserLicenseType.DRS != user.LicenseType && LicensedUser.UserLicenseType.MRC != user.LicenseType));
                };
                var otherUsers = selectedRows.Where(testee => otherUsersFilter(testee, !enable));
                EnableSelectedCentralServerUsers(otherUsers, enable);
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during enabling/disabling users in central server.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
            // Runs after the catch block, so the list is refreshed and the selection restored even
            // when a step failed.
            RefreshTabCentralServerUsers();
            ultraGridCentralServerUsers.SelectGridRowsWithValues(ColumnKeyUserID, selectedUsersRowIDs, TabKeyCentralServerUsers);
            OnToolbarIconsStateChanged();
		}



		/// <summary>
		/// Exposes the inner grid to the host, for example to read the current selection.
		/// </summary>
		public Infragistics.Win.UltraWinGrid.UltraGrid Grid {
			get {
				return ultraGridCentralServerUsers;
			}
		}

	    /// <summary>
	    /// Reads the synchronization-source text of each selected row. GetSyncSourceNames leaves it
	    /// null only for users without a SID, so this is true when any selected user has a SID.
	    /// </summary>
	    public bool IsAdUserSelected
	    {
            get
            {
                return Grid.Selected.Rows.Cast<UltraGridRow>().Any(row => !string.IsNullOrEmpty(row.GetCellValue(ColumnKeyUsersSyncSource) as string));
            }
	    }

	    /// <summary>
	    /// Orders grid cells by which of two bitmap instances their row holds in the configured
	    /// column. It compares references, never pixels.
	    /// </summary>
	    public class TwoStatesColumnComparer : IComparer
		{
			private Bitmap _state1;
			private Bitmap _state2;
			private string _columnKey;

			public TwoStatesColumnComparer(string columnKey, Bitmap state1, Bitmap state2)
			{
				_columnKey = columnKey;
				_state1 = state1;
				_state2 = state2;
			}

			/// <summary>
			/// The same instance on both sides returns 0. If x holds state1 it returns -1, if x
			/// holds state2 it returns 1, and any other value returns 0. With state1 as the enabled
			/// bitmap, comparing an enabled row with a disabled row gives -1, so enabled rows come
			/// first in ascending order.
			/// </summary>
			public int Compare(object x, object y)
			{
				UltraGridCell cell1 = (UltraGridCell)x;
				UltraGridCell cell2 = (UltraGridCell)y;
				// The value is read from the configured column of each cell's row, not from the
				// cell passed in.
				object value1 = cell1.Row.Cells[_columnKey].Value;
				object value2 = cell2.Row.Cells[_columnKey].Value;

				if (object.ReferenceEquals(value1, value2))
					return 0;
				else if (object.ReferenceEquals(value1, _state1))
					return -1;
				else if (object.ReferenceEquals(value1, _state2))
					return 1;
				else
					return 0;
			}
		}
		#endregion

        #region Component Designer generated code

        /// <summary>
        /// Owns the components created with it, including the data source; Dispose releases them.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.UltraWinDataSource.UltraDataSource ultraDataSourceCentralServerUsers;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridCentralServerUsers;

        /// <summary>
        /// Disposes the component container when disposing. The base call then disposes the control
        /// and its child controls, the grid included.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds 11 data columns and 11 grid columns with the same keys. The data column order
        /// fixes the value order that RefreshTabCentralServerUsers must follow. VisiblePosition
        /// sets a different display order, with select first, then login name and license; the ID
        /// and enabled-flag columns are hidden. The license column is created with an ascending
        /// sort indicator. Widths set here are later replaced by SetUpGrid. The grid allows no add,
        /// delete or update, selects whole rows on click and allows extended multi-row selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn1 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUserID);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn2 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeySelect);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn3 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersLoginName);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn4 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersEnabled);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn5 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersEnabledIcon);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn6 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersLicence);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn7 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersAdministrator);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn8 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersFullName);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn9 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersDescription);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn10 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersPasswordChanged);
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn11 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn(ColumnKeyUsersSyncSource);
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUserID);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CentralServerUsersControl));
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn2 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeySelect);
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn3 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersLoginName);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersEnabled);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn5 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersEnabledIcon);
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersLicence, -1, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.Ascending, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersAdministrator);
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersFullName);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersDescription);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn10 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersPasswordChanged);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn11 = new Infragistics.Win.UltraWinGrid.UltraGridColumn(ColumnKeyUsersSyncSource);
            this.ultraDataSourceCentralServerUsers = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.ultraGridCentralServerUsers = new Infragistics.Win.UltraWinGrid.UltraGrid();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceCentralServerUsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridCentralServerUsers)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraDataSourceCentralServerUsers
            // 
            ultraDataColumn1.DataType = typeof(System.Guid);
            ultraDataColumn2.DataType = typeof(bool);
            ultraDataColumn4.DataType = typeof(bool);
            ultraDataColumn5.DataType = typeof(System.Drawing.Bitmap);
            ultraDataColumn7.DataType = typeof(System.Drawing.Bitmap);
            ultraDataColumn10.DataType = typeof(System.DateTime);
            this.ultraDataSourceCentralServerUsers.Band.Columns.AddRange(new object[] {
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
            this.ultraDataSourceCentralServerUsers.Band.ReadOnly = Infragistics.Win.DefaultableBoolean.False;
            // 
            // ultraGridCentralServerUsers
            // 
            this.ultraGridCentralServerUsers.DataSource = this.ultraDataSourceCentralServerUsers;
            this.ultraGridCentralServerUsers.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn1.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn1.Header, "ultraGridColumn1.Header");
            ultraGridColumn1.Header.VisiblePosition = 10;
            ultraGridColumn1.Hidden = true;
            ultraGridColumn1.Width = 104;
            ultraGridColumn1.ForceApplyResources = "Header";
            ultraGridColumn2.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            appearance1.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            ultraGridColumn2.Header.Appearance = appearance1;
            resources.ApplyResources(ultraGridColumn2.Header, "ultraGridColumn2.Header");
            ultraGridColumn2.Header.CheckBoxAlignment = Infragistics.Win.UltraWinGrid.HeaderCheckBoxAlignment.Center;
            ultraGridColumn2.Header.CheckBoxSynchronization = Infragistics.Win.UltraWinGrid.HeaderCheckBoxSynchronization.RowsCollection;
            ultraGridColumn2.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
            ultraGridColumn2.Header.VisiblePosition = 0;
            ultraGridColumn2.LockedWidth = true;
            ultraGridColumn2.MaxWidth = 20;
            ultraGridColumn2.MinWidth = 20;
            ultraGridColumn2.SortIndicator = Infragistics.Win.UltraWinGrid.SortIndicator.Disabled;
            ultraGridColumn2.Width = 20;
            ultraGridColumn2.ForceApplyResources = "Header";
            ultraGridColumn3.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn3.Header, "ultraGridColumn3.Header");
            ultraGridColumn3.Header.VisiblePosition = 1;
            ultraGridColumn3.Width = 8;
            ultraGridColumn3.ForceApplyResources = "Header";
            ultraGridColumn4.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn4.Header, "ultraGridColumn4.Header");
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn4.Hidden = true;
            ultraGridColumn4.Width = 17;
            ultraGridColumn4.ForceApplyResources = "Header";
            ultraGridColumn5.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance2.ImageVAlign = Infragistics.Win.VAlign.Middle;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            ultraGridColumn5.CellAppearance = appearance2;
            resources.ApplyResources(ultraGridColumn5.Header, "ultraGridColumn5.Header");
            ultraGridColumn5.Header.VisiblePosition = 4;
            ultraGridColumn5.Width = 63;
            ultraGridColumn5.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
            ultraGridColumn6.Header.VisiblePosition = 2;
            ultraGridColumn6.Width = 207;
            ultraGridColumn6.ForceApplyResources = "Header";
            appearance3.ImageHAlign = Infragistics.Win.HAlign.Center;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            ultraGridColumn7.CellAppearance = appearance3;
            resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
            ultraGridColumn7.Header.VisiblePosition = 5;
            ultraGridColumn7.Width = 92;
            ultraGridColumn7.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn8.Header, "ultraGridColumn8.Header");
            ultraGridColumn8.Header.VisiblePosition = 7;
            ultraGridColumn8.Width = 54;
            ultraGridColumn8.ForceApplyResources = "Header";
            ultraGridColumn9.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn9.Header, "ultraGridColumn9.Header");
            ultraGridColumn9.Header.VisiblePosition = 8;
            ultraGridColumn9.Width = 48;
            ultraGridColumn9.ForceApplyResources = "Header";
            ultraGridColumn10.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn10.Header, "ultraGridColumn10.Header");
            ultraGridColumn10.Header.VisiblePosition = 9;
            ultraGridColumn10.MinWidth = 150;
            resources.ApplyResources(ultraGridColumn10, "ultraGridColumn10");
            ultraGridColumn10.Width = 171;
            ultraGridColumn10.ForceApplyResources = "Header|";
            ultraGridColumn11.CellActivation = Infragistics.Win.UltraWinGrid.Activation.NoEdit;
            resources.ApplyResources(ultraGridColumn11.Header, "ultraGridColumn11.Header");
            ultraGridColumn11.Header.VisiblePosition = 6;
            ultraGridColumn11.MinWidth = 80;
            resources.ApplyResources(ultraGridColumn11, "ultraGridColumn11");
            ultraGridColumn11.Width = 150;
            ultraGridColumn11.ForceApplyResources = "Header|";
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
            this.ultraGridCentralServerUsers.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridCentralServerUsers.DisplayLayout.MaxRowScrollRegions = 1;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridCentralServerUsers.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Extended;
            this.ultraGridCentralServerUsers.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            this.ultraGridCentralServerUsers.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.ultraGridCentralServerUsers.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
            resources.ApplyResources(this.ultraGridCentralServerUsers, "ultraGridCentralServerUsers");
            this.ultraGridCentralServerUsers.Name = "ultraGridCentralServerUsers";
            // 
            // CentralServerUsersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraGridCentralServerUsers);
            this.Name = "CentralServerUsersControl";
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceCentralServerUsers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridCentralServerUsers)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
	}
}
