/*
 * Shows the user and free-seat counts and enables each licence radio only when its type has seats
 * left. It then preselects a type, and LicenseType reads the choice back from the radios.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TelneLor.Server.RoleCentralServer.BusinessObjects;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    /// <summary>
    /// Picks the licence type given to the selected users. A type with no free seats cannot be
    /// picked; the users' current type, when there is one, is picked at first.
    /// </summary>
    public class ChangeLicenseForUsersForm : Form
    {
        private Label labelUsersCount;
        private RadioButton radioDrs;
        private Label labelDrsAvailable;
        private RadioButton radioMrc;
        private Label labelMrcAvailable;
        private Button buttonOk;
        private Button buttonCancel;

        public ChangeLicenseForUsersForm(int usersCount, ulong availableDrsLicenses, ulong availableMrcLicenses, LicensedUser.UserLicenseType currentLicenseType)
        {
            InitializeComponent();

            labelUsersCount.Text = usersCount.ToString(CultureInfo.CurrentCulture);
            labelDrsAvailable.Text = availableDrsLicenses.ToString(CultureInfo.CurrentCulture);
            labelMrcAvailable.Text = availableMrcLicenses.ToString(CultureInfo.CurrentCulture);
            // The counts are unsigned, so a radio is enabled only when at least one seat is free.
            radioDrs.Enabled = availableDrsLicenses > 0;
            radioMrc.Enabled = availableMrcLicenses > 0;

            // DRS is preferred unless the users are on MRC. With DRS 5 and MRC 3: current None
            // gives DRS, current MRC gives MRC. With DRS 0 and MRC 3, current None gives MRC.
            radioDrs.Checked = radioDrs.Enabled && currentLicenseType != LicensedUser.UserLicenseType.MRC;
            // With current MRC, DRS 5 and MRC 0, neither radio is checked and OK stays disabled.
            radioMrc.Checked = radioMrc.Enabled && !radioDrs.Checked;
            // OK is disabled when no type has free seats, so an accepted dialog always has a type
            // picked.
            buttonOk.Enabled = radioDrs.Checked || radioMrc.Checked;
        }

        /// <summary>
        /// The licence type picked.
        /// </summary>
        public LicensedUser.UserLicenseType LicenseType
        {
            get
            {
                if (radioDrs.Checked)
                {
                    return LicensedUser.UserLicenseType.DRS;
                }

                // None is returned only when neither radio is checked, which happens only when OK
                // is disabled.
                return radioMrc.Checked ? LicensedUser.UserLicenseType.MRC : LicensedUser.UserLicenseType.None;
            }
        }

        private void InitializeComponent()
        {
            this.labelUsersCount = new Label();
            this.radioDrs = new RadioButton();
            this.labelDrsAvailable = new Label();
            this.radioMrc = new RadioButton();
            this.labelMrcAvailable = new Label();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // labelUsersCount
            // 
            this.labelUsersCount.AutoSize = true;
            this.labelUsersCount.Location = new Point(12, 12);
            this.labelUsersCount.Name = "labelUsersCount";
            // 
            // radioDrs, labelDrsAvailable
            // 
            this.radioDrs.AutoSize = true;
            this.radioDrs.Location = new Point(12, 40);
            this.radioDrs.Name = "radioDrs";
            this.radioDrs.Text = LicensedUser.UserLicenseType.DRS.ToString();
            this.labelDrsAvailable.AutoSize = true;
            this.labelDrsAvailable.Location = new Point(180, 44);
            this.labelDrsAvailable.Name = "labelDrsAvailable";
            // 
            // radioMrc, labelMrcAvailable
            // 
            this.radioMrc.AutoSize = true;
            this.radioMrc.Location = new Point(12, 68);
            this.radioMrc.Name = "radioMrc";
            this.radioMrc.Text = LicensedUser.UserLicenseType.MRC.ToString();
            this.labelMrcAvailable.AutoSize = true;
            this.labelMrcAvailable.Location = new Point(180, 72);
            this.labelMrcAvailable.Name = "labelMrcAvailable";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(134, 105);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = DialogResult.OK.ToString();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(215, 105);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = DialogResult.Cancel.ToString();
            // 
            // ChangeLicenseForUsersForm
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(305, 140);
            this.Controls.Add(this.labelUsersCount);
            this.Controls.Add(this.radioDrs);
            this.Controls.Add(this.labelDrsAvailable);
            this.Controls.Add(this.radioMrc);
            this.Controls.Add(this.labelMrcAvailable);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeLicenseForUsersForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ChangeLicenseForUsersForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
