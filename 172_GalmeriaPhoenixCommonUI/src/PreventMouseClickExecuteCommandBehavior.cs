/*
 * Marks every MouseDown and MouseUp on the attached element as handled, so that later handlers on
 * its route that skip handled events never run. All subscriptions go through WeakEventManager. The
 * mouse handlers are added on attach, dropped on Unloaded, and re-added on Loaded.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
// ReSharper disable HeapView.ObjectAllocation
// ReSharper disable HeapView.DelegateAllocation
// ReSharper disable RedundantNameQualifier
// ReSharper disable HeapView.BoxingAllocation
// ReSharper disable HeapView.ClosureAllocation

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Supresses mouse single click on an element AssociationObject.
    /// Intended to use on buttons and tabitems
    /// </summary>
    public class PreventMouseClickExecuteCommandBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Loaded and Unloaded are watched so the mouse handlers can follow the element as it
            // leaves and rejoins the visual tree.
            WeakEventManager<System.Windows.FrameworkElement, RoutedEventArgs>.AddHandler(AssociatedObject, "Loaded", OnLoaded);
            WeakEventManager<System.Windows.FrameworkElement, RoutedEventArgs>.AddHandler(AssociatedObject, "Unloaded", OnUnloaded);
            // Subscribing here as well covers an element that is already loaded when the behavior
            // attaches.
            SubscibeClickHandler();
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing first stops the handlers from being added twice when OnAttached has already
            // subscribed them.
            UnsubscribeClickHandler();
            SubscibeClickHandler();
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeClickHandler();
        }

        private void SubscibeClickHandler()
        {
            WeakEventManager<FrameworkElement, MouseButtonEventArgs>.AddHandler(AssociatedObject, "MouseDown", OnMouseDown);
            WeakEventManager<FrameworkElement, MouseButtonEventArgs>.AddHandler(AssociatedObject, "MouseUp", OnMouseUp);
        }

        private void UnsubscribeClickHandler()
        {
            WeakEventManager<FrameworkElement, MouseButtonEventArgs>.RemoveHandler(AssociatedObject, "MouseDown", OnMouseDown);
            WeakEventManager<FrameworkElement, MouseButtonEventArgs>.RemoveHandler(AssociatedObject, "MouseUp", OnMouseUp);
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

    }
}
