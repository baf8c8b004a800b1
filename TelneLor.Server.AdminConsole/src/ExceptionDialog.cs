/*
 * Shows a modal error dialog listing an exception's message and each inner exception's message. It
 * also offers links that open two web pages, the console's log file in Notepad, and a diagnostics
 * program beside the executable. The constructor builds the controls, chooses the button caption
 * from the terminate flag and fills a read-only text box. The flag is kept for the FormClosed
 * handler, which ends the process however the dialog closes. Each link handler starts a process;
 * if that throws, it logs the failure and then shows an error message rather than letting the
 * exception leave the click handler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Interfaces;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// Modal error dialog that lists an exception and all its inner exceptions, and can end the
    /// process when closed.
    /// </summary>
    public class ExceptionDialog : Form
    {
        /// <summary>
        /// Static, so one logger serves every dialog instance; each link handler writes to it
        /// before showing its message.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Set only in the constructor and read twice: for the button caption and in the FormClosed
        /// handler.
        /// </summary>
        private readonly bool _terminateApplication;

        private IContainer components;
        private Label labelErrorIntro;
        private LinkLabel linkSolarKnowledge;
        private LinkLabel linkContactSupport;
        private Label labelException;
        private PictureBox pictureBox1;
        private UltraButton buttonOk;
        private UltraTextEditor textEditorMessage;
        private UltraLabel ultraLabel3;
        private UltraLabel ultraLabel4;
        private UltraLabel ultraLabel5;
        private UltraLabel ultraLabel6;
        private UltraLabel ultraLabel7;
        private LinkLabel linkDiagnostics;
        private LinkLabel linkLogFiles;
        private Label labelSeparator;

        public ExceptionDialog(Exception handledException, bool terminateApplication)
        {
            // Must run first, because buttonOk and textEditorMessage stay null until
            // InitializeComponent creates them, and the next assignments would throw.
            InitializeComponent();

            _terminateApplication = terminateApplication;
            // The button caption tells the user whether closing will end the console.
            buttonOk.Text = _terminateApplication ? Resources.DWGUICODE_OK0_27 : Resources.DWGUICODE_OK0_28;

            string text = string.Empty;
            // A do-while, so handledException must not be null. Messages are listed outermost
            // first, one per line; outer "A" with inner "B" gives "A", newline, "B", newline.
            do
            {
                // Appending in loop order puts the outermost exception first and the deepest inner
                // exception last.
                text += handledException.Message;
                text += Environment.NewLine;
                // The loop ends when an exception has no inner exception, so even a single
                // exception leaves a trailing newline in the text.
                handledException = handledException.InnerException;
            } while (handledException != null);

            // InitializeComponent makes this editor read-only, so the user can view the messages
            // but not change them.
            textEditorMessage.Text = text;
        }

        /// <summary>
        /// Runs however the form closes. Kill ends the process at once, without returning to the
        /// caller of the dialog.
        /// </summary>
        private void ExceptionDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Make sure all other running threads are terminated...
            if (_terminateApplication)
                Process.GetCurrentProcess().Kill();
        }

        private void linkSolarKnowledge_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Read before the try so the catch can report which URL failed.
            string url = Resources.DWGUICODE_AS0_25;
            try
            {
                // opens the web page in the registered browser.
                Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", url, ex.Message);
                // Passes the URL, a newline and the exception message in that order, the same as
                // the contact support handler.
                string msg = string.Format(Resources.DWGUICODE_OK0_29, url, Environment.NewLine, ex.Message);
                Utils.ShowAppErrorMessage(msg);
            }
        }

        private void linkLogFiles_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // CommonApplicationData is a machine-wide folder, so the log path is the same for
            // every user of the machine.
            string commonAppFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The embedded backslash makes two nested folders, giving for example
            // commonAppFolder\TelneLor\Server\AdminConsole.log.
            string logFolderPath = System.IO.Path.Combine(commonAppFolder, "TelneLor\\Server");
            string logFileName = System.IO.Path.Combine(logFolderPath, "AdminConsole.log");

            try
            {
                // A missing log file is reported by Notepad itself. This only throws when Notepad
                // cannot be started.
                Process.Start("notepad.exe", logFileName);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening log file [{0}]. Exception: {1}", logFileName, ex.Message);
                // Same argument order as the URL messages, with the log file path first.
                string msg = string.Format(Resources.DWGUICODE_OK0_30, logFileName, Environment.NewLine, ex.Message);
                Utils.ShowAppErrorMessage(msg);
            }
        }

        private void linkDiagnostics_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Declared outside the try so the catch can log it even when Combine throws.
            string diagnosticsFilePath = string.Empty;
            try
            {
                // Application.StartupPath is the folder of the running executable, so the
                // diagnostics program is only found if it sits beside the console.
                diagnosticsFilePath = System.IO.Path.Combine(Application.StartupPath, "ValtemexDiagnostics.exe");
                Process.Start(diagnosticsFilePath);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error running diagnostics from [{0}]. Exception: {1}", diagnosticsFilePath, ex.Message);
                // This resource takes the newline first and the path last, unlike the other link
                // messages.
                string msg = string.Format(Resources.DWGUICODE_OK0_31, Environment.NewLine, ex.Message, diagnosticsFilePath);
                Utils.ShowAppErrorMessage(msg);
            }
        }

        private void linkContactSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same steps as the knowledge link, with a different resource URL.
            string url = Resources.DWGUICODE_AS0_26;
            try
            {
                // opens the web page in the registered browser.
                Process.Start(url);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error opening URL [{0}]. Exception: {1}", url, ex.Message);
                string msg = string.Format(Resources.DWGUICODE_OK0_29, url, Environment.NewLine, ex.Message);
                Utils.ShowAppErrorMessage(msg);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not from a
            // finalizer; base.Dispose still runs in every case.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The dialog has no control box. buttonOk is both Accept and Cancel button, so Enter, Esc
        /// and the button are the ways to close it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExceptionDialog));
            labelErrorIntro = new Label();
            linkSolarKnowledge = new LinkLabel();
            linkContactSupport = new LinkLabel();
            labelException = new Label();
            pictureBox1 = new PictureBox();
            buttonOk = new UltraButton();
            textEditorMessage = new UltraTextEditor();
            ultraLabel3 = new UltraLabel();
            ultraLabel4 = new UltraLabel();
            ultraLabel5 = new UltraLabel();
            ultraLabel6 = new UltraLabel();
            ultraLabel7 = new UltraLabel();
            linkDiagnostics = new LinkLabel();
            linkLogFiles = new LinkLabel();
            labelSeparator = new Label();
            ((ISupportInitialize)pictureBox1).BeginInit();
            ((ISupportInitialize)textEditorMessage).BeginInit();
            SuspendLayout();

            // labelErrorIntro
            resources.ApplyResources(labelErrorIntro, "labelErrorIntro");
            labelErrorIntro.ForeColor = SystemColors.HotTrack;
            labelErrorIntro.Name = "labelErrorIntro";

            // linkSolarKnowledge
            resources.ApplyResources(linkSolarKnowledge, "linkSolarKnowledge");
            linkSolarKnowledge.LinkColor = Color.RoyalBlue;
            linkSolarKnowledge.Name = "linkSolarKnowledge";
            linkSolarKnowledge.TabStop = true;
            linkSolarKnowledge.LinkClicked += linkSolarKnowledge_LinkClicked;

            // linkContactSupport
            resources.ApplyResources(linkContactSupport, "linkContactSupport");
            linkContactSupport.LinkColor = Color.RoyalBlue;
            linkContactSupport.Name = "linkContactSupport";
            linkContactSupport.TabStop = true;
            linkContactSupport.LinkClicked += linkContactSupport_LinkClicked;

            // labelException
            resources.ApplyResources(labelException, "labelException");
            labelException.Name = "labelException";

            // pictureBox1
            pictureBox1.Image = Resources.bejf;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;

            // buttonOk
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.DialogResult = DialogResult.Cancel;
            buttonOk.Name = "buttonOk";

            // textEditorMessage
            resources.ApplyResources(textEditorMessage, "textEditorMessage");
            textEditorMessage.Name = "textEditorMessage";
            textEditorMessage.ReadOnly = true;

            // ultraLabel3
            resources.ApplyResources(ultraLabel3, "ultraLabel3");
            ultraLabel3.Name = "ultraLabel3";

            // ultraLabel4
            resources.ApplyResources(ultraLabel4, "ultraLabel4");
            ultraLabel4.Name = "ultraLabel4";

            // ultraLabel5
            resources.ApplyResources(ultraLabel5, "ultraLabel5");
            ultraLabel5.Name = "ultraLabel5";

            // ultraLabel6
            resources.ApplyResources(ultraLabel6, "ultraLabel6");
            ultraLabel6.Name = "ultraLabel6";

            // ultraLabel7
            resources.ApplyResources(ultraLabel7, "ultraLabel7");
            ultraLabel7.Name = "ultraLabel7";

            // linkDiagnostics
            resources.ApplyResources(linkDiagnostics, "linkDiagnostics");
            linkDiagnostics.LinkColor = Color.RoyalBlue;
            linkDiagnostics.Name = "linkDiagnostics";
            linkDiagnostics.TabStop = true;
            linkDiagnostics.LinkClicked += linkDiagnostics_LinkClicked;

            // linkLogFiles
            resources.ApplyResources(linkLogFiles, "linkLogFiles");
            linkLogFiles.LinkColor = Color.RoyalBlue;
            linkLogFiles.Name = "linkLogFiles";
            linkLogFiles.TabStop = true;
            linkLogFiles.LinkClicked += linkLogFiles_LinkClicked;

            // labelSeparator
            labelSeparator.BackColor = Color.Black;
            labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            labelSeparator.ForeColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(labelSeparator, "labelSeparator");
            labelSeparator.Name = "labelSeparator";

            // ExceptionDialog
            AcceptButton = buttonOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonOk;
            ControlBox = false;
            Controls.Add(labelSeparator);
            Controls.Add(linkLogFiles);
            Controls.Add(linkDiagnostics);
            Controls.Add(ultraLabel7);
            Controls.Add(ultraLabel6);
            Controls.Add(ultraLabel5);
            Controls.Add(ultraLabel4);
            Controls.Add(ultraLabel3);
            Controls.Add(textEditorMessage);
            Controls.Add(buttonOk);
            Controls.Add(pictureBox1);
            Controls.Add(labelException);
            Controls.Add(linkContactSupport);
            Controls.Add(linkSolarKnowledge);
            Controls.Add(labelErrorIntro);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExceptionDialog";
            ShowIcon = false;
            FormClosed += ExceptionDialog_FormClosed;
            ((ISupportInitialize)pictureBox1).EndInit();
            ((ISupportInitialize)textEditorMessage).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
