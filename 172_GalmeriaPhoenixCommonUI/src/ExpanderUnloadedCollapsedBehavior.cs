/*
 * Collapses an Expander each time it is unloaded, so it is collapsed when loaded again.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI;

public class ExpanderUnloadedCollapsedBehavior : Behavior<Expander>
{
    protected override void OnAttached()
    {
        // Added through WeakEventManager and removed again in OnDetaching.
        WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(AssociatedObject, nameof(FrameworkElement.Unloaded),
            OnUnloaded);
    }

    protected override void OnDetaching()
    {
        WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(AssociatedObject,
            nameof(FrameworkElement.Unloaded), OnUnloaded);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        AssociatedObject.IsExpanded = false;
    }
}
