namespace TelneLor.Server.AdminConsole
{
    partial class NavigationTreeViewControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode1;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode2;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode3;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode4;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode5;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode15;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode6;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode7;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode8;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode17;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode14;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode9;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode16;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode19;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode10;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode11;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode13;
            Infragistics.Win.UltraWinTree.UltraTreeNode ultraTreeNode12;
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance1 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance2 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance3 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance4 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance5 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance6 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance7 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance8 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance9 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance10 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance11 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance12 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance13 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance14 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance15 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance16 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance17 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override overrideNodeAppearance18 = new Infragistics.Win.UltraWinTree.Override();
            Infragistics.Win.UltraWinTree.Override override8 = new Infragistics.Win.UltraWinTree.Override();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigationTreeViewControl));
            this.ultraTreeGatewayManagement = new Infragistics.Win.UltraWinTree.UltraTree();
            ultraTreeNode1 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode2 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode3 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode4 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode5 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode15 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode6 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode7 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode8 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode17 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode14 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode9 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode16 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode19 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode10 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode11 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode13 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ultraTreeNode12 = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeGatewayManagement)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraTreeGatewayManagement
            // 
            resources.ApplyResources(this.ultraTreeGatewayManagement, "ultraTreeGatewayManagement");
            this.ultraTreeGatewayManagement.DrawsFocusRect = Infragistics.Win.DefaultableBoolean.False;
            this.ultraTreeGatewayManagement.FullRowSelect = true;
            this.ultraTreeGatewayManagement.HideSelection = false;
            this.ultraTreeGatewayManagement.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ultraTreeGatewayManagement.Name = "ultraTreeGatewayManagement";
            this.ultraTreeGatewayManagement.NodeConnectorColor = System.Drawing.SystemColors.ControlDark;
            // 
            // ultraTreeNode1
            // 
            ultraTreeNode1.Key = "Key_Summary";
            // 
            // ultraTreeNode2
            // 
            ultraTreeNode2.Key = "Key_Users";
            appearance19.Image = ((object)(resources.GetObject("appearance19.Image")));
            resources.ApplyResources(appearance19.FontData, "appearance19.FontData");
            resources.ApplyResources(appearance19, "appearance19");
            appearance19.ForceApplyResources = "FontData|";
            overrideNodeAppearance1.NodeAppearance = appearance19;
            overrideNodeAppearance1.ItemHeight = 24;
            ultraTreeNode2.Override = overrideNodeAppearance1;
            ultraTreeNode2.Tag = 0;
            resources.ApplyResources(ultraTreeNode2, "ultraTreeNode2");
            ultraTreeNode2.ForceApplyResources = "";
            // 
            // ultraTreeNode3
            // 
            ultraTreeNode3.Key = "Key_Sessions";
            appearance20.Image = ((object)(resources.GetObject("appearance20.Image")));
            resources.ApplyResources(appearance20.FontData, "appearance20.FontData");
            resources.ApplyResources(appearance20, "appearance20");
            appearance20.ForceApplyResources = "FontData|";
            overrideNodeAppearance2.NodeAppearance = appearance20;
            overrideNodeAppearance2.ItemHeight = 24;
            ultraTreeNode3.Override = overrideNodeAppearance2;
            ultraTreeNode3.Tag = 1;
            resources.ApplyResources(ultraTreeNode3, "ultraTreeNode3");
            ultraTreeNode3.ForceApplyResources = "";
            // 
            // ultraTreeNode4
            // 
            ultraTreeNode4.Key = "Key_Settings";
            appearance21.Image = ((object)(resources.GetObject("appearance21.Image")));
            resources.ApplyResources(appearance21.FontData, "appearance21.FontData");
            resources.ApplyResources(appearance21, "appearance21");
            appearance21.ForceApplyResources = "FontData|";
            overrideNodeAppearance3.NodeAppearance = appearance21;
            overrideNodeAppearance3.ItemHeight = 24;
            ultraTreeNode4.Override = overrideNodeAppearance3;
            ultraTreeNode4.Tag = 2;
            resources.ApplyResources(ultraTreeNode4, "ultraTreeNode4");
            ultraTreeNode4.ForceApplyResources = "";
            // 
            // ultraTreeNode5
            // 
            ultraTreeNode5.Key = "Key_Summary";
            appearance22.Image = ((object)(resources.GetObject("appearance22.Image")));
            resources.ApplyResources(appearance22.FontData, "appearance22.FontData");
            resources.ApplyResources(appearance22, "appearance22");
            appearance22.ForceApplyResources = "FontData|";
            overrideNodeAppearance4.NodeAppearance = appearance22;
            overrideNodeAppearance4.ItemHeight = 24;
            ultraTreeNode5.Override = overrideNodeAppearance4;
            ultraTreeNode5.Tag = 3;
            resources.ApplyResources(ultraTreeNode5, "ultraTreeNode5");
            ultraTreeNode5.ForceApplyResources = "";
            // 
            // ultraTreeNode15
            // 
            ultraTreeNode15.Key = "Key_No_License_View_MobileGateway";
            appearance23.Image = ((object)(resources.GetObject("appearance23.Image")));
            resources.ApplyResources(appearance23.FontData, "appearance23.FontData");
            resources.ApplyResources(appearance23, "appearance23");
            appearance23.ForceApplyResources = "FontData|";
            overrideNodeAppearance5.NodeAppearance = appearance23;
            overrideNodeAppearance5.ItemHeight = 24;
            ultraTreeNode15.Override = overrideNodeAppearance5;
            ultraTreeNode15.Tag = -1;
            resources.ApplyResources(ultraTreeNode15, "ultraTreeNode15");
            ultraTreeNode15.ForceApplyResources = "";
            ultraTreeNode1.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode2,
            ultraTreeNode3,
            ultraTreeNode4,
            ultraTreeNode5,
            ultraTreeNode15});
            appearance24.Image = ((object)(resources.GetObject("appearance24.Image")));
            resources.ApplyResources(appearance24.FontData, "appearance24.FontData");
            resources.ApplyResources(appearance24, "appearance24");
            appearance24.ForceApplyResources = "FontData|";
            overrideNodeAppearance6.NodeAppearance = appearance24;
            ultraTreeNode1.Override = overrideNodeAppearance6;
            ultraTreeNode1.Tag = 3;
            resources.ApplyResources(ultraTreeNode1, "ultraTreeNode1");
            // 
            // ultraTreeNode6
            // 
            ultraTreeNode6.Key = "Key_CentralServer_Summary";
            ultraTreeNode7.Key = "Key_CentralServer_Users";
            appearance25.Image = ((object)(resources.GetObject("appearance25.Image")));
            resources.ApplyResources(appearance25.FontData, "appearance25.FontData");
            resources.ApplyResources(appearance25, "appearance25");
            appearance25.ForceApplyResources = "FontData|";
            overrideNodeAppearance7.NodeAppearance = appearance25;
            overrideNodeAppearance7.ItemHeight = 24;
            ultraTreeNode7.Override = overrideNodeAppearance7;
            ultraTreeNode7.Tag = 0;
            resources.ApplyResources(ultraTreeNode7, "ultraTreeNode7");
            ultraTreeNode7.ForceApplyResources = "";
            // 
            // ultraTreeNode8
            // 
            ultraTreeNode8.Key = "Key_CentralServer_Sessions";
            appearance26.Image = ((object)(resources.GetObject("appearance26.Image")));
            resources.ApplyResources(appearance26.FontData, "appearance26.FontData");
            resources.ApplyResources(appearance26, "appearance26");
            appearance26.ForceApplyResources = "FontData|";
            overrideNodeAppearance8.NodeAppearance = appearance26;
            overrideNodeAppearance8.ItemHeight = 24;
            ultraTreeNode8.Override = overrideNodeAppearance8;
            ultraTreeNode8.Tag = 1;
            resources.ApplyResources(ultraTreeNode8, "ultraTreeNode8");
            ultraTreeNode8.ForceApplyResources = "";
            // 
            // ultraTreeNode17
            // 
            ultraTreeNode17.Key = "Key_Global Hosts";
            appearance27.Image = ((object)(resources.GetObject("appearance27.Image")));
            resources.ApplyResources(appearance27.FontData, "appearance27.FontData");
            resources.ApplyResources(appearance27, "appearance27");
            appearance27.ForceApplyResources = "FontData|";
            overrideNodeAppearance9.NodeAppearance = appearance27;
            overrideNodeAppearance9.ItemHeight = 24;
            ultraTreeNode17.Override = overrideNodeAppearance9;
            ultraTreeNode17.Tag = 2;
            resources.ApplyResources(ultraTreeNode17, "ultraTreeNode17");
            ultraTreeNode17.ForceApplyResources = "";
            // 
            // ultraTreeNode14
            // 
            ultraTreeNode14.Key = "Key_CentralServer_Settings";
            appearance28.Image = ((object)(resources.GetObject("appearance28.Image")));
            resources.ApplyResources(appearance28.FontData, "appearance28.FontData");
            resources.ApplyResources(appearance28, "appearance28");
            appearance28.ForceApplyResources = "FontData|";
            overrideNodeAppearance10.NodeAppearance = appearance28;
            overrideNodeAppearance10.ItemHeight = 24;
            ultraTreeNode14.Override = overrideNodeAppearance10;
            ultraTreeNode14.Tag = 3;
            resources.ApplyResources(ultraTreeNode14, "ultraTreeNode14");
            ultraTreeNode14.ForceApplyResources = "";
            // 
            // ultraTreeNode9
            // 
            ultraTreeNode9.Key = "Key_CentralServer_Summary";
            appearance29.Image = ((object)(resources.GetObject("appearance29.Image")));
            resources.ApplyResources(appearance29.FontData, "appearance29.FontData");
            resources.ApplyResources(appearance29, "appearance29");
            appearance29.ForceApplyResources = "FontData|";
            overrideNodeAppearance11.NodeAppearance = appearance29;
            overrideNodeAppearance11.ItemHeight = 24;
            ultraTreeNode9.Override = overrideNodeAppearance11;
            ultraTreeNode9.Tag = 4;
            resources.ApplyResources(ultraTreeNode9, "ultraTreeNode9");
            ultraTreeNode9.ForceApplyResources = "";
            // 
            // ultraTreeNode16
            // 
            ultraTreeNode16.Key = "Key_No_License_View_CentralServer";
            appearance30.Image = ((object)(resources.GetObject("appearance30.Image")));
            resources.ApplyResources(appearance30.FontData, "appearance30.FontData");
            resources.ApplyResources(appearance30, "appearance30");
            appearance30.ForceApplyResources = "FontData|";
            overrideNodeAppearance12.NodeAppearance = appearance30;
            overrideNodeAppearance12.ItemHeight = 24;
            ultraTreeNode16.Override = overrideNodeAppearance12;
            ultraTreeNode16.Tag = -1;
            resources.ApplyResources(ultraTreeNode16, "ultraTreeNode16");
            ultraTreeNode16.ForceApplyResources = "";
            // 
            // ultraTreeNode19
            // 
            ultraTreeNode19.Key = "Key_Unattended_Endpoints";
            appearance31.Image = ((object)(resources.GetObject("appearance31.Image")));
            resources.ApplyResources(appearance31.FontData, "appearance31.FontData");
            resources.ApplyResources(appearance31, "appearance31");
            appearance31.ForceApplyResources = "FontData|";
            overrideNodeAppearance13.NodeAppearance = appearance31;
            overrideNodeAppearance13.ItemHeight = 24;
            ultraTreeNode19.Override = overrideNodeAppearance13;
            ultraTreeNode19.Tag = 1;
            resources.ApplyResources(ultraTreeNode19, "ultraTreeNode19");
            ultraTreeNode19.ForceApplyResources = "";
            ultraTreeNode6.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode7,
            ultraTreeNode8,
            ultraTreeNode17,
            ultraTreeNode14,
            ultraTreeNode9,
            ultraTreeNode16,
            ultraTreeNode19});
            appearance32.Image = ((object)(resources.GetObject("appearance32.Image")));
            resources.ApplyResources(appearance32.FontData, "appearance32.FontData");
            resources.ApplyResources(appearance32, "appearance32");
            appearance32.ForceApplyResources = "FontData|";
            overrideNodeAppearance14.NodeAppearance = appearance32;
            ultraTreeNode6.Override = overrideNodeAppearance14;
            ultraTreeNode6.Tag = 1;
            resources.ApplyResources(ultraTreeNode6, "ultraTreeNode6");
            ultraTreeNode6.ForceApplyResources = "";
            // 
            // ultraTreeNode10
            // 
            ultraTreeNode10.Key = "Key_OTIProxy_Summary";
            ultraTreeNode11.Key = "Key_OTIProxy_Sessions";
            appearance33.Image = ((object)(resources.GetObject("appearance33.Image")));
            resources.ApplyResources(appearance33.FontData, "appearance33.FontData");
            resources.ApplyResources(appearance33, "appearance33");
            appearance33.ForceApplyResources = "FontData|";
            overrideNodeAppearance15.NodeAppearance = appearance33;
            overrideNodeAppearance15.ItemHeight = 24;
            ultraTreeNode11.Override = overrideNodeAppearance15;
            ultraTreeNode11.Tag = 0;
            resources.ApplyResources(ultraTreeNode11, "ultraTreeNode11");
            ultraTreeNode11.ForceApplyResources = "";
            // 
            // ultraTreeNode13
            // 
            ultraTreeNode13.Key = "Key_OTIProxy_Settings";
            appearance34.Image = ((object)(resources.GetObject("appearance34.Image")));
            resources.ApplyResources(appearance34.FontData, "appearance34.FontData");
            resources.ApplyResources(appearance34, "appearance34");
            appearance34.ForceApplyResources = "FontData|";
            overrideNodeAppearance16.NodeAppearance = appearance34;
            overrideNodeAppearance16.ItemHeight = 24;
            ultraTreeNode13.Override = overrideNodeAppearance16;
            ultraTreeNode13.Tag = 1;
            resources.ApplyResources(ultraTreeNode13, "ultraTreeNode13");
            ultraTreeNode13.ForceApplyResources = "";
            // 
            // ultraTreeNode12
            // 
            ultraTreeNode12.Key = "Key_OTIProxy_Summary";
            appearance35.Image = ((object)(resources.GetObject("appearance35.Image")));
            resources.ApplyResources(appearance35.FontData, "appearance35.FontData");
            resources.ApplyResources(appearance35, "appearance35");
            appearance35.ForceApplyResources = "FontData|";
            overrideNodeAppearance17.NodeAppearance = appearance35;
            overrideNodeAppearance17.ItemHeight = 24;
            ultraTreeNode12.Override = overrideNodeAppearance17;
            ultraTreeNode12.Tag = 1;
            resources.ApplyResources(ultraTreeNode12, "ultraTreeNode12");
            ultraTreeNode12.ForceApplyResources = "";
            ultraTreeNode10.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode11,
            ultraTreeNode13,
            ultraTreeNode12});
            appearance36.Image = ((object)(resources.GetObject("appearance36.Image")));
            resources.ApplyResources(appearance36.FontData, "appearance36.FontData");
            resources.ApplyResources(appearance36, "appearance36");
            appearance36.ForceApplyResources = "FontData|";
            overrideNodeAppearance18.NodeAppearance = appearance36;
            ultraTreeNode10.Override = overrideNodeAppearance18;
            ultraTreeNode10.Tag = 2;
            resources.ApplyResources(ultraTreeNode10, "ultraTreeNode10");
            ultraTreeNode10.ForceApplyResources = "";
            // 
            // ultraTreeGatewayManagement
            // 
            this.ultraTreeGatewayManagement.Nodes.AddRange(new Infragistics.Win.UltraWinTree.UltraTreeNode[] {
            ultraTreeNode1,
            ultraTreeNode6,
            ultraTreeNode10});
            override8.CellClickAction = Infragistics.Win.UltraWinTree.CellClickAction.SelectNodeOnly;
            override8.SelectionType = Infragistics.Win.UltraWinTree.SelectType.Single;
            this.ultraTreeGatewayManagement.Override = override8;
            // 
            // NavigationTreeViewControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ultraTreeGatewayManagement);
            this.Name = "NavigationTreeViewControl";
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeGatewayManagement)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Infragistics.Win.UltraWinTree.UltraTree ultraTreeGatewayManagement;
    }
}
