using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
// ReSharper disable RedundantNameQualifier
// ReSharper disable HeapView.ObjectAllocation
// ReSharper disable HeapView.BoxingAllocation


namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Supresses double click on element AssociationObject.
    /// Intended to use on buttons and tabitems
    /// </summary>
    public class PreventDoubleClickExecuteCommandBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // A weak handler keeps this behavior from holding the control alive through its event.
            WeakEventManager<System.Windows.Controls.Control, MouseButtonEventArgs>.AddHandler(AssociatedObject, "MouseDoubleClick", OnMouseDoubleClick);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            WeakEventManager<System.Windows.Controls.Control, MouseButtonEventArgs>.RemoveHandler(AssociatedObject, "MouseDoubleClick", OnMouseDoubleClick);
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double click handled stops it from bubbling further up the tree.
            e.Handled = true;
        }
    }
}
