/*
 * Selects the TabItem above the attached element when that element is clicked, so controls inside
 * a tab header, such as a check box, also switch the tab. Buttons are handled through Click and
 * any other element through MouseLeftButtonDown; detaching removes whichever handler the same type
 * check chose.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Selects the tab with the mouse click (even if there are other controls like a checkbox)
    /// </summary>
    public class SelectTabOnMouseClickBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Click is used for buttons because ButtonBase marks the left press as handled itself,
            // so a plain MouseLeftButtonDown handler would not run.
            if (AssociatedObject is ButtonBase button)
            {
                button.Click += OnButtonClick;
            }
            else
            {
                AssociatedObject.MouseLeftButtonDown += OnMouseDown;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject is ButtonBase button)
            {
                button.Click -= OnButtonClick;
            }
            else
            {
                AssociatedObject.MouseLeftButtonDown -= OnMouseDown;
            }
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            SelectTab();
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectTab();
        }

        private void SelectTab()
        {
            // If no TabItem is found above the element, the click changes nothing.
            TabItem? tabItem = VisualTreeUtilities.FindVisualParent<TabItem>(AssociatedObject);

            if (tabItem != null)
            {
                tabItem.IsSelected = true;
            }
        }
    }
}
