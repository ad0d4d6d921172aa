using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Attached keyboard settings: <c>AllowTab</c> set on an element inside a tab control lets the Tab key reach it
    /// (the shell swallows Tab in tab controls otherwise).
    /// </summary>
    public static class KeyboardExtensions
    {
        public static readonly DependencyProperty AllowTabProperty =
            DependencyProperty.RegisterAttached("AllowTab", typeof(bool), typeof(KeyboardExtensions), new PropertyMetadata(false));

        public static bool GetAllowTab(DependencyObject element)
        {
            return (bool)element.GetValue(AllowTabProperty);
        }

        public static void SetAllowTab(DependencyObject element, bool value)
        {
            element.SetValue(AllowTabProperty, value);
        }
    }
}
