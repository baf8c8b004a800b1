/*
 * A navigation tree control that shows up to three role sections (mobile gateway, central server,
 * OTI proxy), chooses which are visible, and chooses which child node is active. Visibility
 * strategies keyed by top-level node key check role objects and a setting. UpdateStateOfTreeNodes
 * applies them and activates the default child of the first enabled section. The license refresh
 * methods swap a section's children for its no-license node. A suppress flag, read by the
 * BeforeActivate handler, cancels node activation while visibility is changed in bulk. Owners hear
 * about forwarded activations, banner changes and toolbar state through three events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Infragistics.Win.UltraWinTree;

namespace TelneLor.Server.AdminConsole
{
    public partial class NavigationTreeViewControl : UserControl
    {
        private const string TabKeyUsers = "Key_Users";
        private const string TabKeyCentralServerUsers = "Key_CentralServer_Users";
        private const string TabKeyOTIProxySessions = "Key_OTIProxy_Sessions";
        /// <summary>
        /// Each section's default key names the child that UpdateStateOfTreeNodes activates when
        /// that section is the first enabled one.
        /// </summary>
        private const string DefaultSelectedNodeMobileGatewayKey = TabKeyUsers;
        private const string DefaultSelectedNodeCentralServerKey = TabKeyCentralServerUsers;
        private const string DefaultSelectedNodeOTIProxyKey = TabKeyOTIProxySessions;
        private const string TreeNodeMobileGateway = "Key_Summary";
        private const string TreeNodeCentralServer = "Key_CentralServer_Summary";
        private const string TreeNodeOTIProxy = "Key_OTIProxy_Summary";
        /// <summary>
        /// This key is matched with Contains, not equality, so it finds both the central server and
        /// the mobile gateway no-license keys below.
        /// </summary>
        private const string TabKeyNoLicensesView = "Key_No_License_View";
        private const string TreeNodeKeyNoLicensesViewCentralServer = "Key_No_License_View_CentralServer";
        private const string TreeNodeKeyNoLicensesViewMoblileGateway = "Key_No_License_View_MobileGateway";

        private static readonly ISWLogger _log;

        /// <summary>
        /// While true, BeforeActivate cancels every activation the tree attempts, so showing or
        /// hiding nodes cannot move the active node or forward AfterActivate to subscribers.
        /// </summary>
        private bool suppressUltraTreeGatewayManagementNodeActivation;

        /// <summary>
        /// Strategies run on each UpdateStateOfTreeNodes call, so role state is read fresh each
        /// time rather than cached here.
        /// </summary>
        private Dictionary<string, Func<TreeNodeVisibilityStrategyResult>> treeNodeVisibilityStrategies;

        public event EventHandler<NodeEventArgs> TreeView_NodeAfterActivate;

        public event EventHandler LicenseNotificationBannersChanged;

        public event EventHandler<ValueEventArgs<string>> ToolbarIconsStateChanged;

        static NavigationTreeViewControl()
        {
            _log = new SWLogger();
        }

        public NavigationTreeViewControl()
        {
            InitializeComponent();
            // InitializeComponent must run first because it creates ultraTreeGatewayManagement,
            // which these calls use.
            AttachEvents();
            ConfigureNavigationMenuTree();
            SetupTreeNodeVisibilityStrategies();
        }

        private void AttachEvents()
        {
            ultraTreeGatewayManagement.AfterActivate += UltraTreeGatewayManagement_AfterActivate;
            ultraTreeGatewayManagement.BeforeActivate += UltraTreeGatewayManagement_BeforeActivate;
        }

        private void UltraTreeGatewayManagement_BeforeActivate(object sender, CancelableNodeEventArgs e)
        {
            if (suppressUltraTreeGatewayManagementNodeActivation)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Only activations that BeforeActivate did not cancel reach this handler, so subscribers
        /// never see changes made while the suppress flag was set.
        /// </summary>
        private void UltraTreeGatewayManagement_AfterActivate(object sender, NodeEventArgs e)
        {
            if (TreeView_NodeAfterActivate != null)
            {
                TreeView_NodeAfterActivate(sender, e);
            }
        }

        private void SetupTreeNodeVisibilityStrategies()
        {
            treeNodeVisibilityStrategies = new Dictionary<string, Func<TreeNodeVisibilityStrategyResult>>();
            treeNodeVisibilityStrategies.Add(TreeNodeMobileGateway, () =>
                {
                    var mobileGatewayRole = TelneLor.Server.RoleMobileGateway.BusinessObjects.Role.GetRole();

                    return new TreeNodeVisibilityStrategyResult()
                        {IsRoleEnabled = mobileGatewayRole != null && mobileGatewayRole.Enabled, DefaultSelectedNode = DefaultSelectedNodeMobileGatewayKey};
                });
            treeNodeVisibilityStrategies.Add(TreeNodeCentralServer, () =>
                {
                    var centralServerRole = TelneLor.Server.RoleCentralServer.BusinessObjects.Role.GetRole();
                    return new TreeNodeVisibilityStrategyResult()
                        {IsRoleEnabled = centralServerRole != null && centralServerRole.Enabled, DefaultSelectedNode = DefaultSelectedNodeCentralServerKey};
                });
            // The OTI proxy section needs an enabled central server role and an OTI proxy role
            // that is enabled or has the remote-proxy setting true. Example: OTI role disabled,
            // setting true, central enabled gives visible; with central disabled it is hidden
            // whatever the other two are.
            treeNodeVisibilityStrategies.Add(TreeNodeOTIProxy, () =>
                {
                    var otiProxyRole = RoleOTIProxy.BusinessObjects.Role.GetRole();
                    var centralServerRole = TelneLor.Server.RoleCentralServer.BusinessObjects.Role.GetRole();
                    var isCentralServerProxyConfigured = BusinessObjects.Setting.GetSetting(CommonConstants.CentralServer_RemoteProxyConfigured).GetBooleanValue();

                    var isOtiProxyEnabled = otiProxyRole != null && (otiProxyRole.Enabled || isCentralServerProxyConfigured);

                    return new TreeNodeVisibilityStrategyResult()
                        {IsRoleEnabled = centralServerRole != null && otiProxyRole != null && centralServerRole.Enabled && isOtiProxyEnabled, DefaultSelectedNode = DefaultSelectedNodeOTIProxyKey};
                });
        }

        /// <summary>
        /// With licenseNotFound true, every child except the no-license node is hidden and
        /// activation moves to that node if it was inside this section. With false, all children
        /// are shown and the no-license node is hidden. Sections without a no-license child just
        /// get every child made visible.
        /// </summary>
        private void RefreshNodesAfterLicenseChange(UltraTreeNode node, bool licenseNotFound)
        {
            suppressUltraTreeGatewayManagementNodeActivation = true;

            var noLicenseNode = node.Nodes.All.Cast<UltraTreeNode>().FirstOrDefault(n => n.Key.Contains(TabKeyNoLicensesView));

            // Compared before any change, so the banner event fires only on a real flip. Example:
            // node hidden and licenseNotFound true raises it; node already shown and true again
            // does not.
            if (noLicenseNode != null && noLicenseNode.Visible != licenseNotFound)
            {
                OnLicenseNotificationBannersChanged();
            }

            // All children, including the no-license node, are reset to visible first, and the
            // next block then sets the no-license node and its siblings as needed.
            UpdateVisibleStateForChildNodes(node);

            if (noLicenseNode != null)
            {
                noLicenseNode.Visible = licenseNotFound;

                if (licenseNotFound)
                {
                    UpdateVisibleStateForChildNodes(node, false, noLicenseNode);

                    if (node.Nodes.Contains(ultraTreeGatewayManagement.ActiveNode))
                    {
                        // The flag must be cleared here, or BeforeActivate would cancel this
                        // deliberate move to the no-license node.
                        suppressUltraTreeGatewayManagementNodeActivation = false;
                        ultraTreeGatewayManagement.ActiveNode = noLicenseNode;
                        OnToolbarIconsStateChanged(noLicenseNode.Key);
                    }
                    node.ExpandAll();
                }
            }

            suppressUltraTreeGatewayManagementNodeActivation = false;
        }

        private void OnLicenseNotificationBannersChanged()
        {
            if (LicenseNotificationBannersChanged != null)
            {
                LicenseNotificationBannersChanged(this, EventArgs.Empty);
            }
        }

        private void OnToolbarIconsStateChanged(string key)
        {
            if (ToolbarIconsStateChanged != null)
            {
                ToolbarIconsStateChanged(this, new ValueEventArgs<string>(key));
            }
        }

        private void ConfigureNavigationMenuTree()
        {
            ultraTreeGatewayManagement.Override.Sort = SortType.Ascending;
            // Children are ordered ascending by TagTreeNodeComparer, which gets the shared logger,
            // instead of by insertion order.
            ultraTreeGatewayManagement.Override.SortComparer = new TagTreeNodeComparer(_log);
        }

        /// <summary>
        /// With the defaults, every child becomes visible. ignoredNode, when given, keeps its
        /// current visibility.
        /// </summary>
        private void UpdateVisibleStateForChildNodes(UltraTreeNode node, bool isVisible = true, UltraTreeNode ignoredNode = null)
        {
            foreach (var nestedNode in node.Nodes)
            {
                if (nestedNode != ignoredNode)
                {
                    nestedNode.Visible = isVisible;
                }
            }
        }

        /// <summary>
        /// The key indexers expect both sections and their no-license children to exist in the tree
        /// built by InitializeComponent.
        /// </summary>
        public void HideNoLicenseNodes()
        {
            ultraTreeGatewayManagement.Nodes[TreeNodeCentralServer].Nodes[TreeNodeKeyNoLicensesViewCentralServer].Visible = false;
            ultraTreeGatewayManagement.Nodes[TreeNodeMobileGateway].Nodes[TreeNodeKeyNoLicensesViewMoblileGateway].Visible = false;
        }

        /// <summary>
        /// Top-level nodes with no strategy keep their visibility. If no section is enabled,
        /// activeNode stays null and the tree's active node is cleared.
        /// </summary>
        public void UpdateStateOfTreeNodes()
        {
            UltraTreeNode activeNode = null;

            suppressUltraTreeGatewayManagementNodeActivation = true;
            foreach (var mainNode in ultraTreeGatewayManagement.Nodes)
            {
                Func<TreeNodeVisibilityStrategyResult> strategy = null;

                if (treeNodeVisibilityStrategies.TryGetValue(mainNode.Key, out strategy))
                {
                    var strategyResult = strategy();

                    mainNode.Visible = strategyResult.IsRoleEnabled;

                    if (strategyResult.IsRoleEnabled)
                    {
                        mainNode.ExpandAll();

                        if (activeNode == null)
                        {
                            // Only the first enabled section in loop order supplies the active
                            // node. Example: mobile gateway disabled and central server enabled
                            // gives Key_CentralServer_Users.
                            activeNode = mainNode.Nodes[strategyResult.DefaultSelectedNode];
                        }
                    }
                }
            }
            suppressUltraTreeGatewayManagementNodeActivation = false;

            // Assigned after the flag is cleared so the activation is not cancelled and
            // subscribers receive AfterActivate.
            ultraTreeGatewayManagement.ActiveNode = activeNode;
            if (ultraTreeGatewayManagement.ActiveNode != null)
            {
                ultraTreeGatewayManagement.ActiveNode.BringIntoView();
            }
        }

        public void RefreshCSNodesAfterLicenseChange(bool licenseNotFound)
        {
            RefreshNodesAfterLicenseChange(ultraTreeGatewayManagement.Nodes[TreeNodeCentralServer], licenseNotFound);
        }

        public void RefreshMGNodesAfterLicenseChange(bool licenseNotFound)
        {
            RefreshNodesAfterLicenseChange(ultraTreeGatewayManagement.Nodes[TreeNodeMobileGateway], licenseNotFound);
        }

        /// <summary>
        /// An unknown key leaves the active node unchanged.
        /// </summary>
        public void SelectNode(string nodeKey)
        {
            var node = ultraTreeGatewayManagement.GetNodeByKey(nodeKey);

            if (node != null)
            {
                ultraTreeGatewayManagement.ActiveNode = node;
            }
        }

        /// <summary>
        /// Reports whether the mobile gateway section currently shows its no-license node.
        /// </summary>
        public Boolean IsTreeNodeKeyNoLicensesViewMoblileGatewayVisible
        {
            get
            {
                return ultraTreeGatewayManagement.Nodes[TreeNodeMobileGateway].Nodes[TreeNodeKeyNoLicensesViewMoblileGateway].Visible;
            }
        }

        /// <summary>
        /// Reports whether the central server section currently shows its no-license node.
        /// </summary>
        public Boolean IsTreeNodeKeyNoLicensesViewCentralServer
        {
            get
            {
                return ultraTreeGatewayManagement.Nodes[TreeNodeCentralServer].Nodes[TreeNodeKeyNoLicensesViewCentralServer].Visible;
            }
        }
    }
}
