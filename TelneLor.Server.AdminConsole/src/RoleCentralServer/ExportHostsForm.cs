#pragma warning disable 1591

using TelneLor.Server.AdminConsole.Properties;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class ExportHostsForm : Form
    {
        #region Members

        private string fileName;
        private bool skipValueChangeProcessing;

        public enum Sources { AllHosts, SelectedFolder };

        #endregion

        #region Properties

        /// <summary>
        /// Null until the user confirms a file in the Browse dialog.
        /// </summary>
        public string FileName { get { return fileName; } }
        public Sources Source
        {
            get
            {
                // Any state other than FromFolder checked reports AllHosts.
                if (ultraCheckEditorFromFolder.Checked)
                    return Sources.SelectedFolder;
                return Sources.AllHosts;
            }
        }
        #endregion

        #region Construction
        public ExportHostsForm(string contextFolderName)
        {
            this.InitializeComponent();
            this.ultraTextEditorContextFolder.Text = contextFolderName;
            // Must follow InitializeComponent, because it enumerates the check editors already
            // placed in the source group box.
            this.CheckBoxesToRadioButtons();

            this.ultraButtonBrowse.Click += new EventHandler(ButtonBrowse_Click);
            this.buttonOk.Click += new EventHandler(ButtonOk_Click);
        }

        #endregion

        #region Events

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // The destination box is read-only, so this field is set only by the Browse dialog.
            if(string.IsNullOrEmpty(this.fileName))
            {
                Utils.ShowWarningMessage(Resources.DWGUICODE_AS0_10, this.Text);

                //Need to change the default behaviour of Ok button. We don't want
                //to close the dialog if user doesn't specify destination file name.
                this.DialogResult = DialogResult.None;
                this.ultraButtonBrowse.Focus();
            }
        }
        private void ButtonBrowse_Click(object sender, EventArgs e)
        {
            using(SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = Resources.DWGUICODE_AS0_9;
                saveFileDialog.Title = Resources.DWGUICODE_AS0_8;
                saveFileDialog.CheckPathExists = true;
                saveFileDialog.OverwritePrompt = true;

                DialogResult result = saveFileDialog.ShowDialog();
                if(result == DialogResult.OK)
                {
                    // Cancelling the save dialog keeps any file chosen earlier.
                    this.fileName = saveFileDialog.FileName;
                    this.textEditorDestination.Text = this.fileName;
                }
            }
        }
        #endregion

        #region Instance methods
        private void CheckBoxesToRadioButtons()
        {
            var testees = this.ultraGroupBoxExportSource.Controls.OfType<UltraCheckEditor>();
            //Setup our "radio buttons"
            this.ultraCheckEditorAllHosts.Checked = true;
            // Handlers are attached after AllHosts is checked, so that initial check raises
            // neither handler.
            foreach(UltraCheckEditor testee in testees)
            {
                testee.GlyphInfo = UIElementDrawParams.StandardRadioButtonGlyphInfo;
                testee.BeforeCheckStateChanged += new CheckEditor.BeforeCheckStateChangedHandler(CheckBoxEditor_BeforeCheckStateChanged);
                testee.CheckedChanged += new EventHandler(CheckBoxEditor_CheckedChanged);
            }
        }
        private void CheckBoxEditor_CheckedChanged(object sender, EventArgs e)
        {
            UltraCheckEditor typedSender = (UltraCheckEditor)sender;

            //If the fired sender was "checked", reset the "state" for the other ultracheckeditors
            //One thing to consider, is that this MUST be on the CheckedChanged event for the control
            //because the BeforeCheckStateChanged event will not consistently fire correctly.
            try
            {
                this.ultraGroupBoxExportSource.BeginUpdate();
                // Set before unchecking the other boxes so the BeforeCheckStateChanged handler
                // lets those programmatic changes through instead of cancelling them.
                this.skipValueChangeProcessing = true;
                if(typedSender.Checked)
                {
                    var testees = this.ultraGroupBoxExportSource.Controls.OfType<UltraCheckEditor>().Where(testee => !Object.ReferenceEquals(testee, typedSender));
                    foreach(UltraCheckEditor testee in testees)
                    {
                        testee.Checked = false;
                    }
                }
            }
            finally
            {
                // Cleared in finally so a failure while unchecking cannot leave user clicks
                // permanently unblocked.
                this.skipValueChangeProcessing = false;
                this.ultraGroupBoxExportSource.EndUpdate();
            }
        }
        private void CheckBoxEditor_BeforeCheckStateChanged(object sender, CancelEventArgs e)
        {
            //If the value is programatically changed because our radiobuttons need to mutually exclude
            //based on which one is fired...don't do anything (otherwise they cancel each other out)
            if(!this.skipValueChangeProcessing)
            {
                UltraCheckEditor typedSender = (UltraCheckEditor)sender;
                // A user click that would clear the checked box is cancelled, so one source box
                // always stays checked and the pair behaves like radio buttons.
                e.Cancel = typedSender.Checked;
            }
        }
        #endregion
    }
}
#pragma warning restore 1591
