/*
 * Defines the IsExcluded attached flag that the collapse behavior reads. It defaults to false and
 * uses Inherits metadata, so setting it on one element makes it true throughout that element's
 * subtree unless a descendant sets it back.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public static class CollapseDropDownPanelExtensions
    {
        public static readonly DependencyProperty IsExcludedProperty =
                            DependencyProperty.RegisterAttached("IsExcluded", typeof(bool), typeof(CollapseDropDownPanelExtensions),
                            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsExcluded(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsExcludedProperty);
        }

        public static void SetIsExcluded(DependencyObject obj, bool value)
        {
            obj.SetValue(IsExcludedProperty, value);
        }
    }
}
