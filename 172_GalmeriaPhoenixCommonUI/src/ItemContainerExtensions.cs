/*
 * Defines WPF attached properties for elements inside item containers. IsTemplatePartEnabled,
 * ItemsCount and ItemHorizontalAlignment are registered with Inherits, so a value set on a
 * container flows down to its descendants. IsItemEnabled is not inherited. Instead, its change
 * handler pushes a non-null value onto an enclosing ListBoxItem or ComboBoxItem found through
 * FindVisualParent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Galmeria.Phoenix.CommonUI
{
    public static class ItemContainerExtensions
    {
        public static readonly DependencyProperty IsTemplatePartEnabledProperty =
            DependencyProperty.RegisterAttached("IsTemplatePartEnabled", typeof(bool), typeof(ItemContainerExtensions),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.Inherits));

        public static void SetIsTemplatePartEnabled(DependencyObject element, bool value) =>
            element.SetValue(IsTemplatePartEnabledProperty, value);

        public static bool GetIsTemplatePartEnabled(DependencyObject element) =>
            (bool)element.GetValue(IsTemplatePartEnabledProperty);


        public static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.RegisterAttached("ItemsCount", typeof(int), typeof(ItemContainerExtensions),
                new FrameworkPropertyMetadata(0,
                    FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The value is typed as object, but the property is registered as int, so anything other
        /// than a boxed int is rejected by dependency property validation when SetValue runs.
        /// </summary>
        public static void SetItemsCount(DependencyObject element, object value) =>
            element.SetValue(ItemsCountProperty, value);

        public static int GetItemsCount(DependencyObject element) =>
            (int)element.GetValue(ItemsCountProperty);


        public static readonly DependencyProperty IsItemEnabledProperty =
            DependencyProperty.RegisterAttached("IsItemEnabled", typeof(bool?), typeof(ItemContainerExtensions),
                new FrameworkPropertyMetadata((bool?)null,
                    OnIsItemEnabledChanged));

        private static void OnIsItemEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This cast throws if the property is attached to an element that is not a
            // FrameworkElement.
            var element = (FrameworkElement)d;

            if (e.NewValue == null)
                return;



            var isEnabled = (bool)e.NewValue;
            // If a ListBoxItem is found, it takes the value and the ComboBoxItem lookup below is
            // skipped.
            var item = element.FindVisualParent<ListBoxItem>();
            if (item != null)
            {
                item.IsEnabled = isEnabled;
                return;
            }
            var comboBoxItem = element.FindVisualParent<ComboBoxItem>();
            if (comboBoxItem != null)
                comboBoxItem.IsEnabled = isEnabled;
        }

        public static void SetIsItemEnabled(DependencyObject element, bool? value) =>
            element.SetValue(IsItemEnabledProperty, value);

        public static bool? GetIsItemEnabled(DependencyObject element) =>
            (bool?)element.GetValue(IsItemEnabledProperty);




        public static readonly DependencyProperty ItemHorizontalAlignmentProperty =
            DependencyProperty.RegisterAttached("ItemHorizontalAlignment", typeof(HorizontalAlignment), typeof(ItemContainerExtensions),
                new FrameworkPropertyMetadata(HorizontalAlignment.Center,
                    FrameworkPropertyMetadataOptions.Inherits));

        public static void SetItemHorizontalAlignment(DependencyObject element, HorizontalAlignment value) =>
            element.SetValue(ItemHorizontalAlignmentProperty, value);

        public static HorizontalAlignment GetItemHorizontalAlignment(DependencyObject element) =>
            (HorizontalAlignment)element.GetValue(ItemHorizontalAlignmentProperty);

    }
}
