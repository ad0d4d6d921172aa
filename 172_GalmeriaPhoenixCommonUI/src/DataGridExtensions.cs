using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// The desired (design) width of a data grid column: set on the column in XAML as
    /// DataGridExtensions.ColumnDesiredSize, else the column's width as written; the grid resets columns to it and
    /// keeps it on the column's header.
    /// </summary>
    public static class DataGridExtensions
    {
        public static readonly DependencyProperty ColumnDesiredSizeProperty =
            DependencyProperty.RegisterAttached("ColumnDesiredSize", typeof(DataGridLength?), typeof(DataGridExtensions),
                new PropertyMetadata(null));

        public static DataGridLength? GetColumnDesiredSize(DependencyObject element)
        {
            return (DataGridLength?)element.GetValue(ColumnDesiredSizeProperty);
        }

        public static void SetColumnDesiredSize(DependencyObject element, DataGridLength? value)
        {
            element.SetValue(ColumnDesiredSizeProperty, value);
        }

        /// <summary>
        /// The column's desired width; the first call on a column without one records its current width as desired.
        /// </summary>
        public static DataGridLength GetColumnDesiredSize(this DataGridColumn column)
        {
            var desired = GetColumnDesiredSize((DependencyObject)column);
            if (desired == null)
            {
                desired = column.Width;
                SetColumnDesiredSize(column, desired);
            }

            return desired.Value;
        }

        public static void SetColumnDesiredSize(this DataGridColumnHeader header, DataGridLength desired)
        {
            header?.SetValue(ColumnDesiredSizeProperty, (DataGridLength?)desired);
        }
    }
}
