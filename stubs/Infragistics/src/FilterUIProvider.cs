// Stand-in for Infragistics.Win.SupportDialogs (filter menu provider for grid columns, customizable strings): written from this product's callers; not the library's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win.UltraWinGrid;

namespace Infragistics.Win.SupportDialogs
{
    /// <summary>
    /// Strings of the support dialogs that an application can replace.
    /// </summary>
    public static class Resources
    {
        private static readonly ResourceCustomizer customizer = new ResourceCustomizer();

        public static ResourceCustomizer Customizer
        {
            get { return customizer; }
        }
    }
}

namespace Infragistics.Win.SupportDialogs.FilterUIProvider
{
    /// <summary>
    /// An entry of the filter menu.
    /// </summary>
    public class FilterTool
    {
        public FilterTool(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public object Tag { get; set; }

        internal Action Execute { get; set; }

        internal virtual ToolStripItem CreateMenuItem()
        {
            var item = new ToolStripMenuItem(Text);
            item.Enabled = Enabled;
            if (Execute != null)
            {
                item.Click += delegate { Execute(); };
            }
            return item;
        }
    }

    /// <summary>
    /// A menu entry that opens a sub-menu of further filter tools.
    /// </summary>
    public class FilterMenuTool : FilterTool
    {
        private readonly List<FilterTool> tools = new List<FilterTool>();

        public FilterMenuTool(string text) : base(text)
        {
        }

        public IList<FilterTool> Tools
        {
            get { return tools; }
        }

        internal override ToolStripItem CreateMenuItem()
        {
            var item = new ToolStripMenuItem(Text);
            item.Enabled = Enabled;
            foreach (var tool in tools.Where(t => t.Visible))
            {
                item.DropDownItems.Add(tool.CreateMenuItem());
            }
            return item;
        }
    }

    /// <summary>
    /// A menu entry for one value of the column; checked values stay shown.
    /// </summary>
    public class FilterValueTool : FilterTool
    {
        public FilterValueTool(string text, bool isChecked) : base(text)
        {
            Checked = isChecked;
        }

        public bool Checked { get; set; }

        internal override ToolStripItem CreateMenuItem()
        {
            var item = new ToolStripMenuItem(Text);
            item.Checked = Checked;
            item.Enabled = Enabled;
            if (Execute != null)
            {
                item.Click += delegate { Execute(); };
            }
            return item;
        }
    }

    /// <summary>
    /// A line between groups of menu entries.
    /// </summary>
    public class FilterSeparatorTool : FilterTool
    {
        public FilterSeparatorTool() : base(string.Empty)
        {
        }

        internal override ToolStripItem CreateMenuItem()
        {
            return new ToolStripSeparator();
        }
    }

    public class AfterMenuPopulateEventArgs : EventArgs
    {
        internal AfterMenuPopulateEventArgs(ColumnFilter columnFilter, IList<FilterTool> menuItems)
        {
            ColumnFilter = columnFilter;
            MenuItems = menuItems;
        }

        public ColumnFilter ColumnFilter { get; private set; }

        /// <summary>The menu entries; handlers may remove or add entries.</summary>
        public IList<FilterTool> MenuItems { get; private set; }
    }

    public delegate void AfterMenuPopulateEventHandler(object sender, AfterMenuPopulateEventArgs e);

    /// <summary>
    /// Shows a filter menu for a grid column: clear filter, text (or number/date) conditions and a list of the column's values.
    /// </summary>
    public class UltraGridFilterUIProvider : Component, IFilterUIProvider
    {
        private ContextMenuStrip menu;

        public event AfterMenuPopulateEventHandler AfterMenuPopulate;

        public UltraGridFilterUIProvider()
        {
        }

        public UltraGridFilterUIProvider(IContainer container) : this()
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        public void Show(ColumnFilter columnFilter, Control owner, Rectangle headerBounds)
        {
            var tools = BuildTools(columnFilter, owner);
            var handler = AfterMenuPopulate;
            if (handler != null)
            {
                handler(this, new AfterMenuPopulateEventArgs(columnFilter, tools));
            }
            if (menu != null)
            {
                menu.Dispose();
            }
            menu = new ContextMenuStrip();
            foreach (var tool in tools.Where(t => t != null && t.Visible))
            {
                menu.Items.Add(tool.CreateMenuItem());
            }
            menu.Show(owner, new Point(headerBounds.Left, headerBounds.Bottom));
        }

        private static string Text(string name, string defaultText)
        {
            return Infragistics.Win.SupportDialogs.Resources.Customizer.GetString(name, defaultText);
        }

        private List<FilterTool> BuildTools(ColumnFilter columnFilter, Control owner)
        {
            var column = columnFilter.Column;
            var grid = column.Band.Grid;
            var tools = new List<FilterTool>();

            var clear = new FilterTool(Text("FilterUIProvider_Menu_ClearFilter", "Clear Filter"));
            clear.Enabled = columnFilter.IsActive;
            clear.Execute = () => columnFilter.ClearFilterConditions();
            tools.Add(clear);
            tools.Add(new FilterSeparatorTool());

            // Only DateTime columns get a condition list of their own in this stub. Numeric
            // columns, like every other column, get the text conditions, while the Infragistics
            // provider offers a separate number filter menu for them.
            var type = Nullable.GetUnderlyingType(column.DataType) ?? column.DataType;
            bool isDate = type == typeof(DateTime);
            var conditionMenu = new FilterMenuTool(isDate
                ? Text("FilterUIProvider_Menu_DateFilters", "Date Filters")
                : Text("FilterUIProvider_Menu_TextFilters", "Text Filters"));
            var operators = isDate
                ? new[]
                {
                    Tuple.Create(FilterComparisionOperator.Equals, "UltraGridFilterUIProvider_EqualsOperand", "Equals..."),
                    Tuple.Create(FilterComparisionOperator.LessThan, "UltraGridFilterUIProvider_BeforeOperand", "Before..."),
                    Tuple.Create(FilterComparisionOperator.GreaterThan, "UltraGridFilterUIProvider_AfterOperand", "After...")
                }
                : new[]
                {
                    Tuple.Create(FilterComparisionOperator.Equals, "UltraGridFilterUIProvider_EqualsOperand", "Equals..."),
                    Tuple.Create(FilterComparisionOperator.NotEquals, "UltraGridFilterUIProvider_DoesNotEqualOperand", "Does Not Equal..."),
                    Tuple.Create(FilterComparisionOperator.StartsWith, "UltraGridFilterUIProvider_BeginsWithOperand", "Begins With..."),
                    Tuple.Create(FilterComparisionOperator.EndsWith, "UltraGridFilterUIProvider_EndsWithOperand", "Ends With..."),
                    Tuple.Create(FilterComparisionOperator.Contains, "UltraGridFilterUIProvider_ContainsOperand", "Contains..."),
                    Tuple.Create(FilterComparisionOperator.DoesNotContain, "UltraGridFilterUIProvider_DoesNotContainOperand", "Does Not Contain...")
                };
            foreach (var entry in operators)
            {
                var op = entry.Item1;
                var tool = new FilterTool(Text(entry.Item2, entry.Item3));
                tool.Execute = () =>
                {
                    string operand;
                    if (AskOperand(owner, column.Header.Caption, tool.Text, out operand))
                    {
                        columnFilter.FilterConditions.ClearWithoutNotification();
                        columnFilter.FilterConditions.Add(op, operand);
                    }
                };
                conditionMenu.Tools.Add(tool);
            }
            tools.Add(conditionMenu);
            tools.Add(new FilterSeparatorTool());

            var allRows = grid == null ? new List<UltraGridRow>() : grid.RowsInternal.ToList();
            var shownTexts = new HashSet<string>(allRows.Where(r => !r.IsFilteredOut).Select(r => r.Cells[column].Text));
            var distinctTexts = allRows.Select(r => r.Cells[column].Text).Distinct().OrderBy(t => t, StringComparer.CurrentCultureIgnoreCase).ToList();
            foreach (var text in distinctTexts)
            {
                var value = text;
                var valueTool = new FilterValueTool(string.IsNullOrEmpty(text) ? "(Blanks)" : text, shownTexts.Contains(text));
                valueTool.Execute = () =>
                {
                    var keep = new HashSet<string>(shownTexts);
                    if (!keep.Remove(value))
                    {
                        keep.Add(value);
                    }
                    columnFilter.FilterConditions.ClearWithoutNotification();
                    if (keep.Count < distinctTexts.Count)
                    {
                        columnFilter.FilterConditions.AddWithoutNotification(new TextSetFilterCondition(keep));
                    }
                    columnFilter.OnChanged();
                };
                tools.Add(valueTool);
            }
            return tools;
        }

        private static bool AskOperand(Control owner, string caption, string prompt, out string operand)
        {
            operand = null;
            using (var form = new Form())
            using (var label = new Label())
            using (var textBox = new TextBox())
            using (var ok = new Button())
            using (var cancel = new Button())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(300, 100);
                label.Text = prompt;
                label.SetBounds(10, 10, 280, 20);
                textBox.SetBounds(10, 35, 280, 20);
                ok.Text = Text("FilterUIProvider_OKButton", "OK");
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(130, 68, 75, 24);
                cancel.Text = Text("FilterUIProvider_CancelButton", "Cancel");
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(215, 68, 75, 24);
                form.Controls.AddRange(new Control[] { label, textBox, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog(owner == null ? null : owner.FindForm()) != DialogResult.OK)
                {
                    return false;
                }
                operand = textBox.Text;
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && menu != null)
            {
                menu.Dispose();
                menu = null;
            }
            base.Dispose(disposing);
        }
    }
}
