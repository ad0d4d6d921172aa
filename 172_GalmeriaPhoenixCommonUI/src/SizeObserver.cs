/*
 * Keeps a bool flag that tells whether an element's actual size has reached a threshold. Setting
 * Observe to true registers a weak SizeChanged handler and evaluates the flag at once; setting it
 * to false removes the handler and leaves the last computed flag in place. Each evaluation reads
 * ThresholdSize and writes GreaterOrEqualThreshold, so styles and triggers can react to the flag.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Observe size.
    /// </summary>
    public static class SizeObserver
    {
        /// <summary>
        /// Observe may only be set on a FrameworkElement, because the change callback casts its
        /// target and throws InvalidCastException for any other DependencyObject.
        /// </summary>
        public static readonly DependencyProperty ObserveProperty = DependencyProperty.RegisterAttached("Observe",
            typeof(bool), typeof(SizeObserver),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(OnObserveChanged)));

        public static bool GetObserve(DependencyObject obj)
        {
            return (bool)obj.GetValue(ObserveProperty);
        }

        public static void SetObserve(DependencyObject obj, bool value)
        {
            obj.SetValue(ObserveProperty, value);
        }

        /// <summary>
        /// The default is a 0 by 0 Size, which turns evaluation off. There is no change callback,
        /// so changing the threshold alone does not re-evaluate; the flag updates on the next size
        /// change or the next time Observe turns on.
        /// </summary>
        public static readonly DependencyProperty ThresholdSizeProperty =
            DependencyProperty.RegisterAttached("ThresholdSize", typeof(Size), typeof(SizeObserver));

        public static Size GetThresholdSize(DependencyObject obj)
        {
            return (Size)obj.GetValue(ThresholdSizeProperty);
        }

        public static void SetThresholdSize(DependencyObject obj, Size value)
        {
            obj.SetValue(ThresholdSizeProperty, value);
        }

        /// <summary>
        /// Output flag, default false. The evaluation writes it with SetCurrentValue, which changes
        /// the value while leaving any binding set on it in place.
        /// </summary>
        public static readonly DependencyProperty GreaterOrEqualThresholdProperty =
            DependencyProperty.RegisterAttached("GreaterOrEqualThreshold", typeof(bool), typeof(SizeObserver));

        public static bool GetGreaterOrEqualThreshold(DependencyObject obj)
        {
            return (bool)obj.GetValue(GreaterOrEqualThresholdProperty);
        }

        public static void SetGreaterOrEqualThreshold(DependencyObject obj, bool value)
        {
            obj.SetValue(GreaterOrEqualThresholdProperty, value);
        }

        private static void OnObserveChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)dependencyObject;

            if ((bool)e.NewValue)
            {
                WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(frameworkElement,
                                                                                    nameof(FrameworkElement.
                                                                                        SizeChanged),
                                                                                    OnFrameworkElementSizeChanged);

                // The flag is evaluated right away so it is correct before the first resize. For
                // an element not yet laid out, ActualWidth and ActualHeight are 0, so the flag
                // starts false for any nonzero threshold.
                UpdateGreaterOrEqualThresholdForFrameworkElement(frameworkElement);
            }
            else
            {
                WeakEventManager<FrameworkElement, SizeChangedEventArgs>.RemoveHandler(frameworkElement,
                                                                                       nameof(FrameworkElement.
                                                                                           SizeChanged),
                                                                                       OnFrameworkElementSizeChanged);
            }
        }

        private static void OnFrameworkElementSizeChanged(object? sender, SizeChangedEventArgs e)
        {
            // The sender is the element the weak handler was registered on, so the cast matches.
            UpdateGreaterOrEqualThresholdForFrameworkElement((FrameworkElement)sender!);
        }

        private static void UpdateGreaterOrEqualThresholdForFrameworkElement(FrameworkElement frameworkElement)
        {
            Size threshold = GetThresholdSize(frameworkElement);

            // A zero in either dimension skips the check and leaves the flag untouched, instead of
            // letting every size pass.
            if ((threshold.Width == 0) || (threshold.Height == 0))
                return;

            // Both dimensions must reach the threshold: with a 400 by 300 threshold, an element of
            // 500 by 300 gives true and one of 500 by 299 gives false.
            bool thresholdReached = (frameworkElement.ActualHeight >= threshold.Height)
                                    && (frameworkElement.ActualWidth >= threshold.Width);

            frameworkElement.SetCurrentValue(GreaterOrEqualThresholdProperty, thresholdReached);
        }
    }
}
