// Stand-in for Infragistics.Win.UltraWinTree (UltraTree over TreeView, nodes, overrides, activation and label editing): written from this product's callers; not the library's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinEditors;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Keeps a tree of UltraTreeNode objects alongside a Windows Forms TreeView. Each visible node
    /// is mirrored into a TreeNode whose Tag points back to it, so nodes, visibility, sort order
    /// and expansion live in the node objects and are pushed to the view. Override settings are
    /// resolved by walking from a node up through its parents to the tree's own Override, and any
    /// change on an Override re-applies appearance and sort order. TreeView selection, expansion
    /// and label-edit events become activation, expansion and ValidateLabelEdit events, and a
    /// counter silences them while the code changes the selection itself. In Infragistics,
    /// UltraTree draws its own nodes and does not derive from TreeView; this stub inherits
    /// TreeView, so row layout, images and text editing come from that control.
    /// </summary>
    public enum SortType
    {
        Default = 0,
        None,
        Ascending,
        Descending
    }

    public enum NodeDoubleClickAction
    {
        Default = 0,
        None,
        ToggleExpansion,
        ToggleExpansionWhenExpansionIndicatorVisible
    }

    public enum ShowExpansionIndicator
    {
        Default = 0,
        Always,
        Never,
        CheckOnDisplay,
        CheckOnExpand
    }

    public enum CellClickAction
    {
        Default = 0,
        ActivateCell,
        EditCell,
        SelectNodeOnly
    }

    public enum SelectType
    {
        Default = 0,
        None,
        Single,
        Extended,
        SingleAutoDrag,
        ExtendedAutoDrag
    }

    /// <summary>
    /// Settings for a tree or a node and its descendants.
    /// </summary>
    public class Override
    {
        private Appearance nodeAppearance;
        private Appearance selectedNodeAppearance;
        private Appearance expandedNodeAppearance;
        private Appearance activeNodeAppearance;
        private Appearance hotTrackingNodeAppearance;
        private DefaultableBoolean labelEdit;
        private SortType sort;
        private IComparer sortComparer;
        private int itemHeight;

        internal event EventHandler Changed;

        public Appearance NodeAppearance
        {
            get { return nodeAppearance ?? (NodeAppearance = new Appearance()); }
            set { SetAppearance(ref nodeAppearance, value); }
        }

        public Appearance SelectedNodeAppearance
        {
            get { return selectedNodeAppearance ?? (SelectedNodeAppearance = new Appearance()); }
            set { SetAppearance(ref selectedNodeAppearance, value); }
        }

        /// <summary>
        /// In this stub, the expanded and active appearances only raise Changed and are never
        /// applied to any node, whereas Infragistics uses them to style expanded and active nodes.
        /// </summary>
        public Appearance ExpandedNodeAppearance
        {
            get { return expandedNodeAppearance ?? (ExpandedNodeAppearance = new Appearance()); }
            set { SetAppearance(ref expandedNodeAppearance, value); }
        }

        public Appearance ActiveNodeAppearance
        {
            get { return activeNodeAppearance ?? (ActiveNodeAppearance = new Appearance()); }
            set { SetAppearance(ref activeNodeAppearance, value); }
        }

        /// <summary>
        /// Nothing in this stub reads this appearance, and setting it does not raise Changed;
        /// Infragistics applies it to the node under the mouse while hot tracking is on.
        /// </summary>
        public Appearance HotTrackingNodeAppearance
        {
            get { return hotTrackingNodeAppearance ?? (hotTrackingNodeAppearance = new Appearance()); }
            set { hotTrackingNodeAppearance = value; }
        }

        internal Appearance NodeAppearanceIfSet
        {
            get { return nodeAppearance; }
        }

        internal Appearance SelectedNodeAppearanceIfSet
        {
            get { return selectedNodeAppearance; }
        }

        public int ItemHeight
        {
            get { return itemHeight; }
            set { itemHeight = value; OnChanged(); }
        }

        public DefaultableBoolean LabelEdit
        {
            get { return labelEdit; }
            set { labelEdit = value; OnChanged(); }
        }

        public SortType Sort
        {
            get { return sort; }
            set { sort = value; OnChanged(); }
        }

        /// <summary>Compares two UltraTreeNode objects when the nodes are sorted.</summary>
        public IComparer SortComparer
        {
            get { return sortComparer; }
            set { sortComparer = value; OnChanged(); }
        }

        /// <summary>The editor whose settings (such as MaxLength) apply to label editing.</summary>
        public Component EditorComponent { get; set; }

        /// <summary>
        /// This setting and the five after it, down to ShowEditorButtons, are only stored, and
        /// nothing in this stub reads them. In Infragistics they control double-click expansion,
        /// expansion indicators, click behaviour, selection mode, hot tracking and editor buttons.
        /// </summary>
        public NodeDoubleClickAction NodeDoubleClickAction { get; set; }

        public ShowExpansionIndicator ShowExpansionIndicator { get; set; }

        public CellClickAction CellClickAction { get; set; }

        /// <summary>
        /// Whatever value is set here, this stub never holds more than one selected node, because
        /// activation and SetNodeSelected clear the list first; in Infragistics, Extended lets
        /// several nodes be selected at once.
        /// </summary>
        public SelectType SelectionType { get; set; }

        public DefaultableBoolean HotTracking { get; set; }

        public DefaultableBoolean ShowEditorButtons { get; set; }

        public string ForceApplyResources { get; set; }

        private void SetAppearance(ref Appearance field, Appearance value)
        {
            if (field != null)
            {
                field.Changed -= OnAppearanceChanged;
            }
            field = value;
            if (field != null)
            {
                field.Changed += OnAppearanceChanged;
            }
            OnChanged();
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// A node of an UltraTree, with a key, text, tag, visibility and child nodes.
    /// </summary>
    public class UltraTreeNode
    {
        private readonly TreeNodesCollection nodes;
        private readonly TreeNode viewNode;
        private Override nodeOverride;
        private string key;
        private string text;
        private bool visible = true;
        private bool expanded;

        public UltraTreeNode()
        {
            viewNode = new TreeNode { Tag = this };
            nodes = new TreeNodesCollection(null, this);
        }

        public UltraTreeNode(string key) : this()
        {
            this.key = key;
        }

        public UltraTreeNode(string key, string text) : this(key)
        {
            Text = text;
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public string Text
        {
            get { return text ?? string.Empty; }
            set
            {
                text = value;
                viewNode.Text = text ?? string.Empty;
                if (Parent != null)
                {
                    Parent.Nodes.Resort();
                }
                else if (Control != null)
                {
                    Control.Nodes.Resort();
                }
            }
        }

        public object Tag { get; set; }

        /// <summary>A value that identifies the data behind the node.</summary>
        public object DataKey { get; set; }

        public TreeNodesCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>The collection that holds this node.</summary>
        public TreeNodesCollection ParentNodesCollection { get; internal set; }

        public UltraTreeNode Parent
        {
            get { return ParentNodesCollection == null ? null : ParentNodesCollection.ParentNode; }
        }

        /// <summary>The tree the node is in, or null.</summary>
        public UltraTree Control
        {
            get
            {
                var collection = ParentNodesCollection;
                if (collection == null)
                {
                    return null;
                }
                return collection.Tree ?? (collection.ParentNode == null ? null : collection.ParentNode.Control);
            }
        }

        /// <summary>The root-level node this node descends from (the node itself at root level).</summary>
        public UltraTreeNode RootNode
        {
            get
            {
                var node = this;
                while (node.Parent != null)
                {
                    node = node.Parent;
                }
                return node;
            }
        }

        public bool IsRootLevelNode
        {
            get { return ParentNodesCollection != null && ParentNodesCollection.ParentNode == null; }
        }

        public int Index
        {
            get { return ParentNodesCollection == null ? -1 : ParentNodesCollection.IndexOf(this); }
        }

        public int Level
        {
            get { return Parent == null ? 0 : Parent.Level + 1; }
        }

        public bool HasNodes
        {
            get { return nodes.Count > 0; }
        }

        public string FullPath
        {
            get
            {
                var tree = Control;
                string separator = tree == null ? "\\" : tree.PathSeparator;
                return Parent == null ? Text : Parent.FullPath + separator + Text;
            }
        }

        public Override Override
        {
            get
            {
                if (nodeOverride == null)
                {
                    Override = new Override();
                }
                return nodeOverride;
            }
            set
            {
                if (nodeOverride != null)
                {
                    nodeOverride.Changed -= OnOverrideChanged;
                }
                nodeOverride = value;
                if (nodeOverride != null)
                {
                    nodeOverride.Changed += OnOverrideChanged;
                }
                UpdateView();
            }
        }

        internal Override OverrideIfSet
        {
            get { return nodeOverride; }
        }

        /// <summary>A hidden node and its descendants are not shown.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                if (ParentNodesCollection != null)
                {
                    ParentNodesCollection.OnNodeVisibilityChanged(this);
                }
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (expanded == value)
                {
                    return;
                }
                var tree = Control;
                if (value && tree != null && !tree.RaiseBeforeExpand(this))
                {
                    return;
                }
                expanded = value;
                ApplyExpansion();
            }
        }

        public bool Selected
        {
            get
            {
                var tree = Control;
                return tree != null && tree.SelectedNodes.Contains(this);
            }
            set
            {
                var tree = Control;
                if (tree != null)
                {
                    tree.SetNodeSelected(this, value);
                }
            }
        }

        public bool IsActive
        {
            get
            {
                var tree = Control;
                return tree != null && tree.ActiveNode == this;
            }
        }

        /// <summary>
        /// Only stored in this stub, so a disabled node can still be activated, selected and
        /// edited, unlike Infragistics, which disables the node.
        /// </summary>
        public bool Enabled { get; set; } = true;

        public string ForceApplyResources { get; set; }

        internal TreeNode ViewNode
        {
            get { return viewNode; }
        }

        public void ExpandAll()
        {
            Expanded = true;
            foreach (var child in nodes.ToList())
            {
                child.ExpandAll();
            }
        }

        public void CollapseAll()
        {
            foreach (var child in nodes.ToList())
            {
                child.CollapseAll();
            }
            Expanded = false;
        }

        public void BringIntoView()
        {
            var tree = Control;
            if (tree != null && viewNode.TreeView != null)
            {
                viewNode.EnsureVisible();
            }
        }

        /// <summary>Starts editing the node's text, when label editing is allowed for it.</summary>
        public void BeginEdit()
        {
            var tree = Control;
            if (tree != null)
            {
                tree.BeginNodeEdit(this);
            }
        }

        public void EndEdit(bool cancel)
        {
            if (viewNode.IsEditing)
            {
                viewNode.EndEdit(cancel);
            }
        }

        /// <summary>Takes the node out of its collection.</summary>
        public void Remove()
        {
            if (ParentNodesCollection != null)
            {
                ParentNodesCollection.Remove(this);
            }
        }

        internal void ApplyExpansion()
        {
            var view = viewNode.TreeView;
            if (view == null)
            {
                return;
            }
            // Within an update the view redraws once at its end instead of scrolling the window
            // for each node, which under Mono's X11 driver can wait for ever on a window being created.
            view.BeginUpdate();
            try
            {
                if (expanded)
                {
                    if (!viewNode.IsExpanded)
                    {
                        viewNode.Expand();
                    }
                }
                else if (viewNode.IsExpanded)
                {
                    viewNode.Collapse();
                }
            }
            finally
            {
                view.EndUpdate();
            }
        }

        internal void SetExpandedFromView(bool value)
        {
            expanded = value;
        }

        internal void OnAttached()
        {
            UpdateView();
            ApplyExpansion();
            foreach (var child in nodes)
            {
                if (child.Visible)
                {
                    child.OnAttached();
                }
            }
        }

        internal void UpdateView()
        {
            viewNode.Text = Text;
            var tree = Control;
            if (tree != null)
            {
                tree.ApplyNodeAppearance(this);
            }
        }

        private void OnOverrideChanged(object sender, EventArgs e)
        {
            UpdateView();
            nodes.Resort();
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The child nodes of a tree or of a node, found by key or index.
    /// </summary>
    public class TreeNodesCollection : SubObjectsCollectionBase<UltraTreeNode>
    {
        internal TreeNodesCollection(UltraTree tree, UltraTreeNode parentNode)
        {
            Tree = tree;
            ParentNode = parentNode;
        }

        internal UltraTree Tree { get; private set; }

        public UltraTreeNode ParentNode { get; private set; }

        internal UltraTree OwningTree
        {
            get { return Tree ?? (ParentNode == null ? null : ParentNode.Control); }
        }

        private TreeNodeCollection ViewCollection
        {
            get
            {
                if (Tree != null)
                {
                    return Tree.ViewNodes;
                }
                return ParentNode.ViewNode.Nodes;
            }
        }

        public new UltraTreeNode this[int index]
        {
            get { return Items[index]; }
        }

        /// <summary>The node with the key, or an exception when there is none.</summary>
        public UltraTreeNode this[string key]
        {
            get
            {
                return ItemWithKey(n => n.Key == key, key);
            }
        }

        public bool Exists(string key)
        {
            return Items.Any(n => n.Key == key);
        }

        public UltraTreeNode Add()
        {
            return Add(new UltraTreeNode());
        }

        public UltraTreeNode Add(string key)
        {
            return Add(new UltraTreeNode(key));
        }

        public UltraTreeNode Add(string key, string text)
        {
            return Add(new UltraTreeNode(key, text));
        }

        public UltraTreeNode Add(UltraTreeNode node)
        {
            Insert(Items.Count, node);
            return node;
        }

        public void AddRange(UltraTreeNode[] nodes)
        {
            foreach (var node in nodes)
            {
                Add(node);
            }
        }

        public void Insert(int index, UltraTreeNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (node.ParentNodesCollection != null)
            {
                node.ParentNodesCollection.Remove(node);
            }
            node.ParentNodesCollection = this;
            var comparer = SortComparer;
            if (comparer != null)
            {
                index = 0;
                while (index < Items.Count && comparer.Compare(Items[index], node) <= 0)
                {
                    index++;
                }
            }
            Items.Insert(Math.Min(Math.Max(0, index), Items.Count), node);
            if (node.Visible)
            {
                ShowNode(node);
            }
        }

        public void Remove(UltraTreeNode node)
        {
            if (!Items.Remove(node))
            {
                return;
            }
            var tree = OwningTree;
            if (tree != null)
            {
                tree.OnNodeRemoving(node);
            }
            if (node.ViewNode.Parent != null || node.ViewNode.TreeView != null)
            {
                node.ViewNode.Remove();
            }
            node.ParentNodesCollection = null;
        }

        public void RemoveAt(int index)
        {
            Remove(Items[index]);
        }

        public void Clear()
        {
            var tree = OwningTree;
            foreach (var node in Items.ToList())
            {
                if (tree != null)
                {
                    tree.OnNodeRemoving(node);
                }
                node.ParentNodesCollection = null;
            }
            Items.Clear();
            ViewCollection.Clear();
        }

        internal void OnNodeVisibilityChanged(UltraTreeNode node)
        {
            if (node.Visible)
            {
                ShowNode(node);
            }
            else
            {
                var tree = OwningTree;
                if (tree != null)
                {
                    tree.OnNodeHiding(node);
                }
                if (node.ViewNode.Parent != null || node.ViewNode.TreeView != null)
                {
                    node.ViewNode.Remove();
                }
            }
        }

        /// <summary>Puts the nodes back in sort order (when sorting applies) and refreshes the view order.</summary>
        internal void Resort()
        {
            var comparer = SortComparer;
            if (comparer == null || Items.Count < 2)
            {
                return;
            }
            var sorted = Items.OrderBy(n => n, new NodeComparer(comparer)).ToList();
            if (sorted.SequenceEqual(Items))
            {
                return;
            }
            Items.Clear();
            Items.AddRange(sorted);
            var tree = OwningTree;
            if (tree != null)
            {
                tree.BeginUpdate();
            }
            try
            {
                foreach (var node in Items.Where(n => n.Visible))
                {
                    if (node.ViewNode.Parent != null || node.ViewNode.TreeView != null)
                    {
                        node.ViewNode.Remove();
                    }
                }
                foreach (var node in Items.Where(n => n.Visible))
                {
                    ShowNode(node);
                }
            }
            finally
            {
                if (tree != null)
                {
                    tree.EndUpdate();
                }
            }
        }

        internal void ResortAll()
        {
            Resort();
            foreach (var node in Items)
            {
                node.Nodes.ResortAll();
            }
        }

        private IComparer SortComparer
        {
            get
            {
                var tree = OwningTree;
                SortType sort = SortType.Default;
                IComparer comparer = null;
                for (var node = ParentNode; node != null && sort == SortType.Default; node = node.Parent)
                {
                    var nodeOverride = node.OverrideIfSet;
                    if (nodeOverride != null && nodeOverride.Sort != SortType.Default)
                    {
                        sort = nodeOverride.Sort;
                        comparer = nodeOverride.SortComparer;
                    }
                }
                if (sort == SortType.Default && tree != null)
                {
                    sort = tree.Override.Sort;
                    comparer = tree.Override.SortComparer;
                }
                if (sort != SortType.Ascending && sort != SortType.Descending)
                {
                    return null;
                }
                IComparer baseComparer = comparer ?? new TextComparer();
                return sort == SortType.Descending ? new ReverseComparer(baseComparer) : baseComparer;
            }
        }

        private void ShowNode(UltraTreeNode node)
        {
            var view = ViewCollection;
            if (node.ViewNode.TreeView != null || node.ViewNode.Parent != null)
            {
                node.ViewNode.Remove();
            }
            int position = 0;
            foreach (var sibling in Items)
            {
                if (sibling == node)
                {
                    break;
                }
                if (sibling.Visible)
                {
                    position++;
                }
            }
            view.Insert(Math.Min(position, view.Count), node.ViewNode);
            if (OwningTree != null)
            {
                node.OnAttached();
            }
            if (ParentNode != null)
            {
                ParentNode.ApplyExpansion();
            }
        }

        private sealed class NodeComparer : IComparer<UltraTreeNode>
        {
            private readonly IComparer comparer;

            internal NodeComparer(IComparer comparer)
            {
                this.comparer = comparer;
            }

            public int Compare(UltraTreeNode x, UltraTreeNode y)
            {
                return comparer.Compare(x, y);
            }
        }

        private sealed class TextComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                return string.Compare(((UltraTreeNode)x).Text, ((UltraTreeNode)y).Text, StringComparison.CurrentCultureIgnoreCase);
            }
        }

        private sealed class ReverseComparer : IComparer
        {
            private readonly IComparer comparer;

            internal ReverseComparer(IComparer comparer)
            {
                this.comparer = comparer;
            }

            public int Compare(object x, object y)
            {
                return comparer.Compare(y, x);
            }
        }
    }

    /// <summary>
    /// The selected nodes of a tree.
    /// </summary>
    public class SelectedNodesCollection : SubObjectsCollectionBase<UltraTreeNode>
    {
        internal List<UltraTreeNode> List
        {
            get { return Items; }
        }

        public new UltraTreeNode this[int index]
        {
            get { return Items[index]; }
        }

        public void Clear()
        {
            Items.Clear();
        }
    }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        public UltraTreeNode TreeNode { get; private set; }
    }

    public class CancelableNodeEventArgs : CancelEventArgs
    {
        public CancelableNodeEventArgs(UltraTreeNode node)
        {
            TreeNode = node;
        }

        public UltraTreeNode TreeNode { get; private set; }
    }

    public class ValidateLabelEditEventArgs : CancelEventArgs
    {
        public ValidateLabelEditEventArgs(UltraTreeNode node, string originalText, string labelEditText)
        {
            Node = node;
            OriginalText = originalText;
            LabelEditText = labelEditText;
        }

        public UltraTreeNode Node { get; private set; }

        public string OriginalText { get; private set; }

        /// <summary>The text entered; a handler may change it.</summary>
        public string LabelEditText { get; set; }

        /// <summary>With Cancel, keeps the editor open instead of restoring the old text.</summary>
        public bool StayInEditMode { get; set; }
    }

    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);

    public delegate void ValidateLabelEditEventHandler(object sender, ValidateLabelEditEventArgs e);

    public class SelectEventArgs : EventArgs
    {
        internal SelectEventArgs(SelectedNodesCollection newSelections)
        {
            NewSelections = newSelections;
        }

        public SelectedNodesCollection NewSelections { get; private set; }
    }

    public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);

    /// <summary>
    /// A tree (TreeView) of UltraTreeNodes with an active node, hidden nodes, sorting and label editing.
    /// </summary>
    public class UltraTree : TreeView, ISupportInitialize
    {
        private readonly TreeNodesCollection nodes;
        private readonly SelectedNodesCollection selectedNodes = new SelectedNodesCollection();
        private readonly EmbeddableEditorBase editorResolved;
        private Override treeOverride;
        private UltraTreeNode activeNode;
        private int suppressViewEvents;
        private ImageList ownImageList;
        private UltraTreeNode editingNode;
        private bool allowEditOnce;

        public event AfterNodeChangedEventHandler AfterActivate;

        public event BeforeNodeChangedEventHandler BeforeActivate;

        public new event BeforeNodeChangedEventHandler BeforeExpand;

        public new event AfterNodeChangedEventHandler AfterExpand;

        public new event AfterNodeSelectEventHandler AfterSelect;

        public event ValidateLabelEditEventHandler ValidateLabelEdit;

        public UltraTree()
        {
            nodes = new TreeNodesCollection(this, null);
            editorResolved = new EmbeddableEditorBase(() => editingNode == null ? null : editingNode.Text);
            HideSelection = false;
        }

        public new TreeNodesCollection Nodes
        {
            get { return nodes; }
        }

        internal TreeNodeCollection ViewNodes
        {
            get { return base.Nodes; }
        }

        public SelectedNodesCollection SelectedNodes
        {
            get { return selectedNodes; }
        }

        public Override Override
        {
            get
            {
                if (treeOverride == null)
                {
                    Override = new Override();
                }
                return treeOverride;
            }
            set
            {
                if (treeOverride != null)
                {
                    treeOverride.Changed -= OnOverrideChanged;
                }
                treeOverride = value;
                if (treeOverride != null)
                {
                    treeOverride.Changed += OnOverrideChanged;
                }
                OnOverrideChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The node the tree treats as current; setting it raises BeforeActivate (which may cancel) and AfterActivate.</summary>
        public UltraTreeNode ActiveNode
        {
            get { return activeNode; }
            set
            {
                if (value == activeNode)
                {
                    return;
                }
                if (value != null && !RaiseBeforeActivate(value))
                {
                    return;
                }
                SetActiveNode(value);
                if (value != null)
                {
                    selectedNodes.List.Clear();
                    selectedNodes.List.Add(value);
                    RaiseAfterActivate(value);
                }
            }
        }

        /// <summary>The editor in use for label editing; its events tell when editing starts and ends.</summary>
        public EmbeddableEditorBase EditorResolved
        {
            get { return editorResolved; }
        }

        /// <summary>
        /// This property and the ones that follow, through Appearance, are only stored and have no
        /// effect on the view in this stub, whereas in Infragistics they change how the control is
        /// drawn.
        /// </summary>
        public DefaultableBoolean DrawsFocusRect { get; set; }

        public Color ImageTransparentColor { get; set; }

        public Color NodeConnectorColor
        {
            get { return LineColor; }
            set { LineColor = value; }
        }

        public UIElementBorderStyle DisplayStyle { get; set; }

        public new UIElementBorderStyle BorderStyle
        {
            // The getter only tells None from not-None: for example, setting Solid reads back as
            // Default. Infragistics returns the style that was set.
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? UIElementBorderStyle.None : UIElementBorderStyle.Default; }
            set { base.BorderStyle = Infragistics.Win.Misc.BorderStyleHelper.ToWinForms(value, System.Windows.Forms.BorderStyle.Fixed3D); }
        }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public IUIElementDrawFilter DrawFilter { get; set; }

        public Appearance Appearance { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            ApplyItemHeight();
        }

        /// <summary>The node at a point in client coordinates, or null.</summary>
        public UltraTreeNode GetNodeFromPoint(Point point)
        {
            var viewNode = GetNodeAt(point);
            return viewNode == null ? null : viewNode.Tag as UltraTreeNode;
        }

        public UltraTreeNode GetNodeFromPoint(int x, int y)
        {
            return GetNodeFromPoint(new Point(x, y));
        }

        /// <summary>The first node (depth first) with the key, or null.</summary>
        public UltraTreeNode GetNodeByKey(string key)
        {
            return FindByKey(nodes, key);
        }

        /// <summary>Clears the active node without raising activation events.</summary>
        public void ResetActiveNode()
        {
            SetActiveNode(null);
        }

        private static UltraTreeNode FindByKey(TreeNodesCollection collection, string key)
        {
            foreach (var node in collection)
            {
                if (node.Key == key)
                {
                    return node;
                }
                var found = FindByKey(node.Nodes, key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal bool RaiseBeforeExpand(UltraTreeNode node)
        {
            var handler = BeforeExpand;
            if (handler == null)
            {
                return true;
            }
            var args = new CancelableNodeEventArgs(node);
            handler(this, args);
            return !args.Cancel;
        }

        internal void SetNodeSelected(UltraTreeNode node, bool value)
        {
            if (value)
            {
                if (!selectedNodes.List.Contains(node))
                {
                    selectedNodes.List.Clear();
                    selectedNodes.List.Add(node);
                }
                if (node.ViewNode.TreeView == this)
                {
                    suppressViewEvents++;
                    try
                    {
                        SelectedNode = node.ViewNode;
                    }
                    finally
                    {
                        suppressViewEvents--;
                    }
                }
            }
            else
            {
                selectedNodes.List.Remove(node);
            }
        }

        internal void OnNodeRemoving(UltraTreeNode node)
        {
            if (activeNode != null && (activeNode == node || IsDescendant(activeNode, node)))
            {
                activeNode = null;
            }
            selectedNodes.List.RemoveAll(n => n == node || IsDescendant(n, node));
        }

        internal void OnNodeHiding(UltraTreeNode node)
        {
            if (SelectedNode == node.ViewNode)
            {
                suppressViewEvents++;
                try
                {
                    SelectedNode = null;
                }
                finally
                {
                    suppressViewEvents--;
                }
            }
        }

        internal void ApplyNodeAppearance(UltraTreeNode node)
        {
            var image = ResolveAppearanceImage(node, o => o.NodeAppearanceIfSet);
            // Only the Image of the selected appearance is used, as the selected-image key or
            // index; its colours and font are never applied to selected nodes, unlike
            // Infragistics.
            var selectedImage = ResolveAppearanceImage(node, o => o.SelectedNodeAppearanceIfSet) ?? image;
            SetViewImage(node.ViewNode, image, false);
            SetViewImage(node.ViewNode, selectedImage, true);
            ApplyItemHeight(node);
            var appearance = ResolveAppearance(node, o => o.NodeAppearanceIfSet);
            if (appearance != null)
            {
                if (!appearance.ForeColor.IsEmpty)
                {
                    node.ViewNode.ForeColor = appearance.ForeColor;
                }
                if (!appearance.BackColor.IsEmpty)
                {
                    node.ViewNode.BackColor = appearance.BackColor;
                }
                if (appearance.FontData.HasSettings)
                {
                    node.ViewNode.NodeFont = appearance.FontData.CreateFont(Font);
                }
            }
        }

        internal void BeginNodeEdit(UltraTreeNode node)
        {
            if (!ResolveLabelEdit(node) || node.ViewNode.TreeView != this)
            {
                return;
            }
            allowEditOnce = true;
            LabelEdit = true;
            node.ViewNode.BeginEdit();
        }

        private object ResolveAppearanceImage(UltraTreeNode node, Func<Override, Appearance> getter)
        {
            var appearance = ResolveAppearance(node, o =>
            {
                var a = getter(o);
                return a != null && a.Image != null ? a : null;
            });
            return appearance == null ? null : appearance.Image;
        }

        private Appearance ResolveAppearance(UltraTreeNode node, Func<Override, Appearance> getter)
        {
            for (var current = node; current != null; current = current.Parent)
            {
                var nodeOverride = current.OverrideIfSet;
                if (nodeOverride != null)
                {
                    var appearance = getter(nodeOverride);
                    if (appearance != null)
                    {
                        return appearance;
                    }
                }
            }
            return treeOverride == null ? null : getter(treeOverride);
        }

        private bool ResolveLabelEdit(UltraTreeNode node)
        {
            for (var current = node; current != null; current = current.Parent)
            {
                var nodeOverride = current.OverrideIfSet;
                if (nodeOverride != null && nodeOverride.LabelEdit != DefaultableBoolean.Default)
                {
                    return nodeOverride.LabelEdit == DefaultableBoolean.True;
                }
            }
            return treeOverride != null && treeOverride.LabelEdit == DefaultableBoolean.True;
        }

        private void SetViewImage(TreeNode viewNode, object image, bool selected)
        {
            if (image is int)
            {
                if (selected)
                {
                    viewNode.SelectedImageIndex = (int)image;
                }
                else
                {
                    viewNode.ImageIndex = (int)image;
                }
                return;
            }
            var key = image as string;
            var picture = image as Image;
            if (picture != null)
            {
                if (ImageList == null)
                {
                    ownImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
                    ImageList = ownImageList;
                }
                key = "img" + System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(picture);
                if (!ImageList.Images.ContainsKey(key))
                {
                    ImageList.Images.Add(key, picture);
                }
            }
            if (key != null)
            {
                if (selected)
                {
                    viewNode.SelectedImageKey = key;
                }
                else
                {
                    viewNode.ImageKey = key;
                }
            }
        }

        /// <summary>
        /// TreeView has one row height, so a node override's ItemHeight can only raise the height
        /// of every row, and it is never lowered again. Infragistics sizes each node from its own
        /// resolved override.
        /// </summary>
        private void ApplyItemHeight(UltraTreeNode node)
        {
            for (var current = node; current != null; current = current.Parent)
            {
                var nodeOverride = current.OverrideIfSet;
                if (nodeOverride != null && nodeOverride.ItemHeight > 0)
                {
                    if (nodeOverride.ItemHeight > ItemHeight)
                    {
                        ItemHeight = nodeOverride.ItemHeight;
                    }
                    return;
                }
            }
        }

        private void ApplyItemHeight()
        {
            if (treeOverride != null && treeOverride.ItemHeight > 0)
            {
                ItemHeight = treeOverride.ItemHeight;
            }
        }

        private static bool IsDescendant(UltraTreeNode node, UltraTreeNode ancestor)
        {
            for (var current = node.Parent; current != null; current = current.Parent)
            {
                if (current == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        private bool RaiseBeforeActivate(UltraTreeNode node)
        {
            var handler = BeforeActivate;
            if (handler == null)
            {
                return true;
            }
            var args = new CancelableNodeEventArgs(node);
            handler(this, args);
            return !args.Cancel;
        }

        private void RaiseAfterActivate(UltraTreeNode node)
        {
            var handler = AfterActivate;
            if (handler != null)
            {
                handler(this, new NodeEventArgs(node));
            }
            var selectHandler = AfterSelect;
            if (selectHandler != null)
            {
                selectHandler(this, new SelectEventArgs(selectedNodes));
            }
        }

        private void SetActiveNode(UltraTreeNode node)
        {
            activeNode = node;
            suppressViewEvents++;
            try
            {
                SelectedNode = node != null && node.ViewNode.TreeView == this ? node.ViewNode : null;
            }
            finally
            {
                suppressViewEvents--;
            }
        }

        private void OnOverrideChanged(object sender, EventArgs e)
        {
            if (treeOverride == null)
            {
                return;
            }
            LabelEdit = treeOverride.LabelEdit == DefaultableBoolean.True;
            ApplyItemHeight();
            nodes.ResortAll();
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            if (suppressViewEvents > 0 || e.Cancel)
            {
                return;
            }
            var node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node != null && node != activeNode && !RaiseBeforeActivate(node))
            {
                e.Cancel = true;
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (suppressViewEvents > 0)
            {
                return;
            }
            var node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node == null || node == activeNode)
            {
                return;
            }
            activeNode = node;
            selectedNodes.List.Clear();
            selectedNodes.List.Add(node);
            RaiseAfterActivate(node);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);
            var node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node == null || node.Expanded)
            {
                return;
            }
            if (!RaiseBeforeExpand(node))
            {
                e.Cancel = true;
                return;
            }
            node.SetExpandedFromView(true);
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            var node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node != null)
            {
                node.SetExpandedFromView(true);
                var handler = AfterExpand;
                if (handler != null)
                {
                    handler(this, new NodeEventArgs(node));
                }
            }
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            var node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node != null)
            {
                node.SetExpandedFromView(false);
            }
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            var node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            if (node == null || (!allowEditOnce && !ResolveLabelEdit(node)))
            {
                e.CancelEdit = true;
                return;
            }
            allowEditOnce = false;
            if (!editorResolved.RaiseBeforeEnterEditMode(this))
            {
                e.CancelEdit = true;
                return;
            }
            editingNode = node;
            editorResolved.RaiseAfterEnterEditMode(this);
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            var node = e.Node == null ? null : e.Node.Tag as UltraTreeNode;
            editingNode = null;
            if (node == null)
            {
                return;
            }
            if (e.Label != null)
            {
                string label = e.Label;
                var textEditor = treeOverride == null ? null : treeOverride.EditorComponent as UltraTextEditor;
                // MaxLength is applied by cutting the finished text, so the user can type past it
                // during editing; the Infragistics text editor stops input at MaxLength instead.
                if (textEditor != null && textEditor.MaxLength > 0 && label.Length > textEditor.MaxLength)
                {
                    label = label.Substring(0, textEditor.MaxLength);
                }
                var args = new ValidateLabelEditEventArgs(node, node.Text, label);
                var handler = ValidateLabelEdit;
                if (handler != null)
                {
                    handler(this, args);
                }
                if (args.Cancel)
                {
                    e.CancelEdit = true;
                    if (args.StayInEditMode)
                    {
                        BeginInvoke(new MethodInvoker(() => BeginNodeEdit(node)));
                        return;
                    }
                }
                else
                {
                    e.CancelEdit = true;
                    node.Text = args.LabelEditText;
                }
            }
            editorResolved.RaiseBeforeExitEditMode(this);
            editorResolved.RaiseAfterExitEditMode(this);
            if (treeOverride == null || treeOverride.LabelEdit != DefaultableBoolean.True)
            {
                LabelEdit = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ownImageList != null)
            {
                ownImageList.Dispose();
                ownImageList = null;
            }
            base.Dispose(disposing);
        }
    }
}
