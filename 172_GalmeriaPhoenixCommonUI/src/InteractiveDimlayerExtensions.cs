using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// HasInteractiveDimlayer: set on a window whose dim layer takes input, so a dialog opened over it is shown modal
    /// to that window (read by PhoenixDialogBase); false unless a window sets it.
    /// </summary>
    public static class InteractiveDimlayerExtensions
    {
        public static readonly DependencyProperty HasInteractiveDimlayerProperty =
            DependencyProperty.RegisterAttached("HasInteractiveDimlayer", typeof(bool), typeof(InteractiveDimlayerExtensions), new PropertyMetadata(false));

        public static void SetHasInteractiveDimlayer(this DependencyObject element, bool value)
        {
            element.SetValue(HasInteractiveDimlayerProperty, value);
        }

        public static bool GetHasInteractiveDimlayer(this DependencyObject element)
        {
            return (bool)element.GetValue(HasInteractiveDimlayerProperty);
        }
    }
}
