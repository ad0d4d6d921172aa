/*
 * Keeps a ListBox's selected item visible by asking the ListBox to scroll to it whenever the
 * selection changes, whether the change comes from the user or from code.
 */
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.CommonUI
{
    public class ScrollIntoViewBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += new SelectionChangedEventHandler(AssociatedObject_SelectionChanged);
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, SelectedItem is null and is passed on unchanged.
            AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= new SelectionChangedEventHandler(AssociatedObject_SelectionChanged);
        }
    }
}
