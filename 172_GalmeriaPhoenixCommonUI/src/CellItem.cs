using System.Collections.Generic;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The element of one cell of a <see cref="HeaderedMatrix"/> (its item container, showing a
    /// <see cref="CellViewModel"/>): the header elements of its <see cref="Row"/> and <see cref="Column"/> hold the
    /// cells of that row and column, in order; <see cref="Subitems"/> are the elements of the finer cells it stands
    /// for (its view model's <see cref="CellViewModel.Subitems"/>).
    /// </summary>
    public class CellItem : ListBoxItem
    {
        public HeaderItem Row { get; internal set; }

        public HeaderItem Column { get; internal set; }

        public IList<CellItem> Subitems { get; } = new List<CellItem>();

        /// <summary>
        /// Whether the cell shows its finer cells (its view model's <see cref="CellViewModel.IsExpanded"/>).
        /// </summary>
        public bool IsExpanded => (DataContext as CellViewModel)?.IsExpanded == true;

        /// <summary>
        /// The index of the cell's item in the matrix (orders the cells of a row or column).
        /// </summary>
        internal int Index { get; set; }
    }
}
