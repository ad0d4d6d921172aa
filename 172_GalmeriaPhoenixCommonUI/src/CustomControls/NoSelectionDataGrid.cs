/*
 * A DataGrid whose column header texts can be overwritten through a two-way-bindable list of
 * index/text pairs. When a new list is assigned, the change callback walks it and sets each listed
 * column's header. It runs only when the property value itself changes, so columns added later and
 * in-place edits to the same list are not picked up.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI.CustomControls
{
    public class NoSelectionDataGrid : DataGrid
    {
        public NoSelectionDataGrid()
        {

        }

        public IList<ColumnHeaderBindingData> HeaderOverwrites
        {
            get { return (IList<ColumnHeaderBindingData>)GetValue(HeaderOverwritesProperty); }
            set { SetValue(HeaderOverwritesProperty, value); }
        }

        public static readonly DependencyProperty HeaderOverwritesProperty =
            DependencyProperty.Register("HeaderOverwrites", typeof(IList<ColumnHeaderBindingData>), typeof(NoSelectionDataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHeaderOverwritesChanged));

        private static void OnHeaderOverwritesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as NoSelectionDataGrid;
            var newValue = e.NewValue as IList<ColumnHeaderBindingData>;
            // A null list, or a sender that is not this grid, leaves all current headers as they
            // are.
            if (dataGrid == null || newValue == null) return;

            foreach (var overwriteDto in newValue)
            {
                // The index is bounds-checked against the current columns: with 3 columns, indexes
                // -1 and 3 are skipped and 0 to 2 are applied.
                var column = overwriteDto.ColumnIndex >= 0 && overwriteDto.ColumnIndex < dataGrid.Columns.Count
                    ? dataGrid.Columns[overwriteDto.ColumnIndex]
                    : null;
                if (column == null) continue;

                column.Header = overwriteDto.HeaderText + '\u00A0';
            }
        }
    }

    public class ColumnHeaderBindingData
    {
        public int ColumnIndex { get; set; }
        public string HeaderText { get; set; }
    }
}
