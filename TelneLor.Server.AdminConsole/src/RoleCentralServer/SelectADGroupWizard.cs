/*
 * Runs a two-step modal dialog that connects to an LDAP directory, lists its groups and returns
 * the ones the user checks. The stages list holds the Load, Back and Next actions for a server
 * step and a group step, and currentStage indexes it. The Select and Back buttons call the current
 * stage's actions, and the form's Load event runs stage 0. The group step copies the inputs into
 * Connection, fetches groups under a progress form and wraps each one in GroupWrap for the grid.
 * Its Next action publishes the checked groups through SelectedGroups and closes with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using TelneLor.Server.BusinessObjects.Observables;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using TelneLor.Server.AdminConsole.Properties;
using Infragistics.Win.UltraWinEditors;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    /// <summary>
    /// Represents GUI for importing LDAP groups.
    /// </summary>
    public partial class SelectADGroupWizard : Form
    {
        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Port written into the port box for a new connection and when SSL is unchecked;
        /// DefaultSecurePort is written when SSL is checked.
        /// </summary>
        const ushort DefaultPort = 389;
        const ushort DefaultSecurePort = 636;

        /// <summary>
        /// Item indexes of ultraOptionSetLocation. Only CustomDomainOption enables the connection
        /// inputs, makes the server step validate them and makes the group step copy them into
        /// Connection.
        /// </summary>
        const byte LocalDomainOption = 0;
        const byte CustomDomainOption = 1;

        /// <summary>
        /// Must match both the grid column key defined in the designer and the GroupWrap.IsChecked
        /// property, because the grid binds columns to properties by name.
        /// </summary>
        const string SelectionColumnKey = "IsChecked";
        /// <summary>
        /// Index into stages: 0 is the server step and 1 is the group step. ServerStageNext
        /// increments it and GroupStageBack decrements it.
        /// </summary>
        int currentStage;
        List<Stage> stages;
        bool suppressSort;
        /// <summary>
        /// Full unfiltered result of the last successful fetch, or null after a failed one. The
        /// search filter and GroupStageNext both read it, so check marks survive filtering.
        /// </summary>
        ICollection<GroupWrap> allFindGroups;
        /// <summary>
        /// Set only in edit mode; its GUIDs decide which fetched groups start out checked.
        /// </summary>
        IEnumerable<Guid> previousSelectedGUIDs;

        /// <summary>
        /// Caption for the group step, chosen by the entity type passed to the constructor.
        /// </summary>
        static IDictionary<ImportEntityType, string> typeMapper = new Dictionary<ImportEntityType, string>()
        {
            { ImportEntityType.User , Resources.DWGUICODE_RS0_5},
            { ImportEntityType.Host , Resources.DWGUICODE_RS0_6},
        };

        /// <summary>
        /// Represents one step of the wizard with its load and button actions.
        /// </summary>
        private class Stage
        {
            public Action BackButton { get; set; }
            public Action NextButton { get; set; }
            public Action Load { get; set; }
        }

        /// <summary>
        /// Represents which type of extity should be imported
        /// </summary>
        public enum ImportEntityType
        {
            /// <summary>
            /// All users in AD
            /// </summary>
            User,

            /// <summary>
            /// All computers in AD
            /// </summary>
            Host
        }

        /// <summary>
        /// Adapts a directory group for grid binding. It adds an IsChecked flag that is kept only
        /// on the wrapper. Setters write through to the wrapped group, while the Name and
        /// CanonicalName getters return cleaned text.
        /// </summary>
        private class GroupWrap
        {
            public string DistinguishedName
            {
                get { return Group.DistinguishedName; }
                set { Group.DistinguishedName = value;}
            }

            public string CanonicalName
            {
                // Drops the first path segment and strips line breaks; for example
                // "root/Groups/Sales" is shown as "Groups/Sales".
                get { return RemoveNewLine(RemoveRootFromPath(Group.CanonicalName)); }
                set { Group.CanonicalName = value; }
            }

            public string Name
            {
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

            public Guid GUID
            {
                // A null or unparsable GUID string yields Guid.Empty instead of throwing.
                get
                {
                    Guid createdGUID;
                    return Guid.TryParse(Group.GUID, out createdGUID) ? createdGUID : Guid.Empty;
                }
                set { Group.GUID = value.ToString(); }
            }

            public bool IsChecked { get; set; }
            public IDirectoryGroup Group { get; private set; }

            public GroupWrap(IDirectoryGroup group)
            {
                Group = group;
            }

            private string RemoveRootFromPath(string path)
            {
                if (path == null)
                    return null;

                // Example: "a/b/c" splits to ["a","b","c"], skips "a" and joins to "b/c"; a path
                // with no slash becomes an empty string.
                return string.Join("/", path.Split('/').Skip(1));
            }

            private string RemoveNewLine(string text)
            {
                if (text == null)
                    return null;

                // Removes LF and CR characters so each value renders on a single grid line.
                return text.Replace("\x0A", string.Empty).Replace("\x0D", string.Empty);
            }
        }

        /// <summary>
        /// Creates the wizard for the given entity type with a new connection.
        /// </summary>
        /// <param name="entityType"></param>
        public SelectADGroupWizard(ImportEntityType entityType)
            : this(entityType, null, null)
        {
        }

        /// <summary>
        /// Creates the wizard for the given entity type, connection and initially selected group GUIDs.
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="connection"></param>
        /// <param name="selectedGUIDs"></param>
        public SelectADGroupWizard(ImportEntityType entityType, LdapConnectionInfo connection, IEnumerable<Guid> selectedGUIDs)
        {
            // Must run first because the rest of the constructor writes into the designer-created
            // controls.
            InitializeComponent();
            // Add-new mode: previousSelectedGUIDs stays null, so no fetched group is pre-checked.
            if (connection == null)
            {
                Connection = new LdapConnectionInfo();
                textBoxPort.Text = DefaultPort.ToString();
                _log.InfoFormat("AD browser form was showed in 'add new' version.");
            }
            else
            {
                previousSelectedGUIDs = selectedGUIDs;
                _log.InfoFormat("AD browser form was showed in edit version for host name {0} with {1} initialy selected groups.", connection.Host, selectedGUIDs == null ? 0 : selectedGUIDs.Count());
                Connection = connection;
                textServer.Text      = Connection.Host;
                textUserName.Text    = Connection.Username;
                textPassword.Text    = Connection.Password;
                ultraCheckBoxSSL.Checked = Connection.LayerSecurity == LdapConnectionInfo.SecurityLayerType.LDAPS;
                // Assigned after the SSL checkbox because setting Checked can raise
                // CheckedChanged, which overwrites the port box with a default; this line restores
                // the stored port.
                textBoxPort.Text     = Connection.Port.ToString();
            }
            
            Load += SelectADGroupWizard_Load;

            // Subscribed before CheckedIndex is assigned so that a change made here also sets the
            // enabled state of the connection inputs.
            ultraOptionSetLocation.ValueChanged += ultraOptionSetLocation_ValueChanged;
            if (string.IsNullOrWhiteSpace(Connection.Host))
            {
                ultraOptionSetLocation.CheckedIndex = LocalDomainOption;
            }
            else
            {
                ultraOptionSetLocation.CheckedIndex = CustomDomainOption;
            }

            // List order must match currentStage: the server step at index 0 and the group step at
            // index 1.
            stages = new List<Stage>
            {
                new Stage
                {
                    Load = ServerStageLoad,
                    BackButton = ServerStageBack,
                    NextButton = ServerStageNext,
                },
                new Stage
                {
                    Load = GroupStageLoad,
                    BackButton = GroupStageBack,
                    NextButton = GroupStageNext,
                }
            };

            ultraLabelGroupCaption.Text = typeMapper.GetValue(entityType);
            currentStage = 0;
        }

        /// <summary>
        /// Back is disabled because this is the first step, which is why ServerStageBack can stay
        /// empty.
        /// </summary>
        private void ServerStageLoad()
        {
            buttonBack.Enabled = false;
            buttonSelect.Text = Resources.DWGUICODE_OK0_74;
            ultraLabelStateServer.Appearance.FontData.Bold = DefaultableBoolean.True;
            ultraLabelStateGroups.Appearance.FontData.Bold = DefaultableBoolean.False;

            panelGroup.Visible = false;
            panelServer.Visible = true;
        }

        private void ServerStageBack()
        {
        }

        /// <summary>
        /// Validates the inputs only in custom mode. The port must parse as a ushort (0 to 65535),
        /// so "70000" or "" is rejected and the wizard stays on this step. Advancing calls the
        /// group stage's Load directly, which fetches the groups, and then activates the first
        /// visible row so keyboard selection works at once.
        /// </summary>
        private void ServerStageNext()
        {
            ushort port;
            if (ultraOptionSetLocation.CheckedIndex == CustomDomainOption)
            {
                if (String.IsNullOrEmpty(textServer.Text))
                {
                    Utils.ShowAppWarningMessage(Resources.DWGUICODE_LK0_18);
                    return;
                }

                if (!ushort.TryParse(textBoxPort.Text, out port) )
                {
                    Utils.ShowAppWarningMessage(Resources.DWGUICODE_LK0_19);
                    return;
                }
            }

            currentStage++;
            stages[currentStage].Load();

            //Select first appered group
            var firstGroup = this.ultraGridGroups.Rows.FirstVisibleCardRow;
            if (firstGroup != null)
            {
                firstGroup.Activate();
                firstGroup.Selected = true;
                this.ultraGridGroups.Focus();
            }
        }

        /// <summary>
        /// Copies the inputs into Connection in custom mode, or replaces Connection with a default
        /// instance otherwise, then fetches the groups. Any exception is logged and shown, and the
        /// wizard stays on the group step.
        /// </summary>
        private void GroupStageLoad()
        {
            try
            {
                buttonBack.Enabled = true;
                buttonSelect.Text = Resources.DWGUICODE_OK0_75;
                ultraLabelStateServer.Appearance.FontData.Bold = DefaultableBoolean.False;
                ultraLabelStateGroups.Appearance.FontData.Bold = DefaultableBoolean.True;

                panelServer.Visible = false;
                panelGroup.Visible = true;

                if (ultraOptionSetLocation.CheckedIndex == CustomDomainOption)
                {
                    Connection.Username = textUserName.Text;
                    Connection.Password = textPassword.Text;
                    Connection.Host     = textServer.Text;
                    // On the normal path this does not throw: ServerStageNext, which advances to
                    // this stage, already checked the port with TryParse in the same mode.
                    Connection.Port     = ushort.Parse(textBoxPort.Text);
                    Connection.LayerSecurity  = ultraCheckBoxSSL.Checked ? LdapConnectionInfo.SecurityLayerType.LDAPS: LdapConnectionInfo.SecurityLayerType.None;
                }
                else
                {
                    // The caller reading Connection afterwards sees this default instance, not the
                    // values typed in earlier.
                    Connection = new LdapConnectionInfo();
                }

                // At this point we want an empty grid while we refresh the contents.
                ShowGroups(Enumerable.Empty<GroupWrap>().ToList());

                var ldapGroupsResponder = LdapRequest.GetAllGroups(Connection);
                var result = ObserverProgressForm.ObserveWithProgressBar(ldapGroupsResponder, this, false, Resources.DWGUICODE_YS0_6, Resources.DWGUICODE_YS0_7, true);
                
                if (result.IsStateOK)
                {
                    // Inside the OK branch, LimitReached only adds a warning; the truncated groups
                    // are still shown.
                    if (result.State == LdapRequest.ResponseState.LimitReached)
                    {
                        _log.WarnFormat("Limit for founded groups has been reached and results are limited.");
                        Utils.ShowAppWarningMessage(string.Format(Resources.DWGUICODE_OF0_20, result.MaxGroupLimit));
                    }
                    _log.InfoFormat("Getting LDAP groups for server [{0}] succesfully returned {1} groups.", Connection.Host, result.ResponseValue.Count);
                    // Edit mode: a group starts checked when its parsed GUID is among the
                    // previously selected ones.
                    if (previousSelectedGUIDs != null)
                    {
                        this.allFindGroups = result.ResponseValue.Select(o =>
                        {
                            var createdWrapper = new GroupWrap(o);
                            createdWrapper.IsChecked = previousSelectedGUIDs.Contains(createdWrapper.GUID);
                            return createdWrapper;
                        }).ToList();
                    }
                    else
                    {
                        this.allFindGroups = result.ResponseValue.Select(o => new GroupWrap(o)).ToList();
                    }
                    ShowGroups(this.allFindGroups);
                }
                else
                {
                    // Cleared so that searching and Next find no groups after a failed fetch.
                    this.allFindGroups = null;
                    _log.InfoFormat("Getting LDAP groups for server [{0}] failed. Status: {1}", Connection.Host, result.State);
                    switch (result.State)
                    {
                        case LdapRequest.ResponseState.OK:
                            break;
                        case LdapRequest.ResponseState.InvalidCredentials:
                            Utils.ShowAppErrorMessage(Resources.DWGUICODE_PC0_15);
                            break;

                        case LdapRequest.ResponseState.UntrustedCertificate:
                            Utils.ShowAppErrorMessage(Resources.DWGUICODE_OF0_14);
                            break;
                        case LdapRequest.ResponseState.ServerUnavailable:
                            Utils.ShowAppErrorMessage(Resources.DWGUICODE_OF0_15);
                            break;
                        case LdapRequest.ResponseState.InternalError:
                            Utils.ShowAppErrorMessage(Resources.DWGUICODE_OF0_08);
                            break;
                        // An unlisted state throws; the catch below logs it and shows the
                        // exception dialog.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during loading AD groups", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Binds a new List copy of the given collection, but the GroupWrap objects themselves are
        /// shared with allFindGroups. Toggling a check in a filtered view therefore updates the
        /// full list. The header checkbox is then refreshed to match the new rows.
        /// </summary>
        private void ShowGroups(ICollection<GroupWrap> groups)
        {
            ultraGridGroups.SetDataBinding(groups == null ? null :groups.ToList(),
                                               null,
                                               true);
            this.UpdateCheckboxColumnHeaderState();
        }

        /// <summary>
        /// Returns to the server step; allFindGroups and its check marks are kept until the next
        /// fetch.
        /// </summary>
        private void GroupStageBack()
        {
            currentStage--;
            stages[currentStage].Load();
        }

        /// <summary>
        /// Reads checks from the full list, so checked groups hidden by the current search are
        /// still returned. With nothing checked, DialogResult stays None and the form stays open.
        /// Otherwise the wrapped IDirectoryGroup objects are published and setting OK closes the
        /// modal form.
        /// </summary>
        private void GroupStageNext()
        {
            try
            {
                var checkedItems = this.allFindGroups == null ? null : this.allFindGroups.Where(o => o.IsChecked).ToList();
                if (checkedItems == null || checkedItems.Count == 0)
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
                    MessageBox.Show(Resources.DWGUICODE_OK0_71, Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    return;
                }

                SelectedGroups = checkedItems.Select(o => o.Group);

                _log.InfoFormat("Leaving AD browser with {0} selected groups.", checkedItems.Count);

                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during getting selected groups", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Connection information
        /// </summary>
        public LdapConnectionInfo Connection { get; private set; }

        /// <summary>
        /// Get selected AD groups
        /// </summary>
        public IEnumerable<IDirectoryGroup> SelectedGroups { get; private set; }

        /// <summary>
        /// Runs once when the form is first shown; currentStage is 0 then, so the server step is
        /// displayed.
        /// </summary>
        private void SelectADGroupWizard_Load(object sender, EventArgs e)
        {
            stages[currentStage].Load();
        }

        /// <summary>
        /// Select is also the form's AcceptButton, so Enter performs the current stage's Next
        /// action.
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
        /// Connection inputs are editable only when the custom option is chosen.
        /// </summary>
        private void ultraOptionSetLocation_ValueChanged(object sender, EventArgs e)
        {
            bool isEditable = ultraOptionSetLocation.CheckedIndex == CustomDomainOption;
            textPassword.Enabled  = isEditable;
            textUserName.Enabled  = isEditable;
            textServer.Enabled    = isEditable;
            textBoxPort.Enabled   = isEditable;
            ultraCheckBoxSSL.Enabled = isEditable;
        }

        /// <summary>
        /// Case-insensitive substring match on the raw group name, run on every edit. For example
        /// "adm" matches "Domain Admins". An empty search matches every group because Contains("")
        /// is true.
        /// </summary>
        private void ultraTextSearch_ValueChanged(object sender, EventArgs e)
        {
            if (this.allFindGroups != null)
            {
                ShowGroups(
                    this.allFindGroups.Where(
                        o => o.Group.Name.ToLowerInvariant().Contains(this.ultraTextSearch.Text.ToLowerInvariant())).
                        ToList());
            }
        }

        /// <summary>
        /// Clearing the text raises ValueChanged, which restores the full list.
        /// </summary>
        private void ultraTextSearch_EditorButtonClick(object sender, EditorButtonEventArgs e)
        {
            ultraTextSearch.Text = String.Empty;
        }

        /// <summary>
        /// Space toggles the first selected row. The grid is refreshed explicitly because GroupWrap
        /// raises no change notifications, and the header checkbox is then resynchronized.
        /// </summary>
        private void ultraGridGroups_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space && ultraGridGroups.Selected.Rows.Count > 0)
            {
                var group = ultraGridGroups.Selected.Rows[0].ListObject as GroupWrap;
                group.IsChecked = !group.IsChecked;
                this.ultraGridGroups.Refresh();
                this.UpdateCheckboxColumnHeaderState();
            }
        }

        /// <summary>
        /// Switching SSL replaces whatever port was typed with the matching default.
        /// </summary>
        private void ultraCheckBoxSSL_CheckedChanged(object sender, EventArgs e)
        {
            if (ultraCheckBoxSSL.Checked)
            {
                this.textBoxPort.Text = SelectADGroupWizard.DefaultSecurePort.ToString();
            }
            else
            {
                this.textBoxPort.Text = SelectADGroupWizard.DefaultPort.ToString();
            }
        }

        /// <summary>
        /// A click in the selection column toggles the flag and cancels activation, so the cell
        /// never enters edit mode. The row is selected instead, which Space handling relies on.
        /// </summary>
        private void ultraGridGroups_BeforeCellActivate(object sender, CancelableCellEventArgs e)
        {
            if (e.Cell.Column.Key == SelectADGroupWizard.SelectionColumnKey)
            {
                var group = e.Cell.Row.ListObject as GroupWrap;
                group.IsChecked = !group.IsChecked;
                e.Cancel = true;
                ((GridItemBase)e.Cell.Row).Selected = true;
                this.UpdateCheckboxColumnHeaderState();
            }
        }

        /// <summary>
        /// Switching synchronization off and back on makes the header checkbox recompute its state
        /// from the rows' current values.
        /// </summary>
        private void UpdateCheckboxColumnHeaderState()
        {
            UltraGridColumn headerColumn = this.ultraGridGroups.DisplayLayout.Bands[0].Columns[SelectionColumnKey];

            headerColumn.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.None;
            headerColumn.Header.CheckBoxSynchronization = HeaderCheckBoxSynchronization.Band;
        }

        /// <summary>
        /// Closing without setting a result goes through FormClosing, which asks for confirmation.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Asks only when the result is Cancel, so the OK close from GroupStageNext is not
        /// questioned. Answering No keeps the form open.
        /// </summary>
        private void SelectADGroupWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.Cancel)
            {
                if (MessageBox.Show(Resources.DWGUICODE_PC0_12, Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
