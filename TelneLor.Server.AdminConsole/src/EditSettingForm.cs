/*
 * Edits one Setting in a modal dialog and hands all value-specific work to the ISettingValueType
 * that SettingValueType.GetSettingValueTypeFrom returns for it. The constructor fills the title,
 * name and default-hint labels from that object, then lets it add its own editor control to the
 * right of the name label. On Ok, the value object validates first. A failure shows its message in
 * red and keeps the dialog open. Success runs the optional confirmation, then the value object's
 * own Ok handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using TelneLor.Server.BusinessObjects;

namespace TelneLor.Server.AdminConsole
{
	public class EditSettingForm : Form
	{
		/// <summary>
		/// If set, this delegate will be called before the Ok button is allowed to be clicked
		/// If this delegate returns false, the Ok button is blocked, else it continues. (This should be a user confirmation dialog)
		/// </summary>
		Func<bool> confirmationDelegate;

		private readonly ISettingValueType _editSetting;

		private System.ComponentModel.IContainer components;
		private UltraButton buttonCancel;
		private UltraButton buttonOk;
		private UltraLabel labelSetting;
		private UltraLabel labelDefaultValue;
		private Label labelSeparator;
		private UltraPictureBox ultraPictureBox1;
		private Label labelTitle;
		private Panel panel1;

		public EditSettingForm(Setting setting, Func<bool> confirmationDelegate = null)
		{
			this.confirmationDelegate = confirmationDelegate;
			_editSetting = SettingValueType.GetSettingValueTypeFrom(setting);

			InitializeComponent();

			labelTitle.Text = _editSetting.GetDisplayDescription().Replace("<tab>", string.Empty);
			labelSetting.Text = string.Format("{0}:",_editSetting.GetDisplayName());
			labelDefaultValue.Text = _editSetting.GetValueDefaultHint();
			//Hide the defaults hint if it is empty
			if (string.IsNullOrEmpty(labelDefaultValue.Text))
				labelDefaultValue.Visible = false;

			// Lays the form out before labelSetting's bounds are read, so the editor position is
			// taken from the settled label.
			PerformLayout();
			var edge = labelSetting.Top;
			var padding = labelSetting.Location.X / 2;
			// The editor starts one half-margin right of the label and 3 pixels higher. For
			// example, a label at X=12, width 60, top 20 gives padding 6 and location (78, 17).
			Point location = new Point(labelSetting.Location.X + labelSetting.Size.Width + padding, edge - 3);
			_editSetting.InitializeControl(this, location);
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			var value = _editSetting.IsValid();
			if (value)
			{
				if (confirmationDelegate != null)
					if (!confirmationDelegate())
					{
						// buttonOk carries DialogResult.OK, so without resetting it to None the
						// dialog would close even though the user declined.
						DialogResult = DialogResult.None;
						return;
					}
				_editSetting.ButtonOkClick(sender, e);
				return;
			}

			// The hint label is reused for the error and made visible, since it may have been
			// hidden when the hint was empty.
			labelDefaultValue.Text = _editSetting.GetValidationMessage();
			labelDefaultValue.Appearance.ForeColor = Color.Red;
			labelDefaultValue.Visible = true;
			DialogResult = DialogResult.None;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSettingForm));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this.buttonCancel = new UltraButton();
			this.buttonOk = new UltraButton();
			this.labelSetting = new UltraLabel();
			this.labelDefaultValue = new UltraLabel();
			this.labelSeparator = new Label();
			this.ultraPictureBox1 = new UltraPictureBox();
			this.labelTitle = new Label();
			this.panel1 = new Panel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			// 
			// buttonOk
			// 
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.DialogResult = DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
			// 
			// labelSetting
			// 
			resources.ApplyResources(this.labelSetting, "labelSetting");
			this.labelSetting.Name = "labelSetting";
			// 
			// labelDefaultValue
			// 
			appearance1.ForeColor = SystemColors.GrayText;
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			resources.ApplyResources(appearance1, "appearance1");
			appearance1.ForceApplyResources = "FontData|";
			this.labelDefaultValue.Appearance = appearance1;
			resources.ApplyResources(this.labelDefaultValue, "labelDefaultValue");
			this.labelDefaultValue.Name = "labelDefaultValue";
			// 
			// labelSeparator
			// 
			resources.ApplyResources(this.labelSeparator, "labelSeparator");
			this.labelSeparator.BackColor = Color.Black;
			this.labelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelSeparator.ForeColor = SystemColors.ControlDarkDark;
			this.labelSeparator.Name = "labelSeparator";
			// 
			// ultraPictureBox1
			// 
			this.ultraPictureBox1.BorderShadowColor = Color.Empty;
			this.ultraPictureBox1.BorderStyle = UIElementBorderStyle.None;
			this.ultraPictureBox1.Image = resources.GetObject("ultraPictureBox1.Image");
			resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
			this.ultraPictureBox1.Name = "ultraPictureBox1";
			this.ultraPictureBox1.ScaleImage = ScaleImage.OnlyWhenNeeded;
			this.ultraPictureBox1.UseAppStyling = false;
			this.ultraPictureBox1.UseFlatMode = DefaultableBoolean.True;
			this.ultraPictureBox1.UseOsThemes = DefaultableBoolean.False;
			// 
			// labelTitle
			// 
			resources.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.Name = "labelTitle";
			// 
			// panel1
			// 
			this.panel1.BackColor = Color.White;
			this.panel1.Controls.Add(this.ultraPictureBox1);
			this.panel1.Controls.Add(this.labelTitle);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// EditSettingForm
			// 
			this.AcceptButton = this.buttonOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.labelSeparator);
			this.Controls.Add(this.labelDefaultValue);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.labelSetting);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditSettingForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
