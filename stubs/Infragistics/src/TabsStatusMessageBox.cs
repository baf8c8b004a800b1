// Stand-in for Infragistics.Win.UltraWinTabControl, UltraWinTabs, UltraWinStatusBar and UltraMessageBox: written from this product's callers; not the library's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTabs
{
    public enum TabLayoutStyle
    {
        SingleRowAutoSize = 0,
        SingleRowFixed,
        SingleRowSizeToFit,
        SingleRowTabsPerRow,
        MultiRowAutoSize,
        MultiRowFixed,
        MultiRowSizeToFit,
        MultiRowTabsPerRow,
        SingleRowCompressed,
        SingleRowFixedWithNavigationArrows
    }
}

namespace Infragistics.Win.UltraWinTabControl
{
    public enum UltraTabControlStyle
    {
        Default = 0,
        Flat,
        Office2003,
        Office2007Ribbon,
        PropertyPage,
        PropertyPage2003,
        StateButtons,
        VisualStudio,
        VisualStudio2005,
        Wizard
    }

    /// <summary>
    /// The page (TabPage) that holds the controls of one tab.
    /// </summary>
    public class UltraTabPageControl : TabPage
    {
        /// <summary>The tab this page belongs to.</summary>
        public UltraTab Tab { get; internal set; }
    }

    /// <summary>
    /// The page whose controls every tab shows; it is not itself a tab.
    /// </summary>
    public class UltraTabSharedControlsPage : TabPage
    {
    }

    /// <summary>
    /// A tab of an UltraTabControl: key, text, visibility and its page.
    /// </summary>
    public class UltraTab
    {
        private string text;
        private bool visible = true;
        private bool enabled = true;
        private UltraTabPageControl tabPage;
        private Appearance appearance;

        public UltraTab()
        {
        }

        public UltraTab(string key, string text)
        {
            Key = key;
            this.text = text;
        }

        public string Key { get; set; }

        public string Text
        {
            get { return text ?? string.Empty; }
            set
            {
                text = value;
                if (tabPage != null)
                {
                    tabPage.Text = Text;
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
                    if (TabControl != null)
                    {
                        TabControl.UpdatePages();
                    }
                }
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if (tabPage != null)
                {
                    tabPage.Enabled = value;
                }
            }
        }

        public UltraTabPageControl TabPage
        {
            get { return tabPage; }
            set
            {
                tabPage = value;
                if (tabPage != null)
                {
                    tabPage.Tab = this;
                    if (text != null)
                    {
                        tabPage.Text = text;
                    }
                }
            }
        }

        public Appearance Appearance
        {
            get { return appearance ?? (appearance = new Appearance()); }
            set
            {
                appearance = value;
                if (TabControl != null)
                {
                    TabControl.ApplyTabImage(this);
                }
            }
        }

        internal Appearance AppearanceIfSet
        {
            get { return appearance; }
        }

        public object Tag { get; set; }

        /// <summary>
        /// ToolTipText is only stored and is never handed to the page or the tab strip, so no
        /// tooltip appears. The library's tabs show this text as their tooltip.
        /// </summary>
        public string ToolTipText { get; set; }

        public string ForceApplyResources { get; set; }

        public UltraTabControl TabControl { get; internal set; }

        public int Index
        {
            get { return TabControl == null ? -1 : TabControl.Tabs.IndexOf(this); }
        }

        public bool Selected
        {
            get { return TabControl != null && TabControl.SelectedTab == this; }
            set
            {
                if (value && TabControl != null)
                {
                    TabControl.SelectedTab = this;
                }
            }
        }

        public bool Active
        {
            get { return Selected; }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// The tabs of an UltraTabControl, found by key or index.
    /// </summary>
    public class UltraTabsCollection : SubObjectsCollectionBase<UltraTab>
    {
        private readonly UltraTabControl owner;

        internal UltraTabsCollection(UltraTabControl owner)
        {
            this.owner = owner;
        }

        public UltraTab this[string key]
        {
            get
            {
                return ItemWithKey(t => t.Key == key, key);
            }
        }

        public new UltraTab this[int index]
        {
            get { return Items[index]; }
        }

        public bool Exists(string key)
        {
            return Items.Any(t => t.Key == key);
        }

        public UltraTab Add(string key, string text)
        {
            var tab = new UltraTab(key, text);
            if (tab.TabPage == null)
            {
                tab.TabPage = new UltraTabPageControl();
            }
            AddRange(new[] { tab });
            return tab;
        }

        public void AddRange(UltraTab[] tabs)
        {
            foreach (var tab in tabs)
            {
                tab.TabControl = owner;
                Items.Add(tab);
            }
            owner.UpdatePages();
        }

        public void Remove(UltraTab tab)
        {
            if (Items.Remove(tab))
            {
                tab.TabControl = null;
                owner.UpdatePages();
            }
        }
    }

    public class SelectedTabChangedEventArgs : EventArgs
    {
        public SelectedTabChangedEventArgs(UltraTab previousSelectedTab, UltraTab tab)
        {
            PreviousSelectedTab = previousSelectedTab;
            Tab = tab;
        }

        public UltraTab PreviousSelectedTab { get; private set; }

        public UltraTab Tab { get; private set; }
    }

    public delegate void SelectedTabChangedEventHandler(object sender, SelectedTabChangedEventArgs e);

    /// <summary>
    /// A tab control (TabControl) whose tabs are UltraTabs; hidden tabs are taken out of the tab strip.
    /// </summary>
    public class UltraTabControl : TabControl, ISupportInitialize
    {
        private readonly UltraTabsCollection tabs;
        private UltraTab selectedTab;
        private bool updatingPages;
        private ImageList tabImages;
        private Appearance appearance;

        public event SelectedTabChangedEventHandler SelectedTabChanged;

        public UltraTabControl()
        {
            tabs = new UltraTabsCollection(this);
        }

        public UltraTabsCollection Tabs
        {
            get { return tabs; }
        }

        /// <summary>The selected tab (it may be hidden when it was selected before being shown).</summary>
        public new UltraTab SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (selectedTab == value)
                {
                    return;
                }
                var previous = selectedTab;
                selectedTab = value;
                if (value != null && value.TabPage != null && TabPages.Contains(value.TabPage))
                {
                    updatingPages = true;
                    try
                    {
                        base.SelectedTab = value.TabPage;
                    }
                    finally
                    {
                        updatingPages = false;
                    }
                }
                OnSelectedTabChanged(previous, value);
            }
        }

        /// <summary>
        /// ActiveTab here is just another name for SelectedTab. In Infragistics, the active tab,
        /// the one with focus, can differ from the selected tab whose page is shown.
        /// </summary>
        public UltraTab ActiveTab
        {
            get { return selectedTab; }
            set { SelectedTab = value; }
        }

        public UltraTabSharedControlsPage SharedControlsPage { get; set; }

        /// <summary>
        /// Style, TabLayoutStyle and TabsPerRow are only stored in this stub and change neither the
        /// look nor the row layout of the tabs. In Infragistics they set how the tab strip is drawn
        /// and how its tabs are arranged into rows.
        /// </summary>
        public UltraTabControlStyle Style { get; set; }

        public Infragistics.Win.UltraWinTabs.TabLayoutStyle TabLayoutStyle { get; set; }

        public int TabsPerRow { get; set; }

        public bool AllowTabClosing { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseFlatMode { get; set; }

        public DefaultableBoolean UseHotTracking { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// The draw filter is stored but never called in this stub. In the library, the control
        /// passes its UI elements to this filter while it draws.
        /// </summary>
        public IUIElementDrawFilter DrawFilter { get; set; }

        public Appearance Appearance
        {
            get { return appearance ?? (appearance = new Appearance()); }
            set { appearance = value; }
        }

        public Appearance ClientAreaAppearance { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            UpdatePages();
        }

        /// <summary>Puts the pages of the visible tabs, in tab order, into the tab strip.</summary>
        internal void UpdatePages()
        {
            if (tabs.Count == 0)
            {
                return;
            }
            updatingPages = true;
            SuspendLayout();
            try
            {
                var wanted = tabs.Where(t => t.Visible && t.TabPage != null).Select(t => t.TabPage).ToList();
                var current = TabPages.Cast<TabPage>().ToList();
                if (!current.SequenceEqual(wanted))
                {
                    foreach (var page in current.Where(p => !wanted.Contains(p)))
                    {
                        TabPages.Remove(page);
                    }
                    for (int i = 0; i < wanted.Count; i++)
                    {
                        var page = wanted[i];
                        int index = TabPages.IndexOf(page);
                        if (index != i)
                        {
                            if (index >= 0)
                            {
                                TabPages.Remove(page);
                            }
                            TabPages.Insert(i, page);
                        }
                    }
                }
                foreach (var tab in tabs)
                {
                    if (tab.TabPage != null && tab.Text.Length > 0)
                    {
                        tab.TabPage.Text = tab.Text;
                    }
                    ApplyTabImage(tab);
                }
                if (selectedTab != null && selectedTab.TabPage != null && TabPages.Contains(selectedTab.TabPage))
                {
                    base.SelectedTab = selectedTab.TabPage;
                    // Mono's TabControl shows a page only when the selected index changes, not when the page
                    // is inserted at that index; its TabPage.Visible setter does nothing, Control's does.
                    foreach (Control page in TabPages)
                    {
                        page.Visible = page == selectedTab.TabPage;
                    }
                }
            }
            finally
            {
                ResumeLayout(true);
                updatingPages = false;
            }
            if (selectedTab == null || !selectedTab.Visible)
            {
                var page = base.SelectedTab as UltraTabPageControl;
                if (page != null && page.Tab != null && page.Tab != selectedTab)
                {
                    var previous = selectedTab;
                    selectedTab = page.Tab;
                    OnSelectedTabChanged(previous, selectedTab);
                }
            }
        }

        internal void ApplyTabImage(UltraTab tab)
        {
            var image = tab.AppearanceIfSet == null ? null : tab.AppearanceIfSet.GetImage(null);
            if (image == null || tab.TabPage == null)
            {
                return;
            }
            if (tabImages == null)
            {
                tabImages = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
                ImageList = tabImages;
            }
            string key = tab.Key ?? tab.GetHashCode().ToString();
            if (!tabImages.Images.ContainsKey(key))
            {
                tabImages.Images.Add(key, image);
            }
            tab.TabPage.ImageKey = key;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (updatingPages)
            {
                return;
            }
            var page = base.SelectedTab as UltraTabPageControl;
            var tab = page == null ? null : page.Tab;
            if (tab != null && tab != selectedTab)
            {
                var previous = selectedTab;
                selectedTab = tab;
                OnSelectedTabChanged(previous, tab);
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is UltraTabSharedControlsPage && !updatingPages)
            {
                SharedControlsPage = (UltraTabSharedControlsPage)e.Control;
                BeginInvokeRemoval(e.Control);
            }
        }

        private void BeginInvokeRemoval(Control page)
        {
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(() => TabPages.Remove((TabPage)page)));
            }
            else
            {
                HandleCreated += delegate { TabPages.Remove((TabPage)page); };
            }
        }

        protected virtual void OnSelectedTabChanged(UltraTab previous, UltraTab tab)
        {
            var handler = SelectedTabChanged;
            if (handler != null)
            {
                handler(this, new SelectedTabChangedEventArgs(previous, tab));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && tabImages != null)
            {
                tabImages.Dispose();
                tabImages = null;
            }
            base.Dispose(disposing);
        }
    }
}

namespace Infragistics.Win.UltraWinStatusBar
{
    public enum PanelStyle
    {
        Text = 0,
        AutoStatusText,
        Button,
        StateButton,
        ControlContainer,
        Date,
        Time,
        Progress,
        KeyState,
        MDIList,
        CursorPosition
    }

    public enum PanelSizing
    {
        Automatic = 0,
        Fixed,
        Spring,
        Adjustable
    }

    /// <summary>
    /// A panel of an UltraStatusBar.
    /// </summary>
    public class UltraStatusPanel
    {
        private readonly ToolStripStatusLabel label = new ToolStripStatusLabel();
        private int width;
        private PanelSizing sizingMode;

        public UltraStatusPanel()
        {
            label.TextAlign = ContentAlignment.MiddleLeft;
        }

        public string Key { get; set; }

        public string Text
        {
            get { return label.Text; }
            set { label.Text = value; }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;
                if (value > 0 && sizingMode != PanelSizing.Spring)
                {
                    label.AutoSize = false;
                    label.Width = value;
                }
            }
        }

        public PanelSizing SizingMode
        {
            get { return sizingMode; }
            set
            {
                sizingMode = value;
                label.Spring = value == PanelSizing.Spring;
                if (value == PanelSizing.Automatic)
                {
                    label.AutoSize = true;
                }
            }
        }

        /// <summary>
        /// Style is only stored here, and every panel shows just its Text. Date, Time, Progress or
        /// KeyState panels therefore show nothing of their own in this stub, unlike the library,
        /// which fills such panels in itself.
        /// </summary>
        public PanelStyle Style { get; set; }

        public bool Visible
        {
            get { return label.Visible; }
            set { label.Visible = value; }
        }

        public bool Enabled
        {
            get { return label.Enabled; }
            set { label.Enabled = value; }
        }

        public string ToolTipText
        {
            get { return label.ToolTipText; }
            set { label.ToolTipText = value; }
        }

        /// <summary>
        /// BorderStyle and Appearance are stored but never applied to the label. In the library
        /// they set the panel's border and colours.
        /// </summary>
        public UIElementBorderStyle BorderStyle { get; set; }

        public Appearance Appearance { get; set; }

        public object Tag { get; set; }

        public string ForceApplyResources { get; set; }

        internal ToolStripStatusLabel Label
        {
            get { return label; }
        }
    }

    /// <summary>
    /// The panels of an UltraStatusBar, found by key or index.
    /// </summary>
    public class StatusPanelsCollection : SubObjectsCollectionBase<UltraStatusPanel>
    {
        private readonly UltraStatusBar owner;

        internal StatusPanelsCollection(UltraStatusBar owner)
        {
            this.owner = owner;
        }

        public UltraStatusPanel this[string key]
        {
            get
            {
                return ItemWithKey(p => p.Key == key, key);
            }
        }

        public new UltraStatusPanel this[int index]
        {
            get { return Items[index]; }
        }

        public bool Exists(string key)
        {
            return Items.Any(p => p.Key == key);
        }

        public UltraStatusPanel Add(string key)
        {
            var panel = new UltraStatusPanel { Key = key };
            AddRange(new[] { panel });
            return panel;
        }

        public void AddRange(UltraStatusPanel[] panels)
        {
            foreach (var panel in panels)
            {
                Items.Add(panel);
                owner.Items.Add(panel.Label);
            }
        }
    }

    /// <summary>
    /// A status bar (StatusStrip) of keyed panels.
    /// </summary>
    public class UltraStatusBar : StatusStrip, ISupportInitialize
    {
        private readonly StatusPanelsCollection panels;

        public UltraStatusBar()
        {
            panels = new StatusPanelsCollection(this);
            SizingGrip = false;
        }

        public StatusPanelsCollection Panels
        {
            get { return panels; }
        }

        public DefaultableBoolean UseOsThemes { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public Appearance Appearance { get; set; }

        public Appearance PanelAppearance { get; set; }

        public UIElementBorderStyle BorderStylePanel { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace Infragistics.Win.UltraMessageBox
{
    /// <summary>
    /// Help settings of a message box.
    /// </summary>
    public class HelpInfo
    {
        public HelpInfo()
        {
        }

        public HelpInfo(string filePath)
        {
            FilePath = filePath;
            Navigator = HelpNavigator.TableOfContents;
        }

        /// <summary>Help opened at a topic of the help file.</summary>
        public HelpInfo(string filePath, string topic) : this(filePath)
        {
            Topic = topic;
            Navigator = HelpNavigator.Topic;
        }

        public string FilePath { get; set; }

        public string Topic { get; set; }

        public HelpNavigator Navigator { get; set; }
    }

    /// <summary>
    /// What a message box shows: text, caption, buttons, icon and owner.
    /// </summary>
    public class UltraMessageBoxInfo
    {
        public UltraMessageBoxInfo()
        {
            Buttons = MessageBoxButtons.OK;
            Icon = MessageBoxIcon.None;
            DefaultButton = MessageBoxDefaultButton.Button1;
        }

        public string Text { get; set; }

        /// <summary>Text with simple markup (such as br and b tags); shown as plain text.</summary>
        public string TextFormatted { get; set; }

        public string Caption { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        public MessageBoxButtons Buttons { get; set; }

        public MessageBoxIcon Icon { get; set; }

        public MessageBoxDefaultButton DefaultButton { get; set; }

        public IWin32Window Owner { get; set; }

        public DefaultableBoolean ShowHelpButton { get; set; }

        public HelpInfo HelpInfo { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Header, body and footer are joined into the single text of a standard message box,
        /// separated by one blank line, and empty parts are skipped. For example, Header "A" with
        /// Text "B" and no footer gives "A", a blank line, then "B". The library's box shows the
        /// header and footer in areas of their own.
        /// </summary>
        internal string DisplayText
        {
            get
            {
                var parts = new List<string>();
                if (!string.IsNullOrEmpty(Header))
                {
                    parts.Add(Header);
                }
                string body = !string.IsNullOrEmpty(TextFormatted)
                    ? Infragistics.Win.FormattedLinkLabel.FormattedText.Parse(TextFormatted).PlainText
                    : Text;
                if (!string.IsNullOrEmpty(body))
                {
                    parts.Add(body);
                }
                if (!string.IsNullOrEmpty(Footer))
                {
                    parts.Add(Footer);
                }
                return string.Join(Environment.NewLine + Environment.NewLine, parts);
            }
        }
    }

    /// <summary>
    /// Shows message boxes (through MessageBox) described by UltraMessageBoxInfo.
    /// </summary>
    public class UltraMessageBoxManager : Component
    {
        public UltraMessageBoxManager()
        {
        }

        public UltraMessageBoxManager(IContainer container) : this()
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        /// <summary>
        /// Shows a standard Windows Forms MessageBox, so the manager's UseAppStyling and
        /// UseOsThemes settings have no effect in this stub. Infragistics shows its own styled
        /// dialog instead.
        /// </summary>
        public static DialogResult Show(UltraMessageBoxInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            var helpInfo = info.ShowHelpButton == DefaultableBoolean.True ? info.HelpInfo : null;
            if (helpInfo != null && !string.IsNullOrEmpty(helpInfo.FilePath))
            {
                return MessageBox.Show(info.Owner, info.DisplayText, info.Caption ?? string.Empty, info.Buttons, info.Icon, info.DefaultButton,
                    0, helpInfo.FilePath, helpInfo.Navigator, helpInfo.Topic);
            }
            return MessageBox.Show(info.Owner, info.DisplayText, info.Caption ?? string.Empty, info.Buttons, info.Icon, info.DefaultButton);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(new UltraMessageBoxInfo { Text = text, Caption = caption });
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(new UltraMessageBoxInfo { Owner = owner, Text = text, Caption = caption, Buttons = buttons, Icon = icon });
        }

        /// <summary>Shows the box described by the info.</summary>
        public DialogResult ShowMessageBox(UltraMessageBoxInfo info)
        {
            return Show(info);
        }

        public DialogResult ShowMessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(owner, text, caption, buttons, icon);
        }
    }
}
