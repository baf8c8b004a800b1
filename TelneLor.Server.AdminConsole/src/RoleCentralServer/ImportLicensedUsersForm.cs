/*
 * Imports licensed users of one license type from a CSV file and exposes the GUIDs that came back
 * in ImportedUsers. Clicking Import runs checks in order: a path was entered, the file exists, the
 * header row has exactly five columns whose names match a resource list, and the default password
 * passes validation. The form then locks its controls, shows a progress form and runs
 * ImportExportLicensedUsers.ImportCsv on a background task. The progress form's cancel event,
 * closing this form or the external token sets one shared bool, which the importer receives by
 * ref. Two links save a template CSV and open a help article.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using static TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public class ImportLicensedUsersForm : Form
    {
        /// <summary>
        /// Shared stop flag. The UI thread, the progress form and the worker all read or set it,
        /// and it is passed to ImportCsv by ref.
        /// </summary>
        private bool cancel;
        /// <summary>
        /// External token. Each progress report copies its state into cancel, and it also stops the
        /// task before the importer is created.
        /// </summary>
        private readonly CancellationToken cancelationToken;
        private readonly UserLicenseType licenseType;

        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Exact number of comma-separated fields that TestHeaderRow requires in the header line.
        /// </summary>
        private const int RequiredColumnsCount = 5;

        /// <summary>
        /// Designer container. Dispose releases it.
        /// </summary>
        private IContainer components;
        private Panel panelTitle;
        private UltraPictureBox pictureBoxImport;
        private Label labelTitle;
        private UltraButton buttonImport;
        private UltraButton buttonCancel;
        private Label labelSeparator;
        private UltraButton buttonBrowse;
        private UltraTextEditor textEditorFile;
        private LinkLabel linkLabelTemplate;
        private LinkLabel linkLabelKnowledgeBase;
        private UltraLabel ultraLabelFileToImport;
        private UltraLabel ultraLabelMoreInfo;
        private UltraLabel ultraLabelDefaultPassword;
        private UltraTextEditor textDefaultPassword;
        private UltraLabel ultraLabelDefaultPasswordDescription;

        /// <summary>
        /// Result for the caller. It starts empty, and after an import it is never null, because a
        /// null return is replaced with an empty sequence.
        /// </summary>
        public IEnumerable<Guid> ImportedUsers { get; private set; }

        /// <summary>
        /// Prefills the default-password box, which ImportCsv reads for imported users.
        /// </summary>
        public ImportLicensedUsersForm(UserLicenseType licenseType, CancellationToken cancelationToken)
        {
            InitializeComponent();
            this.cancelationToken = cancelationToken;
            this.licenseType = licenseType;
            textDefaultPassword.Text = "Password";
            ImportedUsers = new List<Guid>();
        }

        /// <summary>
        /// Fills the path box only when the user confirms the dialog. Cancelling leaves any earlier
        /// path in place.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = Properties.Resources.DWGUICODE_OK0_32;
            dialog.Title = Properties.Resources.DWGUICODE_OK0_33;
            DialogResult chosen = dialog.ShowDialog();
            if (chosen == DialogResult.OK)
            {
                string s = dialog.FileName;

                textEditorFile.Text = s;
            }
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            string importFile = textEditorFile.Text;
            DialogResult = DialogResult.None; // prevent form closing if validation fails below

            if (!CheckFile(importFile))
            {
                return;
            }

            if (!TestHeaderRow(importFile))
            {
                return;
            }

            // The same text is passed as both password arguments, so only the password rules
            // decide the result.
            if(!CredentialsValidation.ValidatePasswords(textDefaultPassword.Text,  textDefaultPassword.Text, Properties.Resources.DWGUICODE_OK0_10))
            {
                return;
            }
            // Locks every input and hides the title-bar buttons, so the path, password and buttons
            // cannot change while the worker runs.
            textEditorFile.Enabled = false;
            textDefaultPassword.Enabled = false;

            buttonCancel.Enabled = false;
            buttonImport.Enabled = false;
            buttonBrowse.Enabled = false;
            ControlBox = false;

            ProgressForm progressForm = new ProgressForm();
            // A cancel in the progress form only sets the flag. The importer sees it because it
            // holds a ref to this field.
            progressForm.OnCancelProgress += (dialogS, dialogE) => cancel = true;
            progressForm.Title = Properties.Resources.DWGUICODE_OK0_72;
            progressForm.Show(this);
            // The importer calls this from the worker thread. Each call folds the external token
            // into cancel and then marshals the percentage onto the UI thread.
            Action<int> progress = (percentage) =>
            {
                cancel |= cancelationToken.IsCancellationRequested;
                this.Invoke(new MethodInvoker(() =>
                {
                    progressForm.Progress = percentage;
                }));
            };
            

            // Passing the token means a token that is already cancelled stops the task before it
            // starts.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var importer = new ImportExportLicensedUsers();
                    cancelationToken.ThrowIfCancellationRequested();

                    // The completion callback gets imported and total counts and reports them on
                    // the UI thread. For example, 3 of 5 shows the success message, 0 of 5 without
                    // a cancel shows a warning, and 0 after a cancel is only logged.
                    ImportedUsers = importer.ImportCsv(importFile, () => textDefaultPassword.Text, licenseType, ref cancel, 
                       progress, ((imported, total) =>
                        {
                            this.Invoke(new MethodInvoker(() =>
                            {
                                _log.InfoFormat("Successfully imported {0} out of {1} user(s).", imported, total);
                                if (cancel)
                                {
                                    _log.InfoFormat("Importing has been canceled");
                                }

                                // A zero count after a cancel is expected, so no warning is shown
                                // in that case.
                                if (imported == 0)
                                {
                                    if (!cancel)
                                    {
                                        Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_OK0_59);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show(
                                        string.Format(Properties.Resources.DWGUICODE_OK0_58, imported, total),
                                        Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK,
                                        MessageBoxIcon.Asterisk);
                                }
                            }));
                        }));

                    // Replaces a null result so that Count() below and the caller both see an
                    // empty sequence.
                    if(ImportedUsers == null)
                    {
                        ImportedUsers = Enumerable.Empty<Guid>();
                    }
                    // Setting DialogResult closes the modal form. Any imported user gives OK, and
                    // none gives Cancel.
                    DialogResult = (ImportedUsers.Count() == 0) ? DialogResult.Cancel : DialogResult.OK;
                }
                catch (Exception ex)
                {
                    // This also catches the OperationCanceledException from
                    // ThrowIfCancellationRequested. Failures are logged and shown, and the dialog is enabled again.
                    _log.Error("Exception occured durring importing users into the Central Server.", ex);
                    // Runs on the UI thread. It closes progress, clears the flag so a retry is not
                    // stopped at once, and unlocks the form.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        progressForm.Close();
                        cancel = false;
                        textEditorFile.Enabled = true;
                        textDefaultPassword.Enabled = true;
                        buttonCancel.Enabled = true;
                        buttonImport.Enabled = true;
                        buttonBrowse.Enabled = true;
                        ControlBox = true;
                        Utils.ShowAppErrorMessage(ex.Message);
                    }));
                }
            }, cancelationToken);
        }

        /// <summary>
        /// Checks an empty path first, then existence. Either failure shows a message, puts focus
        /// back in the path box and returns false.
        /// </summary>
        private bool CheckFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // They must have pushed OK without choosing a file
                MessageBox.Show(Properties.Resources.DWGUICODE_OK0_34, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textEditorFile.Focus();
                return false;
            }

            if (!File.Exists(fileName))
            {
                _log.DebugFormat("The specified file does not exist or is not accessible: {0}", fileName);
                string warning = string.Format(Properties.Resources.DWGUICODE_OK0_35, Environment.NewLine, fileName);
                Utils.ShowAppWarningMessage(warning);
                textEditorFile.Focus();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads only the first line, using the system default encoding, and splits it on every
        /// comma. Quoted commas therefore count as separators.
        /// </summary>
        private bool TestHeaderRow(string filename)
        {
            _log.Debug("TestHeaderRow() called.");

            string[] headers;

            using (StreamReader sr = new StreamReader(filename, System.Text.Encoding.Default))
            {
                try
                {
                    // For an empty file ReadLine returns null, Split throws, and the catch yields
                    // zero headers, which fails the count check.
                    string line = sr.ReadLine();
                    headers = line.Split(',');
                }
                catch
                {
                    // Header line unreadable
                    headers = new string[] { };
                }
            }
            // Check the # of headers
            if (headers.Length != RequiredColumnsCount)
            {
                // For example, a header with six fields, or an empty file with zero, stops here
                // with the expected and actual counts.
                _log.InfoFormat("The file header must contain {0} columns but contains {1}.", RequiredColumnsCount, headers.Length);
                string warning = string.Format(Properties.Resources.DWGUICODE_OK0_38, RequiredColumnsCount, headers.Length);
                Utils.ShowAppWarningMessage(warning);
                return false;
            }

            // Check the header names
            string[] requiredHeaders = Properties.Resources.DWGUICODE_OK0_70.Split(',');
            // Compares each required name with the header in the same position, ordinally, so case
            // and surrounding spaces must match exactly.
            for (int i = 0; i < requiredHeaders.Length; i++)
            {
                if (!string.Equals(headers[i], requiredHeaders[i], StringComparison.Ordinal))
                {
                    _log.ErrorFormat("Invalid header name '{0}' for column {1}.", headers[i], (i + 1));
                    string warning = string.Format(Properties.Resources.DWGUICODE_OK0_40, headers[i], (i + 1));
                    Utils.ShowAppWarningMessage(warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the template CSV shipped in the application folder to the chosen path and
        /// overwrites any existing file there.
        /// </summary>
        private void linkLabelTemplate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {

            // Declared outside the try so the error message can show the target path. It stays
            // empty if the failure came before a path was chosen.
            string file = string.Empty;
            try
            {
                string templateName = @"ImportUsersForCentralServerTemplate.csv";
                SaveFileDialog saveDialg = new SaveFileDialog();
                saveDialg.Filter = Properties.Resources.DWGUICODE_OK0_32;
                saveDialg.Title = Properties.Resources.DWGUICODE_OK0_44;
                saveDialg.FileName = templateName;

                DialogResult diaRet = saveDialg.ShowDialog();

                if (diaRet == DialogResult.OK)
                {
                    file = saveDialg.FileName;
                    if (!string.IsNullOrEmpty(file))
                    {
                        string src = Application.StartupPath + @"\" + templateName;
                        System.IO.File.Copy(src, file, true);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error saving import users template file [{0}]. Exception: {1}", file, ex.Message);
                string warning = string.Format(Properties.Resources.DWGUICODE_OK0_45,
                    Environment.NewLine, file, ex.Message);
                Utils.ShowAppErrorMessage(warning);
            }
        }

        /// <summary>
        /// Opens the help article with the shell's default handler. A failure is logged and shown
        /// as a warning.
        /// </summary>
        private void linkLabelKnowledgeBase_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string article = "http://support.example/kb/article.aspx?ID=400133";
            try
            {
                System.Diagnostics.Process.Start(article);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", article, ex.Message);
                string warning = string.Format(Properties.Resources.DWGUICODE_OK0_29, article, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(warning);
            }
        }

        /// <summary>
        /// Any close request sets the stop flag, so a running import stops the next time the
        /// importer checks it.
        /// </summary>
        private void ImportLicensedUsersForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            cancel = true;
        }

        /// <summary>
        /// Disposes the designer components before the base form cleanup.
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
        /// Builds the controls, applies their text and layout from the form's resources, and wires
        /// the click, link and closing handlers. Import is the accept button, with a preset OK
        /// result that the click handler overrides. Cancel is the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportLicensedUsersForm));
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.panelTitle = new Panel();
            this.pictureBoxImport = new UltraPictureBox();
            this.labelTitle = new Label();
            this.buttonImport = new UltraButton();
            this.buttonCancel = new UltraButton();
            this.labelSeparator = new Label();
            this.buttonBrowse = new UltraButton();
            this.textEditorFile = new UltraTextEditor();
            this.linkLabelTemplate = new LinkLabel();
            this.linkLabelKnowledgeBase = new LinkLabel();
            this.ultraLabelFileToImport = new UltraLabel();
            this.ultraLabelMoreInfo = new UltraLabel();
            this.ultraLabelDefaultPassword = new UltraLabel();
            this.textDefaultPassword = new UltraTextEditor();
            this.ultraLabelDefaultPasswordDescription = new UltraLabel();
            this.panelTitle.SuspendLayout();
            ((ISupportInitialize)(this.textEditorFile)).BeginInit();
            ((ISupportInitialize)(this.textDefaultPassword)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTitle
            // 
            this.panelTitle.BackColor = Color.White;
            this.panelTitle.Controls.Add(this.pictureBoxImport);
            this.panelTitle.Controls.Add(this.labelTitle);
            resources.ApplyResources(this.panelTitle, "panelTitle");
            this.panelTitle.Name = "panelTitle";
            // 
            // pictureBoxImport
            // 
            this.pictureBoxImport.BorderShadowColor = Color.Empty;
            this.pictureBoxImport.BorderStyle = UIElementBorderStyle.None;
            this.pictureBoxImport.Image = resources.GetObject("pictureBoxImport.Image");
            resources.ApplyResources(this.pictureBoxImport, "pictureBoxImport");
            this.pictureBoxImport.Name = "pictureBoxImport";
            this.pictureBoxImport.ScaleImage = ScaleImage.Never;
            this.pictureBoxImport.UseAppStyling = false;
            this.pictureBoxImport.UseFlatMode = DefaultableBoolean.True;
            this.pictureBoxImport.UseOsThemes = DefaultableBoolean.False;
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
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
            this.labelSeparator.BackColor = Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            // 
            // textEditorFile
            // 
            resources.ApplyResources(this.textEditorFile, "textEditorFile");
            this.textEditorFile.Name = "textEditorFile";
            // 
            // linkLabelTemplate
            // 
            resources.ApplyResources(this.linkLabelTemplate, "linkLabelTemplate");
            this.linkLabelTemplate.LinkColor = Color.RoyalBlue;
            this.linkLabelTemplate.Name = "linkLabelTemplate";
            this.linkLabelTemplate.TabStop = true;
            this.linkLabelTemplate.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelTemplate_LinkClicked);
            // 
            // linkLabelKnowledgeBase
            // 
            resources.ApplyResources(this.linkLabelKnowledgeBase, "linkLabelKnowledgeBase");
            this.linkLabelKnowledgeBase.LinkColor = Color.RoyalBlue;
            this.linkLabelKnowledgeBase.Name = "linkLabelKnowledgeBase";
            this.linkLabelKnowledgeBase.TabStop = true;
            this.linkLabelKnowledgeBase.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelKnowledgeBase_LinkClicked);
            // 
            // ultraLabelFileToImport
            // 
            resources.ApplyResources(this.ultraLabelFileToImport, "ultraLabelFileToImport");
            this.ultraLabelFileToImport.Name = "ultraLabelFileToImport";
            // 
            // ultraLabelMoreInfo
            // 
            resources.ApplyResources(this.ultraLabelMoreInfo, "ultraLabelMoreInfo");
            this.ultraLabelMoreInfo.Name = "ultraLabelMoreInfo";
            // 
            // ultraLabelDefaultPassword
            // 
            resources.ApplyResources(this.ultraLabelDefaultPassword, "ultraLabelDefaultPassword");
            this.ultraLabelDefaultPassword.Name = "ultraLabelDefaultPassword";
            // 
            // textDefaultPassword
            // 
            resources.ApplyResources(this.textDefaultPassword, "textDefaultPassword");
            this.textDefaultPassword.Name = "textDefaultPassword";
            // 
            // ultraLabelDefaultPasswordDescription
            // 
            appearance1.ForeColor = Color.Gray;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.ultraLabelDefaultPasswordDescription.Appearance = appearance1;
            resources.ApplyResources(this.ultraLabelDefaultPasswordDescription, "ultraLabelDefaultPasswordDescription");
            this.ultraLabelDefaultPasswordDescription.Name = "ultraLabelDefaultPasswordDescription";
            // 
            // ImportLicensedUsersForm
            // 
            this.AcceptButton = this.buttonImport;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.ultraLabelDefaultPasswordDescription);
            this.Controls.Add(this.ultraLabelDefaultPassword);
            this.Controls.Add(this.textDefaultPassword);
            this.Controls.Add(this.ultraLabelFileToImport);
            this.Controls.Add(this.ultraLabelMoreInfo);
            this.Controls.Add(this.linkLabelTemplate);
            this.Controls.Add(this.textEditorFile);
            this.Controls.Add(this.linkLabelKnowledgeBase);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.panelTitle);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportLicensedUsersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.ImportLicensedUsersForm_FormClosing);
            this.panelTitle.ResumeLayout(false);
            this.panelTitle.PerformLayout();
            ((ISupportInitialize)(this.textEditorFile)).EndInit();
            ((ISupportInitialize)(this.textDefaultPassword)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
