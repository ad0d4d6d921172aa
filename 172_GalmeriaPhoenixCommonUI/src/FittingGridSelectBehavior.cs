/*
 * Lets a grid cell, sub-cell, header or corner control select cells in its parent HeaderedMatrix,
 * with drag extension. A press (or a toggle's Checked/Unchecked) selects the control's cells,
 * replacing each expanded cell by its subitems, and clears the selection instead if it came out
 * the same as before. Static fields hold the drag's start cells, matrix and last control for all
 * instances, so moving with the left button held over another instance's control selects the
 * rectangle from the start cells to that control's cells. Releasing the left button over any
 * attached control clears the drag state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Behavior to support selection of cell or group of cells in a fitting grid <see cref="HeaderedMatrix"/>.
    /// The behavior must be attached to a control representing the cell or a sub-cell.
    ///
    /// Use <see cref="SingleCellProperty"/> or <see cref="CellListProperty"/> to specify the cell to select
    /// if the control is a sub-cell, or a header or the corner control (for example <see cref="ToggleButton"/>).
    /// </summary>
    public class FittingGridSelectBehavior : Behavior<UIElement>
    {
        public static readonly DependencyProperty SingleCellProperty =
            DependencyProperty.Register(nameof(SingleCell), typeof(CellItem), typeof(FittingGridSelectBehavior), new PropertyMetadata(default));

        /// <summary>
        /// When set, CellList wins over SingleCell in GetAssociatedCellsToSelect.
        /// </summary>
        public static readonly DependencyProperty CellListProperty =
            DependencyProperty.Register(nameof(CellList), typeof(IList<CellItem>), typeof(FittingGridSelectBehavior), new PropertyMetadata(default));

        /// <summary>
        /// Static drag state: null means no drag is active, and it is set only by
        /// HandleControlClick.
        /// </summary>
        private static IList<CellItem> startSelectionCells;
        private static HeaderedMatrix startSelectionMatrix;
        /// <summary>
        /// Mouse moves are ignored while this is null (no press yet) or equal to the sender, so
        /// staying over one control does not recompute the range.
        /// </summary>
        private static object lastMouseOverObject;

        /// <summary>
        /// When false, moves over this control never extend a selection, but pressing it can still
        /// start a drag.
        /// </summary>
        public bool SelectCellsOnMouseMove { get; set; } = true;

        /// <summary>
        /// If the control represents a single cell, use this property to specify the associated cell item.
        /// </summary>
        public CellItem SingleCell
        {
            get => (CellItem)GetValue(SingleCellProperty);
            set => SetValue(SingleCellProperty, value);
        }

        /// <summary>
        /// If the control represents a header or the corner cell, use this property to specify the associated cells
        /// to select on control click.
        /// </summary>
        public IList<CellItem> CellList
        {
            get => (IList<CellItem>)GetValue(CellListProperty);
            set => SetValue(CellListProperty, value);
        }

        protected override void OnAttached()
        {
            // Toggle buttons react to both Checked and Unchecked, so every click selects; other
            // elements use the preview mouse-down so the selection starts before the element
            // handles the press.
            if (AssociatedObject is ToggleButton toggle)
            {
                WeakEventManager<ToggleButton, RoutedEventArgs>.AddHandler(toggle, nameof(ToggleButton.Checked), OnControlClicked);
                WeakEventManager<ToggleButton, RoutedEventArgs>.AddHandler(toggle, nameof(ToggleButton.Unchecked), OnControlClicked);
            }
            else
            {
                WeakEventManager<UIElement, RoutedEventArgs>.AddHandler(AssociatedObject, nameof(UIElement.PreviewMouseLeftButtonDown), OnControlClicked);
            }

            WeakEventManager<UIElement, MouseEventArgs>.AddHandler(AssociatedObject, nameof(UIElement.MouseMove), OnControlMouseMove);
            // The handler is static, so releasing the button over any attached control ends the
            // drag for all instances.
            AssociatedObject.MouseLeftButtonUp += OnControlMouseUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject is ToggleButton toggle)
            {
                WeakEventManager<ToggleButton, RoutedEventArgs>.RemoveHandler(toggle, nameof(ToggleButton.Checked), OnControlClicked);
                WeakEventManager<ToggleButton, RoutedEventArgs>.RemoveHandler(toggle, nameof(ToggleButton.Unchecked), OnControlClicked);
            }
            else
            {
                WeakEventManager<UIElement, RoutedEventArgs>.RemoveHandler(AssociatedObject, nameof(UIElement.PreviewMouseLeftButtonDown), OnControlClicked);
            }

            WeakEventManager<UIElement, MouseEventArgs>.RemoveHandler(AssociatedObject, nameof(UIElement.MouseMove), OnControlMouseMove);
            AssociatedObject.MouseLeftButtonUp -= OnControlMouseUp;
        }

        private void OnControlClicked(object sender, RoutedEventArgs args)
        {
            HandleControlClick();
        }

        private static void OnControlMouseUp(object sender, MouseButtonEventArgs args)
        {
            startSelectionCells = null;
            lastMouseOverObject = null;
            startSelectionMatrix = null;
        }

        private void OnControlMouseMove(object sender, MouseEventArgs args)
        {
            // Extends only during a drag with the button held, over a control other than the last
            // one handled, and only when the drag has start cells to span from.
            if (!SelectCellsOnMouseMove || args.LeftButton != MouseButtonState.Pressed || lastMouseOverObject == sender || lastMouseOverObject == null || startSelectionCells == null || startSelectionCells.Count == 0)
            {
                return;
            }

            lastMouseOverObject = sender;
            var dependency = sender as DependencyObject;
            if (dependency == null)
            {
                return;
            }

            // A drag that started in one matrix is never continued in another one.
            var matrix = VisualTreeUtilities.FindVisualParent<HeaderedMatrix>(dependency);
            if (matrix == null || startSelectionMatrix != matrix)
            {
                return;
            }

            var associatedCells = GetAssociatedCellsToSelect();
            if (associatedCells.IsNullOrEmpty())
            {
                return;
            }

            // For example, a start at row 0, column 1 and a hover at row 2, column 3 selects rows
            // 0 to 2 of columns 1 to 3.
            matrix.SelectItems(FindSelectedCellRange(associatedCells));
        }

        private void HandleControlClick()
        {
            var matrix = VisualTreeUtilities.FindVisualParent<HeaderedMatrix>(AssociatedObject);
            if (matrix == null)
            {
                return;
            }

            // A click in a different matrix first clears the selection left in the matrix of the
            // previous click.
            if (startSelectionMatrix != null && startSelectionMatrix != matrix)
            {
                startSelectionMatrix.SelectItems(default);
            }

            var associatedCells = GetAssociatedCellsToSelect();
            startSelectionCells = associatedCells;
            startSelectionMatrix = matrix;
            lastMouseOverObject = AssociatedObject;

            // Snapshot of the selection so a second click on the same control toggles it off, as
            // checked after SelectItems.
            var existingSelection = matrix.SelectedItems?.Cast<CellViewModel>().ToList();
            matrix.SelectItems(ChooseCellsToSelect(associatedCells));

            if (existingSelection != null && matrix.SelectedItems.Cast<CellViewModel>().SequenceEqual(existingSelection))
            {
                matrix.SelectItems(new List<CellItem>());
            }
        }

        /// <summary>
        /// Never returns null: CellList if set, else SingleCell alone, else an empty array.
        /// </summary>
        private IList<CellItem> GetAssociatedCellsToSelect()
        {
            var associatedCells = CellList;

            if (associatedCells == null)
            {
                if (SingleCell == null)
                {
                    return new CellItem[] { };
                }

                associatedCells = new[] { SingleCell };
            }

            return associatedCells;
        }

        /// <summary>
        /// Collapsed cells come first, then the subitems of expanded cells; for A collapsed and B
        /// expanded with b0 and b1 the result is A, b0, b1.
        /// </summary>
        private static List<CellItem> ChooseCellsToSelect(IList<CellItem> cells)
        {
            var result = new List<CellItem>();
            result.AddRange(cells.Where(cell => !cell.IsExpanded));
            cells.Where(cell => cell.IsExpanded).ToList().ForEach(cell => result.AddRange(cell.Subitems));
            return result;
        }

        /// <summary>
        /// Treats the first item of each list (current and start) as a top-left corner and the last
        /// as a bottom-right corner, and walks column by column over the bounding rectangle of rows
        /// and columns.
        /// </summary>
        private static ICollection<CellItem> FindSelectedCellRange(ICollection<CellItem> currentItems)
        {
            var result = new List<CellItem>();

            var minRowIndex = GetMinRowIndex(currentItems);
            var maxRowIndex = GetMaxRowIndex(currentItems);
            var minColumnIndex = GetMinColumnIndex(currentItems);
            var maxColumnIndex = GetMaxColumnIndex(currentItems);
            var minSubColumnIndex = GetMinSubColumnIndex(currentItems, minColumnIndex);
            var maxSubColumnIndex = GetMaxSubColumnIndex(currentItems, maxColumnIndex);

            // Each column is reached through the current item's row, then indexed down by row
            // through that column's items.
            var columns = currentItems.First().Row.Items;

            for (var columnIndex = minColumnIndex; columnIndex <= maxColumnIndex; columnIndex++)
            {
                for (var rowIndex = minRowIndex; rowIndex <= maxRowIndex; rowIndex++)
                {
                    var cell = columns[columnIndex].Column.Items[rowIndex];

                    if (cell.IsExpanded)
                    {
                        IEnumerable<CellItem> subitems = cell.Subitems;

                        // Take runs before Skip so both indices count from the first subitem: with
                        // s0 to s3, min 1 and max 2 in one column, Take(3) leaves s0 to s2 and
                        // Skip(1) leaves s1 and s2.
                        if (columnIndex == maxColumnIndex)
                        {
                            subitems = subitems.Take(maxSubColumnIndex + 1);
                        }

                        if (columnIndex == minColumnIndex)
                        {
                            // A min sub-index of -1 skips nothing, because Skip with a negative
                            // count returns every element.
                            subitems = subitems.Skip(minSubColumnIndex);
                        }

                        result.AddRange(subitems);
                    }
                    else
                    {
                        result.Add(cell);
                    }
                }
            }

            return result;
        }

        private static int GetMinRowIndex(IEnumerable<CellItem> currentItems)
            => Math.Min(GetRowIndex(currentItems.First()), GetRowIndex(startSelectionCells.First()));

        private static int GetMaxRowIndex(IEnumerable<CellItem> currentItems)
            => Math.Max(GetRowIndex(currentItems.Last()), GetRowIndex(startSelectionCells.Last()));

        /// <summary>
        /// A subitem is not found in the column directly, so its parent cell's row is used; 0 when
        /// neither matches.
        /// </summary>
        private static int GetRowIndex(CellItem item)
        {
            var rowIndex = item.Column.Items.IndexOf(item);
            if (rowIndex >= 0)
            {
                return rowIndex;
            }

            for (int i = 0; i < item.Column.Items.Count; i++)
            {
                if (item.Column.Items[i].Subitems.Contains(item))
                {
                    return i;
                }
            }

            return 0;
        }

        private static int GetMinColumnIndex(IEnumerable<CellItem> currentItems)
            => Math.Min(GetColumnIndex(currentItems.First()), GetColumnIndex(startSelectionCells.First()));

        private static int GetMaxColumnIndex(IEnumerable<CellItem> currentItems)
            => Math.Max(GetColumnIndex(currentItems.Last()), GetColumnIndex(startSelectionCells.Last()));

        /// <summary>
        /// Same lookup as GetRowIndex but across the row, so a subitem maps to its parent's column.
        /// </summary>
        private static int GetColumnIndex(CellItem item)
        {
            var columnIndex = item.Row.Items.IndexOf(item);
            if (columnIndex >= 0)
            {
                return columnIndex;
            }

            for (int i = 0; i < item.Row.Items.Count; i++)
            {
                if (item.Row.Items[i].Subitems.Contains(item))
                {
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// -1 means the item is not a subitem of that column; with both found the smaller wins,
        /// otherwise Max keeps the found one, or -1 when neither is found.
        /// </summary>
        private static int GetMinSubColumnIndex(IEnumerable<CellItem> currentItems, int columnIndex)
        {
            var fromCurrent = GetMinSubColumnIndex(currentItems.First(), columnIndex);
            var fromStartSelection = GetMinSubColumnIndex(startSelectionCells.First(), columnIndex);

            if (fromCurrent >= 0 && fromStartSelection >= 0)
            {
                return Math.Min(fromCurrent, fromStartSelection);
            }

            return Math.Max(fromCurrent, fromStartSelection);
        }

        /// <summary>
        /// A top-level cell at this column starts the range at its first subitem; any other item
        /// gives its index among that column's subitems, or -1.
        /// </summary>
        private static int GetMinSubColumnIndex(CellItem item, int columnIndex)
        {
            if (item.Row.Items.IndexOf(item) != columnIndex)
            {
                return item.Row.Items[columnIndex].Subitems.IndexOf(item);
            }

            return 0;
        }

        /// <summary>
        /// For example, an end on subitem 1 and a start on the top-level cell of the same column
        /// give Max(1, last index), so the whole column is kept.
        /// </summary>
        private static int GetMaxSubColumnIndex(IEnumerable<CellItem> currentItems, int columnIndex)
            => Math.Max(GetMaxSubColumnIndex(currentItems.Last(), columnIndex), GetMaxSubColumnIndex(startSelectionCells.Last(), columnIndex));

        /// <summary>
        /// A top-level cell at this column extends the range to its last subitem; otherwise its
        /// subitem index, or -1 when it is not one.
        /// </summary>
        private static int GetMaxSubColumnIndex(CellItem item, int columnIndex)
        {
            if (item.Row.Items.IndexOf(item) != columnIndex)
            {
                return item.Row.Items[columnIndex].Subitems.IndexOf(item);
            }

            return item.Row.Items[columnIndex].Subitems.Count - 1;
        }
    }
}
