/*
 * Trigger action that moves keyboard focus to ElementToFocus by queueing Focus on that element's
 * dispatcher instead of calling it at once; nothing happens while ElementToFocus is null.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
	public class MoveFocusTriggerAction : TriggerAction<DependencyObject>
	{
		public static readonly DependencyProperty ElementToFocusProperty
			= DependencyProperty.Register("ElementToFocus", typeof(FrameworkElement), typeof(MoveFocusTriggerAction));

		public FrameworkElement ElementToFocus
		{
			get { return (FrameworkElement)GetValue(ElementToFocusProperty); }
			set { SetValue(ElementToFocusProperty, value); }
		}

		protected override void Invoke(object parameter)
		{
			// Copied to a local so the queued lambda focuses the element that was set when the
			// action was invoked.
			var localElementToFocus = ElementToFocus;

			localElementToFocus?.Dispatcher.BeginInvoke(new System.Action(() => localElementToFocus.Focus()));
		}
	}
}
