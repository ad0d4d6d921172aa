using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A matrix of cells (its items, e.g. <see cref="CellViewModel"/>s, row by row) with a header over the row headers,
    /// a row of <see cref="ColumnHeaders"/> and a column of <see cref="RowHeaders"/> (e.g. <see cref="HeaderViewModel"/>s,
    /// shown by their Value, as the cells are). The matrix has as many columns as it has column headers; its cells
    /// can be selected (several at once). <see cref="HeaderExpandedStateChanged"/> tells when a header is expanded
    /// or collapsed.
    /// </summary>
    [TemplatePart(Name = ColumnHeadersPart, Type = typeof(ItemsControl))]
    [TemplatePart(Name = RowHeadersPart, Type = typeof(ItemsControl))]
    public class HeaderedMatrix : ListBox
    {
        private const string ColumnHeadersPart = "PART_ColumnHeaders";
        private const string RowHeadersPart = "PART_RowHeaders";

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(HeaderedMatrix));

        public static readonly DependencyProperty RowHeadersProperty =
            DependencyProperty.Register(nameof(RowHeaders), typeof(IList), typeof(HeaderedMatrix),
                new FrameworkPropertyMetadata(null, OnHeadersChanged));

        public static readonly DependencyProperty ColumnHeadersProperty =
            DependencyProperty.Register(nameof(ColumnHeaders), typeof(IList), typeof(HeaderedMatrix),
                new FrameworkPropertyMetadata(null, OnHeadersChanged));

        private static readonly DependencyPropertyKey ColumnHeaderItemsPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ColumnHeaderItems), typeof(IList), typeof(HeaderedMatrix), new PropertyMetadata(null));

        private static readonly DependencyPropertyKey RowHeaderItemsPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(RowHeaderItems), typeof(IList), typeof(HeaderedMatrix), new PropertyMetadata(null));

        public static readonly DependencyProperty ColumnHeaderItemsProperty = ColumnHeaderItemsPropertyKey.DependencyProperty;

        public static readonly DependencyProperty RowHeaderItemsProperty = RowHeaderItemsPropertyKey.DependencyProperty;

        private readonly List<HeaderViewModel> observedHeaders = new List<HeaderViewModel>();

        // The header elements shown (one per header; a row without a header gets an empty one), holding their cells
        private readonly ObservableCollection<HeaderItem> columnHeaderItems = new ObservableCollection<HeaderItem>();
        private readonly ObservableCollection<HeaderItem> rowHeaderItems = new ObservableCollection<HeaderItem>();

        public HeaderedMatrix()
        {
            SetValue(ColumnHeaderItemsPropertyKey, columnHeaderItems);
            SetValue(RowHeaderItemsPropertyKey, rowHeaderItems);
        }

        static HeaderedMatrix()
        {
            StyleProperty.OverrideMetadata(typeof(HeaderedMatrix), new FrameworkPropertyMetadata(CreateDefaultStyle()));
        }

        /// <summary>
        /// Raised when a row or column header is expanded or collapsed.
        /// </summary>
        public event EventHandler HeaderExpandedStateChanged = delegate { };

        /// <summary>
        /// The content over the row headers, left of the column headers.
        /// </summary>
        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public IList RowHeaders
        {
            get => (IList)GetValue(RowHeadersProperty);
            set => SetValue(RowHeadersProperty, value);
        }

        public IList ColumnHeaders
        {
            get => (IList)GetValue(ColumnHeadersProperty);
            set => SetValue(ColumnHeadersProperty, value);
        }

        /// <summary>
        /// The <see cref="HeaderItem"/>s of the <see cref="ColumnHeaders"/>, each holding the cells of its column.
        /// </summary>
        public IList ColumnHeaderItems => (IList)GetValue(ColumnHeaderItemsProperty);

        /// <summary>
        /// The <see cref="HeaderItem"/>s of the <see cref="RowHeaders"/>, each holding the cells of its row.
        /// </summary>
        public IList RowHeaderItems => (IList)GetValue(RowHeaderItemsProperty);

        /// <summary>
        /// The cell element showing the given item (null while it has none).
        /// </summary>
        public CellItem GetContainerFromItem(object item)
        {
            return ItemContainerGenerator.ContainerFromItem(item) as CellItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CellItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CellItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is CellItem cell)
            {
                PlaceCell(cell, item);
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is CellItem cell)
            {
                RemoveCell(cell);
            }

            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Selects the given cells and nothing else; null clears the selection. A cell is given as its data item or as
        /// its container in this matrix; the selection holds the data items.
        /// </summary>
        public void SelectItems(IEnumerable items)
        {
            var selection = new List<object>();
            foreach (var item in items ?? Array.Empty<object>())
            {
                var dataItem = item is DependencyObject container ? ItemContainerGenerator.ItemFromContainer(container) : DependencyProperty.UnsetValue;
                if (dataItem == DependencyProperty.UnsetValue && item is CellItem subcell)
                {
                    // The element of a finer cell (a cell's Subitems) stands for its view model
                    dataItem = subcell.DataContext;
                }

                selection.Add(dataItem == DependencyProperty.UnsetValue ? item : dataItem);
            }

            SetSelectedItems(selection);
        }

        private static void OnHeadersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HeaderedMatrix)d).ObserveHeaders();
        }

        private void ObserveHeaders()
        {
            foreach (var header in observedHeaders)
            {
                header.IsExpandedStateChanged -= OnHeaderIsExpandedStateChanged;
            }

            observedHeaders.Clear();
            BuildHeaderItems();
            foreach (var headers in new[] { RowHeaders, ColumnHeaders })
            {
                if (headers == null)
                {
                    continue;
                }

                foreach (var header in headers)
                {
                    if (header is HeaderViewModel headerViewModel)
                    {
                        headerViewModel.IsExpandedStateChanged += OnHeaderIsExpandedStateChanged;
                        observedHeaders.Add(headerViewModel);
                    }
                }
            }
        }

        private void OnHeaderIsExpandedStateChanged(object sender, EventArgs e)
        {
            HeaderExpandedStateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// One header element per header, and the cells shown so far placed under them again.
        /// </summary>
        private void BuildHeaderItems()
        {
            columnHeaderItems.Clear();
            rowHeaderItems.Clear();
            foreach (var header in ColumnHeaders ?? Array.Empty<object>())
            {
                columnHeaderItems.Add(new HeaderItem(header as HeaderViewModel));
            }

            foreach (var header in RowHeaders ?? Array.Empty<object>())
            {
                rowHeaderItems.Add(new HeaderItem(header as HeaderViewModel));
            }

            foreach (var item in Items)
            {
                if (GetContainerFromItem(item) is CellItem cell)
                {
                    PlaceCell(cell, item);
                }
            }
        }

        /// <summary>
        /// The cells fill the matrix row by row, one column per column header: the cell goes under the header
        /// elements of its row and column (in item order), and gets the elements of its finer cells.
        /// </summary>
        private void PlaceCell(CellItem cell, object item)
        {
            RemoveCell(cell);
            var columns = Math.Max(1, ColumnHeaders?.Count ?? 0);
            cell.Index = Items.IndexOf(item);
            if (cell.Index < 0)
            {
                return;
            }

            cell.Row = GetHeaderItem(rowHeaderItems, cell.Index / columns);
            cell.Column = GetHeaderItem(columnHeaderItems, cell.Index % columns);
            InsertInOrder(cell.Row.Items, cell);
            InsertInOrder(cell.Column.Items, cell);

            if (item is CellViewModel viewModel && viewModel.Subitems != null)
            {
                foreach (var subitem in viewModel.Subitems)
                {
                    cell.Subitems.Add(new CellItem { Content = subitem, DataContext = subitem, Row = cell.Row, Column = cell.Column, Index = cell.Index });
                }
            }
        }

        private static void RemoveCell(CellItem cell)
        {
            cell.Row?.Items.Remove(cell);
            cell.Column?.Items.Remove(cell);
            cell.Row = null;
            cell.Column = null;
            cell.Subitems.Clear();
        }

        private static HeaderItem GetHeaderItem(IList<HeaderItem> headerItems, int index)
        {
            while (headerItems.Count <= index)
            {
                headerItems.Add(new HeaderItem(null));
            }

            return headerItems[index];
        }

        private static void InsertInOrder(IList<CellItem> cells, CellItem cell)
        {
            cells.Insert(cells.TakeWhile(other => other.Index < cell.Index).Count(), cell);
        }

        /// <summary>
        /// Header content top left, column headers in one row, row headers in one column, the cells in a grid of as
        /// many columns as there are column headers.
        /// </summary>
        private static Style CreateDefaultStyle()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            var autoRow = new FrameworkElementFactory(typeof(RowDefinition));
            autoRow.SetValue(RowDefinition.HeightProperty, GridLength.Auto);
            var starRow = new FrameworkElementFactory(typeof(RowDefinition));
            var autoColumn = new FrameworkElementFactory(typeof(ColumnDefinition));
            autoColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
            var starColumn = new FrameworkElementFactory(typeof(ColumnDefinition));
            root.AppendChild(autoRow);
            root.AppendChild(starRow);
            root.AppendChild(autoColumn);
            root.AppendChild(starColumn);

            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            root.AppendChild(header);

            var columnHeaders = new FrameworkElementFactory(typeof(ItemsControl), ColumnHeadersPart);
            columnHeaders.SetValue(Grid.ColumnProperty, 1);
            columnHeaders.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(ColumnHeaderItemsProperty));
            columnHeaders.SetValue(ItemsControl.ItemsPanelProperty, UniformGridPanel(UniformGrid.RowsProperty, 1));
            root.AppendChild(columnHeaders);

            var rowHeaders = new FrameworkElementFactory(typeof(ItemsControl), RowHeadersPart);
            rowHeaders.SetValue(Grid.RowProperty, 1);
            rowHeaders.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(RowHeaderItemsProperty));
            rowHeaders.SetValue(ItemsControl.ItemsPanelProperty, UniformGridPanel(UniformGrid.ColumnsProperty, 1));
            root.AppendChild(rowHeaders);

            var cells = new FrameworkElementFactory(typeof(ItemsPresenter));
            cells.SetValue(Grid.RowProperty, 1);
            cells.SetValue(Grid.ColumnProperty, 1);
            root.AppendChild(cells);

            // The cell grid has one column per column header.
            var cellPanel = new FrameworkElementFactory(typeof(UniformGrid));
            cellPanel.SetBinding(UniformGrid.ColumnsProperty, new Binding($"{nameof(ColumnHeaders)}.{nameof(IList.Count)}")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(HeaderedMatrix), 1)
            });

            var style = new Style(typeof(HeaderedMatrix));
            style.Setters.Add(new Setter(TemplateProperty, new ControlTemplate(typeof(HeaderedMatrix)) { VisualTree = root }));
            style.Setters.Add(new Setter(ItemsPanelProperty, new ItemsPanelTemplate(cellPanel)));
            style.Setters.Add(new Setter(DisplayMemberPathProperty, nameof(CellViewModel.Value)));
            style.Setters.Add(new Setter(SelectionModeProperty, SelectionMode.Extended));
            style.Seal();
            return style;
        }

        private static ItemsPanelTemplate UniformGridPanel(DependencyProperty countProperty, int count)
        {
            var panel = new FrameworkElementFactory(typeof(UniformGrid));
            panel.SetValue(countProperty, count);
            return new ItemsPanelTemplate(panel);
        }
    }
}
