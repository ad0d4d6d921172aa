/*
 * Moves a single-selection list box's selection from the mouse press to the mouse release. Once
 * the element carrying the behavior is loaded, its ListBox ancestor is found and that list box's
 * PreviewMouseLeftButtonDown and MouseLeftButtonUp events are hooked; unloading or detaching
 * unhooks them. Both handlers hit-test the list box at the pointer and run the same IsApplicable
 * check. On press the event is marked handled so the item does not select itself, and on release
 * SelectedItem is set and the item is scrolled into view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class SelectOnMouseUpBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Opt-in flag that is read from the ListBox found by the hit test, not from the element
        /// carrying the behavior; a list box left at the default false is never affected.
        /// </summary>
        public static readonly DependencyProperty SelectOnMouseUpProperty =
        DependencyProperty.RegisterAttached("SelectOnMouseUp", typeof(bool),
                                            typeof(SelectOnMouseUpBehavior),
                                            new PropertyMetadata(false));

        /// <summary>
        /// ListBox whose events are hooked. It is kept so UnHook removes the handlers from this
        /// same instance even if the tree has changed since, and it is nulled afterwards.
        /// </summary>
        private ListBox? listBox;

        protected override void OnAttached()
        {
            base.OnAttached();

            // An element already loaded gets no further Loaded event, so hooking happens here at
            // once.
            if (AssociatedObject.IsLoaded)
            {
                Hook();
            }

            WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(AssociatedObject,
                                                                           nameof(FrameworkElement.Loaded),
                                                                           OnLoaded);
        }

        public static void SetSelectOnMouseUp(DependencyObject element, bool value)
        {
            element.SetValue(SelectOnMouseUpProperty, value);
        }

        public static bool GetSelectOnMouseUp(DependencyObject element)
        {
            return (bool)element.GetValue(SelectOnMouseUpProperty);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(AssociatedObject,
                                                                              nameof(FrameworkElement.Loaded),
                                                                              OnLoaded);
            UnHook();
        }

        private void OnLoaded(object? sender, RoutedEventArgs e)
        {
            Hook();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnHook();
        }

        private void Hook()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Unloaded += OnUnloaded;
            }

            // If the lookup finds nothing, listBox stays null: only Unloaded is hooked, and UnHook
            // skips the list box part.
            listBox = VisualTreeUtilities.FindVisualParent<ListBox>(AssociatedObject);

            if (listBox != null)
            {
                listBox.MouseLeftButtonUp += OnMouseLeftButtonUp;
                listBox.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            }
        }

        private void UnHook()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Unloaded -= OnUnloaded;
            }

            if (listBox != null)
            {
                listBox.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                listBox.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                listBox = null;
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // determine if we are in the scrollbar to prevent unexpected
            // selections due to drag scrolling.
            if (sender is not FrameworkElement senderElement)
            {
                return;
            }

            // The list box is hit-tested at the pointer position, taken relative to itself, to get
            // the topmost visual under the pointer; the ListBox and ListBoxItem are then looked up
            // from that visual, not from the sender.
            DependencyObject? visualHit = VisualTreeHelper
                .HitTest((Visual)sender, e.GetPosition(senderElement))?.VisualHit;

            ListBox? box = VisualTreeUtilities.FindVisualParent<ListBox>(visualHit);
            ListBoxItem? listBoxItem = VisualTreeUtilities.FindVisualParent<ListBoxItem>(visualHit);

            if (IsApplicable(visualHit, listBoxItem, box))
            {
                // Handling the tunneling press keeps the matching bubbling MouseLeftButtonDown
                // from reaching the ListBoxItem, so the item is not selected on press and
                // selection waits for the release handler.
                e.Handled = true;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not FrameworkElement senderElement)
            {
                return;
            }

            DependencyObject? visualHit = VisualTreeHelper
                .HitTest((Visual)sender, e.GetPosition(senderElement))?.VisualHit;

            // If nothing is hit under the pointer there is no item to select.
            if (visualHit == null)
                return;

            ListBox? box = VisualTreeUtilities.FindVisualParent<ListBox>(visualHit);
            ListBoxItem? listBoxItem = VisualTreeUtilities.FindVisualParent<ListBoxItem>(visualHit);

            if (IsApplicable(visualHit, listBoxItem, box))
            {
                // ItemFromContainer maps the container back to its data item; a null result leaves
                // the selection unchanged.
                object? item = box!.ItemContainerGenerator.ItemFromContainer(listBoxItem!);
                if (item != null)
                {
                    box.SelectedItem = item;
                    listBoxItem!.BringIntoView();
                }
            }
        }

        /// <summary>
        /// The rules are checked in this order: something was hit, the item is enabled and
        /// focusable, the list box is in Single mode with SelectOnMouseUp set, and no ButtonBase
        /// lies above the hit. A press on a button inside an item therefore keeps the button's own
        /// behavior.
        /// </summary>
        private bool IsApplicable(DependencyObject? visualHit, ListBoxItem? listBoxItem, ListBox? listBox)
        {
            // dependent on these WPF elements
            if (visualHit == null)
            {
                return false;
            }

            // ensure the clicked item can be selected
            if (listBoxItem == null || !listBoxItem.IsEnabled || !listBoxItem.Focusable)
            {
                return false;
            }

            // supports single selection only
            if (listBox == null || listBox.SelectionMode != SelectionMode.Single || !GetSelectOnMouseUp(listBox))
            {
                return false;
            }

            // ignore clicks on buttons
            if (VisualTreeUtilities.FindVisualParent<ButtonBase>(visualHit) != null)
            {
                return false;
            }

            return true;
        }
    }
}
