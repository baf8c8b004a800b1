// Stand-in for Infragistics.Win.UltraWinToolbars (toolbars manager with ribbon, tools keyed by name, popup menus, dock areas) over ToolStrip: written from this product's callers; not the library's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
    public enum RibbonToolSize
    {
        Default = 0,
        ImageOnly,
        Normal,
        Large
    }

    public enum DockedPosition
    {
        Top = 0,
        Bottom,
        Left,
        Right,
        Floating
    }

    public enum ToolbarStyle
    {
        Default = 0,
        Office2000,
        OfficeXP,
        Office2003,
        VisualStudio2005,
        Office2007,
        Office2010,
        Office2013
    }

    public enum MiniToolbarAutoShow
    {
        Default = 0,
        Never,
        OnContextMenu,
        OnSelection
    }

    public enum FileMenuStyle
    {
        Default = 0,
        None,
        ApplicationMenu,
        ApplicationMenu2010
    }

    [Flags]
    public enum RuntimeCustomizationOptions
    {
        None = 0,
        AllowCustomizeDialog = 1,
        AllowToolbarOptions = 2,
        All = 3
    }

    public enum GrabHandleStyle
    {
        Default = 0,
        None,
        Standard,
        Office2000
    }

    public enum DropDownArrowStyle
    {
        Default = 0,
        None,
        Standard,
        Segmented,
        SeparateDropDown
    }

    public enum PopupStyle
    {
        Default = 0,
        Menu,
        Toolbar
    }

    public enum ToolDisplayStyle
    {
        Default = 0,
        DefaultForToolType,
        ImageOnlyOnToolbars,
        ImageAndText,
        TextOnlyAlways,
        TextOnlyInMenus,
        ImageOnlyOnMenus
    }

    /// <summary>
    /// Large and small images of a tool.
    /// </summary>
    public class AppearancesLarge
    {
        private readonly Action changed;
        private Appearance appearance;

        internal AppearancesLarge(Action changed)
        {
            this.changed = changed;
        }

        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                if (appearance != null)
                {
                    appearance.Changed += delegate { changed(); };
                }
                changed();
            }
        }

        internal Appearance AppearanceIfSet
        {
            get { return appearance; }
        }
    }

    public class AppearancesSmall : AppearancesLarge
    {
        internal AppearancesSmall(Action changed) : base(changed)
        {
        }
    }

    /// <summary>
    /// Settings shared by all instances of a tool with the same key.
    /// </summary>
    public class SharedProps
    {
        private string caption;
        private bool enabled = true;
        private bool visible = true;
        private string toolTipText;
        private readonly AppearancesLarge appearancesLarge;
        private readonly AppearancesSmall appearancesSmall;

        internal event EventHandler Changed;

        internal SharedProps()
        {
            appearancesLarge = new AppearancesLarge(OnChanged);
            appearancesSmall = new AppearancesSmall(OnChanged);
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; OnChanged(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnChanged();
                }
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnChanged();
                }
            }
        }

        public string ToolTipText
        {
            get { return toolTipText; }
            set { toolTipText = value; OnChanged(); }
        }

        public string StatusText { get; set; }

        public string CustomizerCaption { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// Stored only: pressing these keys does nothing in this stub, unlike the library, where
        /// the shortcut activates the tool and raises ToolClick.
        /// </summary>
        public Shortcut Shortcut { get; set; }

        public bool AllowMultipleInstances { get; set; } = true;

        public ToolDisplayStyle DisplayStyle { get; set; }

        public AppearancesLarge AppearancesLarge
        {
            get { return appearancesLarge; }
        }

        public AppearancesSmall AppearancesSmall
        {
            get { return appearancesSmall; }
        }

        internal Image Image
        {
            get
            {
                var large = appearancesLarge.AppearanceIfSet;
                var image = large == null ? null : large.GetImage(null);
                if (image == null)
                {
                    var small = appearancesSmall.AppearanceIfSet;
                    image = small == null ? null : small.GetImage(null);
                }
                return image;
            }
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
    /// Settings of one instance of a tool (on a ribbon group, a menu or a toolbar).
    /// </summary>
    public class InstanceProps
    {
        public bool IsFirstInGroup { get; set; }

        public RibbonToolSize PreferredSizeOnRibbon { get; set; }

        public RibbonToolSize MinimumSizeOnRibbon { get; set; }

        public RibbonToolSize MaximumSizeOnRibbon { get; set; }

        public string Caption { get; set; }

        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// A tool. Tools with the same key share their SharedProps with the tool of that key in the manager's Tools.
    /// </summary>
    public abstract class ToolBase
    {
        private readonly SharedProps sharedPropsInternal = new SharedProps();
        private readonly InstanceProps instanceProps = new InstanceProps();

        protected ToolBase(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        public object Tag { get; set; }

        /// <summary>The shared settings of the tool with this key (those of the manager's root tool once it exists).</summary>
        public SharedProps SharedProps
        {
            get
            {
                var root = RootTool;
                return root == null || root == this ? sharedPropsInternal : root.sharedPropsInternal;
            }
        }

        /// <summary>The settings the designer assigns to this tool object itself.</summary>
        public SharedProps SharedPropsInternal
        {
            get { return sharedPropsInternal; }
        }

        public InstanceProps InstanceProps
        {
            get { return instanceProps; }
        }

        public string ForceApplyResources { get; set; }

        public UltraToolbarsManager ToolbarsManager
        {
            get { return OwnerCollection == null ? null : OwnerCollection.Manager; }
        }

        public bool IsRootTool
        {
            get { return OwnerCollection != null && OwnerCollection.IsRoot; }
        }

        internal ToolsCollection OwnerCollection { get; set; }

        internal ToolBase RootTool
        {
            get
            {
                var manager = ToolbarsManager;
                if (manager == null)
                {
                    return null;
                }
                return manager.Tools.Find(Key);
            }
        }

        internal string DisplayCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(instanceProps.Caption))
                {
                    return instanceProps.Caption;
                }
                var shared = SharedProps;
                if (!string.IsNullOrEmpty(shared.Caption))
                {
                    return shared.Caption;
                }
                return !string.IsNullOrEmpty(sharedPropsInternal.Caption) ? sharedPropsInternal.Caption : Key;
            }
        }

        internal Image DisplayImage
        {
            get { return SharedProps.Image ?? sharedPropsInternal.Image; }
        }

        public override string ToString()
        {
            return Key;
        }
    }

    /// <summary>A button tool.</summary>
    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key)
        {
        }
    }

    /// <summary>A label tool.</summary>
    public class LabelTool : ToolBase
    {
        public LabelTool(string key) : base(key)
        {
        }
    }

    /// <summary>Settings of a popup menu.</summary>
    public class PopupMenuSettings
    {
        public PopupStyle PopupStyle { get; set; }

        public ToolDisplayStyle ToolDisplayStyle { get; set; }
    }

    /// <summary>A tool that drops down a menu of other tools; also used as a context menu.</summary>
    public class PopupMenuTool : ToolBase
    {
        private readonly ToolsCollection tools;
        private readonly PopupMenuSettings settings = new PopupMenuSettings();

        public PopupMenuTool(string key) : base(key)
        {
            tools = new ToolsCollection(this);
        }

        public ToolsCollection Tools
        {
            get { return tools; }
        }

        public PopupMenuSettings Settings
        {
            get { return settings; }
        }

        public DropDownArrowStyle DropDownArrowStyle { get; set; }

        /// <summary>Shows the menu at the mouse position.</summary>
        public void ShowPopup()
        {
            ShowPopup(Control.MousePosition);
        }

        public void ShowPopup(Point screenLocation)
        {
            var manager = ToolbarsManager;
            if (manager != null)
            {
                manager.ShowPopupMenu(this, null, screenLocation);
            }
        }
    }

    /// <summary>
    /// Tools, found by key or index. The manager's collection holds the root tools.
    /// </summary>
    public class ToolsCollection : SubObjectsCollectionBase<ToolBase>
    {
        private readonly UltraToolbarsManager manager;
        private readonly object owner;

        internal ToolsCollection(UltraToolbarsManager manager)
        {
            this.manager = manager;
        }

        internal ToolsCollection(object owner)
        {
            this.owner = owner;
        }

        internal event EventHandler Changed;

        internal bool IsRoot
        {
            get { return manager != null; }
        }

        internal UltraToolbarsManager Manager
        {
            get
            {
                if (manager != null)
                {
                    return manager;
                }
                var tool = owner as ToolBase;
                if (tool != null)
                {
                    return tool.ToolbarsManager;
                }
                var group = owner as RibbonGroup;
                if (group != null)
                {
                    return group.Manager;
                }
                return null;
            }
        }

        public ToolBase this[string key]
        {
            get
            {
                var tool = Find(key);
                if (tool == null)
                {
                    throw new ArgumentException("Key not found: " + key, "key");
                }
                return tool;
            }
        }

        public new ToolBase this[int index]
        {
            get { return Items[index]; }
        }

        public bool Exists(string key)
        {
            return Find(key) != null;
        }

        public ToolBase Add(ToolBase tool)
        {
            tool.OwnerCollection = this;
            Items.Add(tool);
            OnChanged();
            return tool;
        }

        public void AddRange(ToolBase[] tools)
        {
            foreach (var tool in tools)
            {
                tool.OwnerCollection = this;
                Items.Add(tool);
            }
            OnChanged();
        }

        public ToolBase AddTool(string key)
        {
            var manager = Manager;
            var root = manager == null ? null : manager.Tools.Find(key);
            ToolBase tool = root is PopupMenuTool ? (ToolBase)new PopupMenuTool(key) : new ButtonTool(key);
            return Add(tool);
        }

        public void Remove(ToolBase tool)
        {
            if (Items.Remove(tool))
            {
                tool.OwnerCollection = null;
                OnChanged();
            }
        }

        public void Clear()
        {
            foreach (var tool in Items)
            {
                tool.OwnerCollection = null;
            }
            Items.Clear();
            OnChanged();
        }

        internal ToolBase Find(string key)
        {
            return Items.FirstOrDefault(t => t.Key == key);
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

    /// <summary>A group of tools on a ribbon tab.</summary>
    public class RibbonGroup
    {
        private readonly ToolsCollection tools;
        private bool visible = true;
        private string caption;

        internal event EventHandler Changed;

        public RibbonGroup(string key)
        {
            Key = key;
            tools = new ToolsCollection(this);
        }

        public string Key { get; private set; }

        public string Caption
        {
            get { return caption; }
            set { caption = value; OnChanged(); }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    visible = value;
                    OnChanged();
                }
            }
        }

        public ToolsCollection Tools
        {
            get { return tools; }
        }

        public RibbonTab Tab { get; internal set; }

        internal UltraToolbarsManager Manager
        {
            get { return Tab == null ? null : Tab.Manager; }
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

    /// <summary>The groups of a ribbon tab.</summary>
    public class RibbonGroupsCollection : SubObjectsCollectionBase<RibbonGroup>
    {
        private readonly RibbonTab tab;

        internal RibbonGroupsCollection(RibbonTab tab)
        {
            this.tab = tab;
        }

        public RibbonGroup this[string key]
        {
            get
            {
                return ItemWithKey(g => g.Key == key, key);
            }
        }

        public new RibbonGroup this[int index]
        {
            get { return Items[index]; }
        }

        public bool Exists(string key)
        {
            return Items.Any(g => g.Key == key);
        }

        public RibbonGroup Add(string key)
        {
            var group = new RibbonGroup(key);
            AddRange(new[] { group });
            return group;
        }

        public void AddRange(RibbonGroup[] groups)
        {
            foreach (var group in groups)
            {
                group.Tab = tab;
                Items.Add(group);
            }
        }
    }

    /// <summary>A tab of the ribbon.</summary>
    public class RibbonTab
    {
        private readonly RibbonGroupsCollection groups;

        public RibbonTab(string key)
        {
            Key = key;
            groups = new RibbonGroupsCollection(this);
        }

        public string Key { get; private set; }

        public string Caption { get; set; }

        public bool Visible { get; set; } = true;

        public RibbonGroupsCollection Groups
        {
            get { return groups; }
        }

        internal UltraToolbarsManager Manager { get; set; }
    }

    /// <summary>The tabs of a ribbon.</summary>
    public class RibbonTabsCollection : SubObjectsCollectionBase<RibbonTab>
    {
        private readonly Ribbon ribbon;

        internal RibbonTabsCollection(Ribbon ribbon)
        {
            this.ribbon = ribbon;
        }

        public RibbonTab this[string key]
        {
            get
            {
                return ItemWithKey(t => t.Key == key, key);
            }
        }

        public new RibbonTab this[int index]
        {
            get { return Items[index]; }
        }

        public bool Exists(string key)
        {
            return Items.Any(t => t.Key == key);
        }

        public void AddRange(RibbonTab[] tabs)
        {
            foreach (var tab in tabs)
            {
                tab.Manager = ribbon.Manager;
                Items.Add(tab);
            }
            ribbon.Manager.OnStructureChanged();
        }
    }

    /// <summary>The quick access toolbar of a ribbon.</summary>
    public class QuickAccessToolbar
    {
        /// <summary>
        /// Stored only: this stub draws no quick access toolbar, whatever the value, unlike the
        /// library, which shows one with the ribbon when it is visible.
        /// </summary>
        public bool Visible { get; set; } = true;
    }

    /// <summary>The ribbon of a toolbars manager: tabs of groups of tools.</summary>
    public class Ribbon
    {
        private readonly RibbonTabsCollection tabs;
        private readonly QuickAccessToolbar quickAccessToolbar = new QuickAccessToolbar();
        private bool visible;

        internal Ribbon(UltraToolbarsManager manager)
        {
            Manager = manager;
            tabs = new RibbonTabsCollection(this);
        }

        internal UltraToolbarsManager Manager { get; private set; }

        public RibbonTabsCollection Tabs
        {
            get { return tabs; }
        }

        /// <summary>The tabs the designer defines on this manager.</summary>
        public RibbonTabsCollection NonInheritedRibbonTabs
        {
            get { return tabs; }
        }

        public QuickAccessToolbar QuickAccessToolbar
        {
            get { return quickAccessToolbar; }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                Manager.OnStructureChanged();
            }
        }

        public string Caption { get; set; }

        public bool FileMenuButtonCaptionVisible { get; set; }

        public FileMenuStyle FileMenuStyle { get; set; }
    }

    public class MenuSettings
    {
        public DefaultableBoolean ShowToolTips { get; set; }

        public DefaultableBoolean IsSideStripVisible { get; set; }
    }

    public class MiniToolbar
    {
        public MiniToolbarAutoShow AutoShow { get; set; }
    }

    public class ToolbarSettings
    {
        public DefaultableBoolean AllowCustomize { get; set; }

        public DefaultableBoolean AllowHiding { get; set; }

        public GrabHandleStyle GrabHandleStyle { get; set; }
    }

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool)
        {
            Tool = tool;
        }

        public ToolBase Tool { get; private set; }
    }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class BeforeToolDropdownEventArgs : CancelEventArgs
    {
        public BeforeToolDropdownEventArgs(ToolBase tool, Control sourceControl)
        {
            Tool = tool;
            SourceControl = sourceControl;
        }

        public ToolBase Tool { get; private set; }

        public Control SourceControl { get; private set; }
    }

    public delegate void BeforeToolDropdownEventHandler(object sender, BeforeToolDropdownEventArgs e);

    /// <summary>
    /// The area at one side of a form where the manager's toolbars (here the ribbon, as a tool strip) are docked.
    /// </summary>
    public class UltraToolbarsDockArea : Panel
    {
        private DockedPosition dockedPosition;
        private UltraToolbarsManager toolbarsManager;

        public DockedPosition DockedPosition
        {
            get { return dockedPosition; }
            set
            {
                dockedPosition = value;
                switch (value)
                {
                    case DockedPosition.Bottom:
                        Dock = DockStyle.Bottom;
                        break;
                    case DockedPosition.Left:
                        Dock = DockStyle.Left;
                        break;
                    case DockedPosition.Right:
                        Dock = DockStyle.Right;
                        break;
                    case DockedPosition.Top:
                        Dock = DockStyle.Top;
                        break;
                }
                UpdateExtent();
            }
        }

        public UltraToolbarsManager ToolbarsManager
        {
            get { return toolbarsManager; }
            set
            {
                if (toolbarsManager != null)
                {
                    toolbarsManager.UnregisterDockArea(this);
                }
                toolbarsManager = value;
                if (toolbarsManager != null)
                {
                    toolbarsManager.RegisterDockArea(this);
                }
            }
        }

        public int InitialResizeAreaExtent { get; set; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            var strip = e.Control as ToolStrip;
            if (strip != null)
            {
                strip.Layout += delegate { UpdateExtent(); };
            }
        }

        internal void UpdateExtent()
        {
            var strip = Controls.OfType<ToolStrip>().FirstOrDefault(s => s.Visible || !s.IsHandleCreated);
            bool horizontal = dockedPosition == DockedPosition.Top || dockedPosition == DockedPosition.Bottom;
            if (strip == null)
            {
                if (horizontal)
                {
                    Height = 0;
                }
                else
                {
                    Width = 0;
                }
                return;
            }
            int extent = 0;
            foreach (ToolStripItem item in strip.Items)
            {
                if (item.Available || !strip.IsHandleCreated)
                {
                    var size = item.GetPreferredSize(Size.Empty);
                    extent = Math.Max(extent, horizontal ? size.Height : size.Width);
                }
            }
            extent += horizontal ? strip.Padding.Vertical + strip.Margin.Vertical + 4 : strip.Padding.Horizontal + 4;
            if (horizontal)
            {
                Height = Math.Max(extent, strip.GetPreferredSize(Size.Empty).Height);
            }
            else
            {
                Width = Math.Max(extent, strip.GetPreferredSize(Size.Empty).Width);
            }
        }
    }

    /// <summary>
    /// Holds the tools of a form, shows the ribbon's tools on a tool strip in the top dock area,
    /// shows popup menu tools as context menus and reports clicks through ToolClick.
    /// </summary>
    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private readonly ToolsCollection tools;
        private readonly Ribbon ribbon;
        private readonly MenuSettings menuSettings = new MenuSettings();
        private readonly MiniToolbar miniToolbar = new MiniToolbar();
        private readonly ToolbarSettings toolbarSettings = new ToolbarSettings();
        private readonly List<UltraToolbarsDockArea> dockAreas = new List<UltraToolbarsDockArea>();
        private readonly Dictionary<Control, string> contextMenus = new Dictionary<Control, string>();
        private readonly List<Tuple<ToolBase, ToolStripItem, RibbonGroup>> ribbonItems = new List<Tuple<ToolBase, ToolStripItem, RibbonGroup>>();
        private readonly List<Tuple<RibbonGroup, ToolStripItem>> groupSeparators = new List<Tuple<RibbonGroup, ToolStripItem>>();
        private ToolStrip ribbonStrip;
        private bool initializing;
        private ContextMenuStrip activeMenu;

        public event ToolClickEventHandler ToolClick;

        public event BeforeToolDropdownEventHandler BeforeToolDropdown;

        public UltraToolbarsManager()
        {
            tools = new ToolsCollection(this);
            ribbon = new Ribbon(this);
            tools.Changed += delegate { OnStructureChanged(); };
        }

        public UltraToolbarsManager(IContainer container) : this()
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        /// <summary>The root tools; other instances with the same key share their SharedProps.</summary>
        public ToolsCollection Tools
        {
            get { return tools; }
        }

        public Ribbon Ribbon
        {
            get { return ribbon; }
        }

        public MenuSettings MenuSettings
        {
            get { return menuSettings; }
        }

        public MiniToolbar MiniToolbar
        {
            get { return miniToolbar; }
        }

        public ToolbarSettings ToolbarSettings
        {
            get { return toolbarSettings; }
        }

        public Control DockWithinContainer { get; set; }

        public Type DockWithinContainerBaseType { get; set; }

        public DefaultableBoolean AlwaysShowMenusExpanded { get; set; }

        public int DesignerFlags { get; set; }

        public bool LockToolbars { get; set; }

        public bool Office2007UICompatibility { get; set; }

        /// <summary>
        /// Stored only: this stub offers no customize dialog and no toolbar options, unlike the
        /// library, where these flags enable them at run time.
        /// </summary>
        public RuntimeCustomizationOptions RuntimeCustomizationOptions { get; set; }

        public string SettingsKey { get; set; }

        public int ShowFullMenusDelay { get; set; }

        public bool ShowToolTips { get; set; } = true;

        /// <summary>
        /// Stored only: the stub always draws the ribbon on a plain ToolStrip, whatever the value,
        /// unlike the library, which restyles its toolbars and ribbon by this setting.
        /// </summary>
        public ToolbarStyle Style { get; set; }

        public bool UseLargeImagesOnMenu { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// Not read by this stub, where tool images come only from the tools' appearances, unlike
        /// the library, where an appearance can also name an image of these lists by index.
        /// </summary>
        public ImageList ImageListLarge { get; set; }

        public ImageList ImageListSmall { get; set; }

        /// <summary>Makes the popup menu tool with the key the context menu of a control (shown on right click).</summary>
        public void SetContextMenuUltra(Control control, string popupMenuToolKey)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            if (!contextMenus.ContainsKey(control))
            {
                control.MouseUp += OnContextControlMouseUp;
                control.KeyUp += OnContextControlKeyUp;
                control.Disposed += delegate { contextMenus.Remove(control); };
            }
            if (string.IsNullOrEmpty(popupMenuToolKey))
            {
                contextMenus.Remove(control);
                control.MouseUp -= OnContextControlMouseUp;
                control.KeyUp -= OnContextControlKeyUp;
                return;
            }
            contextMenus[control] = popupMenuToolKey;
        }

        public string GetContextMenuUltra(Control control)
        {
            string key;
            return contextMenus.TryGetValue(control, out key) ? key : null;
        }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            BuildRibbonStrip();
        }

        internal void RegisterDockArea(UltraToolbarsDockArea area)
        {
            if (!dockAreas.Contains(area))
            {
                dockAreas.Add(area);
            }
            if (!initializing)
            {
                BuildRibbonStrip();
            }
        }

        internal void UnregisterDockArea(UltraToolbarsDockArea area)
        {
            dockAreas.Remove(area);
        }

        internal void OnStructureChanged()
        {
            if (!initializing)
            {
                BuildRibbonStrip();
            }
        }

        internal void RaiseToolClick(ToolBase tool)
        {
            var handler = ToolClick;
            if (handler != null)
            {
                handler(this, new ToolClickEventArgs(tool));
            }
        }

        internal void ShowPopupMenu(PopupMenuTool popup, Control sourceControl, Point screenLocation)
        {
            var handler = BeforeToolDropdown;
            if (handler != null)
            {
                var args = new BeforeToolDropdownEventArgs(popup, sourceControl);
                handler(this, args);
                if (args.Cancel)
                {
                    return;
                }
            }
            if (activeMenu != null)
            {
                activeMenu.Dispose();
            }
            activeMenu = new ContextMenuStrip();
            AddMenuItems(activeMenu.Items, popup);
            if (activeMenu.Items.Count > 0)
            {
                activeMenu.Show(screenLocation);
            }
        }

        private void AddMenuItems(ToolStripItemCollection target, PopupMenuTool popup)
        {
            bool first = true;
            foreach (var tool in popup.Tools)
            {
                var shared = tool.SharedProps;
                if (!shared.Visible || !tool.InstanceProps.Visible)
                {
                    continue;
                }
                if (tool.InstanceProps.IsFirstInGroup && !first)
                {
                    target.Add(new ToolStripSeparator());
                }
                var item = new ToolStripMenuItem(tool.DisplayCaption);
                item.Enabled = shared.Enabled;
                item.Image = tool.DisplayImage;
                if (!string.IsNullOrEmpty(shared.ToolTipText))
                {
                    item.ToolTipText = shared.ToolTipText;
                }
                var root = tool.RootTool as PopupMenuTool ?? tool as PopupMenuTool;
                if (root != null && root.Tools.Count > 0)
                {
                    AddMenuItems(item.DropDownItems, root);
                }
                else
                {
                    var clicked = tool;
                    item.Click += delegate { RaiseToolClick(clicked); };
                }
                target.Add(item);
                first = false;
            }
        }

        private void OnContextControlMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            var control = (Control)sender;
            ShowContextMenu(control, control.PointToScreen(e.Location));
        }

        private void OnContextControlKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Apps || (e.KeyCode == Keys.F10 && e.Shift))
            {
                var control = (Control)sender;
                ShowContextMenu(control, control.PointToScreen(new Point(control.Width / 2, control.Height / 2)));
            }
        }

        private void ShowContextMenu(Control control, Point screenLocation)
        {
            string key;
            if (!contextMenus.TryGetValue(control, out key))
            {
                return;
            }
            var popup = tools.Find(key) as PopupMenuTool;
            if (popup != null)
            {
                ShowPopupMenu(popup, control, screenLocation);
            }
        }

        /// <summary>
        /// The library's ribbon shows tab headers, one tab's groups at a time and group captions.
        /// This stub instead lays the groups of every visible tab side by side on one tool strip,
        /// parts them only by separators, and shows no tab or group caption. It also rebuilds the
        /// whole strip on each structure change.
        /// </summary>
        private void BuildRibbonStrip()
        {
            var area = dockAreas.FirstOrDefault(a => a.DockedPosition == DockedPosition.Top);
            foreach (var pair in ribbonItems)
            {
                pair.Item1.SharedProps.Changed -= OnSharedPropsChanged;
            }
            foreach (var group in ribbon.Tabs.SelectMany(t => t.Groups))
            {
                group.Changed -= OnGroupChanged;
            }
            ribbonItems.Clear();
            groupSeparators.Clear();
            if (ribbonStrip != null)
            {
                if (ribbonStrip.Parent != null)
                {
                    ribbonStrip.Parent.Controls.Remove(ribbonStrip);
                }
                ribbonStrip.Dispose();
                ribbonStrip = null;
            }
            if (area == null || !ribbon.Visible || ribbon.Tabs.Count == 0)
            {
                if (area != null)
                {
                    area.UpdateExtent();
                }
                return;
            }
            ribbonStrip = new ToolStrip();
            ribbonStrip.Dock = DockStyle.Fill;
            ribbonStrip.GripStyle = ToolStripGripStyle.Hidden;
            ribbonStrip.ImageScalingSize = new Size(32, 32);
            ribbonStrip.ShowItemToolTips = ShowToolTips;
            ribbonStrip.CanOverflow = true;
            foreach (var tab in ribbon.Tabs.Where(t => t.Visible))
            {
                foreach (var group in tab.Groups)
                {
                    group.Changed += OnGroupChanged;
                    if (ribbonStrip.Items.Count > 0)
                    {
                        var separator = new ToolStripSeparator();
                        ribbonStrip.Items.Add(separator);
                        groupSeparators.Add(Tuple.Create(group, (ToolStripItem)separator));
                    }
                    foreach (var tool in group.Tools)
                    {
                        var item = CreateRibbonItem(tool);
                        ribbonStrip.Items.Add(item);
                        ribbonItems.Add(Tuple.Create(tool, item, group));
                        tool.SharedProps.Changed += OnSharedPropsChanged;
                    }
                }
            }
            area.Controls.Add(ribbonStrip);
            UpdateRibbonItems();
            area.UpdateExtent();
        }

        private ToolStripItem CreateRibbonItem(ToolBase tool)
        {
            var popup = tool as PopupMenuTool;
            ToolStripItem item;
            if (popup != null)
            {
                var dropDown = new ToolStripDropDownButton();
                // Opening a ribbon drop-down raises no BeforeToolDropdown in this stub, since only
                // ShowPopupMenu raises it here, unlike the library, which raises it before a popup
                // menu tool drops down.
                dropDown.DropDownOpening += delegate
                {
                    dropDown.DropDownItems.Clear();
                    AddMenuItems(dropDown.DropDownItems, popup.RootTool as PopupMenuTool ?? popup);
                };
                dropDown.DropDownItems.Add(new ToolStripMenuItem());
                item = dropDown;
            }
            else
            {
                var button = new ToolStripButton();
                button.Click += delegate { RaiseToolClick(tool); };
                item = button;
            }
            // The size is chosen once, when the strip is built: Large if the preferred or minimum
            // size is Large. The library's ribbon instead shrinks tools between their maximum and
            // minimum sizes as the form narrows, while this stub keeps the size and lets the tool
            // strip push what doesn't fit into its overflow.
            bool large = tool.InstanceProps.PreferredSizeOnRibbon == RibbonToolSize.Large || tool.InstanceProps.MinimumSizeOnRibbon == RibbonToolSize.Large;
            item.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            item.ImageScaling = large ? ToolStripItemImageScaling.SizeToFit : ToolStripItemImageScaling.None;
            item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            return item;
        }

        private void OnSharedPropsChanged(object sender, EventArgs e)
        {
            UpdateRibbonItems();
        }

        private void OnGroupChanged(object sender, EventArgs e)
        {
            UpdateRibbonItems();
        }

        private void UpdateRibbonItems()
        {
            if (ribbonStrip == null)
            {
                return;
            }
            ribbonStrip.SuspendLayout();
            foreach (var entry in ribbonItems)
            {
                var tool = entry.Item1;
                var item = entry.Item2;
                var shared = tool.SharedProps;
                item.Text = tool.DisplayCaption;
                item.Image = tool.DisplayImage;
                item.Enabled = shared.Enabled;
                item.Visible = entry.Item3.Visible && shared.Visible && tool.InstanceProps.Visible;
                item.ToolTipText = shared.ToolTipText;
            }
            bool anyBefore = false;
            foreach (var group in ribbon.Tabs.SelectMany(t => t.Groups))
            {
                bool groupShown = group.Visible && ribbonItems.Any(r => r.Item3 == group && r.Item2.Visible);
                var separator = groupSeparators.FirstOrDefault(s => s.Item1 == group);
                if (separator != null)
                {
                    separator.Item2.Visible = groupShown && anyBefore;
                }
                anyBefore = anyBefore || groupShown;
            }
            ribbonStrip.ResumeLayout(true);
            // A second pass: Mono's ToolStrip leaves an item that comes back from the overflow at
            // its overflow position, over the first item.
            ribbonStrip.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (activeMenu != null)
                {
                    activeMenu.Dispose();
                    activeMenu = null;
                }
                foreach (var control in contextMenus.Keys.ToList())
                {
                    control.MouseUp -= OnContextControlMouseUp;
                    control.KeyUp -= OnContextControlKeyUp;
                }
                contextMenus.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
