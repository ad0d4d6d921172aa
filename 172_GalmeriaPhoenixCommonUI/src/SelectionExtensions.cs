/*
 * Defines an IsSelected attached flag that any element can carry, false by default.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public static class SelectionExtensions
    {
        /// <summary>
        /// BindsTwoWayByDefault makes a binding on this property write back to its source without
        /// setting Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(SelectionExtensions), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static void SetIsSelected(DependencyObject element, bool value)
        {
            element.SetValue(IsSelectedProperty, value);
        }

        public static bool GetIsSelected(DependencyObject element)
        {
            return (bool)element.GetValue(IsSelectedProperty);
        }
    }
}
