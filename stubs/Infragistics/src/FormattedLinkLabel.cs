// Stand-in for Infragistics.Win.FormattedLinkLabel (formatted link label and editor): written from this product's callers; not the library's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Infragistics.Win.FormattedLinkLabel
{
    /// <summary>
    /// Text with simple markup (a, b, i, u, span, br, p and entities), reduced to plain text and its links.
    /// </summary>
    internal sealed class FormattedText
    {
        private static readonly Regex TagPattern = new Regex(@"<(/?)([a-zA-Z]+)([^>]*)>", RegexOptions.Compiled);
        private static readonly Regex HrefPattern = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex DataPattern = new Regex(@"data\s*=\s*(?:""([^""]*)""|'([^']*)')", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private FormattedText()
        {
            Links = new List<FormattedLink>();
            Images = new List<Image>();
        }

        internal List<Image> Images { get; private set; }

        internal string PlainText { get; private set; }

        internal List<FormattedLink> Links { get; private set; }

        internal bool HasBold { get; private set; }

        private static readonly Dictionary<string, FormattedText> Cache = new Dictionary<string, FormattedText>();

        /// <summary>The parsed form of the markup; recent results are kept, as grid cells parse on every paint.</summary>
        internal static FormattedText Parse(string markup)
        {
            markup = markup ?? string.Empty;
            lock (Cache)
            {
                FormattedText cached;
                if (Cache.TryGetValue(markup, out cached))
                {
                    return cached;
                }
                if (Cache.Count > 512)
                {
                    Cache.Clear();
                }
                cached = ParseCore(markup);
                Cache[markup] = cached;
                return cached;
            }
        }

        private static FormattedText ParseCore(string markup)
        {
            var result = new FormattedText();
            var text = new StringBuilder();
            if (string.IsNullOrEmpty(markup))
            {
                result.PlainText = string.Empty;
                return result;
            }
            int position = 0;
            FormattedLink openLink = null;
            foreach (Match match in TagPattern.Matches(markup))
            {
                text.Append(WebUtility.HtmlDecode(markup.Substring(position, match.Index - position)));
                position = match.Index + match.Length;
                bool closing = match.Groups[1].Value == "/";
                string tag = match.Groups[2].Value.ToLowerInvariant();
                // Only the a, img, br, p, b and strong tags are acted on here. The i, u and span
                // tags and any style attributes are dropped, and their contents become plain text,
                // whereas the Infragistics label draws that formatting.
                switch (tag)
                {
                    case "a":
                        if (!closing)
                        {
                            var href = HrefPattern.Match(match.Groups[3].Value);
                            openLink = new FormattedLink
                            {
                                Start = text.Length,
                                Href = href.Success ? WebUtility.HtmlDecode(href.Groups[1].Success ? href.Groups[1].Value : href.Groups[2].Success ? href.Groups[2].Value : href.Groups[3].Value) : string.Empty
                            };
                        }
                        else if (openLink != null)
                        {
                            openLink.Length = text.Length - openLink.Start;
                            openLink.Text = text.ToString(openLink.Start, openLink.Length);
                            result.Links.Add(openLink);
                            openLink = null;
                        }
                        break;
                    case "img":
                        {
                            var data = DataPattern.Match(match.Groups[3].Value);
                            if (data.Success)
                            {
                                var image = FormattedLinkEditor.DecodeImage(data.Groups[1].Success ? data.Groups[1].Value : data.Groups[2].Value);
                                if (image != null)
                                {
                                    result.Images.Add(image);
                                }
                            }
                            break;
                        }
                    case "br":
                        text.Append(Environment.NewLine);
                        break;
                    case "p":
                        if (closing)
                        {
                            text.Append(Environment.NewLine);
                        }
                        break;
                    // Bold tags only set HasBold in this stub and make no text bold, unlike the
                    // Infragistics label, which renders the enclosed text in bold.
                    case "b":
                    case "strong":
                        result.HasBold = true;
                        break;
                }
            }
            text.Append(WebUtility.HtmlDecode(markup.Substring(position)));
            if (openLink != null)
            {
                openLink.Length = text.Length - openLink.Start;
                openLink.Text = text.ToString(openLink.Start, openLink.Length);
                result.Links.Add(openLink);
            }
            result.PlainText = text.ToString();
            return result;
        }
    }

    internal sealed class FormattedLink
    {
        internal int Start { get; set; }

        internal int Length { get; set; }

        internal string Href { get; set; }

        internal string Text { get; set; }
    }

    /// <summary>
    /// Reports a click on a link of formatted text; clearing OpenLink keeps the link from being opened.
    /// </summary>
    public class LinkClickedEventArgs : EventArgs
    {
        public LinkClickedEventArgs(string linkRef, string linkText)
        {
            LinkRef = linkRef;
            LinkText = linkText;
            OpenLink = true;
            AddToVisitedLinks = true;
        }

        public string LinkRef { get; set; }

        public string LinkText { get; private set; }

        public bool OpenLink { get; set; }

        public bool AddToVisitedLinks { get; set; }
    }

    public delegate void LinkClickedEventHandler(object sender, LinkClickedEventArgs e);

    internal static class LinkOpener
    {
        internal static void Open(string linkRef)
        {
            if (string.IsNullOrEmpty(linkRef))
            {
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(linkRef) { UseShellExecute = true });
            }
            catch (Win32Exception)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    /// <summary>
    /// The editor of formatted-text grid cells; reports link clicks.
    /// </summary>
    public class FormattedLinkEditor : EmbeddableEditorBase
    {
        public event LinkClickedEventHandler LinkClicked;

        public FormattedLinkEditor() : base(() => null)
        {
        }

        public bool TreatValueAs { get; set; }

        /// <summary>The image as base64 PNG data, for the data attribute of an img tag in formatted text.</summary>
        public static string EncodeImage(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            using (var stream = new System.IO.MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        internal static Image DecodeImage(string data)
        {
            try
            {
                var bytes = Convert.FromBase64String(data);
                using (var stream = new System.IO.MemoryStream(bytes))
                {
                    return new Bitmap(Image.FromStream(stream));
                }
            }
            catch (FormatException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>Raises LinkClicked and opens the link unless a handler said not to.</summary>
        internal void OnLinkClicked(object sender, string linkRef, string linkText)
        {
            var args = new LinkClickedEventArgs(linkRef, linkText);
            var handler = LinkClicked;
            if (handler != null)
            {
                handler(sender, args);
            }
            if (args.OpenLink)
            {
                LinkOpener.Open(args.LinkRef);
            }
        }
    }

    /// <summary>
    /// A label (LinkLabel) that shows formatted text given in Value and reports clicks on its links.
    /// </summary>
    public class UltraFormattedLinkLabel : LinkLabel
    {
        private object value;
        private Appearance appearance;
        private Appearance linkAppearance;
        private Appearance visitedLinkAppearance;
        private Appearance activeLinkAppearance;
        private Appearance hotTrackLinkAppearance;
        private Font baseFont;
        private readonly HashSet<string> visitedLinks = new HashSet<string>();

        public new event LinkClickedEventHandler LinkClicked;

        public UltraFormattedLinkLabel()
        {
            base.LinkClicked += OnBaseLinkClicked;
            LinkBehavior = LinkBehavior.HoverUnderline;
        }

        /// <summary>The formatted text: plain text with a, b, br and similar tags.</summary>
        public object Value
        {
            get { return value; }
            set
            {
                this.value = value;
                ApplyValue();
            }
        }

        public Appearance Appearance
        {
            get { return appearance ?? (Appearance = new Appearance()); }
            set
            {
                appearance = value;
                if (baseFont == null)
                {
                    baseFont = Font;
                }
                AppearanceApplier.Apply(this, appearance, baseFont);
                if (appearance != null)
                {
                    TextAlign = appearance.GetTextAlignment(ContentAlignment.TopLeft);
                }
            }
        }

        public Appearance LinkAppearance
        {
            get { return linkAppearance ?? (LinkAppearance = new Appearance()); }
            set
            {
                linkAppearance = value;
                if (linkAppearance != null && !linkAppearance.ForeColor.IsEmpty)
                {
                    LinkColor = linkAppearance.ForeColor;
                }
            }
        }

        public Appearance VisitedLinkAppearance
        {
            get { return visitedLinkAppearance ?? (VisitedLinkAppearance = new Appearance()); }
            set
            {
                visitedLinkAppearance = value;
                if (visitedLinkAppearance != null && !visitedLinkAppearance.ForeColor.IsEmpty)
                {
                    VisitedLinkColor = visitedLinkAppearance.ForeColor;
                }
            }
        }

        public Appearance ActiveLinkAppearance
        {
            get { return activeLinkAppearance ?? (ActiveLinkAppearance = new Appearance()); }
            set
            {
                activeLinkAppearance = value;
                if (activeLinkAppearance != null && !activeLinkAppearance.ForeColor.IsEmpty)
                {
                    ActiveLinkColor = activeLinkAppearance.ForeColor;
                }
            }
        }

        /// <summary>
        /// The hot-track appearance is only stored in this stub and never reaches the label's
        /// colours, unlike the Infragistics label, which applies it to a link under the mouse.
        /// </summary>
        public Appearance HotTrackLinkAppearance
        {
            get { return hotTrackLinkAppearance ?? (hotTrackLinkAppearance = new Appearance()); }
            set { hotTrackLinkAppearance = value; }
        }

        /// <summary>
        /// This setting and the three after it are only stored in this stub and change nothing on
        /// screen, while the Infragistics label uses them for styling, theming, text rendering and
        /// wrapping.
        /// </summary>
        public bool UseAppStyling { get; set; } = true;

        public DefaultableBoolean UseOsThemes { get; set; }

        public TextRenderingMode TextRenderingMode { get; set; }

        public bool WrapText { get; set; } = true;

        /// <summary>
        /// Images parsed from img tags are never shown by this stub's label, which displays only
        /// the plain text and its links, whereas the Infragistics label draws such images inline.
        /// </summary>
        private void ApplyValue()
        {
            var parsed = FormattedText.Parse(value == null ? string.Empty : value.ToString());
            Text = parsed.PlainText;
            Links.Clear();
            foreach (var link in parsed.Links)
            {
                if (link.Length > 0)
                {
                    var added = Links.Add(link.Start, link.Length, link.Href);
                    added.Visited = visitedLinks.Contains(link.Href ?? string.Empty);
                }
            }
            if (parsed.Links.Count == 0)
            {
                LinkArea = new LinkArea(0, 0);
            }
        }

        private void OnBaseLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string linkRef = e.Link.LinkData as string;
            string linkText = e.Link.Start >= 0 && e.Link.Start + e.Link.Length <= Text.Length ? Text.Substring(e.Link.Start, e.Link.Length) : Text;
            var args = new LinkClickedEventArgs(linkRef, linkText);
            var handler = LinkClicked;
            if (handler != null)
            {
                handler(this, args);
            }
            if (args.AddToVisitedLinks)
            {
                e.Link.Visited = true;
                visitedLinks.Add(linkRef ?? string.Empty);
            }
            if (args.OpenLink)
            {
                LinkOpener.Open(args.LinkRef);
            }
        }
    }
}
