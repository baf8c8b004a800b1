/*
 * Lets the operator pick directory groups through an LDAP wizard and a destination host folder,
 * then imports those groups as host lists on a background task. The constructor fills the folder
 * combo box with the global root followed by all its descendant folders. Browse stores the
 * connection and the chosen groups. Import disables the inputs and starts a task that reads the
 * selected folder on the UI thread, runs the observable import behind a progress form, reports the
 * outcome and sets DialogResult. The second namespace holds plain license-case records that pair
 * DRS and MRC status masks, with per-product display flags and an optional message override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.BusinessObjects.Observables;
using TelneLor.Server.Common;
using TelneLor.Server.Common.WinControls;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public class ImportHostsADForm : Form
    {
        /// <summary>
        /// Used both as the text box MaxLength and as the limit in TruncateText, so the joined
        /// group names always fit the box.
        /// </summary>
        private const int MAX_TEXTBOX_LENGTH = 5460;
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Set to true once the form starts closing; Status reads it to choose between the cancel
        /// log line and the warning.
        /// </summary>
        private bool cancel;

        /// <summary>
        /// connection and groups are written only by buttonBrowse_Click and read later by Import on
        /// a worker thread.
        /// </summary>
        private LdapConnectionInfo connection;

        private IEnumerable<IDirectoryGroup> groups;

        /// <summary>
        /// Starts as an empty list and is replaced only when the import returns OK, so after any
        /// other outcome it is still empty.
        /// </summary>
        public IEnumerable<Guid> ImportedHosts { get; private set; }

        public ImportHostsADForm(Guid? selectedFolderId)
        {
            InitializeComponent();

            textGroupName.MaxLength = MAX_TEXTBOX_LENGTH;
            // The item property names must match the DisplayMember and ValueMember strings below,
            // or binding by SelectedValue finds nothing.
            destinationFolderCombobox.DataSource = GetFolderList();
            destinationFolderCombobox.DisplayMember = "DisplayName";
            destinationFolderCombobox.ValueMember = "FolderId";
            if (selectedFolderId != null)
            {
                destinationFolderCombobox.SelectedValue = selectedFolderId;
            }
            else
            {
                // GetFolderList always puts the root first, so index 0 exists and selects the
                // root.
                destinationFolderCombobox.SelectedIndex = 0;
            }

            ImportedHosts = new List<Guid>();
        }

        /// <summary>
        /// Builds the combo box items with the root first, then every descendant from
        /// GetSubFolders. The Select is deferred, so the folder lookups actually run when AddRange
        /// enumerates it.
        /// </summary>
        private IList<FolderEntity> GetFolderList()
        {
            var rootFolder = HostList.GetGlobalRoot();
            var folderList = GetSubFolders(rootFolder.HostListId).Select(
                item => new FolderEntity
                        {
                            DisplayName = item.FolderName,
                            FolderId = item.HostListId
                        });
            var folderEntities = new List<FolderEntity>();
            folderEntities.Add(
                new FolderEntity
                    {
                        FolderId = rootFolder.HostListId,
                        DisplayName = rootFolder.FolderName
                    }
                );
            folderEntities.AddRange(folderList);
            return folderEntities;
        }

        /// <summary>
        /// Returns direct children first, then each child's own descendants. For root R with
        /// children A and B, where A holds A1 and B holds B1, the order is A, B, A1, B1. A folder
        /// that cannot be found yields an empty sequence, which ends the recursion.
        /// </summary>
        private IEnumerable<HostFolderInfo> GetSubFolders(Guid folderId)
        {
            var hostFolder = HostList.GetFolder(folderId);
            if (hostFolder == null)
            {
                return Enumerable.Empty<HostFolderInfo>();
            }

            var childrenFolders = hostFolder.Subfolders.SelectMany(subFolder => GetSubFolders(subFolder.HostListId));
            return hostFolder.Subfolders.Union(childrenFolders);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (var dialog = new SelectADGroupWizard(SelectADGroupWizard.ImportEntityType.Host))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    connection = dialog.Connection;
                    groups = dialog.SelectedGroups;
                    // The names are joined with ", " and then cut so that a long selection still
                    // fits the read-only box.
                    textGroupName.Text = TruncateText(string.Join(", ", groups.Select(o => o.Name)));
                }
            }
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            // The designer gives buttonImport DialogResult OK, which would close the modal dialog
            // at once. Resetting it to None keeps the form open while the task runs, and Import
            // sets the final result later.
            DialogResult = DialogResult.None;

            if (groups == null || !groups.Any())
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_OK0_71, Text);
                return;
            }

            // These controls and the control box stay disabled until Import's finally block, so
            // the user can neither close the form nor start a second import mid-run.
            textGroupName.Enabled = false;
            buttonCancel.Enabled = false;
            buttonImport.Enabled = false;
            buttonBrowse.Enabled = false;
            ControlBox = false;

            // Import runs off the UI thread, which is why every control access inside it goes
            // through InvokeControlAction.
            Task.Factory.StartNew(Import);

            return;
        }

        private void Import()
        {
            DialogResult result = DialogResult.None;
            try
            {
                // Guid.Empty means no folder item is selected. In that case the import is skipped
                // and the result depends only on what ImportedHosts already holds.
                Guid destinationFolderId = GetDestinationFolderId();

                if (destinationFolderId != Guid.Empty)
                {
                        // Actual import
                        _log.InfoFormat("Calling ImportHostlistsFrom method with list of {0} groups.", groups.Count());
                        var observableTicket = HostlistADImport.ObservableImportHostlistsFrom(connection, groups.ToList(), destinationFolderId);

                        // The State of the returned result picks exactly one message below.
                        var importResult = ObserverProgressForm.ObserveWithProgressBar(observableTicket,null, true,
                            Resources.DWGUICODE_OF0_17,
                            Resources.DWGUICODE_OF0_18, false);

                        _log.InfoFormat("ImportHostlistsFrom returns status '{0}'.", importResult.State);

                        switch (importResult.State)
                        {
                            case HostlistADImport.ResponseState.OK:
                                {
                                    ImportedHosts = importResult.ImportedHostlists;
                                    var imported = ImportedHosts.Count();
                                    var total = ImportedHosts.Count();
                                    _log.InfoFormat("Successfully imported {0} out of {1} host(s).", imported, total);
                                    MessageBox.Show(string.Format(Resources.DWGUICODE_OK0_112, imported, total),
                                                                Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    break;
                                }
                            // On the error states ImportedHosts keeps its empty value, so the
                            // result computed after the switch is Cancel.
                            case HostlistADImport.ResponseState.InvalidCredentials:
                                {
                                    Utils.ShowAppErrorMessage(Resources.DWGUICODE_OK0_76);
                                    break;
                                }
                            case HostlistADImport.ResponseState.ServerUnavailable:
                            {
                                Utils.ShowAppErrorMessage(Resources.DWGUICODE_OF0_14);
                                break;
                            }
                        case HostlistADImport.ResponseState.InternalError:
                            {
                                Utils.ShowAppErrorMessage(Resources.DWGUICODE_OF0_15);
                                break;
                            }
                            // Any other state throws. The catch below logs it and shows it, and
                            // result stays None.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }

                // OK only when at least one host list was imported; otherwise Cancel.
                result = ImportedHosts.Any() ? DialogResult.OK : DialogResult.Cancel;
            }
            catch (Exception ex)
            {
                // result is still None here, so the dialog stays open and the user can retry after
                // the error dialog.
                _log.Error("Exception occured durring importing hosts from AD into the Central Server.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex);
            }
            finally
            {
                // Restores the inputs on the UI thread whether the import succeeded, failed or
                // threw.
                this.InvokeControlAction(
                    () =>
                    {
                        textGroupName.Enabled = true;
                        buttonCancel.Enabled = true;
                        buttonImport.Enabled = true;
                        buttonBrowse.Enabled = true;
                        ControlBox = true;
                    });
            }

            // OK or Cancel closes the modal dialog; None leaves it open.
            DialogResult = result;
        }

        /// <summary>
        /// result is captured by the lambda and read after InvokeControlAction returns, so the
        /// value depends on that call having run the lambda by then. Without a FolderEntity
        /// selected it stays Guid.Empty.
        /// </summary>
        private Guid GetDestinationFolderId()
        {
            Guid result = Guid.Empty;
            this.InvokeControlAction(() =>
                {
                    var item = destinationFolderCombobox.SelectedItem as FolderEntity;
                    if (item != null)
                    {
                        result = item.FolderId;
                    }
                });

            return result;
        }

        /// <summary>
        /// Shows the progress form owned by this dialog, marshalled onto the UI thread.
        /// </summary>
        private void ComputerSearch(ProgressForm progressForm)
        {
            this.InvokeControlAction(() => progressForm.Show(this));
        }

        /// <summary>
        /// Logs the counts and, only when nothing was imported out of a nonzero total, shows a
        /// message. For example, imported 0 of total 5 without cancel shows the warning, while 0 of
        /// 0 shows nothing.
        /// </summary>
        private void Status(int imported, int total)
        {
            this.InvokeControlAction(
                () =>
                {
                    _log.InfoFormat("Successfully imported {0} out of {1} host(s).", imported, total);

                    if (cancel)
                    {
                        _log.InfoFormat("Importing has been canceled");
                    }

                    if (imported == 0 && total != 0)
                    {
                        if (!cancel)
                        {
                            Utils.ShowAppWarningMessage(Resources.DWGUICODE_OK0_113);
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.DWGUICODE_OK0_112, imported, total), Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                });
        }

        /// <summary>
        /// Asks a Yes/No question with the host count. On Yes it shows the progress form before
        /// returning true. result starts at No, so the method returns false unless the user
        /// answered Yes.
        /// </summary>
        private bool Confirmation(ProgressForm progressForm, int hostsCount)
        {
            DialogResult result = DialogResult.No;
            this.InvokeControlAction(
                () =>
                {
                    result = MessageBox.Show(string.Format(Resources.DWGUICODE_OK0_111, hostsCount),
                        Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);


                    if (result == DialogResult.Yes)
                    {
                        progressForm.Show(this);
                    }
                }
            );
            return result == DialogResult.Yes;
        }

        /// <summary>
        /// Wired to FormClosing in InitializeComponent, so any way of closing the form sets the
        /// cancel flag.
        /// </summary>
        private void ImportLicensedUsersADForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            cancel = true;
        }

        /// <summary>
        /// Opens the resource string through the shell. A failure is only logged, so the form keeps
        /// working.
        /// </summary>
        private void linkLabelKnowledgeBase_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(Resources.DWGUICODE_OK0_116);
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during openning Learn more link", ex);
            }
        }

        /// <summary>
        /// Example: a 6000-character string becomes its first 5455 characters plus " ..." (4
        /// characters), 5459 in all, under the 5460 limit.
        /// </summary>
        private string TruncateText(string text)
        {
            if (text.Length > MAX_TEXTBOX_LENGTH)
            {
                return text.Substring(0, MAX_TEXTBOX_LENGTH - 5) + " ...";
            }

            return text;
        }

        /// <summary>
        /// A binding item for the combo box. Its property names are the strings given to
        /// DisplayMember and ValueMember.
        /// </summary>
        private class FolderEntity
        {
            public string DisplayName { get; set; }

            public Guid FolderId { get; set; }
        }

        /// <summary>
        /// Disposes the designer container only when it exists and disposal is explicit, then lets
        /// the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. buttonImport is both the AcceptButton and an OK-result button, which is
        /// why buttonImport_Click resets DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportHostsADForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonImport = new Infragistics.Win.Misc.UltraButton();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.textGroupName = new System.Windows.Forms.TextBox();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.linkLabelKnowledgeBase = new System.Windows.Forms.LinkLabel();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.buttonBrowse = new Infragistics.Win.Misc.UltraButton();
            this.destinationFolderCombobox = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.ultraPictureBox1);
            this.panel1.Controls.Add(this.label1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ultraPictureBox1
            // 
            this.ultraPictureBox1.BorderShadowColor = System.Drawing.Color.Empty;
            this.ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.Etched;
            this.ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
            resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
            this.ultraPictureBox1.Name = "ultraPictureBox1";
            this.ultraPictureBox1.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.ultraPictureBox1.UseAppStyling = false;
            this.ultraPictureBox1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraPictureBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonImport
            // 
            resources.ApplyResources(this.buttonImport, "buttonImport");
            this.buttonImport.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // ultraLabel3
            // 
            resources.ApplyResources(this.ultraLabel3, "ultraLabel3");
            this.ultraLabel3.Name = "ultraLabel3";
            // 
            // textGroupName
            // 
            resources.ApplyResources(this.textGroupName, "textGroupName");
            this.textGroupName.Name = "textGroupName";
            this.textGroupName.ReadOnly = true;
            // 
            // ultraLabel2
            // 
            resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
            this.ultraLabel2.Name = "ultraLabel2";
            // 
            // linkLabelKnowledgeBase
            // 
            resources.ApplyResources(this.linkLabelKnowledgeBase, "linkLabelKnowledgeBase");
            this.linkLabelKnowledgeBase.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelKnowledgeBase.Name = "linkLabelKnowledgeBase";
            this.linkLabelKnowledgeBase.TabStop = true;
            this.linkLabelKnowledgeBase.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelKnowledgeBase_LinkClicked);
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            this.ultraLabel1.Name = "ultraLabel1";
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // destinationFolderCombobox
            // 
            this.destinationFolderCombobox.FormattingEnabled = true;
            resources.ApplyResources(this.destinationFolderCombobox, "destinationFolderCombobox");
            this.destinationFolderCombobox.Name = "destinationFolderCombobox";
            // 
            // ImportHostsADForm
            // 
            this.AcceptButton = this.buttonImport;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.destinationFolderCombobox);
            this.Controls.Add(this.ultraLabel3);
            this.Controls.Add(this.textGroupName);
            this.Controls.Add(this.ultraLabel2);
            this.Controls.Add(this.linkLabelKnowledgeBase);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportHostsADForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImportLicensedUsersADForm_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.Misc.UltraButton buttonImport;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private System.Windows.Forms.Label labelSeparator;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private System.Windows.Forms.TextBox textGroupName;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private System.Windows.Forms.LinkLabel linkLabelKnowledgeBase;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraButton buttonBrowse;
        private System.Windows.Forms.Label label1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.ComboBox destinationFolderCombobox;

        #endregion
    }
}

namespace TelneLor.Server.AdminConsole.RoleCentralServer.Licensing
{
    #region LicenseCase

    /// <summary>
    /// A plain record that pairs a DRS status mask with an MRC status mask. Both default to the
    /// enum's zero value until set.
    /// </summary>
    internal class LicenseCase
    {
        private LicenseStatusMask drsConditionMask;

        private LicenseStatusMask mrcConditionMask;

        /// <summary>
        /// Gets or sets DRS condition mask
        /// </summary>
        public LicenseStatusMask DrsConditionMask
        {
            get { return drsConditionMask; }
            set { drsConditionMask = value; }
        }

        /// <summary>
        /// Gets or sets  MRC condition mask
        /// </summary>
        public LicenseStatusMask MrcConditionMask
        {
            get { return mrcConditionMask; }
            set { mrcConditionMask = value; }
        }
    }

    /// <summary>
    /// This class extends LicenseCase 
    /// It contains additional display message related fields
    /// </summary>
    internal class DisplayLicenseCase : LicenseCase
    {
        /// <summary>
        /// Both display flags start true, so each product's message is shown unless a case turns it
        /// off.
        /// </summary>
        private bool drsDisplayMessage = true;

        private bool mrcDisplayMessage = true;

        /// <summary>
        /// Null by default; the property only stores the text and does not apply it.
        /// </summary>
        private string messageOverride;

        /// <summary>
        /// Gets or sets whether the DRS message is displayed
        /// </summary>
        public bool DrsDisplayMessage
        {
            get { return drsDisplayMessage; }
            set { drsDisplayMessage = value; }
        }

        /// <summary>
        /// Gets or sets whether the MRC message is displayed
        /// </summary>
        public bool MrcDisplayMessage
        {
            get { return mrcDisplayMessage; }
            set { mrcDisplayMessage = value; }
        }

        /// <summary>
        /// Overrides default message
        /// </summary>
        public string MessageOverride
        {
            get { return messageOverride; }
            set { messageOverride = value; }
        }
    }

    #endregion
}
