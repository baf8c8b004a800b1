/*
 * Extension helpers for the admin console's Infragistics grids, trees, list views and tabs. The
 * grid helpers read cell values from selected rows, restore a selection by matching one column's
 * values, and keep row selection in step with a checkbox column whose header checkbox toggles
 * every row. The other helpers build tree nodes and list items that carry a HostEntity in Tag,
 * find tree nodes by their Guid DataKey, set a default sort and replace a tab page's content.
 * HandleSelectionUsingCheckboxes changes the header state before calling
 * SelectAllGridRowsIfHeaderChecked, because that method only reads the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace TelneLor.Server.AdminConsole.Extensions
{
    internal static class CommonExtensions
    {
        
        
        /// <summary>
        /// Returns one dictionary per selected row, in the order of grid.Selected.Rows, keyed by
        /// the requested column names. With no selection the list is empty, and with no columns
        /// each dictionary is empty. A column passed twice just overwrites the same key.
        /// </summary>
        internal static List<IDictionary<string, object>> GetGridSelectedRowValues(this UltraGrid grid, params string[] columns)
        {
            List<IDictionary<string, object>> selectedRows = new List<IDictionary<string, object>>();
            Dictionary<string, object> rowValues;
            foreach (UltraGridRow row in grid.Selected.Rows)
            {
                // A new dictionary is needed for each row, or every list entry would point to the
                // same object.
                rowValues = new Dictionary<string, object>();
                foreach (string column in columns)
                    rowValues[column] = row.GetCellValue(column);
                selectedRows.Add(rowValues);
            }
            return selectedRows;
        }
        /// <summary>
        /// Single-column form that returns one value per selected row, in selection order, keeping
        /// duplicates.
        /// </summary>
        internal static List<object> GetGridSelectedRowsValues(this Infragistics.Win.UltraWinGrid.UltraGrid grid, string column)
        {

            List<object> selectedRows = new List<object>();
            object rowValues;
            foreach (Infragistics.Win.UltraWinGrid.UltraGridRow row in grid.Selected.Rows)
            {
                rowValues = row.GetCellValue(column);
                selectedRows.Add(rowValues);
            }
            return selectedRows;
        }
        /// <summary>
        /// Selects the rows whose value in column appears in selectedRowsValues. Only top-level
        /// grid.Rows are scanned. Each cell value must be of type T for the cast to succeed.
        /// </summary>
        internal static void SelectGridRowsWithValues<T>(this Infragistics.Win.UltraWinGrid.UltraGrid grid, string column, List<T> selectedRowsValues, string tabKey)
        {
       
                List<Infragistics.Win.UltraWinGrid.UltraGridRow> selectedRows;
                selectedRows = new List<Infragistics.Win.UltraWinGrid.UltraGridRow>();
                T rowValue;

                foreach (Infragistics.Win.UltraWinGrid.UltraGridRow row in grid.Rows)
                {
                    rowValue = (T)row.GetCellValue(column);
                    // List.Contains is a linear search, so the cost grows with rows times values.
                    if (selectedRowsValues.Contains(rowValue))
                    {
                        selectedRows.Add(row);
                    }
                }

                // The old selection is cleared even when nothing matches, so an empty value list
                // leaves no rows selected.
                grid.Selected.Rows.Clear();

                if (selectedRows.Count > 0)
                {
                    grid.Selected.Rows.AddRange(selectedRows.ToArray());
                    // The last matched row in grid order is scrolled into view.
                    var lastRow = selectedRows[selectedRows.Count - 1];
                    grid.ActiveRowScrollRegion.ScrollRowIntoView(lastRow);
                }
           
        }
        /// <summary>
        /// Acts on the UI element last entered by the mouse, so it belongs in a click handler. It
        /// handles three cases: the header checkbox, the header text of the columnKey column, and a
        /// checkbox inside a cell.
        /// </summary>
        internal static void HandleSelectionUsingCheckboxes(this Infragistics.Win.UltraWinGrid.UltraGrid grid, string columnKey)
        {
            var element = grid.DisplayLayout.UIElement.LastElementEntered;
            if (element is Infragistics.Win.CheckIndicatorUIElement &&
            element.Parent is Infragistics.Win.UltraWinGrid.HeaderCheckBoxUIElement)
            {
                // The header checkbox has already changed its own state, so only the selection
                // needs syncing.
                grid.SelectAllGridRowsIfHeaderChecked(columnKey);
                return;
            }

            if (element is Infragistics.Win.TextUIElement &&
                    element.Parent is Infragistics.Win.UltraWinGrid.HeaderUIElement)
            {

                Infragistics.Win.UltraWinGrid.UltraGridColumn column = element.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridColumn)) as Infragistics.Win.UltraWinGrid.UltraGridColumn;

                if (column != null &&
                    column.Key == columnKey)
                {
                    CheckState state = grid.DisplayLayout.Bands[0].Columns[columnKey].GetHeaderCheckedState(grid.Rows);
                    // Checked or Indeterminate becomes Unchecked, and Unchecked becomes Checked.
                    grid.DisplayLayout.Bands[0].Columns[columnKey].SetHeaderCheckedState(grid.Rows, (state != CheckState.Unchecked) ? CheckState.Unchecked : CheckState.Checked);
                    grid.SelectAllGridRowsIfHeaderChecked(columnKey);
                }
            }
            if (element is Infragistics.Win.CheckIndicatorUIElement ||
                element is Infragistics.Win.CheckEditorCheckBoxUIElement)
            {
                // Flips the cell's bool and selects or deselects its row to match. The cast needs
                // a non-null bool value.
                var cell = element.GetContext(typeof(Infragistics.Win.UltraWinGrid.UltraGridCell)) as Infragistics.Win.UltraWinGrid.UltraGridCell;

                if (cell != null)
                {
                    bool flag = (bool)cell.Value;
                    flag = !flag;
                    cell.Value = flag;
                    cell.Row.Selected = flag;
                }
            }
        }
        /// <summary>
        /// Checked selects every row in grid.Rows.All. Unchecked or Indeterminate clears the whole
        /// selection, including rows that were selected one by one.
        /// </summary>
        internal static void SelectAllGridRowsIfHeaderChecked(this Infragistics.Win.UltraWinGrid.UltraGrid grid, string columnKey)
        {
            var state = grid.DisplayLayout.Bands[0].Columns[columnKey].GetHeaderCheckedState(grid.Rows);
            if (state == CheckState.Checked)
            {
                grid.Selected.Rows.AddRange((UltraGridRow[])grid.Rows.All);
            }
            else
            {
                grid.Selected.Rows.Clear();
            }
        }

        /// <summary>
        /// Sorts ascending by the given column
        /// </summary>
        internal static void ConfigureSorting(this UltraGrid grid, string columnKey)
        {
            try
            {
                // Painting is suspended while the sort is rebuilt, and the finally block resumes
                // it even if the column key lookup throws.
                grid.BeginUpdate();

                var band = grid.DisplayLayout.Bands[0];
                // SortMulti lets users add more sort columns later by clicking headers.
                band.Override.HeaderClickAction = HeaderClickAction.SortMulti;
                if (band.HasSortedColumns)
                    band.SortedColumns.Clear();
                // The false argument is the descending flag, which gives ascending order.
                band.SortedColumns.Add(band.Columns[columnKey], false);
            }
            finally
            {
                grid.EndUpdate();
            }
        }

        /// <summary>
        /// Key holds the Id as a string and DataKey holds the Id itself. GetNodeByKey depends on
        /// DataKey being a Guid.
        /// </summary>
        internal static Infragistics.Win.UltraWinTree.UltraTreeNode CreateUltraTreeNode(this HostEntity hostEntity, int defaultImageIndex = 0, int defaultSelectedImageIndex = 1)
        {
            var node = new Infragistics.Win.UltraWinTree.UltraTreeNode();
            node.Key = hostEntity.Id.ToString();
            node.DataKey = hostEntity.Id;
            node.Text = hostEntity.DisplayName;
            node.Override.NodeAppearance.Image = defaultImageIndex;
            node.Override.SelectedNodeAppearance.Image = defaultSelectedImageIndex;
            node.Tag = hostEntity;

            return node;
        }

        internal static Infragistics.Win.UltraWinListView.UltraListViewItem CreateUltraListViewItem(HostEntity hostEntity, int imageIndex)
        {
            // Two empty subitems are created so that AddSubItem can fill them by column key.
            var item = new Infragistics.Win.UltraWinListView.UltraListViewItem(hostEntity.DisplayName, new[] { new Infragistics.Win.UltraWinListView.UltraListViewSubItem(), new Infragistics.Win.UltraWinListView.UltraListViewSubItem() });
            item.Appearance.Image = imageIndex;
            item.Tag = hostEntity;
            
            return item;
        }

        /// <summary>
        /// Returns the same item so calls can be chained. columnKey must name an existing subitem
        /// column.
        /// </summary>
        internal static Infragistics.Win.UltraWinListView.UltraListViewItem AddSubItem(this Infragistics.Win.UltraWinListView.UltraListViewItem mainItem, string columnKey, object value)
        {
            mainItem.SubItems[columnKey].Value = value;

            return mainItem;
        }

        /// <summary>
        /// Falls back to HostName when DisplayName is null or empty.
        /// </summary>
        internal static string GetDisplayName(this TelneLor.Server.RoleCentralServer.BusinessObjects.HostEntry hostEntity)
        {
            if (String.IsNullOrEmpty(hostEntity.DisplayName))
                return hostEntity.HostName;
            else
                return hostEntity.DisplayName;
        }

        internal static Infragistics.Win.UltraWinTree.UltraTreeNode GetNodeByKey(this Infragistics.Win.UltraWinTree.UltraTree tree, Guid id)
        {
            // Searches depth-first from each node in tree.Nodes.All and returns the first match,
            // or null if none is found.
            return tree.Nodes.All.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>()
                   .Select(n=>n.GetNodeByKey(id)).Where(a=>a!=null).FirstOrDefault();
        }

        private static Infragistics.Win.UltraWinTree.UltraTreeNode GetNodeByKey(this Infragistics.Win.UltraWinTree.UltraTreeNode rootNode, Guid id)
        {
          // Unboxing throws if DataKey is not a Guid, so every node visited must carry a Guid
          // DataKey.
          var dataId = (Guid)rootNode.DataKey;
            if (dataId.Equals(id))
                return rootNode;
            else
                 return rootNode.Nodes.All.Cast<Infragistics.Win.UltraWinTree.UltraTreeNode>()
                   .Select(node=>node.GetNodeByKey(id)).Where(tmp=>tmp!=null).FirstOrDefault();
        }
        internal static void AddChildControl(this Infragistics.Win.UltraWinTabControl.UltraTab ultraTab, Control control)
        {
            // Clearing first leaves the new control as the page's only child. Controls.Clear does
            // not dispose the controls it removes.
            ultraTab.TabPage.Controls.Clear();
            ultraTab.TabPage.Controls.Add(control);
        }
    }
}
