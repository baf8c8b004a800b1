/*
 * Shows, in a fixed-size dialog, the licence details of each enabled server role, one read-only
 * rich text box per licence. On load the Mobile Gateway role is queried first, then the Central
 * Server role, whose single licence object fills two boxes. A role that is not enabled has its
 * group box hidden. GetLicenseData turns one LicenseInformation into an RTF document through
 * AddTextValue, and falls back to fixed resource text when rendering fails.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using DERoleMG = TelneLor.Server.RoleMobileGateway.BusinessObjects;
using DERoleRS = TelneLor.Server.RoleCentralServer.BusinessObjects;
using System.Drawing;
using System.Text;
using System.Threading;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Common.Licensing;
using System.Diagnostics;

namespace TelneLor.Server.AdminConsole
{
	/// <summary>
	/// Dialog that shows the license information of the enabled server roles.
	/// </summary>
	public class LicenseForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Static, so every instance of the dialog writes through the same logger.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Released in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.Misc.UltraButton buttonClose;
        private System.Windows.Forms.Label labelSeparator;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel linkLabelLearnMore;
        private System.Windows.Forms.GroupBox groupBoxMRC;
        private System.Windows.Forms.RichTextBox licenseDetailsDMRC;
        private System.Windows.Forms.GroupBox groupBoxDRS;
        private System.Windows.Forms.RichTextBox licenseDetailsDRS;
        private System.Windows.Forms.GroupBox groupBoxDMG;
        private System.Windows.Forms.RichTextBox licenseDetailsDMG;

		#region Constructor and Dispose
		/// <summary>
		/// InitializeComponent runs before the Load subscription, so every control exists by the
		/// time LicenseForm_Load touches it.
		/// </summary>
		public LicenseForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.Load += new EventHandler(LicenseForm_Load);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// True when called through Dispose() rather than from the finalizer; only then are the
			// managed components released.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Event Handling
        /// <summary>
        /// Runs once, before the dialog is first shown. Each role has its own try block, and each
        /// failure logs, shows the exception dialog and closes the form.
        /// </summary>
        private void LicenseForm_Load(object sender, EventArgs e)
        {
            _log.Debug("Loading license information dialog");

            // Mobile Gateway is handled first. A failure here shows the exception dialog with the
            // Exit action, closes the form and returns, so Central Server is not queried.
            try
            {
                DERoleMG.Role mobileGateway = DERoleMG.Role.GetRole();

                // A disabled role's group box is hidden so the flow layout panel closes up the
                // gap.
                groupBoxDMG.Visible = mobileGateway.Enabled;
                
                if (mobileGateway.Enabled)
                {
                    _log.Debug("Mobile Gateway role is enabled");

                    DERoleMG.License lic = DERoleMG.License.GetLicense();
                    TelneLor.Server.Common.Licensing.LicenseInformation mobLicInfo = lic.LicenseInformation;
                    
                    GetLicenseData(mobLicInfo, licenseDetailsDMG);
                }
            }
            catch (Exception exc)
            {
                _log.Error("Error during computing license information for Mobile Gateway", exc);
                
                // The action passed is Continue; Close then ends the dialog and return skips the
                // Central Server block.
                AppExceptionHandler.ShowThreadExceptionDialog(exc, ExceptionHandler.PostExceptionAction.Continue);
                Close();
                return;
            }

            try
            {
                // Not reached when the Mobile Gateway block failed.
                DERoleRS.Role centralServer = DERoleRS.Role.GetRole();

                // The Central Server role alone decides whether both the MRC and the DRS group
                // boxes are shown.
                groupBoxDRS.Visible = groupBoxMRC.Visible = centralServer.Enabled;

                if (centralServer.Enabled)
                {
                    _log.Debug("Central Server role is enabled");

                    // Both MRC and DRS licence details come from the same Central Server licence
                    // object.
                    DERoleRS.License Liccentral = DERoleRS.License.GetLicense();
                    LicenseInformation liconConnectInformation = Liccentral.LicenseInformationMRC;
                    LicenseInformation DRSLicense_Information = Liccentral.LicenseInformationDRS;

                    // MRC is rendered before DRS. A rendering failure in either is handled inside
                    // GetLicenseData, so both boxes are still filled.
                    GetLicenseData(liconConnectInformation, licenseDetailsDMRC);
                    GetLicenseData(DRSLicense_Information, licenseDetailsDRS);
                }
            }
            catch (Exception exc)
            {
                _log.Error("Error during computing license information for Central Server", exc);

                AppExceptionHandler.ShowThreadExceptionDialog(exc, ExceptionHandler.PostExceptionAction.Continue);
                Close();
                return;
            }
        }

        /// <summary>
        /// Writes into textBox either the real details (type, user count, then days left or a
        /// maintenance date) or a fallback message. Failures never leave this method, so
        /// LicenseForm_Load's catch only sees errors from reading roles and licences.
        /// </summary>
        private void GetLicenseData(LicenseInformation licInfo, RichTextBox textBox)
        {
            StringBuilder licenseInfoBuilder;

            try
            {
                // Builds one RTF document per box. The brace opened here is closed before the Rtf
                // assignment, and every label goes through the RTF escape helper first.
                licenseInfoBuilder = new StringBuilder(@"{\rtf1 \b0 ");
                // The maintenance date uses the short date pattern of the current thread culture,
                // so the displayed form follows the user's regional settings.
                string dateFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

                // The licence type is shown as its enum member name.
                AddTextValue(licenseInfoBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_LK0_35), licInfo.Type.ToString());
                AddTextValue(licenseInfoBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_LK0_29), licInfo.MaxEnabledUsers.ToString());

                // Evaluation, Trial and Demonstration licences show the days left. Every other
                // type shows the maintenance end date instead.
                if( licInfo.Type == LicenseType.Evaluation || licInfo.Type == LicenseType.EvalExtension || licInfo.Type == LicenseType.Beta )
                {
                    // Taken when the type is Evaluation, EvalExtension or Beta.
                    AddTextValue(licenseInfoBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_LK0_33), licInfo.ExpirationDaysLeft.ToString());                    
                }
                else
                {
                    // With a short date pattern such as "dd.MM.yyyy", the date is written as
                    // day.month.year in digits.
                    AddTextValue(licenseInfoBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_LK0_34), licInfo.MaintenanceExpiration.ToString(dateFormat));
                }

                // Closes the group opened by the initial "{\rtf1", which the Rtf setter needs to
                // read the text as RTF.
                licenseInfoBuilder.Append("}");
                // Assigning Rtf replaces the whole box content. If the text is not valid RTF, the
                // setter throws ArgumentException, which lands in the fallback below.
                textBox.Rtf = licenseInfoBuilder.ToString();
            }
            catch (Exception exc)
            {
                // The fallback prints the type label followed by fixed resource text, a blank
                // line, and then a second fixed line.
                _log.Error("Exception occured while rendering license information data.", exc);

                StringBuilder sb = new StringBuilder(@"{\rtf1 \b0 ");

                AddTextValue(sb, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_LK0_35), RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_LK0_37));
                // With no name and no value, this writes only a paragraph break, leaving an empty
                // line between the two fallback lines.
                AddTextValue(sb, null, null);
                // Passing a null name writes only the value, with no leading space.
                AddTextValue(sb, null, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_LK0_36));

                textBox.Rtf = sb.ToString();
            }
        }

        /// <summary>
        /// Writes one paragraph: the name and a space, then the value. Null or empty parts are
        /// skipped, but the closing \par is always written.
        /// </summary>
        protected void AddTextValue(StringBuilder sb, string name, string value)
        {
            // For example, name "Users" and value "25" append "Users 25 \par ".
            if (!string.IsNullOrEmpty(name))
            {
                sb.AppendFormat("{0} ", name);
            }
            // The value is appended as given, so RTF control characters in it are not escaped
            // here.
            if (!string.IsNullOrEmpty(value))
            {
                sb.AppendFormat("{0}", value);
            }
            // Because this step is unconditional, a call with both parts empty still produces one
            // blank paragraph.
            sb.Append(@" \par ");
        }

        /// <summary>
        /// Read from the resources once, when the type is initialised, and shared by all instances.
        /// </summary>
        private static readonly string learnMoreInfo = TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_AS0_23;
        /// <summary>
        /// Hooked up in InitializeComponent. Process.Start hands the string to the shell, which
        /// opens it with whatever program is associated with it.
        /// </summary>
        private void linkLabelLearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // If the link cannot be opened, the error is only logged and the dialog stays
                // open.
                Process.Start(learnMoreInfo);
            }
            catch (System.Exception exc)
            {
                _log.Error("Exception occured during opening link", exc);
            }
        }
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Most text, sizes and positions come from ApplyResources with the form's resx, so they
        /// follow the UI culture. The layout is suspended while controls are added and resumed at
        /// the end, so it is computed once. The flow panel holds MRC, DRS and DMG in that order,
        /// which is why hiding a box moves the ones after it up. buttonClose is both AcceptButton
        /// and CancelButton with DialogResult OK, so Enter, Esc and a click all close the dialog
        /// with OK.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonClose = new Infragistics.Win.Misc.UltraButton();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBoxMRC = new System.Windows.Forms.GroupBox();
            this.licenseDetailsDMRC = new System.Windows.Forms.RichTextBox();
            this.groupBoxDRS = new System.Windows.Forms.GroupBox();
            this.licenseDetailsDRS = new System.Windows.Forms.RichTextBox();
            this.groupBoxDMG = new System.Windows.Forms.GroupBox();
            this.licenseDetailsDMG = new System.Windows.Forms.RichTextBox();
            this.linkLabelLearnMore = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBoxMRC.SuspendLayout();
            this.groupBoxDRS.SuspendLayout();
            this.groupBoxDMG.SuspendLayout();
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
            this.ultraPictureBox1.Image = ((object)(resources.GetObject("ultraPictureBox1.Image")));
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
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Name = "buttonClose";
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.groupBoxMRC);
            this.flowLayoutPanel1.Controls.Add(this.groupBoxDRS);
            this.flowLayoutPanel1.Controls.Add(this.groupBoxDMG);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // groupBoxMRC
            // 
            resources.ApplyResources(this.groupBoxMRC, "groupBoxMRC");
            this.groupBoxMRC.Controls.Add(this.licenseDetailsDMRC);
            this.groupBoxMRC.Name = "groupBoxMRC";
            this.groupBoxMRC.TabStop = false;
            // 
            // licenseDetailsDMRC
            // 
            this.licenseDetailsDMRC.BackColor = System.Drawing.SystemColors.Control;
            this.licenseDetailsDMRC.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.licenseDetailsDMRC, "licenseDetailsDMRC");
            this.licenseDetailsDMRC.Name = "licenseDetailsDMRC";
            this.licenseDetailsDMRC.ReadOnly = true;
            this.licenseDetailsDMRC.TabStop = false;
            // 
            // groupBoxDRS
            // 
            resources.ApplyResources(this.groupBoxDRS, "groupBoxDRS");
            this.groupBoxDRS.Controls.Add(this.licenseDetailsDRS);
            this.groupBoxDRS.Name = "groupBoxDRS";
            this.groupBoxDRS.TabStop = false;
            // 
            // licenseDetailsDRS
            // 
            this.licenseDetailsDRS.BackColor = System.Drawing.SystemColors.Control;
            this.licenseDetailsDRS.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.licenseDetailsDRS, "licenseDetailsDRS");
            this.licenseDetailsDRS.Name = "licenseDetailsDRS";
            this.licenseDetailsDRS.ReadOnly = true;
            this.licenseDetailsDRS.TabStop = false;
            // 
            // groupBoxDMG
            // 
            resources.ApplyResources(this.groupBoxDMG, "groupBoxDMG");
            this.groupBoxDMG.Controls.Add(this.licenseDetailsDMG);
            this.groupBoxDMG.Name = "groupBoxDMG";
            this.groupBoxDMG.TabStop = false;
            // 
            // licenseDetailsDMG
            // 
            this.licenseDetailsDMG.BackColor = System.Drawing.SystemColors.Control;
            this.licenseDetailsDMG.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.licenseDetailsDMG, "licenseDetailsDMG");
            this.licenseDetailsDMG.Name = "licenseDetailsDMG";
            this.licenseDetailsDMG.ReadOnly = true;
            this.licenseDetailsDMG.TabStop = false;
            // 
            // linkLabelLearnMore
            // 
            resources.ApplyResources(this.linkLabelLearnMore, "linkLabelLearnMore");
            this.linkLabelLearnMore.LinkColor = System.Drawing.Color.RoyalBlue;
            this.linkLabelLearnMore.Name = "linkLabelLearnMore";
            this.linkLabelLearnMore.TabStop = true;
            this.linkLabelLearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLearnMore_LinkClicked);
            // 
            // LicenseForm
            // 
            this.AcceptButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.linkLabelLearnMore);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.groupBoxMRC.ResumeLayout(false);
            this.groupBoxDRS.ResumeLayout(false);
            this.groupBoxDMG.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion
	}
}
