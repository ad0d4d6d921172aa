/*
 * Watches the width of the element it is attached to and tells a command whether that element may
 * collapse. The command runs with true when the element is narrower than the threshold and with
 * false when it is wider. The item used is the one in Thresholds whose command answers
 * CanExecute(false). With no such item nothing happens, and with more than one SingleOrDefault
 * throws. Loading and an unchanged width trigger a full recheck, while a real size change fires
 * only when the width crosses the threshold.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class WidthThresholdBehaviour : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Used for near-equality checks: skipping a zero width on load and detecting an unchanged
        /// width on resize.
        /// </summary>
        private DoubleComparer doubleComparer = new DoubleComparer(3);

        public UICollection<WidthThresholdItem> Thresholds { get; } = new UICollection<WidthThresholdItem>();

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.SizeChanged += this.OnAssociatedObjectSizeChanged;
            this.AssociatedObject.Loaded += this.OnAssociatedObjectLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.SizeChanged -= this.OnAssociatedObjectSizeChanged;
            this.AssociatedObject.Loaded -= this.OnAssociatedObjectLoaded;
        }

        internal void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;
            // A load that reports zero width is skipped.
            if (frameworkElement != null && !this.doubleComparer.Equals(frameworkElement.ActualWidth, 0d))
            {
                this.Recalculate(sender);
            }
        }

        private void OnAssociatedObjectSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.OnSizeChanged(sender, e.NewSize.Width, e.PreviousSize.Width);
        }

        internal void OnSizeChanged(object sender, double newWidth, double previousWidth)
        {
            WidthThresholdItem widthThresholdBehaviorItem =
                this.Thresholds.SingleOrDefault(t => t.Command?.CanExecute(false) ?? false);
            if (widthThresholdBehaviorItem == null)
            {
                return;
            }

            // An unchanged width triggers a full recheck against the element's ActualWidth.
            if (this.doubleComparer.Equals(newWidth, previousWidth))
            {
                this.Recalculate(sender);
            }

            // Only crossings fire. With a threshold of 200, a change from 180 to 250 executes
            // false and a change from 250 to 180 executes true. A change from 250 to 300, or from
            // 250 down to exactly 200, executes nothing.
            if (newWidth > widthThresholdBehaviorItem.Threshold && previousWidth <= widthThresholdBehaviorItem.Threshold)
            {
                // širenje
                RaiseCannotCollapse(widthThresholdBehaviorItem);
            }
            else if (newWidth < widthThresholdBehaviorItem.Threshold && previousWidth >= widthThresholdBehaviorItem.Threshold)
            {
                // sužavanje
                RaiseCanCollapse(widthThresholdBehaviorItem);
            }
        }

        private void Recalculate(object sender)
        {
            WidthThresholdItem widthThresholdBehaviorItem =
                this.Thresholds.SingleOrDefault(t => t.Command?.CanExecute(false) ?? false);
            if (widthThresholdBehaviorItem != null)
            {
                if (sender is FrameworkElement frameworkElement)
                {
                    // In this check a width exactly at the threshold counts as collapsible.
                    if (frameworkElement.ActualWidth > widthThresholdBehaviorItem.Threshold)
                    {
                        RaiseCannotCollapse(widthThresholdBehaviorItem);
                    }
                    else
                    {
                        RaiseCanCollapse(widthThresholdBehaviorItem);
                    }
                }
            }
        }

        private static void RaiseCanCollapse(ICommandSource widthThresholdBehaviorItem)
        {
            widthThresholdBehaviorItem.Command.Execute(true);
        }

        private static void RaiseCannotCollapse(ICommandSource widthThresholdBehaviorItem)
        {
            widthThresholdBehaviorItem.Command.Execute(false);
        }
    }
}
