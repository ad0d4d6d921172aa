/*
 * Declares Side, an attached string property with a null default that inherits down the element
 * tree, so setting it on a container gives every descendant the same value unless a descendant
 * sets its own.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public class SideDefinition : DependencyObject
    {
        public static readonly DependencyProperty SideProperty = DependencyProperty.RegisterAttached("Side",
            typeof(string), typeof(SideDefinition), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.Inherits));

        public static string GetSide(DependencyObject obj)
        {
            return (string)obj.GetValue(SideProperty);
        }

        public static void SetSide(DependencyObject obj, string value)
        {
            obj.SetValue(SideProperty, value);
        }
    }
}
