/*
 * Attached property LoopEnabled makes a MediaElement loop: turning it on subscribes a MediaEnded
 * handler that resets the position to zero, and turning it off removes that handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phoenix.BrandBootstrapper
{
    public class RepeatAnimationBehavior : DependencyObject
    {
        /// <summary>
        /// The default value false means the change callback runs only once the property is set to
        /// true on an element.
        /// </summary>
        public static readonly DependencyProperty LoopEnabledProperty = DependencyProperty.RegisterAttached("LoopEnabled", typeof(bool), typeof(RepeatAnimationBehavior), new PropertyMetadata(false, LoopEnabledChanged));

        private static void LoopEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            bool loopEnabled;
            MediaElement mediaElement;

            // Values that are not bool, and targets that are not a MediaElement, are ignored, so
            // setting the property anywhere else has no effect.
            if (dependencyPropertyChangedEventArgs.NewValue is bool && dependencyObject is MediaElement)
            {
                loopEnabled = (bool)dependencyPropertyChangedEventArgs.NewValue;
                mediaElement = dependencyObject as MediaElement;
            }
            else
            {
                return;
            }

            if (loopEnabled)
            {
                // WPF calls this callback only when the value actually changes, so one element is
                // not subscribed twice by repeated true values.
                mediaElement.MediaEnded += Element_MediaEnded;
            }
            else
            {
                mediaElement.MediaEnded -= Element_MediaEnded;
            }
        }

        private static void Element_MediaEnded(object sender, RoutedEventArgs e)
        {
            var mediaElement = sender as MediaElement;

            if (mediaElement == null)
            {
                return;
            }

            // Only the position is reset here; the handler makes no Play call.
            mediaElement.Position = System.TimeSpan.FromSeconds(0);
            return;
        }

        public static void SetLoopEnabled(DependencyObject element, bool value)
        {
            element.SetValue(LoopEnabledProperty, value);
        }

        public static bool GetLoopEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(LoopEnabledProperty);
        }
    }
}
