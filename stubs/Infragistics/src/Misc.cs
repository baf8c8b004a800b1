// Stand-in for Infragistics.Win.Misc (UltraLabel, UltraButton, UltraPanel, UltraGroupBox, UltraTilePanel, UltraGridBagLayoutPanel): written from this product's callers; not the library's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.Layout;

namespace Infragistics.Win.Misc
{
    internal static class BorderStyleHelper
    {
        internal static BorderStyle ToWinForms(UIElementBorderStyle style, BorderStyle defaultStyle)
        {
            switch (style)
            {
                case UIElementBorderStyle.None:
                    return BorderStyle.None;
                case UIElementBorderStyle.Default:
                    return defaultStyle;
                case UIElementBorderStyle.Inset:
                // Inset, Raised and Etched all become the same Fixed3D border here, and every
                // other non-default style becomes a single flat line, while Infragistics draws
                // each of these border styles with its own look.
                case UIElementBorderStyle.Raised:
                case UIElementBorderStyle.Etched:
                    return BorderStyle.Fixed3D;
                default:
                    return BorderStyle.FixedSingle;
            }
        }
    }

    /// <summary>
    /// A label (Label) whose look comes from an Appearance.
    /// </summary>
    public class UltraLabel : Label
    {
        private Appearance appearance;
        private Appearance hotTrackAppearance;
        private UIElementBorderStyle borderStyle;
        private Font baseFont;

        public UltraLabel()
        {
            base.BackColor = Color.Transparent;
        }

        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    Appearance = new Appearance();
                }
                return appearance;
            }
            set
            {
                if (appearance != null)
                {
                    appearance.Changed -= OnAppearanceChanged;
                }
                appearance = value;
                if (appearance != null)
                {
                    appearance.Changed += OnAppearanceChanged;
                }
                ApplyAppearance();
            }
        }

        /// <summary>
        /// The hot-track appearance is only stored. No mouse handling in this stub ever applies it,
        /// while Infragistics uses it to change the label's look as the pointer moves over the
        /// control.
        /// </summary>
        public Appearance HotTrackAppearance
        {
            get { return hotTrackAppearance ?? (hotTrackAppearance = new Appearance()); }
            set { hotTrackAppearance = value; }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = BorderStyleHelper.ToWinForms(value, System.Windows.Forms.BorderStyle.None);
            }
        }

        public UIElementBorderStyle BorderStyleInner { get; set; }

        public UIElementBorderStyle BorderStyleOuter { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public bool WrapText { get; set; } = true;

        public Size ImageSize { get; set; }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            ApplyAppearance();
        }

        private void ApplyAppearance()
        {
            if (appearance == null)
            {
                return;
            }
            if (baseFont == null)
            {
                baseFont = Font;
            }
            AppearanceApplier.Apply(this, appearance, baseFont);
            var image = appearance.GetImage(ImageList);
            if (image != null)
            {
                Image = image;
                ImageAlign = appearance.GetImageAlignment(ContentAlignment.MiddleLeft);
            }
            TextAlign = appearance.GetTextAlignment(ContentAlignment.TopLeft);
        }
    }

    /// <summary>
    /// A push button (Button) whose look comes from an Appearance.
    /// </summary>
    public class UltraButton : Button
    {
        private Appearance appearance;
        private UIElementButtonStyle buttonStyle;
        private Font baseFont;

        public UltraButton()
        {
            UseVisualStyleBackColor = true;
        }

        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    Appearance = new Appearance();
                }
                return appearance;
            }
            set
            {
                if (appearance != null)
                {
                    appearance.Changed -= OnAppearanceChanged;
                }
                appearance = value;
                if (appearance != null)
                {
                    appearance.Changed += OnAppearanceChanged;
                }
                ApplyAppearance();
            }
        }

        /// <summary>
        /// HotTrackAppearance and PressedAppearance are only stored. The stub never applies them on
        /// hover or press, unlike Infragistics, which draws the button with them in those states.
        /// </summary>
        public Appearance HotTrackAppearance { get; set; }

        public Appearance PressedAppearance { get; set; }

        public UIElementButtonStyle ButtonStyle
        {
            get { return buttonStyle; }
            set
            {
                buttonStyle = value;
                switch (value)
                {
                    case UIElementButtonStyle.Flat:
                        FlatStyle = FlatStyle.Flat;
                        break;
                    case UIElementButtonStyle.Borderless:
                        FlatStyle = FlatStyle.Flat;
                        FlatAppearance.BorderSize = 0;
                        break;
                    default:
                        FlatStyle = FlatStyle.Standard;
                        break;
                }
            }
        }

        public DefaultableBoolean UseOsThemes { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public bool ShowFocusRect { get; set; } = true;

        public bool ShowOutline { get; set; } = true;

        /// <summary>
        /// ImageSize is only stored, so the image is drawn at its own size. In Infragistics it sets
        /// the size the button's image is drawn at.
        /// </summary>
        public Size ImageSize { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        public bool WrapText { get; set; } = true;

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            ApplyAppearance();
        }

        private void ApplyAppearance()
        {
            if (appearance == null)
            {
                return;
            }
            if (baseFont == null)
            {
                baseFont = Font;
            }
            AppearanceApplier.Apply(this, appearance, baseFont);
            if (!appearance.BorderColor.IsEmpty)
            {
                FlatAppearance.BorderColor = appearance.BorderColor;
            }
            var image = appearance.GetImage(ImageList);
            if (image != null)
            {
                Image = image;
                ImageAlign = appearance.GetImageAlignment(ContentAlignment.MiddleCenter);
                TextImageRelation = TextImageRelation.ImageBeforeText;
            }
        }
    }

    /// <summary>
    /// A panel (Panel) whose child controls go into its ClientArea.
    /// </summary>
    public class UltraPanel : Panel, ISupportInitialize
    {
        private readonly ClientAreaPanel clientArea;
        private Appearance appearance;
        private UIElementBorderStyle borderStyle;

        public UltraPanel()
        {
            clientArea = new ClientAreaPanel(this);
            clientArea.Dock = DockStyle.Fill;
            clientArea.Name = "ClientArea";
            base.Controls.Add(clientArea);
        }

        /// <summary>The panel that holds the child controls.</summary>
        public Panel ClientArea
        {
            get { return clientArea; }
        }

        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    Appearance = new Appearance();
                }
                return appearance;
            }
            set
            {
                if (appearance != null)
                {
                    appearance.Changed -= OnAppearanceChanged;
                }
                appearance = value;
                if (appearance != null)
                {
                    appearance.Changed += OnAppearanceChanged;
                }
                OnAppearanceChanged(this, EventArgs.Empty);
            }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = BorderStyleHelper.ToWinForms(value, System.Windows.Forms.BorderStyle.None);
            }
        }

        public new bool AutoScroll
        {
            get { return clientArea.AutoScroll; }
            set { clientArea.AutoScroll = value; }
        }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void OnAppearanceChanged(object sender, EventArgs e)
        {
            if (appearance == null)
            {
                return;
            }
            if (!appearance.BackColor.IsEmpty)
            {
                BackColor = appearance.BackColor;
                clientArea.BackColor = appearance.BackColor;
            }
            if (!appearance.ForeColor.IsEmpty)
            {
                ForeColor = appearance.ForeColor;
            }
            var image = appearance.GetImage(null);
            if (image != null)
            {
                clientArea.BackgroundImage = image;
            }
            if (!appearance.BorderColor.IsEmpty && base.BorderStyle == System.Windows.Forms.BorderStyle.None)
            {
                base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        private sealed class ClientAreaPanel : Panel
        {
            private readonly UltraPanel owner;

            internal ClientAreaPanel(UltraPanel owner)
            {
                this.owner = owner;
            }

            public override string ToString()
            {
                return owner.Name + ".ClientArea";
            }
        }
    }

    public enum GroupBoxHeaderPosition
    {
        Default = 0,
        TopInsideBorder,
        TopOnBorder,
        TopOutsideBorder
    }

    public enum GroupBoxViewStyle
    {
        Default = 0,
        Standard,
        Office2000,
        Office2003,
        Office2007,
        XP,
        Rectangular,
        VisualStudio2005
    }

    public enum GroupBoxBorderStyle
    {
        Default = 0,
        None,
        Rectangular3D,
        RectangularSolid,
        RectangularInset,
        RectangularDouble,
        HeaderDouble,
        HeaderSolid,
        Rounded
    }

    /// <summary>
    /// A group box (GroupBox) with an Appearance and update batching.
    /// </summary>
    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        private Appearance appearance;
        private Appearance headerAppearance;
        private int updateCount;

        /// <summary>
        /// The appearance is copied onto the control once, when it is assigned. Later edits to the
        /// same Appearance object are not reapplied, because no Changed handler is attached here.
        /// Infragistics instead updates the control when its appearance changes. HeaderAppearance
        /// is never applied at all.
        /// </summary>
        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                if (appearance != null)
                {
                    AppearanceApplier.Apply(this, appearance, Font);
                }
            }
        }

        public Appearance HeaderAppearance
        {
            get { return headerAppearance ?? (headerAppearance = new Appearance()); }
            set { headerAppearance = value; }
        }

        /// <summary>
        /// HeaderPosition, ViewStyle and BorderStyle are only stored, so the stub always paints a
        /// plain WinForms group box. In Infragistics these properties change how the header and
        /// border are drawn.
        /// </summary>
        public GroupBoxHeaderPosition HeaderPosition { get; set; }

        public GroupBoxViewStyle ViewStyle { get; set; }

        public GroupBoxBorderStyle BorderStyle { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public void BeginUpdate()
        {
            if (updateCount++ == 0)
            {
                SuspendLayout();
            }
        }

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
            {
                ResumeLayout(true);
                Invalidate(true);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>
    /// Look of a tile.
    /// </summary>
    public class TileSettings
    {
        private Appearance headerAppearance;

        internal event EventHandler Changed;

        private UIElementBorderStyle borderStyle;
        private int headerExtent;

        public UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set { borderStyle = value; OnChanged(); }
        }

        public Appearance HeaderAppearance
        {
            get { return headerAppearance ?? (HeaderAppearance = new Appearance()); }
            set { headerAppearance = value; OnChanged(); }
        }

        public int HeaderExtent
        {
            get { return headerExtent; }
            set { headerExtent = value; OnChanged(); }
        }

        /// <summary>
        /// These flags are only stored and raise no Changed event. The header is shown exactly when
        /// the caption is non-empty, whatever ShowHeader says. In Infragistics, ShowHeader set to
        /// False hides the header, and the button, shadow and drag flags affect the tile's look and
        /// behaviour.
        /// </summary>
        public DefaultableBoolean ShowCloseButton { get; set; }

        public DefaultableBoolean ShowStateChangeButton { get; set; }

        public DefaultableBoolean ShowTileShadow { get; set; }

        public DefaultableBoolean ShowHeader { get; set; }

        public DefaultableBoolean AllowDrag { get; set; }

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
    /// A tile of an UltraTilePanel: a caption header above one content control.
    /// </summary>
    public class UltraTile : Panel
    {
        private readonly Label header;
        private readonly TileSettings settings = new TileSettings();
        private Control content;
        private string caption;
        private Point positionInNormalMode;

        public UltraTile()
        {
            header = new Label();
            header.Dock = DockStyle.Top;
            header.AutoSize = false;
            header.TextAlign = ContentAlignment.MiddleLeft;
            header.Visible = false;
            base.Controls.Add(header);
            settings.Changed += delegate { UpdateHeader(); };
        }

        public UltraTile(string caption) : this()
        {
            Caption = caption;
        }

        public string Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                UpdateHeader();
            }
        }

        /// <summary>The control that fills the tile.</summary>
        public Control Control
        {
            get { return content; }
            set
            {
                content = value;
                if (content != null)
                {
                    content.Dock = DockStyle.Fill;
                    if (content.Parent != this)
                    {
                        Controls.Add(content);
                    }
                    content.BringToFront();
                }
            }
        }

        public TileSettings Settings
        {
            get { return settings; }
        }

        public bool AllowMoving { get; set; } = true;

        /// <summary>Column (X) and row (Y) of the tile in the panel.</summary>
        public Point PositionInNormalMode
        {
            get { return positionInNormalMode; }
            set
            {
                positionInNormalMode = value;
                if (Parent != null)
                {
                    Parent.PerformLayout();
                }
            }
        }

        /// <summary>
        /// State is only stored. The panel's OnLayout ignores it and gives every tile the same
        /// normal-mode cell. Infragistics lays out tiles in the Large and Minimized states
        /// differently from normal tiles.
        /// </summary>
        public TileState State { get; set; }

        public object Key { get; set; }

        private void UpdateHeader()
        {
            header.Text = caption ?? string.Empty;
            header.Height = settings.HeaderExtent > 0 ? settings.HeaderExtent : header.PreferredHeight + 4;
            header.Visible = !string.IsNullOrEmpty(caption);
            var appearance = settings.HeaderAppearance;
            AppearanceApplier.Apply(header, appearance, header.Font);
            base.BorderStyle = BorderStyleHelper.ToWinForms(settings.BorderStyle, System.Windows.Forms.BorderStyle.FixedSingle);
        }
    }

    public enum TileState
    {
        Normal = 0,
        Large,
        Minimized
    }

    /// <summary>
    /// The tiles of an UltraTilePanel.
    /// </summary>
    public class TilesCollection : SubObjectsCollectionBase<UltraTile>
    {
        private readonly UltraTilePanel owner;

        internal TilesCollection(UltraTilePanel owner)
        {
            this.owner = owner;
        }

        public UltraTile Add(UltraTile tile)
        {
            Items.Add(tile);
            if (tile.Parent != owner)
            {
                owner.Controls.Add(tile);
            }
            owner.PerformLayout();
            return tile;
        }

        public void AddRange(UltraTile[] tiles)
        {
            foreach (var tile in tiles)
            {
                Add(tile);
            }
        }

        public void Remove(UltraTile tile)
        {
            Items.Remove(tile);
            owner.Controls.Remove(tile);
            owner.PerformLayout();
        }

        public void Clear()
        {
            foreach (var tile in Items.ToList())
            {
                owner.Controls.Remove(tile);
            }
            Items.Clear();
            owner.PerformLayout();
        }
    }

    /// <summary>
    /// A panel that lays its tiles out in a grid of columns and rows.
    /// </summary>
    public class UltraTilePanel : Panel, ISupportInitialize
    {
        private readonly TilesCollection tiles;
        private Appearance appearance;
        private UIElementBorderStyle borderStyle;
        private Size normalModeDimensions;

        public UltraTilePanel()
        {
            tiles = new TilesCollection(this);
        }

        public TilesCollection Tiles
        {
            get { return tiles; }
        }

        /// <summary>Columns (Width) and rows (Height) of the tile grid; zero means as many as the tiles need.</summary>
        public Size NormalModeDimensions
        {
            get { return normalModeDimensions; }
            set
            {
                normalModeDimensions = value;
                PerformLayout();
            }
        }

        public Size MinimumTileSize { get; set; }

        /// <summary>
        /// MaximumVisibleLargeTiles is only stored, because this stub has no large-tile layout for
        /// it to limit.
        /// </summary>
        public int MaximumVisibleLargeTiles { get; set; }

        public int TileSpacing { get; set; } = 2;

        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                if (appearance != null)
                {
                    AppearanceApplier.Apply(this, appearance, Font);
                }
            }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = BorderStyleHelper.ToWinForms(value, System.Windows.Forms.BorderStyle.None);
            }
        }

        public DefaultableBoolean UseOsThemes { get; set; }

        public bool UseAppStyling { get; set; } = true;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var visibleTiles = tiles.Where(t => t.Visible || !IsHandleCreated).ToList();
            if (visibleTiles.Count == 0)
            {
                return;
            }
            int columns = normalModeDimensions.Width > 0 ? normalModeDimensions.Width : Math.Max(1, visibleTiles.Max(t => t.PositionInNormalMode.X) + 1);
            int rows = normalModeDimensions.Height > 0 ? normalModeDimensions.Height : Math.Max(1, visibleTiles.Max(t => t.PositionInNormalMode.Y) + 1);
            var area = DisplayRectangle;
            int spacing = TileSpacing;
            int cellWidth = Math.Max(MinimumTileSize.Width, (area.Width - spacing * (columns + 1)) / columns);
            int cellHeight = Math.Max(MinimumTileSize.Height, (area.Height - spacing * (rows + 1)) / rows);
            var taken = new HashSet<Point>();
            foreach (var tile in visibleTiles)
            {
                var position = tile.PositionInNormalMode;
                position = new Point(Math.Min(Math.Max(0, position.X), columns - 1), Math.Min(Math.Max(0, position.Y), rows - 1));
                if (taken.Contains(position))
                {
                    position = FirstFree(taken, columns, rows, position);
                }
                taken.Add(position);
                tile.Bounds = new Rectangle(
                    area.Left + spacing + position.X * (cellWidth + spacing),
                    area.Top + spacing + position.Y * (cellHeight + spacing),
                    cellWidth,
                    cellHeight);
            }
        }

        private static Point FirstFree(HashSet<Point> taken, int columns, int rows, Point fallback)
        {
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    var candidate = new Point(x, y);
                    if (!taken.Contains(candidate))
                    {
                        return candidate;
                    }
                }
            }
            return fallback;
        }
    }

    /// <summary>
    /// A panel that places its controls in a grid by their grid-bag constraints.
    /// </summary>
    public class UltraGridBagLayoutPanel : Panel, ISupportInitialize
    {
        private readonly Dictionary<Control, GridBagConstraint> constraints = new Dictionary<Control, GridBagConstraint>();
        private readonly Dictionary<Control, Size> preferredSizes = new Dictionary<Control, Size>();

        public bool ExpandToFitHeight { get; set; }

        public bool ExpandToFitWidth { get; set; }

        public void SetGridBagConstraint(Control control, GridBagConstraint constraint)
        {
            constraints[control] = constraint;
            PerformLayout();
        }

        public GridBagConstraint GetGridBagConstraint(Control control)
        {
            GridBagConstraint constraint;
            if (!constraints.TryGetValue(control, out constraint))
            {
                constraint = new GridBagConstraint();
                constraints[control] = constraint;
            }
            return constraint;
        }

        public void SetPreferredSize(Control control, Size size)
        {
            preferredSizes[control] = size;
            PerformLayout();
        }

        public Size GetPreferredSize(Control control)
        {
            Size size;
            return preferredSizes.TryGetValue(control, out size) ? size : control.Size;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var placed = new List<KeyValuePair<Control, GridBagConstraint>>();
            int nextX = 0;
            foreach (Control control in Controls)
            {
                GridBagConstraint constraint;
                if (!constraints.TryGetValue(control, out constraint))
                {
                    continue;
                }
                if (constraint.OriginX < 0)
                {
                    constraint.OriginX = nextX;
                }
                if (constraint.OriginY < 0)
                {
                    constraint.OriginY = 0;
                }
                nextX = constraint.OriginX + Math.Max(1, constraint.SpanX);
                placed.Add(new KeyValuePair<Control, GridBagConstraint>(control, constraint));
            }
            if (placed.Count == 0)
            {
                return;
            }
            int columnCount = placed.Max(p => p.Value.OriginX + Math.Max(1, p.Value.SpanX));
            int rowCount = placed.Max(p => p.Value.OriginY + Math.Max(1, p.Value.SpanY));
            var widths = new int[columnCount];
            var heights = new int[rowCount];
            var weightX = new float[columnCount];
            var weightY = new float[rowCount];
            foreach (var pair in placed)
            {
                var size = GetPreferredSize(pair.Key);
                var c = pair.Value;
                int spanX = Math.Max(1, c.SpanX);
                int spanY = Math.Max(1, c.SpanY);
                for (int x = c.OriginX; x < c.OriginX + spanX; x++)
                {
                    widths[x] = Math.Max(widths[x], size.Width / spanX);
                    weightX[x] = Math.Max(weightX[x], c.WeightX / spanX);
                }
                for (int y = c.OriginY; y < c.OriginY + spanY; y++)
                {
                    heights[y] = Math.Max(heights[y], size.Height / spanY);
                    weightY[y] = Math.Max(weightY[y], c.WeightY / spanY);
                }
            }
            var area = DisplayRectangle;
            Distribute(widths, weightX, area.Width);
            Distribute(heights, weightY, area.Height);
            foreach (var pair in placed)
            {
                var c = pair.Value;
                int spanX = Math.Max(1, c.SpanX);
                int spanY = Math.Max(1, c.SpanY);
                int left = area.Left + widths.Take(c.OriginX).Sum();
                int top = area.Top + heights.Take(c.OriginY).Sum();
                int cellWidth = widths.Skip(c.OriginX).Take(spanX).Sum();
                int cellHeight = heights.Skip(c.OriginY).Take(spanY).Sum();
                var cell = new Rectangle(left, top, cellWidth, cellHeight);
                cell = new Rectangle(cell.Left + c.Insets.Left, cell.Top + c.Insets.Top,
                    Math.Max(0, cell.Width - c.Insets.Horizontal), Math.Max(0, cell.Height - c.Insets.Vertical));
                var preferred = GetPreferredSize(pair.Key);
                int width = c.Fill == FillType.Both || c.Fill == FillType.Horizontal ? cell.Width : Math.Min(preferred.Width, cell.Width);
                int height = c.Fill == FillType.Both || c.Fill == FillType.Vertical ? cell.Height : Math.Min(preferred.Height, cell.Height);
                int x0 = cell.Left;
                int y0 = cell.Top;
                switch (c.Anchor)
                {
                    case AnchorType.Center:
                        x0 += (cell.Width - width) / 2;
                        y0 += (cell.Height - height) / 2;
                        break;
                    case AnchorType.Top:
                        x0 += (cell.Width - width) / 2;
                        break;
                    case AnchorType.Bottom:
                        x0 += (cell.Width - width) / 2;
                        y0 += cell.Height - height;
                        break;
                    case AnchorType.Left:
                        y0 += (cell.Height - height) / 2;
                        break;
                    case AnchorType.Right:
                        x0 += cell.Width - width;
                        y0 += (cell.Height - height) / 2;
                        break;
                    case AnchorType.TopRight:
                        x0 += cell.Width - width;
                        break;
                    case AnchorType.BottomRight:
                        x0 += cell.Width - width;
                        y0 += cell.Height - height;
                        break;
                    case AnchorType.BottomLeft:
                        y0 += cell.Height - height;
                        break;
                }
                pair.Key.Bounds = new Rectangle(x0, y0, width, height);
            }
        }

        private static void Distribute(int[] sizes, float[] weights, int available)
        {
            int extra = available - sizes.Sum();
            if (extra == 0 || sizes.Length == 0)
            {
                return;
            }
            float totalWeight = weights.Sum();
            if (totalWeight <= 0)
            {
                if (extra > 0)
                {
                    return;
                }
                weights = sizes.Select(s => (float)s).ToArray();
                totalWeight = weights.Sum();
                if (totalWeight <= 0)
                {
                    return;
                }
            }
            int given = 0;
            for (int i = 0; i < sizes.Length; i++)
            {
                int share = (int)(extra * weights[i] / totalWeight);
                sizes[i] = Math.Max(0, sizes[i] + share);
                given += share;
            }
        }
    }
}
