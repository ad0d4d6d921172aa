/*
 * Makes a list box's selection follow the mouse with no click: when the pointer enters the element
 * carrying the behavior, the entry of the ListBoxItem around it is selected, and leaving the
 * element clears the selection. Loading wires the mouse and Unloaded handlers and caches the
 * ListBox found above the element. Unloading or detaching removes those handlers and drops the
 * cache, so the mouse handlers only act between a load and the next unload. In Extended mode a
 * hover selects a run of items from the first one up to the hovered one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Selects the items in a list box that are under the mouse regardless of the mouse button state.
    /// </summary>
    public class SelectItemsUnderMouseBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Cached ListBox ancestor, set on load and cleared on unload or detach; while it is null
        /// both mouse handlers do nothing.
        /// </summary>
        private ListBox? listBoxParent;

        protected override void OnAttached()
        {
            base.OnAttached();

            // An element that is already loaded at attach time gets no further Loaded event, so
            // the handlers are wired here directly; otherwise the Loaded handler does it.
            if (AssociatedObject.IsLoaded)
            {
                Subscribe();

                FindParent();
            }

            // Registered weakly, and removed on detach, so the behavior does not keep the element
            // alive; a later reload subscribes again through this handler.
            WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(AssociatedObject,
                                                                           nameof(FrameworkElement.Loaded),
                                                                           OnLoaed);
        }

        private void OnLoaed(object? sender, RoutedEventArgs e)
        {
            Subscribe();

            FindParent();
        }

        private void FindParent()
        {
            listBoxParent = VisualTreeUtilities.FindVisualParent<ListBox>(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(AssociatedObject,
                                                                              nameof(FrameworkElement.Loaded),
                                                                              OnLoaed);

            UnSubscribe();

            listBoxParent = null;
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            UnSubscribe();

            listBoxParent = null;
        }

        private void Subscribe()
        {
            AssociatedObject.MouseEnter += OnMouseEnter;
            AssociatedObject.MouseLeave += OnMouseLeave;

            // Unloaded is hooked together with the mouse events, so one unload removes all three,
            // and only the weak Loaded handler remains.
            AssociatedObject.Unloaded += OnUnLoaded;
        }

        private void UnSubscribe()
        {
            AssociatedObject.MouseEnter -= OnMouseEnter;
            AssociatedObject.MouseLeave -= OnMouseLeave;

            AssociatedObject.Unloaded -= OnUnLoaded;
        }

        /// <summary>
        /// Leaving clears the whole selection, whichever item was hovered: Extended mode empties
        /// SelectedItems, and any other mode resets SelectedItem.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (listBoxParent != null)
            {
                if (listBoxParent.SelectionMode == SelectionMode.Extended)
                {
                    listBoxParent.SelectedItems.Clear();
                }
                else
                {
                    listBoxParent.SelectedItem = null;
                }
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The hovered ListBoxItem is looked up from the element that raised MouseEnter; if
            // there is none, or no list box is cached, the selection is left as it is.
            ListBoxItem? listBoxItem = VisualTreeUtilities.FindVisualParent<ListBoxItem>(sender as FrameworkElement);

            if (listBoxItem == null)
                return;

            if (listBoxParent == null)
                return;

            if (listBoxParent.SelectionMode == SelectionMode.Extended)
            {
                // Extended mode selects a prefix: after clearing, every item whose index is at
                // most the hovered container's index is added. With five items and the pointer on
                // the third (index 2), items 0, 1 and 2 end up selected.
                listBoxParent.SelectedItems.Clear();

                int indexFromContainer = listBoxParent.ItemContainerGenerator.IndexFromContainer(listBoxItem);

                int items = listBoxParent.Items.Count;

                for (int i = 0; i < items; i++)
                {
                    object? item = listBoxParent.Items[i];

                    // ContainerFromItem returns null for items whose container has not been
                    // generated, such as items virtualized out of view, so those items are skipped
                    // even when their index is in range.
                    if (listBoxParent.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem &&
                        indexFromContainer >= i)
                    {
                        listBoxParent.SelectedItems.Add(item);
                    }
                }
            }
            else
            {
                // Sets the data item behind the container, which is the container itself when the
                // list box holds its items directly.
                listBoxParent.SelectedItem = listBoxParent.ItemContainerGenerator.ItemFromContainer(listBoxItem);
            }
        }
    }
}
