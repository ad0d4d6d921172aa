using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A horrible behavior necessary because WPF refuses to scroll a viewer's parent when it can't scroll itself.
    /// Specifically, it throws out the mouse wheel events so that its parent scroll viewer doesn't have access to them
    /// once the child has been scrolled as far as it can.
    /// 
    /// This is based on the well-known solution to this problem at http://my.safaribooksonline.com/9780735640139/ch03lev1sec10
    /// and https://stackoverflow.com/q/11604399
    /// </summary>
    public class ScrollViewerBubbleMouseWheelBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }

        /// <summary>
        /// Handled on the tunneling preview so the event is intercepted before the viewer's own
        /// wheel handling.
        /// </summary>
        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Stop if we aren't tracking a scroll viewer, the normal scrolling makes sense (we aren't at the top or bottom), or we've already processed it
            if (sender is not ScrollViewer sv || !ShouldBubbleEvent(sv, e.Delta) || e.Handled)
            {
                return;
            }

            // Marking the original handled stops this viewer from consuming it; a copy raised as a
            // plain MouseWheel lets outer viewers scroll instead.
            e.Handled = true;

            // Generate a new mouse wheel event to pass up the tree
            MouseWheelEventArgs passAlong = new(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender,
            };

            // Parent is the logical parent; without one the copy is not raised and the wheel step
            // is dropped.
            if ((sender as Control)?.Parent is UIElement parent)
            {
                parent.RaiseEvent(passAlong);
            }
        }

        /// <summary>
        /// Positive delta is wheel up. Bubbling happens only at the top going up, or at or past the
        /// bottom going down; zero delta never bubbles.
        /// </summary>
        private bool ShouldBubbleEvent(ScrollViewer sv, int delta)
        {
            // We want to bubble to our host scroll viewer if we won't scroll because we're at the top or bottom
            if ((delta > 0 && sv.VerticalOffset == 0) || (delta < 0 && sv.VerticalOffset >= sv.ScrollableHeight))
            {
                return true;
            }

            return false;
        }
    }
}
