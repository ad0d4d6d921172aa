using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Behavior that adapts the layout of a fitting grid (sub)headers collections to evenly distribute the avaialble
    /// horizontal space.
    /// The collection must be an <see cref="ItemsControl"/> with <see cref="HeaderItem"/>s inside.
    /// </summary>
    public class FittingGridSizingBehavior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // Items is assumed to implement INotifyCollectionChanged; the cast throws if it does
            // not. Collection changes redistribute widths so new headers get a size at once.
            WeakEventManager<ItemsControl, RoutedEventArgs>.AddHandler(AssociatedObject, nameof(FrameworkElement.Loaded), OnLoaded);
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler((INotifyCollectionChanged)AssociatedObject.Items, nameof(INotifyCollectionChanged.CollectionChanged), OnItemsCollectionChanged);
            WeakEventManager<ItemsControl, EventArgs>.AddHandler(this.AssociatedObject, nameof(FrameworkElement.SizeChanged), this.OnDistributeSpaceRequired);
            
            // Loaded has already fired when the behavior is attached late, so the matrix events
            // must be hooked here or expand and collapse would never redistribute space.
            if (AssociatedObject.IsLoaded)
            {
                WatchIsExpandedChanged();
            }
        }

        protected override void OnDetaching()
        {
            StopWatchingIsExpandedChanged();
            WeakEventManager<ItemsControl, RoutedEventArgs>.RemoveHandler(AssociatedObject, nameof(FrameworkElement.Loaded), OnLoaded);
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.RemoveHandler((INotifyCollectionChanged)AssociatedObject.Items, nameof(INotifyCollectionChanged.CollectionChanged), OnItemsCollectionChanged);
            WeakEventManager<ItemsControl, EventArgs>.RemoveHandler(this.AssociatedObject, nameof(FrameworkElement.SizeChanged), this.OnDistributeSpaceRequired);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            WatchIsExpandedChanged();
            DistributeSpace();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DistributeSpace();
        }

        private void OnDistributeSpaceRequired(object sender, EventArgs e)
        {
            DistributeSpace();
        }

        /// <summary>
        /// Recomputes every header and cell width from the current ActualWidth. It does nothing
        /// before load or with no items, because ActualWidth is not yet meaningful then.
        /// </summary>
        private void DistributeSpace()
        {
            if (!AssociatedObject.IsLoaded || AssociatedObject.Items.Count == 0)
            {
                return;
            }

            // Calculate total available space, total amount of subheaders and the number of collapsed headers:
            var totalSubHeaders = 0;
            // Counts only the sub-headers of expanded headers; they take their share of width per
            // sub-header, not per header.
            var totalVisibleSubHeaders = 0;
            // Collapsed expandable headers and plain headers all share whatever width the visible
            // sub-headers leave over.
            var horizontalHeadersWithFixedWidth = 0;

            foreach (var header in AssociatedObject.Items.OfType<HeaderItem>())
            {
                if (header.IsExpandable && header.SubHeaders != null)
                {
                    totalSubHeaders += header.SubHeaders.Count;

                    if (header.IsExpanded)
                    {
                        totalVisibleSubHeaders += header.SubHeaders.Count;
                    }
                    else
                    {
                        horizontalHeadersWithFixedWidth++;
                    }
                }
                else
                {
                    horizontalHeadersWithFixedWidth++;
                }
            }

            var availableSpace = Coerce(AssociatedObject.ActualWidth);
            // The per-sub-header width is based on all sub-headers, expanded or not. For example,
            // 600 px across 3 headers with 2 sub-headers each gives 100 px per sub-header.
            var widthPerSubHeader = Coerce(totalSubHeaders == 0 ? default : availableSpace / totalSubHeaders);
            // In that example, with one header expanded, the other two get (600 - 2 * 100) / 2 =
            // 200 px each, so the full width is used. When every header is expanded, no header has
            // a fixed width, and width stays 0 instead of dividing by zero.
            var width = horizontalHeadersWithFixedWidth == 0 ? default : Coerce((availableSpace - totalVisibleSubHeaders * widthPerSubHeader) / horizontalHeadersWithFixedWidth);

            // Set width to cells:
            foreach (var header in AssociatedObject.Items.OfType<HeaderItem>())
            {
                // Header width for expanded header consisting of subitems:
                if (header.IsExpandable && header.IsExpanded && header.SubHeaders != null)
                {
                    // An expanded header is exactly as wide as its sub-headers together, so they
                    // line up with the sub-cells below it.
                    var sizes = widthPerSubHeader * header.SubHeaders.Count;
                    header.Width = sizes;
                }
                else // All other header cells have a constant width:
                {
                    header.Width = width;
                }

                // Match column item widths to header width:
                foreach (CellItem row in header.Items)
                {
                    // Each header's items are cast to CellItem; any other item type throws here.
                    row.Width = header.Width;
                }
            }
        }

        /// <summary>
        /// Maps NaN, infinity and negative values to 0. This guards against division by zero and
        /// against a negative remainder, which WPF would reject as a Width.
        /// </summary>
        private static double Coerce(double input)
        {
            if (double.IsNaN(input) || double.IsInfinity(input) || input < 0)
            {
                return default;
            }

            return input;
        }

        private void WatchIsExpandedChanged()
        {
            // The matrix is found by walking up the visual tree, so this only works once the
            // control is in the tree, which is why it runs on load.
            var matrix = VisualTreeUtilities.FindVisualParent<HeaderedMatrix>(AssociatedObject);

            if (matrix != null)
            {
                WeakEventManager<HeaderedMatrix, EventArgs>.AddHandler(matrix, nameof(matrix.HeaderExpandedStateChanged), OnDistributeSpaceRequired);
                WeakEventManager<HeaderedMatrix, RoutedEventArgs>.AddHandler(matrix, nameof(FrameworkElement.Unloaded), OnMatrixUnloaded);
            }
        }

        private void StopWatchingIsExpandedChanged()
        {
            var matrix = VisualTreeUtilities.FindVisualParent<HeaderedMatrix>(AssociatedObject);

            if (matrix != null)
            {
                WeakEventManager<HeaderedMatrix, EventArgs>.RemoveHandler(matrix, nameof(matrix.HeaderExpandedStateChanged), OnDistributeSpaceRequired);
                WeakEventManager<HeaderedMatrix, RoutedEventArgs>.RemoveHandler(matrix, nameof(FrameworkElement.Unloaded), OnMatrixUnloaded);
            }
        }

        /// <summary>
        /// Unhooks from the matrix when it unloads, so it no longer holds this behavior. A later
        /// Loaded hooks it again through OnLoaded.
        /// </summary>
        private void OnMatrixUnloaded(object sender, RoutedEventArgs e)
        {
            if (sender is HeaderedMatrix matrix)
            {
                WeakEventManager<HeaderedMatrix, EventArgs>.RemoveHandler(matrix, nameof(matrix.HeaderExpandedStateChanged), OnDistributeSpaceRequired);
                WeakEventManager<HeaderedMatrix, RoutedEventArgs>.RemoveHandler(matrix, nameof(FrameworkElement.Unloaded), OnMatrixUnloaded);
            }
        }
    }

    /// <summary>
    /// Behavior that extends any toggle button to also support expansion of all subitems within a <see cref="HeaderedMatrix"/>.
    /// </summary>
    public class FittingGridExpandAllBehavior : Behavior<ToggleButton>
    {
        /// <summary>
        /// An action that will be carried by <see cref="FittingGridExpandAllBehavior"/> in <see cref="OnChecked(object, RoutedEventArgs)"/>
        /// and <see cref="OnUnchecked(object, RoutedEventArgs)"/> event when the toggle button is checked or unchecked.
        /// </summary>
        protected enum ExpandAction
        {
            /// <summary> Expand all headers that can be expanded. </summary>
            ExpandAll,
            /// <summary> Collapse all expanded headers. </summary>
            CollapseAll
        }

        private const string ColumnHeadersPart = "PART_ColumnHeaders";
        /// <summary>
        /// Greater than zero while this behavior is itself changing headers or the toggle. It stops
        /// the Checked, Unchecked and expanded-state handlers from re-entering Execute or
        /// UpdateToggle.
        /// </summary>
        private int updateOngoingCount;

        protected override void OnAttached()
        {
            base.OnAttached();
            WeakEventManager<ToggleButton, RoutedEventArgs>.AddHandler(AssociatedObject, nameof(ToggleButton.Checked), OnChecked);
            WeakEventManager<ToggleButton, RoutedEventArgs>.AddHandler(AssociatedObject, nameof(ToggleButton.Unchecked), OnUnchecked);

            var matrix = VisualTreeUtilities.FindVisualParent<HeaderedMatrix>(AssociatedObject);
            if (matrix != null)
            {
                // Unlike the other subscriptions these are strong handlers. They are released only
                // in OnMatrixUnloaded.
                matrix.HeaderExpandedStateChanged += OnHeaderIsExpandedChanged;
                matrix.Unloaded += OnMatrixUnloaded;

                if (matrix.IsLoaded)
                {
                    UpdateToggle(matrix);
                }
                else
                {
                    // The column headers part does not exist until the template is applied, so the
                    // toggle state is deferred until the matrix loads.
                    matrix.Loaded += OnMatrixLoaded;
                }
            }
        }

        protected override void OnDetaching()
        {
            WeakEventManager<ToggleButton, RoutedEventArgs>.RemoveHandler(AssociatedObject, nameof(ToggleButton.Checked), OnChecked);
            WeakEventManager<ToggleButton, RoutedEventArgs>.RemoveHandler(AssociatedObject, nameof(ToggleButton.Unchecked), OnUnchecked);
        }

        /// <summary>
        /// Handle control unchecked event to execute the collapse of all headers using this behavior's <see cref="Execute(ExpandAction)"/> method.
        /// </summary>
        /// <param name="sender">The <see cref="ToggleButton"/> sender.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (updateOngoingCount == 0)
            {
                Execute(ExpandAction.CollapseAll);
            }
        }

        /// <summary>
        /// Handle control checked event to execute the expansion of all headers using this behavior's <see cref="Execute(ExpandAction)"/> method.
        /// </summary>
        /// <param name="sender">The <see cref="ToggleButton"/> sender.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnChecked(object sender, RoutedEventArgs e)
        {
            if (updateOngoingCount == 0)
            {
                Execute(ExpandAction.ExpandAll);
            }
        }

        /// <summary>
        /// Update subitems visibility based on an action to expand or collapse them all.
        /// </summary>
        /// <param name="expand">Specifies whether to expand or collapse all subitems.</param>
        protected virtual void Execute(ExpandAction expand)
        {
            var matrix = VisualTreeUtilities.FindVisualParent<HeaderedMatrix>(AssociatedObject);

            if (matrix != null)
            {
                if (matrix.Template.FindName(ColumnHeadersPart, matrix) is ItemsControl columnHeaders)
                {
                    // Setting IsExpanded on each header raises HeaderExpandedStateChanged, and
                    // UpdateToggle sets IsChecked. The counter keeps both from triggering another
                    // update.
                    updateOngoingCount++;
                    UpdateExpandCollapseState(expand, columnHeaders);
                    // Syncs the toggle afterwards, because headers that cannot be expanded may
                    // leave the result not fully expanded.
                    UpdateToggle(matrix);
                    updateOngoingCount--;
                }
            }
        }

        /// <summary>
        /// Update toggle button state based on the <paramref name="matrix"/> state. Updates button to be checked
        /// if everything is expanded and unchecked otherwise.
        /// </summary>
        /// <param name="matrix">Parent headered matrix.</param>
        protected virtual void UpdateToggle(HeaderedMatrix matrix)
        {
            if (matrix == null || matrix.Template == null)
            {
                return;
            }

            updateOngoingCount++;

            if (matrix.Template.FindName(ColumnHeadersPart, matrix) is ItemsControl columnHeaders)
            {
                // The toggle is checked only when no expandable header is collapsed. With no
                // expandable headers at all, it is checked.
                var anyNotAllExpanded = columnHeaders.Items.OfType<HeaderItem>().Any(c => c.IsExpandable && !c.IsExpanded);
                // This raises Checked or Unchecked; the counter raised above makes OnChecked and
                // OnUnchecked ignore it.
                AssociatedObject.IsChecked = !anyNotAllExpanded;
            }

            updateOngoingCount--;
        }

        private void OnMatrixLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is HeaderedMatrix matrix)
            {
                matrix.Loaded -= OnMatrixLoaded;
                matrix.HeaderExpandedStateChanged -= OnHeaderIsExpandedChanged;
                matrix.HeaderExpandedStateChanged += OnHeaderIsExpandedChanged;
                matrix.Unloaded -= OnMatrixUnloaded;
                matrix.Unloaded += OnMatrixUnloaded;
                UpdateToggle(matrix);
            }
        }

        private void OnMatrixUnloaded(object sender, RoutedEventArgs e)
        {
            if (sender is HeaderedMatrix matrix)
            {
                matrix.HeaderExpandedStateChanged -= OnHeaderIsExpandedChanged;
                matrix.Loaded -= OnMatrixLoaded;
                matrix.Loaded += OnMatrixLoaded;
                matrix.Unloaded -= OnMatrixUnloaded;
            }
        }

        private void OnHeaderIsExpandedChanged(object sender, EventArgs e)
        {
            if (updateOngoingCount == 0)
            {
                var matrix = VisualTreeUtilities.FindVisualParent<HeaderedMatrix>(AssociatedObject);

                if (matrix != null)
                {
                    UpdateToggle(matrix);
                }
            }
        }

        private static void UpdateExpandCollapseState(ExpandAction expand, ItemsControl host)
        {
            switch (expand)
            {
                case ExpandAction.ExpandAll:
                // Both actions share one loop. Headers that cannot be expanded still get
                // IsExpanded set.
                case ExpandAction.CollapseAll:
                    foreach (var header in host.Items.OfType<HeaderItem>())
                    {
                        header.IsExpanded = expand == ExpandAction.ExpandAll;
                    }

                    break;
                default:
                    throw new ArgumentException("Action is not implemented: " + expand);
            }
        }
    }
}
