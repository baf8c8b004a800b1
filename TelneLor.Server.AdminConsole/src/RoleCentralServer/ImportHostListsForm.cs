/*
 * Runs a dialog that imports a host-list file under the parent id given to the constructor. Browse
 * puts the chosen path in the text editor. Import checks that path, shows a progress form and
 * starts a background task. That task detects the file format, reads the raw bytes, starts the
 * server-side import and polls its progress once per second. UI work is marshalled back with
 * Invoke. When polling ends, the dialog closes with OK and raises OnImportCompleted. An
 * unsupported format or an exception instead goes through StopProgress and closes the dialog with
 * Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.Misc;
using TelneLor.Server.AdminConsole;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public class ImportHostListsForm : Form
    {
        /// <summary>
        /// Parent under which ImportHostList creates the new host list.
        /// </summary>
        private readonly Guid parentId;
        private readonly static ISWLogger log = new SWLogger();

        /// <summary>
        /// Raised on the UI thread after polling finishes, passing the Import click's EventArgs.
        /// </summary>
        public event EventHandler OnImportCompleted;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelTitle;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox pictureBoxImport;
        private System.Windows.Forms.Label labelTitle;
        private Infragistics.Win.Misc.UltraButton buttonImport;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private System.Windows.Forms.Label labelSeparator;
        private Infragistics.Win.Misc.UltraButton buttonBrowse;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorFile;
        private System.Windows.Forms.LinkLabel linkLabelKnowledgeBase;
        private Infragistics.Win.Misc.UltraLabel ultraLabelFileToImport;
        private Infragistics.Win.Misc.UltraLabel ultraLabelMoreInfo;

        /// <summary>
        /// The current KB link, or what is defined in the resx file
        /// </summary>
        string knowledgebaseLink = Properties.Resources.DWGUICODE_AS0_37;
        /// <summary>
        /// The controls must exist before the form is shown, so InitializeComponent runs first.
        /// </summary>
        public ImportHostListsForm(Guid parentId)
        {
            InitializeComponent();
            this.parentId = parentId;
        }

        /// <summary>
        /// Only an OK result from the file dialog replaces the path; cancelling leaves the editor
        /// unchanged.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = Properties.Resources.DWGUICODE_RS0_1;
            fileDialog.Title = Properties.Resources.DWGUICODE_RS0_2;
            DialogResult result = fileDialog.ShowDialog();

            if (result == DialogResult.OK)
            {
                string fileName = fileDialog.FileName;
                this.textEditorFile.Text = fileName;
            }
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            // buttonImport is set up with DialogResult.OK. Resetting the form's result to None
            // keeps the modal dialog open while the import runs. Later steps set OK or Cancel to
            // close it.
            this.DialogResult = DialogResult.None;
            var importFile = this.textEditorFile.Text;
            // ValidateFile shows its own warning and focuses the editor, so this just returns.
            var validFile = ValidateFile(importFile);
            if (!validFile)
            {
                return;
            }

            ProgressForm progressForm = new ProgressForm();
            progressForm.Title = Properties.Resources.DWGUICODE_OK0_72;
            progressForm.ProgressStyle = ProgressBarStyle.Continuous;
            progressForm.CancelButtonEnabled = false;
            progressForm.CancelButtonVisible = false;

            // Runs on a pool thread and switches to the UI thread to disable this dialog and show
            // the progress form as its owned window.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                this.Invoke((Action)(() =>
                {
                    this.Enabled = false;
                    progressForm.Show(this);
                }));
            });

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // The format is checked before reading the file, so an unsupported file is
                    // never read or sent.
                    FileFormatEnum formatEnum = TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.ImportHostListsFileParser.ValidateFileFormat(importFile);
                    if (formatEnum == FileFormatEnum.notSupported)
                    {
                        this.Invoke((Action)(() =>
                        {
                            StopProgress(progressForm);
                            Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_RS0_3);
                        }));
                        return;
                    }

                    var content = ReadFileContent(importFile);
                    // The returned id identifies the import whose progress is polled below.
                    var newHostListId = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.ImportHostList(content, formatEnum, parentId);

                    var progress = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.ImportingProgress(newHostListId);
                    // ImportingProgress returns -1 when the import is done; any other value goes
                    // to the progress bar. Invoke blocks until the UI thread runs the delegate, so
                    // the captured progress is read before it is reassigned.
                    while (progress != -1)
                    {
                        this.Invoke((Action)(() =>
                        {
                            progressForm.Progress = progress;
                        }));

                        System.Threading.Thread.Sleep(1000);
                        progress = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.ImportingProgress(newHostListId);
                    }

                    // Setting DialogResult to OK closes the modal dialog. The event then goes to
                    // subscribers, if any.
                    this.Invoke((Action)(() =>
                    {
                        progressForm.Progress = 100;
                        this.DialogResult = DialogResult.OK;
                        if (OnImportCompleted != null)
                        {
                            OnImportCompleted(this, e);
                        }
                    }));
                }
                catch (Exception linqEx)
                {
                    // Catches failures from format detection, reading, the import call and
                    // polling, then logs them and warns the user.
                    log.Error("Exception occured durring HostLists import into the Central Server.", linqEx);

                    this.Invoke((Action)(() =>
                    {
                        StopProgress(progressForm);
                        Utils.ShowAppWarningMessage(Properties.Resources.DWGUICODE_RS0_4);
                    }));
                }
            });
        }

        /// <summary>
        /// Re-enables the dialog, fills the progress bar and closes the dialog with Cancel. It must
        /// run on the UI thread, which is why callers use Invoke.
        /// </summary>
        private void StopProgress(ProgressForm progressForm)
        {
            this.Enabled = true;
            progressForm.Progress = 100;
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Copies the file's BaseStream as raw bytes, so Encoding.Default does not decode anything.
        /// An empty file gives an empty array.
        /// </summary>
        private byte[] ReadFileContent(string path)
        {
            byte[] fileContent = new byte[0];
            using (StreamReader sr = new StreamReader(path, Encoding.Default))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    sr.BaseStream.CopyTo(ms);
                    fileContent = ms.ToArray();
                }
            }

            return fileContent;
        }
        /// <summary>
        /// Opens the resource link with the shell. If that fails, the error is logged and the user
        /// sees the link and the error message.
        /// </summary>
        private void linkLabelKnowledgeBase_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(knowledgebaseLink);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", knowledgebaseLink, ex.Message);
                string message = String.Format(Properties.Resources.DWGUICODE_OK0_29, knowledgebaseLink, Environment.NewLine, ex.Message);
                Utils.ShowAppWarningMessage(message);
            }
        }

        /// <summary>
        /// Returns true only for a non-empty path that File.Exists accepts; File.Exists also
        /// returns false when the file can't be accessed. Each failing case warns the user and
        /// focuses the path editor.
        /// </summary>
        private bool ValidateFile(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                Utils.ShowWarningMessage(Properties.Resources.DWGUICODE_AS0_21, this.Text);
                this.textEditorFile.Focus();
                return false;
            }
            else if (!System.IO.File.Exists(fileName))
            {
                log.DebugFormat("The specified file does not exist or is not accessible: {0}", fileName);
                string message = String.Format(Properties.Resources.DWGUICODE_OK0_35, Environment.NewLine, fileName);
                Utils.ShowAppWarningMessage(message);
                
                this.textEditorFile.Focus();
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Disposes designer components only on explicit disposal, then lets the base form release
        /// its controls.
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
        /// Sizes, positions and texts come from the resource file. Click handlers are wired for
        /// Browse, Import and the link. CancelButton lets Esc trigger buttonCancel's Cancel result.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportHostListsForm));
            this.panelTitle = new System.Windows.Forms.Panel();
            this.pictureBoxImport = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.buttonImport = new Infragistics.Win.Misc.UltraButton();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.buttonBrowse = new Infragistics.Win.Misc.UltraButton();
            this.textEditorFile = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.linkLabelKnowledgeBase = new System.Windows.Forms.LinkLabel();
            this.ultraLabelFileToImport = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelMoreInfo = new Infragistics.Win.Misc.UltraLabel();
            this.panelTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFile)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTitle
            // 
            this.panelTitle.BackColor = System.Drawing.Color.White;
            this.panelTitle.Controls.Add(this.pictureBoxImport);
            this.panelTitle.Controls.Add(this.labelTitle);
            resources.ApplyResources(this.panelTitle, "panelTitle");
            this.panelTitle.Name = "panelTitle";
            // 
            // pictureBoxImport
            // 
            this.pictureBoxImport.BorderShadowColor = System.Drawing.Color.Empty;
            this.pictureBoxImport.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.pictureBoxImport.Image = resources.GetObject("pictureBoxImport.Image");
            resources.ApplyResources(this.pictureBoxImport, "pictureBoxImport");
            this.pictureBoxImport.Name = "pictureBoxImport";
            this.pictureBoxImport.ScaleImage = Infragistics.Win.ScaleImage.Never;
            this.pictureBoxImport.UseAppStyling = false;
            this.pictureBoxImport.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.pictureBoxImport.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // labelTitle
            // 
            resources.ApplyResources(this.labelTitle, "labelTitle");
            this.labelTitle.Name = "labelTitle";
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
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // textEditorFile
            // 
            resources.ApplyResources(this.textEditorFile, "textEditorFile");
            this.textEditorFile.Name = "textEditorFile";
            // 
            // linkLabelKnowledgeBase
            // 
            resources.ApplyResources(this.linkLabelKnowledgeBase, "linkLabelKnowledgeBase");
            this.linkLabelKnowledgeBase.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelKnowledgeBase.Name = "linkLabelKnowledgeBase";
            this.linkLabelKnowledgeBase.TabStop = true;
            this.linkLabelKnowledgeBase.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelKnowledgeBase_LinkClicked);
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
            // ImportHostListsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.ultraLabelFileToImport);
            this.Controls.Add(this.ultraLabelMoreInfo);
            this.Controls.Add(this.textEditorFile);
            this.Controls.Add(this.linkLabelKnowledgeBase);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.panelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportHostListsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panelTitle.ResumeLayout(false);
            this.panelTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFile)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
