/*
 * A Windows Forms dialog for adding or editing a licensed user: the first constructor opens it in
 * add mode with no user id, and the second fills the fields from an existing user and locks the
 * password boxes. On Load, each license option with no remaining licenses is greyed out, and in
 * add mode an option that still has licenses is preselected. The ValueChanged handler then uses
 * the greyed colour to undo picks of unavailable options. Clicking OK validates the input and sets
 * DialogResult to None on failure, which keeps the dialog open. The caller reads the results
 * through the read-only properties after the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;

using LicensedUser = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    public partial class AddOrEditLicensedUserForm : Form, IUIElementCreationFilter
    {
        #region Fields

        /// <summary>
        /// Only the edit constructor sets this; in add mode it keeps the enum's default value. Load
        /// uses it to skip greying out the option the edited user already holds.
        /// </summary>
        private readonly LicensedUser.UserLicenseType licenseType;
        private readonly ulong _drsLicensesCount;
        private readonly ulong _mrcLicensesCount;
        private readonly string _title = string.Empty;
        private readonly string _buttonOkCaption = string.Empty;
        private readonly string _messageBoxTitle = string.Empty;
        /// <summary>
        /// Guid.Empty marks add mode; the hint labels, the password check and the option
        /// preselection all branch on it.
        /// </summary>
        private readonly Guid _userId = Guid.Empty;
        /// <summary>
        /// The last accepted option index, restored when a greyed option is clicked; -1 means no
        /// option is checked.
        /// </summary>
        private int _optionSetOldIndex = -1;

        private System.ComponentModel.IContainer components;
        private Infragistics.Win.Misc.UltraLabel ultraLabelLoginName;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorFullName;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorDescription;
        private Infragistics.Win.Misc.UltraLabel ultraLabel2;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabel3;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorConfirmPassword;
        private Infragistics.Win.Misc.UltraLabel ultraLabel4;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox ultraPictureBox1;
        private System.Windows.Forms.Label labelHintNewUser;
        private System.Windows.Forms.Label labelSeparator;
        private Infragistics.Win.Misc.UltraButton buttonCancel;
        private Infragistics.Win.Misc.UltraButton buttonOk;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor textEditorLoginName;
        private Infragistics.Win.Misc.UltraLabel ultraLabel5;
        private Infragistics.Win.Misc.UltraLabel ultraLabel6;
        private Infragistics.Win.Misc.UltraLabel ultraLabel7;
        private Infragistics.Win.Misc.UltraLabel ultraLabel8;
        private System.Windows.Forms.Label labelHintExistingUser;
        private Infragistics.Win.UltraWinEditors.UltraCheckEditor checkEditorAdministrator;
        private Infragistics.Win.Misc.UltraLabel ultraLabelAdministrator;
        private Infragistics.Win.Misc.UltraLabel ultraLabelAdministratorHint;
        private Infragistics.Win.UltraWinEditors.UltraOptionSet ultraOptionSetLicense;
        private Infragistics.Win.Misc.UltraLabel ultraLabelLicense;
        private Infragistics.Win.Misc.UltraLabel ultraLabelDRSLicenses;
        private Infragistics.Win.Misc.UltraLabel ultraLabelMRCLicenses;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel ultraFormattedLinkLabel1;
        private Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel ultraFormattedLinkLabel2;
        private System.Windows.Forms.ToolTip loginNameToolTip;

        #endregion

        #region Properties

        public string LoginName
        {
            get
            {
                // Trimmed the same way buttonOk_Click trims before validation, so the validated
                // value is what callers get; the other text properties are returned untrimmed.
                return this.textEditorLoginName.Text.Trim();
            }
        }

        public string FullName
        {
            get
            {
                return this.textEditorFullName.Text;
            }
        }

        public string Password
        {
            get
            {
                return textEditorPassword.Text;
            }
        }

        public string Description
        {
            get
            {
                return this.textEditorDescription.Text;
            }
        }

        public bool IsAdministrator
        {
            get
            {
                return this.checkEditorAdministrator.Checked;
            }
        }

        public LicensedUser.UserLicenseType LicenseType
        {
            get
            {
                // Index 0 is DRS and 1 is MRC, matching the indexes used in the constructor and
                // Load; -1 or any other index gives None.
                switch (this.ultraOptionSetLicense.CheckedIndex)
                {
                    case 0:
                        return LicensedUser.UserLicenseType.DRS;
                    case 1:
                        return LicensedUser.UserLicenseType.MRC;
                    default:
                        return LicensedUser.UserLicenseType.None;
                }
            }
        }

        #endregion

        #region Constructor

        // This constructor should be used when adding a new user
        public AddOrEditLicensedUserForm(ulong drsLicensesCount, ulong mrcLicensesCount)
        {
            this.InitializeComponent();

            this._title = TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_98;
            this._buttonOkCaption = TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_98;
            this._messageBoxTitle = TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_98;

            this._drsLicensesCount = drsLicensesCount;
            this._mrcLicensesCount = mrcLicensesCount;

            // Starts add mode with no license option checked; Load may then select one.
            this.ultraOptionSetLicense.CheckedIndex = this._optionSetOldIndex;
        }

        // This constructor should be used when editing a user
        public AddOrEditLicensedUserForm(ulong drsLicensesCount, ulong mrcLicensesCount, Guid userId, string loginName, string fullName, bool isAdmin, LicensedUser.UserLicenseType licenseType, string description)
        {
            this.InitializeComponent();

            this._title = TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_62;
            this._messageBoxTitle = TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_62;
            this._buttonOkCaption = TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_63;

            this._drsLicensesCount = drsLicensesCount;
            this._mrcLicensesCount = mrcLicensesCount;

            this._userId = userId;
            this.licenseType = licenseType;

            this.textEditorLoginName.Text = loginName;
            this.textEditorFullName.Text = fullName;
            this.textEditorDescription.Text = description;

            this.checkEditorAdministrator.Checked = isAdmin;

            // For None, neither branch runs and the option set's checked index is left as it is.
            if (licenseType == LicensedUser.UserLicenseType.DRS)
            {
                this.ultraOptionSetLicense.CheckedIndex = 0;
            }
            else if (licenseType == LicensedUser.UserLicenseType.MRC)
            {
                this.ultraOptionSetLicense.CheckedIndex = 1;
            }

            // Passwords are not edited here, which is why buttonOk_Click checks them only in add
            // mode.
            this.textEditorPassword.Enabled = false;
            this.textEditorConfirmPassword.Enabled = false;
        }

        #endregion

        #region UI events
        private void AddorEditUserForm_Load(object sender, EventArgs e)
        {
            this.Text = this._title;
            this.buttonOk.Text = this._buttonOkCaption;

            // MRC is handled before DRS, so in add mode DRS ends up checked when both have
            // licenses. Example: drs=3, mrc=0 greys item 1 and checks item 0; with both zero both
            // are grey, nothing is checked and LicenseType returns None. The held license is
            // skipped so an edited user can keep it at zero count.
            if (this.licenseType != LicensedUser.UserLicenseType.MRC)
            {
                this.SetOptionItemAvailability(1, this._mrcLicensesCount);
            }

            if (this.licenseType != LicensedUser.UserLicenseType.DRS)
            {
                this.SetOptionItemAvailability(0, this._drsLicensesCount);
            }

            // Captured after the preselection and before the handler is attached, so the
            // programmatic checks above are not filtered and the first revert returns to the
            // preselected option.
            this._optionSetOldIndex = this.ultraOptionSetLicense.CheckedIndex;
            this.ultraOptionSetLicense.ValueChanged += this.ultraOptionSetLicense_ValueChanged;
            this.ultraOptionSetLicense.CreationFilter = this;

            // The label's designer text serves as the format string, with the count as argument
            // {0}.
            this.ultraLabelDRSLicenses.Text = string.Format(this.ultraLabelDRSLicenses.Text, this._drsLicensesCount);
            this.ultraLabelMRCLicenses.Text = string.Format(this.ultraLabelMRCLicenses.Text, this._mrcLicensesCount);
            this.labelHintNewUser.Visible = this._userId == Guid.Empty;
            this.labelHintExistingUser.Visible = this._userId != Guid.Empty;

            // Environment.NewLine is passed as the format argument, letting the resource text
            // place a line break.
            this.loginNameToolTip.SetToolTip(this.textEditorLoginName, string.Format(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_109, Environment.NewLine));
        }

        /// <summary>
        /// buttonOk has DialogResult.OK, so the form closes unless a failed check below resets
        /// DialogResult to None.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            string loginName = this.textEditorLoginName.Text;
            loginName = loginName.Trim();
            bool isLoginNameValid = this.ValidateLoginName(loginName, this._messageBoxTitle);
            if (!isLoginNameValid)
            {
                // Selects the rejected name and focuses it so the user can retype it at once.
                this.textEditorLoginName.SelectAll();
                this.ActiveControl = this.textEditorLoginName;
                this.DialogResult = DialogResult.None;
                return;
            }

            if (this._userId == Guid.Empty)
            {
                string pwd = this.textEditorPassword.Text;
                string confirmPwd = this.textEditorConfirmPassword.Text;
                // On failure both password boxes are cleared so they cannot stay mismatched.
                bool isPasswordValid = CredentialsValidation.ValidatePasswords(pwd, confirmPwd, this._messageBoxTitle);
                if (!isPasswordValid)
                {
                    this.textEditorPassword.Text = string.Empty;
                    this.textEditorConfirmPassword.Text = string.Empty;
                    this.ActiveControl = this.textEditorPassword;
                    this.DialogResult = DialogResult.None;
                }
            }
        }

        /// <summary>
        /// Shows an error box and returns false on the first failed check. The format rule is
        /// checked first, and the name-taken lookup, passed _userId as well, runs only when the
        /// rule passes.
        /// </summary>
        private bool ValidateLoginName(string loginName, string messageBoxTitle)
        {
            RuleArgs args = new RuleArgs("LoginName");
            bool isLoginNameValid = CredentialsValidation.CheckLoginNameRule(loginName, args);
            if (!isLoginNameValid)
            {
                // The rule check is expected to fill args.Description with the message shown here.
                Utils.ShowErrorMessage(args.Description, messageBoxTitle);
                return false;
            }

            bool isLoginNameTaken = LicensedUser.IsLoginNameTaken(loginName, this._userId);
            if (isLoginNameTaken)
            {
                Utils.ShowErrorMessage(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_64, messageBoxTitle);
                return false;
            }

            return true;
        }

        /// <summary>
        /// GrayText marks an option with no licenses, as set in SetOptionItemAvailability. Picking
        /// such an option restores the previous index; any other pick becomes the new fallback.
        /// </summary>
        private void ultraOptionSetLicense_ValueChanged(object sender, EventArgs e)
        {
            // The case when an option with 0 remaining licenses is selected
            if (this.ultraOptionSetLicense.CheckedItem != null &&
                this.ultraOptionSetLicense.CheckedItem.Appearance.ForeColor == SystemColors.GrayText)
            {
                this.ultraOptionSetLicense.CheckedIndex = this._optionSetOldIndex;
            }
            else
            {
                this._optionSetOldIndex = this.ultraOptionSetLicense.CheckedIndex;
            }

            // Deferred with BeginInvoke so the focus moves to the checked item after the current
            // change event has finished.
            this.ultraOptionSetLicense.BeginInvoke(new Action(SetOptionItemFocus));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Greys the item when licensesCount is 0; otherwise, in add mode only, checks it. An
        /// edited user's option is already set by the constructor.
        /// </summary>
        private void SetOptionItemAvailability(int itemIndex, ulong licensesCount)
        {
            if (licensesCount == 0)
            {
                this.ultraOptionSetLicense.Items[itemIndex].Appearance.ForeColor = SystemColors.GrayText;
            }
            else
            {
                if (this._userId == Guid.Empty) // in case of editing an existing user, the option set values should be set up by another place of code
                {
                    this.ultraOptionSetLicense.CheckedIndex = itemIndex;
                }
            }
        }

        private void SetOptionItemFocus()
        {
            this.ultraOptionSetLicense.FocusedIndex = this.ultraOptionSetLicense.CheckedIndex;
        }
        #endregion

        #region IUIElementCreationFilter Members

        /// <summary>
        /// UI peer filter function, called before creating the child elements of a given Infragistics.Win.UIElement.
        /// </summary>
        /// <param name="parent"> The parent UIElement</param>
        /// <returns>True if the child elements should not be created</returns>
        public bool BeforeCreateChildElements(UIElement parent)
        {
            // Returning false lets the option set create its child elements as usual.
            return false;
        }
        #endregion

        #region Designer

        /// <summary>
        /// Disposes the designer container, which holds the tooltip, before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: it wires buttonOk_Click and the Load handler, makes OK and Cancel the
        /// Accept and Cancel buttons, masks both password boxes with '*', and caps the login and
        /// full names at 128 characters and the description at 256.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddOrEditLicensedUserForm));
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            this.ultraLabelLoginName = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorFullName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorDescription = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel2 = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel3 = new Infragistics.Win.Misc.UltraLabel();
            this.textEditorConfirmPassword = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel4 = new Infragistics.Win.Misc.UltraLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelHintExistingUser = new System.Windows.Forms.Label();
            this.ultraPictureBox1 = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.labelHintNewUser = new System.Windows.Forms.Label();
            this.labelSeparator = new System.Windows.Forms.Label();
            this.buttonCancel = new Infragistics.Win.Misc.UltraButton();
            this.buttonOk = new Infragistics.Win.Misc.UltraButton();
            this.textEditorLoginName = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.ultraLabel5 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel6 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel7 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabel8 = new Infragistics.Win.Misc.UltraLabel();
            this.checkEditorAdministrator = new Infragistics.Win.UltraWinEditors.UltraCheckEditor();
            this.ultraLabelAdministrator = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelAdministratorHint = new Infragistics.Win.Misc.UltraLabel();
            this.ultraOptionSetLicense = new Infragistics.Win.UltraWinEditors.UltraOptionSet();
            this.ultraLabelLicense = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelDRSLicenses = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelMRCLicenses = new Infragistics.Win.Misc.UltraLabel();
            this.ultraFormattedLinkLabel1 = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.ultraFormattedLinkLabel2 = new Infragistics.Win.FormattedLinkLabel.UltraFormattedLinkLabel();
            this.loginNameToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFullName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorConfirmPassword)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorLoginName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditorAdministrator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetLicense)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraLabelLoginName
            // 
            resources.ApplyResources(this.ultraLabelLoginName, "ultraLabelLoginName");
            this.ultraLabelLoginName.Name = "ultraLabelLoginName";
            // 
            // textEditorFullName
            // 
            resources.ApplyResources(this.textEditorFullName, "textEditorFullName");
            this.textEditorFullName.MaxLength = 128;
            this.textEditorFullName.Name = "textEditorFullName";
            this.textEditorFullName.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            this.ultraLabel1.Name = "ultraLabel1";
            // 
            // textEditorDescription
            // 
            resources.ApplyResources(this.textEditorDescription, "textEditorDescription");
            this.textEditorDescription.MaxLength = 256;
            this.textEditorDescription.Name = "textEditorDescription";
            this.textEditorDescription.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            // 
            // ultraLabel2
            // 
            resources.ApplyResources(this.ultraLabel2, "ultraLabel2");
            this.ultraLabel2.Name = "ultraLabel2";
            // 
            // textEditorPassword
            // 
            resources.ApplyResources(this.textEditorPassword, "textEditorPassword");
            appearance2.BackColorDisabled = System.Drawing.Color.LightGray;
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            resources.ApplyResources(appearance2, "appearance2");
            appearance2.ForceApplyResources = "FontData|";
            this.textEditorPassword.Appearance = appearance2;
            this.textEditorPassword.Name = "textEditorPassword";
            this.textEditorPassword.PasswordChar = '*';
            this.textEditorPassword.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            // 
            // ultraLabel3
            // 
            resources.ApplyResources(this.ultraLabel3, "ultraLabel3");
            this.ultraLabel3.Name = "ultraLabel3";
            // 
            // textEditorConfirmPassword
            // 
            resources.ApplyResources(this.textEditorConfirmPassword, "textEditorConfirmPassword");
            appearance3.BackColorDisabled = System.Drawing.Color.LightGray;
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            resources.ApplyResources(appearance3, "appearance3");
            appearance3.ForceApplyResources = "FontData|";
            this.textEditorConfirmPassword.Appearance = appearance3;
            this.textEditorConfirmPassword.Name = "textEditorConfirmPassword";
            this.textEditorConfirmPassword.PasswordChar = '*';
            this.textEditorConfirmPassword.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            // 
            // ultraLabel4
            // 
            resources.ApplyResources(this.ultraLabel4, "ultraLabel4");
            this.ultraLabel4.Name = "ultraLabel4";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.labelHintExistingUser);
            this.panel1.Controls.Add(this.ultraPictureBox1);
            this.panel1.Controls.Add(this.labelHintNewUser);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // labelHintExistingUser
            // 
            resources.ApplyResources(this.labelHintExistingUser, "labelHintExistingUser");
            this.labelHintExistingUser.Name = "labelHintExistingUser";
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
            // labelHintNewUser
            // 
            resources.ApplyResources(this.labelHintNewUser, "labelHintNewUser");
            this.labelHintNewUser.Name = "labelHintNewUser";
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.Black;
            this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.labelSeparator.Name = "labelSeparator";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // textEditorLoginName
            // 
            resources.ApplyResources(this.textEditorLoginName, "textEditorLoginName");
            this.textEditorLoginName.MaxLength = 128;
            this.textEditorLoginName.Name = "textEditorLoginName";
            this.textEditorLoginName.TextRenderingMode = Infragistics.Win.TextRenderingMode.GDI;
            // 
            // ultraLabel5
            // 
            resources.ApplyResources(this.ultraLabel5, "ultraLabel5");
            appearance4.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
            resources.ApplyResources(appearance4, "appearance4");
            appearance4.ForceApplyResources = "FontData|";
            this.ultraLabel5.Appearance = appearance4;
            this.ultraLabel5.Name = "ultraLabel5";
            // 
            // ultraLabel6
            // 
            resources.ApplyResources(this.ultraLabel6, "ultraLabel6");
            appearance5.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
            resources.ApplyResources(appearance5, "appearance5");
            appearance5.ForceApplyResources = "FontData|";
            this.ultraLabel6.Appearance = appearance5;
            this.ultraLabel6.Name = "ultraLabel6";
            // 
            // ultraLabel7
            // 
            resources.ApplyResources(this.ultraLabel7, "ultraLabel7");
            appearance9.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance9.FontData, "appearance9.FontData");
            resources.ApplyResources(appearance9, "appearance9");
            appearance9.ForceApplyResources = "FontData|";
            this.ultraLabel7.Appearance = appearance9;
            this.ultraLabel7.Name = "ultraLabel7";
            // 
            // ultraLabel8
            // 
            resources.ApplyResources(this.ultraLabel8, "ultraLabel8");
            appearance1.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            resources.ApplyResources(appearance1, "appearance1");
            appearance1.ForceApplyResources = "FontData|";
            this.ultraLabel8.Appearance = appearance1;
            this.ultraLabel8.Name = "ultraLabel8";
            // 
            // checkEditorAdministrator
            // 
            resources.ApplyResources(this.checkEditorAdministrator, "checkEditorAdministrator");
            this.checkEditorAdministrator.Name = "checkEditorAdministrator";
            // 
            // ultraLabelAdministrator
            // 
            resources.ApplyResources(this.ultraLabelAdministrator, "ultraLabelAdministrator");
            this.ultraLabelAdministrator.Name = "ultraLabelAdministrator";
            // 
            // ultraLabelAdministratorHint
            // 
            resources.ApplyResources(this.ultraLabelAdministratorHint, "ultraLabelAdministratorHint");
            appearance6.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
            resources.ApplyResources(appearance6, "appearance6");
            appearance6.ForceApplyResources = "FontData|";
            this.ultraLabelAdministratorHint.Appearance = appearance6;
            this.ultraLabelAdministratorHint.Name = "ultraLabelAdministratorHint";
            // 
            // ultraOptionSetLicense
            // 
            resources.ApplyResources(this.ultraOptionSetLicense, "ultraOptionSetLicense");
            this.ultraOptionSetLicense.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            valueListItem1.DataValue = "listItemMRCAndDRS";
            resources.ApplyResources(valueListItem1, "valueListItem1");
            valueListItem1.ForceApplyResources = "";
            valueListItem2.DataValue = "listItemMRCOnly";
            resources.ApplyResources(valueListItem2, "valueListItem2");
            valueListItem2.ForceApplyResources = "";
            this.ultraOptionSetLicense.Items.AddRange(new Infragistics.Win.ValueListItem[] {
            valueListItem1,
            valueListItem2});
            this.ultraOptionSetLicense.ItemSpacingVertical = 22;
            this.ultraOptionSetLicense.MinColumnWidth = 222;
            this.ultraOptionSetLicense.Name = "ultraOptionSetLicense";
            this.ultraOptionSetLicense.TextIndentation = 4;
            // 
            // ultraLabelLicense
            // 
            resources.ApplyResources(this.ultraLabelLicense, "ultraLabelLicense");
            this.ultraLabelLicense.Name = "ultraLabelLicense";
            // 
            // ultraLabelDRSLicenses
            // 
            resources.ApplyResources(this.ultraLabelDRSLicenses, "ultraLabelDRSLicenses");
            appearance10.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance10.FontData, "appearance10.FontData");
            resources.ApplyResources(appearance10, "appearance10");
            appearance10.ForceApplyResources = "FontData|";
            this.ultraLabelDRSLicenses.Appearance = appearance10;
            this.ultraLabelDRSLicenses.Name = "ultraLabelDRSLicenses";
            // 
            // ultraLabelMRCLicenses
            // 
            resources.ApplyResources(this.ultraLabelMRCLicenses, "ultraLabelMRCLicenses");
            appearance7.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
            resources.ApplyResources(appearance7, "appearance7");
            appearance7.ForceApplyResources = "FontData|";
            this.ultraLabelMRCLicenses.Appearance = appearance7;
            this.ultraLabelMRCLicenses.Name = "ultraLabelMRCLicenses";
            // 
            // ultraFormattedLinkLabel1
            // 
            resources.ApplyResources(this.ultraFormattedLinkLabel1, "ultraFormattedLinkLabel1");
            appearance8.BorderColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance8.FontData, "appearance8.FontData");
            appearance8.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance8, "appearance8");
            appearance8.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel1.Appearance = appearance8;
            resources.ApplyResources(appearance14.FontData, "appearance14.FontData");
            appearance14.ForeColor = System.Drawing.Color.RoyalBlue;
            resources.ApplyResources(appearance14, "appearance14");
            appearance14.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel1.LinkAppearance = appearance14;
            this.ultraFormattedLinkLabel1.Name = "ultraFormattedLinkLabel1";
            this.ultraFormattedLinkLabel1.TabStop = true;
            appearance15.ForeColor = System.Drawing.SystemColors.ButtonShadow;
            resources.ApplyResources(appearance15.FontData, "appearance15.FontData");
            resources.ApplyResources(appearance15, "appearance15");
            appearance15.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel1.VisitedLinkAppearance = appearance15;
            // 
            // ultraFormattedLinkLabel2
            // 
            resources.ApplyResources(this.ultraFormattedLinkLabel2, "ultraFormattedLinkLabel2");
            appearance11.BorderColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
            appearance11.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(appearance11, "appearance11");
            appearance11.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel2.Appearance = appearance11;
            resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
            appearance12.ForeColor = System.Drawing.Color.RoyalBlue;
            resources.ApplyResources(appearance12, "appearance12");
            appearance12.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel2.LinkAppearance = appearance12;
            this.ultraFormattedLinkLabel2.Name = "ultraFormattedLinkLabel2";
            this.ultraFormattedLinkLabel2.TabStop = true;
            appearance13.ForeColor = System.Drawing.SystemColors.HotTrack;
            resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
            resources.ApplyResources(appearance13, "appearance13");
            appearance13.ForceApplyResources = "FontData|";
            this.ultraFormattedLinkLabel2.VisitedLinkAppearance = appearance13;
            // 
            // loginNameToolTip
            // 
            this.loginNameToolTip.BackColor = System.Drawing.Color.White;
            this.loginNameToolTip.StripAmpersands = true;
            // 
            // AddOrEditLicensedUserForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.ultraFormattedLinkLabel2);
            this.Controls.Add(this.ultraFormattedLinkLabel1);
            this.Controls.Add(this.ultraLabelMRCLicenses);
            this.Controls.Add(this.ultraLabelDRSLicenses);
            this.Controls.Add(this.ultraLabelLicense);
            this.Controls.Add(this.ultraLabelAdministratorHint);
            this.Controls.Add(this.ultraLabelAdministrator);
            this.Controls.Add(this.checkEditorAdministrator);
            this.Controls.Add(this.ultraLabel8);
            this.Controls.Add(this.ultraLabel7);
            this.Controls.Add(this.ultraLabel6);
            this.Controls.Add(this.ultraLabel5);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelSeparator);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textEditorConfirmPassword);
            this.Controls.Add(this.ultraLabel4);
            this.Controls.Add(this.textEditorPassword);
            this.Controls.Add(this.ultraLabel3);
            this.Controls.Add(this.textEditorDescription);
            this.Controls.Add(this.ultraLabel2);
            this.Controls.Add(this.textEditorFullName);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.textEditorLoginName);
            this.Controls.Add(this.ultraLabelLoginName);
            this.Controls.Add(this.ultraOptionSetLicense);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddOrEditLicensedUserForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AddorEditUserForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.textEditorFullName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditorConfirmPassword)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textEditorLoginName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditorAdministrator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraOptionSetLicense)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
