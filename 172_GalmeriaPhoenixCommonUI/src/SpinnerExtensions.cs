/*
 * Declares SpinnerSize, an attached property that defaults to Small and inherits down the element
 * tree, so one setting on a container reaches every element beneath it.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public static class SpinnerExtensions
    {
        /// <summary>
        /// AffectsMeasure makes any change remeasure the element that holds the value, so a new
        /// size reaches layout with no further call.
        /// </summary>
        public static readonly DependencyProperty SpinnerSizeProperty = DependencyProperty.RegisterAttached(
            "SpinnerSize", typeof(SpinnerSize), typeof(SpinnerExtensions),
            new FrameworkPropertyMetadata(SpinnerSize.Small,
                                          FrameworkPropertyMetadataOptions.AffectsMeasure |
                                          FrameworkPropertyMetadataOptions.Inherits));

        public static void SetSpinnerSize(DependencyObject element, SpinnerSize value)
        {
            element.SetValue(SpinnerSizeProperty, value);
        }

        public static SpinnerSize GetSpinnerSize(DependencyObject element)
        {
            return (SpinnerSize)element.GetValue(SpinnerSizeProperty);
        }
    }
}
