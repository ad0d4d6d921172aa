using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Animates the items of an ItemsControl (e.g. a client's details) when it is shown, as when its details are
    /// expanded: the item containers fade in one after another, each a little later than the one before.
    /// </summary>
    public class ItemsAnimationBehavior : Behavior<ItemsControl>
    {
        private static readonly Duration FadeDuration = new Duration(TimeSpan.FromMilliseconds(200));
        private static readonly TimeSpan ItemDelay = TimeSpan.FromMilliseconds(30);

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                return;
            }

            var generator = AssociatedObject.ItemContainerGenerator;
            for (var index = 0; index < AssociatedObject.Items.Count; index++)
            {
                if (generator.ContainerFromIndex(index) is UIElement container)
                {
                    var fadeIn = new DoubleAnimation(0, 1, FadeDuration) { BeginTime = TimeSpan.FromTicks(ItemDelay.Ticks * index) };
                    container.BeginAnimation(UIElement.OpacityProperty, fadeIn);
                }
            }
        }
    }
}
