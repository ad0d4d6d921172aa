/*
 * Declares SeparatorHeightMultiplication, an attached double that any element can carry, with a
 * default of 1.0; the code here only stores and returns the value and computes nothing from it.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public static class SelectorExtensions
    {
        public static double GetSeparatorHeightMultiplication(DependencyObject obj)
        {
            return (double)obj.GetValue(SeparatorHeightMultiplicationProperty);
        }

        public static void SetSeparatorHeightMultiplication(DependencyObject obj, double value)
        {
            obj.SetValue(SeparatorHeightMultiplicationProperty, value);
        }

        /// <summary>
        /// It is registered with no inheritance and no change callback, so a value applies only to
        /// the element it is set on and takes effect only where a style or template reads it.
        /// </summary>
        public static readonly DependencyProperty SeparatorHeightMultiplicationProperty =
            DependencyProperty.RegisterAttached("SeparatorHeightMultiplication",
                                                typeof(double),
                                                typeof(SelectorExtensions),
                                                new PropertyMetadata(1.0));
    }
}
