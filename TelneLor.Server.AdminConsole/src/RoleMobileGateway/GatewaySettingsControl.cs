using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace TelneLor.Server.AdminConsole.RoleMobileGateway
{
    /// <summary>
    /// This class implements the Gateway Settings user control
    /// </summary>
    public partial class GatewaySettingsControl : UserControl
    {
        #region Streamline: Raising BeforeEditSettings event when editing a setting. Allows outside code to cancel the editting process.

        public event EventHandler<CancelEventArgs> BeforeEditSettings;

        private void OnBeforeEditSettings(CancelEventArgs args)
        {
            // Copying to a local keeps an unsubscribe between the null check and the call from
            // causing a null call. Same for the two raisers below.
            var handler = this.BeforeEditSettings;
            if (null != handler)
            {
                handler(this, args);
            }
        }

        #endregion

        #region Streamline: Raising BeforeRefreshSettings event when reloading list of settings. Allows outside code to cancel the refreshing process.

        public event EventHandler<CancelEventArgs> BeforeRefreshSettings;

        private void OnBeforeRefreshSettings(CancelEventArgs args)
        {
            var handler = this.BeforeRefreshSettings;
            if (null != handler)
            {
                handler(this, args);
            }
        }

        #endregion

        #region Streamline: Raising ToolbarIconsStateChanged event when certain UI logic impacts the way that main Toolbar buttons are enabled or not

        public event EventHandler ToolbarIconsStateChanged;

        private void OnToolbarIconsStateChanged()
        {
            var handler = this.ToolbarIconsStateChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion 
        #region Private Fields

        /// <summary>
        ///     The logger
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="GatewaySettingsControl" /> class.
        /// </summary>
        public GatewaySettingsControl()
        {
            InitializeComponent();
            AttachEvents();
            SetUpGrid();
        }
        #endregion

        #region Private Methods
        /// <summary>
        ///     The attach events
        /// </summary>
        private void AttachEvents()
        {
            // ClickCellButton fires for the buttons of the Edit column.
            ultraGridSettings.ClickCellButton += UltraGridSettings_ClickCell;
            ultraGridSettings.AfterSelectChange += UltraGridSettings_AfterSelectChange;
            ultraGridSettings.DoubleClickRow += UltraGridSettings_DoubleClickRow; 
            ultraGridSettings.KeyDown += UltraGridSettings_KeyDown;
        }
        #endregion

        #region Class Methods

        /// <summary>
        ///     The set up grid.
        /// </summary>
        private void SetUpGrid()
        {
            // These widths replace those set by the designer.
            ultraGridSettings.DisplayLayout.Bands[0].Columns[ColumnKeySettingsName].Width = 150;
            ultraGridSettings.DisplayLayout.Bands[0].Columns[ColumnKeySettingsValue].Width = 100;

            // remove dotted rectangle around entire grid when focused
            var noFocusRect = new Utils.NoFocusRect();
            ultraGridSettings.DrawFilter = noFocusRect; 

            // create a button in the Edit column
            ultraGridSettings.DisplayLayout.Bands[0].Columns[ColumnKey_Edit].Style =
                ColumnStyle.Button;
        }

        #endregion

        #region Streamline: Events names and handler methods for UI pieces

        private const string TabKeyUsers = "Key_Users";

        /// <summary>
        /// The key says Name, and the column holds setting.Name, used to look a setting up and to
        /// reselect rows.
        /// </summary>
        private const string ColumnKeySettingsID = "ColumnKey_Name";

        private const string ColumnKeySettingsName = "ColumnKey_Display Name";

        private const string ColumnKeySettingsValue = "ColumnKey_Value";
         
        private const string ColumnKey_Edit = "ColumnKey_Edit";

         
        /// <summary>
        ///     The ultra grid settings double click row.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void UltraGridSettings_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            EditSelectedSetting();
        }

        /// <summary>
        ///     The ultra grid settings click cell.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void UltraGridSettings_ClickCell(object sender, CellEventArgs e)
        {
            // streamline: select the current row so that it will be the one which settings dialog will edit
            ultraGridSettings.Rows[e.Cell.Row.Index].Selected = true;
            // EditSelectedSetting edits the first selected row, so the clicked row has to be
            // selected first.
            EditSelectedSetting();
        }

        /// <summary>
        ///     The ultra grid settings after select change.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The e.
        /// </param>
        private void UltraGridSettings_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // notify outside code that it needs to refresh toolbar icons state
            OnToolbarIconsStateChanged();
        }

        /// <summary>
        /// Return edits and F5 reloads. Other keys are left to the grid.
        /// </summary>
        private void UltraGridSettings_KeyDown(object sender, KeyEventArgs e)
        {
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

        #endregion
         
        /// <summary>
        /// Returns true when a dirty setting was saved, otherwise returns the flag it was given.
        /// E.g. (false, OK, dirty) gives true, and (false, Cancel) gives false.
        /// </summary>
        private static bool SaveSettings(bool needRefresh, string settingName, Setting setting, DialogResult result)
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
        ///     The get setting.
        /// </summary>
        /// <param name="predicate">
        ///     The predicate.
        /// </param>
        /// <returns>
        ///     The <see cref="IEnumerable{Setting}" />.
        /// </returns>
        private IEnumerable<Setting> GetSettings(Func<Setting, bool> predicate)
        {
            // Reads the full list on every call, then filters and sorts by Order.
            var settings = SettingList.GetSettingsList().Where(predicate).OrderBy(o => o.Order);
            return settings;
        }

        /// <summary>
        ///     The set internet proxy settings.
        /// </summary>
        /// <param name="internetProxySettings">
        ///     The internet proxy settings.
        /// </param>
        /// <param name="setting">
        ///     The setting.
        /// </param>
        /// <param name="settingValueType">
        ///     The setting value type.
        /// </param>
        /// <param name="displayValue">
        ///     The display value.
        /// </param>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        private string SetInternetProxySettings(
            List<Setting> internetProxySettings,
            Setting setting,
            ISettingValueType settingValueType,
            string displayValue)
        {
            if (setting.Name.Equals(CommonConstants.CentralServer_MrcForwardingType, StringComparison.InvariantCultureIgnoreCase))
            {
                // The listening port takes priority. When it exists, the TCP address and port are
                // not shown even if they are present.
                if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Shows the type followed by the port, e.g. "X [443]".
                    displayValue = settingValueType.GetDisplayValue()
                                   + " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)).Value
                                   + "]";
                }
                else if (internetProxySettings.Any(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Shows the type with the address and port, e.g. "X [host1, 8080]". The port
                    // is fetched with First, so TcpServerPort must be visible whenever
                    // TcpServerIpAddress is, or this throws.
                    displayValue = settingValueType.GetDisplayValue()
                                   + " [" + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)).Value
                                   + ", " + internetProxySettings.First(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)).Value
                                   + "]";
                }
            }

            return displayValue;
        }

        #region Public methods

        /// <summary>
        ///     Set the focus on the settings grid.
        /// </summary>
        public void SetGridFocus()
        {
            this.ultraGridSettings.Focus();
        }

        /// <summary>
        ///     The edit selected setting.
        /// </summary>
        public void EditSelectedSetting()
        {
            // streamline: begin execution conditional upon whether outside code signals us that this action is allowed 
            var cancelEventArgs = new CancelEventArgs();
            // All handlers share one args object, so the Cancel value left by the last handler
            // decides. A cancel stops the edit before the grid is read.
            OnBeforeEditSettings(cancelEventArgs);
            if (cancelEventArgs.Cancel)
            {
                return; // do not allow
            }

            var grid = this.ultraGridSettings;
            if (null == grid)
            {
                return;
            }

            // Save up all values of selected cells implies that 
            // at the end of the method new cell will be selected 
            // depending on what was selected before editting this one
            var selectedValues = grid.GetGridSelectedRowsValues(ColumnKeySettingsID);

            // streamline: we use the following flag to know whether we need to refresh the settings
            var needRefresh = false;

            try
            {
                // check required
                if (grid.Selected.Rows.Count < 1)
                {
                    _log.DebugFormat("There are no selected rows on [{0}]", grid.Name);
                    // Returning here skips the refresh block below, so nothing is reloaded when no
                    // row is selected.
                    return;
                }

                // The grid allows a single selected row, so index 0 is the only one.
                var row = grid.Selected.Rows[0];

                // The hidden column keyed "ColumnKey_Name" holds setting.Name, the third value
                // added on refresh. It disallows DBNull.
                var settingName = (string)row.GetCellValue(ColumnKeySettingsID);

                _log.InfoFormat("Editting setting [{0}].", settingName);

                var settingObj = Setting.GetSetting(settingName);

                // Only the forwarding type opens the proxy dialog. Every other setting goes
                // through the generic editor.
                if (!settingName.Equals(CommonConstants.CentralServer_MrcForwardingType))
                {
                    using (var settingForm = new EditSettingForm(settingObj, null))
                    {
                        var result = settingForm.ShowDialog();
                        if (result == DialogResult.OK)
                        {
                            // An OK with no changes neither saves nor refreshes.
                            if (settingObj.IsDirty)
                            {
                                settingObj.Save();
                                needRefresh = true;

                                _log.InfoFormat("Setting [{0}] saved with value [{1}].", settingName, settingObj.Value);
                            }
                        }
                    }
                }
                else
                {
                    using (var settingForm = new EditInternetProxySettingsForm(settingObj, false))
                    {
                        var result = settingForm.ShowDialog();
                        SaveSettings(needRefresh, settingName, settingObj, result);

                        // On this path the list is refreshed whenever the dialog closes without
                        // throwing, whatever button closed it.
                        needRefresh = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed edit still reloads the list and restores the selection.
                needRefresh = true;
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }

            if (needRefresh)
            {
                // This refresh raises BeforeRefreshSettings too and can be cancelled there. The
                // reselection and toolbar notice below run either way.
                RefreshTabSettings();

                // Reselect all cells initially selected
                grid.SelectGridRowsWithValues(ColumnKeySettingsID, selectedValues, TabKeyUsers);

                // streamline: notify outside code that it needs to refresh toolbar icons state
                OnToolbarIconsStateChanged();
            }
        }

        /// <summary>
        ///     The refresh tab settings.
        /// </summary>
        public void RefreshTabSettings()
        {
            _log.InfoFormat("Refreshing list of settings.");

            // streamline: begin execution conditional upon whether outside code signals us that this action is allowed 
            var cancelEventArgs = new CancelEventArgs();
            OnBeforeRefreshSettings(cancelEventArgs);
            if (cancelEventArgs.Cancel)
            {
                return; // do not allow
            }

            var ultraGrid = this.ultraGridSettings;
            // If the grid is missing or its data source is not an UltraDataSource, the refresh
            // does nothing beyond raising the event.
            var dataSource = ultraGrid?.DataSource as UltraDataSource;
            if (null == dataSource)
            {
                return;
            }

            // Rows are cleared before loading, so if loading throws, the grid stays empty or
            // partly filled.
            dataSource.Rows.Clear();

            try
            {
                
                    // Adding settings as rows into data source
                    var visibleSettings =
                        GetSettings(x => x.Visibility == Setting.VisibilityEnum.MobileGateway).ToList();
                    // This must run before the removals below, or the forwarding row would find
                    // none of its port or address values.
                    var internetProxySettings = visibleSettings.Where(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)
                                                                            || s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)
                                                                            || s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)).ToList();

                    // These three settings were captured above, so they are dropped as rows of
                    // their own and appear only inside the forwarding type's value. Remove gets
                    // null when a name is absent, which leaves the list unchanged.
                    visibleSettings.Remove(visibleSettings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_MrcListeningPort, StringComparison.InvariantCultureIgnoreCase)));
                    visibleSettings.Remove(visibleSettings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerPort, StringComparison.InvariantCultureIgnoreCase)));
                    visibleSettings.Remove(visibleSettings.FirstOrDefault(s => s.Name.Equals(CommonConstants.CentralServer_TcpServerIpAddress, StringComparison.InvariantCultureIgnoreCase)));

                    foreach (var setting in visibleSettings)
                    {
                        var settingValueType = SettingValueType.GetSettingValueTypeFrom(setting);
                        // An empty result from the call below means the row falls back to the
                        // plain display value of the setting.
                        var displayValue = string.Empty;

                        // here check if MRC forwarding settings and 
                        //  addd the forwarding settings details on new line
                        displayValue = this.SetInternetProxySettings(internetProxySettings, setting, settingValueType, displayValue);

                        // Adding new row to the following DataColumn headers:
                        dataSource.Rows.Add(settingValueType.GetDisplayDescription().Replace("<tab>", new string(' ', 8)),
                                            string.IsNullOrEmpty(displayValue) ? settingValueType.GetDisplayValue() : displayValue,
                                            setting.Name);
                    }
               
            }
            catch (Exception exception)
            {
                AppExceptionHandler.ShowThreadExceptionDialog(exception);
            }

            // During setup form threads, each rows is created and ready to be displayed 
            // But they are not yet at all displayed until the UI is not setup
            if (ultraGrid.Rows.Count > 0)
            {
                // This runs after the catch as well, so it scrolls to whatever rows loaded before
                // a failure.
                var row = ultraGrid.Rows[0];
                ultraGrid.ActiveRowScrollRegion.ScrollRowIntoView(row);
            }
        }

        public Infragistics.Win.UltraWinGrid.UltraGrid Grid { get { return this.ultraGridSettings;  } }
        #endregion
         
    }
}
