/*
 * Runs its trigger actions with the new WindowState whenever the PhoenixWindow enclosing the
 * associated element changes state. The window is found through the visual tree, so subscription
 * happens at attach if the element is already loaded, and otherwise on its Loaded event.
 * Subscribing removes any earlier handler first, so repeated Loaded events do not add duplicates.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class WindowStateChangedTrigger : TriggerBase<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject.IsLoaded)
            {
                SubscribeToWindowEvents();
            }
            else
            {
                AssociatedObject.Loaded += OnAssosiatedObjectLoaded;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnAssosiatedObjectLoaded;
            UnsubscribeFromWindowEvents();
        }

        private void OnAssosiatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            SubscribeToWindowEvents();
        }

        private void SubscribeToWindowEvents()
        {
            var window = VisualTreeUtilities.FindVisualParent<PhoenixWindow>(AssociatedObject);
            if (window != null)
            {
                window.StateChanged -= OnWindowStateChanged;
                window.StateChanged += OnWindowStateChanged;
            }
        }

        private void UnsubscribeFromWindowEvents()
        {
            var window = VisualTreeUtilities.FindVisualParent<PhoenixWindow>(AssociatedObject);
            if (window != null)
            {
                window.StateChanged -= OnWindowStateChanged;
            }
        }

        private void OnWindowStateChanged(object sender, EventArgs e)
        {
            if(sender is not PhoenixWindow window)
            {
                return;
            }

            // The new state is passed to each action as its parameter.
            InvokeActions(window.WindowState);
        }
    }
}
