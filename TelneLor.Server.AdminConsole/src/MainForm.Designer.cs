namespace TelneLor.Server.AdminConsole
{
   partial class MainForm
   {
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab1 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab2 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab3 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab4 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab5 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab6 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab7 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab8 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab9 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab10 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab11 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab12 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab13 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinTabControl.UltraTab ultraTab14 = new Infragistics.Win.UltraWinTabControl.UltraTab();
         Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
         Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
         Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel3 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
         Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel4 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
         Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel5 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
         Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel6 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
         Infragistics.Win.UltraWinToolbars.RibbonTab UltraToolbarTabKeyActions = new Infragistics.Win.UltraWinToolbars.RibbonTab(ToolbarTabKeyActions);
         Infragistics.Win.UltraWinToolbars.RibbonGroup UltraToolbarGroupKeyUsers = new Infragistics.Win.UltraWinToolbars.RibbonGroup("Key_Users");
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersEditRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersEdit);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersAddRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersAdd);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersDeleteRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersDelete);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersChangePasswordRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersChangePassword);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersEnableRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersEnable);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersDisableRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersDisable);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersImportADRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersImportAD);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersADSyncManagerRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersADSyncManager);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersImportRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersImport);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersExportRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersExport);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersChangeLicenseRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersChangeLicense);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUsersChangePermissionsRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersChangePermissions);
         Infragistics.Win.UltraWinToolbars.RibbonGroup UltraToolbarGroupKeySessions = new Infragistics.Win.UltraWinToolbars.RibbonGroup("Key_Sessions");
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeySessionsDetailsRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeySessionsDetails);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeySessionsTerminateRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeySessionsTerminate);
         Infragistics.Win.UltraWinToolbars.RibbonGroup UltraToolbarGroupKeySettings = new Infragistics.Win.UltraWinToolbars.RibbonGroup("Key_Settings");
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeySettingsEditRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeySettingsEdit);
         Infragistics.Win.UltraWinToolbars.RibbonGroup UltraToolbarGroupKeyGlobalHosts = new Infragistics.Win.UltraWinToolbars.RibbonGroup("Key_Global Hosts");
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsEditRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsEdit);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsAddRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsAdd);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsAddFolderRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsAddFolder);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsDeleteRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsDelete);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsCutRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemCut);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsCopyRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemCopy);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsPasteRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemPaste);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsImportRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsImport);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsImportFromADRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsImportFromAD);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsExportRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsExport);
         Infragistics.Win.UltraWinToolbars.RibbonGroup UltraToolbarGroupKeyUnattended = new Infragistics.Win.UltraWinToolbars.RibbonGroup(ToolbarGroupKeyUnattended);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUnattendedApproveRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUnattendedApprove);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUnattendedBlockRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUnattendedBlock);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyUnattendedDeleteRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUnattendedDelete);
         Infragistics.Win.UltraWinToolbars.RibbonGroup UltraToolbarGroupKeyGeneral = new Infragistics.Win.UltraWinToolbars.RibbonGroup("Key_General");
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGeneralRefreshRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralRefresh);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGeneralLicenseRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralLicense);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGeneralHelpRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralHelp);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGeneralAboutRibbon = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralAbout);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersAddMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersAdd);
         Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersDeleteMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersDelete);
         Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersEditMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersEdit);
         Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersChangePasswordMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersChangePassword);
         Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersEnableMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersEnable);
         Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeySessionsTerminateMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeySessionsTerminate);
         Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeySessionsDetailsMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeySessionsDetails);
         Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGeneralRefreshMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralRefresh);
         Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGeneralAboutMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralAbout);
         Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeySettingsEditMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeySettingsEdit);
         Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersDisableMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersDisable);
         Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGeneralLicenseMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralLicense);
         Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersImportMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersImport);
         Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersExportMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersExport);
         Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersImportADMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersImportAD);
         Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersChangeLicenseMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersChangeLicense);
         Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersChangePermissionsMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersChangePermissions);
         Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsEditMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsEdit);
         Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsAddMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsAdd);
         Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsAddFolderMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsAddFolder);
         Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsDeleteMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsDelete);
         Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsImportMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsImport);
         Infragistics.Win.Appearance appearance37 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsImportFromADMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsImportFromAD);
         Infragistics.Win.Appearance appearance38 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsExportMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsExport);
         Infragistics.Win.Appearance appearance39 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.PopupMenuTool UltraToolbarPopupMenuGlobalHostsMenuTool = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("globalHostsMenuTool");
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsEdit = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsEdit);
         Infragistics.Win.UltraWinToolbars.PopupMenuTool UltraToolbarToolKeyGlobalHostsAddPopupMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool(KeyToolbarPopupMenuAdd);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsCutPopupMenu = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemCut);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsCopyPopupMenu = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemCopy);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsPastePopupMenu = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemPaste);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsDelete = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsDelete);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsRenameFolderPopupMenu = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsRenameFolder);
         Infragistics.Win.UltraWinToolbars.PopupMenuTool UltraToolbarToolKeyGlobalHostsImportPopupMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool(KeyToolbarPopupMenuImport);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarToolKeyGlobalHostsExport = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsExport);
         Infragistics.Win.UltraWinToolbars.PopupMenuTool UltraToolbarToolKeyGlobalHostsSortingPopupMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool(KeyToolbarPopupMenuSorting);
         Infragistics.Win.UltraWinToolbars.PopupMenuTool UltraToolbarPopupMenuAdd = new Infragistics.Win.UltraWinToolbars.PopupMenuTool(KeyToolbarPopupMenuAdd);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsAdd = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsAdd);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsAddFolder = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsAddFolder);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyToolbarPopupMenuItemCopy = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemCopy);
         Infragistics.Win.Appearance appearance40 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyToolbarPopupMenuItemCut = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemCut);
         Infragistics.Win.Appearance appearance41 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyToolbarPopupMenuItemPaste = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemPaste);
         Infragistics.Win.Appearance appearance42 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.PopupMenuTool UltraToolbarPopupMenuImportPopupMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool(KeyToolbarPopupMenuImport);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsImport = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsImport);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsImportFromAD = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsImportFromAD);
         Infragistics.Win.UltraWinToolbars.PopupMenuTool UltraToolbarPopupMenuSortingPopupMenu = new Infragistics.Win.UltraWinToolbars.PopupMenuTool(KeyToolbarPopupMenuSorting);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyToolbarPopupMenuItemUseIPSorting = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemUseIPSorting);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyToolbarPopupMenuItemSortFolderFirst = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemSortFolderFirst);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGlobalHostsRenameFolder = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGlobalHostsRenameFolder);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyToolbarPopupMenuItemUseIPSortingPopupMenu = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemUseIPSorting);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyToolbarPopupMenuItemSortFolderFirstPopupMenu = new Infragistics.Win.UltraWinToolbars.ButtonTool(KeyToolbarPopupMenuItemSortFolderFirst);
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyGeneralHelpMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyGeneralHelp);
         Infragistics.Win.Appearance appearance43 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUsersADSyncManagerMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUsersADSyncManager);
         Infragistics.Win.Appearance appearance44 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUnattendedApproveMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUnattendedApprove);
         Infragistics.Win.Appearance appearance55 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUnattendedBlockMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUnattendedBlock);
         Infragistics.Win.Appearance appearance56 = new Infragistics.Win.Appearance();
         Infragistics.Win.UltraWinToolbars.ButtonTool UltraToolbarButtonKeyUnattendedDeleteMenuLarge = new Infragistics.Win.UltraWinToolbars.ButtonTool(ToolbarToolKeyUnattendedDelete);
         Infragistics.Win.Appearance appearance57 = new Infragistics.Win.Appearance();
         this.ultraTabPageControlSummary = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControlUsers = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControlSessions = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControlSettings = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl3 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl7 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl5 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl4 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl6 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl8 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.panel2 = new System.Windows.Forms.Panel();
         this.ultraTabPageControl9 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.ultraTabPageControl10 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
         this.globalHostListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.editHostToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
         this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.emptyToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
         this.addFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
         this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
         this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
         this.renameFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
         this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.emptyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.importFromADToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
         this.sortingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.emptyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
         this.folderListedFirstToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this._MainApp_Toolbars_Dock_Area_1_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
         this._MainApp_Toolbars_Dock_Area_1_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
         this._MainApp_Toolbars_Dock_Area_1_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
         this._MainApp_Toolbars_Dock_Area_1_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
         this.splitContainerMain = new System.Windows.Forms.SplitContainer();
         this.ultraTabControlGatewayManagement = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
         this.ultraTabSharedControlsPage1 = new Infragistics.Win.UltraWinTabControl.UltraTabSharedControlsPage();
         this.ultraPanelMain = new Infragistics.Win.Misc.UltraPanel();
         this.splitContainer1 = new System.Windows.Forms.SplitContainer();
         this.pictureBox7 = new System.Windows.Forms.PictureBox();
         this.label1 = new System.Windows.Forms.Label();
         this.ultraTile1 = new Infragistics.Win.Misc.UltraTile();
         this.splitContainer9 = new System.Windows.Forms.SplitContainer();
         this.pictureBox9 = new System.Windows.Forms.PictureBox();
         this.label2 = new System.Windows.Forms.Label();
         this.ultraTile3 = new Infragistics.Win.Misc.UltraTile();
         this.splitContainer11 = new System.Windows.Forms.SplitContainer();
         this.pictureBox11 = new System.Windows.Forms.PictureBox();
         this.label4 = new System.Windows.Forms.Label();
         this.ultraTile5 = new Infragistics.Win.Misc.UltraTile();
         this.splitContainer12 = new System.Windows.Forms.SplitContainer();
         this.pictureBox12 = new System.Windows.Forms.PictureBox();
         this.label3 = new System.Windows.Forms.Label();
         this.ultraTile6 = new Infragistics.Win.Misc.UltraTile();
         this.adBannersTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.bannersTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.panel1 = new System.Windows.Forms.Panel();
         this.ultraStatusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
         this.autoApproveBannerTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.navigationTreeViewControl = new NavigationTreeViewControl();
         this.gatewaySummaryPageControl = new TelneLor.Server.AdminConsole.RoleMobileGateway.GatewaySummaryPageControl();
         this.gatewayUsersControl = new TelneLor.Server.AdminConsole.RoleMobileGateway.GatewayUsersControl();
         this.gatewaySessionsControl = new TelneLor.Server.AdminConsole.RoleMobileGateway.GatewaySessionsControl();
         this.gatewaySettingsControl = new TelneLor.Server.AdminConsole.RoleMobileGateway.GatewaySettingsControl();
         this.centralServerSummaryControl = new TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerSummaryControl();
         this.centralServerUsersControl = new TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerUsersControl();
         this.centralServerSessionsControl = new TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerSessionsControl();
         this.otiProxySessionsControl = new TelneLor.Server.AdminConsole.RoleOtiProxy.OtiProxySessionsControl();
         this.otiProxySummaryControl = new TelneLor.Server.AdminConsole.RoleOtiProxy.OtiProxySummaryControl();
         this.otiProxySettingsControl = new TelneLor.Server.AdminConsole.RoleOtiProxy.OtiProxySettingsControl();
         this.centralServerSettingsControl = new TelneLor.Server.AdminConsole.RoleCentralServer.CentralServerSettingsControl();
         this.globalHostListControl = new TelneLor.Server.AdminConsole.RoleCentralServer.GlobalHostListControl();
         this.unattendedEndpointsUserControl = new TelneLor.Server.AdminConsole.RoleCentralServer.UnattendedEndpointsUserControl();
         this.ultraMainToolbarsManager = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
         this.ultraTabPageControlSummary.SuspendLayout();
         this.ultraTabPageControlUsers.SuspendLayout();
         this.ultraTabPageControlSessions.SuspendLayout();
         this.ultraTabPageControlSettings.SuspendLayout();
         this.ultraTabPageControl1.SuspendLayout();
         this.ultraTabPageControl2.SuspendLayout();
         this.ultraTabPageControl3.SuspendLayout();
         this.ultraTabPageControl7.SuspendLayout();
         this.ultraTabPageControl5.SuspendLayout();
         this.ultraTabPageControl4.SuspendLayout();
         this.ultraTabPageControl6.SuspendLayout();
         this.ultraTabPageControl8.SuspendLayout();
         this.ultraTabPageControl9.SuspendLayout();
         this.ultraTabPageControl10.SuspendLayout();
         this.globalHostListContextMenuStrip.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
         this.splitContainerMain.Panel1.SuspendLayout();
         this.splitContainerMain.Panel2.SuspendLayout();
         this.splitContainerMain.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.ultraTabControlGatewayManagement)).BeginInit();
         this.ultraTabControlGatewayManagement.SuspendLayout();
         this.ultraPanelMain.ClientArea.SuspendLayout();
         this.ultraPanelMain.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
         this.splitContainer1.Panel1.SuspendLayout();
         this.splitContainer1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
         this.ultraTile1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer9)).BeginInit();
         this.splitContainer9.Panel1.SuspendLayout();
         this.splitContainer9.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).BeginInit();
         this.ultraTile3.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer11)).BeginInit();
         this.splitContainer11.Panel1.SuspendLayout();
         this.splitContainer11.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox11)).BeginInit();
         this.ultraTile5.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer12)).BeginInit();
         this.splitContainer12.Panel1.SuspendLayout();
         this.splitContainer12.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox12)).BeginInit();
         this.ultraTile6.SuspendLayout();
         this.panel1.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.ultraStatusBar)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.ultraMainToolbarsManager)).BeginInit();
         this.SuspendLayout();
         // 
         // ultraTabPageControlSummary
         // 
         this.ultraTabPageControlSummary.Controls.Add(this.gatewaySummaryPageControl);
         resources.ApplyResources(this.ultraTabPageControlSummary, "ultraTabPageControlSummary");
         this.ultraTabPageControlSummary.Name = "ultraTabPageControlSummary";
         // 
         // ultraTabPageControlUsers
         // 
         this.ultraTabPageControlUsers.Controls.Add(this.gatewayUsersControl);
         resources.ApplyResources(this.ultraTabPageControlUsers, "ultraTabPageControlUsers");
         this.ultraTabPageControlUsers.Name = "ultraTabPageControlUsers";
         // 
         // ultraTabPageControlSessions
         // 
         this.ultraTabPageControlSessions.Controls.Add(this.gatewaySessionsControl);
         resources.ApplyResources(this.ultraTabPageControlSessions, "ultraTabPageControlSessions");
         this.ultraTabPageControlSessions.Name = "ultraTabPageControlSessions";
         // 
         // ultraTabPageControlSettings
         // 
         this.ultraTabPageControlSettings.Controls.Add(this.gatewaySettingsControl);
         resources.ApplyResources(this.ultraTabPageControlSettings, "ultraTabPageControlSettings");
         this.ultraTabPageControlSettings.Name = "ultraTabPageControlSettings";
         // 
         // ultraTabPageControl1
         // 
         this.ultraTabPageControl1.Controls.Add(this.centralServerSummaryControl);
         resources.ApplyResources(this.ultraTabPageControl1, "ultraTabPageControl1");
         this.ultraTabPageControl1.Name = "ultraTabPageControl1";
         // 
         // ultraTabPageControl2
         // 
         this.ultraTabPageControl2.Controls.Add(this.centralServerUsersControl);
         resources.ApplyResources(this.ultraTabPageControl2, "ultraTabPageControl2");
         this.ultraTabPageControl2.Name = "ultraTabPageControl2";
         // 
         // ultraTabPageControl3
         // 
         this.ultraTabPageControl3.Controls.Add(this.centralServerSessionsControl);
         resources.ApplyResources(this.ultraTabPageControl3, "ultraTabPageControl3");
         this.ultraTabPageControl3.Name = "ultraTabPageControl3";
         // 
         // ultraTabPageControl7
         // 
         this.ultraTabPageControl7.Controls.Add(this.centralServerSettingsControl);
         resources.ApplyResources(this.ultraTabPageControl7, "ultraTabPageControl7");
         this.ultraTabPageControl7.Name = "ultraTabPageControl7";
         // 
         // ultraTabPageControl5
         // 
         this.ultraTabPageControl5.Controls.Add(this.otiProxySummaryControl);
         resources.ApplyResources(this.ultraTabPageControl5, "ultraTabPageControl5");
         this.ultraTabPageControl5.Name = "ultraTabPageControl5";
         // 
         // ultraTabPageControl4
         // 
         this.ultraTabPageControl4.Controls.Add(this.otiProxySessionsControl);
         resources.ApplyResources(this.ultraTabPageControl4, "ultraTabPageControl4");
         this.ultraTabPageControl4.Name = "ultraTabPageControl4";
         // 
         // ultraTabPageControl6
         // 
         this.ultraTabPageControl6.Controls.Add(this.otiProxySettingsControl);
         resources.ApplyResources(this.ultraTabPageControl6, "ultraTabPageControl6");
         this.ultraTabPageControl6.Name = "ultraTabPageControl6";
         // 
         // ultraTabPageControl8
         // 
         this.ultraTabPageControl8.Controls.Add(this.panel2);
         resources.ApplyResources(this.ultraTabPageControl8, "ultraTabPageControl8");
         this.ultraTabPageControl8.Name = "ultraTabPageControl8";
         // 
         // panel2
         // 
         resources.ApplyResources(this.panel2, "panel2");
         this.panel2.Name = "panel2";
         // 
         // ultraTabPageControl9
         // 
         this.ultraTabPageControl9.Controls.Add(this.globalHostListControl);
         resources.ApplyResources(this.ultraTabPageControl9, "ultraTabPageControl9");
         this.ultraTabPageControl9.Name = "ultraTabPageControl9";
         // 
         // ultraTabPageControl10
         // 
         this.ultraTabPageControl10.Controls.Add(this.unattendedEndpointsUserControl);
         resources.ApplyResources(this.ultraTabPageControl10, "ultraTabPageControl10");
         this.ultraTabPageControl10.Name = "ultraTabPageControl10";
         // 
         // globalHostListContextMenuStrip
         // 
         this.globalHostListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editHostToolStripMenuItem,
            this.toolStripMenuItem1,
            this.addToolStripMenuItem,
            this.toolStripSeparator1,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripMenuItem2,
            this.deleteToolStripMenuItem,
            this.toolStripMenuItem3,
            this.renameFolderToolStripMenuItem,
            this.toolStripMenuItem4,
            this.importToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripMenuItem5,
            this.sortingToolStripMenuItem});
         this.globalHostListContextMenuStrip.Name = "globalHostListContextMenuStrip";
         resources.ApplyResources(this.globalHostListContextMenuStrip, "globalHostListContextMenuStrip");
         // 
         // editHostToolStripMenuItem
         // 
         this.editHostToolStripMenuItem.Name = "editHostToolStripMenuItem";
         resources.ApplyResources(this.editHostToolStripMenuItem, "editHostToolStripMenuItem");
         // 
         // toolStripMenuItem1
         // 
         this.toolStripMenuItem1.Name = "toolStripMenuItem1";
         resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
         // 
         // addToolStripMenuItem
         // 
         this.addToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emptyToolStripMenuItem2,
            this.addFolderToolStripMenuItem});
         this.addToolStripMenuItem.Name = "addToolStripMenuItem";
         resources.ApplyResources(this.addToolStripMenuItem, "addToolStripMenuItem");
         // 
         // emptyToolStripMenuItem2
         // 
         this.emptyToolStripMenuItem2.Name = "emptyToolStripMenuItem2";
         resources.ApplyResources(this.emptyToolStripMenuItem2, "emptyToolStripMenuItem2");
         // 
         // addFolderToolStripMenuItem
         // 
         this.addFolderToolStripMenuItem.Name = "addFolderToolStripMenuItem";
         resources.ApplyResources(this.addFolderToolStripMenuItem, "addFolderToolStripMenuItem");
         // 
         // toolStripSeparator1
         // 
         this.toolStripSeparator1.Name = "toolStripSeparator1";
         resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
         // 
         // cutToolStripMenuItem
         // 
         this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
         resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
         // 
         // copyToolStripMenuItem
         // 
         this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
         resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
         // 
         // pasteToolStripMenuItem
         // 
         this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
         resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
         // 
         // toolStripMenuItem2
         // 
         this.toolStripMenuItem2.Name = "toolStripMenuItem2";
         resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
         // 
         // deleteToolStripMenuItem
         // 
         this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
         resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
         // 
         // toolStripMenuItem3
         // 
         this.toolStripMenuItem3.Name = "toolStripMenuItem3";
         resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
         // 
         // renameFolderToolStripMenuItem
         // 
         this.renameFolderToolStripMenuItem.Name = "renameFolderToolStripMenuItem";
         resources.ApplyResources(this.renameFolderToolStripMenuItem, "renameFolderToolStripMenuItem");
         // 
         // toolStripMenuItem4
         // 
         this.toolStripMenuItem4.Name = "toolStripMenuItem4";
         resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
         // 
         // importToolStripMenuItem
         // 
         this.importToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emptyToolStripMenuItem,
            this.importFromADToolStripMenuItem});
         this.importToolStripMenuItem.Name = "importToolStripMenuItem";
         resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
         // 
         // emptyToolStripMenuItem
         // 
         this.emptyToolStripMenuItem.Name = "emptyToolStripMenuItem";
         resources.ApplyResources(this.emptyToolStripMenuItem, "emptyToolStripMenuItem");
         // 
         // importFromADToolStripMenuItem
         // 
         this.importFromADToolStripMenuItem.Name = "importFromADToolStripMenuItem";
         resources.ApplyResources(this.importFromADToolStripMenuItem, "importFromADToolStripMenuItem");
         // 
         // exportToolStripMenuItem
         // 
         this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
         resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
         // 
         // toolStripMenuItem5
         // 
         this.toolStripMenuItem5.Name = "toolStripMenuItem5";
         resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
         // 
         // sortingToolStripMenuItem
         // 
         this.sortingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.emptyToolStripMenuItem1,
            this.folderListedFirstToolStripMenuItem});
         this.sortingToolStripMenuItem.Name = "sortingToolStripMenuItem";
         resources.ApplyResources(this.sortingToolStripMenuItem, "sortingToolStripMenuItem");
         // 
         // emptyToolStripMenuItem1
         // 
         this.emptyToolStripMenuItem1.Name = "emptyToolStripMenuItem1";
         resources.ApplyResources(this.emptyToolStripMenuItem1, "emptyToolStripMenuItem1");
         // 
         // folderListedFirstToolStripMenuItem
         // 
         this.folderListedFirstToolStripMenuItem.Name = "folderListedFirstToolStripMenuItem";
         resources.ApplyResources(this.folderListedFirstToolStripMenuItem, "folderListedFirstToolStripMenuItem");
         // 
         // _MainApp_Toolbars_Dock_Area_1_Top
         // 
         _MainApp_Toolbars_Dock_Area_1_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
         this._MainApp_Toolbars_Dock_Area_1_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
         this._MainApp_Toolbars_Dock_Area_1_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
         this._MainApp_Toolbars_Dock_Area_1_Top.ForeColor = System.Drawing.SystemColors.ControlText;
         resources.ApplyResources(this._MainApp_Toolbars_Dock_Area_1_Top, "_MainApp_Toolbars_Dock_Area_1_Top");
         this._MainApp_Toolbars_Dock_Area_1_Top.Name = "_MainApp_Toolbars_Dock_Area_1_Top";
         this._MainApp_Toolbars_Dock_Area_1_Top.ToolbarsManager = this.ultraMainToolbarsManager;
         // 
         // _MainApp_Toolbars_Dock_Area_1_Bottom
         // 
         _MainApp_Toolbars_Dock_Area_1_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
         this._MainApp_Toolbars_Dock_Area_1_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
         this._MainApp_Toolbars_Dock_Area_1_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
         this._MainApp_Toolbars_Dock_Area_1_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
         this._MainApp_Toolbars_Dock_Area_1_Bottom.InitialResizeAreaExtent = 4;
         resources.ApplyResources(this._MainApp_Toolbars_Dock_Area_1_Bottom, "_MainApp_Toolbars_Dock_Area_1_Bottom");
         this._MainApp_Toolbars_Dock_Area_1_Bottom.Name = "_MainApp_Toolbars_Dock_Area_1_Bottom";
         this._MainApp_Toolbars_Dock_Area_1_Bottom.ToolbarsManager = this.ultraMainToolbarsManager;
         // 
         // _MainApp_Toolbars_Dock_Area_1_Left
         // 
         _MainApp_Toolbars_Dock_Area_1_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
         this._MainApp_Toolbars_Dock_Area_1_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
         this._MainApp_Toolbars_Dock_Area_1_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
         this._MainApp_Toolbars_Dock_Area_1_Left.ForeColor = System.Drawing.SystemColors.ControlText;
         this._MainApp_Toolbars_Dock_Area_1_Left.InitialResizeAreaExtent = 4;
         resources.ApplyResources(this._MainApp_Toolbars_Dock_Area_1_Left, "_MainApp_Toolbars_Dock_Area_1_Left");
         this._MainApp_Toolbars_Dock_Area_1_Left.Name = "_MainApp_Toolbars_Dock_Area_1_Left";
         this._MainApp_Toolbars_Dock_Area_1_Left.ToolbarsManager = this.ultraMainToolbarsManager;
         // 
         // _MainApp_Toolbars_Dock_Area_1_Right
         // 
         _MainApp_Toolbars_Dock_Area_1_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
         this._MainApp_Toolbars_Dock_Area_1_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
         this._MainApp_Toolbars_Dock_Area_1_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
         this._MainApp_Toolbars_Dock_Area_1_Right.ForeColor = System.Drawing.SystemColors.ControlText;
         this._MainApp_Toolbars_Dock_Area_1_Right.InitialResizeAreaExtent = 4;
         resources.ApplyResources(this._MainApp_Toolbars_Dock_Area_1_Right, "_MainApp_Toolbars_Dock_Area_1_Right");
         this._MainApp_Toolbars_Dock_Area_1_Right.Name = "_MainApp_Toolbars_Dock_Area_1_Right";
         this._MainApp_Toolbars_Dock_Area_1_Right.ToolbarsManager = this.ultraMainToolbarsManager;
         // 
         // splitContainerMain
         // 
         this.splitContainerMain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(193)))), ((int)(((byte)(222)))));
         resources.ApplyResources(this.splitContainerMain, "splitContainerMain");
         this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
         this.splitContainerMain.Name = "splitContainerMain";
         // 
         // splitContainerMain.Panel1
         // 
         this.splitContainerMain.Panel1.Controls.Add(this.navigationTreeViewControl);
         // 
         // splitContainerMain.Panel2
         // 
         this.splitContainerMain.Panel2.Controls.Add(this.ultraTabControlGatewayManagement);
         this.splitContainerMain.TabStop = false;
         // 
         // ultraTabControlGatewayManagement
         // 
         this.ultraTabControlGatewayManagement.AllowTabClosing = false;
         appearance1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(228)))), ((int)(((byte)(242)))));
         appearance1.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(132)))), ((int)(((byte)(157)))), ((int)(((byte)(189)))));
         resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
         resources.ApplyResources(appearance1, "appearance1");
         appearance1.ForceApplyResources = "FontData|";
         this.ultraTabControlGatewayManagement.Appearance = appearance1;
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabSharedControlsPage1);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControlSummary);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControlUsers);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControlSessions);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControlSettings);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl1);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl2);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl3);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl4);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl5);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl6);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl7);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl8);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl9);
         this.ultraTabControlGatewayManagement.Controls.Add(this.ultraTabPageControl10);
         resources.ApplyResources(this.ultraTabControlGatewayManagement, "ultraTabControlGatewayManagement");
         this.ultraTabControlGatewayManagement.Name = "ultraTabControlGatewayManagement";
         this.ultraTabControlGatewayManagement.SharedControlsPage = this.ultraTabSharedControlsPage1;
         this.ultraTabControlGatewayManagement.Style = Infragistics.Win.UltraWinTabControl.UltraTabControlStyle.VisualStudio;
         this.ultraTabControlGatewayManagement.TabLayoutStyle = Infragistics.Win.UltraWinTabs.TabLayoutStyle.SingleRowFixedWithNavigationArrows;
         appearance2.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Summery_icon16x16_Gateway;
         resources.ApplyResources(appearance2, "appearance2");
         resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
         appearance2.ForceApplyResources = "|FontData";
         ultraTab1.Appearance = appearance2;
         ultraTab1.Key = TabKeySummary;
         ultraTab1.TabPage = this.ultraTabPageControlSummary;
         resources.ApplyResources(ultraTab1, "ultraTab1");
         ultraTab1.ForceApplyResources = "";
         appearance3.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Users_icon16x16_Gateway;
         resources.ApplyResources(appearance3, "appearance3");
         resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
         appearance3.ForceApplyResources = "|FontData";
         ultraTab2.Appearance = appearance3;
         ultraTab2.Key = "Key_Users";
         ultraTab2.TabPage = this.ultraTabPageControlUsers;
         resources.ApplyResources(ultraTab2, "ultraTab2");
         ultraTab2.ForceApplyResources = "";
         appearance4.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Sessions_icon16x16_Gateway;
         resources.ApplyResources(appearance4, "appearance4");
         resources.ApplyResources(appearance4.FontData, "appearance4.FontData");
         appearance4.ForceApplyResources = "|FontData";
         ultraTab3.Appearance = appearance4;
         ultraTab3.Key = "Key_Sessions";
         ultraTab3.TabPage = this.ultraTabPageControlSessions;
         resources.ApplyResources(ultraTab3, "ultraTab3");
         ultraTab3.ForceApplyResources = "";
         appearance5.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Settings_icon16x16_Gateway;
         resources.ApplyResources(appearance5, "appearance5");
         resources.ApplyResources(appearance5.FontData, "appearance5.FontData");
         appearance5.ForceApplyResources = "|FontData";
         ultraTab4.Appearance = appearance5;
         ultraTab4.Key = "Key_Settings";
         ultraTab4.TabPage = this.ultraTabPageControlSettings;
         resources.ApplyResources(ultraTab4, "ultraTab4");
         ultraTab4.ForceApplyResources = "";
         appearance6.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.summery_icon16x16_server;
         resources.ApplyResources(appearance6, "appearance6");
         resources.ApplyResources(appearance6.FontData, "appearance6.FontData");
         appearance6.ForceApplyResources = "|FontData";
         ultraTab5.Appearance = appearance6;
         ultraTab5.Key = TabKeyCentralServerSummary;
         ultraTab5.TabPage = this.ultraTabPageControl1;
         resources.ApplyResources(ultraTab5, "ultraTab5");
         ultraTab5.ForceApplyResources = "";
         appearance7.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Users_icon16x16_server;
         resources.ApplyResources(appearance7, "appearance7");
         resources.ApplyResources(appearance7.FontData, "appearance7.FontData");
         appearance7.ForceApplyResources = "|FontData";
         ultraTab6.Appearance = appearance7;
         ultraTab6.Key = TabKeyCentralServerUsers;
         ultraTab6.TabPage = this.ultraTabPageControl2;
         resources.ApplyResources(ultraTab6, "ultraTab6");
         ultraTab6.ForceApplyResources = "";
         appearance8.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Sessions_icon16x16_server;
         resources.ApplyResources(appearance8, "appearance8");
         resources.ApplyResources(appearance8.FontData, "appearance8.FontData");
         appearance8.ForceApplyResources = "|FontData";
         ultraTab7.Appearance = appearance8;
         ultraTab7.Key = TabKeyCentralServerSessions;
         ultraTab7.TabPage = this.ultraTabPageControl3;
         resources.ApplyResources(ultraTab7, "ultraTab7");
         ultraTab7.ForceApplyResources = "";
         appearance9.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.settings_icon16x16_server;
         resources.ApplyResources(appearance9, "appearance9");
         resources.ApplyResources(appearance9.FontData, "appearance9.FontData");
         appearance9.ForceApplyResources = "|FontData";
         ultraTab8.Appearance = appearance9;
         ultraTab8.Key = TabKeyCentralServerSettings;
         ultraTab8.TabPage = this.ultraTabPageControl7;
         resources.ApplyResources(ultraTab8, "ultraTab8");
         ultraTab8.ForceApplyResources = "";
         appearance10.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.summery_icon16x16_Proxy;
         resources.ApplyResources(appearance10, "appearance10");
         resources.ApplyResources(appearance10.FontData, "appearance10.FontData");
         appearance10.ForceApplyResources = "|FontData";
         ultraTab9.Appearance = appearance10;
         ultraTab9.Key = TabKeyOTIProxySummary;
         ultraTab9.TabPage = this.ultraTabPageControl5;
         resources.ApplyResources(ultraTab9, "ultraTab9");
         ultraTab9.ForceApplyResources = "";
         appearance11.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Sessions_icon16x16_Proxy;
         resources.ApplyResources(appearance11, "appearance11");
         resources.ApplyResources(appearance11.FontData, "appearance11.FontData");
         appearance11.ForceApplyResources = "|FontData";
         ultraTab10.Appearance = appearance11;
         ultraTab10.Key = TabKeyOTIProxySessions;
         ultraTab10.TabPage = this.ultraTabPageControl4;
         resources.ApplyResources(ultraTab10, "ultraTab10");
         ultraTab10.ForceApplyResources = "";
         appearance12.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.settings_icon16x16_Proxy;
         resources.ApplyResources(appearance12, "appearance12");
         resources.ApplyResources(appearance12.FontData, "appearance12.FontData");
         appearance12.ForceApplyResources = "|FontData";
         ultraTab11.Appearance = appearance12;
         ultraTab11.Key = TabKeyOTIProxySettings;
         ultraTab11.TabPage = this.ultraTabPageControl6;
         resources.ApplyResources(ultraTab11, "ultraTab11");
         ultraTab11.ForceApplyResources = "";
         appearance13.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.NoLicense_icon16x16;
         resources.ApplyResources(appearance13, "appearance13");
         resources.ApplyResources(appearance13.FontData, "appearance13.FontData");
         appearance13.ForceApplyResources = "|FontData";
         ultraTab12.Appearance = appearance13;
         ultraTab12.Key = TabKeyNoLicensesView;
         ultraTab12.TabPage = this.ultraTabPageControl8;
         resources.ApplyResources(ultraTab12, "ultraTab12");
         ultraTab12.ForceApplyResources = "";
         appearance14.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Global_Hosts_icon16x16;
         resources.ApplyResources(appearance14, "appearance14");
         resources.ApplyResources(appearance14.FontData, "appearance14.FontData");
         appearance14.ForceApplyResources = "|FontData";
         ultraTab13.Appearance = appearance14;
         ultraTab13.Key = "Key_Global Hosts";
         ultraTab13.TabPage = this.ultraTabPageControl9;
         resources.ApplyResources(ultraTab13, "ultraTab13");
         ultraTab13.ForceApplyResources = "";
         appearance15.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Unattended_View_icon16x16;
         resources.ApplyResources(appearance15, "appearance15");
         resources.ApplyResources(appearance15.FontData, "appearance15.FontData");
         appearance15.ForceApplyResources = "|FontData";
         ultraTab14.Appearance = appearance15;
         ultraTab14.Key = TabKeyUnattendedEndpoints;
         ultraTab14.TabPage = this.ultraTabPageControl10;
         resources.ApplyResources(ultraTab14, "ultraTab14");
         ultraTab14.ForceApplyResources = "";
         this.ultraTabControlGatewayManagement.Tabs.AddRange(new Infragistics.Win.UltraWinTabControl.UltraTab[] {
            ultraTab1,
            ultraTab2,
            ultraTab3,
            ultraTab4,
            ultraTab5,
            ultraTab6,
            ultraTab7,
            ultraTab8,
            ultraTab9,
            ultraTab10,
            ultraTab11,
            ultraTab12,
            ultraTab13,
            ultraTab14});
         this.ultraTabControlGatewayManagement.TabsPerRow = 4;
         this.ultraTabControlGatewayManagement.UseAppStyling = false;
         this.ultraTabControlGatewayManagement.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
         this.ultraTabControlGatewayManagement.UseHotTracking = Infragistics.Win.DefaultableBoolean.False;
         // 
         // ultraTabSharedControlsPage1
         // 
         resources.ApplyResources(this.ultraTabSharedControlsPage1, "ultraTabSharedControlsPage1");
         this.ultraTabSharedControlsPage1.Name = "ultraTabSharedControlsPage1";
         // 
         // ultraPanelMain
         // 
         // 
         // ultraPanelMain.ClientArea
         // 
         this.ultraPanelMain.ClientArea.Controls.Add(this.splitContainerMain);
         resources.ApplyResources(this.ultraPanelMain, "ultraPanelMain");
         this.ultraPanelMain.Name = "ultraPanelMain";
         // 
         // splitContainer1
         // 
         this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
         resources.ApplyResources(this.splitContainer1, "splitContainer1");
         this.splitContainer1.Name = "splitContainer1";
         // 
         // splitContainer1.Panel1
         // 
         this.splitContainer1.Panel1.Controls.Add(this.pictureBox7);
         // 
         // pictureBox7
         // 
         this.pictureBox7.BackgroundImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Summary_Gateway_status;
         resources.ApplyResources(this.pictureBox7, "pictureBox7");
         this.pictureBox7.Name = "pictureBox7";
         this.pictureBox7.TabStop = false;
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.ForeColor = System.Drawing.Color.DimGray;
         this.label1.Name = "label1";
         // 
         // ultraTile1
         // 
         this.ultraTile1.AllowMoving = false;
         this.ultraTile1.Control = this.splitContainer1;
         this.ultraTile1.Controls.Add(this.splitContainer1);
         this.ultraTile1.Name = "ultraTile1";
         this.ultraTile1.PositionInNormalMode = new System.Drawing.Point(0, 0);
         resources.ApplyResources(this.ultraTile1, "ultraTile1");
         // 
         // splitContainer9
         // 
         this.splitContainer9.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
         resources.ApplyResources(this.splitContainer9, "splitContainer9");
         this.splitContainer9.Name = "splitContainer9";
         // 
         // splitContainer9.Panel1
         // 
         this.splitContainer9.Panel1.Controls.Add(this.pictureBox9);
         // 
         // pictureBox9
         // 
         this.pictureBox9.BackgroundImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Summary_Active_Sessions_Count;
         resources.ApplyResources(this.pictureBox9, "pictureBox9");
         this.pictureBox9.Name = "pictureBox9";
         this.pictureBox9.TabStop = false;
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.ForeColor = System.Drawing.Color.DimGray;
         this.label2.Name = "label2";
         // 
         // ultraTile3
         // 
         this.ultraTile3.AllowMoving = false;
         this.ultraTile3.Control = this.splitContainer9;
         this.ultraTile3.Controls.Add(this.splitContainer9);
         this.ultraTile3.Name = "ultraTile3";
         this.ultraTile3.PositionInNormalMode = new System.Drawing.Point(1, 0);
         resources.ApplyResources(this.ultraTile3, "ultraTile3");
         // 
         // splitContainer11
         // 
         this.splitContainer11.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
         resources.ApplyResources(this.splitContainer11, "splitContainer11");
         this.splitContainer11.Name = "splitContainer11";
         // 
         // splitContainer11.Panel1
         // 
         this.splitContainer11.Panel1.Controls.Add(this.pictureBox11);
         // 
         // pictureBox11
         // 
         this.pictureBox11.BackgroundImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Summary_Active_Sessions_Count;
         resources.ApplyResources(this.pictureBox11, "pictureBox11");
         this.pictureBox11.Name = "pictureBox11";
         this.pictureBox11.TabStop = false;
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.ForeColor = System.Drawing.Color.DimGray;
         this.label4.Name = "label4";
         // 
         // ultraTile5
         // 
         this.ultraTile5.AllowMoving = false;
         this.ultraTile5.Control = this.splitContainer11;
         this.ultraTile5.Controls.Add(this.splitContainer11);
         this.ultraTile5.Name = "ultraTile5";
         this.ultraTile5.PositionInNormalMode = new System.Drawing.Point(1, 0);
         resources.ApplyResources(this.ultraTile5, "ultraTile5");
         // 
         // splitContainer12
         // 
         this.splitContainer12.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
         resources.ApplyResources(this.splitContainer12, "splitContainer12");
         this.splitContainer12.Name = "splitContainer12";
         // 
         // splitContainer12.Panel1
         // 
         this.splitContainer12.Panel1.Controls.Add(this.pictureBox12);
         // 
         // pictureBox12
         // 
         this.pictureBox12.BackgroundImage = global::TelneLor.Server.AdminConsole.Properties.Resources.Summary_Gateway_status;
         resources.ApplyResources(this.pictureBox12, "pictureBox12");
         this.pictureBox12.Name = "pictureBox12";
         this.pictureBox12.TabStop = false;
         // 
         // label3
         // 
         resources.ApplyResources(this.label3, "label3");
         this.label3.ForeColor = System.Drawing.Color.DimGray;
         this.label3.Name = "label3";
         // 
         // ultraTile6
         // 
         this.ultraTile6.AllowMoving = false;
         this.ultraTile6.Control = this.splitContainer12;
         this.ultraTile6.Controls.Add(this.splitContainer12);
         this.ultraTile6.Name = "ultraTile6";
         this.ultraTile6.PositionInNormalMode = new System.Drawing.Point(0, 0);
         resources.ApplyResources(this.ultraTile6, "ultraTile6");
         // 
         // adBannersTableLayoutPanel
         // 
         resources.ApplyResources(this.adBannersTableLayoutPanel, "adBannersTableLayoutPanel");
         this.adBannersTableLayoutPanel.Name = "adBannersTableLayoutPanel";
         // 
         // bannersTableLayoutPanel
         // 
         resources.ApplyResources(this.bannersTableLayoutPanel, "bannersTableLayoutPanel");
         this.bannersTableLayoutPanel.Name = "bannersTableLayoutPanel";
         // 
         // panel1
         // 
         this.panel1.Controls.Add(this.ultraStatusBar);
         resources.ApplyResources(this.panel1, "panel1");
         this.panel1.Name = "panel1";
         // 
         // ultraStatusBar
         // 
         resources.ApplyResources(this.ultraStatusBar, "ultraStatusBar");
         this.ultraStatusBar.Name = "ultraStatusBar";
         resources.ApplyResources(ultraStatusPanel1, "ultraStatusPanel1");
         ultraStatusPanel1.Width = 130;
         ultraStatusPanel2.Key = StatusBarKey_Server;
         ultraStatusPanel2.Width = 150;
         resources.ApplyResources(ultraStatusPanel3, "ultraStatusPanel3");
         ultraStatusPanel4.Key = StatusBarKey_User;
         ultraStatusPanel4.Width = 150;
         resources.ApplyResources(ultraStatusPanel5, "ultraStatusPanel5");
         ultraStatusPanel6.Key = StatusBarKey_Permission;
         ultraStatusPanel6.Width = 150;
         this.ultraStatusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2,
            ultraStatusPanel3,
            ultraStatusPanel4,
            ultraStatusPanel5,
            ultraStatusPanel6});
         this.ultraStatusBar.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
         // 
         // autoApproveBannerTableLayoutPanel
         // 
         resources.ApplyResources(this.autoApproveBannerTableLayoutPanel, "autoApproveBannerTableLayoutPanel");
         this.autoApproveBannerTableLayoutPanel.Name = "autoApproveBannerTableLayoutPanel";
         // 
         // navigationTreeViewControl
         // 
         resources.ApplyResources(this.navigationTreeViewControl, "navigationTreeViewControl");
         this.navigationTreeViewControl.Name = "navigationTreeViewControl";
         // 
         // gatewaySummaryPageControl
         // 
         resources.ApplyResources(this.gatewaySummaryPageControl, "gatewaySummaryPageControl");
         this.gatewaySummaryPageControl.Name = "gatewaySummaryPageControl";
         // 
         // gatewayUsersControl
         // 
         resources.ApplyResources(this.gatewayUsersControl, "gatewayUsersControl");
         this.gatewayUsersControl.Name = "gatewayUsersControl";
         // 
         // gatewaySessionsControl
         // 
         resources.ApplyResources(this.gatewaySessionsControl, "gatewaySessionsControl");
         this.gatewaySessionsControl.Name = "gatewaySessionsControl";
         // 
         // gatewaySettingsControl
         // 
         resources.ApplyResources(this.gatewaySettingsControl, "gatewaySettingsControl");
         this.gatewaySettingsControl.Name = "gatewaySettingsControl";
         // 
         // centralServerSummaryControl
         // 
         resources.ApplyResources(this.centralServerSummaryControl, "centralServerSummaryControl");
         this.centralServerSummaryControl.Name = "centralServerSummaryControl";
         // 
         // centralServerUsersControl
         // 
         resources.ApplyResources(this.centralServerUsersControl, "centralServerUsersControl");
         this.centralServerUsersControl.Name = "centralServerUsersControl";
         // 
         // centralServerSessionsControl
         // 
         resources.ApplyResources(this.centralServerSessionsControl, "centralServerSessionsControl");
         this.centralServerSessionsControl.Name = "centralServerSessionsControl";
         // 
         // otiProxySessionsControl
         // 
         resources.ApplyResources(this.otiProxySessionsControl, "otiProxySessionsControl");
         this.otiProxySessionsControl.Name = "otiProxySessionsControl";
         // 
         // otiProxySummaryControl
         // 
         resources.ApplyResources(this.otiProxySummaryControl, "otiProxySummaryControl");
         this.otiProxySummaryControl.Name = "otiProxySummaryControl";
         // 
         // otiProxySettingsControl
         // 
         resources.ApplyResources(this.otiProxySettingsControl, "otiProxySettingsControl");
         this.otiProxySettingsControl.Name = "otiProxySettingsControl";
         // 
         // centralServerSettingsControl
         // 
         resources.ApplyResources(this.centralServerSettingsControl, "centralServerSettingsControl");
         this.centralServerSettingsControl.Name = "centralServerSettingsControl";
         // 
         // globalHostListControl
         // 
         resources.ApplyResources(this.globalHostListControl, "globalHostListControl");
         this.globalHostListControl.GlobalHostsTabState = TelneLor.Server.AdminConsole.RoleCentralServer.GlobalHostsTabState.Unselected;
         this.globalHostListControl.Name = "globalHostListControl";
         this.globalHostListControl.SplitContainerSplitterDistance = 817;
         // 
         // unattendedEndpointsUserControl
         // 
         resources.ApplyResources(this.unattendedEndpointsUserControl, "unattendedEndpointsUserControl");
         this.unattendedEndpointsUserControl.Name = "unattendedEndpointsUserControl";
         // 
         // ultraMainToolbarsManager
         // 
         this.ultraMainToolbarsManager.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.True;
         this.ultraMainToolbarsManager.DesignerFlags = 1;
         this.ultraMainToolbarsManager.DockWithinContainer = this;
         this.ultraMainToolbarsManager.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
         this.ultraMainToolbarsManager.LockToolbars = true;
         this.ultraMainToolbarsManager.MenuSettings.ShowToolTips = Infragistics.Win.DefaultableBoolean.False;
         this.ultraMainToolbarsManager.MiniToolbar.AutoShow = Infragistics.Win.UltraWinToolbars.MiniToolbarAutoShow.Never;
         this.ultraMainToolbarsManager.Office2007UICompatibility = false;
         this.ultraMainToolbarsManager.Ribbon.FileMenuButtonCaptionVisible = false;
         this.ultraMainToolbarsManager.Ribbon.FileMenuStyle = Infragistics.Win.UltraWinToolbars.FileMenuStyle.None;
         resources.ApplyResources(UltraToolbarTabKeyActions, "ribbonTab1");
         resources.ApplyResources(UltraToolbarGroupKeyUsers, "ribbonGroup1");
         UltraToolbarToolKeyUsersEditRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersAddRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersDeleteRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersChangePasswordRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersEnableRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersDisableRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersImportADRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersADSyncManagerRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersImportRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersExportRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersChangeLicenseRibbon.InstanceProps.MinimumSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUsersChangePermissionsRibbon.InstanceProps.MinimumSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarGroupKeyUsers.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarToolKeyUsersEditRibbon,
            UltraToolbarToolKeyUsersAddRibbon,
            UltraToolbarToolKeyUsersDeleteRibbon,
            UltraToolbarToolKeyUsersChangePasswordRibbon,
            UltraToolbarToolKeyUsersEnableRibbon,
            UltraToolbarToolKeyUsersDisableRibbon,
            UltraToolbarToolKeyUsersImportADRibbon,
            UltraToolbarToolKeyUsersADSyncManagerRibbon,
            UltraToolbarToolKeyUsersImportRibbon,
            UltraToolbarToolKeyUsersExportRibbon,
            UltraToolbarToolKeyUsersChangeLicenseRibbon,
            UltraToolbarToolKeyUsersChangePermissionsRibbon});
         resources.ApplyResources(UltraToolbarGroupKeySessions, "ribbonGroup2");
         UltraToolbarToolKeySessionsDetailsRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeySessionsTerminateRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarGroupKeySessions.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarToolKeySessionsDetailsRibbon,
            UltraToolbarToolKeySessionsTerminateRibbon});
         resources.ApplyResources(UltraToolbarGroupKeySettings, "ribbonGroup3");
         UltraToolbarToolKeySettingsEditRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarGroupKeySettings.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarToolKeySettingsEditRibbon});
         resources.ApplyResources(UltraToolbarGroupKeyGlobalHosts, "ribbonGroup4");
         UltraToolbarToolKeyGlobalHostsEditRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsAddRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsAddFolderRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsDeleteRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsCutRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsCopyRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsPasteRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsImportRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsImportFromADRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGlobalHostsExportRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarGroupKeyGlobalHosts.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarToolKeyGlobalHostsEditRibbon,
            UltraToolbarToolKeyGlobalHostsAddRibbon,
            UltraToolbarToolKeyGlobalHostsAddFolderRibbon,
            UltraToolbarToolKeyGlobalHostsDeleteRibbon,
            UltraToolbarToolKeyGlobalHostsCutRibbon,
            UltraToolbarToolKeyGlobalHostsCopyRibbon,
            UltraToolbarToolKeyGlobalHostsPasteRibbon,
            UltraToolbarToolKeyGlobalHostsImportRibbon,
            UltraToolbarToolKeyGlobalHostsImportFromADRibbon,
            UltraToolbarToolKeyGlobalHostsExportRibbon});
         resources.ApplyResources(UltraToolbarGroupKeyUnattended, "ribbonGroup5");
         UltraToolbarToolKeyUnattendedApproveRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUnattendedBlockRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyUnattendedDeleteRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarGroupKeyUnattended.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarToolKeyUnattendedApproveRibbon,
            UltraToolbarToolKeyUnattendedBlockRibbon,
            UltraToolbarToolKeyUnattendedDeleteRibbon});
         resources.ApplyResources(UltraToolbarGroupKeyGeneral, "ribbonGroup6");
         UltraToolbarToolKeyGeneralRefreshRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGeneralLicenseRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGeneralHelpRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarToolKeyGeneralAboutRibbon.InstanceProps.PreferredSizeOnRibbon = Infragistics.Win.UltraWinToolbars.RibbonToolSize.Large;
         UltraToolbarGroupKeyGeneral.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarToolKeyGeneralRefreshRibbon,
            UltraToolbarToolKeyGeneralLicenseRibbon,
            UltraToolbarToolKeyGeneralHelpRibbon,
            UltraToolbarToolKeyGeneralAboutRibbon});
         UltraToolbarTabKeyActions.Groups.AddRange(new Infragistics.Win.UltraWinToolbars.RibbonGroup[] {
            UltraToolbarGroupKeyUsers,
            UltraToolbarGroupKeySessions,
            UltraToolbarGroupKeySettings,
            UltraToolbarGroupKeyGlobalHosts,
            UltraToolbarGroupKeyUnattended,
            UltraToolbarGroupKeyGeneral});
         this.ultraMainToolbarsManager.Ribbon.NonInheritedRibbonTabs.AddRange(new Infragistics.Win.UltraWinToolbars.RibbonTab[] {
            UltraToolbarTabKeyActions});
         this.ultraMainToolbarsManager.Ribbon.QuickAccessToolbar.Visible = false;
         this.ultraMainToolbarsManager.Ribbon.Visible = true;
         this.ultraMainToolbarsManager.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
         this.ultraMainToolbarsManager.SettingsKey = "MainApp.ultraToolbarsManager1";
         this.ultraMainToolbarsManager.ShowFullMenusDelay = 0;
         this.ultraMainToolbarsManager.ShowToolTips = false;
         this.ultraMainToolbarsManager.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
         this.ultraMainToolbarsManager.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
         this.ultraMainToolbarsManager.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
         this.ultraMainToolbarsManager.ToolbarSettings.GrabHandleStyle = Infragistics.Win.UltraWinToolbars.GrabHandleStyle.None;
         appearance16.Image = ((object)(resources.GetObject("appearance16.Image")));
         resources.ApplyResources(appearance16.FontData, "appearance16.FontData");
         resources.ApplyResources(appearance16, "appearance16");
         appearance16.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersAddMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance16;
         resources.ApplyResources(UltraToolbarButtonKeyUsersAddMenuLarge.SharedPropsInternal, "buttonTool31.SharedPropsInternal");
         UltraToolbarButtonKeyUsersAddMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance17.Image = ((object)(resources.GetObject("appearance17.Image")));
         resources.ApplyResources(appearance17.FontData, "appearance17.FontData");
         resources.ApplyResources(appearance17, "appearance17");
         appearance17.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersDeleteMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance17;
         resources.ApplyResources(UltraToolbarButtonKeyUsersDeleteMenuLarge.SharedPropsInternal, "buttonTool32.SharedPropsInternal");
         UltraToolbarButtonKeyUsersDeleteMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance18.Image = ((object)(resources.GetObject("appearance18.Image")));
         resources.ApplyResources(appearance18.FontData, "appearance18.FontData");
         resources.ApplyResources(appearance18, "appearance18");
         appearance18.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersEditMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance18;
         resources.ApplyResources(UltraToolbarButtonKeyUsersEditMenuLarge.SharedPropsInternal, "buttonTool33.SharedPropsInternal");
         UltraToolbarButtonKeyUsersEditMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance19.Image = ((object)(resources.GetObject("appearance19.Image")));
         resources.ApplyResources(appearance19.FontData, "appearance19.FontData");
         resources.ApplyResources(appearance19, "appearance19");
         appearance19.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersChangePasswordMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance19;
         resources.ApplyResources(UltraToolbarButtonKeyUsersChangePasswordMenuLarge.SharedPropsInternal, "buttonTool34.SharedPropsInternal");
         UltraToolbarButtonKeyUsersChangePasswordMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance20.Image = ((object)(resources.GetObject("appearance20.Image")));
         resources.ApplyResources(appearance20.FontData, "appearance20.FontData");
         resources.ApplyResources(appearance20, "appearance20");
         appearance20.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersEnableMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance20;
         resources.ApplyResources(UltraToolbarButtonKeyUsersEnableMenuLarge.SharedPropsInternal, "buttonTool35.SharedPropsInternal");
         UltraToolbarButtonKeyUsersEnableMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance21.Image = ((object)(resources.GetObject("appearance21.Image")));
         resources.ApplyResources(appearance21.FontData, "appearance21.FontData");
         resources.ApplyResources(appearance21, "appearance21");
         appearance21.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeySessionsTerminateMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance21;
         resources.ApplyResources(UltraToolbarButtonKeySessionsTerminateMenuLarge.SharedPropsInternal, "buttonTool36.SharedPropsInternal");
         UltraToolbarButtonKeySessionsTerminateMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance22.Image = ((object)(resources.GetObject("appearance22.Image")));
         resources.ApplyResources(appearance22.FontData, "appearance22.FontData");
         resources.ApplyResources(appearance22, "appearance22");
         appearance22.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeySessionsDetailsMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance22;
         resources.ApplyResources(UltraToolbarButtonKeySessionsDetailsMenuLarge.SharedPropsInternal, "buttonTool37.SharedPropsInternal");
         UltraToolbarButtonKeySessionsDetailsMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance23.Image = ((object)(resources.GetObject("appearance23.Image")));
         resources.ApplyResources(appearance23.FontData, "appearance23.FontData");
         resources.ApplyResources(appearance23, "appearance23");
         appearance23.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGeneralRefreshMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance23;
         resources.ApplyResources(UltraToolbarButtonKeyGeneralRefreshMenuLarge.SharedPropsInternal, "buttonTool38.SharedPropsInternal");
         UltraToolbarButtonKeyGeneralRefreshMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance24.Image = ((object)(resources.GetObject("appearance24.Image")));
         resources.ApplyResources(appearance24.FontData, "appearance24.FontData");
         resources.ApplyResources(appearance24, "appearance24");
         appearance24.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGeneralAboutMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance24;
         resources.ApplyResources(UltraToolbarButtonKeyGeneralAboutMenuLarge.SharedPropsInternal, "buttonTool39.SharedPropsInternal");
         UltraToolbarButtonKeyGeneralAboutMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance25.Image = ((object)(resources.GetObject("appearance25.Image")));
         resources.ApplyResources(appearance25.FontData, "appearance25.FontData");
         resources.ApplyResources(appearance25, "appearance25");
         appearance25.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeySettingsEditMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance25;
         resources.ApplyResources(UltraToolbarButtonKeySettingsEditMenuLarge.SharedPropsInternal, "buttonTool40.SharedPropsInternal");
         UltraToolbarButtonKeySettingsEditMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance26.Image = ((object)(resources.GetObject("appearance26.Image")));
         resources.ApplyResources(appearance26.FontData, "appearance26.FontData");
         resources.ApplyResources(appearance26, "appearance26");
         appearance26.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersDisableMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance26;
         resources.ApplyResources(UltraToolbarButtonKeyUsersDisableMenuLarge.SharedPropsInternal, "buttonTool2.SharedPropsInternal");
         UltraToolbarButtonKeyUsersDisableMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance27.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.General_Licensor_32;
         resources.ApplyResources(appearance27.FontData, "appearance27.FontData");
         resources.ApplyResources(appearance27, "appearance27");
         appearance27.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGeneralLicenseMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance27;
         resources.ApplyResources(UltraToolbarButtonKeyGeneralLicenseMenuLarge.SharedPropsInternal, "buttonTool4.SharedPropsInternal");
         UltraToolbarButtonKeyGeneralLicenseMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance28.Image = ((object)(resources.GetObject("appearance28.Image")));
         resources.ApplyResources(appearance28.FontData, "appearance28.FontData");
         resources.ApplyResources(appearance28, "appearance28");
         appearance28.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersImportMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance28;
         resources.ApplyResources(UltraToolbarButtonKeyUsersImportMenuLarge.SharedPropsInternal, "buttonTool6.SharedPropsInternal");
         UltraToolbarButtonKeyUsersImportMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance29.Image = ((object)(resources.GetObject("appearance29.Image")));
         resources.ApplyResources(appearance29.FontData, "appearance29.FontData");
         resources.ApplyResources(appearance29, "appearance29");
         appearance29.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersExportMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance29;
         resources.ApplyResources(UltraToolbarButtonKeyUsersExportMenuLarge.SharedPropsInternal, "buttonTool8.SharedPropsInternal");
         UltraToolbarButtonKeyUsersExportMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance30.Image = ((object)(resources.GetObject("appearance30.Image")));
         resources.ApplyResources(appearance30.FontData, "appearance30.FontData");
         resources.ApplyResources(appearance30, "appearance30");
         appearance30.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersImportADMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance30;
         resources.ApplyResources(UltraToolbarButtonKeyUsersImportADMenuLarge.SharedPropsInternal, "buttonTool10.SharedPropsInternal");
         UltraToolbarButtonKeyUsersImportADMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance31.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.change_licens_icons32x32;
         resources.ApplyResources(appearance31.FontData, "appearance31.FontData");
         resources.ApplyResources(appearance31, "appearance31");
         appearance31.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersChangeLicenseMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance31;
         resources.ApplyResources(UltraToolbarButtonKeyUsersChangeLicenseMenuLarge.SharedPropsInternal, "buttonTool23.SharedPropsInternal");
         UltraToolbarButtonKeyUsersChangeLicenseMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance32.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.changePermissions__icon32x32;
         resources.ApplyResources(appearance32.FontData, "appearance32.FontData");
         resources.ApplyResources(appearance32, "appearance32");
         appearance32.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersChangePermissionsMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance32;
         resources.ApplyResources(UltraToolbarButtonKeyUsersChangePermissionsMenuLarge.SharedPropsInternal, "buttonTool24.SharedPropsInternal");
         UltraToolbarButtonKeyUsersChangePermissionsMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance33.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Edit_host_icon32x32;
         resources.ApplyResources(appearance33.FontData, "appearance33.FontData");
         resources.ApplyResources(appearance33, "appearance33");
         appearance33.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGlobalHostsEditMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance33;
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsEditMenuLarge.SharedPropsInternal, "buttonTool26.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsEditMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance34.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Add_host_icon32x32;
         resources.ApplyResources(appearance34.FontData, "appearance34.FontData");
         resources.ApplyResources(appearance34, "appearance34");
         appearance34.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGlobalHostsAddMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance34;
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsAddMenuLarge.SharedPropsInternal, "buttonTool28.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsAddMenuLarge.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.Ins;
         UltraToolbarButtonKeyGlobalHostsAddMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance35.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Add_folder_icon32x32;
         resources.ApplyResources(appearance35.FontData, "appearance35.FontData");
         resources.ApplyResources(appearance35, "appearance35");
         appearance35.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGlobalHostsAddFolderMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance35;
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsAddFolderMenuLarge.SharedPropsInternal, "buttonTool30.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsAddFolderMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance36.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Users_Delete_32;
         resources.ApplyResources(appearance36.FontData, "appearance36.FontData");
         resources.ApplyResources(appearance36, "appearance36");
         appearance36.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGlobalHostsDeleteMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance36;
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsDeleteMenuLarge.SharedPropsInternal, "buttonTool42.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsDeleteMenuLarge.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.Del;
         UltraToolbarButtonKeyGlobalHostsDeleteMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance37.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Import_file_icon32x32;
         resources.ApplyResources(appearance37.FontData, "appearance37.FontData");
         resources.ApplyResources(appearance37, "appearance37");
         appearance37.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGlobalHostsImportMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance37;
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsImportMenuLarge.SharedPropsInternal, "buttonTool44.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsImportMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance38.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Import_AD_icon32x32;
         resources.ApplyResources(appearance38.FontData, "appearance38.FontData");
         resources.ApplyResources(appearance38, "appearance38");
         appearance38.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGlobalHostsImportFromADMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance38;
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsImportFromADMenuLarge.SharedPropsInternal, "buttonTool46.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsImportFromADMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance39.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Export_file_icon32x32;
         resources.ApplyResources(appearance39.FontData, "appearance39.FontData");
         resources.ApplyResources(appearance39, "appearance39");
         appearance39.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGlobalHostsExportMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance39;
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsExportMenuLarge.SharedPropsInternal, "buttonTool48.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsExportMenuLarge.ForceApplyResources = "SharedPropsInternal";
         UltraToolbarPopupMenuGlobalHostsMenuTool.DropDownArrowStyle = Infragistics.Win.UltraWinToolbars.DropDownArrowStyle.SeparateDropDown;
         UltraToolbarPopupMenuGlobalHostsMenuTool.Settings.PopupStyle = Infragistics.Win.UltraWinToolbars.PopupStyle.Toolbar;
         UltraToolbarPopupMenuGlobalHostsMenuTool.Settings.ToolDisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnMenus;
         resources.ApplyResources(UltraToolbarPopupMenuGlobalHostsMenuTool.SharedPropsInternal, "popupMenuTool1.SharedPropsInternal");
         UltraToolbarToolKeyGlobalHostsAddPopupMenu.InstanceProps.IsFirstInGroup = true;
         UltraToolbarToolKeyGlobalHostsCutPopupMenu.InstanceProps.IsFirstInGroup = true;
         UltraToolbarToolKeyGlobalHostsDelete.InstanceProps.IsFirstInGroup = true;
         UltraToolbarToolKeyGlobalHostsRenameFolderPopupMenu.InstanceProps.IsFirstInGroup = true;
         UltraToolbarToolKeyGlobalHostsImportPopupMenu.InstanceProps.IsFirstInGroup = true;
         UltraToolbarToolKeyGlobalHostsSortingPopupMenu.InstanceProps.IsFirstInGroup = true;
         UltraToolbarPopupMenuGlobalHostsMenuTool.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarToolKeyGlobalHostsEdit,
            UltraToolbarToolKeyGlobalHostsAddPopupMenu,
            UltraToolbarToolKeyGlobalHostsCutPopupMenu,
            UltraToolbarToolKeyGlobalHostsCopyPopupMenu,
            UltraToolbarToolKeyGlobalHostsPastePopupMenu,
            UltraToolbarToolKeyGlobalHostsDelete,
            UltraToolbarToolKeyGlobalHostsRenameFolderPopupMenu,
            UltraToolbarToolKeyGlobalHostsImportPopupMenu,
            UltraToolbarToolKeyGlobalHostsExport,
            UltraToolbarToolKeyGlobalHostsSortingPopupMenu});
         UltraToolbarPopupMenuGlobalHostsMenuTool.ForceApplyResources = "SharedPropsInternal";
         UltraToolbarPopupMenuAdd.SharedPropsInternal.AllowMultipleInstances = false;
         resources.ApplyResources(UltraToolbarPopupMenuAdd.SharedPropsInternal, "popupMenuTool2.SharedPropsInternal");
         UltraToolbarPopupMenuAdd.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarButtonKeyGlobalHostsAdd,
            UltraToolbarButtonKeyGlobalHostsAddFolder});
         UltraToolbarPopupMenuAdd.ForceApplyResources = "SharedPropsInternal";
         appearance40.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Copy_icon32x32;
         resources.ApplyResources(appearance40.FontData, "appearance40.FontData");
         resources.ApplyResources(appearance40, "appearance40");
         appearance40.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyToolbarPopupMenuItemCopy.SharedPropsInternal.AppearancesLarge.Appearance = appearance40;
         resources.ApplyResources(UltraToolbarButtonKeyToolbarPopupMenuItemCopy.SharedPropsInternal, "buttonTool58.SharedPropsInternal");
         UltraToolbarButtonKeyToolbarPopupMenuItemCopy.ForceApplyResources = "SharedPropsInternal";
         appearance41.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Cut_icon32x32;
         resources.ApplyResources(appearance41.FontData, "appearance41.FontData");
         resources.ApplyResources(appearance41, "appearance41");
         appearance41.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyToolbarPopupMenuItemCut.SharedPropsInternal.AppearancesLarge.Appearance = appearance41;
         resources.ApplyResources(UltraToolbarButtonKeyToolbarPopupMenuItemCut.SharedPropsInternal, "buttonTool59.SharedPropsInternal");
         UltraToolbarButtonKeyToolbarPopupMenuItemCut.ForceApplyResources = "SharedPropsInternal";
         appearance42.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Paste_icon32x32;
         resources.ApplyResources(appearance42.FontData, "appearance42.FontData");
         resources.ApplyResources(appearance42, "appearance42");
         appearance42.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyToolbarPopupMenuItemPaste.SharedPropsInternal.AppearancesLarge.Appearance = appearance42;
         resources.ApplyResources(UltraToolbarButtonKeyToolbarPopupMenuItemPaste.SharedPropsInternal, "buttonTool60.SharedPropsInternal");
         UltraToolbarButtonKeyToolbarPopupMenuItemPaste.ForceApplyResources = "SharedPropsInternal";
         resources.ApplyResources(UltraToolbarPopupMenuImportPopupMenu.SharedPropsInternal, "popupMenuTool7.SharedPropsInternal");
         UltraToolbarPopupMenuImportPopupMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarButtonKeyGlobalHostsImport,
            UltraToolbarButtonKeyGlobalHostsImportFromAD});
         UltraToolbarPopupMenuImportPopupMenu.ForceApplyResources = "SharedPropsInternal";
         resources.ApplyResources(UltraToolbarPopupMenuSortingPopupMenu.SharedPropsInternal, "popupMenuTool8.SharedPropsInternal");
         UltraToolbarPopupMenuSortingPopupMenu.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarButtonKeyToolbarPopupMenuItemUseIPSorting,
            UltraToolbarButtonKeyToolbarPopupMenuItemSortFolderFirst});
         UltraToolbarPopupMenuSortingPopupMenu.ForceApplyResources = "SharedPropsInternal";
         resources.ApplyResources(UltraToolbarButtonKeyGlobalHostsRenameFolder.SharedPropsInternal, "buttonTool66.SharedPropsInternal");
         UltraToolbarButtonKeyGlobalHostsRenameFolder.ForceApplyResources = "SharedPropsInternal";
         resources.ApplyResources(UltraToolbarButtonKeyToolbarPopupMenuItemUseIPSortingPopupMenu.SharedPropsInternal, "buttonTool56.SharedPropsInternal");
         UltraToolbarButtonKeyToolbarPopupMenuItemUseIPSortingPopupMenu.ForceApplyResources = "SharedPropsInternal";
         resources.ApplyResources(UltraToolbarButtonKeyToolbarPopupMenuItemSortFolderFirstPopupMenu.SharedPropsInternal, "buttonTool61.SharedPropsInternal");
         UltraToolbarButtonKeyToolbarPopupMenuItemSortFolderFirstPopupMenu.ForceApplyResources = "SharedPropsInternal";
         appearance43.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Help_icon32x32;
         resources.ApplyResources(appearance43.FontData, "appearance43.FontData");
         resources.ApplyResources(appearance43, "appearance43");
         appearance43.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyGeneralHelpMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance43;
         resources.ApplyResources(UltraToolbarButtonKeyGeneralHelpMenuLarge.SharedPropsInternal, "buttonTool72.SharedPropsInternal");
         UltraToolbarButtonKeyGeneralHelpMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance44.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Users_AD_Sync_Manager_32;
         resources.ApplyResources(appearance44.FontData, "appearance44.FontData");
         resources.ApplyResources(appearance44, "appearance44");
         appearance44.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUsersADSyncManagerMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance44;
         resources.ApplyResources(UltraToolbarButtonKeyUsersADSyncManagerMenuLarge.SharedPropsInternal, "buttonTool54.SharedPropsInternal");
         UltraToolbarButtonKeyUsersADSyncManagerMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance55.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.approval_icon32x32;
         resources.ApplyResources(appearance55.FontData, "appearance55.FontData");
         resources.ApplyResources(appearance55, "appearance55");
         appearance55.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUnattendedApproveMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance55;
         resources.ApplyResources(UltraToolbarButtonKeyUnattendedApproveMenuLarge.SharedPropsInternal, "buttonTool76.SharedPropsInternal");
         UltraToolbarButtonKeyUnattendedApproveMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance56.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Users_Disable_32;
         resources.ApplyResources(appearance56.FontData, "appearance56.FontData");
         resources.ApplyResources(appearance56, "appearance56");
         appearance56.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUnattendedBlockMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance56;
         resources.ApplyResources(UltraToolbarButtonKeyUnattendedBlockMenuLarge.SharedPropsInternal, "buttonTool78.SharedPropsInternal");
         UltraToolbarButtonKeyUnattendedBlockMenuLarge.ForceApplyResources = "SharedPropsInternal";
         appearance57.Image = global::TelneLor.Server.AdminConsole.Properties.Resources.Users_Delete_32;
         resources.ApplyResources(appearance57.FontData, "appearance57.FontData");
         resources.ApplyResources(appearance57, "appearance57");
         appearance57.ForceApplyResources = "FontData|";
         UltraToolbarButtonKeyUnattendedDeleteMenuLarge.SharedPropsInternal.AppearancesLarge.Appearance = appearance57;
         resources.ApplyResources(UltraToolbarButtonKeyUnattendedDeleteMenuLarge.SharedPropsInternal, "buttonTool80.SharedPropsInternal");
         UltraToolbarButtonKeyUnattendedDeleteMenuLarge.ForceApplyResources = "SharedPropsInternal";
         this.ultraMainToolbarsManager.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            UltraToolbarButtonKeyUsersAddMenuLarge,
            UltraToolbarButtonKeyUsersDeleteMenuLarge,
            UltraToolbarButtonKeyUsersEditMenuLarge,
            UltraToolbarButtonKeyUsersChangePasswordMenuLarge,
            UltraToolbarButtonKeyUsersEnableMenuLarge,
            UltraToolbarButtonKeySessionsTerminateMenuLarge,
            UltraToolbarButtonKeySessionsDetailsMenuLarge,
            UltraToolbarButtonKeyGeneralRefreshMenuLarge,
            UltraToolbarButtonKeyGeneralAboutMenuLarge,
            UltraToolbarButtonKeySettingsEditMenuLarge,
            UltraToolbarButtonKeyUsersDisableMenuLarge,
            UltraToolbarButtonKeyGeneralLicenseMenuLarge,
            UltraToolbarButtonKeyUsersImportMenuLarge,
            UltraToolbarButtonKeyUsersExportMenuLarge,
            UltraToolbarButtonKeyUsersImportADMenuLarge,
            UltraToolbarButtonKeyUsersChangeLicenseMenuLarge,
            UltraToolbarButtonKeyUsersChangePermissionsMenuLarge,
            UltraToolbarButtonKeyGlobalHostsEditMenuLarge,
            UltraToolbarButtonKeyGlobalHostsAddMenuLarge,
            UltraToolbarButtonKeyGlobalHostsAddFolderMenuLarge,
            UltraToolbarButtonKeyGlobalHostsDeleteMenuLarge,
            UltraToolbarButtonKeyGlobalHostsImportMenuLarge,
            UltraToolbarButtonKeyGlobalHostsImportFromADMenuLarge,
            UltraToolbarButtonKeyGlobalHostsExportMenuLarge,
            UltraToolbarPopupMenuGlobalHostsMenuTool,
            UltraToolbarPopupMenuAdd,
            UltraToolbarButtonKeyToolbarPopupMenuItemCopy,
            UltraToolbarButtonKeyToolbarPopupMenuItemCut,
            UltraToolbarButtonKeyToolbarPopupMenuItemPaste,
            UltraToolbarPopupMenuImportPopupMenu,
            UltraToolbarPopupMenuSortingPopupMenu,
            UltraToolbarButtonKeyGlobalHostsRenameFolder,
            UltraToolbarButtonKeyToolbarPopupMenuItemUseIPSortingPopupMenu,
            UltraToolbarButtonKeyToolbarPopupMenuItemSortFolderFirstPopupMenu,
            UltraToolbarButtonKeyGeneralHelpMenuLarge,
            UltraToolbarButtonKeyUsersADSyncManagerMenuLarge,
            UltraToolbarButtonKeyUnattendedApproveMenuLarge,
            UltraToolbarButtonKeyUnattendedBlockMenuLarge,
            UltraToolbarButtonKeyUnattendedDeleteMenuLarge});
         this.ultraMainToolbarsManager.UseLargeImagesOnMenu = true;
         // 
         // MainForm
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.Controls.Add(this.ultraPanelMain);
         this.Controls.Add(this.panel1);
         this.Controls.Add(this.autoApproveBannerTableLayoutPanel);
         this.Controls.Add(this.adBannersTableLayoutPanel);
         this.Controls.Add(this.bannersTableLayoutPanel);
         this.Controls.Add(this._MainApp_Toolbars_Dock_Area_1_Left);
         this.Controls.Add(this._MainApp_Toolbars_Dock_Area_1_Right);
         this.Controls.Add(this._MainApp_Toolbars_Dock_Area_1_Top);
         this.Controls.Add(this._MainApp_Toolbars_Dock_Area_1_Bottom);
         this.Name = "MainForm";
         this.ultraTabPageControlSummary.ResumeLayout(false);
         this.ultraTabPageControlUsers.ResumeLayout(false);
         this.ultraTabPageControlSessions.ResumeLayout(false);
         this.ultraTabPageControlSettings.ResumeLayout(false);
         this.ultraTabPageControl1.ResumeLayout(false);
         this.ultraTabPageControl2.ResumeLayout(false);
         this.ultraTabPageControl3.ResumeLayout(false);
         this.ultraTabPageControl7.ResumeLayout(false);
         this.ultraTabPageControl5.ResumeLayout(false);
         this.ultraTabPageControl4.ResumeLayout(false);
         this.ultraTabPageControl6.ResumeLayout(false);
         this.ultraTabPageControl8.ResumeLayout(false);
         this.ultraTabPageControl9.ResumeLayout(false);
         this.ultraTabPageControl10.ResumeLayout(false);
         this.globalHostListContextMenuStrip.ResumeLayout(false);
         this.splitContainerMain.Panel1.ResumeLayout(false);
         this.splitContainerMain.Panel2.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
         this.splitContainerMain.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.ultraTabControlGatewayManagement)).EndInit();
         this.ultraTabControlGatewayManagement.ResumeLayout(false);
         this.ultraPanelMain.ClientArea.ResumeLayout(false);
         this.ultraPanelMain.ResumeLayout(false);
         this.splitContainer1.Panel1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
         this.splitContainer1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
         this.ultraTile1.ResumeLayout(false);
         this.splitContainer9.Panel1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer9)).EndInit();
         this.splitContainer9.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox9)).EndInit();
         this.ultraTile3.ResumeLayout(false);
         this.splitContainer11.Panel1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer11)).EndInit();
         this.splitContainer11.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox11)).EndInit();
         this.ultraTile5.ResumeLayout(false);
         this.splitContainer12.Panel1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.splitContainer12)).EndInit();
         this.splitContainer12.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox12)).EndInit();
         this.ultraTile6.ResumeLayout(false);
         this.panel1.ResumeLayout(false);
         ((System.ComponentModel.ISupportInitialize)(this.ultraStatusBar)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.ultraMainToolbarsManager)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
