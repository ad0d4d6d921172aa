/*
 * Blocks left mouse presses on the TabItem that contains the attached element, but only while that
 * tab is already selected. It does this by marking the tunneling PreviewMouseLeftButtonDown as
 * handled. The parent tab is looked up once, on attach, and the same instance is later used to
 * unsubscribe.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Microsoft.Extensions.Logging;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// This behavior prevents click at tabitems already selected. This is intended to prevent re-initialization of Tooltips when theis have timer.
    /// </summary>
    public class PreventMouseClickOnAlreadySelectedTabItemBehavior : Behavior<UIElement>
    {
        private TabItem? parentTabItem;

        protected override void OnAttached()
        {
            base.OnAttached();

            parentTabItem = VisualTreeUtilities.FindVisualParent<TabItem>(AssociatedObject);

            // With no TabItem ancestor, an error is logged and no handler is added, so the
            // behavior does nothing.
            if (parentTabItem == null)
            {
                LogError("Cannot use this Behavior on element that is not a child of TabItem control.");
                return;
            }

            parentTabItem.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IsSelected is read at each press, so clicks on unselected tabs still pass through.
            if (parentTabItem != null && parentTabItem.IsSelected)
            {
                e.Handled = true;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (parentTabItem != null)
            {
                parentTabItem.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            }
        }

        private void LogError(string message)
        {
            this.Logger<PreventMouseClickOnAlreadySelectedTabItemBehavior>().Error(message);
        }       
    }
}
