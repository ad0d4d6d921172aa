/*
 * Attached property that links any element to another FrameworkElement, null by default. The
 * getter is an extension method, so code can call element.GetOtherSideElement(), while the setter
 * must be called statically.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
	public static class OtherSideExtension
	{
        public static readonly DependencyProperty OtherSideElementProperty =
            DependencyProperty.RegisterAttached("OtherSideElement", typeof(FrameworkElement), typeof(OtherSideExtension), new PropertyMetadata(defaultValue: null));

        public static void SetOtherSideElement(DependencyObject element, FrameworkElement value) =>
            element.SetValue(OtherSideElementProperty, value);

        public static FrameworkElement GetOtherSideElement(this DependencyObject element) =>
            (FrameworkElement)element.GetValue(OtherSideElementProperty);
    }
}
