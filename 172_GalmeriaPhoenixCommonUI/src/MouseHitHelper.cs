using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Tells whether a mouse event hit a named element: the element under the mouse or one of its visual parents
    /// (up to the element that handles the event) carries the name.
    /// </summary>
    public static class MouseHitHelper
    {
        public static bool HitTest(MouseEventArgs e, string elementName)
        {
            var source = e.Source as DependencyObject;
            var current = e.OriginalSource as DependencyObject;
            while (current != null)
            {
                if (current is FrameworkElement element && element.Name == elementName)
                {
                    return true;
                }

                if (current == source)
                {
                    return false;
                }

                current = current is Visual || current is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(current)
                    : (current as FrameworkContentElement)?.Parent;
            }

            return false;
        }
    }
}
