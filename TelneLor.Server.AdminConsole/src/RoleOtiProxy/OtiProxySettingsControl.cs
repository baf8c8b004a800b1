/*
 * Lists the settings whose visibility is OTIProxy in a read-only Infragistics grid and opens an
 * edit dialog for the selected one. RefreshTabSettings rebuilds the grid's UltraDataSource rows
 * from SettingList. It folds the listening-port and server-address settings into the display text
 * of their forwarding-type rows instead of giving them rows of their own. EditSelectedSetting runs
 * on Enter, on a row double-click or on the row's edit button: it picks a dialog by setting name,
 * saves a changed setting on OK, then reloads the grid and restores the selection. Hosts can
 * cancel an edit or a refresh through the two Before events, and ToolbarIconsStateChanged tells
 * them when toolbar state may need updating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using TelneLor.Server.AdminConsole.Extensions;
using Infragistics.Win;
using TelneLor.Server.BusinessObjects;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace TelneLor.Server.AdminConsole.RoleOtiProxy
{
    /// <summary>
    /// A user control holding one grid bound to an UltraDataSource; the host reaches the grid
    /// through the Grid property.
    /// </summary>
    public class OtiProxySettingsControl : UserControl
    {
        #region Private Constants

        /// <summary>
        /// Passed as the last argument to SelectGridRowsWithValues when the selection is restored
        /// after an edit.
        /// </summary>
        private const String TabKeyUsers = "Key_Users";

        /// <summary>
        /// The column behind this key holds setting.Name and is hidden; EditSelectedSetting reads
        /// it to load the setting, and it is the key used to reselect rows after a refresh.
        /// </summary>
        private const String ColumnKeySettingsID = "ColumnKey_Name";
        private const String ColumnKeySettingsName = "ColumnKey_Display Name";
        private const String ColumnKeySettingsValue = "ColumnKey_Value";
        /// <summary>
        /// An unbound grid column made into a button in SetUpGrid; clicking it raises
        /// ClickCellButton.
        /// </summary>
        private const String ColumnKey_Edit = "ColumnKey_Edit";

        #endregion

        #region Static Fields

        private readonly static ISWLogger _log = new SWLogger();

        #endregion

        #region Events

        /// <summary>
        /// Raised after the grid selection changes and after an edit that reloads the grid, so the
        /// host can re-evaluate its toolbar buttons.
        /// </summary>
        public event EventHandler ToolbarIconsStateChanged;

        /// <summary>
        /// Handlers may set Cancel to stop EditSelectedSetting before it reads the selection or
        /// opens any dialog.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeEditSettings;

        /// <summary>
        /// Handlers may set Cancel to stop RefreshTabSettings before it clears the grid, so the
        /// existing rows stay as they are.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeRefreshSettings;

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: SetUpGrid looks up columns by key, and those columns exist only after
        /// InitializeComponent has added the band.
        /// </summary>
        public OtiProxySettingsControl()
        {
            InitializeComponent();
            AttachEvents();
            SetUpGrid();
        }

        #endregion

        #region Private Methods

        private void AttachEvents()
        {
            ultraGridSettingsOTIProxy.ClickCellButton += new CellEventHandler(UltraGridSettingsOTIProxy_ClickCell);
            ultraGridSettingsOTIProxy.AfterSelectChange += new AfterSelectChangeEventHandler(UltraGridSettingsOTIProxy_AfterSelectChange);
            ultraGridSettingsOTIProxy.DoubleClickRow += new DoubleClickRowEventHandler(UltraGridSettingsOTIProxy_DoubleClickRow);
            ultraGridSettingsOTIProxy.KeyDown += new KeyEventHandler(UltraGridSettingsOTIProxy_KeyDown);
        }

        /// <summary>
        /// The widths set here replace the designer widths of 267 and 383 for the name and value
        /// columns.
        /// </summary>
        private void SetUpGrid()
        {
            this.ultraGridSettingsOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKeySettingsName].Width = 150;
            this.ultraGridSettingsOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKeySettingsValue].Width = 100;

            // Replaces the grid's draw filter with Utils.NoFocusRect.
            Utils.NoFocusRect drawFilter = new Utils.NoFocusRect();
            this.ultraGridSettingsOTIProxy.DrawFilter = drawFilter;

            this.ultraGridSettingsOTIProxy.DisplayLayout.Bands[0].Columns[ColumnKey_Edit].Style = ColumnStyle.Button;
        }

        private void OnBeforeEditSettings(CancelEventArgs args)
        {
            if (BeforeEditSettings != null)
                BeforeEditSettings(this, args);
        }

        private void OnBeforeRefreshSettings(CancelEventArgs args)
        {
            if (BeforeRefreshSettings != null)
                BeforeRefreshSettings(this, args);
        }

        private void OnToolbarIconsStateChanged()
        {
            if (ToolbarIconsStateChanged != null)
                ToolbarIconsStateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Enter and F5 give keyboard access to the same actions as the row double-click and
        /// refresh; other keys fall through untouched.
        /// </summary>
        private void UltraGridSettingsOTIProxy_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // [Enter] - Edit the selected setting.
                case Keys.Return:
                    EditSelectedSetting();
                    break;
                // [F5] - Refresh tab settings
                case Keys.F5:
                    RefreshTabSettings();
                    break;
            }
        }

        private void UltraGridSettingsOTIProxy_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            OnToolbarIconsStateChanged();
        }

        private void UltraGridSettingsOTIProxy_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            EditSelectedSetting();
        }

        /// <summary>
        /// The button click selects the clicked row first, because EditSelectedSetting always works
        /// on the grid's selected rows, not on the cell that raised the event.
        /// </summary>
        private void UltraGridSettingsOTIProxy_ClickCell(object sender, CellEventArgs e)
        {
            ultraGridSettingsOTIProxy.Rows[e.Cell.Row.Index].Selected = true;
            EditSelectedSetting();
        }

        /// <summary>
        /// Saves only when the dialog returned OK and the setting reports changes; in that case it
        /// returns true, otherwise it returns needRefresh unchanged. For example, Cancel with
        /// needRefresh false returns false and writes nothing.
        /// </summary>
        private static Boolean SaveSettings(Boolean needRefresh, String settingName, Setting setting, DialogResult result)
        {
            if (result == DialogResult.OK && setting.IsDirty)
            {
                setting.Save();
                needRefresh = true;

                _log.InfoFormat("Setting [{0}] saved with value [{1}].", settingName, setting.Value);
            }
            return needRefresh;
        }

        /// <summary>
        /// Reads the whole settings list, keeps the entries that match the predicate and sorts them
        /// by Order, which sets the row order in the grid.
        /// </summary>
        private IEnumerable<Setting> GetSettings(Func<Setting, Boolean> predicate)
        {
            return SettingList.GetSettingsList().Where(predicate).OrderBy(o => o.Order);
        }

        #endregion

        #region Publicly Visible Methods

        /// <summary>
        /// Returns the text for the Value column of a forwarding-type row and returns displayValue
        /// unchanged for any other setting. For MrcForwardingType, a listening port of 5000 gives
        /// "&lt;display value&gt; [5000]". With no port but a server address, it gives "&lt;display
        /// value&gt; [address, port]"; that branch reads the TcpServerPort entry with First, so the
        /// port must be in the list whenever the address is.
        /// </summary>
        private String SetInternetProxySettings(List<Setting> internetProxySettings, Setting setting, ISettingValueType settingValueType, String displayValue)
        {
            if (setting.Name.Equals(CommonConstants.CentralServer_MrcForwardingType, StringComparison.InvariantCultureIgnoreCase))
            {
                if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)))
                    displayValue = settingValueType.GetDisplayValue() + " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)).Value + "]";
                else if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)))
                    displayValue = settingValueType.GetDisplayValue() + " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)).Value + ", " +
                                   internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)).Value + "]";
            }
            // For UnattendedAgentForwardingType the helper result replaces displayValue entirely,
            // so an empty result makes the caller fall back to the plain display value.
            if (setting.Name.Equals(CommonConstants.CentralServer_UnattendedAgentForwardingType, StringComparison.InvariantCultureIgnoreCase))
            {
                displayValue = updateDisplayValueForRemoteAgentSettings(internetProxySettings, setting, settingValueType);
            }
            return displayValue;
        }

        /// <summary>
        /// The listening port takes precedence over the listening address. With a port present, the
        /// port is appended only when the setting's value is not the string "1". For example, value
        /// "2" with port 7000 gives "&lt;display value&gt; [7000]", while value "1" gives the
        /// display value alone. With neither entry present, it returns an empty string.
        /// </summary>
        private static string updateDisplayValueForRemoteAgentSettings(List<Setting> internetProxySettings, Setting setting, ISettingValueType settingValueType)
        {
            string displayValue = String.Empty;
            if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort, StringComparison.InvariantCultureIgnoreCase)))
            {
                displayValue = settingValueType.GetDisplayValue();
                if (setting.Value != 1.ToString())
                    displayValue += " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort, StringComparison.InvariantCultureIgnoreCase)).Value + "]";
            }
            else if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress, StringComparison.InvariantCultureIgnoreCase)))
                displayValue = settingValueType.GetDisplayValue() + " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress, StringComparison.InvariantCultureIgnoreCase)).Value + "]";
            return displayValue;
        }
        /// <summary>
        /// Sets the focus on the setting grid.
        /// </summary>
        public void SetGridFocus()
        {
            ultraGridSettingsOTIProxy.Focus();
        }

        /// <summary>
        /// Edits the selected setting in the list of settings.
        /// </summary>
        public void EditSelectedSetting()
        {
            // The host gets the first say; a cancelled edit leaves the grid and selection
            // untouched.
            CancelEventArgs args = new CancelEventArgs();
            OnBeforeEditSettings(args);

            if (args.Cancel)
                return;

            UltraGrid grid = ultraGridSettingsOTIProxy;
            // The IDs of the selected rows are captured before any dialog opens, because the
            // refresh clears all rows and the selection is restored from these values afterwards.
            List<Object> oldColumn = grid.GetGridSelectedRowsValues(ColumnKeySettingsID);

            // Do we need to refresh the list of settings?
            Boolean needRefresh = false;

            try
            {
                // An early return here also skips the refresh below, since the method exits from
                // inside the try block.
                if (grid.Selected.Rows.Count < 1)
                {
                    _log.DebugFormat("There are no selected rows on [{0}]", grid.Name);
                    return;
                }

                UltraGridRow row = grid.Selected.Rows[0];
                String settingName = (String)row.GetCellValue(ColumnKeySettingsID);
                _log.InfoFormat("Editting setting [{0}].", settingName);

                // The comparisons below use the default case-sensitive string Equals, unlike the
                // case-insensitive name matching in the display code.
                Setting setting = Setting.GetSetting(settingName);
                if (settingName.Equals(CommonConstants.CentralServer_MrcForwardingType))
                {
                    using (EditInternetProxySettingsForm form = new EditInternetProxySettingsForm(setting, false))
                    {
                        DialogResult result = form.ShowDialog();

                        // Save settings.
                        SaveSettings(needRefresh, settingName, setting, result);
                        // Set after the save call regardless of its result, so the grid reloads
                        // even when the dialog was cancelled; the same holds for the other two
                        // forwarding and deployment-link branches.
                        needRefresh = true;
                    }
                }
                 else if (settingName.Equals(CommonConstants.CentralServer_UnattendedAgentForwardingType))
                {
                    using (EditInternetProxySettingsForm form = new EditInternetProxySettingsForm(setting, true))
                    {
                        DialogResult result = form.ShowDialog();

                        // Save settings.
                        SaveSettings(needRefresh, settingName, setting, result);
                        needRefresh = true;
                    }
                }
                else if (settingName.Equals(CommonConstants.OTIProxy_DeploymentLink))
                {
                    using (EditDeploymentLinkSettingsForm form = new EditDeploymentLinkSettingsForm(setting))
                    {
                        DialogResult result = form.ShowDialog();

                        // Save settings.
                        SaveSettings(needRefresh, settingName, setting, result);
                        needRefresh = true;
                    }
                }
                else if (settingName.Equals(CommonConstants.OtiProxy_WebConnectivityBaseUrl))
                {
                    using (EditSettingForm form = new EditSettingForm(setting, delegate
                    {
                        // The delegate asks the user a Yes/No question and returns true only for
                        // Yes.
                        DialogResult dialogResult = MessageBox.Show(Properties.Resources.DWGUICODE_OF0_29, Properties.Resources.DWGUICODE_OF0_28, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        return dialogResult == DialogResult.Yes;
                    }))
                    {
                        DialogResult result = form.ShowDialog();

                        // Save settings.
                        needRefresh = SaveSettings(needRefresh, settingName, setting, result);
                    }
                }
                else if (settingName.Equals(CommonConstants.OTIProxy_InstallCertificate))
                {
                    // The certificate dialogs do no save here and leave needRefresh false, so the
                    // grid is not reloaded after them.
                    using (UpdateInstallCertificateSettingsForm form = new UpdateInstallCertificateSettingsForm())
                    {
                        form.ShowDialog();
                    }
                }
                else if (settingName.Equals(CommonConstants.OTIProxy_MasterCertificate))
                {
                    using (UpdateMasterCertificateSettingsForm form = new UpdateMasterCertificateSettingsForm(setting))
                    {
                        form.ShowDialog();
                    }
                }
                else
                {
                    // Every setting without a dedicated dialog goes through the generic editor and
                    // reloads only if SaveSettings actually saved.
                    using (EditSettingForm form = new EditSettingForm(setting, null))
                    {
                        DialogResult result = form.ShowDialog();

                        // Save settings.
                        needRefresh = SaveSettings(needRefresh, settingName, setting, result);
                    }
                }

            }
            catch (Exception exception)
            {
                // After a failure the grid is reloaded anyway, so it shows the stored values and
                // not what was on screen before.
                needRefresh = true;
                AppManagement.AppExceptionHandler.ShowThreadExceptionDialog(exception, ExceptionHandler.PostExceptionAction.Continue);
            }

            // Refresh list of settings, if such a thing is needed.
            if (needRefresh)
            {
                // If a BeforeRefreshSettings handler cancels this refresh, the reselection still
                // runs against the rows already in the grid.
                RefreshTabSettings();
                grid.SelectGridRowsWithValues(ColumnKeySettingsID, oldColumn, TabKeyUsers);
                OnToolbarIconsStateChanged();
            }
        }

        /// <summary>
        /// Refresh the settings on the current tab.
        /// </summary>
        public void RefreshTabSettings()
        {
            // Clears the data source and refills it with one row per OTIProxy setting, in the
            // order given by GetSettings.
            _log.InfoFormat("Refreshing list of settings.");

            CancelEventArgs args = new CancelEventArgs();
            OnBeforeRefreshSettings(args);

            if (args.Cancel)
                return;

            UltraGrid grid = ultraGridSettingsOTIProxy;

            // Without an UltraDataSource as the grid's data source, nothing is cleared or loaded.
            UltraDataSource ultraDataSource = grid.DataSource as UltraDataSource;
            if (grid == null || ultraDataSource == null)
                return;

            // Remove old settings.
            ultraDataSource.Rows.Clear();

            // The rows are cleared before the settings are read, so a failure inside this block
            // leaves the grid empty or partly filled.
            try
            {
                List<Setting> settings = GetSettings(x => x.Visibility == Setting.VisibilityEnum.OTIProxy).ToList();
                // The proxy sub-settings are copied aside before they are removed from the row
                // list; their values then appear inside the forwarding-type rows.
                List<Setting> internetProxySettings = getProxySettings(settings);
                // FirstOrDefault yields null when a name is absent, and List.Remove(null) just
                // returns false, so a missing sub-setting is skipped without error.
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort, StringComparison.InvariantCultureIgnoreCase)));

                foreach (Setting setting in settings)
                {
                    ISettingValueType settingValueType = SettingValueType.GetSettingValueTypeFrom(setting);
                    String displayValue = String.Empty;
                    displayValue = SetInternetProxySettings(internetProxySettings, setting, settingValueType, displayValue);
                    // The order must match the data source columns added in InitializeComponent:
                    // display description, value, then setting name as the hidden key. Each
                    // "<tab>" marker in a description becomes eight spaces.
                    Object[] values =
                        {
                            settingValueType.GetDisplayDescription().Replace("<tab>", new String(' ', 8)), 
                            String.IsNullOrEmpty(displayValue) ? settingValueType.GetDisplayValue() : displayValue, 
                            setting.Name
                        };
                    ultraDataSource.Rows.Add(values);
                }
            }
            catch (Exception exception)
            {
                AppManagement.AppExceptionHandler.ShowThreadExceptionDialog(exception, ExceptionHandler.PostExceptionAction.Continue);
            }

            // Scroll the first row in grid into view.
            if (grid.Rows.Count > 0)
            {
                UltraGridRow row = grid.Rows[0];
                grid.ActiveRowScrollRegion.ScrollRowIntoView(row);
            }
        }

        /// <summary>
        /// Picks the five sub-settings by case-insensitive name; these are the same names that
        /// RefreshTabSettings removes from the row list.
        /// </summary>
        private static List<Setting> getProxySettings(List<Setting> settings)
        {
            List<Setting> internetProxySettings = settings.Where(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)
                                                                || s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)
                                                                || s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)
                                                                || s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress, StringComparison.InvariantCultureIgnoreCase)
                                                                || s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort, StringComparison.InvariantCultureIgnoreCase)).ToList();
            return internetProxySettings;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Exposes the grid itself, so callers can change its selection and layout directly.
        /// </summary>
        public UltraGrid Grid
        {
            get { return this.ultraGridSettingsOTIProxy; }
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private UltraDataSource ultraDataSourceSettingsOTIProxy;
        private UltraGrid ultraGridSettingsOTIProxy;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The data source defines three columns, and the setting-name column does not accept
        /// DBNull. The grid band shows four columns: description, value, the hidden name key and
        /// the always-visible edit button. The grid allows no adding, deleting or in-place editing,
        /// and a cell click selects a single whole row.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            UltraDataColumn ultraDataColumn1 = new UltraDataColumn(ColumnKeySettingsName);
            UltraDataColumn ultraDataColumn2 = new UltraDataColumn(ColumnKeySettingsValue);
            UltraDataColumn ultraDataColumn3 = new UltraDataColumn(ColumnKeySettingsID);
            UltraGridBand ultraGridBand1 = new UltraGridBand("Band 0", -1);
            UltraGridColumn ultraGridColumn5 = new UltraGridColumn(ColumnKeySettingsName);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OtiProxySettingsControl));
            UltraGridColumn ultraGridColumn6 = new UltraGridColumn(ColumnKeySettingsValue);
            UltraGridColumn ultraGridColumn7 = new UltraGridColumn(ColumnKeySettingsID);
            UltraGridColumn ultraGridColumn8 = new UltraGridColumn(ColumnKey_Edit, 0);
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.ultraDataSourceSettingsOTIProxy = new UltraDataSource(this.components);
            this.ultraGridSettingsOTIProxy = new UltraGrid();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSettingsOTIProxy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSettingsOTIProxy)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraDataSourceSettingsOTIProxy
            // 
            ultraDataColumn3.AllowDBNull = DefaultableBoolean.False;
            this.ultraDataSourceSettingsOTIProxy.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3});
            // 
            // ultraGridSettingsOTIProxy
            // 
            this.ultraGridSettingsOTIProxy.DataSource = this.ultraDataSourceSettingsOTIProxy;
            this.ultraGridSettingsOTIProxy.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            resources.ApplyResources(ultraGridColumn5.Header, "ultraGridColumn5.Header");
            ultraGridColumn5.Header.VisiblePosition = 0;
            ultraGridColumn5.Width = 267;
            ultraGridColumn5.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
            ultraGridColumn6.Header.VisiblePosition = 1;
            ultraGridColumn6.Width = 383;
            ultraGridColumn6.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
            ultraGridColumn7.Header.VisiblePosition = 2;
            ultraGridColumn7.Hidden = true;
            ultraGridColumn7.Width = 280;
            ultraGridColumn7.ForceApplyResources = "Header";
            ultraGridColumn8.ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
            appearance2.Image = resources.GetObject("appearance2.Image");
            ultraGridColumn8.CellButtonAppearance = appearance2;
            resources.ApplyResources(ultraGridColumn8.Header, "ultraGridColumn8.Header");
            ultraGridColumn8.Header.VisiblePosition = 3;
            ultraGridColumn8.Width = 19;
            ultraGridColumn8.ForceApplyResources = "Header";
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn5,
            ultraGridColumn6,
            ultraGridColumn7,
            ultraGridColumn8});
            this.ultraGridSettingsOTIProxy.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridSettingsOTIProxy.DisplayLayout.MaxRowScrollRegions = 1;
            this.ultraGridSettingsOTIProxy.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            this.ultraGridSettingsOTIProxy.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            this.ultraGridSettingsOTIProxy.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.False;
            this.ultraGridSettingsOTIProxy.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            this.ultraGridSettingsOTIProxy.DisplayLayout.Override.RowSelectors = DefaultableBoolean.False;
            this.ultraGridSettingsOTIProxy.DisplayLayout.Override.SelectTypeRow = SelectType.Single;
            this.ultraGridSettingsOTIProxy.DisplayLayout.ScrollBounds = ScrollBounds.ScrollToLastItem;
            this.ultraGridSettingsOTIProxy.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            this.ultraGridSettingsOTIProxy.DisplayLayout.TabNavigation = TabNavigation.NextControl;
            resources.ApplyResources(this.ultraGridSettingsOTIProxy, "ultraGridSettingsOTIProxy");
            this.ultraGridSettingsOTIProxy.Name = "ultraGridSettingsOTIProxy";
            // 
            // OtiProxySettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraGridSettingsOTIProxy);
            this.Name = "OtiProxySettingsControl";
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSourceSettingsOTIProxy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridSettingsOTIProxy)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
