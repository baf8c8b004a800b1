/*
 * Declares the child controls and lays them out in a three-row, four-column table. Each row holds
 * a status icon, a component icon and a name label, and panelProxy spans all three rows in the
 * last column. All three rows start at DefaultRowHeight, and Setup hides a component by setting
 * its row height to 0.
 */
using System.Windows.Forms;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    public partial class ConnectionStatus : UserControl
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.PictureBox iconServerStatus;
        private System.Windows.Forms.PictureBox iconProxyStatus;
        private System.Windows.Forms.PictureBox iconGatewayStatus;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.PictureBox iconServer;
        private System.Windows.Forms.PictureBox iconProxy;
        private System.Windows.Forms.PictureBox iconGateway;
        private System.Windows.Forms.Label labelGateway;
        private System.Windows.Forms.Label labelProxy;
        private System.Windows.Forms.Label labelServer;
        private Panel panelProxy;
        private Label labelProxyTooltip;
        private PictureBox iconWarnProxy;
        private PictureBox pictureCornerLowerRight;
        private PictureBox pictureCornerUpperRight;
        private PictureBox pictureCornerLowerLeft;
        private PictureBox pictureCornerUpperLeft;

        protected override void Dispose(bool disposing)
	    {
		    if (disposing && (components != null)) 
            {
			    components.Dispose();
		    }
		    base.Dispose(disposing);
	    }

        /// <summary>
        /// Must run first in the constructor, because the later steps set images on these controls
        /// and read RowStyles[0] to remember the row height.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionStatus));
            this.iconServerStatus = new System.Windows.Forms.PictureBox();
            this.iconProxyStatus = new System.Windows.Forms.PictureBox();
            this.iconGatewayStatus = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelGateway = new System.Windows.Forms.Label();
            this.labelProxy = new System.Windows.Forms.Label();
            this.iconServer = new System.Windows.Forms.PictureBox();
            this.iconProxy = new System.Windows.Forms.PictureBox();
            this.iconGateway = new System.Windows.Forms.PictureBox();
            this.panelProxy = new Panel();
            this.pictureCornerLowerRight = new PictureBox();
            this.pictureCornerUpperRight = new PictureBox();
            this.pictureCornerLowerLeft = new PictureBox();
            this.pictureCornerUpperLeft = new PictureBox();
            this.labelProxyTooltip = new Label();
            this.iconWarnProxy = new PictureBox();
            this.labelServer = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.iconServerStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconProxyStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconGatewayStatus)).BeginInit();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconProxy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconGateway)).BeginInit();
            this.panelProxy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerLowerRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerUpperRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerLowerLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerUpperLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconWarnProxy)).BeginInit();
            this.SuspendLayout();
            // 
            // iconServerStatus
            // 
            this.iconServerStatus.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.iconServerStatus.Location = new System.Drawing.Point(24, 4);
            this.iconServerStatus.Margin = new System.Windows.Forms.Padding(0);
            this.iconServerStatus.Name = "iconServerStatus";
            this.iconServerStatus.Size = new System.Drawing.Size(16, 16);
            this.iconServerStatus.TabIndex = 0;
            this.iconServerStatus.TabStop = false;
            // 
            // iconProxyStatus
            // 
            this.iconProxyStatus.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.iconProxyStatus.Location = new System.Drawing.Point(24, 28);
            this.iconProxyStatus.Margin = new System.Windows.Forms.Padding(0);
            this.iconProxyStatus.Name = "iconProxyStatus";
            this.iconProxyStatus.Size = new System.Drawing.Size(16, 16);
            this.iconProxyStatus.TabIndex = 1;
            this.iconProxyStatus.TabStop = false;
            // 
            // iconGatewayStatus
            // 
            this.iconGatewayStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.iconGatewayStatus.Location = new System.Drawing.Point(24, 52);
            this.iconGatewayStatus.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.iconGatewayStatus.Name = "iconGatewayStatus";
            this.iconGatewayStatus.Size = new System.Drawing.Size(16, 16);
            this.iconGatewayStatus.TabIndex = 2;
            this.iconGatewayStatus.TabStop = false;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 4;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.labelGateway, 2, 2);
            this.tableLayoutPanel.Controls.Add(this.labelProxy, 2, 1);
            this.tableLayoutPanel.Controls.Add(this.iconServer, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.iconProxy, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.iconGateway, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.panelProxy, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.labelServer, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.iconServerStatus, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.iconProxyStatus, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.iconGatewayStatus, 0, 2);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(4);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, DefaultRowHeight));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, DefaultRowHeight));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, DefaultRowHeight));
            this.tableLayoutPanel.Size = new System.Drawing.Size(860, 72);
            this.tableLayoutPanel.TabIndex = 3;
            // 
            // labelGateway
            // 
            this.labelGateway.AutoSize = true;
            this.labelGateway.Location = new System.Drawing.Point(114, 52);
            this.labelGateway.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
            this.labelGateway.Name = "labelGateway";
            this.labelGateway.Size = new System.Drawing.Size(159, 15);
            this.labelGateway.TabIndex = 11;
            this.labelGateway.Text = "TelneLor Mobile Gateway";
            // 
            // labelProxy
            // 
            this.labelProxy.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelProxy.AutoSize = true;
            this.labelProxy.Location = new System.Drawing.Point(114, 28);
            this.labelProxy.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelProxy.Name = "labelProxy";
            this.labelProxy.Size = new System.Drawing.Size(146, 15);
            this.labelProxy.TabIndex = 10;
            this.labelProxy.Text = "TelneLor Internet Proxy";
            // 
            // iconServer
            // 
            this.iconServer.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.iconServer.Location = new System.Drawing.Point(67, 4);
            this.iconServer.Margin = new System.Windows.Forms.Padding(0);
            this.iconServer.Name = "iconServer";
            this.iconServer.Size = new System.Drawing.Size(16, 16);
            this.iconServer.TabIndex = 3;
            this.iconServer.TabStop = false;
            // 
            // iconProxy
            // 
            this.iconProxy.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.iconProxy.Location = new System.Drawing.Point(67, 28);
            this.iconProxy.Margin = new System.Windows.Forms.Padding(0);
            this.iconProxy.Name = "iconProxy";
            this.iconProxy.Size = new System.Drawing.Size(16, 16);
            this.iconProxy.TabIndex = 4;
            this.iconProxy.TabStop = false;
            // 
            // iconGateway
            // 
            this.iconGateway.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.iconGateway.Location = new System.Drawing.Point(67, 52);
            this.iconGateway.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.iconGateway.Name = "iconGateway";
            this.iconGateway.Size = new System.Drawing.Size(16, 16);
            this.iconGateway.TabIndex = 5;
            this.iconGateway.TabStop = false;
            // 
            // panelProxy
            // 
            this.panelProxy.Controls.Add(this.pictureCornerLowerRight);
            this.panelProxy.Controls.Add(this.pictureCornerUpperRight);
            this.panelProxy.Controls.Add(this.pictureCornerLowerLeft);
            this.panelProxy.Controls.Add(this.pictureCornerUpperLeft);
            this.panelProxy.Controls.Add(this.labelProxyTooltip);
            this.panelProxy.Controls.Add(this.iconWarnProxy);
            this.panelProxy.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelProxy.Location = new System.Drawing.Point(314, 4);
            this.panelProxy.Margin = new System.Windows.Forms.Padding(4);
            this.panelProxy.Name = "panelProxy";
            tableLayoutPanel.SetRowSpan(this.panelProxy, 3);
            this.panelProxy.Size = new System.Drawing.Size(542, 48);
            this.panelProxy.TabIndex = 7;
            this.panelProxy.Paint += new System.Windows.Forms.PaintEventHandler(this.PanelPaint);
            // 
            // pictureCornerLowerRight
            // 
            this.pictureCornerLowerRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureCornerLowerRight.Location = new System.Drawing.Point(536, 42);
            this.pictureCornerLowerRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureCornerLowerRight.Name = "pictureCornerLowerRight";
            this.pictureCornerLowerRight.Size = new System.Drawing.Size(6, 6);
            this.pictureCornerLowerRight.TabIndex = 6;
            this.pictureCornerLowerRight.TabStop = false;
            // 
            // pictureCornerUpperRight
            // 
            this.pictureCornerUpperRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureCornerUpperRight.Location = new System.Drawing.Point(536, 0);
            this.pictureCornerUpperRight.Margin = new System.Windows.Forms.Padding(0);
            this.pictureCornerUpperRight.Name = "pictureCornerUpperRight";
            this.pictureCornerUpperRight.Size = new System.Drawing.Size(6, 6);
            this.pictureCornerUpperRight.TabIndex = 5;
            this.pictureCornerUpperRight.TabStop = false;
            // 
            // pictureCornerLowerLeft
            // 
            this.pictureCornerLowerLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureCornerLowerLeft.Location = new System.Drawing.Point(0, 42);
            this.pictureCornerLowerLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureCornerLowerLeft.Name = "pictureCornerLowerLeft";
            this.pictureCornerLowerLeft.Size = new System.Drawing.Size(6, 6);
            this.pictureCornerLowerLeft.TabIndex = 4;
            this.pictureCornerLowerLeft.TabStop = false;
            // 
            // pictureCornerUpperLeft
            // 
            this.pictureCornerUpperLeft.Location = new System.Drawing.Point(0, 0);
            this.pictureCornerUpperLeft.Margin = new System.Windows.Forms.Padding(0);
            this.pictureCornerUpperLeft.Name = "pictureCornerUpperLeft";
            this.pictureCornerUpperLeft.Size = new System.Drawing.Size(6, 6);
            this.pictureCornerUpperLeft.TabIndex = 3;
            this.pictureCornerUpperLeft.TabStop = false;
            // 
            // labelProxyTooltip
            // 
            this.labelProxyTooltip.BackColor = System.Drawing.Color.Transparent;
            this.labelProxyTooltip.Dock = System.Windows.Forms.DockStyle.Right;
            this.labelProxyTooltip.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.labelProxyTooltip.Location = new System.Drawing.Point(41, 0);
            this.labelProxyTooltip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelProxyTooltip.Name = "labelProxyTooltip";
            this.labelProxyTooltip.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.labelProxyTooltip.Size = new System.Drawing.Size(501, 48);
            this.labelProxyTooltip.TabIndex = 2;
            this.labelProxyTooltip.Text = resources.GetString("labelProxyTooltip.Text");
            // 
            // iconWarnProxy
            // 
            this.iconWarnProxy.Location = new System.Drawing.Point(15, 15);
            this.iconWarnProxy.Margin = new System.Windows.Forms.Padding(4);
            this.iconWarnProxy.Name = "iconWarnProxy";
            this.iconWarnProxy.Size = new System.Drawing.Size(18, 19);
            this.iconWarnProxy.TabIndex = 1;
            this.iconWarnProxy.TabStop = false;
            // 
            // labelServer
            // 
            this.labelServer.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelServer.AutoSize = true;
            this.labelServer.Location = new System.Drawing.Point(114, 4);
            this.labelServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelServer.Name = "labelServer";
            this.labelServer.Size = new System.Drawing.Size(151, 15);
            this.labelServer.TabIndex = 9;
            this.labelServer.Text = "TelneLor Central Server";
            // 
            // ConnectionStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ConnectionStatus";
            this.Size = new System.Drawing.Size(860, 72);
            ((System.ComponentModel.ISupportInitialize)(this.iconServerStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconProxyStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconGatewayStatus)).EndInit();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconProxy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconGateway)).EndInit();
            this.panelProxy.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerLowerRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerUpperRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerLowerLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCornerUpperLeft)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iconWarnProxy)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
