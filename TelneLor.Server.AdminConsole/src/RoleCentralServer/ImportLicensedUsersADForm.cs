/*
 * Lets an operator pick directory groups, a default password and a license type, then imports the
 * groups' users as licensed users on a background task. The Browse handler stores the chosen
 * connection and group SIDs, and the Import handler checks them, locks the inputs and starts
 * Import. Import calls ImportExportLicensedUsers.ImportAD with callbacks: Confirmation runs before
 * the import, progress updates go to a ProgressForm, and Status reports totals, each reaching the
 * UI thread through Invoke. The progress form, the caller's token and closing this form all set
 * the shared cancel flag, which ImportAD receives by reference. The result lands in ImportedUsers
 * and decides the DialogResult.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using static TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public class ImportLicensedUsersADForm : Form
    {
        /// <summary>
        /// Starts as an empty list and is replaced by ImportAD's result, which Import turns into an
        /// empty sequence if it is null.
        /// </summary>
        public IEnumerable<Guid> ImportedUsers { get; private set; }
        /// <summary>
        /// Shared between the UI thread and the import task. ImportAD gets it by ref, so later
        /// writes to this field reach the running import.
        /// </summary>
        private bool cancel = false;
        /// <summary>
        /// Token from the caller. It can stop the task from starting and is folded into cancel on
        /// each progress report.
        /// </summary>
        private CancellationToken cancellationToken;
        private LdapConnectionInfo connection;
        private IEnumerable<string> groups;
        private static readonly ISWLogger _log = new SWLogger();
        private static readonly string learnMoreLink = Properties.Resources.DWGUICODE_AS0_38;

        private IContainer components;
        private Panel panel1;
        private UltraButton buttonImport;
        private UltraButton buttonCancel;
        private Label labelSeparator;
        private UltraLabel ultraLabel4;
        private TextBox textDefaultPassword;
        private UltraLabel ultraLabel3;
        private TextBox textGroupName;
        private UltraLabel ultraLabel2;
        private LinkLabel linkLabelKnowledgeBase;
        private UltraLabel ultraLabel1;
        private UltraButton buttonBrowse;
        private Label label1;
        private UltraPictureBox ultraPictureBox1;
        private UltraLabel ultraLabel5;
        private UltraComboEditor cmbDefaultLicense;

        public ImportLicensedUsersADForm(IEnumerable<UserLicenseType> availableLicenseTypes, CancellationToken cancellationToken)
        {
            InitializeComponent();
            this.cancellationToken = cancellationToken;
            textDefaultPassword.Text = "Password";

            foreach (UserLicenseType type in availableLicenseTypes)
            {
                cmbDefaultLicense.Items.Add(type);
            }

            // Makes the first supplied license type the default selection.
            cmbDefaultLicense.SelectedIndex = 0;

            ImportedUsers = new List<Guid>();
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (SelectADGroupWizard form = new SelectADGroupWizard(SelectADGroupWizard.ImportEntityType.User))
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                connection = form.Connection;
                // Keeps only the SIDs for the import. The names are joined with ", " purely for
                // display in the read-only text box.
                groups = from o in form.SelectedGroups select o.SID;
                textGroupName.Text = string.Join(", ", from o in form.SelectedGroups select o.Name);
            }
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            // The Import button has DialogResult.OK, which would close the dialog on click.
            // Resetting it to None keeps the form open while the import runs.
            DialogResult = DialogResult.None;

            // Refuses to start until Browse has produced at least one group.
            if (groups == null || groups.Count() == 0)
            {
                Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_OK0_71);
                return;
            }

            // The same text is passed as both the password and its confirmation.
            if (!CredentialsValidation.ValidatePasswords(textDefaultPassword.Text, textDefaultPassword.Text, Properties.Resources.DWGUICODE_OK0_10))
                return;

            // Locks every input and the close box so the settings cannot change while the task
            // reads them.
            textGroupName.Enabled = false;
            textDefaultPassword.Enabled = false;
            buttonCancel.Enabled = false;
            buttonImport.Enabled = false;
            buttonBrowse.Enabled = false;
            ControlBox = false;
            ProgressForm progressForm = new ProgressForm();
            // The progress form's cancel only raises the flag. ImportAD has to notice it.
            progressForm.OnCancelProgress += delegate(object dialogS, EventArgs dialogE) { cancel = true; };
            progressForm.Title = Properties.Resources.DWGUICODE_OK0_72;
            // Runs Import off the UI thread so the form stays responsive. All control updates from
            // that task go through Invoke.
            Task.Factory.StartNew(() => Import(progressForm), cancellationToken);
        }

        private void Import(ProgressForm progressForm)
        {
            try
            {
                var import = new ImportExportLicensedUsers();
                cancellationToken.ThrowIfCancellationRequested();

                // Reads the license chosen in the combo. The logged value makes it possible to
                // check later which type was applied.
                var licenseType = (UserLicenseType)cmbDefaultLicense.SelectedItem.DataValue;
                _log.DebugFormat("RoleCentralServer: Users will be imported with {0} licence type.", licenseType);

                this.ImportedUsers = import.ImportAD(null, null, null, 
                    groups, 
                    () => textDefaultPassword.Text, 
                    licenseType, 
                    ref cancel, 
                    usersCount => Confirmation(progressForm, usersCount),
                    percentage =>
                        {
                            // Merges the caller's token into the shared flag, so either source
                            // stops the import at its next check.
                            cancel |= cancellationToken.IsCancellationRequested;
                            this.Invoke((MethodInvoker)(() => { progressForm.Progress = percentage;}));
                        }, 
                        (imported, total) => Status(imported, total)
                    );

                // Controls are unlocked only when the import was not cancelled.
                if (!cancel)
                {
                    this.Invoke((MethodInvoker)(() =>
                    {
                        textGroupName.Enabled = true;
                        textDefaultPassword.Enabled = true;
                        buttonCancel.Enabled = true;
                        buttonImport.Enabled = true;
                        buttonBrowse.Enabled = true;
                        ControlBox = true;
                    }));
                }

                if (this.ImportedUsers == null)
                    this.ImportedUsers = Enumerable.Empty<Guid>();

                // Setting DialogResult closes the modal form. For example, 3 imported users give
                // OK, while none imported or a null result gives Cancel.
                this.DialogResult = this.ImportedUsers.Count() == 0 ? DialogResult.Cancel : DialogResult.OK;
            }
            catch(Exception e)
            {
                // Exceptions are logged and shown. This includes the
                // OperationCanceledException from the token check. DialogResult stays None and the
                // inputs are enabled again.
                _log.Error("Exception occured durring importing users from AD into the Central Server.", e);
                this.Invoke((MethodInvoker)(() =>
                {
                    progressForm.Close();
                    cancel = false;
                    textGroupName.Enabled = true;
                    textDefaultPassword.Enabled = true;
                    buttonCancel.Enabled = true;
                    buttonImport.Enabled = true;
                    buttonBrowse.Enabled = true;
                    ControlBox = true;
                    Utils.ShowAppErrorMessage(e.Message);
                }));
            }
        }

        /// <summary>
        /// Logs the totals and tells the user the outcome. With 0 of 5 imported it warns, unless
        /// cancelled. Any other case shows the counts, including 0 of 0.
        /// </summary>
        private void Status(int imported, int total)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                _log.InfoFormat("Successfully imported {0} out of {1} user(s).", imported, total);
                if (cancel)
                {
                    _log.InfoFormat("Importing has been canceled");
                }
                if (imported == 0 && total != 0)
                {
                    if (!cancel)
                    {
                        Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_OK0_59);
                    }
                }
                else
                {
                    MessageBox.Show(string.Format(Properties.Resources.DWGUICODE_OK0_58, imported, total), Properties.Resources.DWGUICODE_OK0_10,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }));
        }

        /// <summary>
        /// Invoke blocks the import task until the user answers, so result is set before it is
        /// returned. Only Yes shows the progress form, owned by this form, and lets ImportAD
        /// continue.
        /// </summary>
        private bool Confirmation(ProgressForm progressForm, int usersCount)
        {
            DialogResult result = DialogResult.No;
            this.Invoke((MethodInvoker)(() =>
            {
                result = MessageBox.Show(string.Format(Properties.Resources.DWGUICODE_OK0_73, usersCount),
                    Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    progressForm.Show(this);
                }
            }));

            return result == DialogResult.Yes;
        }

        private void ImportLicensedUsersADForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the dialog in any way raises the cancel flag, so a running import can stop.
            cancel = true;
        }

        private void linkLabelKnowledgeBase_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The link text comes from resources. A failure to launch it is logged and does
                // not reach the user.
                Process.Start(learnMoreLink);
            }
            catch (Exception ex)
            {
                _log.Error("Exception occured during openning Learn more link", ex);
            }
        }

        /// <summary>
        /// Releases the designer components container before the base form cleanup.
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
        /// Designer layout. It maps Accept and Cancel to the Import and Cancel buttons and wires
        /// the Browse, Import, link and FormClosing handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportLicensedUsersADForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.panel1 = new Panel();
            this.ultraPictureBox1 = new UltraPictureBox();
            this.label1 = new Label();
            this.buttonImport = new UltraButton();
            this.buttonCancel = new UltraButton();
            this.labelSeparator = new Label();
            this.ultraLabel4 = new UltraLabel();
            this.textDefaultPassword = new TextBox();
            this.ultraLabel3 = new UltraLabel();
            this.textGroupName = new TextBox();
            this.ultraLabel2 = new UltraLabel();
            this.linkLabelKnowledgeBase = new LinkLabel();
            this.ultraLabel1 = new UltraLabel();
            this.buttonBrowse = new UltraButton();
            this.ultraLabel5 = new UltraLabel();
            this.cmbDefaultLicense = new UltraComboEditor();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this.cmbDefaultLicense)).BeginInit();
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
            this.ultraPictureBox1.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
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
            this.buttonImport.DialogResult = DialogResult.OK;
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Click += new EventHandler(this.buttonImport_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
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
            // ultraLabel4
            // 
            appearance1.ForeColor = System.Drawing.Color.Gray;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.ultraLabel4.Appearance = appearance1;
            resources.ApplyResources(this.ultraLabel4, "ultraLabel4");
            this.ultraLabel4.Name = "ultraLabel4";
            // 
            // textDefaultPassword
            // 
            resources.ApplyResources(this.textDefaultPassword, "textDefaultPassword");
            this.textDefaultPassword.Name = "textDefaultPassword";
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
            this.linkLabelKnowledgeBase.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelKnowledgeBase_LinkClicked);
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
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            // 
            // ultraLabel5
            // 
            resources.ApplyResources(this.ultraLabel5, "ultraLabel5");
            this.ultraLabel5.Name = "ultraLabel5";
            // 
            // cmbDefaultLicense
            // 
            this.cmbDefaultLicense.DropDownStyle = Infragistics.Win.DropDownStyle.DropDown;
            resources.ApplyResources(this.cmbDefaultLicense, "cmbDefaultLicense");
            this.cmbDefaultLicense.Name = "cmbDefaultLicense";
            // 
            // ImportLicensedUsersADForm
            // 
            this.AcceptButton = this.buttonImport;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.cmbDefaultLicense);
            this.Controls.Add(this.ultraLabel5);
            this.Controls.Add(this.ultraLabel4);
            this.Controls.Add(this.textDefaultPassword);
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
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportLicensedUsersADForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.ImportLicensedUsersADForm_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize)(this.cmbDefaultLicense)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
