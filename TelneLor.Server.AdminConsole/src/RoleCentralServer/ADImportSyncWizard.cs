/*
 * Runs a Windows Forms wizard that reads groups from an LDAP directory and lets the operator check
 * groups and pick a licence type for each. It then either imports their users once or saves a
 * synchronization source with its groups and schedule. Each page is a Stage of Load, Back and Next
 * delegates; the Next and Back buttons call the delegates of stages[currentStage], and most of
 * those step currentStage by one and call the new page's Load. The constructor drops the
 * import-choice page for every strategy except ImportOrSyncNew, and for SyncEdit loads the stored
 * source and its groups before the form opens. groupWrapCollection is shared by the group page
 * that fills it, the search box that filters it, and the licence page and save steps that read it,
 * while CustomLdapConnection carries the server settings between pages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.BusinessObjects.Observables;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using TelneLor.Server.LDAP;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public class ADImportSyncWizard : Form
    {
        /// <summary>
        /// Standard LDAP port. It fills an empty port box on the server page, goes into a new
        /// SyncSource, and replaces the port when SSL is unchecked.
        /// </summary>
        private const ushort DefaultPort = 389;
        /// <summary>
        /// Standard LDAPS port, written into the port box when the SSL box is checked.
        /// </summary>
        private const ushort DefaultSecurePort = 636;
        /// <summary>
        /// Passed to a new SyncSource and written as SyncSource.TimeOut on every save, so the
        /// wizard never offers a different value.
        /// </summary>
        private const int DefaultLdapTimeout = 20;
        /// <summary>
        /// Marker value, never a real credential. It fills the password box and
        /// CustomLdapConnection.Password so the code can tell "nothing typed" apart from a typed
        /// password, including an empty one.
        /// </summary>
        private const string FakeEmptyPass = "_7h4LxA*G";
        /// <summary>
        /// Upper bound checked in LicenseStageValidation.
        /// </summary>
        private const int ConnectionNameLength = 200;
        /// <summary>
        /// Hours; matches the period editor's maximum of 24.
        /// </summary>
        private const int DefaultSyncPeriod = 24;

        /// <summary>
        /// Values compared with ultraOptionSetLocation.CheckedIndex. The byte constants widen to
        /// int in those comparisons, and -1 (nothing picked) matches neither.
        /// </summary>
        private const byte LocalDomainOption = 0;
        private const byte CustomDomainOption = 1;
        /// <summary>
        /// OneTimeImportOption is compared with ultraOptionSetImport.CheckedIndex; each of the two
        /// import-page option sets holds a single item, so a checked set reads 0.
        /// </summary>
        private const byte OneTimeImportOption = 0;
        private const byte SynchronizedImportOption = 1;

        /// <summary>
        /// Static, so every wizard instance and the nested GroupWrap class log through the same
        /// logger; GroupWrap uses it when a GUID string does not parse.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Grid column keys derived from GroupWrap property names, so renaming IsChecked or Name
        /// moves the keys with it. selectionColumnKey identifies the check box column in the
        /// layout, cell-activation and header-sync code.
        /// </summary>
        private readonly string selectionColumnKey;
        private readonly string nameColumnKey;

        /// <summary>
        /// Holds the custom server settings. LoadSyncSource fills it from a stored source and
        /// GroupStageLoad from the server page boxes. Its Password stays at FakeEmptyPass until the
        /// operator types one.
        /// </summary>
        public LdapConnectionInfo CustomLdapConnection { get; private set; }
        /// <summary>
        /// Nothing in the wizard assigns its fields, so for the local option requests and saves get
        /// this default LdapConnectionInfo, whose empty host marks the local domain.
        /// </summary>
        public LdapConnectionInfo LocalLdapConnection { get; private set; }
        /// <summary>
        /// Null for one-time import. SyncAdd gets it from CreateNewSyncSource and SyncEdit from
        /// LoadSyncSource; the licence page and the save steps read it only for the sync
        /// strategies.
        /// </summary>
        public SyncSource SyncSource { get; private set; }
        /// <summary>
        /// Read by nearly every page decision. Besides the constructor, the import-page option
        /// handlers switch it between Import and SyncAdd.
        /// </summary>
        public WizardStrategy Strategy { get; set; }
        public IEnumerable<IDirectoryGroup> SelectedGroups { get; private set; }

        /// <summary>
        /// Stays 0 for the sync strategies and for an import whose result state is not OK.
        /// </summary>
        public int ImportedUsers { get; private set; }

        /// <summary>
        /// Index into stages. buttonSelect_Click and buttonBack_Click dispatch through it, and
        /// ServerStageLoad compares it with 0 to decide whether Back is enabled.
        /// </summary>
        private int currentStage;
        /// <summary>
        /// Pages in order: import choice, server, groups, licence. The constructor removes the
        /// first entry unless the strategy is ImportOrSyncNew, leaving three pages.
        /// </summary>
        private List<Stage> stages;

        /// <summary>
        /// Refreshed on each licence page load and checked for 0 by LicenseStageValidateLicense
        /// before an import.
        /// </summary>
        private int availableDrsLicenseCount;
        private int availableMrcLicenseCount;

        private bool suppressSort;
        /// <summary>
        /// Every fetched group as a GroupWrap row. Null before the first fetch and after a failed
        /// one. The grids are bound to lists of these same objects, so checks and licence picks
        /// made in either grid land here.
        /// </summary>
        private ICollection<GroupWrap> groupWrapCollection;
        /// <summary>
        /// Sync groups stored for the source being edited; null unless LoadSyncSource ran. They
        /// pre-check rows on the first fetch and let the three save passes tell new, kept and
        /// dropped groups apart.
        /// </summary>
        private IEnumerable<SyncGroup> previousSelectedSyncSources;

        /// <summary>
        /// Opens with the Import strategy and no source id, so the choice page is dropped and the
        /// wizard starts on the server page.
        /// </summary>
        public ADImportSyncWizard()
            : this(WizardStrategy.Import, null)
        {
        }

        /// <summary>
        /// syncSourceID is read only for SyncEdit. The first page is shown from the form's Load
        /// event, not from here, so the constructor only prepares state.
        /// </summary>
        public ADImportSyncWizard(WizardStrategy strategy, Guid? syncSourceID = null)
        {
            // Computed before InitializeComponent so the keys exist whenever the group grid's
            // layout and cell handlers run.
            selectionColumnKey = Utils.GetPropertyStringName<GroupWrap>(o => o.IsChecked);
            nameColumnKey = Utils.GetPropertyStringName<GroupWrap>(o => o.Name);

            // Must run before the switch below touches ultraLabelStateImport and before
            // SetAutoRaidioSwitchOnLicensePage subscribes to the schedule controls.
            InitializeComponent();

            // SyncAdd is the starting value because the designer pre-checks the synchronized
            // option on the import page. It is kept only for ImportOrSyncNew, where that page is
            // shown.
            Strategy = WizardStrategy.SyncAdd;
            LocalLdapConnection = new LdapConnectionInfo();
            CustomLdapConnection = new LdapConnectionInfo() { Password = FakeEmptyPass };

            // The full four-page list has to exist before the switch removes its first entry.
            InitStages();

            if (strategy != WizardStrategy.ImportOrSyncNew)
            {
                Strategy = strategy;
            }
            _log.InfoFormat("Opened wizard with [{0}] strategy", Strategy);

            // Every case except ImportOrSyncNew drops the import page, so index 0 becomes the
            // server page. Each case then jumps to ImportOrSyncNew to start at stage 0 and hook
            // Load.
            switch (strategy)
            {
                case WizardStrategy.Import:
                    // Import does not create a SyncSource; only the sync strategies read it.
                    stages.RemoveAt(0);
                    goto case WizardStrategy.ImportOrSyncNew;
                // The source is created here because the import page, whose Next would otherwise
                // create it, is not shown. The step label for that page is hidden as well.
                case WizardStrategy.SyncAdd:
                    stages.RemoveAt(0);
                    ultraLabelStateImport.Visible = false;
                    CreateNewSyncSource();
                    goto case WizardStrategy.ImportOrSyncNew;
                case WizardStrategy.SyncEdit:
                    stages.RemoveAt(0);
                    // Editing needs an existing source id; without one the constructor throws
                    // before anything loads.
                    if (syncSourceID == null)
                    {
                        throw new ArgumentNullException("syncSourceID");
                    }
                    ultraLabelStateImport.Visible = false;
                    // Any error while loading is logged and rethrown inside LoadSyncSource, so the
                    // caller gets the exception instead of a form.
                    LoadSyncSource(syncSourceID.Value);
                    goto case WizardStrategy.ImportOrSyncNew;
                case WizardStrategy.ImportOrSyncNew:
                    currentStage = 0;
                    Load += SelectADGroupWizard_Load;
                    SetAutoRaidioSwitchOnLicensePage();
                    break;
                // A value outside the four strategies throws before the form is shown.
                default:
                    throw new ArgumentOutOfRangeException("strategy");
            }
        }

        /// <summary>
        /// Touching a weekday box or the time editor selects the daily option, and typing in the
        /// period box selects the relative option. The operator does not have to pick the radio
        /// first.
        /// </summary>
        private void SetAutoRaidioSwitchOnLicensePage()
        {
            // One handler shared by seven day boxes and the time editor. It only selects the daily
            // option; ultraOptionSetEveryDay_ValueChanged then clears the other two options and
            // updates the enabled controls.
            EventHandler handler = (a, b) => { ultraOptionSetEveryDay.CheckedIndex = 0; };

            ultraCheckEditorMo.CheckedChanged += handler;
            ultraCheckEditorTu.CheckedChanged += handler;
            ultraCheckEditorWe.CheckedChanged += handler;
            ultraCheckEditorTh.CheckedChanged += handler;
            ultraCheckEditorFr.CheckedChanged += handler;
            ultraCheckEditorSa.CheckedChanged += handler;
            ultraCheckEditorSu.CheckedChanged += handler;
            ultraDateTimeEditorRelative.ValueChanged += handler;
            // The period box has its own handler, which selects the relative option in the same
            // way.
            ultraNumericRelative.TextChanged += (a, b) => { ultraOptionSetRelative.CheckedIndex = 0; };
        }

        /// <summary>
        /// Any CheckedIndex other than the custom option returns the local connection, including -1
        /// before the server page has set a location.
        /// </summary>
        private LdapConnectionInfo GetLdapConnectionInfo()
        {
            // The option indices follow the item order in the location option set: 0 = local, 1 =
            // custom.
            if (ultraOptionSetLocation.CheckedIndex == CustomDomainOption)
            {
                return CustomLdapConnection;
            }

            return LocalLdapConnection;
        }

        /// <summary>
        /// Creates the source only once. Going back to the import page and forward again keeps the
        /// same object.
        /// </summary>
        private void CreateNewSyncSource()
        {
            _log.Debug("Create new Sync Source");

            if (SyncSource == null)
            {
                // Starts with empty strings, DefaultPort, no secure layer, DefaultLdapTimeout, the
                // current time, the NotSynchronize schedule with no days, 0 and DefaultSyncPeriod.
                // A new source therefore opens on the licence page with the no-sync option
                // selected.
                SyncSource = SyncSource.NewSyncSource(string.Empty,
                                                      string.Empty,
                                                      DefaultPort,
                                                      SyncSource.SecureLayerType.None,
                                                      string.Empty,
                                                      string.Empty,
                                                      DefaultLdapTimeout,
                                                      string.Empty,
                                                      DateTime.Now,
                                                      SyncSource.SyncScheduleType.NotSynchronize,
                                                      SyncSource.SyncDaysOfWeekType.None,
                                                      0,
                                                      DefaultSyncPeriod,
                                                      SyncSource.SourceActions.None);
            }
        }

        /// <summary>
        /// Each Stage pairs a page's Load with its Back and Next handlers. List order is page
        /// order, because the handlers reach their neighbours by moving currentStage by one.
        /// </summary>
        private void InitStages()
        {
            stages = new List<Stage>
                         {
                             new Stage {Load = ImportStageLoad, BackButton = ImportStageBack, NextButton = ImportStageNext},
                             new Stage {Load = ServerStageLoad, BackButton = ServerStageBack, NextButton = ServerStageNext},
                             new Stage {Load = GroupStageLoad, BackButton = GroupStageBack, NextButton = GroupStageNext},
                             new Stage {Load = LicenseStageLoad, BackButton = LicenceStageBack, NextButton = LicenceStageNext},
                         };
        }

        /// <summary>
        /// Copies the stored server settings into CustomLdapConnection. The password is not copied,
        /// so the connection keeps the FakeEmptyPass marker. Errors are logged and rethrown to the
        /// constructor's caller.
        /// </summary>
        private void LoadSyncSource(Guid syncSourceID)
        {
            try
            {
                SyncSource = SyncSource.GetSourceByID(syncSourceID);

                // The server page has no box for BaseDN, so the stored value travels in
                // CustomLdapConnection and SaveSyncSource writes it back unchanged for a custom
                // server.
                CustomLdapConnection.BaseDN = SyncSource.BaseDN;
                CustomLdapConnection.Host = SyncSource.Hostname;
                // An unknown stored security value throws here; the catch below logs it and
                // rethrows.
                CustomLdapConnection.LayerSecurity = BOSecurityToLDAPSecurity(SyncSource.SecureLayer);
                CustomLdapConnection.Port = (ushort)SyncSource.Port;
                CustomLdapConnection.Username = SyncSource.UserName;
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Exception occured durring getting SyncSource with ID: '{0}'", syncSourceID), ex);
                throw;
            }

            try
            {
                // Kept in its own try so the log names which of the two reads failed.
                previousSelectedSyncSources = SyncGroupList.GetSyncGroupsBySourceId(SyncSource.ID);
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Exception occured durring getting SyncGroupsBySourceId with syncSourceID: '{0}'", syncSourceID), ex);
                throw;
            }
        }

        #region Import Stage

        /// <summary>
        /// The import page is only in the list for ImportOrSyncNew, where it is always stage 0, so
        /// Back is always off here.
        /// </summary>
        private void ImportStageLoad()
        {
            buttonBack.Enabled = false;
            // The server and group pages use the same Next caption; only the licence page changes
            // it, to a caption chosen by Strategy.
            buttonSelect.Text = Properties.Resources.DWGUICODE_OK0_74;

            ultraLabelStateServer.Appearance.FontData.Bold = DefaultableBoolean.False;
            ultraLabelStateGroups.Appearance.FontData.Bold = DefaultableBoolean.False;
            ultraLabelStateImport.Appearance.FontData.Bold = DefaultableBoolean.True;
            ultraLabelStateLicence.Appearance.FontData.Bold = DefaultableBoolean.False;

            // Every page Load sets all four panels, so exactly one page is visible at a time.
            panelServer.Visible = false;
            panelGroup.Visible = false;
            panelImport.Visible = true;
            panelLicense.Visible = false;
        }

        private void ImportStageNext()
        {
            // Only a sync choice needs a SyncSource. With one-time import it stays null.
            if (Strategy == WizardStrategy.SyncAdd)
            {
                CreateNewSyncSource();
            }

            // Moves to the server page at index 1, where ServerStageLoad enables Back.
            currentStage++;
            stages[currentStage].Load();
        }

        /// <summary>
        /// Back is disabled on this page, so the handler has nothing to do.
        /// </summary>
        private void ImportStageBack()
        {
        }

        #endregion Import Stage

        #region Server Stage

        private void ServerStageLoad()
        {
            // Only an empty box gets 389, so a port typed earlier survives a return to this page.
            if (string.IsNullOrWhiteSpace(textBoxPort.Text))
            {
                textBoxPort.Text = DefaultPort.ToString();
            }

            // The back button is off when the server page is the first stage, which is every
            // strategy except ImportOrSyncNew.
            if (currentStage == 0)
            {
                buttonBack.Enabled = false;
            }
            else
            {
                buttonBack.Enabled = true;
            }

            buttonSelect.Text = Properties.Resources.DWGUICODE_OK0_74;

            ultraLabelStateServer.Appearance.FontData.Bold = DefaultableBoolean.True;
            ultraLabelStateGroups.Appearance.FontData.Bold = DefaultableBoolean.False;
            ultraLabelStateImport.Appearance.FontData.Bold = DefaultableBoolean.False;
            ultraLabelStateLicence.Appearance.FontData.Bold = DefaultableBoolean.False;

            panelServer.Visible = true;
            panelGroup.Visible = false;
            panelImport.Visible = false;
            panelLicense.Visible = false;

            if (Strategy == WizardStrategy.SyncEdit)
            {
                // SyncSource.Name changes only in SaveSyncSource, so this page and the licence
                // page both show the stored name until the source is saved.
                textBoxConnectionName.Text = SyncSource.Name;
                // Restores the stored settings only on the first visit, while no location is
                // picked yet. Later visits keep what the operator changed. An empty stored host
                // name means the local domain, matching what SaveSyncSource writes for the local
                // option.
                if (ultraOptionSetLocation.CheckedIndex == -1)
                {
                    if (string.IsNullOrEmpty(SyncSource.Hostname))
                    {
                        ultraOptionSetLocation.CheckedIndex = LocalDomainOption;
                    }
                    else
                    {
                        ultraOptionSetLocation.CheckedIndex = CustomDomainOption;
                        textUserName.Text = CustomLdapConnection.Username;
                        // The box shows the marker, not the stored password. If the operator
                        // leaves it alone, GroupStageLoad sees the marker and sends the request
                        // with SyncSource.ID instead of a password.
                        textPassword.Text = FakeEmptyPass;
                        textServer.Text = CustomLdapConnection.Host;
                        textBoxPort.Text = CustomLdapConnection.Port.ToString();
                        // Only LDAPS checks the box. GroupStageLoad later maps the box back to
                        // LDAPS when checked and None when not.
                        ultraCheckBoxSSL.Checked = CustomLdapConnection.LayerSecurity == LdapConnectionInfo.SecurityLayerType.LDAPS;
                    }
                }
            }

            // Setting index 0 raises ultraOptionSetLocation_ValueChanged, which disables the
            // custom server fields for the local domain.
            if (ultraOptionSetLocation.CheckedIndex == -1)
            {
                ultraOptionSetLocation.CheckedIndex = 0;
            }
        }

        /// <summary>
        /// Reached only when Back is enabled, which happens when the import page is stage 0.
        /// </summary>
        private void ServerStageBack()
        {
            currentStage--;
            stages[currentStage].Load();
        }

        private void ServerStageNext()
        {
            ushort port;
            // Only a custom server needs a host and port. ushort.TryParse accepts 0 to 65535, so
            // "65536", "-1" or "abc" are rejected here. GroupStageLoad then relies on this for
            // ushort.Parse.
            if (ultraOptionSetLocation.CheckedIndex == CustomDomainOption)
            {
                if (string.IsNullOrEmpty(textServer.Text))
                {
                    Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_LK0_18);
                    return;
                }

                if (!ushort.TryParse(textBoxPort.Text, out port))
                {
                    Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_LK0_19);
                    return;
                }
            }

            // Loading the group stage fetches groups synchronously behind a progress bar, so rows
            // exist by the time the first one is selected below.
            currentStage++;
            stages[currentStage].Load();

            // Selecting and activating the first row lets Space toggle it at once, because
            // ultraGridGroups_KeyDown acts on the first selected row. A null row skips this.
            var activeRow = ultraGridGroups.Rows.FirstVisibleCardRow;
            if (activeRow != null)
            {
                activeRow.Activate();
                activeRow.Selected = true;
                ultraGridGroups.Focus();
            }
        }

        #endregion Server Stage

        #region Group Stage

        /// <summary>
        /// The panels are switched before the fetch, so the group page appears even when the fetch
        /// fails. Every exception is caught below, logged and shown in a dialog.
        /// </summary>
        private void GroupStageLoad()
        {
            try
            {
                // The group page is never stage 0, so Back is always on.
                buttonBack.Enabled = true;
                buttonSelect.Text = Properties.Resources.DWGUICODE_OK0_74;

                ultraLabelStateServer.Appearance.FontData.Bold = DefaultableBoolean.False;
                ultraLabelStateGroups.Appearance.FontData.Bold = DefaultableBoolean.True;
                ultraLabelStateImport.Appearance.FontData.Bold = DefaultableBoolean.False;
                ultraLabelStateLicence.Appearance.FontData.Bold = DefaultableBoolean.False;

                panelServer.Visible = false;
                panelGroup.Visible = true;
                panelImport.Visible = false;
                panelLicense.Visible = false;

                // The password box still holds FakeEmptyPass unless the operator typed over it, so
                // only a typed value replaces the stored connection password. Otherwise
                // CustomLdapConnection.Password keeps the marker it was created with.
                bool passwordEntered = textPassword.Text != FakeEmptyPass;
                // For the local option the custom fields are not copied, so the custom values
                // typed before are still there if the operator switches back.
                if (ultraOptionSetLocation.CheckedIndex == CustomDomainOption)
                {
                    CustomLdapConnection.Username = textUserName.Text;
                    if (passwordEntered)
                    {
                        CustomLdapConnection.Password = textPassword.Text;
                    }
                    CustomLdapConnection.Host = textServer.Text;
                    CustomLdapConnection.Port = ushort.Parse(textBoxPort.Text);
                    CustomLdapConnection.LayerSecurity = ultraCheckBoxSSL.Checked ? LdapConnectionInfo.SecurityLayerType.LDAPS : LdapConnectionInfo.SecurityLayerType.None;
                }

                // The grid is emptied first, so a failed or cancelled fetch does not leave groups
                // from an earlier server on screen.
                ShowGroups(Enumerable.Empty<GroupWrap>().ToList());
                ObservationTicket<LdapRequest.LdapResponse<ICollection<IDirectoryGroup>>> observationTicket;
                // When editing without a new password, the connection still carries the marker, so
                // the request also gets SyncSource.ID.
                if (Strategy == WizardStrategy.SyncEdit && !passwordEntered)
                {
                    observationTicket = LdapRequest.GetAllGroups(GetLdapConnectionInfo(), SyncSource.ID);
                }
                else
                {
                    observationTicket = LdapRequest.GetAllGroups(GetLdapConnectionInfo());
                }

                // Failures such as bad credentials or an unreachable server come back in
                // response.State and are handled in the else branch rather than as exceptions.
                LdapRequest.LdapResponse<ICollection<IDirectoryGroup>> response = ObserverProgressForm.ObserveWithProgressBar(observationTicket, this, false, Properties.Resources.DWGUICODE_YS0_6, Properties.Resources.DWGUICODE_YS0_7, true);
                // Limited still counts as OK: the list is used but capped at MaxGroupLimit, and
                // the operator is told.
                if (response.IsStateOK)
                {
                    if (response.State == LdapRequest.ResponseState.LimitReached)
                    {
                        _log.WarnFormat("Limit for founded groups has been reached and results are limited.");
                        Utils.ShowAppWarningMessage(String.Format(Properties.Resources.DWGUICODE_OF0_20, response.MaxGroupLimit));
                    }
                    ProcessLdapResponse(response);
                }
                else
                {
                    // A null collection blocks GroupStageNext until a fetch succeeds.
                    groupWrapCollection = null;
                    _log.InfoFormat("Getting LDAP groups for server [{0}] failed. Status: {1}", GetLdapConnectionInfo().Host, response.State);
                    switch (response.State)
                    {
                        case LdapRequest.ResponseState.OK:
                            break;
                        // Each known failure shows its own message and leaves the emptied grid in
                        // place; the operator can go Back, fix the settings and fetch again.
                        case LdapRequest.ResponseState.InvalidCredentials:
                            Utils.ShowAppErrorMessage(Properties.Resources.DWGUICODE_PC0_15);
                            break;
                        case LdapRequest.ResponseState.UntrustedCertificate:
                            Utils.ShowAppErrorMessage(Properties.Resources.DWGUICODE_OF0_14);
                            break;
                        case LdapRequest.ResponseState.ServerUnavailable:
                            Utils.ShowAppErrorMessage(Properties.Resources.DWGUICODE_OF0_15);
                            break;
                        case LdapRequest.ResponseState.InternalError:
                            Utils.ShowAppErrorMessage(Properties.Resources.DWGUICODE_OF0_08);
                            break;
                        default:
                            // An unexpected state is thrown into the catch below and shown as an
                            // error dialog.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during loading AD groups", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }
        }

        /// <summary>
        /// Called only for a successful (OK or Limited) response. It rebuilds groupWrapCollection
        /// in one of three ways and binds the full list to the grid.
        /// </summary>
        private void ProcessLdapResponse(LdapRequest.LdapResponse<ICollection<IDirectoryGroup>> response)
        {
            _log.InfoFormat("Getting LDAP groups for server [{0}] succesfully returned {1} groups.", GetLdapConnectionInfo().Host, response.ResponseValue.Count);
            // Going back from the licence page and forward again lands here. Checks and licence
            // types are carried over by GUID so the reload does not lose them. If the earlier load
            // returned no groups, the stored sync groups are merged instead.
            if (groupWrapCollection != null && groupWrapCollection.Any())
            {
                _log.InfoFormat("User go back from License to Group stage and trigger reload Groups.");
                // ToDictionary needs unique GUIDs. Groups whose GUID does not parse all map to
                // Guid.Empty, so two of them, or any repeated GUID, throw here; the exception is
                // caught in GroupStageLoad.
                var oldGroupWrap = groupWrapCollection.ToDictionary(el => el.GUID);
                // A new wrapper is built for every fetched group, so the rows reflect the fresh
                // response and only the check and licence type carry over.
                groupWrapCollection = response.ResponseValue.Select(x => new GroupWrap(x)).ToList();
                foreach (GroupWrap group in groupWrapCollection)
                {
                    // A group missing from the old list keeps the constructor defaults: unchecked,
                    // with the DRS licence.
                    if (oldGroupWrap.ContainsKey(group.GUID))
                    {
                        group.IsChecked = oldGroupWrap[group.GUID].IsChecked;
                        group.LicenceType = oldGroupWrap[group.GUID].LicenceType;
                    }
                }
            }
            else if (previousSelectedSyncSources != null)
            {
                _log.InfoFormat("Merging loaded Groups from AD server with previously selected groups.");
                // Example: a stored sync group whose GroupLdapId equals a fetched group's GUID
                // makes that row checked with the stored licence type. Stored groups no longer in
                // the directory get no row.
                groupWrapCollection = response.ResponseValue.Select(o =>
                {
                    GroupWrap temp = new GroupWrap(o);
                    // A linear search over the stored groups for each fetched group, so N groups
                    // against M stored ones cost N times M comparisons.
                    var sg = previousSelectedSyncSources.FirstOrDefault(u => u.GroupLdapId == temp.GUID);
                    if (sg != null)
                    {
                        temp.IsChecked = true;
                        temp.LicenceType = sg.LicenseType;
                    }
                    return temp;
                }).ToList();
            }
            else
            {
                // With no earlier rows and no stored groups, every row starts unchecked with the
                // DRS licence.
                groupWrapCollection = response.ResponseValue.Select(x => new GroupWrap(x)).ToList();
            }

            // The full list is bound even if search text is still in the box; the filter applies
            // again only when that text changes.
            ShowGroups(groupWrapCollection);
        }

        /// <summary>
        /// groupWrapCollection is kept, so the next fetch from the group page can carry the checks
        /// and licence types over.
        /// </summary>
        private void GroupStageBack()
        {
            currentStage--;
            stages[currentStage].Load();
        }

        /// <summary>
        /// Refuses to leave the group page without a successful fetch and at least one checked row,
        /// so the licence page and the save steps can rely on a non-null list.
        /// </summary>
        private void GroupStageNext()
        {
            // Null means the last fetch failed or never ran. An empty or all-unchecked list is
            // refused separately.
            if (groupWrapCollection == null)
            {
                _log.Warn("There is no information about AD groups.");
                Utils.ShowAppWarningMessage(Properties.Resources.DWGUIDCODE_YS0_1);
                return;
            }

            if (groupWrapCollection.Any(el => el.IsChecked) == false)
            {
                _log.Warn("There is no checked groups.");
                Utils.ShowAppWarningMessage(Properties.Resources.DWGUIDCODE_YS0_2);
                return;
            }

            currentStage++;
            stages[currentStage].Load();

            // The default password box is visible only for one-time import; sync strategies show
            // the connection name instead.
            if (tableLayoutPassword.Visible)
            {
                textBoxDefaultPassword.Focus();
            }
            else
            {
                textBoxConnectionName.Focus();
            }
        }

        #endregion Group Stage

        #region License Stage

        /// <summary>
        /// Reads the licence counts, then fills the schedule controls from SyncSource for the sync
        /// strategies, sets the Finish caption by Strategy and binds the checked groups to the
        /// licence grid.
        /// </summary>
        private void LicenseStageLoad()
        {
            try
            {
                // If reading counts fails, the labels are hidden and the counts keep their earlier
                // values, 0 on the first visit. LicenseStageValidateLicense then treats both as
                // exhausted.
                availableDrsLicenseCount = (int)License.GetLicense().GetAvailableLicensesCount(LicensedUser.UserLicenseType.DRS);
                availableMrcLicenseCount = (int)License.GetLicense().GetAvailableLicensesCount(LicensedUser.UserLicenseType.MRC);

                labelAvailableDRS.Text = string.Format(Properties.Resources.DWGUICODE_OF0_01, availableDrsLicenseCount);
                labelAvailableMRC.Text = string.Format(Properties.Resources.DWGUICODE_OF0_02, availableMrcLicenseCount);

                labelAvailableDRS.Visible = true;
                labelAvailableMRC.Visible = true;
            }
            catch (Exception e)
            {
                _log.Error("Exception occured durring getting available licences. Hidding availability.", e);
                labelAvailableDRS.Visible = false;
                labelAvailableMRC.Visible = false;
            }

            // The schedule controls are filled from SyncSource, which exists only for the sync
            // strategies.
            if (Strategy == WizardStrategy.SyncAdd ||
                Strategy == WizardStrategy.SyncEdit)
            {
                tableLayoutConnection.Visible = true;
                tableLayoutPassword.Visible = false;

                textBoxConnectionName.Text = SyncSource.Name;

                // A schedule type outside these three leaves all three options as they were.
                switch (SyncSource.ScheduledSyncType)
                {
                    case SyncSource.SyncScheduleType.NotSynchronize:
                        ultraOptionSetNoSync.CheckedIndex = 0;
                        break;
                    case SyncSource.SyncScheduleType.DaysOfWeek:
                        ultraOptionSetEveryDay.CheckedIndex = 0;
                        break;
                    case SyncSource.SyncScheduleType.Relative:
                        ultraOptionSetRelative.CheckedIndex = 0;
                        break;
                }

                // SyncTime is minutes after midnight: 870 shows as 14:30.
                ultraDateTimeEditorRelative.DateTime = DateTime.Today.AddMinutes(SyncSource.SyncTime);
                // Written as text because SaveSyncSource reads the period back with int.Parse of
                // the same Text.
                ultraNumericRelative.Text = SyncSource.SyncPeriod.ToString();

                // Each box shows one flag of the stored day set: Monday | Wednesday checks Mo and
                // We and clears the other five.
                ultraCheckEditorMo.Checked = SyncSource.SyncDaysOfWeek.HasFlag(SyncSource.SyncDaysOfWeekType.Monday);
                ultraCheckEditorTu.Checked = SyncSource.SyncDaysOfWeek.HasFlag(SyncSource.SyncDaysOfWeekType.Tuesday);
                ultraCheckEditorWe.Checked = SyncSource.SyncDaysOfWeek.HasFlag(SyncSource.SyncDaysOfWeekType.Wednesday);
                ultraCheckEditorTh.Checked = SyncSource.SyncDaysOfWeek.HasFlag(SyncSource.SyncDaysOfWeekType.Thursday);
                ultraCheckEditorFr.Checked = SyncSource.SyncDaysOfWeek.HasFlag(SyncSource.SyncDaysOfWeekType.Friday);
                ultraCheckEditorSa.Checked = SyncSource.SyncDaysOfWeek.HasFlag(SyncSource.SyncDaysOfWeekType.Saturday);
                ultraCheckEditorSu.Checked = SyncSource.SyncDaysOfWeek.HasFlag(SyncSource.SyncDaysOfWeekType.Sunday);
            }
            else
            {
                // Import has no SyncSource, so it shows the default password and confirmation
                // boxes and hides the name and schedule controls.
                tableLayoutConnection.Visible = false;
                tableLayoutPassword.Visible = true;
            }

            // Clears the licence grid before the checked groups are bound at the end of the load.
            ShowGroupLicences(Enumerable.Empty<GroupWrap>().ToList());

            // When the wizard opened with ImportOrSyncNew, Strategy holds the import page's
            // choice, Import or SyncAdd, by the time this runs.
            if (Strategy == WizardStrategy.SyncAdd)
            {
                buttonSelect.Text = Properties.Resources.DWGUICODE_OF0_03;
            }
            if (Strategy == WizardStrategy.SyncEdit)
            {
                buttonSelect.Text = Properties.Resources.DWGUICODE_LK0_8;
            }
            if (Strategy == WizardStrategy.Import)
            {
                buttonSelect.Text = Properties.Resources.DWGUICODE_OF0_04;
            }

            ultraLabelStateServer.Appearance.FontData.Bold = DefaultableBoolean.False;
            ultraLabelStateGroups.Appearance.FontData.Bold = DefaultableBoolean.False;
            ultraLabelStateImport.Appearance.FontData.Bold = DefaultableBoolean.False;
            ultraLabelStateLicence.Appearance.FontData.Bold = DefaultableBoolean.True;

            panelServer.Visible = false;
            panelGroup.Visible = false;
            panelImport.Visible = false;
            panelLicense.Visible = true;

            // Only checked groups are listed. They are the same GroupWrap objects, so a licence
            // picked here updates groupWrapCollection.
            ShowGroupLicences(groupWrapCollection.Where(o => o.IsChecked).ToList());
        }

        /// <summary>
        /// Finishes the wizard. DialogResult OK lets the modal form close without the closing
        /// prompt; DialogResult None keeps it open on this page.
        /// </summary>
        private void LicenceStageNext()
        {
            try
            {
                // Import checks the passwords and licences, then imports. It ends in the else
                // branch further down, which closes the dialog with OK.
                if (Strategy == WizardStrategy.Import)
                {
                    // A false result returns before any licence check or import, and the dialog
                    // stays open.
                    if (!CredentialsValidation.ValidatePasswords(textBoxDefaultPassword.Text, textBoxConfirmPassword.Text, Properties.Resources.DWGUICODE_OK0_10))
                    {
                        return;
                    }

                    bool enoughLicense = LicenseStageValidateLicense();
                    if (enoughLicense)
                    {
                        // After the import the method still reaches the else branch below and sets
                        // OK, even when the import reported a failure state.
                        RunOneTimeImport();
                    }
                    else
                    {
                        // None keeps the dialog open so the operator can change licence types.
                        DialogResult = DialogResult.None;
                        return;
                    }
                }

                if (Strategy == WizardStrategy.SyncAdd ||
                    Strategy == WizardStrategy.SyncEdit)
                {
                    if (!LicenseStageValidation())
                    {
                        return;
                    }

                    // The dialog closes only when the source was saved. Sync group errors are
                    // reported inside SaveSynchronization and do not keep it open.
                    var importResult = ProgressForm.WrapWithProgressBar(() => SaveSynchronization());
                    if (importResult)
                    {
                        // SyncNow runs before the OK result is set, so its question is asked while
                        // the wizard is still open.
                        SyncNow();
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        DialogResult = DialogResult.None;
                    }
                }
                else
                {
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an unexpected import state thrown from
                // RunOneTimeImport, is shown and keeps the dialog open.
                _log.Error("Exception occured during getting selected groups", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Shows at most one prompt, checked in this order. Both counts 0: ask whatever is
        /// selected. DRS 0 and a DRS group checked: ask. MRC 0 and an MRC group checked: ask.
        /// Example: DRS 0, MRC 5, every checked group MRC gives no prompt. Returns false when the
        /// operator does not answer Yes.
        /// </summary>
        private bool LicenseStageValidateLicense()
        {
            // Only checked rows count; an unchecked row's licence type never triggers a prompt.
            bool drsEnabled = groupWrapCollection.Where(x => x.IsChecked).Any(o => o.LicenceType == LicensedUser.UserLicenseType.DRS);
            bool mrcEnabled = groupWrapCollection.Where(x => x.IsChecked).Any(o => o.LicenceType == LicensedUser.UserLicenseType.MRC);

            if (availableDrsLicenseCount == 0 && availableMrcLicenseCount == 0)
            {
                DialogResult result = MessageBox.Show(String.Format(Properties.Resources.DWGUICODE_PC0_14, Environment.NewLine),
                                                 Properties.Resources.DWGUICODE_PC0_6, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                {
                    return false;
                }
            }
            else if (availableDrsLicenseCount == 0 && drsEnabled)
            {

                DialogResult result = MessageBox.Show(String.Format(Properties.Resources.DWGUICODE_PC0_13, Properties.Resources.DWGUICODE_DK0_1, Environment.NewLine),
                                                      Properties.Resources.DWGUICODE_PC0_6, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result != DialogResult.Yes)
                {
                    return false;
                }
            }
            else if (availableMrcLicenseCount == 0)
            {
                if (mrcEnabled)
                {
                    DialogResult result = MessageBox.Show(String.Format(Properties.Resources.DWGUICODE_PC0_13, Properties.Resources.DWGUICODE_DK0_2, Environment.NewLine),
                                                          Properties.Resources.DWGUICODE_PC0_6, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result != DialogResult.Yes)
                    {
                        return false;
                    }
                }
            }

            // A Yes answer falls through to true, so the import still runs when licences are
            // exhausted.
            return true;
        }

        /// <summary>
        /// Each failure sets DialogResult to None so the dialog stays open on the licence page.
        /// </summary>
        private bool LicenseStageValidation()
        {
            // Whitespace-only names fail. With the limit of 200, a 200-character name passes and a
            // 201-character name fails.
            if (string.IsNullOrWhiteSpace(textBoxConnectionName.Text) ||
                textBoxConnectionName.Text.Length > ConnectionNameLength)
            {
                _log.Warn("Validation for SyncSource.ConnectionName failed");
                Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_PC0_9);
                DialogResult = DialogResult.None;
                return false;
            }

            // The name may not contain any character from Path.GetInvalidFileNameChars, such as
            // '/', ':' or '*'.
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                if (textBoxConnectionName.Text.Contains(c))
                {
                    _log.Warn("Validation for SyncSource.ConnectionName failed");
                    Utils.ShowAppWarningMessage(string.Format(Properties.Resources.DWGUIDCODE_YS0_5, c));
                    DialogResult = DialogResult.None;
                    return false;
                }
            }

            // All seven weekday boxes, checked together below.
            UltraCheckEditor[] radioBox = new[] { ultraCheckEditorMo, ultraCheckEditorTu, ultraCheckEditorWe, ultraCheckEditorTh, ultraCheckEditorFr, ultraCheckEditorSa, ultraCheckEditorSu };
            // The daily schedule needs at least one weekday; the other schedule types ignore the
            // day boxes.
            if (ultraOptionSetEveryDay.CheckedIndex == 0)
            {
                if (radioBox.All(o => !o.Checked))
                {
                    _log.Warn("Validation for SyncSource 'no day checked' failed");
                    Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_PC0_11);
                    DialogResult = DialogResult.None;
                    return false;
                }
            }

            // Every stored source is read on each Finish click, so the uniqueness check sees
            // sources saved since the wizard opened.
            IEnumerable<SyncSource> syncSources = SyncSourceList.GetSyncSources();
            // Names are compared with ==, so the match is case-sensitive: "Main" and "main" can
            // coexist. A match on this source's own ID is allowed, so an edit may keep its name.
            SyncSource syncSourceName = syncSources.FirstOrDefault(el => el.Name == textBoxConnectionName.Text);
            if (syncSourceName != null && syncSourceName.ID != SyncSource.ID)
            {
                _log.WarnFormat("Sync source with name [{0}] already exists.", syncSourceName.Name);
                Utils.ShowAppWarningMessage(Properties.Resources.DWGUIDCODE_YS0_3);
                DialogResult = DialogResult.None;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Going back reruns the directory fetch through GroupStageLoad, then selects the first row
        /// as ServerStageNext does.
        /// </summary>
        private void LicenceStageBack()
        {
            currentStage--;
            stages[currentStage].Load();
            var activeRow = ultraGridGroups.Rows.FirstVisibleCardRow;
            if (activeRow != null)
            {
                activeRow.Activate();
                activeRow.Selected = true;
                ultraGridGroups.Focus();
            }
        }

        /// <summary>
        /// The grid is bound to a copy made with ToList, so filtering and rebinding never change
        /// groupWrapCollection itself; the rows are still the shared GroupWrap objects. A null list
        /// leaves the grid empty.
        /// </summary>
        private void ShowGroups(ICollection<GroupWrap> groups)
        {
            // Rebinding an empty list first makes the grid drop the previous list before a new one
            // is bound.
            ultraGridGroups.SetDataBinding(Enumerable.Empty<GroupWrap>().ToList(), null);
            if (groups != null)
            {
                ultraGridGroups.SetDataBinding(groups.ToList(), null);
            }
            // The header check box has to follow the new rows, because checks are changed on the
            // objects and not through the grid cells.
            UpdateCheckboxColumnHeaderState();
        }

        /// <summary>
        /// Only checked groups are imported, each with its chosen licence type. Every imported user
        /// gets the default password typed on the licence page.
        /// </summary>
        private void RunOneTimeImport()
        {
            // Only checked rows are sent, each paired with its licence type, over the connection
            // chosen on the server page.
            ICollection<LicensedUserImport.GroupLicencePair> groupLicenceCollection =
                groupWrapCollection.Where(x => x.IsChecked).Select(x => new LicensedUserImport.GroupLicencePair(x.Group, x.LicenceType)).ToList();

            ObservationTicket<LicensedUserImport.ImportResult> importTicket = LicensedUserImport.ImportUsersFrom(GetLdapConnectionInfo(), groupLicenceCollection, textBoxDefaultPassword.Text);
            LicensedUserImport.ImportResult importResult = ObserverProgressForm.ObserveWithProgressBar(importTicket, this, true, Properties.Resources.DWGUICODE_OF0_05, Properties.Resources.DWGUICODE_OF0_06, false);
            // On success ImportedUsers keeps the count for the caller. The message shows both the
            // found and the imported totals.
            if (importResult.State == LicensedUserImport.ResponseState.OK)
            {
                _log.Info("Import succeeded.");

                ImportedUsers = importResult.ImportedUsers;
                Utils.ShowMessageBox(String.Format(Properties.Resources.DWGUICODE_OF0_07, Environment.NewLine, importResult.FoundedUsers, importResult.ImportedUsers),
                                     MessageBoxIcon.Information);
            }
            else
            {
                _log.InfoFormat("Import failed. Status: {0}", importResult.State);
                // Any state not listed here throws into LicenceStageNext's catch, which shows it
                // and keeps the dialog open.
                switch (importResult.State)
                {
                    case LicensedUserImport.ResponseState.InvalidCredentials:
                        Utils.ShowAppErrorMessage(Properties.Resources.DWGUICODE_OK0_76);
                        break;
                    case LicensedUserImport.ResponseState.ServerUnavailable:
                        Utils.ShowAppErrorMessage(Properties.Resources.DWGUICODE_OF0_14);
                        break;
                    case LicensedUserImport.ResponseState.InternalError:
                        Utils.ShowAppErrorMessage(Properties.Resources.DWGUICODE_OF0_15);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Called through ProgressForm.WrapWithProgressBar from LicenceStageNext. It returns false
        /// only when saving the source fails.
        /// </summary>
        private bool SaveSynchronization()
        {
            _log.InfoFormat("Call SaveSynchronization for ID:{0}", SyncSource.ID);

            // The source is saved before its groups, because the groups are created and edited
            // under SyncSource.ID. If this save throws, nothing else is written and the form stays
            // open.
            try
            {
                SaveSyncSource();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Unable to save syncSource ID:{0} because {1}", SyncSource.ID, ex.ToString());
                Utils.ShowWarningMessage(Properties.Resources.DWGUICODE_PC0_7, Properties.Resources.DWGUICODE_PC0_6);
                return false;
            }

            // GroupStageNext refuses to leave the group page while this is null, so the group
            // passes normally run.
            if (groupWrapCollection != null)
            {
                // The |= form evaluates each call whatever the earlier ones returned, so all three
                // passes always run and any failure is reported once. A failure here still returns
                // true, because the source itself was saved.
                bool errorInSyncGroup = false;
                errorInSyncGroup |= SaveNewSyncGroup();
                errorInSyncGroup |= RemoveUnselectedSyncGroup();
                errorInSyncGroup |= EditExistingSyncGroup();
                if (errorInSyncGroup)
                {
                    _log.ErrorFormat("Unable to save some changes on syncGroup");
                    Utils.ShowWarningMessage(Properties.Resources.DWGUICODE_PC0_8, Properties.Resources.DWGUICODE_PC0_6);
                }
            }

            return true;
        }

        private void SaveSyncSource()
        {
            // The name was checked just before by LicenseStageValidation for length, invalid
            // characters and uniqueness.
            SyncSource.Name = textBoxConnectionName.Text;

            // The option sets are exclusive, so at most one has CheckedIndex 0. If none has,
            // Relative is the fallback.
            if (ultraOptionSetNoSync.CheckedIndex == 0)
            {
                SyncSource.ScheduledSyncType = SyncSource.SyncScheduleType.NotSynchronize;
            }
            else if (ultraOptionSetEveryDay.CheckedIndex == 0)
            {
                SyncSource.ScheduledSyncType = SyncSource.SyncScheduleType.DaysOfWeek;
            }
            else
            {
                SyncSource.ScheduledSyncType = SyncSource.SyncScheduleType.Relative;
            }

            // Only the time of day is kept, as minutes after midnight: 14:30 becomes 870.
            SyncSource.SyncTime = (int)ultraDateTimeEditorRelative.DateTime.TimeOfDay.TotalMinutes;
            // The numeric editor limits the period to 1 to 24.
            SyncSource.SyncPeriod = int.Parse(ultraNumericRelative.Text);

            // The days start from NoDay and are ORed in; Mo and We checked gives Monday |
            // Wednesday.
            SyncSource.SyncDaysOfWeek = SyncSource.SyncDaysOfWeekType.None;
            if (ultraCheckEditorMo.Checked)
            {
                SyncSource.SyncDaysOfWeek |= SyncSource.SyncDaysOfWeekType.Monday;
            }
            if (ultraCheckEditorTu.Checked)
            {
                SyncSource.SyncDaysOfWeek |= SyncSource.SyncDaysOfWeekType.Tuesday;
            }
            if (ultraCheckEditorWe.Checked)
            {
                SyncSource.SyncDaysOfWeek |= SyncSource.SyncDaysOfWeekType.Wednesday;
            }
            if (ultraCheckEditorTh.Checked)
            {
                SyncSource.SyncDaysOfWeek |= SyncSource.SyncDaysOfWeekType.Thursday;
            }
            if (ultraCheckEditorFr.Checked)
            {
                SyncSource.SyncDaysOfWeek |= SyncSource.SyncDaysOfWeekType.Friday;
            }
            if (ultraCheckEditorSa.Checked)
            {
                SyncSource.SyncDaysOfWeek |= SyncSource.SyncDaysOfWeekType.Saturday;
            }
            if (ultraCheckEditorSu.Checked)
            {
                SyncSource.SyncDaysOfWeek |= SyncSource.SyncDaysOfWeekType.Sunday;
            }

            // For the local option this writes the local connection's values, so Hostname is
            // empty. ServerStageLoad reads an empty host as the local domain.
            var connection = GetLdapConnectionInfo();
            SyncSource.UserName = connection.Username;
            // The password is written only for a custom server and only when GroupStageLoad
            // replaced the marker. Editing a source without retyping the password leaves
            // SyncSource.Password as it was.
            if (CustomLdapConnection.Password != FakeEmptyPass &&
                ultraOptionSetLocation.CheckedIndex == CustomDomainOption)
            {
                SyncSource.Password = connection.Password;
            }
            SyncSource.BaseDN = connection.BaseDN;
            SyncSource.Hostname = connection.Host;
            // The timeout is reset on every save, so any other stored timeout is replaced with
            // DefaultLdapTimeout.
            SyncSource.TimeOut = DefaultLdapTimeout;
            SyncSource.Port = connection.Port;
            // An unknown security value throws here, before Save, so the stored record is not
            // changed.
            SyncSource.SecureLayer = MapSecurityLayerForBO(connection.LayerSecurity);

            _log.InfoFormat("Call SyncSource.Save for ID:{0}", SyncSource.ID);
            SyncSource.Save();
        }

        /// <summary>
        /// Yes with a schedule sets the next run to now (UTC). Yes without a schedule queues a
        /// manual PerformSync action. No with a schedule plans the next run from now. No without a
        /// schedule changes nothing.
        /// </summary>
        private void SyncNow()
        {
            // Asked after every successful source save, whether or not the group passes reported
            // errors.
            var result = MessageBox.Show(Properties.Resources.DWGUIDCODE_YS0_4, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                if (ultraOptionSetNoSync.CheckedIndex != 0)
                {
                    _log.InfoFormat("Update SyncSource {0} with date time to sync {1}", SyncSource.ID, DateTime.UtcNow);
                    SyncSource.SetNextSync(SyncSource.ID, DateTime.UtcNow);
                }
                else
                {
                    _log.InfoFormat("Update SyncSource {0} with manual sync flag", SyncSource.ID);
                    SyncSource.AddAction(SyncSource.ID, SyncSource.SourceActions.MarkForManualSync);
                }
            }
            else
            {
                if (ultraOptionSetNoSync.CheckedIndex != 0)
                {
                    // The next run is planned from the schedule values now on SyncSource, so it
                    // follows the days, time or period just saved.
                    DateTime nextSyncDt = SyncSource.PlanNextSyncDateTime(SyncSource, DateTime.UtcNow);
                    _log.InfoFormat("Update SyncSource {0} with date time to sync {1}", SyncSource.ID, nextSyncDt);
                    SyncSource.SetNextSync(SyncSource.ID, nextSyncDt);
                }
            }
        }

        /// <summary>
        /// Returns true when any save failed, which SaveSynchronization ORs with the other two
        /// passes.
        /// </summary>
        private bool SaveNewSyncGroup()
        {
            _log.InfoFormat("Call SaveNewSyncGroup for ID:{0}", SyncSource.ID);

            bool errorInSyncGroup = false;
            // With no stored groups, as for SyncAdd, every checked row counts as new.
            var previousSyncGroups = previousSelectedSyncSources == null ? new List<SyncGroup>() : previousSelectedSyncSources.ToList();
            // New groups are those checked now with a GUID that has no stored sync group. Each
            // save is tried on its own, so one failure does not stop the rest.
            foreach (var syncWrap in groupWrapCollection.Where(o => o.IsChecked && previousSyncGroups.Any(u => u.GroupLdapId == o.GUID) == false))
            {
                try
                {
                    // Each new sync group is keyed by the row's parsed GUID and takes the row's
                    // display name and licence type.
                    var syncGroup = SyncGroup.NewSyncGroup(SyncSource.ID, syncWrap.GUID, syncWrap.Name, syncWrap.LicenceType);
                    syncGroup.Save();
                }
                catch (Exception ex)
                {
                    errorInSyncGroup = true;
                    _log.ErrorFormat("Unable to save new syncGroup Name:{0} because {1}", syncWrap.Name, ex.ToString());
                }
            }

            return errorInSyncGroup;
        }

        /// <summary>
        /// Returns true when any update failed. Only stored groups whose GUID is in the fetched
        /// list are touched; others are left to RemoveUnselectedSyncGroup.
        /// </summary>
        private bool EditExistingSyncGroup()
        {
            _log.InfoFormat("Call EditExistingSyncGroup for ID:{0}", SyncSource.ID);
            bool errorInSyncGroup = false;
            var previousSyncGroups = previousSelectedSyncSources == null ? new List<SyncGroup>() : previousSelectedSyncSources.ToList();
            // Stored groups are paired with listed groups by GUID, and the listed licence type and
            // name are copied onto the stored record.
            var toJoin = previousSyncGroups.Where(o => groupWrapCollection.Any(u => u.GUID == o.GroupLdapId))
                                .Join(groupWrapCollection, u => u.GroupLdapId, u => u.GUID, (r, u) => new { WrapGroup = u, ServerGroup = r });
            // Each pair is saved on its own, so a failure is logged and the remaining pairs still
            // run.
            foreach (var sync in toJoin)
            {
                try
                {
                    sync.ServerGroup.LicenseType = sync.WrapGroup.LicenceType;
                    sync.ServerGroup.Name = sync.WrapGroup.Name;
                    sync.ServerGroup.Save();
                }
                catch (Exception ex)
                {
                    errorInSyncGroup = true;
                    _log.ErrorFormat("Unable to edit new syncGroup Name:{0} because {1}", sync.ServerGroup.Name, ex.ToString());
                }
            }

            return errorInSyncGroup;
        }

        /// <summary>
        /// Returns true when any delete failed; stored groups are deleted by their own ID, not by
        /// the directory GUID.
        /// </summary>
        private bool RemoveUnselectedSyncGroup()
        {
            _log.InfoFormat("Call RemoveUnselectedSyncGroup for ID:{0}", SyncSource.ID);
            bool errorInSyncGroup = false;
            // In the filter below, First cannot throw, because it is reached only after All found
            // a listed row with that GUID.
            var previousSyncGroups = previousSelectedSyncSources == null ? new List<SyncGroup>() : previousSelectedSyncSources.ToList();
            // A stored group is deleted when it is unchecked or missing from the fetched list.
            // Missing includes groups left out of a Limited result.
            foreach (var syncGroup in previousSyncGroups.Where(
                o => groupWrapCollection.All(u => u.GUID != o.GroupLdapId) ||
                     groupWrapCollection.First(u => u.GUID == o.GroupLdapId).IsChecked == false))
            {
                try
                {
                    SyncGroup.DeleteSyncGroupById(syncGroup.ID);
                }
                catch (Exception ex)
                {
                    errorInSyncGroup = true;
                    _log.ErrorFormat("Unable to remove syncGroup Name:{0} because {1}", syncGroup.Name, ex.ToString());
                }
            }
            return errorInSyncGroup;
        }

        /// <summary>
        /// This mapping and BOSecurityToLDAPSecurity are one-to-one between the two security enums.
        /// A value either does not know throws.
        /// </summary>
        private SyncSource.SecureLayerType MapSecurityLayerForBO(LdapConnectionInfo.SecurityLayerType security)
        {
            switch (security)
            {
                case LdapConnectionInfo.SecurityLayerType.None:
                    return SyncSource.SecureLayerType.None;
                case LdapConnectionInfo.SecurityLayerType.StartTLS:
                    return SyncSource.SecureLayerType.StartTLS;
                case LdapConnectionInfo.SecurityLayerType.LDAPS:
                    return SyncSource.SecureLayerType.LDAPS;
                default:
                    throw new ArgumentOutOfRangeException("security");
            }
        }

        private LdapConnectionInfo.SecurityLayerType BOSecurityToLDAPSecurity(SyncSource.SecureLayerType security)
        {
            switch (security)
            {
                case SyncSource.SecureLayerType.None:
                    return LdapConnectionInfo.SecurityLayerType.None;
                case SyncSource.SecureLayerType.StartTLS:
                    return LdapConnectionInfo.SecurityLayerType.StartTLS;
                case SyncSource.SecureLayerType.LDAPS:
                    return LdapConnectionInfo.SecurityLayerType.LDAPS;
                default:
                    throw new ArgumentOutOfRangeException("security");
            }
        }

        /// <summary>
        /// The list is copied with ToList before binding, so the grid never holds the caller's list
        /// itself; callers pass non-null lists.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720", Justification = "value is a object from infragistics")]
        private void ShowGroupLicences(ICollection<GroupWrap> groupLicences)
        {
            ultraGridGroupLicences.SetDataBinding(groupLicences.ToList(), null);
        }

        #endregion License Stage

        #region Events

        /// <summary>
        /// Loads whichever page the constructor made stage 0.
        /// </summary>
        private void SelectADGroupWizard_Load(object sender, EventArgs e)
        {
            stages[currentStage].Load();
        }

        #region Buttons

        /// <summary>
        /// Both buttons forward to the current stage's delegates, so the meaning of Next and Back
        /// follows currentStage.
        /// </summary>
        private void buttonSelect_Click(object sender, EventArgs e)
        {
            stages[currentStage].NextButton();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            stages[currentStage].BackButton();
        }

        /// <summary>
        /// Also raised when ServerStageLoad sets the location, so the fields' enabled state follows
        /// each restored choice.
        /// </summary>
        private void ultraOptionSetLocation_ValueChanged(object sender, EventArgs e)
        {
            // Server, user name, password, port and SSL apply only to a custom server and are
            // disabled for the local domain.
            bool enabled = ultraOptionSetLocation.CheckedIndex == CustomDomainOption;

            textPassword.Enabled = enabled;
            textUserName.Enabled = enabled;
            textServer.Enabled = enabled;
            textBoxPort.Enabled = enabled;
            ultraCheckBoxSSL.Enabled = enabled;
        }

        #endregion Buttons

        #region Group Page

        private void ultraTextSearch_ValueChanged(object sender, EventArgs e)
        {
            // Before the first successful fetch there is nothing to filter, and the grid is left
            // as it is.
            if (groupWrapCollection != null)
            {
                // The filtered list holds the same GroupWrap objects, so checks made while
                // filtering stay in groupWrapCollection. The match is a case-insensitive substring
                // of the raw group name.
                ShowGroups(groupWrapCollection.Where(o => o.Group.Name.ToLowerInvariant().Contains(ultraTextSearch.Text.ToLowerInvariant())).ToList());
            }
        }

        /// <summary>
        /// Clearing to an empty string makes the filter match every name, since every string
        /// contains the empty string.
        /// </summary>
        void ultraTextSearch_EditorButtonClick(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs e)
        {
            // Clearing the text raises ValueChanged, which shows the full list again.
            ultraTextSearch.Text = string.Empty;
        }

        private void ultraGridGroups_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the first selected row is toggled; the grid allows single row selection, so it
            // is the only one.
            if (e.KeyCode == Keys.Space && ultraGridGroups.Selected.Rows.Count > 0)
            {
                // Space toggles the selected row's check. Refresh redraws the cell because the
                // change is made on the object, not through the grid.
                var row = ultraGridGroups.Selected.Rows[0].ListObject as GroupWrap;
                row.IsChecked = !row.IsChecked;
                ultraGridGroups.Refresh();
                UpdateCheckboxColumnHeaderState();
            }
        }

        #endregion Group Page

        #region Server Page

        private void ultraCheckBoxSSL_CheckedChanged(object sender, EventArgs e)
        {
            // Switching SSL overwrites the port with the standard value for that mode (636 or
            // 389), replacing any port typed before.
            if (ultraCheckBoxSSL.Checked)
            {
                textBoxPort.Text = DefaultSecurePort.ToString();
            }
            else
            {
                textBoxPort.Text = DefaultPort.ToString();
            }
        }

        #endregion Server Page

        #region License Page

        private void ultraGridGroupLicences_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // These items are the same resource strings GroupWrap.LicenceDisplay compares against.
            // Changing one side alone stops licence picks from taking effect.
            ValueList licence = new ValueList();
            licence.ValueListItems.Add(Properties.Resources.DWGUICODE_DK0_1);
            licence.ValueListItems.Add(Properties.Resources.DWGUICODE_DK0_2);

            // The column key is the GroupWrap property that the licence grid column is bound to.
            ultraGridGroupLicences.DisplayLayout.Bands[0].Columns["LicenceDisplay"].ValueList = licence;
        }

        /// <summary>
        /// Import and synchronized are two one-item option sets used as one radio group. Picking
        /// one clears the other and sets Strategy.
        /// </summary>
        private void ultraOptionSetImport_ValueChanged(object sender, EventArgs e)
        {
            // A -1 from being cleared by the other handler is ignored, so the two handlers do not
            // keep clearing each other.
            if (ultraOptionSetImport.CheckedIndex == OneTimeImportOption)
            {
                Strategy = WizardStrategy.Import;
                ultraOptionSetSynchronized.CheckedIndex = -1;
            }
        }

        private void ultraOptionSetSynchronized_ValueChanged(object sender, EventArgs e)
        {
            // Same guard as the import handler: a -1 from being cleared changes nothing.
            if (ultraOptionSetSynchronized.CheckedIndex == 0)
            {
                Strategy = WizardStrategy.SyncAdd;
                ultraOptionSetImport.CheckedIndex = -1;
            }
        }

        private void ultraOptionSetNoSync_ValueChanged(object sender, EventArgs e)
        {
            // Clearing a set from another handler raises this event with -1. The guard stops that
            // from clearing the others again.
            if (ultraOptionSetNoSync.CheckedIndex == -1)
            {
                return;
            }

            ultraOptionSetRelative.CheckedIndex = -1;
            ultraOptionSetEveryDay.CheckedIndex = -1;

            // Runs after the other two sets are cleared, so only this set reads 0 when the enabled
            // states are computed.
            UpdateEnableStates();
        }

        private void ultraOptionSetRelative_ValueChanged(object sender, EventArgs e)
        {
            if (ultraOptionSetRelative.CheckedIndex == -1)
            {
                return;
            }

            ultraOptionSetNoSync.CheckedIndex = -1;
            ultraOptionSetEveryDay.CheckedIndex = -1;

            UpdateEnableStates();
        }

        private void ultraOptionSetEveryDay_ValueChanged(object sender, EventArgs e)
        {
            if (ultraOptionSetEveryDay.CheckedIndex == -1)
            {
                return;
            }

            ultraOptionSetRelative.CheckedIndex = -1;
            ultraOptionSetNoSync.CheckedIndex = -1;

            UpdateEnableStates();
        }

        /// <summary>
        /// Weekdays and time belong to the daily schedule and the period to the relative one.
        /// Controls for the unselected type are disabled.
        /// </summary>
        private void UpdateEnableStates()
        {
            // With the no-sync option both flags are false, so every schedule control is disabled.
            bool daily = ultraOptionSetEveryDay.CheckedIndex == 0;
            bool relative = ultraOptionSetRelative.CheckedIndex == 0;

            ultraDateTimeEditorRelative.Enabled = daily;
            ultraCheckEditorSu.Enabled = daily;
            ultraCheckEditorMo.Enabled = daily;
            ultraCheckEditorTu.Enabled = daily;
            ultraCheckEditorWe.Enabled = daily;
            ultraCheckEditorTh.Enabled = daily;
            ultraCheckEditorFr.Enabled = daily;
            ultraCheckEditorSa.Enabled = daily;
            // ultraLabel14 and ultraLabel16 sit beside the time editor in the same layout row, so
            // they follow its enabled state.
            ultraLabel14.Enabled = daily;
            ultraLabel16.Enabled = daily;

            ultraNumericRelative.Enabled = relative;
            // ultraLabel15 sits beside the period editor and follows its state.
            ultraLabel15.Enabled = relative;
        }

        #endregion License Page

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ultraGridGroups_InitializeLayout(object sender, InitializeLayoutEventArgs e)
        {
            // The check column shows an ascending sort arrow; the name column gets
            // SortIndicator.Disabled.
            ultraGridGroups.DisplayLayout.Bands[0].Columns[selectionColumnKey].SortIndicator = SortIndicator.Ascending;
            ultraGridGroups.DisplayLayout.Bands[0].Columns[nameColumnKey].SortIndicator = SortIndicator.Disabled;
        }

        /// <summary>
        /// An out-of-range period neither beeps nor traps focus.
        /// </summary>
        private void ultraNumericRelative_ValidationError(object sender, Infragistics.Win.UltraWinEditors.ValidationErrorEventArgs e)
        {
            e.Beep = false;
            e.RetainFocus = false;
        }

        /// <summary>
        /// A click on the check cell toggles IsChecked on the object and cancels activation, so the
        /// cell never enters edit mode. The row is selected instead.
        /// </summary>
        private void ultraGridGroups_BeforeCellActivate(object sender, CancelableCellEventArgs e)
        {
            if (e.Cell.Column.Key == selectionColumnKey)
            {
                GroupWrap wrap = e.Cell.Row.ListObject as GroupWrap;
                wrap.IsChecked = !wrap.IsChecked;
                e.Cancel = true;
                // Selecting the clicked row keeps Space in ultraGridGroups_KeyDown acting on that
                // same row.
                e.Cell.Row.Selected = true;

                UpdateCheckboxColumnHeaderState();
            }
        }

        /// <summary>
        /// Called after every change to checks or to the bound list, because the header check box
        /// does not see changes made directly on the objects.
        /// </summary>
        private void UpdateCheckboxColumnHeaderState()
        {
            var col = ultraGridGroups.DisplayLayout.Bands[0].Columns[selectionColumnKey];
            // Setting None and then RowsCollection makes the header check box recompute its state
            // from the rows.
            col.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.None;
            col.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.RowsCollection;
        }

        private void ADImportSyncWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing without a result (cancel button or title bar) asks for confirmation. A No
            // answer keeps the form open. Closing with OK from LicenceStageNext skips the
            // question.
            if (DialogResult == DialogResult.Cancel)
            {
                if (MessageBox.Show(Properties.Resources.DWGUICODE_PC0_12, Properties.Resources.DWGUICODE_PC0_6, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion Events

        #region Designer

        /// <summary>
        /// Container for non-control components; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraButton buttonSelect;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private System.Windows.Forms.Label labelSeparator;
        private System.Windows.Forms.Panel panelServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabelCaption;
        private Infragistics.Win.Misc.UltraLabel ultraLabelPasswordDescription;
        private System.Windows.Forms.TextBox textPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabelPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabelUserNameDescription;
        private System.Windows.Forms.TextBox textUserName;
        private Infragistics.Win.Misc.UltraLabel ultraLabelUserName;
        private Infragistics.Win.Misc.UltraButton buttonBack;
        private Infragistics.Win.Misc.UltraLabel ultraLabelStateServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabelStateGroups;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panelGroup;
        private Infragistics.Win.Misc.UltraLabel ultraLabelGroupCaption;
        private Infragistics.Win.Misc.UltraLabel ultraLabel9;
        private Infragistics.Win.Misc.UltraLabel ultraLabelLocation;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetLocation;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckBoxSSL;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor ultraTextSearch;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridGroups;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private Infragistics.Win.Misc.UltraLabel ultraLabelStateImport;
        private Infragistics.Win.Misc.UltraLabel ultraLabelStateLicence;
        private System.Windows.Forms.Panel panelImport;
        private Infragistics.Win.Misc.UltraLabel ultraLabel12;
        private Infragistics.Win.Misc.UltraLabel ultraLabelConnectionName;
        private System.Windows.Forms.Panel panelLicense;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private Infragistics.Win.UltraWinGrid.UltraGrid ultraGridGroupLicences;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetImport;
        private System.Windows.Forms.TextBox textBoxDefaultPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabelDefaultPassword;
        private System.Windows.Forms.TextBox textBoxConnectionName;
        private Infragistics.Win.Misc.UltraLabel ultraLabel10;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetSynchronized;
        private Infragistics.Win.Misc.UltraLabel ultraLabel8;
        private Infragistics.Win.Misc.UltraLabel ultraLabel11;
        private Infragistics.Win.Misc.UltraLabel labelAvailableMRC;
        private Infragistics.Win.Misc.UltraLabel labelAvailableDRS;
        private Infragistics.Win.Misc.UltraLabel ultraLabel13;
        private Infragistics.Win.Misc.UltraLabel ultraLabel15;
        private Infragistics.Win.UltraWinEditors.UltraDateTimeEditor ultraDateTimeEditorRelative;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorSa;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorFr;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorTh;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorWe;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorTu;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorMo;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor ultraCheckEditorSu;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetNoSync;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetRelative;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetEveryDay;
        private Infragistics.Win.Misc.UltraLabel ultraLabel14;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private System.Windows.Forms.TextBox textBoxPort;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.Misc.UltraLabel ultraLabelServerDescription;
        private System.Windows.Forms.TextBox textServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabelServer;
        private Infragistics.Win.Misc.UltraLabel ultraLabel16;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPassword;
        private System.Windows.Forms.TableLayoutPanel tableLayoutConnection;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel9;
        private Infragistics.Win.Misc.UltraLabel ultraLabel17;
        private Infragistics.Win.Misc.UltraLabel ultraLabel18;
        private Infragistics.Win.UltraWinEditors.UltraNumericEditor ultraNumericRelative;
        private Infragistics.Win.Misc.UltraLabel ultraLabel19;
        private Infragistics.Win.Misc.UltraLabel ultraLabel20;
        private Infragistics.Win.Misc.UltraLabel ultraLabel21;
        private System.Windows.Forms.TextBox textBoxConfirmPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabel22;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// The components container is released only on explicit disposal; base.Dispose then lets
        /// Form dispose its child controls.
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
        /// Creates every control and applies the localized resources. It lays out the four page
        /// panels, the step labels and the shared buttons, and subscribes the event handlers the
        /// wizard relies on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ADImportSyncWizard));
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinEditors.EditorButton editorButton1 = new Infragistics.Win.UltraWinEditors.EditorButton();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn7 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Name", 0);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn8 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("IsChecked", 1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn9 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CanonicalName", 2);
            Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem7 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem6 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand2 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn4 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("CanonicalName", 0, null, 0, Infragistics.Win.UltraWinGrid.SortIndicator.None, false);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn6 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("LicenceDisplay", 1);
            buttonSelect = new Infragistics.Win.Misc.UltraButton();
            buttonCancel = new Infragistics.Win.Misc.UltraButton();
            labelSeparator = new System.Windows.Forms.Label();
            panelServer = new System.Windows.Forms.Panel();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            ultraCheckBoxSSL = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelCaption = new Infragistics.Win.Misc.UltraLabel();
            textBoxPort = new System.Windows.Forms.TextBox();
            ultraLabelLocation = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelServerDescription = new Infragistics.Win.Misc.UltraLabel();
            ultraOptionSetLocation = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            ultraLabelPasswordDescription = new Infragistics.Win.Misc.UltraLabel();
            textServer = new System.Windows.Forms.TextBox();
            textPassword = new System.Windows.Forms.TextBox();
            ultraLabelServer = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelUserNameDescription = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            textUserName = new System.Windows.Forms.TextBox();
            ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelPassword = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelUserName = new Infragistics.Win.Misc.UltraLabel();
            panelGroup = new System.Windows.Forms.Panel();
            tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            ultraTextSearch = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            ultraLabelGroupCaption = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel9 = new Infragistics.Win.Misc.UltraLabel();
            ultraGridGroups = new Infragistics.Win.UltraWinGrid.UltraGrid();
            buttonBack = new Infragistics.Win.Misc.UltraButton();
            ultraLabelStateServer = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelStateGroups = new Infragistics.Win.Misc.UltraLabel();
            label1 = new System.Windows.Forms.Label();
            ultraLabelStateImport = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelStateLicence = new Infragistics.Win.Misc.UltraLabel();
            panelImport = new System.Windows.Forms.Panel();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ultraLabel12 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            ultraOptionSetSynchronized = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            ultraOptionSetImport = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            ultraLabel10 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
            textBoxConnectionName = new System.Windows.Forms.TextBox();
            ultraLabelConnectionName = new Infragistics.Win.Misc.UltraLabel();
            panelLicense = new System.Windows.Forms.Panel();
            tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            ultraLabel17 = new Infragistics.Win.Misc.UltraLabel();
            tableLayoutConnection = new System.Windows.Forms.TableLayoutPanel();
            ultraOptionSetEveryDay = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
            ultraCheckEditorSa = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ultraCheckEditorSu = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ultraCheckEditorFr = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ultraCheckEditorMo = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ultraCheckEditorTh = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ultraCheckEditorTu = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            ultraCheckEditorWe = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            ultraLabel16 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel14 = new Infragistics.Win.Misc.UltraLabel();
            ultraDateTimeEditorRelative = new Infragistics.Win.UltraWinEditors.UltraDateTimeEditor();
            ultraOptionSetRelative = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            ultraLabel15 = new Infragistics.Win.Misc.UltraLabel();
            ultraNumericRelative = new Infragistics.Win.UltraWinEditors.UltraNumericEditor();
            ultraLabel19 = new Infragistics.Win.Misc.UltraLabel();
            ultraOptionSetNoSync = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            ultraLabel11 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel22 = new Infragistics.Win.Misc.UltraLabel();
            tableLayoutPassword = new System.Windows.Forms.TableLayoutPanel();
            ultraLabel20 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel21 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabelDefaultPassword = new Infragistics.Win.Misc.UltraLabel();
            textBoxConfirmPassword = new System.Windows.Forms.TextBox();
            textBoxDefaultPassword = new System.Windows.Forms.TextBox();
            ultraLabel13 = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel18 = new Infragistics.Win.Misc.UltraLabel();
            labelAvailableMRC = new Infragistics.Win.Misc.UltraLabel();
            ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            labelAvailableDRS = new Infragistics.Win.Misc.UltraLabel();
            ultraGridGroupLicences = new Infragistics.Win.UltraWinGrid.UltraGrid();
            panel1 = new System.Windows.Forms.Panel();
            ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            panelServer.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraCheckBoxSSL).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetLocation).BeginInit();
            panelGroup.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraTextSearch).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraGridGroups).BeginInit();
            panelImport.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetSynchronized).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetImport).BeginInit();
            panelLicense.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetEveryDay).BeginInit();
            tableLayoutPanel9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorSa).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorSu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorFr).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorMo).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorTh).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorTu).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorWe).BeginInit();
            tableLayoutPanel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraDateTimeEditorRelative).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetRelative).BeginInit();
            tableLayoutPanel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraNumericRelative).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetNoSync).BeginInit();
            tableLayoutPassword.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)ultraGridGroupLicences).BeginInit();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // buttonSelect
            // 
            resources.ApplyResources(buttonSelect, "buttonSelect");
            buttonSelect.Name = "buttonSelect";
            buttonSelect.Click += buttonSelect_Click;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Click += buttonCancel_Click;
            // 
            // labelSeparator
            // 
            resources.ApplyResources(labelSeparator, "labelSeparator");
            labelSeparator.BackColor = System.Drawing.Color.Black;
            labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            labelSeparator.Name = "labelSeparator";
            // 
            // panelServer
            // 
            resources.ApplyResources(panelServer, "panelServer");
            panelServer.Controls.Add(tableLayoutPanel2);
            panelServer.Name = "panelServer";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(ultraCheckBoxSSL, 2, 11);
            tableLayoutPanel2.Controls.Add(ultraLabel3, 2, 12);
            tableLayoutPanel2.Controls.Add(ultraLabel1, 2, 10);
            tableLayoutPanel2.Controls.Add(ultraLabelCaption, 0, 0);
            tableLayoutPanel2.Controls.Add(textBoxPort, 2, 9);
            tableLayoutPanel2.Controls.Add(ultraLabelLocation, 0, 2);
            tableLayoutPanel2.Controls.Add(ultraLabelServerDescription, 2, 4);
            tableLayoutPanel2.Controls.Add(ultraOptionSetLocation, 2, 2);
            tableLayoutPanel2.Controls.Add(ultraLabelPasswordDescription, 2, 8);
            tableLayoutPanel2.Controls.Add(textServer, 2, 3);
            tableLayoutPanel2.Controls.Add(textPassword, 2, 7);
            tableLayoutPanel2.Controls.Add(ultraLabelServer, 0, 3);
            tableLayoutPanel2.Controls.Add(ultraLabelUserNameDescription, 2, 6);
            tableLayoutPanel2.Controls.Add(ultraLabel5, 0, 11);
            tableLayoutPanel2.Controls.Add(textUserName, 2, 5);
            tableLayoutPanel2.Controls.Add(ultraLabel2, 0, 9);
            tableLayoutPanel2.Controls.Add(ultraLabelPassword, 0, 7);
            tableLayoutPanel2.Controls.Add(ultraLabelUserName, 0, 5);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // ultraCheckBoxSSL
            // 
            resources.ApplyResources(ultraCheckBoxSSL, "ultraCheckBoxSSL");
            ultraCheckBoxSSL.Name = "ultraCheckBoxSSL";
            ultraCheckBoxSSL.CheckedChanged += ultraCheckBoxSSL_CheckedChanged;
            // 
            // ultraLabel3
            // 
            resources.ApplyResources(ultraLabel3, "ultraLabel3");
            appearance3.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            ultraLabel3.Appearance = appearance3;
            ultraLabel3.Name = "ultraLabel3";
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(ultraLabel1, "ultraLabel1");
            appearance9.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance9.FontData, "appearance9.FontData");
            resources.ApplyResources(appearance9, "appearance9");
            appearance9.ForceApplyResources = "FontData|";
            ultraLabel1.Appearance = appearance9;
            ultraLabel1.Name = "ultraLabel1";
            // 
            // ultraLabelCaption
            // 
            resources.ApplyResources(ultraLabelCaption, "ultraLabelCaption");
            tableLayoutPanel2.SetColumnSpan(ultraLabelCaption, 3);
            ultraLabelCaption.Name = "ultraLabelCaption";
            ultraLabelCaption.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // textBoxPort
            // 
            resources.ApplyResources(textBoxPort, "textBoxPort");
            textBoxPort.Name = "textBoxPort";
            // 
            // ultraLabelLocation
            // 
            resources.ApplyResources(ultraLabelLocation, "ultraLabelLocation");
            ultraLabelLocation.Name = "ultraLabelLocation";
            // 
            // ultraLabelServerDescription
            // 
            resources.ApplyResources(ultraLabelServerDescription, "ultraLabelServerDescription");
            appearance10.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance10.FontData, "appearance10.FontData");
            resources.ApplyResources(appearance10, "appearance10");
            appearance10.ForceApplyResources = "FontData|";
            ultraLabelServerDescription.Appearance = appearance10;
            ultraLabelServerDescription.Name = "ultraLabelServerDescription";
            // 
            // ultraOptionSetLocation
            // 
            resources.ApplyResources(ultraOptionSetLocation, "ultraOptionSetLocation");
            ultraOptionSetLocation.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem2.CheckState = System.Windows.Forms.CheckState.Checked;
            valueListItem2.DataValue = true;
            resources.ApplyResources(valueListItem2, "valueListItem2");
            valueListItem2.ForceApplyResources = "";
            valueListItem5.DataValue = false;
            resources.ApplyResources(valueListItem5, "valueListItem5");
            valueListItem5.ForceApplyResources = "";
            ultraOptionSetLocation.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem2, valueListItem5 });
            ultraOptionSetLocation.ItemSpacingVertical = 10;
            ultraOptionSetLocation.MinColumnWidth = 222;
            ultraOptionSetLocation.Name = "ultraOptionSetLocation";
            ultraOptionSetLocation.TextIndentation = 5;
            ultraOptionSetLocation.ValueChanged += ultraOptionSetLocation_ValueChanged;
            // 
            // ultraLabelPasswordDescription
            // 
            resources.ApplyResources(ultraLabelPasswordDescription, "ultraLabelPasswordDescription");
            appearance11.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
            resources.ApplyResources(appearance11, "appearance11");
            appearance11.ForceApplyResources = "FontData|";
            ultraLabelPasswordDescription.Appearance = appearance11;
            ultraLabelPasswordDescription.Name = "ultraLabelPasswordDescription";
            // 
            // textServer
            // 
            resources.ApplyResources(textServer, "textServer");
            textServer.Name = "textServer";
            // 
            // textPassword
            // 
            resources.ApplyResources(textPassword, "textPassword");
            textPassword.Name = "textPassword";
            textPassword.UseSystemPasswordChar = true;
            // 
            // ultraLabelServer
            // 
            resources.ApplyResources(ultraLabelServer, "ultraLabelServer");
            ultraLabelServer.Name = "ultraLabelServer";
            // 
            // ultraLabelUserNameDescription
            // 
            resources.ApplyResources(ultraLabelUserNameDescription, "ultraLabelUserNameDescription");
            appearance6.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            ultraLabelUserNameDescription.Appearance = appearance6;
            ultraLabelUserNameDescription.Name = "ultraLabelUserNameDescription";
            // 
            // ultraLabel5
            // 
            resources.ApplyResources(ultraLabel5, "ultraLabel5");
            ultraLabel5.Name = "ultraLabel5";
            // 
            // textUserName
            // 
            resources.ApplyResources(textUserName, "textUserName");
            textUserName.Name = "textUserName";
            // 
            // ultraLabel2
            // 
            resources.ApplyResources(ultraLabel2, "ultraLabel2");
            ultraLabel2.Name = "ultraLabel2";
            // 
            // ultraLabelPassword
            // 
            resources.ApplyResources(ultraLabelPassword, "ultraLabelPassword");
            ultraLabelPassword.Name = "ultraLabelPassword";
            // 
            // ultraLabelUserName
            // 
            resources.ApplyResources(ultraLabelUserName, "ultraLabelUserName");
            ultraLabelUserName.Name = "ultraLabelUserName";
            // 
            // panelGroup
            // 
            resources.ApplyResources(panelGroup, "panelGroup");
            panelGroup.Controls.Add(tableLayoutPanel4);
            panelGroup.Name = "panelGroup";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(tableLayoutPanel4, "tableLayoutPanel4");
            tableLayoutPanel4.Controls.Add(ultraTextSearch, 2, 4);
            tableLayoutPanel4.Controls.Add(ultraLabelGroupCaption, 0, 0);
            tableLayoutPanel4.Controls.Add(ultraLabel6, 0, 4);
            tableLayoutPanel4.Controls.Add(ultraLabel9, 0, 1);
            tableLayoutPanel4.Controls.Add(ultraGridGroups, 0, 3);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // ultraTextSearch
            // 
            resources.ApplyResources(ultraTextSearch, "ultraTextSearch");
            resources.ApplyResources(editorButton1, "editorButton1");
            ultraTextSearch.ButtonsRight.Add(editorButton1);
            ultraTextSearch.Name = "ultraTextSearch";
            ultraTextSearch.ValueChanged += ultraTextSearch_ValueChanged;
            ultraTextSearch.EditorButtonClick += ultraTextSearch_EditorButtonClick;
            // 
            // ultraLabelGroupCaption
            // 
            resources.ApplyResources(ultraLabelGroupCaption, "ultraLabelGroupCaption");
            tableLayoutPanel4.SetColumnSpan(ultraLabelGroupCaption, 3);
            ultraLabelGroupCaption.Name = "ultraLabelGroupCaption";
            ultraLabelGroupCaption.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabel6
            // 
            resources.ApplyResources(ultraLabel6, "ultraLabel6");
            ultraLabel6.Name = "ultraLabel6";
            // 
            // ultraLabel9
            // 
            resources.ApplyResources(ultraLabel9, "ultraLabel9");
            tableLayoutPanel4.SetColumnSpan(ultraLabel9, 3);
            ultraLabel9.Name = "ultraLabel9";
            // 
            // ultraGridGroups
            // 
            resources.ApplyResources(ultraGridGroups, "ultraGridGroups");
            tableLayoutPanel4.SetColumnSpan(ultraGridGroups, 3);
            ultraGridGroups.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            resources.ApplyResources(ultraGridColumn7.Header, "ultraGridColumn7.Header");
            ultraGridColumn7.Header.VisiblePosition = 1;
            ultraGridColumn7.SortComparisonType = Infragistics.Win.UltraWinGrid.SortComparisonType.CaseInsensitive;
            ultraGridColumn7.Width = 168;
            ultraGridColumn7.ForceApplyResources = "Header";
            ultraGridColumn8.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.Edit;
            ultraGridColumn8.DataType = typeof(bool);
            resources.ApplyResources(ultraGridColumn8.Header, "ultraGridColumn8.Header");
            ultraGridColumn8.Header.CheckBoxSynchronization = Infragistics.Win.UltraWinGrid.HeaderCheckBoxSynchronization.RowsCollection;
            ultraGridColumn8.Header.CheckBoxVisibility = Infragistics.Win.UltraWinGrid.HeaderCheckBoxVisibility.Always;
            ultraGridColumn8.Header.VisiblePosition = 0;
            ultraGridColumn8.LockedWidth = true;
            ultraGridColumn8.MaxWidth = 35;
            ultraGridColumn8.MinWidth = 35;
            ultraGridColumn8.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.CheckBox;
            ultraGridColumn8.Width = 35;
            ultraGridColumn8.ForceApplyResources = "Header";
            resources.ApplyResources(ultraGridColumn9.Header, "ultraGridColumn9.Header");
            ultraGridColumn9.Header.VisiblePosition = 2;
            ultraGridColumn9.Width = 240;
            ultraGridColumn9.ForceApplyResources = "Header";
            ultraGridBand1.Columns.AddRange(new object[] { ultraGridColumn7, ultraGridColumn8, ultraGridColumn9 });
            ultraGridGroups.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            ultraGridGroups.DisplayLayout.MaxRowScrollRegions = 1;
            ultraGridGroups.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            ultraGridGroups.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ultraGridGroups.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            ultraGridGroups.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridGroups.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            ultraGridGroups.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            ultraGridGroups.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            ultraGridGroups.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            ultraGridGroups.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            ultraGridGroups.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            ultraGridGroups.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
            ultraGridGroups.Name = "ultraGridGroups";
            ultraGridGroups.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnCellChangeOrLostFocus;
            ultraGridGroups.InitializeLayout += ultraGridGroups_InitializeLayout;
            ultraGridGroups.BeforeCellActivate += ultraGridGroups_BeforeCellActivate;
            ultraGridGroups.KeyDown += ultraGridGroups_KeyDown;
            // 
            // buttonBack
            // 
            resources.ApplyResources(buttonBack, "buttonBack");
            buttonBack.Name = "buttonBack";
            buttonBack.Click += buttonBack_Click;
            // 
            // ultraLabelStateServer
            // 
            resources.ApplyResources(ultraLabelStateServer, "ultraLabelStateServer");
            ultraLabelStateServer.Name = "ultraLabelStateServer";
            ultraLabelStateServer.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabelStateGroups
            // 
            resources.ApplyResources(ultraLabelStateGroups, "ultraLabelStateGroups");
            ultraLabelStateGroups.Name = "ultraLabelStateGroups";
            ultraLabelStateGroups.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.BackColor = System.Drawing.Color.Black;
            label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label1.Name = "label1";
            // 
            // ultraLabelStateImport
            // 
            resources.ApplyResources(ultraLabelStateImport, "ultraLabelStateImport");
            ultraLabelStateImport.Name = "ultraLabelStateImport";
            ultraLabelStateImport.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabelStateLicence
            // 
            resources.ApplyResources(ultraLabelStateLicence, "ultraLabelStateLicence");
            ultraLabelStateLicence.Name = "ultraLabelStateLicence";
            ultraLabelStateLicence.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // panelImport
            // 
            resources.ApplyResources(panelImport, "panelImport");
            panelImport.Controls.Add(tableLayoutPanel1);
            panelImport.Name = "panelImport";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(ultraLabel12, 0, 0);
            tableLayoutPanel1.Controls.Add(ultraLabel7, 0, 1);
            tableLayoutPanel1.Controls.Add(ultraOptionSetSynchronized, 0, 2);
            tableLayoutPanel1.Controls.Add(ultraOptionSetImport, 0, 4);
            tableLayoutPanel1.Controls.Add(ultraLabel10, 0, 3);
            tableLayoutPanel1.Controls.Add(ultraLabel8, 0, 6);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ultraLabel12
            // 
            resources.ApplyResources(ultraLabel12, "ultraLabel12");
            ultraLabel12.Name = "ultraLabel12";
            ultraLabel12.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabel7
            // 
            resources.ApplyResources(ultraLabel7, "ultraLabel7");
            ultraLabel7.Name = "ultraLabel7";
            // 
            // ultraOptionSetSynchronized
            // 
            ultraOptionSetSynchronized.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            ultraOptionSetSynchronized.CheckedIndex = 0;
            valueListItem3.CheckState = System.Windows.Forms.CheckState.Checked;
            valueListItem3.DataValue = true;
            resources.ApplyResources(valueListItem3, "valueListItem3");
            valueListItem3.ForceApplyResources = "";
            ultraOptionSetSynchronized.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem3 });
            ultraOptionSetSynchronized.ItemSpacingVertical = 10;
            resources.ApplyResources(ultraOptionSetSynchronized, "ultraOptionSetSynchronized");
            ultraOptionSetSynchronized.MinColumnWidth = 222;
            ultraOptionSetSynchronized.Name = "ultraOptionSetSynchronized";
            ultraOptionSetSynchronized.TextIndentation = 5;
            ultraOptionSetSynchronized.ValueChanged += ultraOptionSetSynchronized_ValueChanged;
            // 
            // ultraOptionSetImport
            // 
            ultraOptionSetImport.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem1.CheckState = System.Windows.Forms.CheckState.Checked;
            valueListItem1.DataValue = true;
            resources.ApplyResources(valueListItem1, "valueListItem1");
            valueListItem1.ForceApplyResources = "";
            ultraOptionSetImport.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem1 });
            ultraOptionSetImport.ItemSpacingVertical = 10;
            resources.ApplyResources(ultraOptionSetImport, "ultraOptionSetImport");
            ultraOptionSetImport.MinColumnWidth = 222;
            ultraOptionSetImport.Name = "ultraOptionSetImport";
            ultraOptionSetImport.TextIndentation = 5;
            ultraOptionSetImport.ValueChanged += ultraOptionSetImport_ValueChanged;
            // 
            // ultraLabel10
            // 
            resources.ApplyResources(ultraLabel10, "ultraLabel10");
            appearance7.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
            resources.ApplyResources(appearance7, "appearance7");
            appearance7.ForceApplyResources = "FontData|";
            ultraLabel10.Appearance = appearance7;
            ultraLabel10.Name = "ultraLabel10";
            // 
            // ultraLabel8
            // 
            resources.ApplyResources(ultraLabel8, "ultraLabel8");
            appearance4.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            ultraLabel8.Appearance = appearance4;
            ultraLabel8.Name = "ultraLabel8";
            // 
            // textBoxConnectionName
            // 
            resources.ApplyResources(textBoxConnectionName, "textBoxConnectionName");
            textBoxConnectionName.Name = "textBoxConnectionName";
            // 
            // ultraLabelConnectionName
            // 
            resources.ApplyResources(ultraLabelConnectionName, "ultraLabelConnectionName");
            ultraLabelConnectionName.Name = "ultraLabelConnectionName";
            // 
            // panelLicense
            // 
            resources.ApplyResources(panelLicense, "panelLicense");
            panelLicense.Controls.Add(tableLayoutPanel3);
            panelLicense.Name = "panelLicense";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(ultraLabel17, 0, 1);
            tableLayoutPanel3.Controls.Add(tableLayoutConnection, 0, 7);
            tableLayoutPanel3.Controls.Add(tableLayoutPassword, 0, 8);
            tableLayoutPanel3.Controls.Add(labelAvailableMRC, 0, 5);
            tableLayoutPanel3.Controls.Add(ultraLabel4, 0, 0);
            tableLayoutPanel3.Controls.Add(labelAvailableDRS, 0, 4);
            tableLayoutPanel3.Controls.Add(ultraGridGroupLicences, 0, 3);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // ultraLabel17
            // 
            resources.ApplyResources(ultraLabel17, "ultraLabel17");
            ultraLabel17.Name = "ultraLabel17";
            // 
            // tableLayoutConnection
            // 
            resources.ApplyResources(tableLayoutConnection, "tableLayoutConnection");
            tableLayoutConnection.Controls.Add(ultraOptionSetEveryDay, 0, 2);
            tableLayoutConnection.Controls.Add(tableLayoutPanel9, 2, 2);
            tableLayoutConnection.Controls.Add(tableLayoutPanel8, 2, 3);
            tableLayoutConnection.Controls.Add(ultraOptionSetRelative, 0, 4);
            tableLayoutConnection.Controls.Add(tableLayoutPanel7, 2, 4);
            tableLayoutConnection.Controls.Add(ultraOptionSetNoSync, 0, 5);
            tableLayoutConnection.Controls.Add(label3, 0, 6);
            tableLayoutConnection.Controls.Add(textBoxConnectionName, 2, 1);
            tableLayoutConnection.Controls.Add(ultraLabel11, 0, 0);
            tableLayoutConnection.Controls.Add(ultraLabelConnectionName, 0, 1);
            tableLayoutConnection.Controls.Add(ultraLabel22, 0, 7);
            tableLayoutConnection.Name = "tableLayoutConnection";
            // 
            // ultraOptionSetEveryDay
            // 
            resources.ApplyResources(ultraOptionSetEveryDay, "ultraOptionSetEveryDay");
            ultraOptionSetEveryDay.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem7.DataValue = "0";
            resources.ApplyResources(valueListItem7, "valueListItem7");
            valueListItem7.ForceApplyResources = "";
            ultraOptionSetEveryDay.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem7 });
            ultraOptionSetEveryDay.Name = "ultraOptionSetEveryDay";
            ultraOptionSetEveryDay.TextIndentation = 5;
            ultraOptionSetEveryDay.ValueChanged += ultraOptionSetEveryDay_ValueChanged;
            // 
            // tableLayoutPanel9
            // 
            resources.ApplyResources(tableLayoutPanel9, "tableLayoutPanel9");
            tableLayoutPanel9.Controls.Add(ultraCheckEditorSa, 6, 0);
            tableLayoutPanel9.Controls.Add(ultraCheckEditorSu, 0, 0);
            tableLayoutPanel9.Controls.Add(ultraCheckEditorFr, 5, 0);
            tableLayoutPanel9.Controls.Add(ultraCheckEditorMo, 1, 0);
            tableLayoutPanel9.Controls.Add(ultraCheckEditorTh, 4, 0);
            tableLayoutPanel9.Controls.Add(ultraCheckEditorTu, 2, 0);
            tableLayoutPanel9.Controls.Add(ultraCheckEditorWe, 3, 0);
            tableLayoutPanel9.Name = "tableLayoutPanel9";
            // 
            // ultraCheckEditorSa
            // 
            resources.ApplyResources(ultraCheckEditorSa, "ultraCheckEditorSa");
            ultraCheckEditorSa.Name = "ultraCheckEditorSa";
            // 
            // ultraCheckEditorSu
            // 
            resources.ApplyResources(ultraCheckEditorSu, "ultraCheckEditorSu");
            ultraCheckEditorSu.Name = "ultraCheckEditorSu";
            // 
            // ultraCheckEditorFr
            // 
            resources.ApplyResources(ultraCheckEditorFr, "ultraCheckEditorFr");
            ultraCheckEditorFr.Name = "ultraCheckEditorFr";
            // 
            // ultraCheckEditorMo
            // 
            resources.ApplyResources(ultraCheckEditorMo, "ultraCheckEditorMo");
            ultraCheckEditorMo.Name = "ultraCheckEditorMo";
            // 
            // ultraCheckEditorTh
            // 
            resources.ApplyResources(ultraCheckEditorTh, "ultraCheckEditorTh");
            ultraCheckEditorTh.Name = "ultraCheckEditorTh";
            // 
            // ultraCheckEditorTu
            // 
            resources.ApplyResources(ultraCheckEditorTu, "ultraCheckEditorTu");
            ultraCheckEditorTu.Name = "ultraCheckEditorTu";
            // 
            // ultraCheckEditorWe
            // 
            resources.ApplyResources(ultraCheckEditorWe, "ultraCheckEditorWe");
            ultraCheckEditorWe.Name = "ultraCheckEditorWe";
            // 
            // tableLayoutPanel8
            // 
            resources.ApplyResources(tableLayoutPanel8, "tableLayoutPanel8");
            tableLayoutPanel8.Controls.Add(ultraLabel16, 2, 0);
            tableLayoutPanel8.Controls.Add(ultraLabel14, 0, 0);
            tableLayoutPanel8.Controls.Add(ultraDateTimeEditorRelative, 1, 0);
            tableLayoutPanel8.Name = "tableLayoutPanel8";
            // 
            // ultraLabel16
            // 
            resources.ApplyResources(ultraLabel16, "ultraLabel16");
            ultraLabel16.Name = "ultraLabel16";
            // 
            // ultraLabel14
            // 
            resources.ApplyResources(ultraLabel14, "ultraLabel14");
            ultraLabel14.Name = "ultraLabel14";
            // 
            // ultraDateTimeEditorRelative
            // 
            resources.ApplyResources(ultraDateTimeEditorRelative, "ultraDateTimeEditorRelative");
            ultraDateTimeEditorRelative.AutoFillTime = Infragistics.Win.UltraWinMaskedEdit.AutoFillTime.CurrentTime;
            ultraDateTimeEditorRelative.DateTime = new DateTime(2015, 2, 23, 0, 0, 0, 0);
            ultraDateTimeEditorRelative.DropDownButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Never;
            ultraDateTimeEditorRelative.MaskInput = "{time}";
            ultraDateTimeEditorRelative.Name = "ultraDateTimeEditorRelative";
            ultraDateTimeEditorRelative.SpinButtonDisplayStyle = Infragistics.Win.ButtonDisplayStyle.Always;
            ultraDateTimeEditorRelative.Value = new DateTime(2015, 2, 23, 0, 0, 0, 0);
            // 
            // ultraOptionSetRelative
            // 
            resources.ApplyResources(ultraOptionSetRelative, "ultraOptionSetRelative");
            ultraOptionSetRelative.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem6.DataValue = "0";
            resources.ApplyResources(valueListItem6, "valueListItem6");
            valueListItem6.ForceApplyResources = "";
            ultraOptionSetRelative.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem6 });
            ultraOptionSetRelative.Name = "ultraOptionSetRelative";
            ultraOptionSetRelative.TextIndentation = 5;
            ultraOptionSetRelative.ValueChanged += ultraOptionSetRelative_ValueChanged;
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(tableLayoutPanel7, "tableLayoutPanel7");
            tableLayoutPanel7.Controls.Add(ultraLabel15, 1, 0);
            tableLayoutPanel7.Controls.Add(ultraNumericRelative, 0, 0);
            tableLayoutPanel7.Controls.Add(ultraLabel19, 0, 1);
            tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // ultraLabel15
            // 
            resources.ApplyResources(ultraLabel15, "ultraLabel15");
            ultraLabel15.Name = "ultraLabel15";
            // 
            // ultraNumericRelative
            // 
            resources.ApplyResources(ultraNumericRelative, "ultraNumericRelative");
            ultraNumericRelative.MaskClipMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.Raw;
            ultraNumericRelative.MaskDisplayMode = Infragistics.Win.UltraWinMaskedEdit.MaskMode.Raw;
            ultraNumericRelative.MaxValue = 24;
            ultraNumericRelative.MinValue = 1;
            ultraNumericRelative.Name = "ultraNumericRelative";
            ultraNumericRelative.PromptChar = ' ';
            ultraNumericRelative.ValidationError += ultraNumericRelative_ValidationError;
            // 
            // ultraLabel19
            // 
            resources.ApplyResources(ultraLabel19, "ultraLabel19");
            appearance13.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
            resources.ApplyResources(appearance13, "appearance13");
            appearance13.ForceApplyResources = "FontData|";
            ultraLabel19.Appearance = appearance13;
            tableLayoutPanel7.SetColumnSpan(ultraLabel19, 2);
            ultraLabel19.Name = "ultraLabel19";
            // 
            // ultraOptionSetNoSync
            // 
            resources.ApplyResources(ultraOptionSetNoSync, "ultraOptionSetNoSync");
            ultraOptionSetNoSync.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem4.DataValue = "0";
            resources.ApplyResources(valueListItem4, "valueListItem4");
            valueListItem4.ForceApplyResources = "";
            ultraOptionSetNoSync.Items.AddRange(new Infragistics.Win.ValueListItem[] { valueListItem4 });
            ultraOptionSetNoSync.Name = "ultraOptionSetNoSync";
            ultraOptionSetNoSync.TextIndentation = 5;
            ultraOptionSetNoSync.ValueChanged += ultraOptionSetNoSync_ValueChanged;
            // 
            // ultraLabel11
            // 
            resources.ApplyResources(ultraLabel11, "ultraLabel11");
            tableLayoutConnection.SetColumnSpan(ultraLabel11, 3);
            ultraLabel11.Name = "ultraLabel11";
            ultraLabel11.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // ultraLabel22
            // 
            resources.ApplyResources(ultraLabel22, "ultraLabel22");
            appearance5.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            resources.ApplyResources(appearance5, "appearance5");
            appearance5.ForceApplyResources = "FontData|";
            ultraLabel22.Appearance = appearance5;
            tableLayoutConnection.SetColumnSpan(ultraLabel22, 3);
            ultraLabel22.Name = "ultraLabel22";
            // 
            // tableLayoutPassword
            // 
            resources.ApplyResources(tableLayoutPassword, "tableLayoutPassword");
            tableLayoutPassword.Controls.Add(ultraLabel20, 0, 1);
            tableLayoutPassword.Controls.Add(ultraLabel21, 0, 5);
            tableLayoutPassword.Controls.Add(ultraLabelDefaultPassword, 0, 3);
            tableLayoutPassword.Controls.Add(textBoxConfirmPassword, 2, 5);
            tableLayoutPassword.Controls.Add(textBoxDefaultPassword, 2, 3);
            tableLayoutPassword.Controls.Add(ultraLabel13, 2, 4);
            tableLayoutPassword.Controls.Add(ultraLabel18, 0, 0);
            tableLayoutPassword.Name = "tableLayoutPassword";
            // 
            // ultraLabel20
            // 
            resources.ApplyResources(ultraLabel20, "ultraLabel20");
            tableLayoutPassword.SetColumnSpan(ultraLabel20, 3);
            ultraLabel20.Name = "ultraLabel20";
            // 
            // ultraLabel21
            // 
            resources.ApplyResources(ultraLabel21, "ultraLabel21");
            ultraLabel21.Name = "ultraLabel21";
            // 
            // ultraLabelDefaultPassword
            // 
            resources.ApplyResources(ultraLabelDefaultPassword, "ultraLabelDefaultPassword");
            ultraLabelDefaultPassword.Name = "ultraLabelDefaultPassword";
            // 
            // textBoxConfirmPassword
            // 
            resources.ApplyResources(textBoxConfirmPassword, "textBoxConfirmPassword");
            textBoxConfirmPassword.Name = "textBoxConfirmPassword";
            textBoxConfirmPassword.UseSystemPasswordChar = true;
            // 
            // textBoxDefaultPassword
            // 
            resources.ApplyResources(textBoxDefaultPassword, "textBoxDefaultPassword");
            textBoxDefaultPassword.Name = "textBoxDefaultPassword";
            textBoxDefaultPassword.UseSystemPasswordChar = true;
            // 
            // ultraLabel13
            // 
            resources.ApplyResources(ultraLabel13, "ultraLabel13");
            appearance1.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            ultraLabel13.Appearance = appearance1;
            ultraLabel13.Name = "ultraLabel13";
            // 
            // ultraLabel18
            // 
            resources.ApplyResources(ultraLabel18, "ultraLabel18");
            tableLayoutPassword.SetColumnSpan(ultraLabel18, 3);
            ultraLabel18.Name = "ultraLabel18";
            ultraLabel18.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // labelAvailableMRC
            // 
            resources.ApplyResources(labelAvailableMRC, "labelAvailableMRC");
            appearance12.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance12, "appearance12");
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            appearance12.ForceApplyResources = "FontData|";
            labelAvailableMRC.Appearance = appearance12;
            labelAvailableMRC.Name = "labelAvailableMRC";
            // 
            // ultraLabel4
            // 
            resources.ApplyResources(ultraLabel4, "ultraLabel4");
            ultraLabel4.Name = "ultraLabel4";
            ultraLabel4.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDIPlus;
            // 
            // labelAvailableDRS
            // 
            resources.ApplyResources(labelAvailableDRS, "labelAvailableDRS");
            appearance8.ForeColor = System.Drawing.Color.DimGray;
            resources.ApplyResources(appearance8, "appearance8");
            resources.ApplyResources(appearance8.FontData, "appearance8.FontData");
            appearance8.ForceApplyResources = "FontData|";
            labelAvailableDRS.Appearance = appearance8;
            labelAvailableDRS.Name = "labelAvailableDRS";
            // 
            // ultraGridGroupLicences
            // 
            resources.ApplyResources(ultraGridGroupLicences, "ultraGridGroupLicences");
            ultraGridGroupLicences.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            resources.ApplyResources(ultraGridColumn4.Header, "ultraGridColumn4.Header");
            ultraGridColumn4.Header.VisiblePosition = 0;
            ultraGridColumn4.Width = 299;
            ultraGridColumn4.ForceApplyResources = "Header";
            ultraGridColumn6.ButtonDisplayStyle = Infragistics.Win.UltraWinGrid.ButtonDisplayStyle.Always;
            resources.ApplyResources(ultraGridColumn6.Header, "ultraGridColumn6.Header");
            ultraGridColumn6.Header.VisiblePosition = 1;
            ultraGridColumn6.Style = Infragistics.Win.UltraWinGrid.ColumnStyle.DropDownList;
            ultraGridColumn6.Width = 127;
            ultraGridColumn6.ForceApplyResources = "Header";
            ultraGridBand2.Columns.AddRange(new object[] { ultraGridColumn4, ultraGridColumn6 });
            ultraGridGroupLicences.DisplayLayout.BandsSerializer.Add(ultraGridBand2);
            ultraGridGroupLicences.DisplayLayout.MaxRowScrollRegions = 1;
            ultraGridGroupLicences.DisplayLayout.Override.AllowAddNew = Infragistics.Win.UltraWinGrid.AllowAddNew.No;
            ultraGridGroupLicences.DisplayLayout.Override.AllowDelete = Infragistics.Win.DefaultableBoolean.False;
            ultraGridGroupLicences.DisplayLayout.Override.AllowUpdate = Infragistics.Win.DefaultableBoolean.True;
            ultraGridGroupLicences.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridGroupLicences.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            ultraGridGroupLicences.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            ultraGridGroupLicences.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            ultraGridGroupLicences.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            ultraGridGroupLicences.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToFill;
            ultraGridGroupLicences.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            ultraGridGroupLicences.DisplayLayout.TabNavigation = Infragistics.Win.UltraWinGrid.TabNavigation.NextControl;
            ultraGridGroupLicences.Name = "ultraGridGroupLicences";
            ultraGridGroupLicences.UpdateMode = Infragistics.Win.UltraWinGrid.UpdateMode.OnCellChangeOrLostFocus;
            ultraGridGroupLicences.InitializeLayout += ultraGridGroupLicences_InitializeLayout;
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.White;
            panel1.Controls.Add(ultraPictureBox1);
            panel1.Controls.Add(label2);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // ultraPictureBox1
            // 
            ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
            ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
            resources.ApplyResources(ultraPictureBox1, "ultraPictureBox1");
            ultraPictureBox1.Name = "ultraPictureBox1";
            ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.Never;
            ultraPictureBox1.UseAppStyling = false;
            ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.BackColor = System.Drawing.Color.Black;
            label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            tableLayoutConnection.SetColumnSpan(label3, 3);
            label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label3.Name = "label3";
            // 
            // ADImportSyncWizard
            // 
            AcceptButton = buttonSelect;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(panel1);
            Controls.Add(ultraLabelStateLicence);
            Controls.Add(ultraLabelStateImport);
            Controls.Add(ultraLabelStateGroups);
            Controls.Add(ultraLabelStateServer);
            Controls.Add(buttonBack);
            Controls.Add(labelSeparator);
            Controls.Add(label1);
            Controls.Add(buttonCancel);
            Controls.Add(buttonSelect);
            Controls.Add(panelLicense);
            Controls.Add(panelImport);
            Controls.Add(panelServer);
            Controls.Add(panelGroup);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ADImportSyncWizard";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += ADImportSyncWizard_FormClosing;
            panelServer.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraCheckBoxSSL).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetLocation).EndInit();
            panelGroup.ResumeLayout(false);
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraTextSearch).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraGridGroups).EndInit();
            panelImport.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetSynchronized).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetImport).EndInit();
            panelLicense.ResumeLayout(false);
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutConnection.ResumeLayout(false);
            tableLayoutConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetEveryDay).EndInit();
            tableLayoutPanel9.ResumeLayout(false);
            tableLayoutPanel9.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorSa).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorSu).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorFr).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorMo).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorTh).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorTu).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraCheckEditorWe).EndInit();
            tableLayoutPanel8.ResumeLayout(false);
            tableLayoutPanel8.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraDateTimeEditorRelative).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetRelative).EndInit();
            tableLayoutPanel7.ResumeLayout(false);
            tableLayoutPanel7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraNumericRelative).EndInit();
            ((System.ComponentModel.ISupportInitialize)ultraOptionSetNoSync).EndInit();
            tableLayoutPassword.ResumeLayout(false);
            tableLayoutPassword.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)ultraGridGroupLicences).EndInit();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion Designer

        /// <summary>
        /// ImportOrSyncNew opens on the page that chooses between one-time import and
        /// synchronization. The other values skip that page.
        /// </summary>
        public enum WizardStrategy
        {
            ImportOrSyncNew,
            /// <summary>
            /// Skips the choice page and finishes with a one-time import of users.
            /// </summary>
            Import,
            /// <summary>
            /// Edits a stored source; the constructor needs its id.
            /// </summary>
            SyncEdit,
            /// <summary>
            /// Creates a new source without showing the choice page.
            /// </summary>
            SyncAdd,
        }

        /// <summary>
        /// One wizard page: Load shows it, and the buttons move currentStage or finish.
        /// </summary>
        private class Stage
        {
            /// <summary>
            /// Called by buttonBack_Click while this page is current.
            /// </summary>
            public Action BackButton { get; set; }
            /// <summary>
            /// Called by buttonSelect_Click while this page is current.
            /// </summary>
            public Action NextButton { get; set; }
            /// <summary>
            /// Shows this page. It is called by the neighbouring page's handlers and, for stage 0,
            /// by the form's Load event.
            /// </summary>
            public Action Load { get; set; }
        }

        /// <summary>
        /// Grid row for one directory group. It passes the group's fields through, adds the check
        /// and licence type the wizard keeps per row, and strips the display names for one-line
        /// cells.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private class GroupWrap
        {
            /// <summary>
            /// The same resource strings fill the licence drop-down list, and LicenceDisplay
            /// matches them exactly.
            /// </summary>
            private static readonly string remoteSupport = Properties.Resources.DWGUICODE_DK0_1;
            private static readonly string miniRemoteControl = Properties.Resources.DWGUICODE_DK0_2;

            /// <summary>
            /// Each pass-through setter writes straight to the wrapped group.
            /// </summary>
            [SuppressMessage("Microsoft.Security", "CA2118:ReviewSuppressUnmanagedCodeSecurityUsage", Justification = "Phantom warning")]
            public string DistinguishedName
            {
                get { return Group.DistinguishedName; }
                set { Group.DistinguishedName = value; }
            }

            public string CanonicalName
            {
                // The getter returns the cleaned form and the setter stores the raw value, so a
                // read after a write can differ: setting "corp/a\nb" reads back as "ab".
                get { return RemoveNewLine(RemoveRootFromPath(Group.CanonicalName)); }
                set { Group.CanonicalName = value; }
            }

            public string Name
            {
                // The search filter reads Group.Name directly, so it still sees any line breaks
                // this getter removes.
                get { return RemoveNewLine(Group.Name); }
                set { Group.Name = value; }
            }

            public string Description
            {
                get { return Group.Description; }
                set { Group.Description = value; }
            }

            public string SID
            {
                get { return Group.SID; }
                set { Group.SID = value; }
            }

            /// <summary>
            /// A group GUID that is not a valid GUID string reads as Guid.Empty. All such groups
            /// then share one key.
            /// </summary>
            public Guid GUID
            {
                get
                {
                    Guid guid;
                    if (Guid.TryParse(Group.GUID, out guid))
                    {
                        return guid;
                    }

                    _log.DebugFormat("Not able to parse GUID from string: '{0}'", Group.GUID);
                    return Guid.Empty;
                }
                // Stores the standard hyphenated string form of the Guid, which the getter parses
                // back.
                set { Group.GUID = value.ToString(); }
            }

            public string LicenceDisplay
            {
                get
                {
                    if (LicenceType == LicensedUser.UserLicenseType.DRS)
                    {
                        return remoteSupport;
                    }
                    if (LicenceType == LicensedUser.UserLicenseType.MRC)
                    {
                        return miniRemoteControl;
                    }

                    // Any other licence type shows as an empty cell. In the setter, text that
                    // matches neither string leaves LicenceType unchanged.
                    return string.Empty;
                }
                // The licence drop-down writes the chosen item text here; only an exact,
                // case-sensitive match changes LicenceType.
                set
                {
                    if (value == remoteSupport)
                    {
                        LicenceType = LicensedUser.UserLicenseType.DRS;
                    }
                    if (value == miniRemoteControl)
                    {
                        LicenceType = LicensedUser.UserLicenseType.MRC;
                    }
                }
            }

            /// <summary>
            /// Defaults to DRS in the constructor. It is read by the licence check, the import
            /// pairs and the sync group saves.
            /// </summary>
            public LicensedUser.UserLicenseType LicenceType { get; set; }
            /// <summary>
            /// Toggled directly by the grid's click and Space handlers, and read by the licence
            /// page filter and every save step.
            /// </summary>
            public bool IsChecked { get; set; }
            /// <summary>
            /// Set once in the constructor; the pass-through properties read and write through it.
            /// </summary>
            public IDirectoryGroup Group { get; private set; }

            public GroupWrap(IDirectoryGroup group)
            {
                Group = group;
                // New rows default to the driverless remote support licence.
                LicenceType = LicensedUser.UserLicenseType.DRS;
            }

            private string RemoveRootFromPath(string path)
            {
                if (path == null)
                {
                    return null;
                }
                // Drops the first path segment: "corp.local/Users/Admins" gives "Users/Admins",
                // and a path with no '/' gives "".
                return string.Join("/", path.Split('/').Skip(1));
            }

            private string RemoveNewLine(string text)
            {
                if (text == null)
                {
                    return null;
                }
                // Removes CR and LF so multi-line names fit on one grid row. The underlying Group
                // keeps the original text.
                return text.Replace("\r", string.Empty).Replace("\n", string.Empty);
            }
        }
    }
}
