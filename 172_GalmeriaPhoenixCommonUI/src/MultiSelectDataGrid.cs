using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A data grid whose multiple selection can be bound: <see cref="SelectedElements"/> follows the selected rows
    /// and selects the rows given to it; the grid scrolls to the item <see cref="GetItemToScroll"/> picks.
    /// </summary>
    public class MultiSelectDataGrid : DataGrid
    {
        public static readonly DependencyProperty SelectedElementsProperty =
            DependencyProperty.Register(nameof(SelectedElements), typeof(IList), typeof(MultiSelectDataGrid),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedElementsChanged));

        private bool isSynchronizingSelection;

        public IList SelectedElements
        {
            get => (IList)GetValue(SelectedElementsProperty);
            set => SetValue(SelectedElementsProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (isSynchronizingSelection)
            {
                return;
            }

            isSynchronizingSelection = true;
            try
            {
                SelectedElements = SelectedItems.Cast<object>().ToList();
            }
            finally
            {
                isSynchronizingSelection = false;
            }
        }

        /// <summary>
        /// Brings the selection in line with the grid's rules after code changed the selected items (e.g. a row
        /// selector click): a single-selection grid keeps only the last selected item; the bound
        /// <see cref="SelectedElements"/> then follow the selected rows.
        /// </summary>
        protected virtual void ModifySelectedItemsToBusinessLogicRules()
        {
            if (SelectionMode == DataGridSelectionMode.Single && SelectedItems.Count > 1)
            {
                SelectedItem = SelectedItems[SelectedItems.Count - 1];
            }

            if (isSynchronizingSelection)
            {
                return;
            }

            isSynchronizingSelection = true;
            try
            {
                SelectedElements = SelectedItems.Cast<object>().ToList();
            }
            finally
            {
                isSynchronizingSelection = false;
            }
        }

        /// <summary>
        /// Scrolls to the item <see cref="GetItemToScroll"/> picks from the selection, if any.
        /// </summary>
        protected void ScrollToSelectedItem(IList selection)
        {
            var item = GetItemToScroll(selection);
            if (item != null)
            {
                ScrollIntoView(item);
            }
        }

        /// <summary>
        /// The item to keep in view: the first selected one.
        /// </summary>
        protected virtual object GetItemToScroll(IList selection)
        {
            return selection != null && selection.Count > 0 ? selection[0] : null;
        }

        private static void OnSelectedElementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (MultiSelectDataGrid)d;
            if (grid.isSynchronizingSelection || grid.SelectionMode == DataGridSelectionMode.Single)
            {
                return;
            }

            grid.isSynchronizingSelection = true;
            try
            {
                grid.SelectedItems.Clear();
                foreach (var item in (IEnumerable)e.NewValue ?? Enumerable.Empty<object>())
                {
                    grid.SelectedItems.Add(item);
                }
            }
            finally
            {
                grid.isSynchronizingSelection = false;
            }
        }
    }

    /// <summary>
    /// How a grid is sorted: the member path of the sorted column and the direction (true: ascending).
    /// </summary>
    public class ColumnSortMethod
    {
        public string SortMemberPath { get; set; }

        public bool SortDirection { get; set; }
    }
}
