using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
  /// <summary>
  /// A custom <see cref="MultiSelectDataGrid" /> that supports horizontal scroll and has an external resize panel.
  /// </summary>
  [TemplatePart(Name = ResizePanelPartName, Type = typeof(Grid))]
  public class TreeViewDataGrid : MultiSelectDataGrid
  {
    #region Dependency properties

    /// <summary>
    /// The key is public, so any code holding it can set this read-only value; the CLR setter below
    /// uses it for the grid's own updates.
    /// </summary>
    public static readonly DependencyPropertyKey AvailableHeightPropertyKey =
      DependencyProperty.RegisterReadOnly(nameof(AvailableHeight), typeof(double), typeof(TreeViewDataGrid),
        new UIPropertyMetadata(0.0));

    public static readonly DependencyProperty AvailableHeightProperty = AvailableHeightPropertyKey.DependencyProperty;

    public static readonly DependencyPropertyKey AvailableWidthPropertyKey =
      DependencyProperty.RegisterReadOnly(nameof(AvailableWidth), typeof(double), typeof(TreeViewDataGrid),
        new UIPropertyMetadata(0.0));

    public static readonly DependencyProperty AvailableWidthProperty = AvailableWidthPropertyKey.DependencyProperty;

    public static readonly DependencyProperty RowDoubleClickedCommandProperty =
      DependencyProperty.Register(nameof(RowDoubleClickedCommand), typeof(ICommand), typeof(TreeViewDataGrid));

    public static readonly DependencyProperty SplitterStyleProperty = DependencyProperty.Register(nameof(SplitterStyle),
      typeof(Style), typeof(TreeViewDataGrid), new FrameworkPropertyMetadata(null, OnSplitterStyleChanged));

    /// <summary>
    /// The value inherits down the tree so elements in the template can bind the resize panel's
    /// clip without naming this control.
    /// </summary>
    public static readonly DependencyPropertyKey ResizePanelClipPropertyKey = DependencyProperty.RegisterReadOnly(
      nameof(ResizePanelClip), typeof(Geometry), typeof(TreeViewDataGrid),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static readonly DependencyProperty ResizePanelClipProperty = ResizePanelClipPropertyKey.DependencyProperty;

    public static readonly DependencyProperty ExpandDetailsWithoutChangingRowSelectionProperty =
      DependencyProperty.Register(nameof(ExpandDetailsWithoutChangingRowSelection), typeof(bool),
        typeof(TreeViewDataGrid), new PropertyMetadata(false));

    public static readonly DependencyProperty SortCommandProperty = DependencyProperty.Register(nameof(SortCommand),
      typeof(ICommand), typeof(TreeViewDataGrid));

    /// <summary>
    /// Binds two-way by default, so a sort started from a header click is pushed back to the bound
    /// view model.
    /// </summary>
    public static readonly DependencyProperty SortMethodProperty = DependencyProperty.Register(nameof(SortMethod),
      typeof(ColumnSortMethod), typeof(TreeViewDataGrid), new FrameworkPropertyMetadata(null,
        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSortMethodChanged));

    public static readonly DependencyProperty FillSpaceOnResizeProperty = DependencyProperty.Register(
      nameof(FillSpaceOnResize),
      typeof(bool),
      typeof(TreeViewDataGrid),
      new PropertyMetadata(false));

    public static readonly DependencyProperty DisableMouseWheelScrollingProperty =
      DependencyProperty.Register(nameof(DisableMouseWheelScrolling), typeof(bool), typeof(TreeViewDataGrid));

    public static readonly DependencyProperty IsInteractiveProperty =
      DependencyProperty.Register(nameof(IsInteractive), typeof(bool), typeof(TreeViewDataGrid), new PropertyMetadata(true));

    #endregion Dependency properties

    #region Auxiliary fields.

    private const string ColumnHeaderContentPart = "PART_HeaderContent";
    private const string VerticalScrollBarPartName = "PART_VerticalScrollBar";
    private const string HorizontalScrollBarPartName = "PART_HorizontalScrollBar";

    private const string ResizePanelPartName = "PART_ResizePanel";

    private const string ColumnHeadersPresenterPartName = "PART_ColumnHeadersPresenter";

    /// <summary>
    /// Horizontal scroll changes at or below this size are ignored, so events caused only by
    /// vertical scrolling do not move the resize panel.
    /// </summary>
    private const double ScrollDelta = 0.001;

    /// <summary>
    /// Used to define which expanded row to scroll after a multilevel bindings are applied.
    /// </summary>
    private const int EmptySortCount = -1;

    private static readonly DependencyProperty ItemsSourceCacheProperty = DependencyProperty.Register(
      "ItemsSourceCache",
      typeof(IEnumerable),
      typeof(TreeViewDataGrid),
      new FrameworkPropertyMetadata(OnItemsSourceCacheChanged));

    /// <summary>
    /// Holds EmptySortCount when no sort is pending; otherwise it is the item count recorded when
    /// the sort started.
    /// </summary>
    private int numberOfPendingItemsToSort = EmptySortCount;

    private IList selectionToScrollCache;

    private DispatcherTimer dataGridResizeTimer;
    private DispatcherTimer delayInitializationTimer;
    private bool isInitialized;

    private Grid resizePanel;

    /// <summary>
    /// The placeholder row is matched by reference, so it can never equal a real data item.
    /// </summary>
    private readonly object emptyItem = new object();
    /// <summary>
    /// A counter rather than a flag, so nested suppression keeps working until the outermost caller
    /// has decremented it.
    /// </summary>
    private int suppressItemCollectionChanged;
    /// <summary>
    /// Both maps are cleared and rebuilt on every ghost panel synchronization; entries exist only
    /// for the columns that were visible at that time.
    /// </summary>
    private readonly Dictionary<GridSplitter, DataGridColumn> splitterToGridColumn = new Dictionary<GridSplitter, DataGridColumn>();
    private readonly Dictionary<DataGridColumn, ColumnDefinition> columnToGhostColumn = new Dictionary<DataGridColumn, ColumnDefinition>();
    /// <summary>
    /// Header content is measured against this large size so its desired width is not limited by
    /// the current layout.
    /// </summary>
    private readonly Size lotsOfRoom = new Size(5000, 5000);

    #endregion Auxiliary fields.

    public TreeViewDataGrid()
    {
      Loaded += OnDataGridLoaded;
    }

    /// <summary>
    /// Finds the Grid panel in the ControlTemplate via name matching.
    /// </summary>
    private Grid FindResizePanel()
    {
      return Template?.FindName(ResizePanelPartName, this) as Grid;
    }

    /// <summary>
    /// Gets the total vertical space available for the DataGrid.
    /// </summary>
    public double AvailableHeight
    {
      get => (double)GetValue( AvailableHeightProperty );
      set => SetValue(AvailableHeightPropertyKey, value);
    }

    /// <summary>
    /// Gets the total horizontal space available for the DataGrid.
    /// </summary>
    public double AvailableWidth
    {
      get => (double)GetValue( AvailableWidthProperty );
      set => SetValue(AvailableWidthPropertyKey, value);
    }

    /// <summary>
    /// Command triggered on both selected and unselected rows double clicked.
    /// </summary>
    public ICommand RowDoubleClickedCommand
    {
      get => (ICommand)GetValue( RowDoubleClickedCommandProperty );
      set => SetValue(RowDoubleClickedCommandProperty, value);
    }

    /// <summary>
    /// Listener for <see cref="SplitterStyle"/> DP changes.
    /// </summary>
    private static void OnSplitterStyleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      var tv = (TreeViewDataGrid)d;
      tv.SynchronizeGhostPanel();
    }

    /// <summary>
    /// Sets the style for resize splitter panels.
    /// </summary>
    public Style SplitterStyle
    {
      get => (Style)GetValue( SplitterStyleProperty );
      set => SetValue(SplitterStyleProperty, value);
    }

    /// <summary>
    /// Gets the clipping applied to the resize panel.
    /// </summary>
    public Geometry ResizePanelClip
    {
      get => (Geometry)GetValue( ResizePanelClipProperty );
      set => SetValue(ResizePanelClipPropertyKey, value);
    }

    /// <summary>
    /// Gets / sets whether or not to select the row when the row is expanded
    /// </summary>
    public bool ExpandDetailsWithoutChangingRowSelection
    {
      get => (bool)GetValue( ExpandDetailsWithoutChangingRowSelectionProperty );
      set => SetValue(ExpandDetailsWithoutChangingRowSelectionProperty, value);
    }

    /// <summary>
    /// Defines the sort command
    /// </summary>
    public ICommand SortCommand
    {
      get => (ICommand)GetValue( SortCommandProperty );
      set => SetValue(SortCommandProperty, value);
    }

    /// <summary>
    /// Defines the sort method for the data grid
    /// </summary>
    public ColumnSortMethod SortMethod
    {
      get => (ColumnSortMethod)GetValue( SortMethodProperty );
      set => SetValue(SortMethodProperty, value);
    }

    /// <summary>
    /// Listener for <see cref="SortMethod"/> DP changes.
    /// </summary>
    private static void OnSortMethodChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TreeViewDataGrid tv = (TreeViewDataGrid)d;
      tv.UpdateColumnsSortIcon();
    }

    /// <summary>
    /// Gets or sets whether the columns should robustly fill the available space when columns are resized.
    /// </summary>
    public bool FillSpaceOnResize
    {
      get => (bool)GetValue( FillSpaceOnResizeProperty );
      set => SetValue(FillSpaceOnResizeProperty, value);
    }

    /// <summary>
    /// Gets or sets whether mouse wheel events are kept from scrolling this grid and are
    /// forwarded to its parent instead.
    /// </summary>
    public bool DisableMouseWheelScrolling
    {
      get => (bool)GetValue( DisableMouseWheelScrollingProperty );
      set => SetValue(DisableMouseWheelScrollingProperty, value);
    }

    /// <summary>
    /// Gets or sets whether the user should be able to interact with this control.
    /// </summary>
    public bool IsInteractive
    {
      get => (bool)GetValue( IsInteractiveProperty );
      set => SetValue(IsInteractiveProperty, value);
    }

    /// <summary>
    /// Cache is used to define the ItemsSource. The source is added to the Cached property if at least one time the ItemsSource has at least 1 value in collection
    /// and the ResizeColumn property is not false. When the new binding is applied. The binding is removed.
    /// </summary>
    /// <param name="d"> Reference to the Dependency Property object.</param>
    /// <param name="e"> Event arguments of the Dependency Property Changed Event.</param>
    private static void OnItemsSourceCacheChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TreeViewDataGrid tv1 = (TreeViewDataGrid)d;

      if( e.OldValue is INotifyCollectionChanged oldValue )
      {
        oldValue.CollectionChanged -= tv1.OnOriginalItemsSourceChanged;
      }

      if( e.NewValue is INotifyCollectionChanged newValue )
      {
        newValue.CollectionChanged += tv1.OnOriginalItemsSourceChanged;
      }

      tv1.RestoreItemsSourceBinding( e.NewValue );
    }

    /// <summary>
    /// Applies the binding back to ItemsSource property if the Binding is cached.
    /// </summary>
    /// <param name="newItems">Collection of Items connected to DataGrid.</param>
    private void RestoreItemsSourceBinding( object newItems )
    {
      // The placeholder stays bound until the new source has at least one item; a null or empty
      // source leaves it in place.
      if( DesignerProperties.GetIsInDesignMode( this ) || newItems == null || !((IEnumerable)newItems).Cast<object>().Any() )
      {
        return;
      }

      RestoreBindingCache();
    }

    private void RestoreBindingCache()
    {
      var bindingExpression = GetBindingExpression(ItemsSourceCacheProperty);
      if( bindingExpression != null )
      {
        // Restoring the ItemsSource binding raises OnItemsChanged; the counter keeps
        // EnsureEmptyItemExistence from putting the placeholder back in the middle of the swap.
        ++suppressItemCollectionChanged;

        // The real binding is reapplied before the cache binding is cleared. Clearing it runs the
        // cache callback with a null value, which unsubscribes the old source and then returns
        // early.
        SetBinding( ItemsSourceProperty, bindingExpression.ParentBinding );
        BindingOperations.ClearBinding( this, ItemsSourceCacheProperty );

        --suppressItemCollectionChanged;
      }
    }

    internal void OnRowDoubleClick( object sender, MouseButtonEventArgs e )
    {
      int selectedItemsCount = SelectedItems.Count;
      // A double click with either Ctrl key held is treated as part of a multi-selection gesture
      // and runs no command.
      var isCtrlKeyPressed = Keyboard.IsKeyDown( Key.LeftCtrl ) || Keyboard.IsKeyDown( Key.RightCtrl );

      if( !CanExecuteOnRowDoubleClickCommand( selectedItemsCount, isCtrlKeyPressed ) )
      {
        return;
      }

      var command = RowDoubleClickedCommand;
      if( command != null )
      {
        // The parameter is the row's data item, or null when the sender is not a DataGridRow.
        var parameter = (sender as DataGridRow)?.DataContext;
        if( command.CanExecute( parameter ) )
        {
          command.Execute( parameter );
        }
      }
    }

    private bool CanExecuteOnRowDoubleClickCommand( int selectedItemsCount, bool isCtrlKeyPressed )
    {
      if( isCtrlKeyPressed )
      {
        this.Logger<TreeViewDataGrid>().Debug( $"{Name}.OnRowDoubleClick() exited without performing a command, because the Control key was pressed." );
        return false;
      }

      // Exactly one selected item is required, so zero selected items also blocks the command.
      if( selectedItemsCount != 1 )
      {
        this.Logger<TreeViewDataGrid>().Debug( $"{Name}.OnRowDoubleClick() exited without performing a command, because more than one item was selected." );
        return false;
      }

      return true;
    }

    /// <summary>
    /// It will add an empty object to the ItemSource collection if it is the first binding and there are no items to show. It will call FormatColumnSize to apply
    /// the verification method to Resize Columns whenever the items are changed. It will Scroll to the selected item if there are more simultaneous items are change and there is at least
    /// a selected item.
    /// </summary>
    /// <param name="e"> Collection of the items that were modified since the last modification.</param>
    protected override void OnItemsChanged( NotifyCollectionChangedEventArgs e )
    {
      base.OnItemsChanged( e );

      // While a sort is pending, the item count changes as part of the sort itself, so the
      // placeholder check is skipped.
      if( numberOfPendingItemsToSort == EmptySortCount )
      {
        EnsureEmptyItemExistence();
      }

      // The sort is treated as finished once the item count is back to the count recorded in
      // OnSorting. The selection is then scrolled into view and the pending state is reset.
      if( this.Items.Count == numberOfPendingItemsToSort && ItemsSource != null && this.Items.Count > 0)
      {
        ScrollToSelectedItem( SelectedItems );
        numberOfPendingItemsToSort = EmptySortCount;
      }

      UpdateColumnsSortIcon();
    }

    /// <summary>
    /// Updates the sorting directional icon on every column every time the sort is triggered,
    /// the items are changed, the data grid is loaded or the sort method is changed.
    /// </summary>
    private void UpdateColumnsSortIcon()
    {
      if( SortMethod == null )
      {
        return;
      }

      foreach( DataGridColumn gridColumn in OnlyVisibleColumns )
      {
        // Sets the sorting direction indicator in the headers
        var newSortDirection = SortMethod.SortDirection
          ? ListSortDirection.Ascending
          : ListSortDirection.Descending;

        // Only the column whose SortMemberPath matches the current sort shows an arrow; every
        // other visible column is cleared to null.
        gridColumn.SortDirection = gridColumn.SortMemberPath == SortMethod.SortMemberPath
          ? newSortDirection
          : (ListSortDirection?)null;
      }
    }

    /// <summary>
    /// Returns the Object that will be scrolled when the Datagrid is required to scroll.
    /// </summary>
    /// <param name="selection">Collection of selected items in the Data Grid.</param>
    /// <returns>Selected Item.</returns>
    /// <remarks>
    /// In case the user changes the order on the DataGrid or when a new ItemsSource is binded, it checks the SelectedItems collection.
    /// If SelectedItems are 0 then it means that was a binding change so the selectionToScrollCache will replace the SelectedItems,
    /// otherwise it keeps the SelectedItems as the one that we need follow.
    /// Accessing SelectedItems merge the Selection collection which may be empty with the prior cached selection.
    /// </remarks>
    protected override object GetItemToScroll( IList selection )
    {
      object itemToScroll = null;
      if( selection != null && selection.Count > 0 )
      {
        itemToScroll = selection[ 0 ];
      }
      else if( selectionToScrollCache != null && selectionToScrollCache.Count> 0 )
      {
        itemToScroll = selectionToScrollCache[ 0 ];
        // The selection cached before the sort is restored once, then dropped so later calls fall
        // back to the live selection.
        SelectedElements = selectionToScrollCache;
        selectionToScrollCache = null;
      }

      return itemToScroll;
    }

    /// <summary>
    /// If there is a new Binding it will be stored then it will Bind the ItemSource with an empty list with only 1 object empty
    /// if the ResizeColumn property is true and there is no value read. Otherwise in Design mode nothing will be change.
    /// </summary>
    private void EnsureEmptyItemExistence()
    {
      if( DesignerProperties.GetIsInDesignMode( this ) ||
          suppressItemCollectionChanged > 0 ||
          Items.Contains( emptyItem ) )
      {
        return;
      }

      ++suppressItemCollectionChanged;

      // Both sides of the non-short-circuit AND are always evaluated, so IsNullOrEmpty runs even
      // when Items is not empty.
      bool isItemsSourceEmpty = ItemsSource.IsNullOrEmpty();
      if( ( this.Items.Count == 0 ) & isItemsSourceEmpty )
      {
        BindingExpression expression = GetBindingExpression(ItemsSourceProperty);
        if( expression != null )
        {
          // The original ItemsSource binding is moved onto the private cache property. Its change
          // callback watches the real source and restores the binding once items arrive.
          SetBinding( ItemsSourceCacheProperty, expression.ParentBinding );
        }

        // Checked again because setting the cache binding runs its callback, which may already
        // have restored the real binding.
        isItemsSourceEmpty = ItemsSource.IsNullOrEmpty();
        // The placeholder is only used when columns can be resized. It keeps the headers and
        // column widths laid out while there is no real data.
        if( expression != null && isItemsSourceEmpty && CanUserResizeColumns )
        {
          BindingOperations.ClearBinding( this, ItemsSourceProperty );
          ItemsSource = new List<object> { emptyItem };
          MakeEmptyRowInvisible();
        }
      }

      --suppressItemCollectionChanged;
    }

    /// <summary>
    /// Makes sure we clean up the event we subscribed to with the Original Items Source before we forget about it.
    /// </summary>
    private void StopWatchingItemsSourceCollectionChanged()
    {
      if( ItemsSource is INotifyCollectionChanged notifyCollection )
      {
        notifyCollection.CollectionChanged -= OnOriginalItemsSourceChanged;
      }
    }

    /// <summary>
    /// Makes the Phantom row added when we need to show the header invisible.
    /// </summary>
    private void MakeEmptyRowInvisible()
    {
      // The container may not exist yet right after ItemsSource is replaced; a forced layout pass
      // generates it.
      FrameworkElement row = ItemContainerGenerator.ContainerFromItem(emptyItem) as FrameworkElement;
      if( row == null )
      {
        UpdateLayout();
        row = ItemContainerGenerator.ContainerFromItem(emptyItem) as FrameworkElement;
      }

      if( row != null )
      {
        row.IsHitTestVisible = false;
        // Hidden, not Collapsed, so the row still takes part in layout and column sizing while it
        // cannot be seen or clicked.
        row.Visibility = Visibility.Hidden;
      }
    }

    /// <summary>
    /// Unsubscribe and restore the ItemsSource so it doesn't use the ItemsSourceCache.
    /// </summary>
    /// <param name="sender">Reference to the Items without null value.</param>
    /// <param name="e">Collection of the items</param>
    private void OnOriginalItemsSourceChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      // This is a one-shot handler: it detaches itself on the first change and then swaps the real
      // binding back in.
      INotifyCollectionChanged observable = (INotifyCollectionChanged)sender;
      observable.CollectionChanged -= OnOriginalItemsSourceChanged;

      RestoreBindingCache();
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      resizePanel = FindResizePanel();
      SynchronizeGhostPanel();

      // Runs again after each template application, because the template may load before the first
      // items do.
      EnsureEmptyItemExistence();
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      DependencyObject rowContainer = base.GetContainerForItemOverride();
      if( rowContainer is DataGridRow row )
      {
        // Ensure these WeakEvent Manager calls are in place instead of UIElement.MouseDoubleClick, because those get duplicated with multiple subscribers of '+=', leading to RunTimeExceptions.
        WeakEventManager<DataGridRow, MouseButtonEventArgs>.AddHandler( row, nameof(Control.MouseDoubleClick), OnRowDoubleClick );
        // Handled through the weak manager for the same reason as the double-click handler above.
        WeakEventManager<DataGridRow, MouseButtonEventArgs>.AddHandler( row, nameof(UIElement.PreviewMouseDown), OnRowPreviewMouseDown );
      }

      return rowContainer;
    }

    #region Mouse

    private void OnRowPreviewMouseDown( object sender, MouseButtonEventArgs e )
    {
      // Clicks on template elements named PART_Ignore are swallowed before any row handling or
      // selection takes place.
      if( MouseHitHelper.HitTest( e, "PART_Ignore" ) )
      {
        e.Handled = true;
        return;
      }

      DataGridRow row = sender as DataGridRow ?? VisualTreeUtilities.FindVisualParent<DataGridRow>( sender as DependencyObject );

      object dataObject = row?.DataContext;
      if( dataObject != null )
      {
        if( MouseHitHelper.HitTest( e, "PART_DetailsExpander" ) )
        {
          // Any data item with a public, writable IsExpanded property is toggled through
          // reflection. The cast requires the property to be a bool.
          PropertyInfo isExpandedProperty = dataObject.GetType().GetProperty("IsExpanded", BindingFlags.Public | BindingFlags.Instance);
          if( isExpandedProperty != null && isExpandedProperty.CanWrite)
          {
            bool isExpanded = (bool)isExpandedProperty.GetValue( dataObject, null );
            isExpandedProperty.SetValue( dataObject, !isExpanded, null );
          }
          // When the option is set, the event is marked handled so the base DataGrid does not also
          // select the row.
          if( ExpandDetailsWithoutChangingRowSelection )
          {
            e.Handled = true;
          }
        }

        if( MouseHitHelper.HitTest( e, "PART_RowSelector" ) )
        {
          // The selector checkbox works only on items that have a public, writable IsSelected
          // property.
          PropertyInfo isSelectedProperty = dataObject.GetType().GetProperty("IsSelected", BindingFlags.Public | BindingFlags.Instance);
          if( isSelectedProperty != null && isSelectedProperty.CanWrite)
          {
            bool isSelected = (bool)isSelectedProperty.GetValue( dataObject, null );

            if( isSelected)
            {
              // SelectedItems is updated before the item's IsSelected flag, so both agree by the
              // time the business rules run.
              SelectedItems.Remove(dataObject);
            }
            else
            {
              SelectedItems.Add(dataObject);
            }

            isSelectedProperty.SetValue( dataObject, !isSelected, null );

            ModifySelectedItemsToBusinessLogicRules();
          }

          // A selector click is always marked handled, even when the item has no IsSelected
          // property, so the base grid never changes selection from it.
          e.Handled = true;
        }
      }
    }

    #endregion Mouse

    #region Resize logic maintainer

    private void OnDataGridSizeChanged( object sender, SizeChangedEventArgs e )
    {
      UpdateAvailableSize();
      UpdateResizePanelOffset();

      // On shrink, the final scrollbar state settles after this event. Layout is re-checked after
      // the 200 ms timer instead of now.
      if( e.PreviousSize.Width > e.NewSize.Width )
      {
        // When resizing the grid is getting smaller, the scrollbar may appear and resizes will not adjust ghost columns,
        // so wait some time until the scrollbar appears then adjust it.
        dataGridResizeTimer.Start();
        return;
      }

      // drag splitter could leave gap, adjust it
      UpdateHorizontalScrollbarVisibility();

      if (FillSpaceOnResize)
      {
        FillAvailableSpace();
      }

      UpdateRightmostSplitterOpacity();
    }

    private void OnDataGridResizeTimerTick( object sender, EventArgs e )
    {
      // One-shot: stopped on the first tick. Later shrinks restart it, and a ghost width sync
      // cancels it.
      dataGridResizeTimer.Stop();

      UpdateHorizontalScrollbarVisibility();
      if (FillSpaceOnResize)
      {
        FillAvailableSpace();
      }
      UpdateRightmostSplitterOpacity();
    }

    private void OnDelayInitializationTimerTick( object sender, EventArgs e )
    {
      delayInitializationTimer.Stop();
      // The handler is detached because a new timer is created on every later Loaded event.
      delayInitializationTimer.Tick -= OnDelayInitializationTimerTick;
      FillAvailableSpace();
    }

    private void OnDataGridLoaded( object sender, RoutedEventArgs e )
    {
      // A new timer is created on every load; the Unloaded handler detaches the previous one.
      InitializeDataGridResizeTimer();

      // Configure Event Subscriptions
      Unloaded += OnDataGridUnloaded;
      SizeChanged += OnDataGridSizeChanged;
      ColumnReordered += OnDataGridColumnReordered;

      if( DisableMouseWheelScrolling )
      {
        PreviewMouseWheel += OnPreviewMouseWheel;
      }

      // Extent width changes feed AvailableWidth, which follows the content width instead of the
      // control width.
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>( this );
      if( scrollViewer != null )
      {
        var extentWidthDependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ExtentWidthProperty, typeof( ScrollViewer ));
        extentWidthDependencyPropertyDescriptor.AddValueChanged( scrollViewer, OnScrollViewerExtentWidthChanged );
      }
      SubscribeScrollEvents();

      // Initialize runtime fields
      FillAvailableSpace();
      AddConstraintsOnColumnsWidth();
      resizePanel = FindResizePanel();
      SynchronizeGhostPanel();
      EnsureEmptyItemExistence();
      MakeEmptyRowInvisible();
      UpdateAvailableSize();

      // this is necessary on delayed datagrid initialization (when available width is initially taken as the width of the scrollviewer i.e. too small)
      // Initialization delay timer appears to be necessary until we find a more robust way to determine actual available width on screen.
      if( isInitialized )
      {
        delayInitializationTimer = new DispatcherTimer();
        delayInitializationTimer.Interval = TimeSpan.FromMilliseconds( 200 );
        delayInitializationTimer.Tick += OnDelayInitializationTimerTick;
        delayInitializationTimer.Start();
      }

      isInitialized = true;

      UpdateColumnsSortIcon();
    }

    private void InitializeDataGridResizeTimer()
    {
      dataGridResizeTimer = new DispatcherTimer();
      dataGridResizeTimer.Interval = TimeSpan.FromMilliseconds( 200 );
      dataGridResizeTimer.Tick += OnDataGridResizeTimerTick;
    }

    private void SubscribeScrollEvents()
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>( this );
      if( scrollViewer != null )
      {
        scrollViewer.ScrollChanged += OnScrollChanged;
        // Starts disabled; UpdateHorizontalScrollbarVisibility turns it on only when the columns
        // are wider than the available width.
        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

        var horizontalScrollBarVisibilityPropertyDescriptor =
          DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedHorizontalScrollBarVisibilityProperty, typeof( ScrollViewer ));
        var verticalScrollBarVisibilityPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof( ScrollViewer ));
        horizontalScrollBarVisibilityPropertyDescriptor.AddValueChanged( scrollViewer, OnScrollVisibilityChanged );
        verticalScrollBarVisibilityPropertyDescriptor.AddValueChanged( scrollViewer, OnScrollVisibilityChanged );
      }
    }

    private void UnsubscribeScrollEvents()
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(this);
      if( scrollViewer != null )
      {
        scrollViewer.ScrollChanged -= OnScrollChanged;

        var horizontalScrollBarVisibilityPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedHorizontalScrollBarVisibilityProperty, typeof( ScrollViewer ));
        var verticalScrollBarVisibilityPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof( ScrollViewer ));
        horizontalScrollBarVisibilityPropertyDescriptor.RemoveValueChanged( scrollViewer, OnScrollVisibilityChanged );
        verticalScrollBarVisibilityPropertyDescriptor.RemoveValueChanged( scrollViewer, OnScrollVisibilityChanged );
      }
    }

    private void OnScrollChanged( object sender, ScrollChangedEventArgs e )
    {
      // Scroll events with no horizontal movement leave the resize panel where it is.
      if( Math.Abs( e.HorizontalChange ) > ScrollDelta )
      {
        // The panel moves by the negative offset, so its splitters stay aligned with headers that
        // have scrolled left.
        AdjustResizePanelPosition( -e.HorizontalOffset );

        UpdateResizePanelClip();
      }

      // Marked handled so the scroll event does not bubble to enclosing scroll viewers.
      e.Handled = true;
    }

    private void OnScrollVisibilityChanged( object sender, EventArgs e )
    {
      UpdateAvailableSize();
      UpdateResizePanelOffset();
    }

    private void OnDataGridUnloaded( object sender, RoutedEventArgs e )
    {
      // Unused subscriptions are small memory leaks.
      // Control is always re-Loaded so drop the Unloaded subscription too.
      Unloaded -= OnDataGridUnloaded;
      SizeChanged -= OnDataGridSizeChanged;
      ColumnReordered -= OnDataGridColumnReordered;

      if( DisableMouseWheelScrolling )
      {
        PreviewMouseWheel -= OnPreviewMouseWheel;
      }

      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>( this );
      if( scrollViewer != null )
      {
        var extentWidthDependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ExtentWidthProperty, typeof( ScrollViewer ));
        extentWidthDependencyPropertyDescriptor.RemoveValueChanged( scrollViewer, OnScrollViewerExtentWidthChanged );
      }
      UnsubscribeScrollEvents();

      StopWatchingItemsSourceCollectionChanged();

      // A local copy is taken so the null check and the cleanup act on the same panel.
      Grid rp = resizePanel;
      if( rp != null )
      {
        CleanupGhostPanel( rp );
      }

      if (dataGridResizeTimer != null)
      {
        dataGridResizeTimer.Tick -= OnDataGridResizeTimerTick;
        dataGridResizeTimer.Stop();
      }
    }

    protected override void OnSorting(DataGridSortingEventArgs eventArgs)
    {
      DataGridColumn sourceColumn = eventArgs.Column;
      // ToggleSortDirection already writes the new direction onto the column; it is written again
      // after SortMethod changes, because that change re-runs UpdateColumnsSortIcon.
      ListSortDirection sortDirection = ToggleSortDirection( sourceColumn );

      var sortMethod = new ColumnSortMethod
      {
        SortMemberPath = sourceColumn.SortMemberPath,
        SortDirection = sortDirection == ListSortDirection.Ascending,
      };

      SortMethod = sortMethod;
      eventArgs.Column.SortDirection = sortDirection;

      // Recorded so OnItemsChanged can tell when the re-sorted items have all come back.
      numberOfPendingItemsToSort = Items.Count;
      selectionToScrollCache = SelectedItems != null ? SelectedItems.Cast<object>().ToList() : null;

      // When a sort command can run, sorting is left to it and the built-in sort is suppressed
      // through Handled.
      if( SortCommand != null && SortCommand.CanExecute(null))
      {
        SortCommand.Execute(null);
        eventArgs.Handled = true;
      }
      else if (Items.Count > 1)
      {
        base.OnSorting(eventArgs);
      }
    }

    /// <summary>
    /// Updates the <see cref="DataGridColumn.SortDirection"/> in response to a column header left-click.
    /// </summary>
    /// <param name="sourceColumn">The <see cref="DataGridColumn"/> that was clicked and should be sorted.</param>
    /// <returns>Returns the new sort direction the should be applied.</returns>
    private static ListSortDirection ToggleSortDirection(DataGridColumn sourceColumn)
    {
      var sortDirection = ListSortDirection.Ascending;
      // Only an ascending column flips to descending; an unsorted or descending column becomes
      // ascending.
      if (sourceColumn.SortDirection.HasValue && (sourceColumn.SortDirection.Value == ListSortDirection.Ascending))
      {
        sortDirection = ListSortDirection.Descending;
      }

      sourceColumn.SortDirection = sortDirection;
      return sortDirection;
    }

    private void OnDataGridColumnReordered(object sender, DataGridColumnEventArgs e)
    {
      SynchronizeGhostPanel();
    }

    private void OnScrollViewerExtentWidthChanged( object sender, EventArgs eventArgs )
    {
      UpdateAvailableWidth();
    }

    private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if( e.Handled )
      {
        return;
      }

      // The original event is consumed, and a new MouseWheel event with the same delta is raised
      // on the logical parent, so only the parent scrolls.
      e.Handled = true;

      // Scroll only its parent
      var newMouseEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
      {
        RoutedEvent = MouseWheelEvent,
        Source = sender,
      };

      (((Control)sender).Parent as UIElement)?.RaiseEvent(newMouseEvent);
    }

    /// <summary>
    /// Fills the available space using the datagrid desired size.
    /// </summary>
    protected virtual void FillAvailableSpace()
    {
      foreach( DataGridColumn column in OnlyVisibleColumns )
      {
        // Each visible column is reset to the desired width returned by GetColumnDesiredSize.
        DataGridLength desired = column.GetColumnDesiredSize();

        // The width assigned to column will be clip by the minWidth and maxWidth defined.
        column.Width = desired;
      }
    }

    /// <summary>
    /// Uses the DataGridExtensions.GetColumnDesiredSize to obtain the desired/default width set on the design.
    /// Then Add the constraint of the desired width as the MinWidth for the corresponding column so it won't be
    /// resized beyond what was assigned.
    /// </summary>
    protected virtual void AddConstraintsOnColumnsWidth()
    {
      if( resizePanel == null )
      {
        return;
      }

      foreach( DataGridColumn column in OnlyVisibleColumns )
      {
        // Headers for columns up to length 3 will not resize unless we store the desired size here
        DataGridLength desired = column.GetColumnDesiredSize();
        // The desired size is stored on the header so the header can be resized later even when
        // its content is short.
        GetColumnHeaderFromColumn( column ).SetColumnDesiredSize( desired );

        FrameworkElement titlePanel = GetElementFromColumnHeader( column, ColumnHeaderContentPart );
        if( titlePanel != null )
        {
          // The header content is measured without limits to find the width the title needs.
          titlePanel.Measure( lotsOfRoom );
          double requiredWidthForHeaders = titlePanel.DesiredSize.Width;
          if( requiredWidthForHeaders > 0 )
          {
            // With a pixel width, MinWidth is the smaller of that width and the header need. For
            // example, width 80 and header 120 give MinWidth 80. Otherwise MinWidth is the header
            // need.
            column.MinWidth = column.Width.IsAbsolute ? Math.Min( column.Width.DesiredValue, requiredWidthForHeaders ) : requiredWidthForHeaders;
          }
        }
      }
    }

    private FrameworkElement GetElementFromColumnHeader( DataGridColumn column, string partName )
    {
      DataGridColumnHeader columnHeaderForColumn = GetColumnHeaderFromColumn( column );
      return columnHeaderForColumn?.Template.FindName( partName, columnHeaderForColumn ) as FrameworkElement;
    }

    /// <summary>
    /// Gets the available datagrid width available taking into account the X scrollbar.
    /// </summary>
    /// <returns>The available width.</returns>
    private double GetAvailableWidth()
    {
      double width = ActualWidth;

      // If we have a scroller, need to make sure the right side doesn't go under it.
      if (HasVerticalScrollVisible(this))
      {
        // Subtracts the vertical scrollbar so splitters and clips do not extend under it.
        width -= GetVerticalScrollWidth();
      }

      // Clamped at zero because the scrollbar can be wider than the control while it is being laid
      // out.
      return Math.Max( width, 0 );
    }

    /// <summary>
    /// Obtenir la largeur en pixel de la barre de droite de défilement.
    /// </summary>
    /// <returns>La largeur actuelle en pixels.</returns>
    private double GetVerticalScrollWidth()
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>( this );
      double scrollerWidth = 0;

      var scrollBar = scrollViewer?.Template.FindName(VerticalScrollBarPartName, scrollViewer) as ScrollBar;
      if( scrollBar != null )
      {
        scrollerWidth = scrollBar.ActualWidth;
      }

      return scrollerWidth;
    }

    /// <summary>
    /// Obtenir la longueur en pixel de la barre du bas de défilement.
    /// </summary>
    /// <returns>La longueur actuelle en pixels.</returns>
    private double GetHorizontalScrollHeight()
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(this);
      double scrollerHeight = 0;
      var scrollBar = scrollViewer?.Template.FindName(HorizontalScrollBarPartName, scrollViewer) as ScrollBar;
      if( scrollBar != null )
      {
        scrollerHeight = scrollBar.ActualHeight;
      }

      return scrollerHeight;
    }

    /// <summary>
    /// Gets whether the DataGrid has a vertical scroll bar visible.
    /// </summary>
    /// <returns>True if there's a visible vertical scroll bar, otherwise false.</returns>
    private static bool HasVerticalScrollVisible( DataGrid dg )
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(dg);
      if ( scrollViewer == null )
      {
        return false;
      }

      return scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
    }

    /// <summary>
    /// Gets whether the DataGrid has a horizontal scroll bar visible.
    /// </summary>
    /// <returns>True if there's a visible horizontal scroll bar, otherwise false.</returns>
    private static bool HasHorizontalScrollVisible( DataGrid dg )
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(dg);
      if ( scrollViewer == null )
      {
        return false;
      }

      return scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible;
    }

    /// <summary>
    /// Gets the related header from the column.
    /// </summary>
    /// <param name="column">The column.</param>
    /// <returns>The column header.</returns>
    private DataGridColumnHeader GetColumnHeaderFromColumn( DataGridColumn column )
    {
      return VisualTreeUtilities.FindVisualChildren<DataGridColumnHeader>(this, true).FirstOrDefault(columnHeader => columnHeader.Column == column);
    }

    /// <summary>
    /// Provides the Collection of Columns not set to Hidden.
    /// </summary>
    protected DataGridColumn[] OnlyVisibleColumns => Columns.Where(x => x.DisplayIndex >= 0 && x.Visibility == Visibility.Visible).ToArray();


    #endregion Resize logic maintainer

    #region External resize panel

    private void SynchronizeGhostPanel()
    {
      Grid resizeGrid = resizePanel;
      Style style = SplitterStyle;

      // Does nothing until the template part and a splitter style exist and the control is loaded;
      // the Loaded handler calls it again.
      if( resizeGrid == null || style == null || !IsLoaded )
      {
        return;
      }

      // Everything is torn down first, so rebuilding after a reorder or a style change never
      // leaves duplicate splitters or listeners.
      CleanupGhostPanel( resizeGrid );

      // Sorted by DisplayIndex so ghost column i lines up with the i-th header on screen,
      // including after a column reorder.
      DataGridColumn[] columns = OnlyVisibleColumns.OrderBy( c => c.DisplayIndex ).ToArray();
      for( var i = 0; i < columns.Length; i++ )
      {
        DataGridColumn gridColumn = columns[i];
        var definition = new ColumnDefinition();

        resizeGrid.ColumnDefinitions.Add( definition );

        var splitter = new GridSplitter { Style = style };
        splitter.SetValue( Grid.ColumnProperty, i );

        splitter.DragDelta += OnExternalSplitterDragDelta;
        splitter.MouseDoubleClick += OnExternalSplitterDoubleClick;
        splitter.DragStarted += OnExternalSplitterDragStarted;

        resizeGrid.Children.Add( splitter );

        splitterToGridColumn[splitter] = gridColumn;

        columnToGhostColumn[gridColumn] = definition;

        // Somehow data grid requires some time to update ActualWidth property, so resize timer is required
        var actualWidthDependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
        // Ghost widths follow each column's ActualWidth. CleanupGhostPanel removes these
        // listeners.
        actualWidthDependencyPropertyDescriptor.AddValueChanged(gridColumn, OnColumnWidthChanged);
      }

      SynchronizeGhostColumnsWidth();
    }

    private void OnColumnWidthChanged(object sender, EventArgs e)
    {
      SynchronizeGhostColumnsWidth();
    }

    private void SynchronizeGhostColumnsWidth()
    {
      // The pending shrink re-check is cancelled because this method runs the same updates
      // immediately.
      dataGridResizeTimer?.Stop();

      foreach( DataGridColumn gridColumn in OnlyVisibleColumns )
      {
        // Columns that became visible after the last rebuild have no ghost column and are skipped
        // until the next synchronization.
        if( columnToGhostColumn.ContainsKey( gridColumn ) )
        {
          var ghostColumn = columnToGhostColumn[gridColumn];
          ghostColumn.Width = new GridLength( gridColumn.ActualWidth );
          // MinWidth is mirrored so the splitter cannot drag a ghost column below the width its
          // data column allows.
          ghostColumn.MinWidth = gridColumn.MinWidth;
        }
      }

      UpdateHorizontalScrollbarVisibility();

      UpdateRightmostSplitterOpacity();
    }

    private void CleanupGhostPanel( Grid resizeGrid )
    {
      foreach( GridSplitter splitter in resizeGrid.Children.OfType<GridSplitter>() )
      {
        splitter.DragDelta -= OnExternalSplitterDragDelta;
        splitter.MouseDoubleClick -= OnExternalSplitterDoubleClick;
        splitter.DragStarted -= OnExternalSplitterDragStarted;
      }

      // Only currently visible columns are detached. A column hidden since the last rebuild keeps
      // its ActualWidth listener.
      foreach( DataGridColumn gridColumn in OnlyVisibleColumns )
      {
        var actualWidthDependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));
        actualWidthDependencyPropertyDescriptor.RemoveValueChanged(gridColumn, OnColumnWidthChanged);
      }

      resizeGrid.Children.Clear();
      resizeGrid.ColumnDefinitions.Clear();

      splitterToGridColumn.Clear();
      columnToGhostColumn.Clear();
    }

    /// <summary>
    /// When one or multiple fills available space setting is on, fix the ActualWidth value that is relative
    /// to the available width, to the maximum width of the column available. so we get the expected result.
    /// </summary>
    private void OnExternalSplitterDragStarted( object sender, DragStartedEventArgs e )
    {
      foreach( DataGridColumn column in OnlyVisibleColumns )
      {
        if( column.Width.IsStar )
        {
          // Star widths are frozen to their current pixel width so the drag delta below is applied
          // in pixels.
          column.Width = new DataGridLength( column.ActualWidth );
        }
      }
    }

    /// <summary>
    /// Horizontal scroll bar won't be visible as long the sum of the width for all columns is not greater than the available width
    /// to show all the columns in the space available without having to scroll side to side.
    /// </summary>
    private void UpdateHorizontalScrollbarVisibility()
    {
      double availableWidth = GetAvailableWidth();

      // why this? because the columns always start with actualwidth 0, so we need to do this ourself
      double sumWidths = OnlyVisibleColumns.Sum( column => column.ActualWidth );

      // The scrollbar is needed only when the columns are strictly wider than the available width;
      // equal widths keep it disabled.
      bool isScrollbarRequired = availableWidth < sumWidths;

      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(this);

      if (scrollViewer != null)
      {
        scrollViewer.HorizontalScrollBarVisibility = isScrollbarRequired
          ? ScrollBarVisibility.Visible
          : ScrollBarVisibility.Disabled;
      }

      UpdateAvailableSize();
      UpdateResizePanelOffset();
    }

    private void OnExternalSplitterDoubleClick( object sender, MouseButtonEventArgs e )
    {
      GridSplitter splitter = (GridSplitter)sender;
      DataGridColumn column = splitterToGridColumn[splitter];
      // Auto resizes the column to its content; the header content is laid out again so its new
      // width shows at once.
      column.Width = DataGridLength.Auto;

      GetElementFromColumnHeader( column, ColumnHeaderContentPart )?.UpdateLayout();
    }

    private void OnExternalSplitterDragDelta( object sender, DragDeltaEventArgs e )
    {
      GridSplitter splitter = (GridSplitter)sender;

      DataGridColumn column = splitterToGridColumn[splitter];
      // The new width never goes below MinWidth. For example, actual 100, drag -60 and MinWidth 50
      // give 50.
      double desiredWidth = Math.Max( column.ActualWidth + e.HorizontalChange, column.MinWidth );

      column.Width = new DataGridLength( desiredWidth );

      UpdateAvailableSize();
      UpdateResizePanelOffset();
    }

    #endregion External resize panel

    #region Scrolling extension

    private void UpdateAvailableSize()
    {
      UpdateAvailableHeight();
      UpdateAvailableWidth();
      UpdateResizePanelClip();
    }

    private void UpdateAvailableWidth()
    {
      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(this);
      // The extent is used once it is above 0.01. A 100-pixel margin is added so the resize panel
      // reaches past the last column; for example, extent 800 gives 900.
      AvailableWidth = scrollViewer != null && scrollViewer.ExtentWidth > 0.01
        ? scrollViewer.ExtentWidth + 100
        : ActualWidth + 100;
    }

    private void UpdateAvailableHeight()
    {
      double availableHeight = ActualHeight;

      if (HasHorizontalScrollVisible(this))
      {
        availableHeight -= GetHorizontalScrollHeight();
      }

      // Clamped so a horizontal scrollbar taller than the control never gives a negative height.
      if (availableHeight < 0)
      {
        availableHeight = 0;
      }

      AvailableHeight = availableHeight;
    }

    private void UpdateResizePanelOffset()
    {
      double offset = 0;
      // Without a horizontal scrollbar the offset is reset to zero, even if the viewer still
      // reports an offset.
      if (HasHorizontalScrollVisible(this))
      {
        ScrollViewer sv = VisualTreeUtilities.FindVisualChild<ScrollViewer>(this);
        offset = -sv.HorizontalOffset;
      }

      AdjustResizePanelPosition(offset);
    }

    private void AdjustResizePanelPosition(double horizontalDelta)
    {
      if (resizePanel == null)
      {
        return;
      }

      foreach( FrameworkElement child in resizePanel.Children.OfType<FrameworkElement>() )
      {
        var transform = child.RenderTransform as TranslateTransform;
        // An existing TranslateTransform is reused, so repeated scroll events do not allocate a
        // new transform.
        if( transform == null )
        {
          child.RenderTransform = new TranslateTransform( horizontalDelta, 0 );
        }
        else
        {
          transform.X = horizontalDelta;
        }
      }
    }

    /// <summary>
    /// The X scrollbar often has scrolling offsets etc which we can't easily cater for
    /// in the resize panel layout logic, so let's just clip things off to stop the
    /// bleeding-through appearance.
    /// </summary>
    private void UpdateResizePanelClip()
    {
      // The clip is the available area without the scrollbars, so splitters shifted by the offset
      // do not draw over them.
      var clip = new RectangleGeometry(new Rect(0, 0, GetAvailableWidth(), AvailableHeight));
      ResizePanelClip = clip;
    }

    /// <summary>
    /// Methods handles the visibility and hides the rightmost splitter depending on whether we
    /// have a horizontal scrollbar.
    /// </summary>
    private void UpdateRightmostSplitterOpacity()
    {
      if( resizePanel == null || resizePanel.Children.Count == 0 )
      {
        return;
      }

      ScrollViewer scrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>( this );

      var columnHeadersPresenter = scrollViewer?.Template.FindName( ColumnHeadersPresenterPartName, scrollViewer ) as DataGridColumnHeadersPresenter;

      double opacity = 1;
      if( columnHeadersPresenter != null )
      {
        // The last splitter is shown only when the columns are narrower than the header presenter.
        // When they fill or overflow it, the splitter sits at the edge and is hidden.
        opacity = OnlyVisibleColumns.Sum(column => column.ActualWidth)
          < columnHeadersPresenter.ActualWidth
          ? 1.0
          : 0.0;
      }

      // Take the rightmost splitter
      GridSplitter edge = resizePanel.Children
                                     .OfType<GridSplitter>()
                                     .Aggregate( ( s1, s2 ) => (int)s1.GetValue( Grid.ColumnProperty ) > (int)s2.GetValue( Grid.ColumnProperty ) ? s1 : s2 );
      if( edge != null )
      {
        edge.Opacity = opacity;
      }
    }

    #endregion Scrolling extension
  }
}
