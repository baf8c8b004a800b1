/*
 * Wraps a borderless text box in a one-pixel frame whose color tracks focus and hover. It shows a
 * warning icon while the user edits the text away from its last assigned value. Setting Text
 * records that baseline, and TextChanged compares against it. The icon's tooltip shows
 * WarningText, with a display time scaled to the text's length.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TelneLor.Server.Configuration.ConfigurationWizard.Properties;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls {
	public class TextBoxWithWarningOnChange : UserControl {
		/// <summary>
		/// Baseline for change detection. It stays null until Text is set, and while null the
		/// warning icon never appears.
		/// </summary>
		string originalText;

		private IContainer components;
		private Panel panel1;
		private TableLayoutPanel tableLayoutPanel1;
		private TextBox textBoxInner;
		private PictureBox iconWarning;

		string warningText = String.Empty;
		Color pasiveColor = ColorTranslator.FromHtml("#ABADB3");
		Color activeColor = ColorTranslator.FromHtml("#569DE5");
		Color hoverColor = ColorTranslator.FromHtml("#7EB4EA");

		ToolTip warningToolTip = new ToolTip();

		public TextBoxWithWarningOnChange() {
			InitializeComponent();
			iconWarning.Visible = false;

			// The outer control's back color shows as the border around the white inner panel,
			// which is inset one pixel on each side.
			this.BackColor = pasiveColor;
			textBoxInner.GotFocus += textBoxInner_GotFocus;
			textBoxInner.LostFocus += textBoxInner_LostFocus;
		}

		public override string Text {
			get {
				return textBoxInner.Text;
			}
			set {
				textBoxInner.Text = value;
				// Also makes the value the new baseline that later edits are compared against.
				originalText = value;
			}
		}

		public string WarningText {
			get {
				return warningText;
			}
			set {
				this.warningText = value;
				
				//set tooltip pop delay calculation based on the warning text
				if (value != null) {
					// Integer division adds one second per full 25 characters. For example, 60
					// characters gives 5000 + 2 * 1000 = 7000 ms. A null value keeps the previous
					// delay.
					warningToolTip.AutoPopDelay = 5000 + (value.Length / 25) * 1000;

			    }
            }
        }

		private void textBoxInner_GotFocus(object sender, EventArgs e) {
			this.BackColor = activeColor;
		}

		private void textBoxInner_LostFocus(object sender, EventArgs e) {
			this.BackColor = pasiveColor;
		}

		private void textBoxInner_MouseEnter(object sender, EventArgs e) {
			// Hover coloring is skipped while the box is focused, so the active color stays.
			if (!textBoxInner.Focused) {
				this.BackColor = hoverColor;
			}
		}

		private void textBoxInner_MouseLeave(object sender, EventArgs e) {
			if (!textBoxInner.Focused) {
				this.BackColor = pasiveColor;
			}
		}

		private void textBoxInner_TextChanged(object sender, EventArgs e) {
			if (originalText != null) {
				bool textChanged = textBoxInner.Text != originalText;
				// Only edits made while the box has focus toggle the icon, and only when its
				// visibility disagrees with whether the text differs. Typing the original text
				// back hides it again.
				if (textBoxInner.ContainsFocus && textChanged != iconWarning.Visible) {
					iconWarning.Visible = !iconWarning.Visible;
                }
			}
		}

        private void iconWarning_MouseEnter(object sender, EventArgs e)
        {
            // Set on each hover so the latest WarningText is shown.
            warningToolTip.SetToolTip(iconWarning, warningText);
        }

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.panel1 = new Panel();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.iconWarning = new PictureBox();
			this.textBoxInner = new TextBox();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)this.iconWarning).BeginInit();
			this.SuspendLayout();

			this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel1.BackColor = Color.White;
			this.panel1.Controls.Add(this.tableLayoutPanel1);
			this.panel1.Location = new Point(1, 1);
			this.panel1.Margin = new Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(198, 18);
			this.panel1.TabIndex = 0;

			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Controls.Add(this.iconWarning, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.textBoxInner, 0, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 18F));
			this.tableLayoutPanel1.Size = new Size(198, 18);
			this.tableLayoutPanel1.TabIndex = 0;

			this.iconWarning.Dock = DockStyle.Right;
			this.iconWarning.Image = Resources.warn_icon12x12;
			this.iconWarning.Location = new Point(183, 3);
			this.iconWarning.Name = "iconWarning";
			this.iconWarning.Size = new Size(12, 12);
			this.iconWarning.SizeMode = PictureBoxSizeMode.CenterImage;
			this.iconWarning.TabIndex = 40;
			this.iconWarning.TabStop = false;
			this.iconWarning.MouseEnter += this.iconWarning_MouseEnter;

			this.textBoxInner.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxInner.Dock = DockStyle.Fill;
			this.textBoxInner.Location = new Point(2, 2);
			this.textBoxInner.Margin = new Padding(2);
			this.textBoxInner.Name = "textBoxInner";
			this.textBoxInner.Size = new Size(174, 13);
			this.textBoxInner.TabIndex = 0;
			this.textBoxInner.TextChanged += this.textBoxInner_TextChanged;
			this.textBoxInner.MouseEnter += this.textBoxInner_MouseEnter;
			this.textBoxInner.MouseLeave += this.textBoxInner_MouseLeave;

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(171, 173, 179);
			this.Controls.Add(this.panel1);
			this.Name = "TextBoxWithWarningOnChange";
			this.Size = new Size(200, 20);
			this.panel1.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)this.iconWarning).EndInit();
			this.ResumeLayout(false);
		}
    }
}
