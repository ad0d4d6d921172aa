/*
 * A ContentControl that only stores drop-down state for templates and bindings. IsExpanded
 * defaults to false and binds two-way by default, so toggles made in the UI flow back to the bound
 * source. ExpandProgress is a double that defaults to 0.0. No code here reacts to either value.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    public class DropDownPanel : ContentControl
    {
        public static readonly DependencyProperty IsExpandedProperty =
                               DependencyProperty.Register("IsExpanded", typeof(bool), typeof(DropDownPanel),
                               new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ExpandProgressProperty =
               DependencyProperty.Register("ExpandProgress", typeof(double), typeof(DropDownPanel), new PropertyMetadata(0.0));

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set
            {
                SetValue(IsExpandedProperty, value);
            }
        }

        public double ExpandProgress
        {
            get { return (double)GetValue(ExpandProgressProperty); }
            set { SetValue(ExpandProgressProperty, value); }
        }
    }
}
