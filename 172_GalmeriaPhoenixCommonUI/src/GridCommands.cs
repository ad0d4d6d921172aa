/*
 * Lazily created ICommand instances for keyboard-style work on a grid of cells: two change a cell
 * view model's numeric value, and the rest move focus and selection between cells. Cell moves find
 * neighbours through the cell's Row.Items and Column.Items lists, then look up the enclosing
 * HeaderedMatrix to hand it the new selection. The other-side commands jump to a second
 * HeaderedMatrix returned by GetOtherSideElement, turning the current row position into an index
 * in that matrix's flat Items list. Each command wraps a private handler in a UICommand typed on
 * its parameter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    public static class GridCommands
    {
        /// <summary>
        /// Backing fields for the command properties; each stays null until its property is first
        /// read, and after that the same instance is returned every time.
        /// </summary>
        private static ICommand incrementValueCommand;
        private static ICommand decrementValueCommand;

        private static ICommand selectCellInPreviousRowCommand;
        private static ICommand selectPreviousRowCommand;
        private static ICommand selectCellInNextRowCommand;
        private static ICommand selectNextRowCommand;

        private static ICommand focusNextItemInRowCommand;
        private static ICommand focusNextItemInRowLoopedCommand;
        private static ICommand focusAndSelectNextItemInRowCommand;
        private static ICommand focusAndSelectNextItemInRowLoopedCommand;
        private static ICommand focusPreviousItemInRowCommand;
        private static ICommand focusAndSelectPreviousItemInRowCommand;
        private static ICommand focusOtherSideCommand;
        private static ICommand focusOtherSideAndSelectItemCommand;
        private static ICommand focusNextItemInRowOrOtherSideCommand;
        private static ICommand focusPreviousItemInRowOrOtherSideCommand;

        public static ICommand IncrementValueCommand
        {
            get
            {
                return incrementValueCommand ?? (incrementValueCommand = new UICommand<CellViewModel>(IncrementValue));
            }
        }

        /// <summary>
        /// Reads the value through ToInt, so a null or non-integer value counts as 0 and becomes 1;
        /// the int result is assigned back to Value.
        /// </summary>
        private static void IncrementValue(CellViewModel item)
        {
            int sourceValue = ToInt(item.Value);
            sourceValue++;
            item.Value = sourceValue;
        }

        public static ICommand DecrementValueCommand
        {
            get
            {
                return decrementValueCommand ?? (decrementValueCommand = new UICommand<CellViewModel>(DecrementValue));
            }
        }

        /// <summary>
        /// Mirror of IncrementValue: a value of "5" becomes 4, and an unparsable value becomes -1.
        /// </summary>
        private static void DecrementValue(CellViewModel item)
        {
            int sourceValue = ToInt(item.Value);
            sourceValue--;
            item.Value = sourceValue;
        }

        /// <summary>
        /// Parses the value's ToString() text, so a boxed int 12 and the string "12" both give 12;
        /// null, text like "abc", or a number outside int range gives fallbackValue.
        /// </summary>
        private static int ToInt(object sourceValue, int fallbackValue = 0)
        {
            int result;
            if (sourceValue == null || !int.TryParse(sourceValue.ToString(), out result))
            {
                result = fallbackValue;
            }

            return result;
        }

        public static ICommand SelectCellInPreviousRowCommand
        {
            get
            {
                return selectCellInPreviousRowCommand ?? (selectCellInPreviousRowCommand = new UICommand<CellItem>(SelectCellInPreviousRow));
            }
        }

        /// <summary>
        /// Moves to the cell above in the same column, wrapping from the top to the bottom, and
        /// passes only that cell to the matrix's SelectItems before focusing it.
        /// </summary>
        private static void SelectCellInPreviousRow(CellItem item)
        {
            int currentIndex = item.Column.Items.IndexOf(item);

            currentIndex -= 1;
            // Adding Count before the modulo keeps the index non-negative: with 5 cells at index
            // 0, (-1 + 5) % 5 = 4, the last cell.
            currentIndex = (currentIndex + item.Column.Items.Count) % item.Column.Items.Count;

            CellItem newItem = item.Column.Items[currentIndex];

            HeaderedMatrix parent = newItem.FindVisualParent<HeaderedMatrix>();

            parent.SelectItems(new List<CellItem>() { newItem });
            newItem.Focus();
        }

        public static ICommand SelectPreviousRowCommand
        {
            get
            {
                return selectPreviousRowCommand ?? (selectPreviousRowCommand = new UICommand<CellItem>(SelectPreviousRow));
            }
        }

        /// <summary>
        /// Same wrap-around move as SelectCellInPreviousRow, but the whole row of the new cell goes
        /// to SelectItems while focus goes to the cell itself.
        /// </summary>
        private static void SelectPreviousRow(CellItem item)
        {
            int currentIndex = item.Column.Items.IndexOf(item);

            currentIndex -= 1;
            currentIndex = (currentIndex + item.Column.Items.Count) % item.Column.Items.Count;

            CellItem newItem = item.Column.Items[currentIndex];

            HeaderedMatrix parent = newItem.FindVisualParent<HeaderedMatrix>();

            parent.SelectItems(newItem.Row.Items);
            newItem.Focus();
        }

        public static ICommand SelectCellInNextRowCommand
        {
            get
            {
                return selectCellInNextRowCommand ?? (selectCellInNextRowCommand = new UICommand<CellItem>(SelectCellInNextRow));
            }
        }

        /// <summary>
        /// Moves down the column, wrapping from the last cell to the first, and selects only the
        /// new cell.
        /// </summary>
        private static void SelectCellInNextRow(CellItem item)
        {
            int currentIndex = item.Column.Items.IndexOf(item);

            currentIndex += 1;
            // With 5 cells at index 4, (4 + 1) % 5 = 0; no Count offset is needed because the
            // index only grows.
            currentIndex %= item.Column.Items.Count;

            CellItem newItem = item.Column.Items[currentIndex];

            HeaderedMatrix parent = newItem.FindVisualParent<HeaderedMatrix>();

            parent.SelectItems(new List<CellItem>() { newItem });
            newItem.Focus();
        }

        public static ICommand SelectNextRowCommand
        {
            get
            {
                return selectNextRowCommand ?? (selectNextRowCommand = new UICommand<CellItem>(SelectNextRow));
            }
        }

        /// <summary>
        /// Row-selecting counterpart of SelectCellInNextRow, with the same wrap from bottom to top.
        /// </summary>
        private static void SelectNextRow(CellItem item)
        {
            int currentIndex = item.Column.Items.IndexOf(item);

            currentIndex += 1;
            currentIndex %= item.Column.Items.Count;

            CellItem newItem = item.Column.Items[currentIndex];

            HeaderedMatrix parent = newItem.FindVisualParent<HeaderedMatrix>();

            parent.SelectItems(newItem.Row.Items);
            newItem.Focus();
        }

        public static ICommand FocusNextItemInRowCommand
        {
            get
            {
                return focusNextItemInRowCommand ?? (focusNextItemInRowCommand = new UICommand<CellItem>(FocusNextItemInRow));
            }
        }

        /// <summary>
        /// Moves focus one cell right within the row; on the last cell nothing happens, and
        /// selection is never touched.
        /// </summary>
        private static void FocusNextItemInRow(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex++;

            if (currentIndex < item.Row.Items.Count)
            {
                item.Row.Items[currentIndex].Focus();
            }
        }

        public static ICommand FocusNextItemInRowLoopedCommand
        {
            get
            {
                return focusNextItemInRowLoopedCommand ?? (focusNextItemInRowLoopedCommand = new UICommand<CellItem>(FocusNextItemInRowLooped));
            }
        }

        /// <summary>
        /// Like FocusNextItemInRow, but the last cell wraps to the first: in a 4-cell row index 3
        /// becomes 0, and any other index advances by one.
        /// </summary>
        private static void FocusNextItemInRowLooped(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex = currentIndex == item.Row.Items.Count - 1 ? 0 : currentIndex + 1;

            if (currentIndex < item.Row.Items.Count)
            {
                item.Row.Items[currentIndex].Focus();
            }
        }

        public static ICommand FocusAndSelectNextItemInRowCommand
        {
            get
            {
                return focusAndSelectNextItemInRowCommand ?? (focusAndSelectNextItemInRowCommand = new UICommand<CellItem>(FocusAndSelectNextItemInRow));
            }
        }

        /// <summary>
        /// Focuses the next cell in the row, then passes only that cell to the matrix's
        /// SelectItems; at the row's end neither focus nor selection changes.
        /// </summary>
        private static void FocusAndSelectNextItemInRow(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex++;

            if (currentIndex < item.Row.Items.Count)
            {
                item.Row.Items[currentIndex].Focus();

                CellItem newItem = item.Row.Items[currentIndex];

                HeaderedMatrix parent = newItem.FindVisualParent<HeaderedMatrix>();
                parent.SelectItems(new List<CellItem>() { newItem });
            }
        }

        public static ICommand FocusAndSelectNextItemInRowLoopedCommand
        {
            get
            {
                return focusAndSelectNextItemInRowLoopedCommand ?? (focusAndSelectNextItemInRowLoopedCommand = new UICommand<CellItem>(FocusAndSelectNextItemInRowLooped));
            }
        }

        /// <summary>
        /// Wrapping version of FocusAndSelectNextItemInRow, using the same last-to-first rule as
        /// FocusNextItemInRowLooped.
        /// </summary>
        private static void FocusAndSelectNextItemInRowLooped(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex = currentIndex == item.Row.Items.Count - 1 ? 0 : currentIndex + 1;

            if (currentIndex < item.Row.Items.Count)
            {
                item.Row.Items[currentIndex].Focus();

                CellItem newItem = item.Row.Items[currentIndex];

                HeaderedMatrix parent = newItem.FindVisualParent<HeaderedMatrix>();
                parent.SelectItems(new List<CellItem>() { newItem });
            }
        }

        public static ICommand FocusPreviousItemInRowCommand
        {
            get
            {
                return focusPreviousItemInRowCommand ?? (focusPreviousItemInRowCommand = new UICommand<CellItem>(FocusPreviousItemInRow));
            }
        }

        /// <summary>
        /// Moves focus one cell left; on the first cell the index becomes -1 and nothing happens.
        /// </summary>
        private static void FocusPreviousItemInRow(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex--;

            if (currentIndex >= 0)
            {
                item.Row.Items[currentIndex].Focus();
            }
        }

        public static ICommand FocusAndSelectPreviousItemInRowCommand
        {
            get
            {
                return focusAndSelectPreviousItemInRowCommand ?? (focusAndSelectPreviousItemInRowCommand = new UICommand<CellItem>(FocusAndSelectPreviousItemInRow));
            }
        }

        /// <summary>
        /// Left-moving counterpart of FocusAndSelectNextItemInRow, with no wrap at the start of the
        /// row.
        /// </summary>
        private static void FocusAndSelectPreviousItemInRow(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex--;

            if (currentIndex >= 0)
            {
                item.Row.Items[currentIndex].Focus();

                CellItem newItem = item.Row.Items[currentIndex];

                HeaderedMatrix parent = newItem.FindVisualParent<HeaderedMatrix>();
                parent.SelectItems(new List<CellItem>() { newItem });
            }
        }

        public static ICommand FocusOtherSideCommand
        {
            get
            {
                return focusOtherSideCommand ?? (focusOtherSideCommand = new UICommand<CellItem>(FocusOtherSide));
            }
        }

        /// <summary>
        /// Jumps to the first cell of the same row in the other matrix; the as cast yields null
        /// when the other side is not a HeaderedMatrix, and then nothing happens.
        /// </summary>
        private static void FocusOtherSide(CellItem item)
        {
            HeaderedMatrix parent = item.FindVisualParent<HeaderedMatrix>().GetOtherSideElement() as HeaderedMatrix;
            if (parent != null)
            {
                // The cell's position within its column is its row number, which locates the same
                // row in the other matrix.
                int currentIndex = item.Column.Items.IndexOf(item);

                // Multiplying by the other matrix's column count gives the start of that row when
                // Items are laid out row by row: with 3 column headers and row 2, newIndex is 6.
                int newIndex = parent.ColumnHeaders.Count * (currentIndex);
                // Rows the other matrix lacks are skipped: with 2 rows of 3 items, Count is 6, so
                // row 2 (index 6) does nothing.
                if (parent.Items.Count > newIndex)
                {
                    parent.GetContainerFromItem(parent.Items[newIndex]).Focus();
                }
            }
        }

        public static ICommand FocusOtherSideAndSelectItemCommand
        {
            get
            {
                return focusOtherSideAndSelectItemCommand ?? (focusOtherSideAndSelectItemCommand = new UICommand<CellItem>(FocusOtherSideAndSelectItem));
            }
        }

        /// <summary>
        /// Same row mapping as FocusOtherSide, but the container found for the item is focused and
        /// then passed alone to the other matrix's SelectItems.
        /// </summary>
        private static void FocusOtherSideAndSelectItem(CellItem item)
        {
            HeaderedMatrix parent = item.FindVisualParent<HeaderedMatrix>().GetOtherSideElement() as HeaderedMatrix;
            if (parent != null)
            {
                int currentIndex = item.Column.Items.IndexOf(item);

                int newIndex = parent.ColumnHeaders.Count * (currentIndex);
                if (parent.Items.Count > newIndex)
                {
                    CellItem newItem = parent.GetContainerFromItem(parent.Items[newIndex]);

                    newItem.Focus();

                    parent.SelectItems(new List<CellItem>() { newItem });
                }
            }
        }

        public static ICommand FocusNextItemInRowOrOtherSideCommand
        {
            get
            {
                return focusNextItemInRowOrOtherSideCommand ?? (focusNextItemInRowOrOtherSideCommand = new UICommand<CellItem>(FocusNextItemInRowOrOtherSide));
            }
        }

        /// <summary>
        /// Moves right within the row and, past the last cell, continues to the first cell of the
        /// same row on the other side.
        /// </summary>
        private static void FocusNextItemInRowOrOtherSide(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex++;

            if (currentIndex < item.Row.Items.Count)
            {
                item.Row.Items[currentIndex].Focus();
            }
            else
            {
                FocusOtherSide(item);
            }
        }

        public static ICommand FocusPreviousItemInRowOrOtherSideCommand
        {
            get
            {
                return focusPreviousItemInRowOrOtherSideCommand ?? (focusPreviousItemInRowOrOtherSideCommand = new UICommand<CellItem>(FocusPreviousItemInRowOrOtherSide));
            }
        }

        /// <summary>
        /// Moves left within the row and, before the first cell, continues to the last cell of the
        /// same row on the other side.
        /// </summary>
        private static void FocusPreviousItemInRowOrOtherSide(CellItem item)
        {
            int currentIndex = item.Row.Items.IndexOf(item);

            currentIndex--;

            if (currentIndex >= 0)
            {
                item.Row.Items[currentIndex].Focus();
            }
            else
            {
                HeaderedMatrix parent = item.FindVisualParent<HeaderedMatrix>().GetOtherSideElement() as HeaderedMatrix;
                if (parent != null)
                {
                    int i = item.Column.Items.IndexOf(item);

                    // Row start plus column count minus one gives the row's last cell: with 3
                    // column headers and row 2, newIndex is 6 + 2 = 8.
                    int newIndex = parent.ColumnHeaders.Count * i + (parent.ColumnHeaders.Count - 1);
                    // If the other matrix has no such row, focus stays where it is.
                    if (parent.Items.Count > newIndex)
                    {
                        parent.GetContainerFromItem(parent.Items[newIndex]).Focus();
                    }
                }
            }
        }
    }
}
