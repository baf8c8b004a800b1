/*
 * Declares the private controls of MainForm as fields of a partial class, so every part of the
 * class can reach them by name. Their types show the shape of the window: Infragistics tab pages
 * and a tab control, a toolbars manager with four dock areas, split containers, tiles, table
 * layout panels, a status bar, a context menu for the global host list, and the program's own
 * controls for each server role. The declarations set no values, so each field is null until it is
 * assigned.
 */
namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// The fields of the controls that MainForm's InitializeComponent creates.
    /// </summary>
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Four tab pages are named for their content (summary, users, sessions, settings); the
        /// numbered ones that follow give no hint in their names, and their numbers are out of
        /// order (7 comes between 3 and 5), so look each up where it is used rather than by its
        /// number.
        /// </summary>
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControlSummary;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControlUsers;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControlSessions;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControlSettings;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl1;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl2;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl3;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl7;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl5;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl4;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl6;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl8;
        private System.Windows.Forms.Panel panel2;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl9;
        private Infragistics.Win.UltraWinTabControl.UltraTabPageControl ultraTabPageControl10;
        /// <summary>
        /// The menu items and separators that follow are declared in one block; how they nest under
        /// one another is set where they are created, not here.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip globalHostListContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editHostToolStripMenuItem;
        /// <summary>
        /// Separators are also named toolStripMenuItem1 to toolStripMenuItem5 while being
        /// ToolStripSeparator, so a name alone does not tell a separator from a menu item here.
        /// </summary>
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emptyToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem addFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem renameFolderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emptyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importFromADToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem sortingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem emptyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem folderListedFirstToolStripMenuItem;
        /// <summary>
        /// These four are the edge areas in which an UltraToolbarsManager docks its toolbars, one
        /// per side; their names begin with _MainApp, not MainForm.
        /// </summary>
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _MainApp_Toolbars_Dock_Area_1_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _MainApp_Toolbars_Dock_Area_1_Bottom;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _MainApp_Toolbars_Dock_Area_1_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _MainApp_Toolbars_Dock_Area_1_Right;
        private System.Windows.Forms.SplitContainer splitContainerMain;
        private Infragistics.Win.UltraWinTabControl.UltraTabControl ultraTabControlGatewayManagement;
        private Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage ultraTabSharedControlsPage1;
        private Infragistics.Win.Misc.UltraPanel ultraPanelMain;
        /// <summary>
        /// Four groups of the same shape follow: a SplitContainer, a PictureBox, a Label and an
        /// UltraTile. Their numbers do not line up: splitContainer1 is declared with pictureBox7,
        /// label1 and ultraTile1; splitContainer9 with pictureBox9, label2 and ultraTile3;
        /// splitContainer11 with pictureBox11, label4 and ultraTile5; splitContainer12 with
        /// pictureBox12, label3 and ultraTile6.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.Windows.Forms.Label label1;
        private Infragistics.Win.Misc.UltraTile ultraTile1;
        private System.Windows.Forms.SplitContainer splitContainer9;
        private System.Windows.Forms.PictureBox pictureBox9;
        private System.Windows.Forms.Label label2;
        private Infragistics.Win.Misc.UltraTile ultraTile3;
        private System.Windows.Forms.SplitContainer splitContainer11;
        private System.Windows.Forms.PictureBox pictureBox11;
        private System.Windows.Forms.Label label4;
        private Infragistics.Win.Misc.UltraTile ultraTile5;
        private System.Windows.Forms.SplitContainer splitContainer12;
        private System.Windows.Forms.PictureBox pictureBox12;
        private System.Windows.Forms.Label label3;
        private Infragistics.Win.Misc.UltraTile ultraTile6;
        /// <summary>
        /// Three banner table layout panels exist; the third, autoApproveBannerTableLayoutPanel, is
        /// declared after the status bar.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel adBannersTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel bannersTableLayoutPanel;
        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar ultraStatusBar;
        private System.Windows.Forms.TableLayoutPanel autoApproveBannerTableLayoutPanel;
        /// <summary>
        /// These types come from this program's own namespaces, written in full so this file needs
        /// no using directives: NavigationTreeViewControl sits directly under AdminConsole, and the
        /// others under one namespace per server role.
        /// </summary>
        private TelneLor.Server.AdminConsole.NavigationTreeViewControl navigationTreeViewControl;
        private TelneLor.Server.AdminConsole.RoleMobileGateway.GatewaySummaryPageControl gatewaySummaryPageControl;
        private TelneLor.Server.AdminConsole.RoleMobileGateway.GatewayUsersControl gatewayUsersControl;
        private TelneLor.Server.AdminConsole.RoleMobileGateway.GatewaySessionsControl gatewaySessionsControl;
        private TelneLor.Server.AdminConsole.RoleMobileGateway.GatewaySettingsControl gatewaySettingsControl;
        /// <summary>
        /// RoleCentralServer supplies summary, users and sessions here; its settings, global host
        /// list and unattended endpoints controls are declared further down, after the RoleOtiProxy
        /// ones. The order of field declarations has no effect on layout, which follows the order
        /// in which controls are added.
        /// </summary>
        private TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerSummaryControl centralServerSummaryControl;
        private TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerUsersControl centralServerUsersControl;
        private TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerSessionsControl centralServerSessionsControl;
        private TelneLor.Server.AdminConsole.RoleOtiProxy.OtiProxySessionsControl otiProxySessionsControl;
        private TelneLor.Server.AdminConsole.RoleOtiProxy.OtiProxySummaryControl otiProxySummaryControl;
        private TelneLor.Server.AdminConsole.RoleOtiProxy.OtiProxySettingsControl otiProxySettingsControl;
        private TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerSettingsControl centralServerSettingsControl;
        private TelneLor.Server.AdminConsole.RoleCentralServer.GlobalHostListControl globalHostListControl;
        private TelneLor.Server.AdminConsole.RoleCentralServer.UnattendedEndpointsUserControl unattendedEndpointsUserControl;
        /// <summary>
        /// Declared last yet tied to the four dock areas above; a field's place in this list does
        /// not decide when its control is created.
        /// </summary>
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraMainToolbarsManager;
    }
}
