/*
 * A modal warning dialog that shows a warning icon, a header, explanatory text, a question, a help
 * link and OK and Cancel buttons, with all visible text taken from resources. The constructor
 * builds the designer controls, then restyles them and wires the handlers, in that order. OK
 * closes the dialog with DialogResult.OK, and Cancel or Esc closes it with Cancel, so a caller
 * reads the choice from ShowDialog. The help link opens a help topic. The window caption is
 * centred by padding it with spaces measured in pixels.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using System.Drawing;
using Helper = TelneLor.Server.Configuration.ConfigurationWizard.Helper.HelpGuideTopicsHelper;
using System.ComponentModel;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    public class InternetSessionUrlNotVerifiedDlg : Form
    {
        private IContainer components = null;
        #region Controls
        /// <summary>
        /// Like the other control fields, this stays null until InitializeComponent creates it.
        /// </summary>
        private System.Windows.Forms.PictureBox _warningPictureBox = null;

        private System.Windows.Forms.Panel _footerLayout;
        private System.Windows.Forms.Panel _headerLayout;
        private System.Windows.Forms.Label _doYouWantToUpdateUrlLabel;
        private System.Windows.Forms.LinkLabel _helpMeSetupLabel;
        private System.Windows.Forms.Label _headerLabel;
        private System.Windows.Forms.Label _mainTextLabel;
        private Infragistics.Win.Misc.UltraButton _cancelBtn;
        private Infragistics.Win.Misc.UltraButton _okButton;
        private System.Windows.Forms.Panel _mainLayout;
        #endregion

        public InternetSessionUrlNotVerifiedDlg()
        {
            // The designer code creates the controls, so it must run before InitializeView and
            // AttachEvents touch them.
            InitializeComponent();
            InitializeView();
            AttachEvents();
        }

        /// <summary>
        /// DetachEvents removes exactly these two handlers, so a handler added here must also be
        /// removed there.
        /// </summary>
        private void AttachEvents()
        {
            this._okButton.Click += new EventHandler(OkButton_Click);
            // This uses Click, not LinkClicked, so a click anywhere on the label opens the help.
            this._helpMeSetupLabel.Click += new EventHandler(HelpMeSetupLink_Click);
        }

        /// <summary>
        /// Form properties are set before the controls are styled, and the caption is centred
        /// inside SetFormProperties.
        /// </summary>
        private void InitializeView()
        {
            SetFormProperties();
            SetupControls();
        }

        private void SetupControls()
        {
            SetupHeader();
            SetupFooter();
        }

        private void SetFormProperties()
        {
            // With CancelButton set, Esc or the Cancel button closes the dialog with
            // DialogResult.Cancel, so Cancel needs no click handler.
            this.CancelButton = this._cancelBtn;
            // This resource text is the unpadded caption that SetHeaderAlignment then measures and
            // pads.
            this.Text = Properties.Resources.DWGUICODE_OH0_29;
            this.ShowIcon = this.ShowInTaskbar = false;
            this.MinimizeBox = this.MaximizeBox = false;
            this.BackColor = Color.White;
            // This must run after Text is set from resources, because the padding is measured
            // against the final caption.
            SetHeaderAlignment();
        }
        
        private void SetupHeader()
        {
            this._headerLayout.BackColor = Color.White;
            // The system warning icon is converted to a bitmap for the 32 by 32 picture box from
            // the designer.
            this._warningPictureBox.Image = System.Drawing.SystemIcons.Warning.ToBitmap();

            this._headerLabel.Text = Properties.Resources.DWGUICODE_OH0_30;
            this._headerLabel.ForeColor = Color.FromArgb(53, 88, 188);
            // GraphicsUnit.Pixel makes 11.5 a pixel height, not a point size.
            this._headerLabel.Font = new Font("Arial", 11.5f, FontStyle.Regular, GraphicsUnit.Pixel);

            // This replaces the designer location of the link.
            this._helpMeSetupLabel.Location = new Point(320, 65);
            this._helpMeSetupLabel.LinkBehavior = LinkBehavior.HoverUnderline;

            this._mainTextLabel.Text = Properties.Resources.DWGUICODE_OH0_31;
            this._helpMeSetupLabel.Text = Properties.Resources.DWGUICODE_PH0_44;
            this._doYouWantToUpdateUrlLabel.Text = Properties.Resources.DWGUICODE_OH0_32;
        }

        private void SetupFooter()
        {
            this._footerLayout.BackColor = SystemColors.Control;

            this._okButton.Text = Properties.Resources.DWGUICODE_OH0_33;
            // The chained assignment gives both buttons the same flat style, and the two lines
            // below match them the same way.
            this._cancelBtn.ButtonStyle = this._okButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Flat;
            // With OS themes off, the buttons draw their own flat style and the grey back colour
            // set below.
            this._okButton.UseOsThemes = this._cancelBtn.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this._okButton.BackColor = this._cancelBtn.BackColor = Color.FromArgb(221, 221, 221);

            this._cancelBtn.Text = Properties.Resources.DWGUICODE_PH0_11;
            // Gives OK the initial focus, so Enter confirms the update.
            this._okButton.Select();
        }

        private void SetHeaderAlignment()
        {
            // The caption and a single space are measured with the same Graphics and this.Font, so
            // the number of spaces depends only on their widths in that font.
            Graphics g = this.CreateGraphics();
            // The caption is centred by hand by padding it with leading spaces. This is the
            // horizontal offset at which the trimmed caption would start if it were centred on the
            // form width.
            double pixelsNeededForTheTextToStartFromWhereItToBeError = this.Width / 2 - (g.MeasureString(this.Text.Trim(), this.Font).Width / 2);
            double spaceWidth = g.MeasureString(" ", this.Font).Width;
            double measuredWidth = 0;
            System.Text.StringBuilder headerWithBlackSpacesAdded = new StringBuilder();
            // One leading space is always added. If the caption is wider than the form, the offset
            // is negative, the loop never runs, and this single space is all the padding.
            headerWithBlackSpacesAdded.Append(" ");

            // Spaces are added only while the next one still fits before the offset. With a 500 px
            // form, a 100 px caption and 4 px spaces, the offset is 200, the loop adds 49 spaces,
            // and the caption gets 50 in total.
            while (measuredWidth + spaceWidth < pixelsNeededForTheTextToStartFromWhereItToBeError)
            {
                //need to add blank spaces before the header text;
                measuredWidth += spaceWidth;
                headerWithBlackSpacesAdded.Append(" ");
            }
            // The caption is trimmed first, so calling this again recentres it instead of adding
            // more padding.
            this.Text = headerWithBlackSpacesAdded.Append(this.Text.Trim()).ToString();
        }

        #region GUI Events
        private void OkButton_Click(object sender, EventArgs e)
        {
            // The result is set before closing, so the wizard reads OK from ShowDialog.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void HelpMeSetupLink_Click(object sender, EventArgs e)
        {
            // Opens the matching help topic in the guide, with the dialog's parent form as the
            // help owner.
            System.Windows.Forms.Help.ShowHelp(this.ParentForm, Helper.HelpGuideTopicsHelper.GetHelperGuidePath(), Helper.HelpGuideTopicsHelper.GetHelpMeSetThisUp());
        }
        #endregion
        
        private void DetachEvents()
        {
            // Each new EventHandler over the same instance method equals the one added in
            // AttachEvents, so -= finds and removes it.
            this._okButton.Click -= new EventHandler(OkButton_Click);
            this._helpMeSetupLabel.Click -= new EventHandler(HelpMeSetupLink_Click);
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are detached and components disposed only on an explicit dispose with
            // components set. base.Dispose runs in every case.
            if (disposing && (components != null))
            {
                // Handlers are detached before the components are released.
                DetachEvents();                
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._mainLayout = new System.Windows.Forms.Panel();
            this._footerLayout = new System.Windows.Forms.Panel();
            this._cancelBtn = new Infragistics.Win.Misc.UltraButton();
            this._okButton = new Infragistics.Win.Misc.UltraButton();
            this._headerLayout = new System.Windows.Forms.Panel();
            this._doYouWantToUpdateUrlLabel = new System.Windows.Forms.Label();
            this._warningPictureBox = new System.Windows.Forms.PictureBox();
            this._helpMeSetupLabel = new System.Windows.Forms.LinkLabel();
            this._headerLabel = new System.Windows.Forms.Label();
            this._mainTextLabel = new System.Windows.Forms.Label();
            this._mainLayout.SuspendLayout();
            this._footerLayout.SuspendLayout();
            this._headerLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _mainLayout
            // 
            this._mainLayout.Controls.Add(this._footerLayout);
            this._mainLayout.Controls.Add(this._headerLayout);
            this._mainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this._mainLayout.Location = new System.Drawing.Point(0, 0);
            this._mainLayout.Name = "_mainLayout";
            this._mainLayout.Size = new System.Drawing.Size(482, 155);
            this._mainLayout.TabIndex = 0;
            // 
            // _footerLayout
            // 
            this._footerLayout.Controls.Add(this._cancelBtn);
            this._footerLayout.Controls.Add(this._okButton);
            this._footerLayout.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._footerLayout.Location = new System.Drawing.Point(0, 115);
            this._footerLayout.Name = "_footerLayout";
            this._footerLayout.Size = new System.Drawing.Size(482, 40);
            this._footerLayout.TabIndex = 6;
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelBtn.Font = new System.Drawing.Font("Arial", 8.25F);
            this._cancelBtn.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._cancelBtn.Location = new System.Drawing.Point(395, 10);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 2;
            this._cancelBtn.Text = "Cancel";
            // 
            // _okButton
            // 
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._okButton.Font = new System.Drawing.Font("Arial", 8.25F);
            this._okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._okButton.Location = new System.Drawing.Point(311, 10);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 23);
            this._okButton.TabIndex = 1;
            this._okButton.Text = "OK";
            // 
            // _headerLayout
            // 
            this._headerLayout.Controls.Add(this._doYouWantToUpdateUrlLabel);
            this._headerLayout.Controls.Add(this._warningPictureBox);
            this._headerLayout.Controls.Add(this._helpMeSetupLabel);
            this._headerLayout.Controls.Add(this._headerLabel);
            this._headerLayout.Controls.Add(this._mainTextLabel);
            this._headerLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this._headerLayout.Location = new System.Drawing.Point(0, 0);
            this._headerLayout.Name = "_headerLayout";
            this._headerLayout.Size = new System.Drawing.Size(482, 155);
            this._headerLayout.TabIndex = 5;
            // 
            // _doYouWantToUpdateUrlLabel
            // 
            this._doYouWantToUpdateUrlLabel.Location = new System.Drawing.Point(78, 89);
            this._doYouWantToUpdateUrlLabel.Name = "_doYouWantToUpdateUrlLabel";
            this._doYouWantToUpdateUrlLabel.Size = new System.Drawing.Size(255, 17);
            this._doYouWantToUpdateUrlLabel.TabIndex = 4;
            this._doYouWantToUpdateUrlLabel.Text = "doYouWantToUpdateUrlLabel";
            // 
            // _warningPictureBox
            // 
            this._warningPictureBox.Location = new System.Drawing.Point(28, 23);
            this._warningPictureBox.Name = "_warningPictureBox";
            this._warningPictureBox.Size = new System.Drawing.Size(32, 32);
            this._warningPictureBox.TabIndex = 0;
            this._warningPictureBox.TabStop = false;
            // 
            // _helpMeSetupLabel
            // 
            this._helpMeSetupLabel.AutoSize = true;
            this._helpMeSetupLabel.Location = new System.Drawing.Point(361, 96);
            this._helpMeSetupLabel.Name = "_helpMeSetupLabel";
            this._helpMeSetupLabel.Size = new System.Drawing.Size(96, 13);
            this._helpMeSetupLabel.TabIndex = 3;
            this._helpMeSetupLabel.TabStop = true;
            this._helpMeSetupLabel.Text = "helpMeSetupLabel";
            // 
            // _headerLabel
            // 
            this._headerLabel.AutoSize = true;
            this._headerLabel.Location = new System.Drawing.Point(78, 23);
            this._headerLabel.Name = "_headerLabel";
            this._headerLabel.Size = new System.Drawing.Size(66, 13);
            this._headerLabel.TabIndex = 1;
            this._headerLabel.Text = "headerLabel";
            // 
            // _mainTextLabel
            // 
            this._mainTextLabel.Location = new System.Drawing.Point(78, 52);
            this._mainTextLabel.Name = "_mainTextLabel";
            this._mainTextLabel.Size = new System.Drawing.Size(379, 40);
            this._mainTextLabel.TabIndex = 2;
            this._mainTextLabel.Text = "mainTextLabel";
            // 
            // InternetSessionUrlNotVerifiedDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 155);
            this.Controls.Add(this._mainLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "InternetSessionUrlNotVerifiedDlg";
            this.Text = "InternetSessionUrlNotVerifiedDlg";
            this._mainLayout.ResumeLayout(false);
            this._footerLayout.ResumeLayout(false);
            this._headerLayout.ResumeLayout(false);
            this._headerLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
