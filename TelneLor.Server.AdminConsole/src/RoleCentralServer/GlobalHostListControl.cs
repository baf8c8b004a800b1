/*
 * Runs a two-pane host-list browser. The left pane is a folder tree, and the right pane shows the
 * hosts and subfolders of the tree's active folder; both are loaded through HostList.GetFolder
 * whenever a node is activated or expanded. Each tree node and list item carries a HostEntity in
 * Tag, and its Id and ParentId drive add, rename, delete, copy, cut, paste, import and export.
 * GlobalHostsTabState is recomputed from tree and list events to say what kind of item is
 * selected, and UpdateToolbarIconsState announces each change. A cut only hides items and marks
 * the operation field; the later paste copies the items and then deletes the sources.
 */
using TelneLor.Server.AdminConsole;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Extensions;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinListView;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Csla;

namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
    /// <summary>
    /// Provides common hosts(and folders) list management UI.
    /// </summary>
    public class GlobalHostListControl : UserControl
    {
        /// <summary>
        /// Default clipboard format of hosts.
        /// </summary>
        public const string GlobalHostsListClipboardFormat = "HostListEntries_{DB0708BF-60C4-4DD9-A222-8BEF46F897EE}";

        /// <summary>
        /// Clipboard operations
        /// </summary>
        private enum ClipboardOperations
        {
            /// <summary>
            /// clipboard copy
            /// </summary>
            Copy,
            /// <summary>
            /// clipboard cut
            /// </summary>
            Cut
        }

        /// <summary>
        /// One logger is shared by every instance of the control. Many of the cut, copy, paste and
        /// refresh steps below are logged at Warn level, so they show up without enabling debug
        /// output.
        /// </summary>
        private static readonly ISWLogger _log = new SWLogger();

        /// <summary>
        /// Remembers whether the last clipboard action was a copy or a cut, and GlobalHostPaste
        /// reads it. It starts as Copy, the first enum member. GlobalHostCut calls GlobalHostCopy,
        /// which sets Copy, and only then sets Cut, so the order of those two assignments decides
        /// the value a paste sees.
        /// </summary>
        private ClipboardOperations operation;
        /// <summary>
        /// Holds the id of the folder most recently cut from the tree, whose node has already been
        /// removed. A double-click on a list item with this id does not try to navigate into it.
        /// The constructor and every paste reset it to Guid.Empty, which no folder uses.
        /// </summary>
        private Guid bufferedByCutFolderIdentity;

        /// <summary>
        /// Host List folder identifier and text
        /// </summary>
        private class HostListFolderUIReference
        {
            /// <summary>
            /// Both values are fixed by the constructor. An Id of Guid.Empty paired with an empty
            /// name is how GetHostListFolderReference reports that no folder could be resolved.
            /// </summary>
            private readonly Guid id;
            private readonly string name;

            /// <summary>
            /// Gets id.
            /// </summary>
            /// <value>
            /// Id.
            /// </value>
            public Guid Id
            {
                get { return id; }
            }

            /// <summary>
            /// Gets name.
            /// </summary>
            /// <value>
            /// Name.
            /// </value>
            public string Name
            {
                get { return name; }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="GlobalHostListControl.HostListFolderUIReference"/> class.
            /// </summary>
            /// <param name="id">
            /// Identifier.
            /// </param>
            /// <param name="name">
            /// Host List folder name.
            /// </param>
            public HostListFolderUIReference(Guid id, string name)
            { 
                this.id = id;
                this.name = name;
            }
        }

        /// <summary>
        /// Copies the event delegate into a local before the null check, so a handler removed
        /// between the check and the call cannot cause a NullReferenceException. It is raised after
        /// anything that can change which toolbar actions apply.
        /// </summary>
        private void OnUpdateToolbarIconsState()
        {
            EventHandler handler = UpdateToolbarIconsState;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get if possible Folder Id and name for Host List.
        /// </summary>
        /// <returns>
        /// Folder Identifier and text
        /// or Unknown ID and empty text if not availible.
        /// </returns>
        private HostListFolderUIReference GetHostListFolderReference()
        {
            // Is the folder list tree in focus and do we have a node ?
            if (globalHostsUltraTree.Focused || GlobalHostsTabState == GlobalHostsTabState.Unselected)
            {
                // We have a Tree Node
                if (globalHostsUltraTree.ActiveNode == null)
                {
                    // This branch is taken when the tree has focus or nothing is selected in the
                    // list. Without an active node there is no folder, so the empty reference is
                    // returned.
                    return new HostListFolderUIReference(Guid.Empty, string.Empty);
                }
                
                // DataKey is cast straight to Guid, so every tree node must carry its folder id
                // there. The node's text becomes the name.
                return new HostListFolderUIReference((Guid)globalHostsUltraTree.ActiveNode.DataKey, globalHostsUltraTree.ActiveNode.Text);
            }

            // With the list view focused and a folder item active, the highlighted subfolder in
            // the right pane wins over the tree node. If its Tag is not a HostEntity, control
            // falls through to the tree-node branch below, because the state is still
            // FolderSelected.
            if(globalHostsListView.Focused == true && 
                GlobalHostsTabState == GlobalHostsTabState.FolderSelected &&
                globalHostsListView.ActiveItem != null && globalHostsListView.Focused)
            {
                var selectedFolder = globalHostsListView.ActiveItem.Tag as HostEntity;
                if(selectedFolder != null)
                {
                    HostListFolderUIReference selectedFolderInfo = new HostListFolderUIReference(selectedFolder.Id, selectedFolder.DisplayName);
                    return selectedFolderInfo;
                }
            }

            // Otherwise the tree's active node is used when a folder or the root is selected.
            // HostSelected and MultipleSelected without tree focus skip every branch and end at
            // the empty reference. For example, with one host highlighted in the list and focus on
            // the list, callers get Guid.Empty.
            if ( GlobalHostsTabState == GlobalHostsTabState.FolderSelected || GlobalHostsTabState == GlobalHostsTabState.RootNodeSelected)
                {
                    // We have a Tree Node
                if (globalHostsUltraTree.ActiveNode == null)
                {
                    return new HostListFolderUIReference(Guid.Empty, string.Empty);
                }
                
                return new HostListFolderUIReference((Guid)globalHostsUltraTree.ActiveNode.DataKey, globalHostsUltraTree.ActiveNode.Text);
            }

            // Everything else. Either we dont have a Tree Node
            // Or nothing of the above are true.

            return new HostListFolderUIReference(Guid.Empty, string.Empty);
        }

        /// <summary>
        /// Finishes a cut after every item has been copied. Hosts are deleted one by one by id
        /// through HostEntry. All folders are removed from the Subfolders of the first folder's
        /// ParentId and saved together, so they are expected to share one parent; items taken from
        /// one list view refresh do, because RefreshGlobalHostList stamps them all with the same
        /// ParentId. A null list does nothing. Errors are logged and rethrown to GlobalHostPaste's
        /// handler.
        /// </summary>
        private void RemoveGlobalHostsData(List<HostEntity> data)
        {
            if (data == null)
            {
                return;
            }

            try
            {
                _log.Warn( "Removing hosts and folder as the result of cut operation");
                var hosts = data.Where(item => HostEntity.NodeType.Host == item.Type).ToList();
                foreach (var item in hosts)
                {
                    _log.WarnFormat("Removing host with ID [{0}].", item.Id.ToString());
                    TelneLor.Server.RoleCentralServer.BusinessObjects.HostEntry.DeleteHostEntry(item.Id);
                }

                var folders = data.Where(item => HostEntity.NodeType.Folder == item.Type).ToList();
                if (folders.Any())
                {
                    // Only the first folder's ParentId is read, so a folder with a different
                    // parent would be looked up in the wrong collection.
                    Guid parentFolderId = folders.First().ParentId;
                    var folderToDeleteFrom = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(parentFolderId);

                    foreach (var folder in folders)
                    {
                        _log.WarnFormat("Removing folder with ID [{0}].", folder.Id);
                        folderToDeleteFrom.Subfolders.Remove(folder.Id);
                    }

                    // A single Save persists all the folder removals made on this parent.
                    folderToDeleteFrom.Save();
                    // The panes are refreshed here only when folders were removed. For hosts only,
                    // the caller's GlobalHostListRefreshSubNodesAndListView call after the paste
                    // updates the view.
                    RefreshGlobalHostList(folders.First().ParentId);

                    // After the list is reloaded for the parent, the active tree node's children
                    // are reloaded so removed folders disappear from the tree as well.
                    if (globalHostsUltraTree.ActiveNode != null)
                    {
                        RefreshActiveGlobalHostsFolder(globalHostsUltraTree.ActiveNode);
                    }
                }


            }
            catch (Exception exc)
            {
                _log.Error("Exception has been occurred during removing folders and hosts." , exc);
                throw;
            }
        }

        /// <summary>
        /// Derives the tab state from the list selection. More than one item gives
        /// MultipleSelected, even if both are hosts. No item gives Unselected. One item gives
        /// HostSelected or FolderSelected according to its HostEntity type. A single selected item
        /// whose non-null Tag is not a HostEntity makes the cast below throw.
        /// </summary>
        private void SetGlobalHostTabStateFromListView()
        {
            int selectedItemsCount = globalHostsListView.SelectedItems.Count();

            if (selectedItemsCount > 1)
            {
                GlobalHostsTabState = GlobalHostsTabState.MultipleSelected;                
            }
            else
            {
                var itemEntities = globalHostsListView.SelectedItems.Select(item => item.Tag);
                object folderOrHostEntity = itemEntities.FirstOrDefault();
                if (folderOrHostEntity == null )
                {
                    GlobalHostsTabState = GlobalHostsTabState.Unselected;
                }
                else
                {
                    GlobalHostsTabState = ((HostEntity) folderOrHostEntity).Type == HostEntity.NodeType.Host
                                              ? GlobalHostsTabState.HostSelected
                                              : GlobalHostsTabState.FolderSelected;
                }
                
            }            
        }

        /// <summary>
        /// Derives the tab state from the tree. The root node gives RootNodeSelected, any other
        /// node gives FolderSelected, and no node gives Unselected. After ResetActiveNode the
        /// active node is checked again, and only a node that is still null counts as Unselected.
        /// </summary>
        private void SetGlobalHostTabStateFromTree()
        {
            // Check and validate the active node. In case of Mouse Clicking outside the
            // Folder Control provided with us a null.
            // We attempt to Clear ActiveNode in such cases.

            if (globalHostsUltraTree.ActiveNode == null)
            {
                // Reset the Active Node
                globalHostsUltraTree.ResetActiveNode();
                if (globalHostsUltraTree.ActiveNode == null)
                {
                    GlobalHostsTabState = GlobalHostsTabState.Unselected;
                    return;
                }
            }

            GlobalHostsTabState = globalHostsUltraTree.ActiveNode.IsRootLevelNode == true ? GlobalHostsTabState.RootNodeSelected : GlobalHostsTabState.FolderSelected;
        }

        /// <summary>
        /// Tree contents load lazily. Every expansion fetches the folder's current subfolders from
        /// the server and replaces the node's children. The boolean result is ignored, so when the
        /// folder cannot be fetched the old children stay in place.
        /// </summary>
        private void GlobalHostsUltraTree_BeforeExpand(object sender, CancelableNodeEventArgs e)
        {
            RefreshActiveGlobalHostsFolder(e.TreeNode);
        }

        /// <summary>
        /// Entering the tree recomputes the state from the tree, because the list view's selection
        /// no longer describes what toolbar actions act on.
        /// </summary>
        private void GlobalHostsUltraTree_Enter(object sender, EventArgs e)
        {
            SetGlobalHostTabStateFromTree();
            OnUpdateToolbarIconsState();
        }

        /// <summary>
        /// A double-click on a host opens the edit dialog, which works on SelectedItems[0] rather
        /// than on e.Item. A double-click on a folder expands the active tree node and then
        /// activates the child node whose key is the folder id string; that activation reloads the
        /// list through AfterActivate. A cut folder is skipped because its tree node no longer
        /// exists.
        /// </summary>
        private void GlobalHostsListView_ItemDoubleClick(object sender, ItemDoubleClickEventArgs e)
        {
            var entity = e.Item.Tag as HostEntity;
            if (entity == null)
            {
                return;
            }

            if (entity.Type == HostEntity.NodeType.Host)
            {
                EditSelectedGlobalHost();
            }

            if ((entity.Type == HostEntity.NodeType.Folder) && (entity.Id != bufferedByCutFolderIdentity))
            {
                globalHostsUltraTree.BeginUpdate();
                // Expanding before the lookup makes the active node's child nodes available, so
                // the subfolder can be found among them. BeginUpdate and EndUpdate suspend
                // painting around the two changes.
                globalHostsUltraTree.ActiveNode.Expanded = true;
                globalHostsUltraTree.ActiveNode = globalHostsUltraTree.ActiveNode.Nodes[entity.Id.ToString()];
                globalHostsUltraTree.EndUpdate();
            }
        }


        /// <summary>
        /// Reloads the node's subfolders and then the list view for the same folder. The list
        /// reload and the toolbar event happen only when the subfolder fetch succeeded. The result
        /// is false when HostList.GetFolder returned null for the node's DataKey, and callers use
        /// it to decide whether to show an error.
        /// </summary>
        private bool GlobalHostListRefreshSubNodesAndListView(UltraTreeNode node)
        {
            bool result = RefreshActiveGlobalHostsFolder(node);
            if (result)
            {
                RefreshGlobalHostList(node);
                OnUpdateToolbarIconsState();
            }

            return result;
        }

        /// <summary>
        /// Replaces a tree node's children with the folder's current subfolders. A null sequence
        /// means the folder was not found, and the node is then left untouched. The sequence is
        /// lazy, so the HostEntity objects and nodes are created inside ToArray, within the update
        /// block. The try/finally guarantees EndUpdate even if AddRange throws, so the tree never
        /// stays suspended.
        /// </summary>
        private bool RefreshActiveGlobalHostsFolder(UltraTreeNode node)
        {
            var activeFolderId = (Guid)node.DataKey;
            _log.WarnFormat("Refreshing tree view node with ID [{0}].", activeFolderId.ToString());
            var subNodes = GetGlobalHostFoldersByFolderId(activeFolderId);
            bool nodesFound = null != subNodes;
            if (nodesFound)
            {
                globalHostsUltraTree.BeginUpdate();
                try
                {
                    node.Nodes.Clear();
                    node.Nodes.AddRange(subNodes.ToArray());
                }
                finally
                {
                    globalHostsUltraTree.EndUpdate();
                }
            }

            return nodesFound;
        }

        /// <summary>
        /// Deletes the folder behind the active tree node. The folder is fetched only to learn its
        /// ParentId. It is then removed from the parent's Subfolders through DeleteGlobalHosts with
        /// an empty host list. A folder id that no longer exists shows the resource message and
        /// stops before anything changes.
        /// </summary>
        private void DeleteSelectedGlobalHostListFolderLeftPane()
        {
            _log.Debug("RoleCentralServer: Getting active folder for deletion.");
            var destinatedForRemovalTreeNode = ContextHostListFolderTreeNode;

            var folderId = (Guid)destinatedForRemovalTreeNode.DataKey;
            var folderEntry = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(folderId);

            if (folderEntry == null)
            {
                _log.ErrorFormat("RoleCentralServer: Folder with ID [{0}] does not exist.", folderId);
                MessageBox.Show(Properties.Resources.DWGUICODE_PN0_5,
                                Properties.Resources.DWGUICODE_OK0_10,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return;
            }

            Guid parentFolderId = folderEntry.ParentId;
            var hostsToRemove = new List<Guid>();

            var foldersToRemove = new List<Guid>();
            foldersToRemove.Add(folderId);
            DeleteGlobalHosts(parentFolderId, hostsToRemove, foldersToRemove);

            // After the delete, the parent node becomes active and is reloaded, which also refills
            // the list with the parent's contents. A node without a parent in the tree gets no
            // activation or refresh.
            var parentNode = destinatedForRemovalTreeNode.Parent;
            if(parentNode != null)
            {
                globalHostsUltraTree.ActiveNode = parentNode;
                GlobalHostListRefreshSubNodesAndListView(parentNode);
            }
        }

        /// <summary>
        /// Deletes every selected right-pane item from the active tree folder, because the list
        /// always shows that folder's contents. Folder ids and host ids are gathered into separate
        /// lists. Items without a HostEntity tag are logged and skipped. Afterwards the tree node's
        /// children and the list are reloaded, so deleted subfolders leave both panes.
        /// </summary>
        private void DeleteSelectedGlobalHostListHostsRightPane()
        {
            var hostsToRemove = new List<Guid>();
            var foldersToRemove = new List<Guid>();
            _log.Debug("RoleCentralServer: Gathering selected global hosts or folders for deletion in right pane.");

            foreach (UltraListViewItem item in globalHostsListView.SelectedItems)
            {
                var entity = item.Tag as HostEntity;
                if (entity != null)
                {
                    if (entity.Type == HostEntity.NodeType.Folder)
                    {
                        foldersToRemove.Add(entity.Id);
                    }
                    else
                    {
                        hostsToRemove.Add(entity.Id);
                    }
                }
                else
                {
                    _log.Debug("RoleCentralServer: Selected host/folder does not have valid information set.");
                }
            }
            
            _log.Debug("RoleCentralServer: Getting active folder.");
            var activeTreeNode = ContextHostListFolderTreeNode;            
            var activeFolderId = (Guid)activeTreeNode.DataKey;

            DeleteGlobalHosts(activeFolderId, hostsToRemove, foldersToRemove);
            GlobalHostListRefreshSubNodesAndListView(ContextHostListFolderTreeNode);
        }

        /// <summary>
        /// Clears the list selection, then selects, activates and focuses the first item whose
        /// HostEntity id equals host.HostId, and stops there. If no item matches, the selection
        /// stays empty. Callers run it right after RefreshGlobalHostList, so the items reflect the
        /// saved folder.
        /// </summary>
        private void SelectGlobalListViewHost(HostEntry host)
        {
            globalHostsListView.SelectedItems.Clear();

            foreach (UltraListViewItem item in globalHostsListView.Items)
            {
                var entity = item.Tag as HostEntity;
                if (entity != null)
                {
                    if (entity.Id != host.HostId)
                    {
                        continue;
                    }

                    globalHostsListView.SelectedItems.Add(item);
                    globalHostsListView.ActiveItem = item;
                    globalHostsListView.Focus();
                    return;
                }

                _log.Debug("RoleCentralServer: Selected host does not have valid information set.");
            }
        }

        /// <summary>
        /// Removes the given host and subfolder ids from one parent folder and persists everything
        /// with a single Save. The sequences are enumerated twice, once for the log and once for
        /// removal; callers pass lists. When the parent folder cannot be fetched, a message box is
        /// shown and nothing is removed.
        /// </summary>
        private void DeleteGlobalHosts(Guid parentFolderId, IEnumerable<Guid> hostsToRemove, IEnumerable<Guid> foldersToRemove)
        {
            _log.InfoFormat("RoleCentralServer: Deleting [{0}] hosts and [{1}] folders from folder with ID [{2}].",
                            hostsToRemove.Count(), foldersToRemove.Count(), parentFolderId);

            var hostListToDeleteFrom = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(parentFolderId);

            if (hostListToDeleteFrom == null)
            {
                _log.ErrorFormat("RoleCentralServer: Folder with ID [{0}] does not exist.", parentFolderId);
                MessageBox.Show(Properties.Resources.DWGUICODE_PN0_5,
                                Properties.Resources.DWGUICODE_OK0_10,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);

                return;
            }
               
            foreach (var item in hostsToRemove)
            {
                hostListToDeleteFrom.Hosts.Remove(item);
            }

            foreach (var item in foldersToRemove)
            {
                hostListToDeleteFrom.Subfolders.Remove(item);
            }
          
            hostListToDeleteFrom.Save();
        }

        /// <summary>
        /// Raises GlobalHostsDeleteStateChanged with false while a tree label editor is opening.
        /// The value is true again once the editor closes.
        /// </summary>
        private void GlobalHostsUltraTree_BeforeEnterEditMode(object sender, EventArgs e)
        {
            OnGlobalHostsDeleteStateChanged(false);
        }

        private void GlobalHostsUltraTree_BeforeExitEditMode(object sender, EventArgs e)
        {
            OnGlobalHostsDeleteStateChanged(true);
        }

        /// <summary>
        /// Uses the same local-copy pattern as OnUpdateToolbarIconsState, so a handler removed
        /// concurrently does not cause a NullReferenceException.
        /// </summary>
        private void OnGlobalHostsDeleteStateChanged(bool value)
        {
            EventHandler<ValueEventArgs<bool>> handler = GlobalHostsDeleteStateChanged;
            if (handler != null)
            {
                handler(this, new ValueEventArgs<bool>(value));
            }
        }

        /// <summary>
        /// Commits a folder rename typed into a right-pane item. The text is trimmed and validated.
        /// On failure the details are shown and both the edit and its changes are cancelled. The
        /// folder is saved only when the business object is dirty, so an unchanged name makes no
        /// server call and leaves ApplyChanges at its default. Any exception cancels the edit and
        /// goes to the application's exception dialog.
        /// </summary>
        private void GlobalHostsListView_ItemExitingEditMode(object sender, ItemExitingEditModeEventArgs e)
        {
            try
            {
                var entity = e.Item.Tag as HostEntity;
                if (entity != null)
                {
                    // The entity id is used as a folder id. This handler only sees folders because
                    // StartLabelEditOnGlobalHostListItem begins editing only on folder items.
                    var folderId = entity.Id;
                    var originalFolderName = entity.DisplayName;
                    var editedFolderName = e.Editor.CurrentEditText.Trim();
                    var detailsOfValidationFail = string.Empty;
                    if (!RoleHelper.GlobalHostLists.ValidateFolderName(editedFolderName, out detailsOfValidationFail))
                    {
                        ShowErrorDialog(detailsOfValidationFail);

                        e.Cancel = true;

                        e.ApplyChanges = false;

                        return;
                    }

                    _log.DebugFormat("RoleCentralServer: Renaming '{0}'(ID: {1}) folder to '{2}'.",
                                     originalFolderName, folderId.ToString(), editedFolderName);

                    var folderEntry = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(folderId);
                    folderEntry.FolderName = editedFolderName;
                    if (folderEntry.IsDirty)
                    {
                        folderEntry.Save();
                        _log.Debug("RoleCentralServer:  New folder saved successfully.");
                        e.ApplyChanges = true;
                        // The active tree node's children are reloaded so the renamed subfolder's
                        // node shows the new name in the left pane too.
                        RefreshActiveGlobalHostsFolder(globalHostsUltraTree.ActiveNode);
                    }

                    _log.DebugFormat("RoleCentralServer: Successfully renamed '{0}'(ID: {1}) folder to '{2}'.",
                                     originalFolderName, folderId.ToString(), editedFolderName);
                }
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                _log.Error("RoleCentralServer: Failed to rename folder.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// The root node is never put into edit mode. ValidateLabelEdit and the root's
        /// LabelEdit=False setting in RefreshTabGlobalHostList keep the same rule.
        /// </summary>
        private void StartLabelEditOnGlobalHostsTreeNode(UltraTreeNode folderNode)
        {
            bool isRootLevelNode = folderNode.IsRootLevelNode;
            if (!isRootLevelNode)
            {
                folderNode.BeginEdit();
            }
        }

        /// <summary>
        /// Only folder items may be renamed in the list; host items are ignored.
        /// </summary>
        private void StartLabelEditOnGlobalHostListItem(UltraListViewItem listViewItem)
        {
            var entity = listViewItem.Tag as HostEntity;
            if (entity != null && entity.Type == HostEntity.NodeType.Folder)
            {
                listViewItem.BeginEdit();
            }
        }

        /// <summary>
        /// Commits a folder rename typed into a tree node label. Root edits are cancelled. An
        /// invalid name is cancelled with StayInEditMode set, so the user can correct the text
        /// without starting over. A valid name is saved only if it changed. An exception cancels
        /// the edit and goes to the exception dialog.
        /// </summary>
        private void GlobalHostsUltraTree_ValidateLabelEdit(object sender, ValidateLabelEditEventArgs eventArgs)
        {
            try
            {
                bool isRootLevelNode = eventArgs.Node.IsRootLevelNode;
                if (isRootLevelNode)
                {
                    eventArgs.Cancel = true;
                    return;
                }

                var folderId = (Guid)eventArgs.Node.DataKey;
                var originalFolderName = eventArgs.OriginalText;
                var editedFolderName = eventArgs.LabelEditText.Trim();
                var detailsOfValidationFail = string.Empty;
                if (!RoleHelper.GlobalHostLists.ValidateFolderName(editedFolderName, out detailsOfValidationFail))
                {
                    ShowErrorDialog(detailsOfValidationFail);

                    eventArgs.Cancel = true;
                    eventArgs.StayInEditMode = true;

                    return;
                }

                _log.DebugFormat("RoleCentralServer: Renaming '{0}'(ID: {1}) folder to '{2}'.",
                                 originalFolderName, folderId.ToString(), editedFolderName);

                var folderEntry = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(folderId);
                folderEntry.FolderName = editedFolderName;
                if (folderEntry.IsDirty)
                {
                    folderEntry.Save();
                    _log.Debug("RoleCentralServer:  New folder saved successfully.");
                    eventArgs.StayInEditMode = false;
                }

                _log.DebugFormat("RoleCentralServer: Successfully renamed '{0}'(ID: {1}) folder to '{2}'.",
                                 originalFolderName, folderId.ToString(), editedFolderName);
            }
            catch (Exception ex)
            {
                eventArgs.Cancel = true;
                _log.Error("RoleCentralServer: Failed to rename folder.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }

        }

        /// <summary>
        /// When a tree node becomes active, the tab state is recomputed and the right pane is
        /// reloaded for that folder. A false result means the folder could not be fetched; the list
        /// has already been cleared and the resource message is shown.
        /// </summary>
        private void GlobalHostsUltraTree_AfterActivate(object sender, NodeEventArgs e)
        {            
            try
            {
               SetGlobalHostTabStateFromTree();
                bool result = RefreshGlobalHostList(e.TreeNode);
                if(!result)
                {
                    ShowErrorDialog(Resources.DWGUICODE_PN0_5);
                }
               OnUpdateToolbarIconsState();
            }
            catch(Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to populated global host list items for the selected folder.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }            
        }

        /// <summary>
        /// Takes the folder id from the node's DataKey and delegates to the Guid overload.
        /// </summary>
        private bool RefreshGlobalHostList(UltraTreeNode node)
        {
            var activeFolderId = (Guid)node.DataKey;
            bool result = RefreshGlobalHostList(activeFolderId);
            return result;            
        }

        /// <summary>
        /// Rebuilds the right pane for one folder. The list is cleared before the fetch, so a
        /// missing folder leaves it empty and returns false. The type column's sorting is turned
        /// off while items are added and restored at the end, and the main column keeps its own
        /// ascending sort. Each item's HostEntity tag carries activeFolderId as ParentId, which cut
        /// and paste later rely on.
        /// </summary>
        private bool RefreshGlobalHostList(Guid activeFolderId, Func<UltraListViewItem, string> orderFunc = null)
        {
            _log.WarnFormat("Refreshing list view by items from folder with ID [{0}].", activeFolderId.ToString());
            bool result = false;
            globalHostsListView.BeginUpdate();
            try
            {
                globalHostsListView.Items.Clear();
                var hostList = GetHostListByFolderId(activeFolderId);
                result = null != hostList;
                if (result)
                {
                    Sorting plainType = globalHostsListView.SubItemColumns["Key_Type Column"].Sorting;
                    globalHostsListView.SubItemColumns["Key_Type Column"].Sorting = Sorting.None;
                    var hostItems = new List<UltraListViewItem>();
                    foreach (var hostItem in hostList.Hosts.OrderBy(item => item.HostName))
                    {
                        // A host with display name "Web" and host name "srv01" shows as "Web
                        // (srv01)". A blank or whitespace display name shows just "srv01".
                        var itemName = string.IsNullOrWhiteSpace(hostItem.DisplayName)
                                           ? hostItem.HostName
                                           : string.Format("{0} ({1})", hostItem.DisplayName, hostItem.HostName);

                        var item = new UltraListViewItem
                        {
                            Key = hostItem.HostId.ToString(),
                            Value = itemName,
                        };

                        // Image 2 is the host icon in globalHostsImageList. Folders below use
                        // image 0, the closed folder icon.
                        item.Appearance.Image = 2;
                        item.Tag = HostEntity.Create(hostItem.HostId, activeFolderId, HostEntity.NodeType.Host, hostItem.GetDisplayName(), hostItem.IpAddress);

                        hostItems.Add(item);
                    }

                    globalHostsListView.Items.AddRange(hostItems.ToArray());

                    hostItems.ForEach(el =>
                    {
                        // The hidden type value, 0 for hosts and 1 for folders, is what the type
                        // column sorts on. It is written after the items are added to the list
                        // view that owns the "Key_Type Column" column.
                        el.SubItems["Key_Type Column"].Value = 0;
                    });

                    hostItems = new List<UltraListViewItem>();

                    foreach (var folderItem in hostList.Subfolders.OrderBy(item => item.FolderName))
                    {
                        var item = new UltraListViewItem
                        {
                            Key = folderItem.HostListId.ToString(),
                            Value = folderItem.FolderName
                        };

                        item.Appearance.Image = 0;
                        item.Tag = HostEntity.Create(folderItem.HostListId, activeFolderId, HostEntity.NodeType.Folder, folderItem.FolderName, "");

                        hostItems.Add(item);
                    }

                    globalHostsListView.Items.AddRange(hostItems.ToArray());

                    hostItems.ForEach(el =>
                    {
                        el.SubItems["Key_Type Column"].Value = 1;
                    });

                    globalHostsListView.SubItemColumns["Key_Type Column"].Sorting = plainType;
                }
            }
            finally
            {
                globalHostsListView.EndUpdate();
            }

            return result;
        }

        /// <summary>
        /// Returns null when the folder cannot be fetched, which callers treat as failure.
        /// Otherwise it returns a lazy sequence with one tree node per subfolder, each tagged with
        /// a HostEntity whose ParentId is parentFolderId. The sequence queries nothing more until
        /// it is enumerated.
        /// </summary>
        private IEnumerable<UltraTreeNode> GetGlobalHostFoldersByFolderId(Guid parentFolderId)
        {
            IEnumerable<UltraTreeNode> subFolders = null;

            var hostList = GetHostListByFolderId(parentFolderId);
            if (hostList != null)
            {
                var subfolders = hostList.Subfolders;
                subFolders = subfolders.Select(folder => HostEntity.Create(folder.HostListId, parentFolderId, HostEntity.NodeType.Folder, folder.FolderName, "").CreateUltraTreeNode(0, 1));
            }

            return subFolders;
        }

        /// <summary>
        /// Every folder lookup in these refresh paths goes through HostList.GetFolder; a null
        /// return means the folder is not available.
        /// </summary>
        private static HostList GetHostListByFolderId(Guid folderId)
        {
            return TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(folderId);
        }

        /// <summary>
        /// Re-raises the list view's KeyDown as this control's GlobalHostsListView_KeyDown event
        /// and keeps the original sender, so subscribers can handle keyboard shortcuts.
        /// </summary>
        private void GlobalHostsList_KeyDown(object sender, KeyEventArgs e)
        {
            EventHandler<KeyEventArgs> handler = GlobalHostsListView_KeyDown;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
            
        /// <summary>
        /// Same forwarding for the tree: its KeyDown is re-raised as GlobalHostsUltraTree_KeyDown
        /// with the original sender.
        /// </summary>
        private void GlobalHostsUltraTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            var handler = GlobalHostsUltraTree_KeyDown;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Any change in the list selection recomputes the tab state from the list and notifies the
        /// toolbar.
        /// </summary>
        private void GlobalHostsListView_ItemSelectionChanged(object sender, ItemSelectionChangedEventArgs e)
        {
            SetGlobalHostTabStateFromListView();
            OnUpdateToolbarIconsState();            
        }

        /// <summary>
        /// Subscribes the navigation, selection, mouse and keyboard handlers once, from the
        /// constructor. Label-editing handlers are subscribed separately in ConfigureHostListTree.
        /// </summary>
        private void AttachEvents()
        {
            //globalHostsUltraTree events
            globalHostsUltraTree.AfterActivate += GlobalHostsUltraTree_AfterActivate;
            globalHostsUltraTree.BeforeExpand += GlobalHostsUltraTree_BeforeExpand;
            globalHostsUltraTree.Enter += GlobalHostsUltraTree_Enter;
            globalHostsUltraTree.MouseDown += GlobalHostsUltraTree_MouseDown;

            globalHostsUltraTree.KeyDown += GlobalHostsUltraTreeView_KeyDown;
            globalHostsListView.ItemDoubleClick += GlobalHostsListView_ItemDoubleClick;
 
            //globalHostsListView events
            globalHostsListView.ItemSelectionChanged += GlobalHostsListView_ItemSelectionChanged;
            globalHostsListView.KeyDown += GlobalHostsList_KeyDown;
            globalHostsListView.MouseDown += GlobalHostsListView_MouseDown;

        }

        /// <summary>
        /// A right-click on a node activates and selects it, so the context menu acts on the
        /// clicked folder; activation in turn fires AfterActivate. A left-click on a node only
        /// recomputes the state and leaves activation to the tree itself. A click on empty tree
        /// space changes nothing.
        /// </summary>
        private void GlobalHostsUltraTree_MouseDown(object sender, MouseEventArgs e)
        {
            var tree = sender as UltraTree;
            var node = tree.GetNodeFromPoint(e.Location);

            if (e.Button == MouseButtons.Right)
            {
                if (node != null)
                {
                    // For better mouse experience the selection is changed
                    // only with right mouse click.
                    tree.ActiveNode = node;
                    node.Selected = true;
                } 
            }
            else if(node != null)
            {
                // Only set activenode upon left mouse click
                // Avoiding duplicate calls
                SetGlobalHostTabStateFromTree();
                OnUpdateToolbarIconsState();
            }
        }

        /// <summary>
        /// Right-clicks are handled here rather than left to the items' subcontrols. The clicked
        /// item is added to the selection, and the second argument is true unless Ctrl is held. It
        /// also becomes the active item. When exactly one item ends up selected, the state follows
        /// its type. A click outside any item sets Unselected. With several items selected the
        /// state is left to ItemSelectionChanged.
        /// </summary>
        private void GlobalHostsListView_MouseDown(object sender, MouseEventArgs e)
        {
            var list = sender as UltraListView;
            if (list != null)
            {
                // We need to handle the right-click events here because we're using subcontrols in our items.
                // if the subcontrol has a context menu that's hooked up things get out of whack when you right-click on them.
                var item = list.ItemFromPoint(e.Location);

                if ( item != null )
                {
                    if (e.Button == MouseButtons.Right )
                    {
                        // handle the selection
                        bool shift = (Control.ModifierKeys & Keys.Control) == Keys.Control;
                        list.SelectedItems.Add(item, !shift);

                        list.ActiveItem = item;
                    }

                    if (list.SelectedItems.Count == 1)
                    {
                        var folderEntity = item.Tag as HostEntity;
                        GlobalHostsTabState = folderEntity.Type == HostEntity.NodeType.Host ? GlobalHostsTabState.HostSelected : GlobalHostsTabState.FolderSelected;
                        OnUpdateToolbarIconsState();
                    }
                }
                else
                {
                    GlobalHostsTabState = GlobalHostsTabState.Unselected;
                    OnUpdateToolbarIconsState();
                }
            }
        }

        /// <summary>
        /// Builds the log text for a list of entries. Two entries give "[", then one line per entry
        /// such as "     Folder: 'A' (ID = {guid})," and then "]". The "B" format wraps each Guid
        /// in braces. Null or empty input gives "[empty]".
        /// </summary>
        private string DumpHostEntries(IList<HostEntity> entities)
        {
            StringBuilder builder = new StringBuilder("[");
            if ((entities != null) && (entities.Count != 0))
            {
                foreach (HostEntity entry in entities)
                {
                    builder.AppendLine();
                    switch (entry.Type)
                    {
                        case HostEntity.NodeType.Folder:
                            builder.Append("     Folder");
                            break;
                        case HostEntity.NodeType.Host:
                            builder.Append("     Host");
                            break;
                        default:
                            builder.Append("     Undefined");
                            break;
                    }
                    builder.AppendFormat(": '{0}' (ID = {1}),", entry.DisplayName, entry.Id.ToString("B"));
                }
                // Drops the trailing comma after the last entry. This runs only when at least one
                // entry was appended, so there is always a comma to remove.
                builder.Length--;
                builder.AppendLine();
            }
            else
            {
                builder.Append("empty");
            }

            builder.Append("]");
            return builder.ToString();
        }

        /// <summary>
        /// Produces a log line that lists every clipboard format, joined by a comma and a newline.
        /// Both a null data object and one with no formats give the default "No data in clipboard"
        /// text.
        /// </summary>
        private string DumpClipboardFormats(IDataObject itemsFromClipBoard)
        {
            string clipBoardDataDescription = "No data in clipboard";
            if (itemsFromClipBoard != null)
            {
                string[] clipboardFormats = itemsFromClipBoard.GetFormats();
                if ((clipboardFormats != null) &&
                    (0 < clipboardFormats.Length))
                {
                    clipBoardDataDescription = string.Format(
                        "Data of the following formats are present in clipboard:{0}{1}",
                        Environment.NewLine,
                        string.Join(string.Format(",{0}", Environment.NewLine), clipboardFormats));
                }
            }

            return clipBoardDataDescription;
        }

        /// <summary>
        /// Stops a cut folder from being pasted into itself or any of its descendants. The target
        /// id and the id of every ancestor, found by walking Parent through each node's HostEntity
        /// tag, are collected and intersected with the distinct ids of the folders being moved.
        /// Hosts are ignored. For example, cutting folder A and pasting into A/B gives ancestors
        /// [B, A, root]; A overlaps, so a warning is shown and false is returned.
        /// </summary>
        private bool ValidateTargetOfMoveOperation(Guid targetFolderId, UltraTreeNode parentNodeOfTarget, IEnumerable<HostEntity> itemsBeingMoved)
        {
            var orderedIds = new List<Guid>();

            // Assemble list of ancestors of the target.
            orderedIds.Add(targetFolderId);
            UltraTreeNode parNode = parentNodeOfTarget;
            while (null != parNode)
            {
                var itemData = (HostEntity)parNode.Tag;
                orderedIds.Add(itemData.Id);
                parNode = parNode.Parent;
            }
             
            IEnumerable<Guid> foldersBeingMovedIDs = 
                                    itemsBeingMoved
                                    .Where(testee => HostEntity.NodeType.Folder == testee.Type)
                                    .Select(source => source.Id)
                                    .Distinct(); // get rid of possible duplicates
            bool result = !foldersBeingMovedIDs.Intersect(orderedIds).Any(); //find if there are overlaps in pasted set and ancesstror list of the target
            if(!result)
            {
                _log.Warn("Global host list: target folder is invalid since one of the folders is moved to itself or to its subfolder.");
                ShowWarningDialog(Resources.DWGUICODE_AS0_47);
            }

            return result;                                   
        }

        /// <summary>
        /// Copies folders first, through CopySubfolder, counting only a true result. It then copies
        /// hosts, through CopyHostEntry, counting each call that does not throw. A failure on one
        /// item is logged and the loop continues, so the count can fall short of the input. With 3
        /// items and one folder copy returning false, 2 is returned and the caller reports a
        /// partial paste. Null or empty data returns 0.
        /// </summary>
        private int? PasteDataIntoTheFolder(List<HostEntity> data, Guid targetFolderId)
        {
            int? numOfProcessedItems = 0;
            if ((data != null) && (data.Count != 0))
            {
                _log.WarnFormat("Copying folders and host into folder with ID [{0}].", targetFolderId.ToString());

                var folders = data.Where(item => item.Type == HostEntity.NodeType.Folder).ToList();
                var hosts = data.Where(item => item.Type == HostEntity.NodeType.Host).ToList();

                foreach (var folder in folders)
                {
                    _log.WarnFormat("Copying folder with ID [{0}] into folder with ID [{1}].", folder.Id, targetFolderId.ToString());
                    try
                    {
                        bool result = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.CopySubfolder(folder.Id, folder.ParentId, targetFolderId);
                        if (result)
                        {
                            numOfProcessedItems++;
                        }
                    }
                    catch (Exception exc)
                    {
                        _log.Error(string.Format("Copying folder with ID [{0}] into folder with ID [{1}] has failed.",
                                                  folder.Id.ToString(), targetFolderId.ToString()), exc);
                    }
                }

                foreach (var host in hosts)
                {
                    _log.WarnFormat("Copying host with ID [{0}] into folder with ID [{1}].", host.Id, targetFolderId.ToString());
                    try
                    {
                        TelneLor.Server.RoleCentralServer.BusinessObjects.HostEntry.CopyHostEntry(host.Id, targetFolderId);
                        numOfProcessedItems++;
                    }
                    catch (Exception exc)
                    {
                        _log.Error(string.Format("Copying host with ID [{0}] into folder with ID [{1}] has failed.",
                                                  host.Id.ToString(), targetFolderId.ToString()), exc);
                    }
                }
            }
            return numOfProcessedItems;
        }


        /// <summary>
        /// Import from the Active Directory
        /// </summary>
        public void ImportADHosts()
        {
            // The import target is the active list item when the list has focus and that item is a
            // folder. Otherwise it is the active tree node's folder. A null active node or a
            // non-HostEntity tag throws and lands in the catch below.
            try
            {
                Guid? groupId = null;

                if (globalHostsListView.Focused && globalHostsListView.ActiveItem != null &&
                    ((HostEntity)globalHostsListView.ActiveItem.Tag).Type == HostEntity.NodeType.Folder)
                    groupId = ((HostEntity)globalHostsListView.ActiveItem.Tag).Id;
                else
                    groupId = ((HostEntity)globalHostsUltraTree.ActiveNode.Tag).Id;

                var dialog = new ImportHostsADForm(groupId);
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    var importedHosts = new List<object>(dialog.ImportedHosts.Cast<object>());

                    if (importedHosts.Count > 0)
                    {
                        // A successful import with at least one host rebuilds the tree from the
                        // global root and clears the list, so the imported hosts appear once the
                        // user navigates back to them.
                        RefreshTabGlobalHostList();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error occurred during refreshing view after new hosts importing from Active Directory.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        #region MessageDialogues

        /// <summary>
        /// The optional action runs before the box is shown. Every message uses the same resource
        /// caption and a single OK button.
        /// </summary>
        private void ShowMessageBox(string messageText, MessageBoxIcon messageIcon, Action messageHandler = null)
        {
            if (messageHandler != null)
            {
                messageHandler();
            }

            MessageBox.Show(
                messageText,
                    TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_10, MessageBoxButtons.OK,
                    messageIcon);
        }

        private void ShowErrorDialog(string message)
        {
            ShowMessageBox(message, MessageBoxIcon.Error);
        }

        private void ShowWarningDialog(string message)
        {
            ShowMessageBox(message, MessageBoxIcon.Warning);
        }
        #endregion

        /// <summary>
        /// Sets context menu.
        /// </summary>
        /// <param name="toolbarManager">
        /// Toolbar manager.
        /// </param>
        /// <param name="key">
        /// Menu key.
        /// </param>
        public void SetContextMenuUltra(UltraToolbarsManager toolbarManager, string key)
        {
            // The same context menu key is attached to both panes, so right-clicking either one
            // opens the same menu.
            toolbarManager.SetContextMenuUltra(globalHostsListView, key);
            toolbarManager.SetContextMenuUltra(globalHostsUltraTree, key);            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalHostListControl"/> class.
        /// </summary>
        public GlobalHostListControl()
        {            
            // The child controls must exist before AttachEvents subscribes to their events, which
            // is why this call comes first.
            InitializeComponent();
            
            AttachEvents();

            // Guid.Empty marks that no folder is buffered by a cut.
            bufferedByCutFolderIdentity = Guid.Empty;
        }        

        /// <summary>
        /// Exports global host list hosts.
        /// </summary>
        public void ExportGlobalHostListHosts()
        {
            // A failed license check throws and is reported by the catch below. The export dialog
            // is titled with the currently resolved folder's name, which is empty when none
            // resolves.
            try
            {
                _log.Info("RoleCentralServer: showing 'Export Hosts'dialog.");

                RoleHelper.GetLicenseOrThrowException();

                string outputFileName = string.Empty;

                var dialogTargetNode = ContextHostListFolderTreeNode;
                HostListFolderUIReference exportFolderReference = null;
                using (var exportDialog = new ExportHostsForm(GetHostListFolderReference().Name))
                {                    
                    var dialogResult = exportDialog.ShowDialog();
                    if (DialogResult.OK == dialogResult)
                    {
                        switch(exportDialog.Source)
                        {
                            case ExportHostsForm.Sources.AllHosts:
                                // AllHosts exports from the root of the active node's tree.
                                // SelectedFolder resolves the folder again after the dialog
                                // closes, through GetHostListFolderReference.
                                var rootNode = dialogTargetNode.RootNode;
                                exportFolderReference = new HostListFolderUIReference((Guid)rootNode.DataKey, rootNode.Text);
                                break;
                            case ExportHostsForm.Sources.SelectedFolder:
                                 var folderNodeOfTree = dialogTargetNode; 
                                 exportFolderReference = GetHostListFolderReference();
                                 break;
                            default:
                                // Any other source from the dialog is rejected here, so the export
                                // never starts with an unset folder reference.
                                throw new NotSupportedException("Specified host export source is not supported.");
                        }

                        outputFileName = exportDialog.FileName;
                    }
                    else
                    {
                        return;
                    }
                }

                using (var progressForm = new ProgressForm())
                {
                    progressForm.ProgressStyle = ProgressBarStyle.Marquee;
                    progressForm.CancelButtonEnabled = false;
                    progressForm.CancelButtonVisible = false;

                    // The folder is the one resolved from the source chosen in the dialog.
                    HostListFolderUIReference currentHostListFolder = exportFolderReference;
                    // The export runs as a task while a marquee progress form without a cancel
                    // button stays on screen.
                    var task = HostExportHelper.ExportToFile(currentHostListFolder.Id, currentHostListFolder.Name, outputFileName, _log);

                    // The continuation is posted to the UI thread's synchronization context, so it
                    // cannot run before progressForm.ShowDialog starts pumping messages. Its Hide
                    // therefore closes a dialog that is already open, and the result message is
                    // shown on the UI thread. This method must be called on the UI thread for that
                    // context to exist.
                    task.ContinueWith(task1 =>
                        {
                            progressForm.Hide();

                            if (task1.IsFaulted)
                            {
                                _log.Error("RoleCentralServer: Failed to export hosts.", task1.Exception);
                                AppExceptionHandler.ShowThreadExceptionDialog(task1.Exception, ExceptionHandler.PostExceptionAction.Continue);
                                return;
                            }

                            _log.Info("RoleCentralServer: Host export completed successfully.");
                            ShowMessageBox(Resources.DWGUICODE_AS0_11, MessageBoxIcon.Information);
                        }, 
                            TaskScheduler.FromCurrentSynchronizationContext());

                    progressForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to export hosts.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }       

        /// <summary>
        /// Renaming needs an active tree node even when the rename targets a list item. With tree
        /// focus the active node is edited, which the root refuses. Otherwise the active list item
        /// is edited if it is a folder.
        /// </summary>
        public void StartFolderRenaming()
        {
            if (globalHostsUltraTree.ActiveNode == null)
            {
                return;
            }

            if (globalHostsUltraTree.Focused)
            {
                StartLabelEditOnGlobalHostsTreeNode(globalHostsUltraTree.ActiveNode);
            }
            else if(globalHostsListView.ActiveItem != null)
            {
                StartLabelEditOnGlobalHostListItem(globalHostsListView.ActiveItem );
            }
        }

        /// <summary>
        /// Adds the new Host List folder .
        /// </summary>
        public void AddHostListFolder()
        {
            // Adds a subfolder under the folder GetHostListFolderReference resolves: the
            // highlighted list folder, the active tree folder, or nothing. The name comes from the
            // dialog, the folder is created through Subfolders.Add, and one Save persists it.
            _log.Debug("RoleCentralServer: Preparing to show 'Add Folder' dialog.");
            try
            {
                RoleHelper.GetLicenseOrThrowException();

                // The active tree node is captured before the dialog opens and is the node
                // refreshed and expanded afterwards. When the parent came from the list view, this
                // node is that folder's tree parent, and the refresh reloads its subfolders and
                // list.
                var folderNode = ContextHostListFolderTreeNode;

                // Before we go any further, ensure we HAVE a folder id to add new folder to...                
                HostListFolderUIReference parentFolderReference = GetHostListFolderReference();

                if (parentFolderReference == null)
                {
                    throw new Exception("No parent folder is selected in the host list folders tree.");
                }

                _log.DebugFormat("RoleCentralServer: Showing 'Add Folder' dialog to add a subfolder to the '{0}' (ID:{1}) folder.", parentFolderReference.Name, parentFolderReference.Id.ToString());
                using (var resolvingDialog = new AddOrEditHostListFolderForm(parentFolderReference.Name))
                {
                    var diagresult = resolvingDialog.ShowDialog();

                    if (DialogResult.OK == diagresult)
                    {
                        var newFolderName = resolvingDialog.FolderName;
                        _log.DebugFormat("RoleCentralServer:  Saving new '{0}' folder.", newFolderName);

                        var parentFolder = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(parentFolderReference.Id);
                        if (parentFolder == null)
                        {
                            _log.ErrorFormat("RoleCentralServer: Folder with ID [{0}] does not exist.", parentFolderReference.Id);
                            MessageBox.Show(Properties.Resources.DWGUICODE_PN0_5,
                                            Properties.Resources.DWGUICODE_OK0_10,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Exclamation);

                            return;
                        }

                        parentFolder.Subfolders.Add(newFolderName);
                        parentFolder.Save();

                        _log.Debug("RoleCentralServer:  New folder saved successfully.");

                        GlobalHostListRefreshSubNodesAndListView(folderNode);

                        folderNode.Expanded = true;
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to add host list folder.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Adds new global host.
        /// </summary>
        public void AddNewGlobalHost()
        {
            // The dialog collects host name, alias and protocol. The target folder is the resolved
            // folder reference, or the active tree node's folder when that reference is empty. For
            // example, with a host highlighted in the list the state is HostSelected, the
            // reference is Guid.Empty, and the host goes into the active tree folder.
            _log.DebugFormat("RoleCentralServer: Showing 'Add host' dialog.");
            try
            {
                RoleHelper.GetLicenseOrThrowException();

                var resolvingDialog = new AddOrEditGlobalHostForm();
                var dialogResult = resolvingDialog.ShowDialog();

                if (dialogResult == DialogResult.OK)
                {
                    var folderNode = ContextHostListFolderTreeNode;

                    Guid folderId = GetHostListFolderReference().Id;
                    if (folderId == Guid.Empty)
                    {
                        folderId = (Guid)folderNode.DataKey;
                    }

                    _log.InfoFormat(
                        "RoleCentralServer: Adding new global host entry with host name [{0}], alias [{1}], protocol type [{2}] to folder [{3}] with ID [{4}].",
                        resolvingDialog.HostName, resolvingDialog.Alias, resolvingDialog.ProtocolType, folderNode.Text, folderId.ToString());
                    

                    var folder = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(folderId);

                    if (folder == null)
                    {
                        _log.ErrorFormat("RoleCentralServer: Folder with ID [{0}] does not exist.", folderId);
                        MessageBox.Show(Properties.Resources.DWGUICODE_PN0_5,
                                        Properties.Resources.DWGUICODE_OK0_10,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);

                        return;
                    }

                    // Hosts.Add returns the new entry, and its HostId is used after the refresh to
                    // select the new host in the list.
                    var host = folder.Hosts.Add(resolvingDialog.HostName, resolvingDialog.Alias, string.Empty, resolvingDialog.ProtocolType);

                    folder.Save();

                    // The tree node for the target folder is activated if it is loaded. The list
                    // is then rebuilt explicitly for the folder id, because the host may have gone
                    // into a folder other than the one shown.
                    var activeNode = globalHostsUltraTree.GetNodeByKey(folderId);
                    if(activeNode != null)
                    {
                        globalHostsUltraTree.ActiveNode = activeNode;
                    }

                    RefreshGlobalHostList(folderId);                        
                    SelectGlobalListViewHost(host);

                    OnUpdateToolbarIconsState();
                }
            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to add new global host.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        public void SortHostListByIp()
        {
            // Ascending order on the hidden type value puts hosts (0) before folders (1).
            globalHostsListView.SubItemColumns["Key_Type Column"].Sorting = Sorting.Ascending;
        }

        public void SortHostListByFolderFirst()
        {
            // Descending order on the type value puts folders (1) before hosts (0).
            globalHostsListView.SubItemColumns["Key_Type Column"].Sorting = Sorting.Descending;
        }

        public void GlobalHostImport()
        {
            // Importing from a file requires the active tree node to hold a folder entity.
            // Otherwise only a warning is logged. A null active node throws into the catch below.
            try
            {
                var folderEntity = globalHostsUltraTree.ActiveNode.Tag as HostEntity;

                if (folderEntity != null && folderEntity.Type == HostEntity.NodeType.Folder)
                {
                    var importDialog = new ImportHostListsForm(folderEntity.Id);

                    // When the import completes, the active node's subfolders are reloaded only if
                    // it is expanded. The list is always rebuilt for the folder captured when the
                    // dialog opened, even if another node became active since.
                    importDialog.OnImportCompleted += (dialogS, dialogE) =>
                                                        {
                                                            try
                                                            {
                                                                if (globalHostsUltraTree.ActiveNode.Expanded)
                                                                {
                                                                    RefreshActiveGlobalHostsFolder(globalHostsUltraTree.ActiveNode);
                                                                }                                                            

                                                                RefreshGlobalHostList(folderEntity.Id);
                                                            }
                                                            catch( Exception ex)
                                                            {
                                                                _log.ErrorFormat("Error occurred during hosts refresh after import from file. Message: {0}. Stack trace: {1}", ex.Message, ex.StackTrace);
                                                                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
                                                            }
                                                        };

                            importDialog.ShowDialog();
                }
                else
                {
                    _log.Warn( "globalHostsUltraTree.ActiveNode.Tag cannot be converted to HostEntity type or NodeType is not a Folder.");
                }
            }
            catch( Exception ex)
            {
                _log.ErrorFormat("Error occurred during hosts import from file. Message: {0}. Stack trace: {1}", ex.Message, ex.StackTrace);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        public void GlobalHostPaste()
        {
            // A paste copies the clipboard entries into the active tree folder. After a cut that
            // copied every item, it also deletes the sources.
            _log.Warn("Global host list paste operation.");
            try
            {
                // Pasting clears the cut buffer, so double-click navigation into that folder id
                // works again.
                bufferedByCutFolderIdentity = Guid.Empty;

                IDataObject itemsFromClipBoard = Clipboard.GetDataObject();

            	List<HostEntity> pasteViewItems = null;

            	if ( itemsFromClipBoard != null)
                {
                    _log.Debug(DumpClipboardFormats(itemsFromClipBoard));

                    // The entries are read back in the control's own clipboard format. Anything
                    // else on the clipboard gives null and the paste is skipped.
                    pasteViewItems = itemsFromClipBoard.GetData(GlobalHostsListClipboardFormat) as List<HostEntity>;
                }
                else
                {
                    _log.Info("Global host list: paste operation skipped since clipboard is empty.");
                    return;
                }

                if (pasteViewItems == null)
                {
                    _log.Info("Global host list: paste operation skipped since there are no host list entries in the clipboard.");
                    return;
                }

                if (pasteViewItems.Count == 0)
                {
                    _log.Info("Global host list: paste operation skipped since the list of host list entries in the clipboard is empty.");
                    return;
                }

                // The number of entries on the clipboard is kept to compare with the number
                // actually copied.
                int numOfPastedItems = pasteViewItems.Count;
                _log.DebugFormat("Global host list: paste operation detected {0} items to paste: {1}.",
                                numOfPastedItems.ToString(), DumpHostEntries(pasteViewItems));

                // The count stays null when a cut is rejected by the move check; in that case
                // nothing is reported as a partial paste and no source is deleted.
                int? numOfProcessedItems = null;

                // The paste always lands in the active tree node's folder. Without an active node
                // carrying a HostEntity, nothing happens.
                UltraTreeNode folderNode = globalHostsUltraTree.ActiveNode;
                
                var activeTreeEntryData = folderNode == null ? null : folderNode.Tag as HostEntity;
                if (activeTreeEntryData == null)
                {
                    // UltraTree doesn't have an ActiveNode, ignore.
                    return;
                }

                Guid pasteTargetFolderId = Guid.Empty;
                UltraTreeNode pasteTargetParentNode = null;

                // Both branches choose the same target folder, the active tree node. They differ
                // only in the node passed to the ancestor check: the active node itself for a
                // list-view paste, its parent for a tree paste. Even with a list folder active,
                // data goes into the tree's folder, not into that item.
                if ((globalHostsListView.Focused) && (globalHostsListView.ActiveItem != null) 
                                                  && (GlobalHostsTabState != GlobalHostsTabState.Unselected) )
                {
                    // The only way to paste into the List View, the right pane, is selecting item and pressing CTRL+V.
                    var activeListViewEntryData = globalHostsListView.ActiveItem.Tag;
                    _log.Warn("Global host list: paste data into list view.");
                    pasteTargetFolderId = activeTreeEntryData.Id;
                    pasteTargetParentNode = globalHostsUltraTree.ActiveNode;                       
                }
                else
                {
                    // Paste to the selected folder
                    _log.Warn("Global host list: paste data into tree view.");                        
                    pasteTargetFolderId = activeTreeEntryData.Id;
                    pasteTargetParentNode = folderNode.Parent;
                }                

                // The ancestor check runs only for a cut; a copy skips it.
                bool shouldRoceedPasting = (ClipboardOperations.Cut != operation)
                                        || ValidateTargetOfMoveOperation(pasteTargetFolderId, pasteTargetParentNode, pasteViewItems);
                if (shouldRoceedPasting)
                {
                    numOfProcessedItems = PasteDataIntoTheFolder(pasteViewItems, activeTreeEntryData.Id);                        
                }

                _log.DebugFormat("Global host list: pasted {0} items of {1}.", numOfProcessedItems.HasValue ? numOfProcessedItems.Value.ToString() : "0",
                                                                               pasteViewItems.Count.ToString());
                bool displayedSomething = false;
                if (numOfProcessedItems.HasValue)
                {
                    // If fewer items were copied than were on the clipboard, an error is shown and
                    // the clipboard is cleared. Sources are never deleted in this case, so a
                    // failed cut leaves the originals in place.
                    if (numOfProcessedItems.Value < numOfPastedItems)
                    {
                        ShowErrorDialog(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_AS0_12);
                        Clipboard.Clear();
                        displayedSomething = true;
                    }

                    // A cut is carried out as a copy into the target followed by deleting the
                    // source items, once every item has been copied.
                    else if (operation == ClipboardOperations.Cut)
                    {
                        // A cut is completed only after every item was copied. The sources are
                        // deleted and the clipboard is cleared, so a second paste cannot copy
                        // items that no longer exist. After a copy the clipboard is kept, so the
                        // same items can be pasted again.
                        _log.Warn( "Removing data, end of cut operation.");
                        RemoveGlobalHostsData(pasteViewItems);
                        Clipboard.Clear();
                    }
                }

                // Both panes are reloaded for the active folder. The generic folder message is
                // shown only when this fails and no partial-paste error was already displayed.
                var refreshedTree = GlobalHostListRefreshSubNodesAndListView(globalHostsUltraTree.ActiveNode);
                if (!refreshedTree && !displayedSomething)
                {
                    ShowErrorDialog(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_PN0_5);
                }

            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to paste global host list items into a folder.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        public void EditSelectedGlobalHost()
        {
            // Edits the first selected list item as a host. An empty selection throws on the index
            // and is reported by the catch. A selected item without a HostEntity tag shows a
            // message and stops.
            _log.DebugFormat("RoleCentralServer: Showing 'Edit host' dialog.");
            try
            {
                RoleHelper.GetLicenseOrThrowException();

                var selectedItem = globalHostsListView.SelectedItems[0];
                var selectedItemEntity = selectedItem.Tag as HostEntity;


                Guid selectedHostId;
                if(selectedItemEntity != null)
                {
                    selectedHostId = selectedItemEntity.Id;
                }
                else
                {
                    MessageBox.Show(Properties.Resources.DWGUICODE_PN0_6,
                                    Properties.Resources.DWGUICODE_OK0_10,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    return;
                }

                var selectedItemText = selectedItem.Text;

                // The host is looked up by id inside the active tree folder, because the list only
                // shows that folder's contents. If another user or action removed the host, a
                // message naming the item's text is shown instead of the dialog.
                var folderNode = ContextHostListFolderTreeNode;
                var folderId = (Guid)folderNode.DataKey;

                _log.InfoFormat("RoleCentralServer: Getting host [{0}] with ID [{1}] in folder [{2}] with ID [{3}].",
                                selectedItemText, selectedHostId, folderNode.Text, folderId);
                    
                var folder = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetFolder(folderId);
                if (folder == null)
                {
                    _log.ErrorFormat("RoleCentralServer: Folder with ID [{0}] does not exist.", folderId);
                    MessageBox.Show(Properties.Resources.DWGUICODE_PN0_5,
                                    Properties.Resources.DWGUICODE_OK0_10,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);

                    return;
                }

                var hostEntry = folder.Hosts.FirstOrDefault(folderHost => folderHost.HostId == selectedHostId);
                if (hostEntry != null)
                {
                    _log.InfoFormat("RoleCentralServer: Showing edit host dialog for host with host name [{0}], alias [{1}] and protocol type [{2}]", 
                                     hostEntry.HostName, hostEntry.DisplayName, hostEntry.Protocol);
                    var resolvingDialog = new AddOrEditGlobalHostForm(hostEntry.HostId, hostEntry.HostName, hostEntry.DisplayName, hostEntry.Protocol);
                    var diagResult = resolvingDialog.ShowDialog();

                    if (diagResult == DialogResult.OK)
                    {
                        _log.InfoFormat("RoleCentralServer: Set edited information to global host object for host with host name [{0}], alias [{1}] and protocol type [{2}]",
                                        hostEntry.HostName, hostEntry.DisplayName, hostEntry.Protocol);
                        hostEntry.HostName = resolvingDialog.HostName;
                        hostEntry.DisplayName = resolvingDialog.Alias;
                        hostEntry.Protocol = resolvingDialog.ProtocolType;

                        // The edited values are copied onto the entry, and the folder is saved
                        // only if the entry became dirty. Saving the folder persists its modified
                        // host. The list is then rebuilt and the edited host reselected.
                        if (hostEntry.IsDirty)
                        {
                            _log.Info( "RoleCentralServer: Saving updated host information.");
                            folder.Save();

                            RefreshGlobalHostList(folderId);
                            SelectGlobalListViewHost(hostEntry);
                            OnUpdateToolbarIconsState();
                        }
                        else
                        {
                            _log.Debug( "RoleCentralServer: No changes made.");
                        }
                    }
                }
                else
                {
                    _log.InfoFormat("RoleCentralServer: The selected global host [{0}] with ID [{1}] no longer exists in active folder [{2}] with ID [{3}].",
                                    selectedItemText, selectedHostId, folderNode.Text, folderId);
                    MessageBox.Show(string.Format(Resources.DWGUICODE_PN0_7, selectedItemText), Resources.DWGUICODE_OK0_10,
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to edit existing global host.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        public void DeleteSelectedGlobalHostOrFolder()
        {
            // Deletion needs a valid license and a Yes on the confirmation box. With list focus,
            // the selected right-pane items are deleted. Otherwise the active tree folder itself
            // is deleted.
            try
            {
                RoleHelper.GetLicenseOrThrowException();

                DialogResult dialogResult =
                    MessageBox.Show(TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_PN0_8,
                                    TelneLor.Server.AdminConsole.Properties.Resources.DWGUICODE_OK0_10,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question);
                if (dialogResult == DialogResult.Yes)
                {
                    if (globalHostsListView.Focused)
                    {
                        DeleteSelectedGlobalHostListHostsRightPane();
                    }
                    else
                    {
                        DeleteSelectedGlobalHostListFolderLeftPane();
                    }
                }
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication failures with the service get a dedicated resource message. Every
                // other exception goes to the general exception dialog.
                _log.Error("RoleCentralServer: Failed to delete selected global host.", ex);
                Utils.ShowAppErrorMessage(Resources.DWLIBCODE_JK0_1);
            }
            catch (Exception ex)
            {
                _log.Error("RoleCentralServer: Failed to delete selected global host.", ex);
                AppExceptionHandler.ShowThreadExceptionDialog(ex, ExceptionHandler.PostExceptionAction.Continue);
            }
        }

        /// <summary>
        /// Enables label editing in the tree with names capped at 128 characters, and keeps nodes
        /// sorted ascending. It also subscribes the rename handlers for both panes and the
        /// edit-mode events. Each call subscribes them again, so a second call would make every
        /// rename and edit-mode event run twice.
        /// </summary>
        public void ConfigureHostListTree()
        {
            // Setup Label Editing & Editor
            globalHostsUltraTree.Override.LabelEdit = DefaultableBoolean.True;
            var editor = new UltraTextEditor();
            editor.MaxLength = 128;
            globalHostsUltraTree.Override.EditorComponent = editor;
            globalHostsUltraTree.Override.Sort = SortType.Ascending;
            globalHostsUltraTree.ValidateLabelEdit += GlobalHostsUltraTree_ValidateLabelEdit;
            
            globalHostsListView.ItemExitingEditMode += GlobalHostsListView_ItemExitingEditMode;

            globalHostsUltraTree.EditorResolved.BeforeEnterEditMode += GlobalHostsUltraTree_BeforeEnterEditMode;
            globalHostsUltraTree.EditorResolved.BeforeExitEditMode += GlobalHostsUltraTree_BeforeExitEditMode;
        }

        /// <summary>
        /// Replaces the whole tree with a single root node built from the global root folder, with
        /// label editing disabled so it cannot be renamed. It clears the list. Subfolders appear
        /// only when the root is expanded, through BeforeExpand.
        /// </summary>
        public void RefreshTabGlobalHostList()
        {
            // Make an Ultra Tree Node For the Root Entity
            // get all the objects behind the folders list.

            var clientFolderList = TelneLor.Server.RoleCentralServer.BusinessObjects.HostList.GetGlobalRoot();

            var clientEntry = HostEntity.Create(clientFolderList.HostListId, clientFolderList.ParentId, HostEntity.NodeType.Folder, clientFolderList.FolderName, string.Empty);

            var node = clientEntry.CreateUltraTreeNode(0, 1);
            node.Override.LabelEdit = DefaultableBoolean.False;

            // Clear the nodes...
            globalHostsUltraTree.Nodes.Clear();

            // Add the node, tagged with the Entity.
            globalHostsUltraTree.Nodes.Add(node);

            // Clear the Full List View...
            globalHostsListView.Items.Clear();
            globalHostsListView.ForceShowLassoSelectionRectangle = true;
        }

        /// <summary>
        /// A cut first copies the selection to the clipboard, then removes it from the panes only;
        /// server data is untouched until a paste finishes the move. If the user never pastes, the
        /// items reappear on the next refresh. With tree focus, a node whose Tag is not a
        /// HostEntity returns before Cut is recorded, leaving the operation as Copy.
        /// </summary>
        public void GlobalHostCut()
        {
            _log.Warn("Global host list cut operation.");

            GlobalHostCopy();

            if (globalHostsUltraTree.Focused)
            {
                if (!(globalHostsUltraTree.ActiveNode.Tag is HostEntity)) return;
                var currentFolderIdentity = ((HostEntity) globalHostsUltraTree.ActiveNode.Tag).Id;
                UltraTreeNode currentFolderParentNode = globalHostsUltraTree.ActiveNode.Parent;

                globalHostsUltraTree.BeginUpdate();
                // The cut folder's node leaves the tree at once. Its id is buffered, and the
                // parent node becomes active, which reloads the list for the parent.
                globalHostsUltraTree.ActiveNode.Remove();
                globalHostsUltraTree.EndUpdate();

                bufferedByCutFolderIdentity = currentFolderIdentity;  // Buffer cut folder identifier to avoid its expanding due to double click over items in the list view.

                globalHostsUltraTree.ActiveNode = currentFolderParentNode;
                SetGlobalHostTabStateFromTree();
                OnUpdateToolbarIconsState();
            }
            else
            {
                // The selection is copied into a list before items are removed, so the loop does
                // not enumerate the selection it is changing.
                var selectedItems = globalHostsListView.SelectedItems.All.Cast<UltraListViewItem>().ToList();

                globalHostsListView.BeginUpdate();
                foreach (var selectedItem in selectedItems)
                {
                    globalHostsListView.Items.Remove(selectedItem);
                }
                globalHostsListView.EndUpdate();

                globalHostsUltraTree.BeginUpdate();

                var selectedListViewItemsEntities = selectedItems.Select(item => item.Tag).Cast<HostEntity>();
                IEnumerable<Guid> removedfromListViewFolders = selectedListViewItemsEntities.Select(item => item.Id); // Gather reference info for folders removed from the list view.

                // Folders cut from the list also have nodes in the tree, looked up by id. Null
                // matches, such as hosts or folders whose node is not loaded, are dropped. The
                // lazy query is materialized before any node is removed.
                IEnumerable<UltraTreeNode> matchedNodes = removedfromListViewFolders.Select(id => globalHostsUltraTree.GetNodeByKey(id));
                var treeItemsToRemove = matchedNodes.Where(a => a != null).ToList();
                foreach (UltraTreeNode itemToRemove in treeItemsToRemove)
                {
                    itemToRemove.Remove();
                }

                globalHostsUltraTree.EndUpdate();                
            }

            // Setting Cut last matters, because the GlobalHostCopy call above has just set Copy.
            operation = ClipboardOperations.Cut;            
        }

        /// <summary>
        /// Puts the selected entries on the clipboard: selected tree nodes when the tree has focus,
        /// otherwise selected list items. Every tag must be a HostEntity, or the cast throws. An
        /// empty selection still replaces the clipboard with an empty list, which a later paste
        /// skips.
        /// </summary>
        public void GlobalHostCopy()
        {
            _log.Warn("Global host list copy operation.");

            var idbuilder = new StringBuilder();
            List<HostEntity> itemsToPaste = null;
            
            if (globalHostsUltraTree.Focused )
            {
                idbuilder.Append("Global host list: Copying entries from tree, ");
                itemsToPaste = globalHostsUltraTree.SelectedNodes.All.Cast<UltraTreeNode>().Select(item => item.Tag).Cast<HostEntity>().ToList();
            }
            else
            {
                idbuilder.Append("Global host list: Copying entries from list view, ");
                itemsToPaste = globalHostsListView.SelectedItems.Select(item => item.Tag).Cast<HostEntity>().ToList();
            }

            idbuilder.AppendFormat("{0} items: {1}.", itemsToPaste.Count.ToString(), DumpHostEntries(itemsToPaste));
            _log.Debug(idbuilder.ToString());
            
            Clipboard.SetData(GlobalHostsListClipboardFormat, itemsToPaste);
            operation = ClipboardOperations.Copy;
        }

        /// <summary>
        /// Gets or sets the global hosts tab state.
        /// </summary>
        /// <value>
        /// The global hosts tab state.
        /// </value>
        public GlobalHostsTabState GlobalHostsTabState { get; set; }
        
        /// <summary>
        /// Gets or sets the cancellation token.
        /// </summary>
        /// <value>
        /// The cancellation token.
        /// </value>
        public CancellationToken CancellationToken { get; set; }
        #region Properties
        /// <summary>
        /// Most operations treat the tree's active node as the current folder. It is null when
        /// nothing is active, and callers that read DataKey from it then throw into their own
        /// exception handlers.
        /// </summary>
        private UltraTreeNode ContextHostListFolderTreeNode
        {
            get { return globalHostsUltraTree.ActiveNode; }
        }

        /// <summary>
        /// Exposes the splitter between the tree and the list so the hosting form can read or
        /// restore it; its initial value is 390.
        /// </summary>
        public int SplitContainerSplitterDistance
        {
            get { return splitContainer14.SplitterDistance; }
            set { splitContainer14.SplitterDistance = value; }
        }
        
        #region Global event we raise
        /// <summary>
        /// Raised with the list view as sender for every key pressed in the right pane.
        /// </summary>
        public event EventHandler<KeyEventArgs> GlobalHostsListView_KeyDown;
        /// <summary>
        /// Raised with the tree as sender for every key pressed in the left pane.
        /// </summary>
        public event EventHandler<KeyEventArgs> GlobalHostsUltraTree_KeyDown;
        /// <summary>
        /// Raised after any change in tab state or content that can affect which toolbar commands
        /// apply.
        /// </summary>
        public event EventHandler UpdateToolbarIconsState;
        /// <summary>
        /// Carries false while a tree label editor is open and true when it closes.
        /// </summary>
        public event EventHandler<ValueEventArgs<bool>> GlobalHostsDeleteStateChanged;
        #endregion
        #endregion


        #region from Globald Designer

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing the components container releases the image list created with it.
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
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinTree.Override ultraTreeOverride1 = new Infragistics.Win.UltraWinTree.Override();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalHostListControl));
            Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn typeSubItemColumn = new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn("Key_Type Column");
            this.splitContainer14 = new System.Windows.Forms.SplitContainer();
            this.globalHostsUltraTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.globalHostsImageList = new System.Windows.Forms.ImageList(this.components);
            this.globalHostsListView = new Infragistics.Win.UltraWinListView.UltraListView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer14)).BeginInit();
            this.splitContainer14.Panel1.SuspendLayout();
            this.splitContainer14.Panel2.SuspendLayout();
            this.splitContainer14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsUltraTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsListView)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer14
            // 
            this.splitContainer14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer14.Location = new System.Drawing.Point(0, 0);
            this.splitContainer14.Name = "splitContainer14";
            // 
            // splitContainer14.Panel1
            // 
            this.splitContainer14.Panel1.Controls.Add(this.globalHostsUltraTree);
            // 
            // splitContainer14.Panel2
            // 
            this.splitContainer14.Panel2.Controls.Add(this.globalHostsListView);
            this.splitContainer14.Size = new System.Drawing.Size(786, 475);
            this.splitContainer14.SplitterDistance = 390;
            this.splitContainer14.TabIndex = 1;
            // 
            // globalHostsUltraTree
            // 
            this.globalHostsUltraTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.globalHostsUltraTree.ImageList = this.globalHostsImageList;
            this.globalHostsUltraTree.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.globalHostsUltraTree.Location = new System.Drawing.Point(0, 0);
            this.globalHostsUltraTree.Name = "globalHostsUltraTree";
            this.globalHostsUltraTree.NodeConnectorColor = System.Drawing.SystemColors.ControlDark;
            ultraTreeOverride1.NodeDoubleClickAction = Infragistics.Win.UltraWinTree.NodeDoubleClickAction.ToggleExpansionWhenExpansionIndicatorVisible;
            ultraTreeOverride1.ShowExpansionIndicator = Infragistics.Win.UltraWinTree.ShowExpansionIndicator.CheckOnDisplay;
            this.globalHostsUltraTree.Override = ultraTreeOverride1;
            this.globalHostsUltraTree.Size = new System.Drawing.Size(390, 475);
            this.globalHostsUltraTree.TabIndex = 1;
            // 
            // globalHostsImageList
            // 
            this.globalHostsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("globalHostsImageList.ImageStream")));
            this.globalHostsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.globalHostsImageList.Images.SetKeyName(0, "Folder_icon_16x16.png");
            this.globalHostsImageList.Images.SetKeyName(1, "Folder_opend_icon_16x16.png");
            this.globalHostsImageList.Images.SetKeyName(2, "Hosts_icon16x16.png");
            // 
            // globalHostsListView
            // 
            this.globalHostsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.globalHostsListView.Location = new System.Drawing.Point(0, 0);
            this.globalHostsListView.MainColumn.Key = "Key_Main Column";
            this.globalHostsListView.MainColumn.Sorting = Infragistics.Win.UltraWinListView.Sorting.Ascending;
            this.globalHostsListView.Name = "globalHostsListView";
            this.globalHostsListView.Size = new System.Drawing.Size(392, 475);
            typeSubItemColumn.Key = "Key_Type Column";
            this.globalHostsListView.SubItemColumns.AddRange(new Infragistics.Win.UltraWinListView.UltraListViewSubItemColumn[] {
            typeSubItemColumn});
            this.globalHostsListView.TabIndex = 0;
            this.globalHostsListView.Text = "ultraListView1";
            this.globalHostsListView.View = Infragistics.Win.UltraWinListView.UltraListViewStyle.Details;
            this.globalHostsListView.ViewSettingsDetails.ImageList = this.globalHostsImageList;
            this.globalHostsListView.ViewSettingsIcons.ImageList = this.globalHostsImageList;
            this.globalHostsListView.ViewSettingsList.ImageList = this.globalHostsImageList;
            // 
            // GlobalHostListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer14);
            this.Name = "GlobalHostListControl";
            this.Size = new System.Drawing.Size(786, 475);
            this.splitContainer14.Panel1.ResumeLayout(false);
            this.splitContainer14.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer14)).EndInit();
            this.splitContainer14.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsUltraTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.globalHostsListView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Panel1 holds the folder tree and Panel2 holds the host and subfolder list; both fill
        /// their panels.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer14;
        private Infragistics.Win.UltraWinTree.UltraTree globalHostsUltraTree;
        private Infragistics.Win.UltraWinListView.UltraListView globalHostsListView;
        /// <summary>
        /// Image index 0 is the closed folder icon, 1 the opened folder icon and 2 the host icon.
        /// RefreshGlobalHostList uses 0 for folders and 2 for hosts.
        /// </summary>
        private System.Windows.Forms.ImageList globalHostsImageList;
        private System.ComponentModel.IContainer components;


        #endregion from Globald Designer
    }
}
