/*
 * Resets vertical scrolling to the top each time the attached element raises Loaded. It does this
 * for the ScrollViewer found below the element in the visual tree and for the one found above it.
 * The two lookups are independent: a missing viewer is logged as an error and the other one is
 * still reset. A viewer already at offset 0 is left untouched.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    [SuppressMessage("CodeQuality", "IDE0051:Remove unused private members", Justification = "Logging might be used in the future")]
    public class ScrollToContainerTopBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }
        
        /// <summary>
        /// Loaded can fire again when the element re-enters the visual tree, so the reset repeats
        /// each time.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            ScrollViewer innerScrollViewer = VisualTreeUtilities.FindVisualChild<ScrollViewer>(AssociatedObject);
            if (innerScrollViewer == null)
            {
                LogError("Behavior used for control that does not contain inner (child) scroll bar.");
            }

            if (innerScrollViewer != null && innerScrollViewer.VerticalOffset != 0)
            {
                innerScrollViewer.ScrollToTop();
                // Requests a fresh render after the offset change.
                innerScrollViewer.InvalidateVisual();
            }

            ScrollViewer outerScrollViewer = VisualTreeUtilities.FindVisualParent<ScrollViewer>(AssociatedObject);
            if (outerScrollViewer == null)
            {
                LogError("Behavior used for control that does not contain outer (parent) scroll bar.");
            }

            if (outerScrollViewer != null && outerScrollViewer.VerticalOffset != 0)
            {
                outerScrollViewer.ScrollToTop();
                outerScrollViewer.InvalidateVisual();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnLoaded;
        }

        /// <summary>
        /// Writes through the Logger extension of this instance at error level.
        /// </summary>
        private void LogError(string message)
        {
            this.Logger().Error(message);
        }
    }
}
