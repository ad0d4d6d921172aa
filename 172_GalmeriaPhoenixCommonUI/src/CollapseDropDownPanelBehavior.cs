/*
 * Runs a command when the left mouse button goes down anywhere inside the attached element, unless
 * the element under the pointer carries the inherited IsExcluded flag. The Preview event tunnels
 * from the root downward, so the check runs before child controls see the click. The event is
 * never marked handled, so the click still reaches the children. OnAttached subscribes,
 * OnDetaching unsubscribes, and the command arrives through the CollapseCommand dependency
 * property.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public class CollapseDropDownPanelBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CollapseCommandProperty =
                        DependencyProperty.Register("CollapseCommand", typeof(IUICommand), typeof(CollapseDropDownPanelBehavior),
                        new FrameworkPropertyMetadata(null));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
        }

        public IUICommand CollapseCommand
        {
            get { return (IUICommand)GetValue(CollapseCommandProperty); }
            set { SetValue(CollapseCommandProperty, value); }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the innermost element hit, and IsExcluded inherits, so a click on
            // any descendant of an excluded element is ignored too.
            if (CanCollapse(e.OriginalSource))
            {
                CollapseCommand?.Execute(null);
            }
        }

        private bool CanCollapse(object source)
        {
            var isExcluded = false;
            if (source is DependencyObject dependentObject)
            {
                isExcluded = CollapseDropDownPanelExtensions.GetIsExcluded(dependentObject);
            }

            return CollapseCommand != null && !isExcluded;
        }
    }
}
