/*
 * Keeps a ScrollViewer pinned to the bottom while its content grows, but only as long as the view
 * was at the bottom before the growth.
 */
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class ScrollToEndBehavior : Behavior<ScrollViewer>
    {
        /// <summary>
        /// Starts true, so content added right after attaching is followed down.
        /// </summary>
        private bool isAutoScroll = true;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.ScrollToEnd();
            AssociatedObject.ScrollChanged += OnAssociatedObjectScrollChanged1;
        }

        private void OnAssociatedObjectScrollChanged1(object sender, ScrollChangedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // An unchanged extent means the user or the viewport moved, so this records whether
            // the offset is at the bottom. Once the user scrolls up, growth is no longer followed
            // until they return to the bottom.
            if (e.ExtentHeightChange == 0)
            {
                isAutoScroll = AssociatedObject.VerticalOffset == AssociatedObject.ScrollableHeight;
            }

            if (isAutoScroll && e.ExtentHeightChange != 0)
            {
                // The ScrollViewer clamps offsets beyond ScrollableHeight, so passing ExtentHeight
                // lands exactly at the bottom.
                AssociatedObject.ScrollToVerticalOffset(AssociatedObject.ExtentHeight);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.ScrollChanged -= OnAssociatedObjectScrollChanged1;
        }
    }
}
