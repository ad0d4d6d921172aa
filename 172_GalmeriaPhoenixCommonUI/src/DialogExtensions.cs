using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Helper class containing useful functions related to showing dialogs.
    /// </summary>
    public static class DialogExtensions
    {
		/// <summary>
		/// Value null means the window has no pending result yet. Only windows holding a result are
		/// closed by CloseAllTrackedChildModalWindows.
		/// </summary>
		private static readonly ConcurrentDictionary<Window, bool?> TrackedChildModalWindows =
			new ConcurrentDictionary<Window, bool?>();

		/// <summary>
		/// Using a DependencyProperty as the backing store for ForceReverseButtonsOrder.  This enables animation, styling, binding, etc...
		/// </summary>
		public static readonly DependencyProperty ForceReverseButtonsOrderProperty =
				DependencyProperty.RegisterAttached("ForceReverseButtonsOrder", typeof(bool), typeof(DialogExtensions), new PropertyMetadata(false));

		public static void SetForceReverseButtonsOrder(DependencyObject element, bool value)
		{
			element.SetValue(ForceReverseButtonsOrderProperty, value);
		}

		public static bool GetForceReverseButtonsOrder(this DependencyObject element)
		{
			return (bool)element.GetValue(ForceReverseButtonsOrderProperty);
		}

		public static readonly DependencyProperty TrackChildModalWindowsProperty =
			DependencyProperty.RegisterAttached("TrackChildModalWindows", typeof(bool), typeof(DialogExtensions), new PropertyMetadata(false, OnTrackChildModalWindowsPropertyChanged));

		public static void SetTrackChildModalWindows(this DependencyObject element, bool value) {
			element.SetValue(TrackChildModalWindowsProperty, value);
		}

		public static bool GetTrackChildModalWindows(DependencyObject element) {
			return (bool)element.GetValue(TrackChildModalWindowsProperty);
		}

		private static void OnTrackChildModalWindowsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			// This property may only be attached to PhoenixWindow instances, or the cast throws.
			PhoenixWindow window = (PhoenixWindow)d;

			if (GetTrackChildModalWindows(window)) {
				StartTrackChildModalWindow(window);
			}
			else {
				StopTrackChildModalWindow(window);
			}
		}

		private static void StartTrackChildModalWindow(Window window) {
			// Tracking the same window twice is refused, so the Closed handler is never added
			// twice.
			if (TrackedChildModalWindows.ContainsKey(window)) {
				throw new ArgumentException("The specified window is already tracked.", nameof(window));
			}

			TrackedChildModalWindows.TryAdd(window, null);

			window.Closed += TrackChildModalWindowClosed;
		}

		private static void StopTrackChildModalWindow(Window window) {
			window.Closed -= TrackChildModalWindowClosed;

			// A window without a pending result has nothing left to close, so its entry is dropped.
			if (TrackedChildModalWindows.TryGetValue(window, out bool? pending) && !pending.HasValue) {
				TrackedChildModalWindows.TryRemove(window, out _);
			}

			// Stopping tracking of any window triggers a sweep of all tracked windows on the same
			// dispatcher.
			CloseAllTrackedChildModalWindows(window.Dispatcher);
		}

		private static void TrackChildModalWindowClosed(object sender, EventArgs e) {
			Window closing = (Window)sender;

			// A closed window stops its own tracking, which also lets any waiting parents close.
			StopTrackChildModalWindow(closing);

			if (closing.OwnedWindows.Count > 0) {
				LoggingExtensions.Logger(typeof(DialogExtensions)).Warn(
					"There are windows that are advertised as child windows, but Owner has been closed.");
			}

			TrackedChildModalWindows.TryRemove(closing, out bool? _);
		}

		private static void CloseAllTrackedChildModalWindows(Dispatcher dispatcher) {
			// Only windows on this dispatcher that have no open modal child and already hold a
			// result are picked. A parent is held open until its dialogs are gone.
			var tracked = TrackedChildModalWindows
				.Where(e =>  e.Key.Dispatcher == dispatcher
				             && e.Key.OwnedWindows.Cast<Window>().Count(IsShownAsDialog) == 0
				             && e.Value.HasValue)
				.ToArray();

			foreach (var pair in tracked) {
				if (pair.Key.OwnedWindows.Count > 0) {
					LoggingExtensions.Logger(typeof(DialogExtensions)).Warn(
						"There are windows that are advertised as non dialogs.");
				}

				// Setting DialogResult on a modal window closes it. The window is removed first so
				// it is only closed once.
				if (TrackedChildModalWindows.TryRemove(pair.Key, out _)) {
					LoggingExtensions.Logger(typeof(DialogExtensions)).Info($"CloseAllTrackedChildModalWindows: Setting DialogResult on Window HashCode='{pair.Key.GetHashCode()}'");
					pair.Key.DialogResult = pair.Value;
				}
				else {
					LoggingExtensions.Logger(typeof(DialogExtensions)).Warn("TrackingModalWindows: It was not possible to remove window from tracked list.");
				}
			}

			if (tracked.Length != 0) {
				// Closing windows may free their owners, so the sweep repeats until a pass finds
				// none.
				CloseAllTrackedChildModalWindows(dispatcher);
			}
		}

		/// <summary>
		/// Using a DependencyProperty as the backing store for DialogResult.  This enables animation, styling, binding, etc...
		/// <para>
		/// Currently, this property is implemented to allow defining success buttons using xaml syntax for dialogs. in such a case during OnClick event of such button the
		/// DialogResult = true property is set on the window containing the button without any coding. Note that certain dialogs can require additional logic to operate
		/// properly, in such case the argument will have to be provided via CommandParameter property.
		/// </para>
		/// <para>
		/// Note that styling for the button is required for the button to invoke dialog close functionality passing in the parameter OR use of IButtonControl interface.
		/// In absence of any the behavior will default to setting a DialogResult = false. Pay note that if you specifically need such, you will need to discard the
		/// setting which causes this action.
		/// </para>
		/// </summary>
		public static readonly DependencyProperty DialogResultProperty =
				DependencyProperty.RegisterAttached(
						"DialogResult", typeof(bool?),
						typeof(DialogExtensions),
						new FrameworkPropertyMetadata(null,
								OnDialogResultChanged));

		private static void OnDialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			FrameworkElement el = (FrameworkElement)d;
			var parentItemsControl = VisualTreeUtilities.FindVisualParent<ItemsControl>(el);
			if (parentItemsControl != null) {
				// Views hosted in these regions are not windows. They are deactivated instead of
				// closed.
				if (parentItemsControl.Name == "BigModalWindowRegion" || parentItemsControl.Name == "OverlayModalDialogRegion") {
					if (el is PhoenixViewBase view) {
						view.IsActive = false;
					}

					return;
				}
			}


			PhoenixWindow window = VisualTreeUtilities.FindVisualParent<PhoenixWindow>(el);

			if (e.NewValue != null && window != null) {
				// The main application window is never closed through this property.
				if (window.Dispatcher == System.Windows.Application.Current.Dispatcher && window == System.Windows.Application.Current.MainWindow) {
					LoggingExtensions.Logger(typeof(DialogExtensions)).Warn("DialogResult extension is not suppose to close main application Window!");
					return;
				}

				if (IsShownAsDialog(window)) {
					bool? dialogResult = e.NewValue as bool?;
					// A tracked window keeps its result and closes only once its own modal
					// children are gone.
					if (GetTrackChildModalWindows(window)) {
						TrackedChildModalWindows[window] = dialogResult;

						StopTrackChildModalWindow(window);

						return;
					}

					window.DialogResult = dialogResult;
				}
				else {
					// A window that is not modal has no DialogResult to set, so it is simply
					// closed.
					window.Close();
				}
			}
			else {
				// With no window found, a logical-parent Popup is closed instead. A null value
				// does nothing.
				var parentPopup = LogicalTreeUtilities.FindLogicalParent<Popup>(el);

				if (e.NewValue != null && parentPopup != null) {
					parentPopup.IsOpen = false;
				}
				else {
					if (e.NewValue != null) {
						LoggingExtensions.Logger(typeof(DialogExtensions)).Warn("DialogResult extension has not found a window to close!");
					}
				}
			}
		}

		public static void SetDialogResult(DependencyObject target, bool? value) {
			target.SetValue(DialogResultProperty, value);
		}

		public static bool? GetDialogResult(DependencyObject target) {
			return (bool?)target.GetValue(DialogResultProperty);
		}

		public static bool IsShownAsDialog(Window window) {
			if (window == null) {
				return false;
			}

			// WPF has no public flag for whether a window was shown with ShowDialog, so a
			// non-public field is read. If the field is absent, false is returned and the caller
			// falls back to Close.
			var showingAsDialogField = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
			if (showingAsDialogField == null) {
				LoggingExtensions.Logger(typeof(DialogExtensions)).Warn("Window class does not contain _showingAsDialog field!");
			}

			return showingAsDialogField != null && (bool)showingAsDialogField.GetValue(window);
		}
	}
}
