using System;
using System.Globalization;
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Behavior that will dispose the framework element owning this behavior when its window is closed.
	/// </summary>
	public class DisposeOnWindowCloseBehavior : Microsoft.Xaml.Behaviors.Behavior<FrameworkElement>
	{
		/// <summary>
		/// The associated object to dispose.
		/// </summary>
		private IDisposable toDispose;

		/// <summary>
		/// Called after the behavior is attached to an AssociatedObject.
		/// </summary>
		/// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
		protected override void OnAttached()
		{
			// Only IDisposable elements are accepted. The check runs when the behavior is
			// attached, not later when the window closes.
			toDispose = this.AssociatedObject as IDisposable;
			if (toDispose == null)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
					"The AssociatedObject {0} does not implement IDisposable interface", this.AssociatedObject.GetType().Name));
			}

			AssociatedObject.Loaded += this.OnAssociatedObjectLoaded;
		}

		/// <summary>
		/// Called when the associated object is loaded.
		/// Subscribes once to the Closed event of the containing window.
		/// </summary>
		/// <param name="sender">The parameter is not used.</param>
		/// <param name="e">The parameter is not used.</param>
		private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
		{
			// The window is looked up on Loaded, because before that the element may not be in a
			// window yet.
			Window window = Window.GetWindow(this.AssociatedObject);

			if (window == null)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
					"The FrameworkElement {0} is not contained within a Window. The DisposeOnWindowCloseBehavior cannot be used.",
					this.AssociatedObject.GetType().Name));
			}

			window.Closed += this.OnWindowClosed;
			// The handler is removed after the first load, so reloading the element does not
			// subscribe to Closed again.
			AssociatedObject.Loaded -= this.OnAssociatedObjectLoaded;
		}

		/// <summary>
		/// Called when it's time to dispose the object.
		/// </summary>
		/// <param name="sender">The parameter is not used.</param>
		/// <param name="args">The parameter is not used.</param>
		private void OnWindowClosed(object sender, EventArgs args)
		{
			// The element is disposed once, when its window closes, and the handler is then
			// detached from that window.
			toDispose.Dispose();

			Window window = (Window)sender;

			window.Closed -= OnWindowClosed;
		}
	}
}
