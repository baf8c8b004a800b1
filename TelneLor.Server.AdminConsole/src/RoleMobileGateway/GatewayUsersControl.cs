/*
 * Shows the mobile gateway's licensed users in a read-only grid and runs the add, edit, delete,
 * enable/disable, password-change and refresh actions on the selected rows. The constructor builds
 * the grid, wires its events, adjusts widths and the date format, then sets up sorting; Insert,
 * Enter, Delete, F5 and double-click feed the same public action methods a host toolbar can call.
 * Most actions first raise a Before* event a host can cancel, then check the mobile gateway
 * license and call LicensedUser. Afterwards they reload the grid through RefreshTabUsers and
 * reselect rows by their User ID. Row selection is mirrored into the Select checkbox column, and
 * hosts hear of changes through ToolbarIconsStateChanged and CurrentIdentityChanged.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using TelneLor.Server.Strings;

using Infragistics.Win.UltraWinGrid;
using Resources = TelneLor.Server.Strings.Resources;
#endregion // Using Directives

namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
  public partial class GatewayUsersControl : UserControl
  {
    #region Constants

    /// <summary>
    /// Holds the same key as ColumnKeyUsersLoginName; login names are read and sorting is
    /// configured through this constant.
    /// </summary>
    private const string ColumnKeySessionsGatewayUser = "ColumnKey_Login Name";
    /// <summary>
    /// Passed to SelectGridRowsWithValues together with the saved User IDs whenever a selection is
    /// restored after a reload.
    /// </summary>
    private const string TabKeyUsers = "Key_Users";

    /// <summary>
    /// Each key must equal a column key created in InitializeComponent, because SetUpGrid and the
    /// row reads look columns up by these exact strings.
    /// </summary>
    private const string ColumnKeySelect = "ColumnKey_Select";
    private const string ColumnKeyUsersEnabled = "ColumnKey_Enabled";
    private const string ColumnKeyUsersLoginName = "ColumnKey_Login Name";
    private const string ColumnKeyUsersDisplayName = "ColumnKey_Display Name";
    private const string ColumnKeyUsersDescription = "ColumnKey_Description";
    private const string ColumnKeyUsersPasswordChanged = "ColumnKey_Last Password Change";
    private const string ColumnKeyUsersAdministrator = "ColumnKey_Administrator";

    /// <summary>
    /// Key of the hidden Guid column; rows are rebuilt on every refresh, so selections are saved
    /// and restored by these values rather than by row objects.
    /// </summary>
    private const string ColumnKeyUserID = "ColumnKey_User ID";

    #endregion // Constants


    #region Events

    /// <summary>
    /// Raised at the start of the matching action; a handler that sets Cancel to true stops the
    /// action before any check, dialog or database call.
    /// </summary>
    public event EventHandler<CancelEventArgs> BeforeEditSelectedUser;
    public event EventHandler<CancelEventArgs> BeforeAddNewUser;
    public event EventHandler<CancelEventArgs> BeforeDeleteUser;
    public event EventHandler<CancelEventArgs> BeforeRefreshUser;
    /// <summary>
    /// Carries the login name of the identity UsersUtils.SetCurrentUserProperties returns after a
    /// successful password change or a saved edit.
    /// </summary>
    public event EventHandler<ValueEventArgs<string>> CurrentIdentityChanged;
    /// <summary>
    /// Raised after the selection or the user list changes, so a host can re-evaluate which toolbar
    /// actions apply.
    /// </summary>
    public event EventHandler ToolbarIconsStateChanged;

    #endregion // // Events


    #region Data

    /// <summary>
    /// Static, so every instance of the control logs through the same logger.
    /// </summary>
    static readonly ISWLogger _log = new SWLogger();

    /// <summary>
    /// Looks stored user descriptions up as resource names in the shared Strings resources, so a
    /// description matching a localized entry shows the translated text.
    /// </summary>
    private static readonly ResourceManager SettingResourceManager = new ResourceManager(typeof(Resources).FullName, typeof(Resources).Assembly);

    #endregion // // Data


    #region Constructor

    /// <summary>
    /// Order matters: InitializeComponent creates the grid and its keyed columns that AttachEvents,
    /// SetUpGrid and ConfigureSortingInGrids then reference.
    /// </summary>
    public GatewayUsersControl()
    {
      this.InitializeComponent();
      this.AttachEvents();
      this.SetUpGrid();
      this.ConfigureSortingInGrids();
    }

    /// <summary>
    /// Attaching events for Sort On Columns and Cell Editing
    /// </summary>
    private void AttachEvents()
    {
      // Ctrl+A selects all rows
      this.ultraGridUsers.KeyDown += this.UltraGrid_KeyDown;

      this.ultraGridUsers.AfterSelectChange += this.UltraGridUsers_AfterSelectChange;
      // Cancelling every cell activation keeps the grid behaving as a list of rows; no cell ever
      // becomes the active cell.
      this.ultraGridUsers.BeforeCellActivate += this.UltraGrid_BeforeCellActivate;
      this.ultraGridUsers.DoubleClickRow += this.UltraGridUsers_DoubleClickRow;
      // A second KeyDown handler on the same grid: UltraGrid_KeyDown handles Ctrl+A and this one
      // the action keys, and both run for each key press.
      this.ultraGridUsers.KeyDown += this.UltraGridUsers_KeyDown;
      // Mouse clicks are passed to the checkbox selection helper with the Select column key.
      this.ultraGridUsers.MouseUp += this.UltraGrid_MouseUp;
    }

    /// <summary>
    /// These widths replace the designer widths; the Select column stays at 20 to match its locked
    /// minimum and maximum of 20.
    /// </summary>
    private void SetUpGrid()
    {
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Width = 20;
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeySessionsGatewayUser].Width = 160;
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersEnabled].Width = 100;
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersAdministrator].Width = 100;
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersDisplayName].Width = 190;
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersDescription].Width = 260;
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersPasswordChanged].Width = 155;

      // This is to give a caption at the checkbox column header
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].Header.Caption = string.Empty;

      // Remove Focus rectange on the grid cells
      Utils.NoFocusRect noFocusRect = new Utils.NoFocusRect();
      this.ultraGridUsers.DrawFilter = noFocusRect;

      // Overrides the grid-wide RowSelect click action for the Select column only.
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].CellClickAction = CellClickAction.Edit;

      // Format the date
      string format = $"{Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern} {Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern}";
      // The format joins the current culture's short date and long time patterns with a space;
      // under en-US that is "M/d/yyyy h:mm:ss tt".
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeyUsersPasswordChanged].Format = format;
    }

    /// <summary>
    /// Configures Sorting in All Grids
    /// </summary>
    private void ConfigureSortingInGrids()
    {
      // Sorting is set up on the Login Name column, which the designer also gives an ascending
      // sort indicator.
      this.ultraGridUsers.ConfigureSorting(ColumnKeySessionsGatewayUser);
    }

    /// <summary>
    /// Check Selected Check boxes when using Mouse
    /// </summary>
    private void UltraGrid_MouseUp(object sender, MouseEventArgs e)
    {
      // The cast holds because this handler is attached only to ultraGridUsers.
      UltraGrid gd = (UltraGrid)sender;
      gd.HandleSelectionUsingCheckboxes(ColumnKeySelect);
    }

    /// <summary>
    /// Each On* helper raises its event only when a handler is attached; with none, args.Cancel
    /// stays false and the caller proceeds.
    /// </summary>
    private void OnBeforeEditSelectedUser(CancelEventArgs args)
    {
      if (this.BeforeEditSelectedUser != null)
      {
        this.BeforeEditSelectedUser(this, args);
      }
    }

    private void OnBeforeAddNewUser(CancelEventArgs args)
    {
      if (this.BeforeAddNewUser != null)
      {
        this.BeforeAddNewUser(this, args);
      }
    }

    private void OnBeforeDeleteUser(CancelEventArgs args)
    {
      if (this.BeforeDeleteUser != null)
      {
        this.BeforeDeleteUser(this, args);
      }
    }

    private void OnBeforeRefreshUser(CancelEventArgs args)
    {
      if (this.BeforeRefreshUser != null)
      {
        this.BeforeRefreshUser(this, args);
      }
    }

    #endregion // // Constructor    


    #region Event Handlers

    private void UltraGridUsers_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
    {
      // Edits whichever row is first in the selection.
      this.EditSelectedUser();
    }

    private void UltraGridUsers_KeyDown(object sender, KeyEventArgs e)
    {
      // Insert adds, Enter edits, Delete deletes and F5 reloads; other keys are ignored here.
      switch (e.KeyCode)
      {
        case Keys.Insert:
          this.AddNewGatewayUser();
          break;
        case Keys.Enter:
          // Enter is guarded because EditSelectedUser reads Selected.Rows[0].
          if (this.ultraGridUsers.Selected.Rows.Count > 0)
            this.EditSelectedUser();
          break;
        case Keys.Delete:
          this.DeleteSelectedUsers();
          break;
        case Keys.F5:
          this.RefreshTabUsers();
          break;
      }
    }

    /// <summary>
    /// Canceling Cell Activation
    /// </summary>
    private void UltraGrid_BeforeCellActivate(object sender, CancelableCellEventArgs e)
    {
      // Cancels every activation; see AttachEvents.
      e.Cancel = true;
    }

    /// <summary>
    /// Handling items display for checkbox when select using mouse
    /// </summary>
    private void UltraGridUsers_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
    {
      // Writes each row's selection state into its Select cell so the checkbox column mirrors the
      // real selection; selecting rows 2 and 3 sets their checkboxes true and every other row's
      // false.
      foreach (UltraGridRow aRow in this.ultraGridUsers.Rows)
      {
        aRow.Cells[ColumnKeySelect].Value = aRow.Selected;
      }

      // Toolbar state depends on the selection, so hosts are told after every change.
      this.OnToolbarIconsStateChanged();
    }

    private void UltraGrid_KeyDown(object sender, KeyEventArgs e)
    {
      UltraGrid gd = (UltraGrid)sender;
      switch (e.KeyCode)
      {
        // Ctrl+A first sets the Select header to Checked, then selects rows from that header
        // state, so the header must be set before the selection call.
        case Keys.A:
          if (e.Control)
          {
            // Set Head of Select column as Checked
            gd.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(gd.Rows, CheckState.Checked);

            // Select All rows depending upon head Checked status
            gd.SelectAllGridRowsIfHeaderChecked(ColumnKeySelect);
          }
          break;
      }
    }

    /// <summary>
    /// Raised only when a handler is attached.
    /// </summary>
    private void OnCurrentIdentityChanged(string loginName)
    {
      if (this.CurrentIdentityChanged != null)
      {
        this.CurrentIdentityChanged(this, new ValueEventArgs<string>(loginName));
      }
    }

    private void OnToolbarIconsStateChanged()
    {
      if (this.ToolbarIconsStateChanged != null)
      {
        this.ToolbarIconsStateChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Lets a host return keyboard focus to the grid so the action keys work.
    /// </summary>
    public void SetGridFocus()
    {
      this.ultraGridUsers.Focus();
    }

    #endregion // Event Handlers

    #region State Handling Methods

    /// <summary>
    /// Changes the password of the first selected user only; the selected IDs are captured before
    /// anything else so they can be reselected after the reload.
    /// </summary>
    public void ChangeSelectedUserPassword()
    {
      List<Object> rowsToBeSelected = this.ultraGridUsers.GetGridSelectedRowsValues(ColumnKeyUserID);
      // The reload runs outside the try and only when the server reports Success.
      bool refreshTabRequired = false;

      try
      {
        // Check if needs to display warning dialog for Licensed Users
        MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

        // Needs at least one selected row; with a multi-selection only the first is used.
        UltraGridRow gridRow = this.ultraGridUsers.Selected.Rows[0];
        Guid userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
        string loginName = (string)gridRow.GetCellValue(ColumnKeySessionsGatewayUser);
        string fullName = (string)gridRow.GetCellValue(ColumnKeyUsersDisplayName);
        _log.DebugFormat("Showing change password dialog for user [{0}] with ID [{1}].", loginName, userId);

        // Utils.IsAdminMode is handed to the dialog along with the user's login and display names.
        ChangePasswordForm frm = new ChangePasswordForm(loginName, fullName, Utils.IsAdminMode);

        DialogResult dr = frm.ShowDialog();
        if (dr == DialogResult.OK)
        {
          // The dialog's current and new passwords go to the server, and each result value is
          // handled in turn below.
          LicensedUser.ChangePasswordResult result = LicensedUser.ChangePassword(userId, loginName, frm.CurrentPassword, frm.NewPassword);
          switch (result)
          {
            case LicensedUser.ChangePasswordResult.Success:
              refreshTabRequired = true;

              // A non-null identity is announced to the host by its login name.
              ServerIdentity identity = UsersUtils.SetCurrentUserProperties(userId);
              if (identity != null)
              {
                this.OnCurrentIdentityChanged(identity.LoginName);
              }

              _log.Info("Password successfully changed.");
              break;
            case LicensedUser.ChangePasswordResult.CurrentPasswordIncorrect:
              _log.Error("The entered current password is not the valid password for the selected user.");
              Utils.ShowErrorMessage(Properties.Resources.DWGUICODE_OK0_53, Properties.Resources.DWGUICODE_OK0_10);
              break;
            case LicensedUser.ChangePasswordResult.UserNotFound:
              _log.Info("The selected user no longer exists in the database.");
              MessageBox.Show(Properties.Resources.DWGUICODE_OK0_8, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
              break;
            case LicensedUser.ChangePasswordResult.UndefinedError:
              _log.Error("Unknown error while processing LicensedUser.ChangePassword command.");
              Utils.ShowErrorMessage(Properties.Resources.DWGUICODE_OK0_54, Properties.Resources.DWGUICODE_OK0_10);
              break;
            // The exception thrown here is caught by the catch below and shown in the dialog;
            // refreshTabRequired stays false, so no reload follows.
            default:
              string message = string.Format("Unknown ChangePasswordResult value [{0}].", result);
              _log.Error(message);
              throw new ArgumentOutOfRangeException(message);
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure, including the license check, is shown in the application's exception dialog
        // and the console continues.
        AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
      }

      if (refreshTabRequired)
      {
        this.RefreshTabUsers();

        // Set Selected Items as Denoted
        this.ultraGridUsers.SelectGridRowsWithValues(ColumnKeyUserID, rowsToBeSelected, TabKeyUsers);

        this.OnToolbarIconsStateChanged();
      }
    }

    /// <summary>
    /// Deletes every selected user after a cancellable event, a current-user check and a Yes/No
    /// confirmation.
    /// </summary>
    public void DeleteSelectedUsers()
    {
      CancelEventArgs args = new CancelEventArgs();
      this.OnBeforeDeleteUser(args);
      if (args.Cancel)
      {
        return;
      }

      // check if current user is among the selected rows
      if (UsersUtils.IsCurrentUserIdSelected(this.ultraGridUsers, ColumnKeyUserID))
      {
        // Deleting the signed-in user is refused; nothing is deleted and the grid is left as it
        // is.
        MessageBox.Show(Properties.Resources.DWGUICODE_LK0_25, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Preserve the selected rows after Refresh
      List<Object> rowsToBeSelected = this.ultraGridUsers.GetGridSelectedRowsValues(ColumnKeyUserID);

      // Set to true as soon as the user confirms, before the loop, so a failure part-way through
      // still reloads the grid; rows deleted before the failure stay deleted and later rows are
      // not attempted.
      bool refreshTabRequired = false;
      try
      {
        // Check if needs to display warning dialog for Licensed Users
        MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

        string message = Properties.Resources.DWGUICODE_OK0_52;

        DialogResult dr = MessageBox.Show(message, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        if (dr == DialogResult.Yes)
        {
          // set Boolean to true
          refreshTabRequired = true;

          // One DeleteLicensedUser call per selected row, each by that row's ID and login name.
          foreach (UltraGridRow gridRow in this.ultraGridUsers.Selected.Rows)
          {
            Guid userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
            string loginName = (string)gridRow.GetCellValue(ColumnKeySessionsGatewayUser);
            _log.InfoFormat("Deleting user [{0}] with ID [{1}].", loginName, userId);

            // Use the User ID and the login name passed for the delete operation to delete user
            LicensedUser.DeleteLicensedUser(userId, loginName);
          }
        }
      }
      catch (Exception ex)
      {
        AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
      }

      // The IDs saved earlier include the deleted users; the reselection is done with the same
      // saved list.
      if (refreshTabRequired)
      {
        // Refresh Users
        this.RefreshTabUsers();

        // Set Selected Items as Denoted
        this.ultraGridUsers.SelectGridRowsWithValues(ColumnKeyUserID, rowsToBeSelected, TabKeyUsers);

        this.OnToolbarIconsStateChanged();
      }
    }

    /// <summary>
    /// Opens the add dialog and, on OK, creates, saves and selects the new user.
    /// </summary>
    public void AddNewGatewayUser()
    {
      _log.DebugFormat("Showing Add new user dialog.");

      CancelEventArgs args = new CancelEventArgs();
      this.OnBeforeAddNewUser(args);
      if (args.Cancel)
      {
        return;
      }

      // Check if needs to display warning dialog for Licensed Users
      bool cancel = MobileGatewayRoleHelper.CheckMobileGatewayLicenseViolation(null, true, true, null);
      // CheckMobileGatewayLicenseViolation returns true when the add should not go ahead.
      if (cancel)
      {
        return;
      }

      try
      {
        AddorEditUserForm frm = new AddorEditUserForm();

        DialogResult dr = frm.ShowDialog();
        if (dr == DialogResult.OK)
        {
          _log.InfoFormat("Creating new user [{0}], full name [{1}], description [{2}].", frm.LoginName, frm.FullName, frm.Description);

          // The administrator flag is set on the new object after creation and before Save, so it
          // is stored with the rest.
          LicensedUser newUser = LicensedUser.NewLicensedUser(frm.LoginName, frm.FullName, frm.Password, frm.Description);
          newUser.Admin = frm.IsAdministrator;
          _log.InfoFormat("Adding new user [{0}] with ID [{1}] to the database.", newUser.LoginName, newUser.UserId);

          // Only after the save does the reload run; the new user's ID then replaces the old
          // selection.
          newUser.Save();

          // Refresh Users
          this.RefreshTabUsers();

          // Select Added Item in Users Tab
          List<object> rowsToBeSelected = new List<object>();
          rowsToBeSelected.Add(newUser.UserId);
          this.ultraGridUsers.SelectGridRowsWithValues(ColumnKeyUserID, rowsToBeSelected, TabKeyUsers);

          this.OnToolbarIconsStateChanged();
        }
      }
      catch (Exception ex)
      {
        AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
      }
    }

    /// <summary>
    /// Enables or disables every selected user; enabling first checks for a license violation,
    /// while disabling refuses when the signed-in user is selected.
    /// </summary>
    public void EnableSelectedUsers(bool enable)
    {
      bool cancel;
      if (enable)
      {
        cancel = MobileGatewayRoleHelper.CheckMobileGatewayLicenseViolation(null, true, true, null);
        if (cancel)
        {
          return;
        }
      }
      else
      {
        // check if current user is among the selected rows
        if (UsersUtils.IsCurrentUserIdSelected(this.ultraGridUsers, ColumnKeyUserID))
        {
          MessageBox.Show(Properties.Resources.DWGUICODE_LK0_26, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }
      }

      // Preserve the selected rows after Refresh
      List<Object> rowsToBeSelected = this.ultraGridUsers.GetGridSelectedRowsValues(ColumnKeyUserID);

      try
      {
        // Check if needs to display warning dialog for Licensed Users
        MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

        // A false result means the user was not found; a warning is shown for each such row and
        // the loop carries on with the rest.
        foreach (UltraGridRow gridRow in this.ultraGridUsers.Selected.Rows)
        {
          Guid userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
          string loginName = (string)gridRow.GetCellValue(ColumnKeySessionsGatewayUser);
          _log.InfoFormat("{0} user [{1}] with ID [{2}].", (enable ? "Enabling" : "Disabling"), loginName, userId);

          bool operationSucceeded = LicensedUser.EnableUser(userId, loginName, enable);
          if (operationSucceeded)
          {
            _log.InfoFormat("The user [{0}] with ID [{1}] was {2}.", loginName, userId, (enable ? "enabled" : "disabled"));
          }
          else
          {
            _log.ErrorFormat("{0} user [{1}] with ID [{2}] failed - user not found.", (enable ? "Enabling" : "Disabling"), loginName, userId);
            MessageBox.Show(Properties.Resources.DWGUICODE_OK0_55, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          }
        }
      }
      catch (Exception ex)
      {
        // A failure stops the loop at the failing row; rows already handled keep their new state.
        AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
      }

      // Refresh Users
      this.RefreshTabUsers();

      // Set Selected Items as Denoted
      this.ultraGridUsers.SelectGridRowsWithValues(ColumnKeyUserID, rowsToBeSelected, TabKeyUsers);

      // The reload, reselection and this notification run on every path that passes the checks
      // above, whether or not the loop threw.
      this.OnToolbarIconsStateChanged();
    }

    /// <summary>
    /// Rebuilds the whole user list from LicensedUserList, unless a BeforeRefreshUser handler
    /// cancels.
    /// </summary>
    public void RefreshTabUsers()
    {
      _log.InfoFormat("Refreshing list of users.");

      CancelEventArgs args = new CancelEventArgs();
      this.OnBeforeRefreshUser(args);
      if (args.Cancel)
      {
        // Rows are cleared and the header unchecked before the license check, so a failed check
        // leaves an empty list instead of stale rows.
        return;
      }

      // clear the datasource of Users
      this.ultraDataSourceUsers.Rows.Clear();

      // Uncheck All Selection
      this.ultraGridUsers.DisplayLayout.Bands[0].Columns[ColumnKeySelect].SetHeaderCheckedState(this.ultraGridUsers.Rows, CheckState.Unchecked);

      try
      {
        // Check if needs to display warning dialog for Licensed Users
        MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

        // The same two bitmaps fill both the Enabled icon and the Administrator columns.
        Bitmap bmpEnabled = Properties.Resources.Users_Enabled_16;
        Bitmap bmpDisabled = Properties.Resources.Users_Disabled_16;

        LicensedUserList licensedUsers = LicensedUserList.GetLicensedUsers();
        foreach (LicensedUser user in licensedUsers)
        {
          // Attempt to look up this in our localized resources. 
          // This will only return a value of a description that we have localized.  
          // Otherwise, returns null.
          string description = SettingResourceManager.GetString(user.Description);
          // ResourceManager.GetString returns null for a name it does not hold, so the stored
          // description is shown as it is.
          if (string.IsNullOrWhiteSpace(description))
          {
            // No lookup.  Use our value.
            description = user.Description;
          }

          // The 11 values must follow the order and types of the data columns in
          // InitializeComponent: Guid, three strings, bool, Bitmap, three DateTimes, the Select
          // bool and a Bitmap. The UTC times are converted to local time for display.
          object[] rowData =
          {
            user.UserId,
            user.LoginName,
            user.FullName,
            description,
            user.UserEnabled,
            user.UserEnabled ? bmpEnabled : bmpDisabled,
            user.CreatedUtc.ToLocalTime(),
            user.LastModifiedUtc.ToLocalTime(),
            user.PasswordLastModifiedUtc.ToLocalTime(),
            false, // select column
            user.Admin ? bmpEnabled : bmpDisabled,
          };

          this.ultraDataSourceUsers.Rows.Add(rowData);
        }
      }
      catch (Exception ex)
      {
        AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
      }

      // Scroll the first row into view
      if (this.ultraGridUsers.Rows.Count > 0)
      {
        // Scrolls back to the first row after the reload.
        UltraGridRow row = this.ultraGridUsers.Rows[0];
        this.ultraGridUsers.ActiveRowScrollRegion.ScrollRowIntoView(row);
      }
    }

    /// <summary>
    /// Edits the first selected user after reloading that user's current data from the server.
    /// </summary>
    public void EditSelectedUser()
    {
      CancelEventArgs args = new CancelEventArgs();
      this.OnBeforeEditSelectedUser(args);
      if (args.Cancel)
      {
        return;
      }

      // Check if selected user is the current user
      if (UsersUtils.IsCurrentUserIdSelected(ultraGridUsers, ColumnKeyUserID))
      {
        // Only a warning is shown here; the method goes on to open the edit dialog.
        MessageBox.Show(Properties.Resources.DWGUICODE_LK0_27, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }

      // Preserve the selected rows after Refresh
      List<Object> rowsToBeSelected = this.ultraGridUsers.GetGridSelectedRowsValues(ColumnKeyUserID);

      try
      {
        // Check if needs to display warning dialog for Licensed Users
        MobileGatewayRoleHelper.GetMobileGatewayLicenseOrThrowException();

        // Get param objects
        UltraGridRow gridRow = this.ultraGridUsers.Selected.Rows[0];
        Guid userId = (Guid)gridRow.GetCellValue(ColumnKeyUserID);
        string loginName = (string)gridRow.GetCellValue(ColumnKeySessionsGatewayUser);
        _log.InfoFormat("Getting licensed user [{0}] with ID [{1}].", loginName, userId);

        // A null result means the user no longer exists, which is reported below.
        LicensedUser user = LicensedUser.GetLicensedUser(userId, loginName);
        if (user != null)
        {
          _log.InfoFormat("Showing edit user dialog for user [{0}] with ID [{1}], Full Name [{2}], Description [{3}].", user.LoginName, userId, user.FullName, user.Description);
          // The dialog is filled from the freshly loaded object; only login name, full name,
          // description and the administrator flag are written back from it.
          AddorEditUserForm frm = new AddorEditUserForm(userId, user.LoginName, user.FullName, user.UserEnabled, user.Description, user.Admin);

          DialogResult dr = frm.ShowDialog();
          if (dr == DialogResult.OK)
          {
            user.LoginName = frm.LoginName;
            user.FullName = frm.FullName;
            user.Description = frm.Description;
            user.Admin = frm.IsAdministrator;
            _log.InfoFormat("Set edited information to licensed user object for user [{0}] with ID [{1}], Full Name [{2}], Description [{3}].", user.LoginName, userId, user.FullName, user.Description);

            // Saves, reloads and notifies only when a property changed; pressing OK without
            // changes just logs.
            if (user.IsDirty)
            {
              _log.Info("Saving updated user information.");
              user.Save();

              // A non-null identity is announced to the host by its login name.
              ServerIdentity identity = UsersUtils.SetCurrentUserProperties(user.UserId);
              if (identity != null)
              {
                this.OnCurrentIdentityChanged(identity.LoginName);
              }

              // Refresh tab
              this.RefreshTabUsers();

              // Set Selected Items as Denoted
              this.ultraGridUsers.SelectGridRowsWithValues(ColumnKeyUserID, rowsToBeSelected, TabKeyUsers);

              this.OnToolbarIconsStateChanged();
            }
            else
            {
              _log.Debug("No changes made.");
            }
          }
        }
        else
        {
          _log.Info("The selected user no longer exists.");
          MessageBox.Show(Properties.Resources.DWGUICODE_OK0_8, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
      }
      catch (Exception ex)
      {
        AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
      }
    }
    #endregion // State Handling Methods

    /// <summary>
    /// Gives hosts direct access to the users grid.
    /// </summary>
    public UltraGrid Grid
    {
      get
      {
        return this.ultraGridUsers;
      }
    }

  }
}
