/*
 * A Windows Forms dialog that shows the license state of three products side by side and lets the
 * user start licensing for each one. On load it asks the licensing framework for each product's
 * licenses, sums them into an RTF summary, captions each group box and labels each button by
 * whether a commercial license exists. A product button opens the licensing window and then the
 * details form modally, then reruns the load handler so all three panels refresh. The online-check
 * flag from the constructor goes to both the license lookup and the licensing window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ValteMex.Licensing.Framework.Interfaces;
using TelneLor.Server.Common.Licensing;
using Thread = System.Threading.Thread;
using ValteMex.Logging;

namespace ValteMex.TelneLor.Licensor
{
	public class Licensing : Form
	{
		private static readonly Log _log = new Log();

		/// <summary>
		/// Set once by the constructor and then only read, by both GetLicense overloads.
		/// </summary>
		private bool _forceOnlineCheck;

		internal const string FeatureNameOTI = "ValteMex.Is.OTI";

		public Licensing(bool forceOnlineCheck)
		{
			InitializeComponent();
			_forceOnlineCheck = forceOnlineCheck;
		}

		/// <summary>
		/// Any exception from the license manager is logged and becomes an empty array, so the
		/// caller falls into InitLicenseDetails' "no license" text instead of failing the form
		/// load.
		/// </summary>
		private ValteMex.Licensing.Framework.IProductLicense[] GetLicense(LicenseInfo license)
        {
			try
			{
				var licManagerGen3 = ValteMex.Licensing.Framework.LicenseManager.GetInstance();
				return licManagerGen3.GetLicenses(license.ProductName, license.Version, license.ProductVersionSpecification, license.LicenseVersion, license.BuildTime, false, _forceOnlineCheck);
			}
			catch (Exception ex)
			{
				_log.Error("Exception occured during getting DMRC license", ex);
				return new ValteMex.Licensing.Framework.IProductLicense[0];
			}
		}

		/// <summary>
		/// Also called directly with null arguments from the button handlers to refresh every
		/// panel; sender and e are not read, so nulls are harmless.
		/// </summary>
		private void Licensing_Load(object sender, EventArgs e)
		{
			LicenseInfo lInfoDMRC = LicenseInfo.GetLicenseDMRC();
			LicenseInfo lInfoDRS = LicenseInfo.GetLicenseDRS();
			LicenseInfo lInfoDMG = LicenseInfo.GetLicenseDMG();
			var productLicensesDMRC = GetLicense(lInfoDMRC);
			var productLicensesDRS = GetLicense(lInfoDRS);
			var productLicensesDMG = GetLicense(lInfoDMG);

			// Besides returning the RTF, InitLicenseDetails overwrites the group box caption, but
			// only when at least one license was found.
			licenseDetailsDMRC.Rtf = InitLicenseDetails(lInfoDMRC, productLicensesDMRC, groupBoxMRC);
			licenseDetailsDRS.Rtf = InitLicenseDetails(lInfoDRS, productLicensesDRS, groupBoxDRS);
			licenseDetailsDMG.Rtf = InitLicenseDetails(lInfoDMG, productLicensesDMG, groupBoxDMG);

			SetLicensingButtonText(buttonLicensingDMRC, productLicensesDMRC);
			SetLicensingButtonText(buttonLicensingDRS, productLicensesDRS);
			SetLicensingButtonText(buttonLicensingDMG, productLicensesDMG);
		}

		private void SetLicensingButtonText(Button button, ValteMex.Licensing.Framework.IProductLicense[] productLicenses)
		{
			if (button != null)
			{
				// Program.HasCommercialLicense picks between the two resource strings.
				button.Text = Program.HasCommercialLicense(productLicenses) ? Properties.Resources.DWGUICODE_PZ0_01 : Properties.Resources.DWGUICODE_PZ0_02;
			}
		}

		private void buttonLicensingDRS_Click(object sender, EventArgs e)
		{
			// The panels are reloaded even when the licensing window returned nothing.
			GetLicense(LicenseInfo.GetLicenseDRS(), licenseDetailsDRS, groupBoxDRS);
			this.Licensing_Load(null, null);
		}

		private void buttonLicensingDMRC_Click(object sender, EventArgs e)
		{
			GetLicense(LicenseInfo.GetLicenseDMRC(), licenseDetailsDMRC, groupBoxMRC);
			this.Licensing_Load(null, null);
		}

		private void buttonLicensingDMG_Click(object sender, EventArgs e)
		{
			GetLicense(LicenseInfo.GetLicenseDMG(), licenseDetailsDMG, groupBoxDMG);
			this.Licensing_Load(null, null);
		}

		/// <summary>
		/// If the licensing window yields null, this logs and returns without opening the details
		/// form; otherwise the details form is shown modally, owned by this dialog, and focus
		/// returns here once it closes.
		/// </summary>
		private void GetLicense(LicenseInfo licInfo, RichTextBox textBox, GroupBox groupBox)
        {
			var licenses = Program.RunLicensingWindow(licInfo, false, new Dictionary<string, string>(), _forceOnlineCheck);
			if (licenses == null)
			{
				_log.ErrorFormat("No license could be get for product '{0} v{1}'", licInfo.ProductName, licInfo.LicenseVersion);
				return;
			}

			new MainForm(licInfo, licenses)
				.ShowDialog(this);
			this.Focus();
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The RTF group opened here is closed by the final "}" and each line ends in \par via
		/// AddTextValue; a null or empty license array, or any exception, yields the same
		/// three-line placeholder.
		/// </summary>
		protected string InitLicenseDetails(LicenseInfo licInfo, ValteMex.Licensing.Framework.IProductLicense[] lic, GroupBox groupBox)
		{
			var licDetailsBuilder = new StringBuilder(@"{\rtf1 \b0 ");
			try
			{
				if (lic == null || lic.Length == 0)
				{
					//license not found - no product information
					AddTextValue(licDetailsBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_4),
						RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_6));
					AddTextValue(licDetailsBuilder, null, null);
					AddTextValue(licDetailsBuilder, null, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_5));
				}
				else
				{
					string licenseName = string.Empty;
					ValteMex.Licensing.Framework.LicenseType licenseType = default(ValteMex.Licensing.Framework.LicenseType);
					ulong licenseCount = 0;
					int expirationDaysLeft = 0;
					System.DateTime expiration = System.DateTime.MinValue;
					System.DateTime maintenance = System.DateTime.MinValue;

					// For each license that has the count feature, MaxValue is added to the count
					// and the later dates and larger days-left are kept. Type and caption come
					// from the last such license. Example: MaxValue 5 then 10 gives 15; days left
					// 30 then 90 gives 90.
					foreach (ValteMex.Licensing.Framework.IProductLicense pLic in lic)
					{
						string activationKey = string.Empty;
						// Only the first nine characters are logged; a key of nine characters or
						// fewer logs as empty.
						if (!string.IsNullOrEmpty(pLic.ActivationKey) && pLic.ActivationKey.Length > 9)
						{
							activationKey = pLic.ActivationKey.Substring(0, 9);
						}
						_log.DebugFormat("ProductLicense DisplayName [{0}], LicenseType [{1}], First characters of ActivationKey [{2}], Expiration [{3}], ExpirationDaysLeft [{4}], MaintenanceExpiration [{5}]",
							pLic.DisplayName,
							pLic.LicenseType,
							activationKey,
							pLic.Expiration,
							pLic.ExpirationDaysLeft,
							pLic.MaintenanceExpiration);

						ValteMex.Licensing.Framework.LicenseFeature feature;
						// A throwing GetFeature is treated the same as a missing feature, so that
						// license is skipped.
						try
						{
							feature = pLic.GetFeature(licInfo.CountFeatureName);
						}

						catch (Exception)
						{
							feature = null;
						}

						if (feature != null)
						{
							licenseType = pLic.LicenseType;
							ulong maxEnabledUsers = feature.MaxValue;
							_log.DebugFormat("License Feature MaxValue {0}", maxEnabledUsers);
							licenseCount += maxEnabledUsers;
							// Keeps the text before the first hyphen, trimmed: "A - B" becomes
							// "A"; a name without a hyphen is kept whole.
							licenseName = pLic.DisplayName.Split(new char[] { '-' })[0].Trim();

							if (pLic.Expiration > expiration)
								expiration = pLic.Expiration;

							if (pLic.ExpirationDaysLeft > expirationDaysLeft)
								expirationDaysLeft = pLic.ExpirationDaysLeft;

							if (pLic.MaintenanceExpiration > maintenance)
							{
								maintenance = pLic.MaintenanceExpiration;
							}
						}
						else
						{
							_log.Error("The licensing system failed to retrieve license feature information. Skipping license info.");
						}

					}

					// If no license had the feature, the defaults are shown: the default type, a
					// count of 0, 0 days and DateTime.MinValue.
					Display(licInfo, licDetailsBuilder, licenseType, licenseCount, expirationDaysLeft, maintenance);

					if (groupBox != null)
					{
						groupBox.Text = licenseName;
					}
				}

				licDetailsBuilder.Append("}");
				return licDetailsBuilder.ToString();
			}
			catch (Exception ex)
			{
				_log.Error("Exception occured while rendering license information data.", ex);
				// A fresh builder is used because the first one may hold a partly written summary.
				var licDetailsBuilder2 = new StringBuilder(@"{\rtf1 \b0 ");
				AddTextValue(licDetailsBuilder2, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_4),
					RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_6));
				AddTextValue(licDetailsBuilder2, null, null);
				AddTextValue(licDetailsBuilder2, null, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_5));
				return licDetailsBuilder2.ToString();
			}
		}

		/// <summary>
		/// Writes the type and user-count lines, then days left for a non-commercial type or the
		/// maintenance date for a commercial one.
		/// </summary>
		private void Display(LicenseInfo licInfo, StringBuilder outputBuilder, ValteMex.Licensing.Framework.LicenseType licenseType, ulong maxEnabledUsers, int expirationDaysLeft, System.DateTime maintenanceExpiration)
		{
			// Dates follow the current thread culture's short date pattern.
			var dateFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

			AddTextValue(outputBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_4), licenseType.ToString());
			AddTextValue(outputBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_1), maxEnabledUsers.ToString());
			if (!LicenseHelper.IsLicenseCommercial(licenseType))
			{
				AddTextValue(outputBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_8), expirationDaysLeft.ToString());
			}
			else
			{

				AddTextValue(outputBuilder, RtfUnicodeEscapedHelper.GetRtfUnicodeEscapedString(Properties.Resources.DWGUICODE_LK0_3), maintenanceExpiration.ToString(dateFormat));
			}
		}

		/// <summary>
		/// Appends "name value \par", leaving out a null or empty name or value; with both null it
		/// writes an empty paragraph, used as a blank line. Example: ("X", "3") appends "X 3 \par
		/// ".
		/// </summary>
		protected void AddTextValue(StringBuilder outputBuilder, string name, string value)
		{
			if (!string.IsNullOrEmpty(name))
			{
				outputBuilder.AppendFormat("{0} ", name);
			}

			if (!string.IsNullOrEmpty(value))
			{
				outputBuilder.AppendFormat("{0}", value);
			}

			outputBuilder.Append(@" \par ");
		}

		/// <summary>
		/// Disposes the components container, if there is one, before the base form is disposed.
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
		/// Creates the controls, applies text and layout from the form's resource file, places each
		/// product's button and text box in its group box, and wires the Click and Load handlers
		/// between the suspend and resume layout calls.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Licensing));
			this.licenseDetailsDRS = new System.Windows.Forms.RichTextBox();
			this.buttonLicensingDRS = new System.Windows.Forms.Button();

			this.licenseDetailsDMRC = new System.Windows.Forms.RichTextBox();
			this.buttonLicensingDMRC = new System.Windows.Forms.Button();

			this.licenseDetailsDMG = new System.Windows.Forms.RichTextBox();
			this.buttonLicensingDMG = new System.Windows.Forms.Button();

			this.labelSeparator = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.groupBoxDRS = new System.Windows.Forms.GroupBox();
			this.groupBoxMRC = new System.Windows.Forms.GroupBox();
			this.groupBoxDMG = new System.Windows.Forms.GroupBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBoxDRS.SuspendLayout();
			this.groupBoxMRC.SuspendLayout();
			this.groupBoxDMG.SuspendLayout();
			this.SuspendLayout();
			// 
			// licenseDetailsDRS
			// 
			resources.ApplyResources(this.licenseDetailsDRS, "licenseDetailsDRS");
			this.licenseDetailsDRS.BackColor = System.Drawing.SystemColors.Control;
			this.licenseDetailsDRS.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.licenseDetailsDRS.Name = "licenseDetailsDRS";
			this.licenseDetailsDRS.ReadOnly = true;
			this.licenseDetailsDRS.TabStop = false;
			// 
			// buttonLicensingDRS
			// 
			resources.ApplyResources(this.buttonLicensingDRS, "buttonLicensingDRS");
			this.buttonLicensingDRS.Name = "buttonLicensingDRS";
			this.buttonLicensingDRS.UseVisualStyleBackColor = true;
			this.buttonLicensingDRS.Click += new System.EventHandler(this.buttonLicensingDRS_Click);
			//
			// licenseDetailsDMRC
			// 
			resources.ApplyResources(this.licenseDetailsDMRC, "licenseDetailsDMRC");
			this.licenseDetailsDMRC.BackColor = System.Drawing.SystemColors.Control;
			this.licenseDetailsDMRC.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.licenseDetailsDMRC.Name = "licenseDetailsDMRC";
			this.licenseDetailsDMRC.ReadOnly = true;
			this.licenseDetailsDMRC.TabStop = false;
			// 
			// buttonLicensingDMRC
			// 
			resources.ApplyResources(this.buttonLicensingDMRC, "buttonLicensingDMRC");
			this.buttonLicensingDMRC.Name = "buttonLicensingDMRC";
			this.buttonLicensingDMRC.UseVisualStyleBackColor = true;
			this.buttonLicensingDMRC.Click += new System.EventHandler(this.buttonLicensingDMRC_Click);
			//
			// licenseDetailsDMG
			// 
			resources.ApplyResources(this.licenseDetailsDMG, "licenseDetailsDMG");
			this.licenseDetailsDMG.BackColor = System.Drawing.SystemColors.Control;
			this.licenseDetailsDMG.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.licenseDetailsDMG.Name = "licenseDetailsDMG";
			this.licenseDetailsDMG.ReadOnly = true;
			this.licenseDetailsDMG.TabStop = false;
			// 
			// buttonLicensingDMG
			// 
			resources.ApplyResources(this.buttonLicensingDMG, "buttonLicensingDMG");
			this.buttonLicensingDMG.Name = "buttonLicensingDMG";
			this.buttonLicensingDMG.UseVisualStyleBackColor = true;
			this.buttonLicensingDMG.Click += new System.EventHandler(this.buttonLicensingDMG_Click);
			//
			// labelSeparator
			// 
			resources.ApplyResources(this.labelSeparator, "labelSeparator");
			this.labelSeparator.BackColor = System.Drawing.Color.Black;
			this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelSeparator.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.labelSeparator.Name = "labelSeparator";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.label1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonClose
			// 
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// groupBoxDRS
			// 
			resources.ApplyResources(this.groupBoxDRS, "groupBoxDRS");
			this.groupBoxDRS.Controls.Add(this.buttonLicensingDRS);
			this.groupBoxDRS.Controls.Add(this.licenseDetailsDRS);
			this.groupBoxDRS.Name = "groupBoxDRS";
			this.groupBoxDRS.TabStop = false;
			// 
			// groupBoxMRC
			// 
			resources.ApplyResources(this.groupBoxMRC, "groupBoxMRC");
			this.groupBoxMRC.Controls.Add(this.buttonLicensingDMRC);
			this.groupBoxMRC.Controls.Add(this.licenseDetailsDMRC);
			this.groupBoxMRC.Name = "groupBoxMRC";
			this.groupBoxMRC.TabStop = false;
			// 
			// groupBoxDMG
			// 
			resources.ApplyResources(this.groupBoxDMG, "groupBoxDMG");
			this.groupBoxDMG.Controls.Add(this.buttonLicensingDMG);
			this.groupBoxDMG.Controls.Add(this.licenseDetailsDMG);
			this.groupBoxDMG.Name = "groupBoxDMG";
			this.groupBoxDMG.TabStop = false;
			// 
			// Licensing
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxDMG);
			this.Controls.Add(this.groupBoxDRS);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.labelSeparator);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.groupBoxMRC);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "Licensing";
			this.Load += new System.EventHandler(this.Licensing_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBoxDRS.ResumeLayout(false);
			this.groupBoxMRC.ResumeLayout(false);
			this.groupBoxDMG.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label labelSeparator;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Each product has one button, one read-only rich text box and one group box holding both.
		/// </summary>
		private System.Windows.Forms.Button buttonLicensingDRS;
		private System.Windows.Forms.Button buttonLicensingDMRC;
		private System.Windows.Forms.Button buttonLicensingDMG;
		private System.Windows.Forms.RichTextBox licenseDetailsDRS;
		private System.Windows.Forms.RichTextBox licenseDetailsDMRC;
		private System.Windows.Forms.RichTextBox licenseDetailsDMG;

		private System.Windows.Forms.GroupBox groupBoxDRS;
		private System.Windows.Forms.GroupBox groupBoxMRC;
		private System.Windows.Forms.GroupBox groupBoxDMG;
	}
}
