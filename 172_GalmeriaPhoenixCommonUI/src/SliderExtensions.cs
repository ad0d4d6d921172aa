/*
 * Declares attached properties for a slider's look: a value label, a thumb size, three thumb
 * brushes for the normal, mouse-over and dragging states, and a ThumbVisibility mode. The code
 * here only registers, stores and returns these values. None of them has a change callback,
 * inheritance or a layout flag, so they take effect only where a template or style reads them from
 * the element they were set on.
 */
using System.Windows;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    public static class SliderExtensions
    {
        /// <summary>
        /// The default is an empty string, not null, so GetValueLabel returns a string even when
        /// nothing was set.
        /// </summary>
        public static readonly DependencyProperty ValueLabelProperty =
            DependencyProperty.RegisterAttached("ValueLabel", typeof(string), typeof(SliderExtensions),
                new PropertyMetadata(""));

        public static void SetValueLabel(DependencyObject o, string value)
        {
            o.SetValue(ValueLabelProperty, value);
        }

        public static string GetValueLabel(DependencyObject o)
        {
            return (string)o.GetValue(ValueLabelProperty);
        }

        /// <summary>
        /// The default is 0.0, and there is no validation callback, so negative or very large sizes
        /// are stored exactly as given.
        /// </summary>
        public static readonly DependencyProperty ThumbSizeProperty =
            DependencyProperty.RegisterAttached("ThumbSize", typeof(double), typeof(SliderExtensions),
                new PropertyMetadata(0.0));

        public static void SetThumbSize(DependencyObject o, double value)
        {
            o.SetValue(ThumbSizeProperty, value);
        }

        public static double GetThumbSize(DependencyObject o)
        {
            return (double)o.GetValue(ThumbSizeProperty);
        }

        /// <summary>
        /// Typed as SolidColorBrush rather than Brush, so setting a gradient or other brush kind
        /// fails the property's type check; the default is null.
        /// </summary>
        public static readonly DependencyProperty ThumbForegroundProperty =
            DependencyProperty.RegisterAttached("ThumbForeground", typeof(SolidColorBrush), typeof(SliderExtensions),
                new PropertyMetadata(defaultValue: null));

        public static void SetThumbForeground(DependencyObject o, SolidColorBrush value)
        {
            o.SetValue(ThumbForegroundProperty, value);
        }

        /// <summary>
        /// The value is cast without a check, so an element where the brush was never set returns
        /// null and its reader must cope with that.
        /// </summary>
        public static SolidColorBrush GetThumbForeground(DependencyObject o)
        {
            return (SolidColorBrush)o.GetValue(ThumbForegroundProperty);
        }

        /// <summary>
        /// Like ThumbForeground, this is typed SolidColorBrush with a null default; the same holds
        /// for the dragging-state brush below.
        /// </summary>
        public static readonly DependencyProperty ThumbMouseOverForegroundProperty =
            DependencyProperty.RegisterAttached("ThumbMouseOverForeground", typeof(SolidColorBrush),
                typeof(SliderExtensions),
                new PropertyMetadata(defaultValue: null));

        public static void SetThumbMouseOverForeground(DependencyObject o, SolidColorBrush value)
        {
            o.SetValue(ThumbMouseOverForegroundProperty, value);
        }

        public static SolidColorBrush GetThumbMouseOverForeground(DependencyObject o)
        {
            return (SolidColorBrush)o.GetValue(ThumbMouseOverForegroundProperty);
        }

        public static readonly DependencyProperty ThumbDraggingForegroundProperty =
            DependencyProperty.RegisterAttached("ThumbDraggingForeground", typeof(SolidColorBrush),
                typeof(SliderExtensions),
                new PropertyMetadata(defaultValue: null));

        public static void SetThumbDraggingForeground(DependencyObject o, SolidColorBrush value)
        {
            o.SetValue(ThumbDraggingForegroundProperty, value);
        }

        public static SolidColorBrush GetThumbDraggingForeground(DependencyObject o)
        {
            return (SolidColorBrush)o.GetValue(ThumbDraggingForegroundProperty);
        }

        /// <summary>
        /// The default is ThumbVisibility.Always, so GetThumbVisibility returns Always for any
        /// element where the property was never set.
        /// </summary>
        public static readonly DependencyProperty ThumbVisibilityProperty =
            DependencyProperty.RegisterAttached("ThumbVisibility", typeof(ThumbVisibility),
                typeof(SliderExtensions),
                new PropertyMetadata(ThumbVisibility.Always));

        public static void SetThumbVisibility(DependencyObject o, ThumbVisibility value)
        {
            o.SetValue(ThumbVisibilityProperty, value);
        }

        public static ThumbVisibility GetThumbVisibility(DependencyObject o)
        {
            return (ThumbVisibility)o.GetValue(ThumbVisibilityProperty);
        }
    }
}
