/*
 * Shows the central-server settings in a single-select grid and lets the user open an editor for
 * one setting at a time. RefreshTabSettings loads the settings marked for the central server,
 * ordered by Order, into the grid's data source. It folds the proxy address and port settings into
 * the display value of their forwarding-type row rather than listing them as rows.
 * EditSelectedSetting picks an editor form by setting name, saves on OK when the setting is dirty,
 * then reloads the grid and restores the selection. Subscribers can cancel an edit or a refresh
 * through the Before events, and are told when toolbar state may have changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public class CentralServerSettingsControl : UserControl
    {
        #region CONTANTS

        /// <summary>
        /// Passed as the last argument to SelectGridRowsWithValues when the selection is restored
        /// after an edit.
        /// </summary>
        private const string TabKeyUsers = "Key_Users";
        /// <summary>
        /// Key of the hidden column that holds each row's setting name; EditSelectedSetting reads
        /// it to find which setting to load.
        /// </summary>
        private const string ColumnKeySettingsID = "ColumnKey_Name";
        private const string ColumnKeySettingsName = "ColumnKey_Display Name";
        private const string ColumnKeySettingsValue = "ColumnKey_Value";
        /// <summary>
        /// Grid-only column with no matching data source column; SetUpGrid turns it into a button
        /// so clicking it raises ClickCellButton.
        /// </summary>
        private const string ColumnKey_Edit = "ColumnKey_Edit";

        #endregion

        /// <summary>
        /// Shared by all instances; logs edits, saves and refreshes.
        /// </summary>
        private static readonly Interfaces.ISWLogger _log = new Common.SWLogger();
        /// <summary>
        /// Backing delegate for ToolbarIconsStateChanged; read directly by
        /// OnToolbarIconsStateChanged.
        /// </summary>
        private EventHandler ToolbarIconsStateChangedUI;
        private EventHandler<CancelEventArgs> BeforeEditSettingsUI;
        private EventHandler<CancelEventArgs> BeforeRefreshSettingsUI;
        private IContainer components;
        private UltraDataSource ultraDataSourceSettingsCentralServer;
        private UltraGrid ultraGridSettingsCentralServer;

        #region EVENTS

        /// <summary>
        /// Raised when the state of the toolbar icons changes due to various actions.
        /// e.g. Selecting/Deselecting rows.
        /// </summary>
        public event EventHandler ToolbarIconsStateChanged
        {
            // Lock-free subscribe: builds a combined delegate from the current value and stores it
            // only if the field still holds that value, retrying when another thread changed it in
            // between.
            add
            {
                EventHandler eventHandler = ToolbarIconsStateChangedUI;
                EventHandler located2;
                do
                {
                    located2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(located2, value);
                    eventHandler = Interlocked.CompareExchange(ref ToolbarIconsStateChangedUI, value2, located2);
                }
                while (eventHandler != located2);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler that
            // was never added leaves the field unchanged.
            remove
            {
                EventHandler eventHandler = ToolbarIconsStateChangedUI;
                EventHandler located2;
                do
                {
                    located2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(located2, value);
                    eventHandler = Interlocked.CompareExchange(ref ToolbarIconsStateChangedUI, value2, located2);
                }
                while (eventHandler != located2);
            }
        }

        /// <summary>
        /// Raised before a user-initiated edit; a handler that sets Cancel stops the editor from
        /// opening.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeEditSettings
        {
            add
            {
                EventHandler<CancelEventArgs> eventHandler = BeforeEditSettingsUI;
                EventHandler<CancelEventArgs> located2;
                do
                {
                    located2 = eventHandler;
                    EventHandler<CancelEventArgs> value2 = (EventHandler<CancelEventArgs>)Delegate.Combine(located2, value);
                    eventHandler = Interlocked.CompareExchange(ref BeforeEditSettingsUI, value2, located2);
                }
                while (eventHandler != located2);
            }
            remove
            {
                EventHandler<CancelEventArgs> eventHandler = BeforeEditSettingsUI;
                EventHandler<CancelEventArgs> located2;
                do
                {
                    located2 = eventHandler;
                    EventHandler<CancelEventArgs> value2 = (EventHandler<CancelEventArgs>)Delegate.Remove(located2, value);
                    eventHandler = Interlocked.CompareExchange(ref BeforeEditSettingsUI, value2, located2);
                }
                while (eventHandler != located2);
            }
        }

        /// <summary>
        /// Raised at the start of every refresh; setting Cancel leaves the current rows untouched,
        /// because nothing is cleared before the check.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeforeRefreshSettings
        {
            add
            {
                EventHandler<CancelEventArgs> eventHandler = BeforeRefreshSettingsUI;
                EventHandler<CancelEventArgs> located2;
                do
                {
                    located2 = eventHandler;
                    EventHandler<CancelEventArgs> value2 = (EventHandler<CancelEventArgs>)Delegate.Combine(located2, value);
                    eventHandler = Interlocked.CompareExchange(ref BeforeRefreshSettingsUI, value2, located2);
                }
                while (eventHandler != located2);
            }
            remove
            {
                EventHandler<CancelEventArgs> eventHandler = BeforeRefreshSettingsUI;
                EventHandler<CancelEventArgs> located2;
                do
                {
                    located2 = eventHandler;
                    EventHandler<CancelEventArgs> value2 = (EventHandler<CancelEventArgs>)Delegate.Remove(located2, value);
                    eventHandler = Interlocked.CompareExchange(ref BeforeRefreshSettingsUI, value2, located2);
                }
                while (eventHandler != located2);
            }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first because it creates the grid and data source that
        /// AttachEvents and SetUpGrid use.
        /// </summary>
        public CentralServerSettingsControl()
        {
            InitializeComponent();

            AttachEvents();
            SetUpGrid();
        }

        #region METHODS

        private void AttachEvents()
        {
            ultraGridSettingsCentralServer.ClickCellButton += UltraGridSettingsCentralServer_ClickCell;
            ultraGridSettingsCentralServer.AfterSelectChange += UltraGridSettingsCentralServer_AfterSelectChange;
            ultraGridSettingsCentralServer.DoubleClickRow += UltraGridSettingsCentralServer_DoubleClickRow;
            ultraGridSettingsCentralServer.KeyDown += UltraGridSettingsCentralServer_KeyDown;
        }

        /// <summary>
        /// Overrides the designer widths of the name and value columns and sets a draw filter from
        /// Utils.NoFocusRect.
        /// </summary>
        private void SetUpGrid()
        {
            ultraGridSettingsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKeySettingsName].Width = 150;
            ultraGridSettingsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKeySettingsValue].Width = 100;

            Utils.NoFocusRect appearanceNoFocus = new Utils.NoFocusRect();
            ultraGridSettingsCentralServer.DrawFilter = appearanceNoFocus;
            // Button style is what makes the edit column raise ClickCellButton, handled by
            // UltraGridSettingsCentralServer_ClickCell.
            ultraGridSettingsCentralServer.DisplayLayout.Bands[0].Columns[ColumnKey_Edit].Style = ColumnStyle.Button;
        }

        /// <summary>
        /// Raises the event <see cref="BeforeEditSettings"/>.
        /// </summary>
        /// <param name="args">The event args that will be passed to the event subscribers.</param>
        private void OnBeforeEditSettings(CancelEventArgs args)
        {
            // Handlers run synchronously, so args.Cancel reflects their choice as soon as this
            // returns.
            if (BeforeEditSettingsUI != null)
            {
                BeforeEditSettingsUI(this, args);
            }
        }

        /// <summary>
        /// Raises the event <see cref="BeforeRefreshSettings"/>.
        /// </summary>
        /// <param name="args">The event args that will be passed to the event subscribers.</param>
        private void OnBeforeRefreshSettings(CancelEventArgs args)
        {
            if (BeforeRefreshSettingsUI != null)
            {
                BeforeRefreshSettingsUI(this, args);
            }
        }

        private void OnToolbarIconsStateChanged()
        {
            // No handlers means nothing is raised; EventArgs.Empty is passed because subscribers
            // receive no data.
            if (ToolbarIconsStateChangedUI != null)
            {
                ToolbarIconsStateChangedUI(this, EventArgs.Empty);
            }
        }

        private void UltraGridSettingsCentralServer_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter edits the selected row and F5 reloads the list; all other keys are ignored.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    EditSelectedSetting();
                    break;
                case Keys.F5:
                    RefreshTabSettings();
                    break;
            }
        }

        private void UltraGridSettingsCentralServer_AfterSelectChange(object sender,
            AfterSelectChangeEventArgs e)
        {
            // Any selection change may alter which toolbar actions apply, so subscribers are told
            // to recheck.
            OnToolbarIconsStateChanged();
        }

        private void UltraGridSettingsCentralServer_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            EditSelectedSetting();
        }

        private void UltraGridSettingsCentralServer_ClickCell(object sender, CellEventArgs e)
        {
            // The button click does not itself select the row, so it is selected first;
            // EditSelectedSetting reads Selected.Rows[0], and the grid allows only one selected
            // row.
            ultraGridSettingsCentralServer.Rows[e.Cell.Row.Index].Selected = true;
            EditSelectedSetting();
        }

        /// <summary>
        /// Returns needRefresh unchanged unless the dialog returned OK and the setting is dirty, in
        /// which case it saves and returns true. Example: needRefresh false with Cancel gives
        /// false; false with OK and a dirty setting saves and gives true.
        /// </summary>
        private static bool SaveSettings(bool needRefresh, string settingName, Setting setting,
            DialogResult result)
        {
            if (result == DialogResult.OK)
            {
                if (setting.IsDirty)
                {
                    setting.Save();
                    needRefresh = true;
                    _log.InfoFormat("Setting [{0}] saved with value [{1}].", settingName, setting.Value);
                }
            }
            return needRefresh;
        }

        /// <summary>
        /// You can pass in a predicate to narrow down the size or filter a set of certain settings.
        /// For example if you only want to refresh the list of settings you can pass in a predicate with a lambda expression
        /// that has a filter on Visibilty and Hidden. 
        /// </summary>
        private IEnumerable<Setting> GetSettings(Func<Setting, bool> predicate)
        {
            // Filters, then sorts ascending by Order; the query is deferred, so it runs when the
            // caller enumerates it, as RefreshTabSettings does with ToList.
            var settings = SettingList.GetSettingsList().Where(predicate)
                .OrderBy(o => o.Order);
            return settings;
        }

        /// <summary>
        /// Builds the grid text for the two forwarding-type settings from the proxy settings that
        /// RefreshTabSettings split off. Any other setting gets displayValue back unchanged, which
        /// is empty from the caller, so the caller falls back to the plain display value.
        /// </summary>
        private string SetInternetProxySettings(List<Setting> internetProxySettings, Setting setting,
            ISettingValueType settingValueType, string displayValue)
        {

            if (setting.Name.Equals(CommonConstants.CentralServer_MrcForwardingType, StringComparison.InvariantCultureIgnoreCase))
            {
                // MRC listening port takes precedence. Example: a display value "X" with port 5000
                // gives "X [5000]"; only when that port is absent is the TCP address and port pair
                // used, giving "X [host, port]".
                if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)))
                {
                    displayValue = settingValueType.GetDisplayValue() + " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)).Value + "]";
                }
                else if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // The TCP branch reads TcpServerPort with First, so that setting must be
                    // present whenever TcpServerIpAddress is, or First throws
                    // InvalidOperationException.
                    displayValue = settingValueType.GetDisplayValue() + " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)).Value +
                        ", " +
                        internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)).Value + "]";
                }
            }

            if (setting.Name.Equals(CommonConstants.CentralServer_UnattendedAgentForwardingType, StringComparison.InvariantCultureIgnoreCase))
            {
                // Replaces displayValue entirely; an empty result makes the caller show the plain
                // display value.
                displayValue = updateDisplayValueForRemoteAgentSettings(internetProxySettings, setting,
                    settingValueType);
            }

            return displayValue;
        }

        /// <summary>
        /// Returns an empty string when neither the agent listening port nor the agent listening
        /// address is present.
        /// </summary>
        private static string updateDisplayValueForRemoteAgentSettings(List<Setting> internetProxySettings, Setting setting,
            ISettingValueType settingValueType)
        {
            string displayValue = string.Empty;

            if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort, StringComparison.InvariantCultureIgnoreCase)))
            {
                displayValue = settingValueType.GetDisplayValue();
                // When the setting's value is "1", only the display value is shown and the port is
                // left off.
                if (setting.Value != "1")
                {
                    displayValue += " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort, StringComparison.InvariantCultureIgnoreCase)).Value +
                     "]";
                }
            }
            else if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress, StringComparison.InvariantCultureIgnoreCase)))
            {
                // Reached only when the agent listening port is missing, so the address is shown
                // alone.
                displayValue = settingValueType.GetDisplayValue() + " [" +
                    internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress, StringComparison.InvariantCultureIgnoreCase)).Value + "]";
            }
            return displayValue;
        }

        /// <summary>
        /// This is the method for editing a setting. 
        /// If no setting name is passed in, then the current selected row's value is used to edit.
        /// </summary>
        /// <param name="settingNameToEdit">Optional parameter. Passing that in will cause it to use that as opposed
        /// to checking against the selected row's value.</param>
        public void EditSelectedSetting(string settingNameToEdit = null)
        {
            // The Before event is raised only for calls without a name, so programmatic edits by
            // name cannot be cancelled by subscribers.
            if (settingNameToEdit == null)
            {
                var args = new CancelEventArgs();

                OnBeforeEditSettings(args);

                if (args.Cancel)
                {
                    return;
                }
            }

            var ultraGridSettings = ultraGridSettingsCentralServer;
            if (ultraGridSettings == null)
            {
                return;
            }

            // Captured before editing so the same rows can be reselected after the grid is
            // rebuilt.
            var selectedValues = ultraGridSettings.GetGridSelectedRowsValues(ColumnKeySettingsID);
            //This is to keep an internal state of whether or not it needs to update the UI.
            bool needRefresh = false;

            try
            {
                // With no selection and no name there is nothing to edit; returning here also
                // skips the refresh.
                if (ultraGridSettings.Selected.Rows.Count < 1 && settingNameToEdit == null)
                {
                    _log.DebugFormat("There are no selected rows on [{0}]", ultraGridSettings.Name);
                    return;
                }

                var settingName = settingNameToEdit ??
                                  (string)ultraGridSettings.Selected.Rows[0].GetCellValue(ColumnKeySettingsID);

                _log.InfoFormat("Editting setting [{0}].", settingName);
                // The setting is loaded fresh by name, so the editor works on stored data and not
                // on the grid's display text.
                var setting = Setting.GetSetting(settingName);

                // These name checks use ordinal, case-sensitive Equals, unlike the
                // case-insensitive comparisons used for display values.
                if (settingName.Equals(CommonConstants.CentralServer_MrcForwardingType))
                {
                    // The second constructor argument is false here and true for the
                    // unattended-agent branch; it is the only difference between the two branches.
                    using (var internetProxySettings = new EditInternetProxySettingsForm(setting, false))
                    {
                        //This will have our form set values through its constructor.
                        var result = internetProxySettings.ShowDialog();
                        SaveSettings(needRefresh, settingName, setting, result);
                        // In the three dedicated-form branches the grid is reloaded whatever the
                        // dialog returned, because needRefresh is set after SaveSettings
                        // regardless of its result.
                        needRefresh = true;
                    }
                }
                else if (settingName.Equals(CommonConstants.CentralServer_UnattendedAgentForwardingType))
                {
                    using (var internetProxySettings = new EditInternetProxySettingsForm(setting, true))
                    {
                        //This will have our form set values through its constructor.
                        var result = internetProxySettings.ShowDialog();
                        SaveSettings(needRefresh, settingName, setting, result);
                        needRefresh = true;
                    }
                }
                else if (settingName.Equals(CommonConstants.CentralServer_RemoteAgentAutoApproval))
                {
                    using (var remoteAgentAutoApproveSettings = new RemoteAgentAutoApproveSettingsForm(setting))
                    {
                        //This will have our form set values through its constructor.
                        var result = remoteAgentAutoApproveSettings.ShowDialog();
                        SaveSettings(needRefresh, settingName, setting, result);
                        needRefresh = true;
                    }
                }
                else
                {
                    using (var settingForm = new EditSettingForm(setting, null))
                    {
                        //This will have our form set values through its constructor.
                        var result = settingForm.ShowDialog();
                        // Only the generic editor path uses SaveSettings' result, so cancelling
                        // here leaves the grid as it is.
                        needRefresh = SaveSettings(needRefresh, settingName, setting, result);
                    }
                }
            }
            catch (Exception ex)
            {
                // Forces a reload after any failure so the grid again shows what is stored.
                needRefresh = true;
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }

            if (needRefresh)
            {
                // Rebuilding clears all rows, so the selection captured before editing is applied
                // again and the toolbar is told to recheck.
                RefreshTabSettings();
                ultraGridSettings.SelectGridRowsWithValues(ColumnKeySettingsID, selectedValues,
                    TabKeyUsers);
                OnToolbarIconsStateChanged();
            }
        }

        public void RefreshTabSettings()
        {
            _log.InfoFormat("Refreshing list of settings.");

            var args = new CancelEventArgs();
            // The cancel check runs before Rows.Clear, so a cancelled refresh keeps the existing
            // rows.
            OnBeforeRefreshSettings(args);

            if (args.Cancel)
            {
                return;
            }

            var ultraGridSettings = ultraGridSettingsCentralServer;
            if (ultraGridSettings == null)
            {
                return;
            }

            // The grid is bound to ultraDataSourceSettingsCentralServer in InitializeComponent;
            // any other kind of source makes the refresh a no-op.
            var ultraDataSource = ultraGridSettings.DataSource as UltraDataSource;

            if (ultraDataSource == null)
            {
                return;
            }

            // Cleared outside the try, so an exception while loading leaves the grid empty or only
            // partly filled.
            ultraDataSource.Rows.Clear();

            try
            {
                //Perform the filtering and build the list to add.
                var settings =
                    GetSettings(x => x.Visibility == Setting.VisibilityEnum.CentralServer).ToList();

                // Collected before the removals below so their values can still be shown inside
                // the forwarding-type rows.
                var internetProxySettings = getProxySettings(settings);

                // When a name is absent, FirstOrDefault returns null and List.Remove(null) simply
                // returns false, so missing proxy settings are tolerated.
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress, StringComparison.InvariantCultureIgnoreCase)));
                settings.Remove(settings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort, StringComparison.InvariantCultureIgnoreCase)));

                foreach (var setting in settings)
                {
                    //Converted from our value to a setting value type for it to display properly.
                    var valueType = SettingValueType.GetSettingValueTypeFrom(setting);

                    var displayValue = string.Empty;

                    // Starts from an empty string; a non-empty result means the setting is one of
                    // the forwarding types with proxy values to show.
                    displayValue = SetInternetProxySettings(internetProxySettings, setting, valueType, displayValue);

                    //Indents the display name for those display items that need it.
                    var column = new[]
                        {valueType.GetDisplayDescription().Replace("<tab>", new string(' ', 8)),
                         string.IsNullOrEmpty(displayValue) ? valueType.GetDisplayValue() : displayValue,
                         setting.Name};//This is a hidden column that we use as an id.

                    // The array order must match the data source columns added in
                    // InitializeComponent: display name, value, then the hidden setting name.
                    ultraDataSource.Rows.Add(column);
                }
            }
            catch (Exception ex)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }

            // After a reload the first row is scrolled into view; an empty grid is left alone.
            if (ultraGridSettings.Rows.Count > 0)
            {
                var firstRow = ultraGridSettings.Rows[0];
                ultraGridSettings.ActiveRowScrollRegion.ScrollRowIntoView(firstRow);
            }
        }

        /// <summary>
        /// Picks out the five proxy address and port settings by case-insensitive name; these are
        /// the same names that RefreshTabSettings removes as rows.
        /// </summary>
        private static List<Setting> getProxySettings(List<Setting> settings)
        {
            List<Setting> settingsReturned =
                settings.Where(
                    s =>
                        s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort,
                            StringComparison.InvariantCultureIgnoreCase)
                        || s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress,
                            StringComparison.InvariantCultureIgnoreCase)
                        || s.Name.Equals(CommonConstants.CentralServer_TcpServerPort,
                            StringComparison.InvariantCultureIgnoreCase)
                        || s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningIpAddress,
                            StringComparison.InvariantCultureIgnoreCase)
                        || s.Name.Equals(CommonConstants.CentralServer_UnattendedAgentListeningPort,
                            StringComparison.InvariantCultureIgnoreCase)).ToList();
            return settingsReturned;
        }

        public void SetGridFocus()
        {
            // Exposed so a host can move keyboard focus to the grid, where KeyDown handles Enter
            // and F5.
            ultraGridSettingsCentralServer.Focus();
        }

        #endregion

        #region PROPERTIES

        public UltraGrid Grid
        {
            // Gives callers direct access to the grid, for example to read its selection when
            // setting toolbar state.
            get { return ultraGridSettingsCentralServer; }
        }

        #endregion

        #region Require

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the data source; the grid is in Controls and is disposed by
            // base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var ultraDataColumn1 = new UltraDataColumn(ColumnKeySettingsName);
            var ultraDataColumn2 = new UltraDataColumn(ColumnKeySettingsValue);
            var ultraDataColumn3 = new UltraDataColumn(ColumnKeySettingsID);
            var ultraGridBand1 = new UltraGridBand("Band 0", -1);
            var ultraGridColumn1 = new UltraGridColumn(ColumnKeySettingsName);
            var resources =
                new ComponentResourceManager(typeof(CentralServerSettingsControl));
            var ultraGridColumn2 = new UltraGridColumn(ColumnKeySettingsValue);
            var ultraGridColumn3 = new UltraGridColumn(ColumnKeySettingsID);
            var ultraGridColumn4 = new UltraGridColumn(ColumnKey_Edit, 0);
            var appearance2 = new Infragistics.Win.Appearance();
            ultraDataSourceSettingsCentralServer = new UltraDataSource(components);
            ultraGridSettingsCentralServer = new UltraGrid();
            ((ISupportInitialize)(ultraDataSourceSettingsCentralServer)).BeginInit();
            ((ISupportInitialize)(ultraGridSettingsCentralServer)).BeginInit();
            SuspendLayout();
            // 
            // ultraDataSourceSettingsCentralServer
            // 
            ultraDataColumn3.AllowDBNull = Infragistics.Win.DefaultableBoolean.False;
            ultraDataSourceSettingsCentralServer.Band.Columns.AddRange(new object[] {
            ultraDataColumn1,
            ultraDataColumn2,
            ultraDataColumn3});
            // 
            // ultraGridSettingsCentralServer
            // 
            ultraGridSettingsCentralServer.DataSource = ultraDataSourceSettingsCentralServer;
            ultraGridSettingsCentralServer.DisplayLayout.AutoFitStyle = AutoFitStyle.ResizeAllColumns;
            resources.ApplyResources(ultraGridColumn1.Header, "ultraGridColumn5.Header");
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Width = 284;
            ultraGridColumn1.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn2.Header, "ultraGridColumn6.Header");
            ultraGridColumn2.Header.VisiblePosition = 1;
            ultraGridColumn2.Width = 401;
            ultraGridColumn2.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn3.Header, "ultraGridColumn7.Header");
            ultraGridColumn3.Header.VisiblePosition = 2;
            ultraGridColumn3.Hidden = true;
            ultraGridColumn3.Width = 280;
            ultraGridColumn3.ForceApplyResources = "Header";
            ultraGridColumn4.ButtonDisplayStyle = ButtonDisplayStyle.Always;
            appearance2.Image = ((object)(resources.GetObject("appearance2.Image")));
            ultraGridColumn4.CellButtonAppearance = appearance2;
            resources.ApplyResources(ultraGridColumn4.Header, "ultraGridColumn8.Header");
            ultraGridColumn4.Header.VisiblePosition = 3;
            ultraGridColumn4.MinWidth = 16;
            ultraGridColumn4.Width = 18;
            ultraGridColumn4.ForceApplyResources = "Header";
            ultraGridBand1.Columns.Add(ultraGridColumn1);
            ultraGridBand1.Columns.Add(ultraGridColumn2);
            ultraGridBand1.Columns.Add(ultraGridColumn3);
            ultraGridBand1.Columns.Add(ultraGridColumn4);
            ultraGridSettingsCentralServer.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            ultraGridSettingsCentralServer.DisplayLayout.MaxRowScrollRegions = 1;
            ultraGridSettingsCentralServer.DisplayLayout.Override.AllowAddNew = AllowAddNew.Yes;
            ultraGridSettingsCentralServer.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ultraGridSettingsCentralServer.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.False;
            ultraGridSettingsCentralServer.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            ultraGridSettingsCentralServer.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            ultraGridSettingsCentralServer.DisplayLayout.Override.SelectTypeRow = SelectType.Single;
            ultraGridSettingsCentralServer.DisplayLayout.ScrollBounds = ScrollBounds.ScrollToLastItem;
            ultraGridSettingsCentralServer.DisplayLayout.ScrollStyle = ScrollStyle.Immediate;
            ultraGridSettingsCentralServer.DisplayLayout.TabNavigation = TabNavigation.NextControl;
            resources.ApplyResources(ultraGridSettingsCentralServer, "ultraGridSettingsCentralServer");
            ultraGridSettingsCentralServer.Name = "ultraGridSettingsCentralServer";
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(ultraGridSettingsCentralServer);
            Name = "CentralServerSettingsControl";
            ((ISupportInitialize)(ultraDataSourceSettingsCentralServer)).EndInit();
            ((ISupportInitialize)(ultraGridSettingsCentralServer)).EndInit();
            ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
