/*
 * Shows two labelled figures stacked in one user control, each a title above a row holding an icon
 * and a value, with a one-pixel coloured bar between the two blocks. The public properties read
 * and write the child controls directly, so they keep no state of their own and can be used only
 * after the constructor has run InitializeComponent. The layout weights sit on the spacer labels
 * in columns 0 and 4 and rows 1 and 4, so extra size goes to those spacers and the icon and value
 * stay together.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.Properties;

namespace TelneLor.Server.AdminConsole.RoleCentralServer {
	public class TwoCategoriesSummaryControl :  System.Windows.Forms.UserControl {
		private System.ComponentModel.IContainer components;
		private Infragistics.Win.Misc.UltraGridBagLayoutPanel mainUltraGridBagLayoutPanel;
		private System.Windows.Forms.PictureBox firstCategoryPicture;
		private System.Windows.Forms.Label firstCategoryTitleLabel;
		private System.Windows.Forms.Label firstCategoryMiddleSpaceLabel;
		private System.Windows.Forms.Label firstCategoryLeftSpaceLabel;
		private System.Windows.Forms.Label secondCategoryMiddleSpaceLabel;
		private System.Windows.Forms.Label secondCategoryLeftSpaceLabel;
		private System.Windows.Forms.Label secondCategoryTitleLabel;
		private System.Windows.Forms.Label categoryDelimeterLabel;
		private System.Windows.Forms.Label secondCategoryValueLabel;
		private System.Windows.Forms.Label firstCategoryValueLabel;
		private System.Windows.Forms.Label firstCategoryRightSpaceLabel;
		private System.Windows.Forms.Label secondCategoryRightSpaceLabel;
		private System.Windows.Forms.PictureBox secondCategoryPicture;

		/// <summary>
		/// Images and titles are marked Localizable so the designer can store them per culture,
		/// while the Value properties are not.
		/// </summary>
		[Localizable(true)]
		public Image FirstCategoryImage
		{
			get { return this.firstCategoryPicture.BackgroundImage; }
			set { this.firstCategoryPicture.BackgroundImage = value; }
		}
		[Localizable(true)]
		public String FirstCategoryTitle
		{
			get { return this.firstCategoryTitleLabel.Text; }
			set { this.firstCategoryTitleLabel.Text = value; }
		}
		/// <summary>
		/// Until it is set, this returns the designer text of the value label rather than null or
		/// an empty string.
		/// </summary>
		public String FirstCategoryValue
		{
			get { return this.firstCategoryValueLabel.Text; }
			set { this.firstCategoryValueLabel.Text = value; }
		}

		[Localizable(true)]
		public Image SecondCategoryImage
		{
			get { return this.secondCategoryPicture.BackgroundImage; }
			set { this.secondCategoryPicture.BackgroundImage = value; }
		}
		[Localizable(true)]
		public String SecondCategoryTitle
		{
			get { return this.secondCategoryTitleLabel.Text; }
			set { this.secondCategoryTitleLabel.Text = value; }
		}
		public String SecondCategoryValue
		{
			get { return this.secondCategoryValueLabel.Text; }
			set { this.secondCategoryValueLabel.Text = value; }
		}

		public TwoCategoriesSummaryControl() {
			// Creates every child control, and the properties above dereference those fields, so
			// nothing may use them before this call.
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The null check lets Dispose run when no container exists, and the child controls are
			// disposed by base.Dispose through the Controls collection.
			if( disposing && this.components != null ) {
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds a five-column grid in which the titles span columns 0 to 4 in rows 0 and 3, the
		/// bar fills row 2, and each category row holds the left spacer, picture, middle spacer,
		/// value and right spacer in columns 0 to 4.
		/// </summary>
		private void InitializeComponent() {
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint1 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint2 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint3 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint4 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint5 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint6 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint7 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint8 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint9 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint10 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint11 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint12 = new Infragistics.Win.Layout.GridBagConstraint();
			Infragistics.Win.Layout.GridBagConstraint gridBagConstraint13 = new Infragistics.Win.Layout.GridBagConstraint();
			this.mainUltraGridBagLayoutPanel = new Infragistics.Win.Misc.UltraGridBagLayoutPanel();
			this.firstCategoryRightSpaceLabel = new System.Windows.Forms.Label();
			this.secondCategoryRightSpaceLabel = new System.Windows.Forms.Label();
			this.secondCategoryValueLabel = new System.Windows.Forms.Label();
			this.firstCategoryValueLabel = new System.Windows.Forms.Label();
			this.secondCategoryMiddleSpaceLabel = new System.Windows.Forms.Label();
			this.secondCategoryPicture = new System.Windows.Forms.PictureBox();
			this.secondCategoryLeftSpaceLabel = new System.Windows.Forms.Label();
			this.secondCategoryTitleLabel = new System.Windows.Forms.Label();
			this.categoryDelimeterLabel = new System.Windows.Forms.Label();
			this.firstCategoryMiddleSpaceLabel = new System.Windows.Forms.Label();
			this.firstCategoryLeftSpaceLabel = new System.Windows.Forms.Label();
			this.firstCategoryPicture = new System.Windows.Forms.PictureBox();
			this.firstCategoryTitleLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.mainUltraGridBagLayoutPanel)).BeginInit();
			this.mainUltraGridBagLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.secondCategoryPicture)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.firstCategoryPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// mainUltraGridBagLayoutPanel
			// 
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.firstCategoryRightSpaceLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.secondCategoryRightSpaceLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.secondCategoryValueLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.firstCategoryValueLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.secondCategoryMiddleSpaceLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.secondCategoryPicture);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.secondCategoryLeftSpaceLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.secondCategoryTitleLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.categoryDelimeterLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.firstCategoryMiddleSpaceLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.firstCategoryLeftSpaceLabel);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.firstCategoryPicture);
			this.mainUltraGridBagLayoutPanel.Controls.Add(this.firstCategoryTitleLabel);
			this.mainUltraGridBagLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainUltraGridBagLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.mainUltraGridBagLayoutPanel.Name = "mainUltraGridBagLayoutPanel";
			this.mainUltraGridBagLayoutPanel.Size = new System.Drawing.Size(381, 223);
			this.mainUltraGridBagLayoutPanel.TabIndex = 0;
			// 
			// firstCategoryRightSpaceLabel
			// 
			this.firstCategoryRightSpaceLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.firstCategoryRightSpaceLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint1.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint1.OriginX = 4;
			gridBagConstraint1.OriginY = 1;
			gridBagConstraint1.WeightX = 1000;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.firstCategoryRightSpaceLabel, gridBagConstraint1);
			this.firstCategoryRightSpaceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.firstCategoryRightSpaceLabel.Location = new System.Drawing.Point(350, 20);
			this.firstCategoryRightSpaceLabel.Name = "firstCategoryRightSpaceLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.firstCategoryRightSpaceLabel, new System.Drawing.Size(111, 45));
			this.firstCategoryRightSpaceLabel.Size = new System.Drawing.Size(31, 84);
			this.firstCategoryRightSpaceLabel.TabIndex = 14;
			this.firstCategoryRightSpaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.firstCategoryRightSpaceLabel.UseMnemonic = false;
			// 
			// secondCategoryRightSpaceLabel
			// 
			this.secondCategoryRightSpaceLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.secondCategoryRightSpaceLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint2.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint2.OriginX = 4;
			gridBagConstraint2.OriginY = 4;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.secondCategoryRightSpaceLabel, gridBagConstraint2);
			this.secondCategoryRightSpaceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.secondCategoryRightSpaceLabel.Location = new System.Drawing.Point(350, 125);
			this.secondCategoryRightSpaceLabel.Name = "secondCategoryRightSpaceLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.secondCategoryRightSpaceLabel, new System.Drawing.Size(111, 93));
			this.secondCategoryRightSpaceLabel.Size = new System.Drawing.Size(31, 98);
			this.secondCategoryRightSpaceLabel.TabIndex = 13;
			this.secondCategoryRightSpaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.secondCategoryRightSpaceLabel.UseMnemonic = false;
			// 
			// secondCategoryValueLabel
			// 
			this.secondCategoryValueLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.secondCategoryValueLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint3.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint3.OriginX = 3;
			gridBagConstraint3.OriginY = 4;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.secondCategoryValueLabel, gridBagConstraint3);
			this.secondCategoryValueLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.secondCategoryValueLabel.Location = new System.Drawing.Point(230, 125);
			this.secondCategoryValueLabel.MinimumSize = new System.Drawing.Size(78, 0);
			this.secondCategoryValueLabel.Name = "secondCategoryValueLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.secondCategoryValueLabel, new System.Drawing.Size(78, 90));
			this.secondCategoryValueLabel.Size = new System.Drawing.Size(120, 98);
			this.secondCategoryValueLabel.TabIndex = 8;
			this.secondCategoryValueLabel.Text = "Not available";
			this.secondCategoryValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.secondCategoryValueLabel.UseMnemonic = false;
			// 
			// firstCategoryValueLabel
			// 
			this.firstCategoryValueLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.firstCategoryValueLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint4.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint4.OriginX = 3;
			gridBagConstraint4.OriginY = 1;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.firstCategoryValueLabel, gridBagConstraint4);
			this.firstCategoryValueLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.firstCategoryValueLabel.Location = new System.Drawing.Point(230, 20);
			this.firstCategoryValueLabel.MinimumSize = new System.Drawing.Size(78, 0);
			this.firstCategoryValueLabel.Name = "firstCategoryValueLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.firstCategoryValueLabel, new System.Drawing.Size(120, 80));
			this.firstCategoryValueLabel.Size = new System.Drawing.Size(120, 84);
			this.firstCategoryValueLabel.TabIndex = 7;
			this.firstCategoryValueLabel.Text = "Not available";
			this.firstCategoryValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.firstCategoryValueLabel.UseMnemonic = false;
			// 
			// secondCategoryMiddleSpaceLabel
			// 
			this.secondCategoryMiddleSpaceLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.secondCategoryMiddleSpaceLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint5.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint5.OriginX = 2;
			gridBagConstraint5.OriginY = 4;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.secondCategoryMiddleSpaceLabel, gridBagConstraint5);
			this.secondCategoryMiddleSpaceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.secondCategoryMiddleSpaceLabel.Location = new System.Drawing.Point(190, 125);
			this.secondCategoryMiddleSpaceLabel.Name = "secondCategoryMiddleSpaceLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.secondCategoryMiddleSpaceLabel, new System.Drawing.Size(40, 93));
			this.secondCategoryMiddleSpaceLabel.Size = new System.Drawing.Size(40, 98);
			this.secondCategoryMiddleSpaceLabel.TabIndex = 11;
			this.secondCategoryMiddleSpaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.secondCategoryMiddleSpaceLabel.UseMnemonic = false;
			// 
			// secondCategoryPicture
			// 
			this.secondCategoryPicture.BackgroundImage = Resources.Summary_Active_Sessions_Count;
			this.secondCategoryPicture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			gridBagConstraint6.Anchor = Infragistics.Win.Layout.AnchorType.Center;
			gridBagConstraint6.OriginX = 1;
			gridBagConstraint6.OriginY = 4;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.secondCategoryPicture, gridBagConstraint6);
			this.secondCategoryPicture.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.secondCategoryPicture.Location = new System.Drawing.Point(120, 144);
			this.secondCategoryPicture.MaximumSize = new System.Drawing.Size(70, 0);
			this.secondCategoryPicture.Name = "secondCategoryPicture";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.secondCategoryPicture, new System.Drawing.Size(70, 60));
			this.secondCategoryPicture.Size = new System.Drawing.Size(70, 60);
			this.secondCategoryPicture.TabIndex = 13;
			this.secondCategoryPicture.TabStop = false;
			// 
			// secondCategoryLeftSpaceLabel
			// 
			this.secondCategoryLeftSpaceLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.secondCategoryLeftSpaceLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint7.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint7.OriginX = 0;
			gridBagConstraint7.OriginY = 4;
			gridBagConstraint7.WeightY = 1000;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.secondCategoryLeftSpaceLabel, gridBagConstraint7);
			this.secondCategoryLeftSpaceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.secondCategoryLeftSpaceLabel.Location = new System.Drawing.Point(0, 125);
			this.secondCategoryLeftSpaceLabel.Name = "secondCategoryLeftSpaceLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.secondCategoryLeftSpaceLabel, new System.Drawing.Size(140, 83));
			this.secondCategoryLeftSpaceLabel.Size = new System.Drawing.Size(120, 98);
			this.secondCategoryLeftSpaceLabel.TabIndex = 12;
			this.secondCategoryLeftSpaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.secondCategoryLeftSpaceLabel.UseMnemonic = false;
			// 
			// secondCategoryTitleLabel
			// 
			this.secondCategoryTitleLabel.AutoEllipsis = true;
			this.secondCategoryTitleLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.secondCategoryTitleLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(132)), ((System.Byte)(157)), ((System.Byte)(189)));
			gridBagConstraint8.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint8.OriginX = 0;
			gridBagConstraint8.OriginY = 3;
			gridBagConstraint8.SpanX = 5;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.secondCategoryTitleLabel, gridBagConstraint8);
			this.secondCategoryTitleLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.secondCategoryTitleLabel.Location = new System.Drawing.Point(0, 105);
			this.secondCategoryTitleLabel.Name = "secondCategoryTitleLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.secondCategoryTitleLabel, new System.Drawing.Size(416, 20));
			this.secondCategoryTitleLabel.Size = new System.Drawing.Size(381, 20);
			this.secondCategoryTitleLabel.TabIndex = 8;
			this.secondCategoryTitleLabel.Text = "TelneLor Remote Suport Users";
			this.secondCategoryTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.secondCategoryTitleLabel.UseMnemonic = false;
			// 
			// categoryDelimeterLabel
			// 
			this.categoryDelimeterLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(132)), ((System.Byte)(157)), ((System.Byte)(189)));
			this.categoryDelimeterLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.categoryDelimeterLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint9.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint9.OriginX = 0;
			gridBagConstraint9.OriginY = 2;
			gridBagConstraint9.SpanX = 5;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.categoryDelimeterLabel, gridBagConstraint9);
			this.categoryDelimeterLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.categoryDelimeterLabel.Location = new System.Drawing.Point(0, 104);
			this.categoryDelimeterLabel.Name = "categoryDelimeterLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.categoryDelimeterLabel, new System.Drawing.Size(416, 1));
			this.categoryDelimeterLabel.Size = new System.Drawing.Size(381, 1);
			this.categoryDelimeterLabel.TabIndex = 9;
			this.categoryDelimeterLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.categoryDelimeterLabel.UseMnemonic = false;
			// 
			// firstCategoryMiddleSpaceLabel
			// 
			this.firstCategoryMiddleSpaceLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.firstCategoryMiddleSpaceLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint10.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint10.OriginX = 2;
			gridBagConstraint10.OriginY = 1;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.firstCategoryMiddleSpaceLabel, gridBagConstraint10);
			this.firstCategoryMiddleSpaceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.firstCategoryMiddleSpaceLabel.Location = new System.Drawing.Point(190, 20);
			this.firstCategoryMiddleSpaceLabel.Name = "firstCategoryMiddleSpaceLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.firstCategoryMiddleSpaceLabel, new System.Drawing.Size(40, 45));
			this.firstCategoryMiddleSpaceLabel.Size = new System.Drawing.Size(40, 84);
			this.firstCategoryMiddleSpaceLabel.TabIndex = 10;
			this.firstCategoryMiddleSpaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.firstCategoryMiddleSpaceLabel.UseMnemonic = false;
			// 
			// firstCategoryLeftSpaceLabel
			// 
			this.firstCategoryLeftSpaceLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.firstCategoryLeftSpaceLabel.ForeColor = System.Drawing.Color.DimGray;
			gridBagConstraint11.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint11.OriginX = 0;
			gridBagConstraint11.OriginY = 1;
			gridBagConstraint11.WeightX = 1000;
			gridBagConstraint11.WeightY = 1000;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.firstCategoryLeftSpaceLabel, gridBagConstraint11);
			this.firstCategoryLeftSpaceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.firstCategoryLeftSpaceLabel.Location = new System.Drawing.Point(0, 20);
			this.firstCategoryLeftSpaceLabel.Name = "firstCategoryLeftSpaceLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.firstCategoryLeftSpaceLabel, new System.Drawing.Size(200, 45));
			this.firstCategoryLeftSpaceLabel.Size = new System.Drawing.Size(120, 84);
			this.firstCategoryLeftSpaceLabel.TabIndex = 10;
			this.firstCategoryLeftSpaceLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.firstCategoryLeftSpaceLabel.UseMnemonic = false;
			// 
			// firstCategoryPicture
			// 
			this.firstCategoryPicture.BackgroundImage = Resources.Summary_Active_Sessions_Count;
			this.firstCategoryPicture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			gridBagConstraint12.Anchor = Infragistics.Win.Layout.AnchorType.Center;
			gridBagConstraint12.OriginX = 1;
			gridBagConstraint12.OriginY = 1;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.firstCategoryPicture, gridBagConstraint12);
			this.firstCategoryPicture.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.firstCategoryPicture.Location = new System.Drawing.Point(120, 32);
			this.firstCategoryPicture.MaximumSize = new System.Drawing.Size(70, 0);
			this.firstCategoryPicture.Name = "firstCategoryPicture";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.firstCategoryPicture, new System.Drawing.Size(70, 60));
			this.firstCategoryPicture.Size = new System.Drawing.Size(70, 60);
			this.firstCategoryPicture.TabIndex = 8;
			this.firstCategoryPicture.TabStop = false;
			// 
			// firstCategoryTitleLabel
			// 
			this.firstCategoryTitleLabel.AutoEllipsis = true;
			this.firstCategoryTitleLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.firstCategoryTitleLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(132)), ((System.Byte)(157)), ((System.Byte)(189)));
			gridBagConstraint13.Fill = Infragistics.Win.Layout.FillType.Both;
			gridBagConstraint13.OriginX = 0;
			gridBagConstraint13.OriginY = 0;
			gridBagConstraint13.SpanX = 5;
			this.mainUltraGridBagLayoutPanel.SetGridBagConstraint(this.firstCategoryTitleLabel, gridBagConstraint13);
			this.firstCategoryTitleLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.firstCategoryTitleLabel.Location = new System.Drawing.Point(0, 0);
			this.firstCategoryTitleLabel.Name = "firstCategoryTitleLabel";
			this.mainUltraGridBagLayoutPanel.SetPreferredSize(this.firstCategoryTitleLabel, new System.Drawing.Size(416, 20));
			this.firstCategoryTitleLabel.Size = new System.Drawing.Size(381, 20);
			this.firstCategoryTitleLabel.TabIndex = 7;
			this.firstCategoryTitleLabel.Text = "TelneLor Remote Suport Users";
			this.firstCategoryTitleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.firstCategoryTitleLabel.UseMnemonic = false;
			// 
			// TwoCategoriesSummaryControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainUltraGridBagLayoutPanel);
			this.Name = "TwoCategoriesSummaryControl";
			this.Size = new System.Drawing.Size(381, 223);
			((System.ComponentModel.ISupportInitialize)(this.mainUltraGridBagLayoutPanel)).EndInit();
			this.mainUltraGridBagLayoutPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.secondCategoryPicture)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.firstCategoryPicture)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
