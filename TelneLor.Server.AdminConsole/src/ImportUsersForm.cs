/*
 * Lets an administrator pick a CSV file of users, checks it and parses its rows into UserInfo
 * objects that the caller reads through ParsedUsers after the dialog closes. The Browse button
 * fills the path box. The Import button, whose DialogResult is OK, runs CheckFile and then
 * ParseUsers, and sets DialogResult back to None on any failure so the modal dialog stays open.
 * ParseUsers reads records with TextFieldParser, validates the first record with TestHeaderRow and
 * each later record with ProcessUserRow, and skips repeated login names; the first invalid record
 * stops the whole parse. Two links copy a template CSV from the startup folder and open a URL from
 * the resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Microsoft.VisualBasic.FileIO;
using Misc = Infragistics.Win.Misc;
using UltraWinEditors = Infragistics.Win.UltraWinEditors;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Modal dialog for importing users.
    /// </summary>
    public class ImportUsersForm : Form
    {
        #region UserInfo class

        /// <summary>
        /// Represents a parsed user.
        /// </summary>
        public class UserInfo
        {
            /// <summary>
            /// Every field starts as an empty string, so a UserInfo built with the parameterless
            /// constructor has no null fields.
            /// </summary>
            public string LoginName = string.Empty;
            public string Password = string.Empty;
            public string FullName = string.Empty;
            public string Description = string.Empty;

            public UserInfo()
            {
            }
        }

        #endregion

        #region private fields

        /// <summary>
        /// Static, so every instance of the form writes through the same logger.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// The number of columns in the .csv file header.
        /// </summary>
        private const int RequiredColumnsCount = 4;

        /// <summary>
        /// The collection of users parsed from the input .csv file.
        /// </summary>
        private readonly ICollection<UserInfo> _parsedUsers = new List<UserInfo>();

        /// <summary>
        /// Disposed in Dispose, but only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private Label label1;
        private Misc.UltraButton buttonImport;
        private Misc.UltraButton buttonCancel;
        private Label labelSeparator;
        private Misc.UltraButton buttonBrowse;
        private UltraWinEditors.UltraTextEditor textEditorFile;
        private LinkLabel linkLabelTemplate;
        private LinkLabel linkLabelKnowledgeBase;
        private Misc.UltraLabel ultraLabel2;
        private Misc.UltraLabel ultraLabel1;

        #endregion

        #region public properties

        /// <summary>
        /// Get the collection of parsed user information.
        /// </summary>
        public ICollection<UserInfo> ParsedUsers
        {
            // Returns the form's own list rather than a copy, so the caller sees what the last
            // ParseUsers call left in it. After a failed parse it still holds the users accepted
            // before the failing record.
            get { return _parsedUsers; }
        }

        #endregion

        #region ctor

        public ImportUsersForm()
        {
            // Builds the controls and wires the click handlers below to them.
            InitializeComponent();
        }

        #endregion

        #region private methods

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = Properties.Resources.DWGUICODE_OK0_32;
            fileDialog.Title = Properties.Resources.DWGUICODE_OK0_33;

            // The path box is changed only when the dialog returns OK; cancelling keeps whatever
            // path was there before.
            DialogResult result = fileDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                string selectedFile = fileDialog.FileName;
                textEditorFile.Text = selectedFile;
            }
        }

        /// <summary>
        /// buttonImport has DialogResult OK, so the dialog closes with OK after this handler
        /// returns unless the handler sets DialogResult to None.
        /// </summary>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            string fileName = textEditorFile.Text;

            bool fileChecked = CheckFile(fileName);
            if (!fileChecked)
            {
                // None cancels the pending close, so the user can fix the path and click Import
                // again.
                DialogResult = DialogResult.None;
                return;
            }

            bool usersParsed = ParseUsers(fileName);
            if (!usersParsed)
                DialogResult = DialogResult.None;
        }

        /// <summary>
        /// Check if the fileName is valid, showing an error message if the file was not found.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool CheckFile(string fileName)
        {
            // A null or empty path is reported here. A path of only spaces passes this check and
            // is then rejected by File.Exists.
            if (String.IsNullOrEmpty(fileName))
            {
                MessageBox.Show(Properties.Resources.DWGUICODE_OK0_34, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Information);
                textEditorFile.Focus();
                return false;
            }

            // File.Exists also returns false when the path is invalid or the file cannot be
            // accessed, so all of these cases get the same warning.
            bool exists = File.Exists(fileName);
            if (!exists)
            {
                _log.Debug("The specified file does not exist or is not accessible: " + fileName);

                string message = string.Format(Properties.Resources.DWGUICODE_OK0_35, Environment.NewLine, fileName);
                Utils.ShowAppWarningMessage(message);

                textEditorFile.Focus();
                return false;
            }

            return true;
        }

        private bool ParseUsers(string fileName)
        {
            try
            {
                // Cleared first so that a second click on Import does not add to users from an
                // earlier attempt.
                _parsedUsers.Clear();

                _log.InfoFormat("Parsing CSV file [{0}]", fileName);

                // The using block closes the file on every early return and when an exception is
                // thrown.
                using (TextFieldParser parser = new TextFieldParser(fileName))
                {
                    parser.TextFieldType = FieldType.Delimited;
                    parser.SetDelimiters(",");
                    // With quoted fields enabled, a value such as "Smith, John" stays one field
                    // even though it contains the delimiter.
                    parser.HasFieldsEnclosedInQuotes = true;

                    // Counts records read, so the header is record 1 and the first user is record
                    // 2. This number is the row shown in messages.
                    int lineNo = 0;
                    bool isHeaderRow = true;

                    while (!parser.EndOfData)
                    {
                        lineNo++;

                        // ReadFields throws MalformedLineException on a record it cannot parse,
                        // and the catch below handles it like any other parse error.
                        string[] columns = parser.ReadFields();

                        _log.DebugFormat("Parsed {0} columns on row {1}.", columns.Length, lineNo);

                        // Only the first record is treated as the header. An invalid header aborts
                        // before any user is read.
                        if (isHeaderRow)
                        {
                            isHeaderRow = false;

                            bool isValidHeader = TestHeaderRow(columns);
                            if (!isValidHeader)
                                return false;

                            continue;
                        }

                        // A null result means the row failed validation and a warning was already
                        // shown, so the whole import stops.
                        UserInfo userInfo = ProcessUserRow(columns, lineNo);
                        if (userInfo == null)
                            return false;

                        // The first row with a given login name wins; later rows with the same
                        // name are logged and dropped without stopping the import.
                        bool isDuplicate = IsParsedUserDuplicate(userInfo);
                        if (!isDuplicate)
                            _parsedUsers.Add(userInfo);
                        else
                            _log.WarnFormat("User with login name [{0}] is already present in the CSV file. Skipping.", userInfo.LoginName);
                    }

                    // No users
                    if (lineNo <= 1)
                    {
                        // Reached when lineNo is 0 (empty file, so the header was never checked)
                        // or 1 (header only). For example, a file with a header and no data rows
                        // ends the loop with lineNo 1.
                        _log.Info("The CSV file contains no users to import.");
                        MessageBox.Show(Properties.Resources.DWGUICODE_OK0_37, Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    } // if
                }
            }
            catch (Exception ex)
            {
                // Catches errors from opening the file as well as parse errors, and shows the
                // exception text inside a resource message.
                _log.Error("Error parsing CSV file. Exception: " + ex.Message);

                string message = string.Format(Properties.Resources.DWGUICODE_OK0_36, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(message);

                return false;
            }

            // Reached only with a valid header and at least one accepted user, because the first
            // data row can never be a duplicate.
            return true;
        }

        /// <summary>
        /// Check if the header row is valid.
        /// </summary>
        /// <param name="columns"></param>
        /// <returns></returns>
        private bool TestHeaderRow(string[] columns)
        {
            // Checks the column count first, then compares the names by position.
            _log.Debug("TestHeaderRow() called.");

            // Check column count
            if (columns.Length != RequiredColumnsCount)
            {
                _log.ErrorFormat("The file header must contain {0} columns but contains {1}.", RequiredColumnsCount, columns.Length);

                string message = string.Format(Properties.Resources.DWGUICODE_OK0_38, RequiredColumnsCount, columns.Length);
                Utils.ShowAppWarningMessage(message);

                return false;
            }

            // Match column names
            string[] requiredHeaderNames = Properties.Resources.DWGUICODE_OK0_39.Split(',');
            // The comparison is ordinal, so it is case-sensitive and does not trim. A header cell
            // that differs only in case or has a leading space fails.
            for (int i = 0; i < requiredHeaderNames.Length; i++)
            {
                if (!String.Equals(columns[i], requiredHeaderNames[i], StringComparison.Ordinal))
                {
                    // i + 1 reports columns counted from one, as users see them.
                    _log.ErrorFormat("Invalid header name '{0}' for column {1}.", columns[i], i + 1);

                    string message = string.Format(Properties.Resources.DWGUICODE_OK0_40, columns[i], i + 1);
                    Utils.ShowAppWarningMessage(message);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Process a single user row.
        /// Validate and store the user data into its own fields.
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private UserInfo ProcessUserRow(string[] columns, int rowIndex)
        {
            // Returns null on the first failed check, after warning the user. The caller treats
            // null as a reason to stop the whole import.
            _log.Debug("ProcessUserRow() called.");

            // Check column count
            if (columns.Length != RequiredColumnsCount)
            {
                _log.ErrorFormat("The row {0} must contain {1} columns but contains {2}.", rowIndex, RequiredColumnsCount, columns.Length);

                string message = string.Format(Properties.Resources.DWGUICODE_OK0_41, rowIndex, RequiredColumnsCount, columns.Length);
                Utils.ShowAppWarningMessage(message);

                return null;
            }

            // Columns are read by position: login name, full name, password, description.
            string loginName = columns[0];
            string fullName = columns[1];
            string password = columns[2];
            string description = columns[3];

            // The password is left out of this log line.
            _log.InfoFormat("Parsed user: loginName [{0}], fullName [{1}], description [{2}]", loginName, fullName, description);

            // Check login name
            loginName = loginName.Trim();
            // Limit field length
            if (loginName.Length > 128)
                loginName = loginName.Substring(0, 128);

            // The login name is trimmed and cut to 128 characters before it is validated, so the
            // rule sees the shortened value. A 130-character name is checked and stored as its
            // first 128 characters.
            RuleArgs ruleArgs = new RuleArgs("LoginName");
            bool isLoginNameValid = CredentialsValidation.CheckLoginNameRule(loginName, ruleArgs);
            if (!isLoginNameValid)
            {
                _log.ErrorFormat("The login name '{0}' on row {1} does not meet security policy rules. Please ensure that the login name is in a valid e-mail format.", loginName, rowIndex);

                string message = string.Format(Properties.Resources.DWGUICODE_OK0_42, loginName, rowIndex);
                Utils.ShowAppWarningMessage(message);
                return null;
            }

            // Limit field length
            if (fullName.Length > 128)
                fullName = fullName.Substring(0, 128);

            // Check password
            ruleArgs = new RuleArgs("Password");
            // The password is neither trimmed nor truncated, so leading or trailing spaces count
            // toward the rule and are stored.
            bool isPasswordValid = CredentialsValidation.CheckPasswordRule(password, ruleArgs);
            if (!isPasswordValid)
            {
                _log.ErrorFormat("The password on row {0} does not meet security policy rules. Please ensure that the password is at least 8 characters long.", rowIndex);

                string message = string.Format(Properties.Resources.DWGUICODE_OK0_43, rowIndex);
                Utils.ShowAppWarningMessage(message);
                return null;
            }

            // Limit field length
            if (description.Length > 256)
                description = description.Substring(0, 256);

            // Holds the trimmed and truncated values, with the password exactly as read.
            UserInfo userInfo = new UserInfo()
            {
                LoginName = loginName,
                Password = password,
                FullName = fullName,
                Description = description
            };

            return userInfo;
        }

        private bool IsParsedUserDuplicate(UserInfo userInfo)
        {
            foreach (UserInfo info in _parsedUsers)
            {
                if (String.Equals(info.LoginName, userInfo.LoginName, StringComparison.Ordinal))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the template CSV from the application's startup folder to the path the user
        /// picks.
        /// </summary>
        private void linkLabelTemplate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Browse for the target file location
            string templateFileName = String.Empty;
            try
            {
                SaveFileDialog saveDialog = new SaveFileDialog();
                saveDialog.Filter = Properties.Resources.DWGUICODE_OK0_32;
                saveDialog.Title = Properties.Resources.DWGUICODE_OK0_44;
                // The suggested name matches the file name of the source template.
                saveDialog.FileName = "ImportUsersTemplate.csv";
                DialogResult result = saveDialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    templateFileName = saveDialog.FileName;
                    if (!String.IsNullOrEmpty(templateFileName))
                    {
                        // Copy the template file from the application directory to the new location
                        string localCopyFileName = Application.StartupPath + @"\ImportUsersTemplate.csv";
                        // Overwrite is true, so a file already at the chosen path is replaced. A
                        // missing source file raises an exception that the catch below reports.
                        File.Copy(localCopyFileName, templateFileName, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // The file name is still empty here if the failure happened before the user chose
                // a path.
                _log.ErrorFormat("Error saving import users template file [{0}]. Exception: {1}", templateFileName, ex.Message);

                string message = string.Format(Properties.Resources.DWGUICODE_OK0_45, Environment.NewLine, templateFileName, ex.Message);
                Utils.ShowAppWarningMessage(message);
            }
        }

        private void linkLabelKnowledgeBase_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start with a URL opens it in the system's default handler; any failure is
            // logged and shown as a warning.
            string url = Properties.Resources.DWGUICODE_AS0_27;
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}",
                                  url,
                                  ex.Message);

                // This resource message takes the URL as its first argument, unlike the other
                // messages in this form.
                String ErrorMsg = String.Format(Properties.Resources.DWGUICODE_OK0_29, url, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(ErrorMsg);
            }
        }

        #endregion

        #region designer

        /// <summary>
        /// Disposes the container only when called from Dispose(true), then lets the base Form
        /// release the controls.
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
        /// Sets Import as AcceptButton and Cancel as CancelButton. Enter therefore runs the full
        /// import check, while Escape closes with Cancel without parsing and leaves ParsedUsers
        /// unchanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportUsersForm));
            this.panel1 = new Panel();
            this.ultraPictureBox1 = new UltraWinEditors.UltraPictureBox();
            this.label1 = new Label();
            this.buttonImport = new Misc.UltraButton();
            this.buttonCancel = new Misc.UltraButton();
            this.labelSeparator = new Label();
            this.buttonBrowse = new Misc.UltraButton();
            this.textEditorFile = new UltraWinEditors.UltraTextEditor();
            this.linkLabelTemplate = new LinkLabel();
            this.linkLabelKnowledgeBase = new LinkLabel();
            this.ultraLabel2 = new Misc.UltraLabel();
            this.ultraLabel1 = new Misc.UltraLabel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFile)).BeginInit();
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
            this.linkLabelTemplate.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelTemplate.Name = "linkLabelTemplate";
            this.linkLabelTemplate.TabStop = true;
            this.linkLabelTemplate.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelTemplate_LinkClicked);
            // 
            // linkLabelKnowledgeBase
            // 
            resources.ApplyResources(this.linkLabelKnowledgeBase, "linkLabelKnowledgeBase");
            this.linkLabelKnowledgeBase.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelKnowledgeBase.Name = "linkLabelKnowledgeBase";
            this.linkLabelKnowledgeBase.TabStop = true;
            this.linkLabelKnowledgeBase.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelKnowledgeBase_LinkClicked);
            // 
            // ultraLabel2
            // 
            resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
            this.ultraLabel2.Name = "ultraLabel2";
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            this.ultraLabel1.Name = "ultraLabel1";
            // 
            // ImportUsersForm
            // 
            this.AcceptButton = this.buttonImport;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.ultraLabel2);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.linkLabelTemplate);
            this.Controls.Add(this.textEditorFile);
            this.Controls.Add(this.linkLabelKnowledgeBase);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportUsersForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFile)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
