/*
 * Shows a fixed 900 by 510 dialog: a background picture with small icons placed over it. Hovering
 * an icon runs that icon's own MouseEnter handler. The handler formats a resource string and
 * attaches it to the icon through one shared ToolTip, so each tip's text is assigned on hover
 * rather than when the form is built. Clicking the close icon closes the form. InitializeComponent
 * must run before any handler can fire, because it creates the icons and wires their events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    public class RecommededConfigurationDialog : Form
    {
        //===========================================================================================
        //Recommended Configuration Dialog
        //This dialog helps explains the recommended configuration of the Mini-RC server and its
        //respective users. It provides a diagram of a sample network and indicates how Mini-RC
        //should be configured. There is a tooltip on top of labeled icons that have extra 
        //instructions for specific parts of the diagram.
        //===========================================================================================      
         

        private ToolTip _toolTip;
        /// <summary>
        /// Checked in Dispose but never assigned by InitializeComponent, so it stays null in the
        /// code shown here.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private PictureBox ClosePictureBox;
        private PictureBox DMC;
        private PictureBox MRC;
        private PictureBox IP;
        private PictureBox HotelFw;
        private PictureBox DmzFw2;
        private PictureBox FW;
        private PictureBox DmzFw1;
        private PictureBox MG;
        private PictureBox CS;
        private PictureBox MRCA;
        private PictureBox AC;
        private PictureBox MRCC;
        private PictureBox MGtoMRC;
        private PictureBox ACtoMG;
        private PictureBox MRCtoCS;
        private PictureBox ACtoCS;
        private PictureBox MGtoCS;
        private PictureBox MRCtoMRC;
        /// <summary>
        /// Holds the diagram background; it is added to Controls last, so it sits behind every
        /// icon.
        /// </summary>
        private PictureBox pictureBox1;
 

        public RecommededConfigurationDialog()
        {
            InitializeComponent();
            // Set after InitializeComponent so it overrides the designer's default and centers the
            // dialog over the form that shows it.
            StartPosition = FormStartPosition.CenterParent;

             // Created before the form is shown, so it exists by the time any MouseEnter handler
             // uses it.
             _toolTip = new ToolTip();
             // Times are in milliseconds: a tip shows 100 ms after the pointer rests, hides after
             // 5 seconds, and takes 100 ms to reshow when the pointer moves to another icon.
             _toolTip.AutoPopDelay = 5000;
             _toolTip.InitialDelay = 100;
             _toolTip.ReshowDelay = 100;
             // With animation and fading off, tips appear and vanish at once.
             _toolTip.UseAnimation = false;
             _toolTip.UseFading = false;                 
        }
   

        private void ClosePictureBox_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Every MouseEnter handler below follows this pattern. Each {0} in the resource text
        /// becomes Environment.NewLine, so a text like "A{0}B" shows on two lines. SetToolTip
        /// replaces any earlier text for that control, so later hovers just reassign the same
        /// string.
        /// </summary>
        private void ACtoCS_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_20, Environment.NewLine);
            _toolTip.SetToolTip(ACtoCS, tipMessage);
        }

        private void MRCtoMRC_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_21, Environment.NewLine);
            _toolTip.SetToolTip(MRCtoMRC, tipMessage);
        }

        private void MGtoCS_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_22, Environment.NewLine);
            _toolTip.SetToolTip(MGtoCS, tipMessage);
        }

        private void ACtoMG_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_23, Environment.NewLine);
            _toolTip.SetToolTip(ACtoMG, tipMessage);
        }

        private void MGtoMRC_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_24, Environment.NewLine);
            _toolTip.SetToolTip(MGtoMRC, tipMessage);
        }

        /// <summary>
        /// Wired only to DmzFw1, and attaches its tip to DmzFw1 alone; DmzFw2 has its own handler
        /// and resource.
        /// </summary>
        private void DmzFws_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_25, Environment.NewLine);
            _toolTip.SetToolTip(DmzFw1, tipMessage);
        }

        private void FW_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_26, Environment.NewLine);
            _toolTip.SetToolTip(FW, tipMessage);
        }

        private void DmzFw2_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_27, Environment.NewLine);
            _toolTip.SetToolTip(DmzFw2, tipMessage);
        }

        private void HotelFw_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_28, Environment.NewLine);
            _toolTip.SetToolTip(HotelFw, tipMessage);
        }

        private void MRCC_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_29, Environment.NewLine);
            _toolTip.SetToolTip(MRCC, tipMessage);
        }

        private void CS_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_30, Environment.NewLine);
            _toolTip.SetToolTip(CS, tipMessage);
        }

        private void AC_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_31, Environment.NewLine);
            _toolTip.SetToolTip(AC, tipMessage);
        }

        private void MRCA_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_32, Environment.NewLine);
            _toolTip.SetToolTip(MRCA, tipMessage);
        }

        private void MG_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_33, Environment.NewLine);
            _toolTip.SetToolTip(MG, tipMessage);
        }

        private void IP_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_34, Environment.NewLine);
            _toolTip.SetToolTip(IP, tipMessage);
        }

        private void MRC_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_35, Environment.NewLine);
            _toolTip.SetToolTip(MRC, tipMessage);
        }

        private void DMC_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_36, Environment.NewLine);
            _toolTip.SetToolTip(DMC, tipMessage);
        }

        /// <summary>
        /// Reads resource 19, while the other handlers use 20 through 36.
        /// </summary>
        private void MRCtoCS_MouseEnter(object sender, EventArgs e)
        {
            string tipMessage = string.Format(Resources.DWGUICODE_RN0_19, Environment.NewLine);
            _toolTip.SetToolTip(MRCtoCS, tipMessage);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The null check matters because components is never assigned in this class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Runs in every case, so the form and its child controls are still released when
            // components is null.
            base.Dispose(disposing);
        }

     
        /// <summary>
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the property setup so no
        /// control finishes initializing or lays out midway. Controls added earlier sit higher in
        /// the z-order, so the icons, added before pictureBox1, draw over the background.
        /// ClientSize equals the 900 by 510 background, which AutoSize keeps at its image size.
        /// </summary>
        private void InitializeComponent()
        {
            this.ClosePictureBox = new System.Windows.Forms.PictureBox();
            this.DMC = new System.Windows.Forms.PictureBox();
            this.MRC = new System.Windows.Forms.PictureBox();
            this.IP = new System.Windows.Forms.PictureBox();
            this.HotelFw = new System.Windows.Forms.PictureBox();
            this.DmzFw2 = new System.Windows.Forms.PictureBox();
            this.FW = new System.Windows.Forms.PictureBox();
            this.DmzFw1 = new System.Windows.Forms.PictureBox();
            this.MG = new System.Windows.Forms.PictureBox();
            this.CS = new System.Windows.Forms.PictureBox();
            this.MRCA = new System.Windows.Forms.PictureBox();
            this.AC = new System.Windows.Forms.PictureBox();
            this.MRCC = new System.Windows.Forms.PictureBox();
            this.MGtoMRC = new System.Windows.Forms.PictureBox();
            this.ACtoMG = new System.Windows.Forms.PictureBox();
            this.MRCtoCS = new System.Windows.Forms.PictureBox();
            this.ACtoCS = new System.Windows.Forms.PictureBox();
            this.MGtoCS = new System.Windows.Forms.PictureBox();
            this.MRCtoMRC = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.ClosePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DMC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HotelFw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DmzFw2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.FW)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DmzFw1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MGtoMRC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ACtoMG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCtoCS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ACtoCS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MGtoCS)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCtoMRC)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // ClosePictureBox
            // 
            this.ClosePictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ClosePictureBox.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.closebutton;
            this.ClosePictureBox.Location = new System.Drawing.Point(845, 4);
            this.ClosePictureBox.Name = "ClosePictureBox";
            this.ClosePictureBox.Size = new System.Drawing.Size(23, 23);
            this.ClosePictureBox.TabIndex = 39;
            this.ClosePictureBox.TabStop = false;
            this.ClosePictureBox.Click += new System.EventHandler(this.ClosePictureBox_Click);
            // 
            // DMC
            // 
            this.DMC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DMC.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greenInfoBtn;
            this.DMC.Location = new System.Drawing.Point(774, 393);
            this.DMC.Name = "DMC";
            this.DMC.Size = new System.Drawing.Size(16, 16);
            this.DMC.TabIndex = 38;
            this.DMC.TabStop = false;
            this.DMC.MouseEnter += new System.EventHandler(this.DMC_MouseEnter);
            // 
            // MRC
            // 
            this.MRC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MRC.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.pinkInfoBtn;
            this.MRC.Location = new System.Drawing.Point(774, 178);
            this.MRC.Name = "MRC";
            this.MRC.Size = new System.Drawing.Size(16, 16);
            this.MRC.TabIndex = 37;
            this.MRC.TabStop = false;
            this.MRC.MouseEnter += new System.EventHandler(this.MRC_MouseEnter);
            // 
            // IP
            // 
            this.IP.Cursor = System.Windows.Forms.Cursors.Hand;
            this.IP.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.blueInfoBtn;
            this.IP.Location = new System.Drawing.Point(477, 177);
            this.IP.Name = "IP";
            this.IP.Size = new System.Drawing.Size(16, 16);
            this.IP.TabIndex = 36;
            this.IP.TabStop = false;
            this.IP.MouseEnter += new System.EventHandler(this.IP_MouseEnter);
            // 
            // HotelFw
            // 
            this.HotelFw.Cursor = System.Windows.Forms.Cursors.Hand;
            this.HotelFw.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.brickInfobtn;
            this.HotelFw.Location = new System.Drawing.Point(668, 147);
            this.HotelFw.Name = "HotelFw";
            this.HotelFw.Size = new System.Drawing.Size(16, 16);
            this.HotelFw.TabIndex = 35;
            this.HotelFw.TabStop = false;
            this.HotelFw.MouseEnter += new System.EventHandler(this.HotelFw_MouseEnter);
            // 
            // DmzFw2
            // 
            this.DmzFw2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DmzFw2.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.brickInfobtn;
            this.DmzFw2.Location = new System.Drawing.Point(577, 147);
            this.DmzFw2.Name = "DmzFw2";
            this.DmzFw2.Size = new System.Drawing.Size(16, 16);
            this.DmzFw2.TabIndex = 34;
            this.DmzFw2.TabStop = false;
            this.DmzFw2.MouseEnter += new System.EventHandler(this.DmzFw2_MouseEnter);
            // 
            // FW
            // 
            this.FW.Cursor = System.Windows.Forms.Cursors.Hand;
            this.FW.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.brickInfobtn;
            this.FW.Location = new System.Drawing.Point(372, 364);
            this.FW.Name = "FW";
            this.FW.Size = new System.Drawing.Size(16, 16);
            this.FW.TabIndex = 33;
            this.FW.TabStop = false;
            this.FW.MouseEnter += new System.EventHandler(this.FW_MouseEnter);
            // 
            // DmzFw1
            // 
            this.DmzFw1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DmzFw1.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.brickInfobtn;
            this.DmzFw1.Location = new System.Drawing.Point(372, 147);
            this.DmzFw1.Name = "DmzFw1";
            this.DmzFw1.Size = new System.Drawing.Size(16, 16);
            this.DmzFw1.TabIndex = 32;
            this.DmzFw1.TabStop = false;
            this.DmzFw1.MouseEnter += new System.EventHandler(this.DmzFws_MouseEnter);
            // 
            // MG
            // 
            this.MG.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MG.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greenInfoBtn;
            this.MG.Location = new System.Drawing.Point(270, 392);
            this.MG.Name = "MG";
            this.MG.Size = new System.Drawing.Size(16, 16);
            this.MG.TabIndex = 31;
            this.MG.TabStop = false;
            this.MG.MouseEnter += new System.EventHandler(this.MG_MouseEnter);
            // 
            // CS
            // 
            this.CS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CS.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greenInfoBtn;
            this.CS.Location = new System.Drawing.Point(270, 177);
            this.CS.Name = "CS";
            this.CS.Size = new System.Drawing.Size(16, 16);
            this.CS.TabIndex = 30;
            this.CS.TabStop = false;
            this.CS.MouseEnter += new System.EventHandler(this.CS_MouseEnter);
            // 
            // MRCA
            // 
            this.MRCA.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MRCA.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greyInfoBtn;
            this.MRCA.Location = new System.Drawing.Point(112, 393);
            this.MRCA.Name = "MRCA";
            this.MRCA.Size = new System.Drawing.Size(16, 16);
            this.MRCA.TabIndex = 29;
            this.MRCA.TabStop = false;
            this.MRCA.MouseEnter += new System.EventHandler(this.MRCA_MouseEnter);
            // 
            // AC
            // 
            this.AC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.AC.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greyInfoBtn;
            this.AC.Location = new System.Drawing.Point(189, 283);
            this.AC.Name = "AC";
            this.AC.Size = new System.Drawing.Size(16, 16);
            this.AC.TabIndex = 28;
            this.AC.TabStop = false;
            this.AC.MouseEnter += new System.EventHandler(this.AC_MouseEnter);
            // 
            // MRCC
            // 
            this.MRCC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MRCC.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greyInfoBtn;
            this.MRCC.Location = new System.Drawing.Point(112, 177);
            this.MRCC.Name = "MRCC";
            this.MRCC.Size = new System.Drawing.Size(16, 16);
            this.MRCC.TabIndex = 27;
            this.MRCC.TabStop = false;
            this.MRCC.MouseEnter += new System.EventHandler(this.MRCC_MouseEnter);
            // 
            // MGtoMRC
            // 
            this.MGtoMRC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MGtoMRC.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greeninfobutton;
            this.MGtoMRC.Location = new System.Drawing.Point(190, 366);
            this.MGtoMRC.Name = "MGtoMRC";
            this.MGtoMRC.Size = new System.Drawing.Size(16, 17);
            this.MGtoMRC.TabIndex = 26;
            this.MGtoMRC.TabStop = false;
            this.MGtoMRC.MouseEnter += new System.EventHandler(this.MGtoMRC_MouseEnter);
            // 
            // ACtoMG
            // 
            this.ACtoMG.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ACtoMG.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greeninfobutton;
            this.ACtoMG.Location = new System.Drawing.Point(189, 341);
            this.ACtoMG.Name = "ACtoMG";
            this.ACtoMG.Size = new System.Drawing.Size(16, 17);
            this.ACtoMG.TabIndex = 25;
            this.ACtoMG.TabStop = false;
            this.ACtoMG.MouseEnter += new System.EventHandler(this.ACtoMG_MouseEnter);
            // 
            // MRCtoCS
            // 
            this.MRCtoCS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MRCtoCS.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greeninfobutton;
            this.MRCtoCS.Location = new System.Drawing.Point(190, 147);
            this.MRCtoCS.Name = "MRCtoCS";
            this.MRCtoCS.Size = new System.Drawing.Size(16, 17);
            this.MRCtoCS.TabIndex = 24;
            this.MRCtoCS.TabStop = false;
            this.MRCtoCS.MouseEnter += new System.EventHandler(this.MRCtoCS_MouseEnter);
            // 
            // ACtoCS
            // 
            this.ACtoCS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ACtoCS.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greeninfobutton;
            this.ACtoCS.Location = new System.Drawing.Point(190, 177);
            this.ACtoCS.Name = "ACtoCS";
            this.ACtoCS.Size = new System.Drawing.Size(16, 17);
            this.ACtoCS.TabIndex = 23;
            this.ACtoCS.TabStop = false;
            this.ACtoCS.MouseEnter += new System.EventHandler(this.ACtoCS_MouseEnter);
            // 
            // MGtoCS
            // 
            this.MGtoCS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MGtoCS.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greeninfobutton;
            this.MGtoCS.Location = new System.Drawing.Point(270, 273);
            this.MGtoCS.Name = "MGtoCS";
            this.MGtoCS.Size = new System.Drawing.Size(16, 17);
            this.MGtoCS.TabIndex = 22;
            this.MGtoCS.TabStop = false;
            this.MGtoCS.MouseEnter += new System.EventHandler(this.MGtoCS_MouseEnter);
            // 
            // MRCtoMRC
            // 
            this.MRCtoMRC.Cursor = System.Windows.Forms.Cursors.Hand;
            this.MRCtoMRC.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.greeninfobutton;
            this.MRCtoMRC.Location = new System.Drawing.Point(111, 272);
            this.MRCtoMRC.Name = "MRCtoMRC";
            this.MRCtoMRC.Size = new System.Drawing.Size(16, 17);
            this.MRCtoMRC.TabIndex = 21;
            this.MRCtoMRC.TabStop = false;
            this.MRCtoMRC.MouseEnter += new System.EventHandler(this.MRCtoMRC_MouseEnter);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources.body900x510;
            this.pictureBox1.Location = new System.Drawing.Point(0, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(900, 510);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 20;
            this.pictureBox1.TabStop = false;
            // 
            // RecommededConfigurationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(900, 510);
            this.Controls.Add(this.ClosePictureBox);
            this.Controls.Add(this.DMC);
            this.Controls.Add(this.MRC);
            this.Controls.Add(this.IP);
            this.Controls.Add(this.HotelFw);
            this.Controls.Add(this.DmzFw2);
            this.Controls.Add(this.FW);
            this.Controls.Add(this.DmzFw1);
            this.Controls.Add(this.MG);
            this.Controls.Add(this.CS);
            this.Controls.Add(this.MRCA);
            this.Controls.Add(this.AC);
            this.Controls.Add(this.MRCC);
            this.Controls.Add(this.MGtoMRC);
            this.Controls.Add(this.ACtoMG);
            this.Controls.Add(this.MRCtoCS);
            this.Controls.Add(this.ACtoCS);
            this.Controls.Add(this.MGtoCS);
            this.Controls.Add(this.MRCtoMRC);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "RecommededConfigurationDialog";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.ClosePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DMC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.IP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.HotelFw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DmzFw2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.FW)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DmzFw1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MGtoMRC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ACtoMG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCtoCS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ACtoCS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MGtoCS)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MRCtoMRC)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
