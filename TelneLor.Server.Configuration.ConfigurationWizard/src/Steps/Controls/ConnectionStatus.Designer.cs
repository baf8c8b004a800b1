using System.Drawing;
using System.Windows.Forms;
using TelneLor.Server.Configuration.ConfigurationWizard.Properties;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps.Controls
{
    partial class ConnectionStatus
    {
        private const float DefaultRowHeight = 24f;
        private bool _proxyAccessible;
        private bool _centralServerEnabled;
        private bool _internetProxyEnabled;
        private bool _mobileGatewayEnabled;
        private bool _centralServerRunning;
        private bool _internetProxyRunning;
        private bool _mobileGatewayRunning;
        private float _originalRowHeight;

        public bool ProxyAccessible
        {
            get { return _proxyAccessible; }
            set { _proxyAccessible = value; }
        }

        public bool CentralServerEnabled
        {
            get { return _centralServerEnabled; }
            set { _centralServerEnabled = value; }
        }

        public bool InternetProxyEnabled
        {
            get { return _internetProxyEnabled; }
            set { _internetProxyEnabled = value; }
        }

        public bool MobileGatewayEnabled
        {
            get { return _mobileGatewayEnabled; }
            set { _mobileGatewayEnabled = value; }
        }

        public bool CentralServerRunning
        {
            get { return _centralServerRunning; }
            set { _centralServerRunning = value; }
        }

        public bool InternetProxyRunning
        {
            get { return _internetProxyRunning; }
            set { _internetProxyRunning = value; }
        }

        public bool MobileGatewayRunning
        {
            get { return _mobileGatewayRunning; }
            set { _mobileGatewayRunning = value; }
        }

        public ConnectionStatus()
        {
            InitializeComponent();
            InitializeResources();
            InitializeControls();
        }

        
        private void InitializeControls()
        {
            panelProxy.BackColor = Color.FromArgb(255, 253, 205);
            iconServerStatus.Image = iconProxyStatus.Image = iconGatewayStatus.Image = Resources.okay_icon16x16;
            _originalRowHeight = tableLayoutPanel.RowStyles != null && tableLayoutPanel.RowStyles.Count > 0 ? tableLayoutPanel.RowStyles[0].Height : DefaultRowHeight;
        }

        private void InitializeResources()
        {
            iconServer.Image = Resources.Central_Server_icon16x16;
            iconProxy.Image = Resources.Internet_proxy_icon16x16;
            iconGateway.Image = Resources.gateway_icon16x16;
            iconWarnProxy.Image = Resources.warn_icon_yellow16x16;
            pictureCornerUpperLeft.Image = Resources.yellow_corner_upper_left;
            pictureCornerUpperRight.Image = Resources.yellow_corner_upper_right;
            pictureCornerLowerLeft.Image = Resources.yellow_corner_lower_left;
            pictureCornerLowerRight.Image = Resources.yellow_corner_lower_right;

            labelProxyTooltip.Text = Resources.DWGUICODE_YO0_34;
        }

        public void Setup()
        {
            iconServerStatus.Visible = iconServer.Visible = labelServer.Visible = _centralServerEnabled; 
            tableLayoutPanel.RowStyles[0].Height =  _centralServerEnabled ? _originalRowHeight : 0; // Table Row 0 height in designer

            iconProxyStatus.Visible = iconProxy.Visible = labelProxy.Visible = _internetProxyEnabled; 
            tableLayoutPanel.RowStyles[1].Height = _internetProxyEnabled ? _originalRowHeight : 0; // Table Row 1 height in designer

            iconGatewayStatus.Visible = iconGateway.Visible = labelGateway.Visible = _mobileGatewayEnabled;
            tableLayoutPanel.RowStyles[2].Height = _mobileGatewayEnabled ? _originalRowHeight : 0; // Table Row 2 height in designer

            iconServerStatus.Image = _centralServerRunning ? Resources.okay_icon16x16 : Resources.warn_icon16x16;
            iconProxyStatus.Image = _proxyAccessible && _internetProxyRunning ? Resources.okay_icon16x16 : Resources.warn_icon16x16;
            iconGatewayStatus.Image = _mobileGatewayRunning ? Resources.okay_icon16x16 : Resources.warn_icon16x16;
            panelProxy.Visible = _internetProxyEnabled && !_proxyAccessible;
         }

        private void PanelPaint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, ((Panel)sender).ClientRectangle,
                   Color.FromArgb(214,205,165), 1, ButtonBorderStyle.Solid,
                   Color.FromArgb(214,205,165), 1, ButtonBorderStyle.Solid,
                   Color.FromArgb(214,205,165), 1, ButtonBorderStyle.Solid,
                   Color.FromArgb(214,205,165), 1, ButtonBorderStyle.Solid);
        }
    }
}
