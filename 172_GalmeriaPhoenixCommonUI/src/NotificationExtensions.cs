/*
 * Attached properties that style notifications and drive their auto-close progress bar. Style and
 * IndicatorAlignment inherit down the element tree, and the command properties only store
 * UICommand values. Setting TimeToClose on a ContentControl, at once or once it has loaded, builds
 * a storyboard that animates ProgressBarValue from 1 to 0 over that duration. The storyboard is
 * kept in ProgressBarValueStoryboard, so IsProgressBarPaused can later pause or resume that same
 * storyboard. Only ContentControl targets get the animation; on other objects these values are
 * only stored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Galmeria.Phoenix.CommonUI
{
	public class NotificationExtensions : DependencyObject
	{
		/// <summary>
		/// Inherits, so a value set on a container applies to every descendant that has no value of
		/// its own; the default is Banner.
		/// </summary>
		public static readonly DependencyProperty StyleProperty
			= DependencyProperty.RegisterAttached(
				name: "Style",
				propertyType: typeof(NotificationStyle),
				ownerType: typeof(NotificationExtensions),
				defaultMetadata: new FrameworkPropertyMetadata(defaultValue: NotificationStyle.Banner, flags: FrameworkPropertyMetadataOptions.Inherits)
			 );

		public static void SetStyle(DependencyObject obj, NotificationStyle value)
			=> obj.SetValue(StyleProperty, value);

		public static NotificationStyle GetStyle(DependencyObject obj)
			=> (NotificationStyle)obj.GetValue(StyleProperty);

		public static readonly DependencyProperty IndicatorAlignmentProperty
			= DependencyProperty.RegisterAttached(
				"IndicatorAlignment",
				typeof(NotificationIndicatorAlignment),
				typeof(NotificationExtensions),
				new FrameworkPropertyMetadata(NotificationIndicatorAlignment.None, FrameworkPropertyMetadataOptions.Inherits)
				);

		public static void SetIndicatorAlignment(DependencyObject obj, NotificationIndicatorAlignment value)
			=> obj.SetValue(IndicatorAlignmentProperty, value);

		public static NotificationIndicatorAlignment GetIndicatorAlignment(DependencyObject obj)
			=> (NotificationIndicatorAlignment)obj.GetValue(IndicatorAlignmentProperty);


		public static readonly DependencyProperty BannerCommandProperty
			= DependencyProperty.RegisterAttached(
				"BannerCommand",
				typeof(UICommand),
				typeof(NotificationExtensions));

		public static void SetBannerCommand(DependencyObject obj, UICommand value)
			=> obj.SetValue(BannerCommandProperty, value);

		public static UICommand GetBannerCommand(DependencyObject obj)
			=> (UICommand)obj.GetValue(BannerCommandProperty);

		/// <summary>
		/// A null value, or a Duration without a time span (Automatic or Forever), keeps the bar
		/// full with no animation. A zero span empties the bar at once, and any other span runs the
		/// countdown.
		/// </summary>
		public static readonly DependencyProperty TimeToCloseProperty
			= DependencyProperty.RegisterAttached(
					"TimeToClose",
					typeof(Duration?),
					typeof(NotificationExtensions),
					new FrameworkPropertyMetadata(defaultValue: null, propertyChangedCallback: TimeToCloseChangedCallback)
				);

		public static void SetTimeToClose(DependencyObject obj, Duration? value)
			=> obj.SetValue(TimeToCloseProperty, value);

		public static Duration? GetTimeToClose(DependencyObject obj)
			=> (Duration?)obj.GetValue(TimeToCloseProperty);

		public static void TimeToCloseChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is not ContentControl contentControl)
			{
				return;
			}

			// Before the control has loaded, the animation waits for the Loaded handler, which
			// reads the value current at that moment instead of this change's value.
			if (contentControl.IsLoaded)
			{
				RaiseTimeToCloseHasChangedEvent(contentControl, (Duration?)e.NewValue);
			}
			else
			{
				contentControl.Loaded += ContentControl_Loaded;
			}
		}

		private static void ContentControl_Loaded(object sender, RoutedEventArgs e)
		{
			var contentControl = (ContentControl)sender;
			// Unsubscribed first, so a later Loaded event, for example after the control is
			// re-added to the tree, does not start the countdown again.
			contentControl.Loaded -= ContentControl_Loaded;

			RaiseTimeToCloseHasChangedEvent(contentControl, GetTimeToClose(contentControl));
		}

		private static void RaiseTimeToCloseHasChangedEvent(ContentControl contentControl, Duration? timeToClose)
		{
			if ((timeToClose == null) || (!timeToClose.Value.HasTimeSpan))
			{
				// Removing the earlier storyboard ends its animated value, so the local value set
				// next is what shows.
				GetProgressBarValueStoryboard(contentControl)?.Remove(contentControl);
				SetProgressBarValue(contentControl, 1D);
				return;
			}

			// A zero span empties the bar directly instead of running a zero-length animation.
			if (timeToClose?.TimeSpan == TimeSpan.Zero)
			{
				GetProgressBarValueStoryboard(contentControl)?.Remove(contentControl);
				SetProgressBarValue(contentControl, 0D);
				return;
			}
			// The bar is reset to full before starting. For example, a TimeToClose of 5 seconds
			// makes the bar fall from 1 to 0 over 5 seconds, moving slowest at both ends because
			// of the ease-in-out quadratic curve.
			SetProgressBarValue(contentControl, 1D);

			// FillBehavior.Stop drops the animated value when the animation ends. Completed
			// therefore writes 0 as the local value, so the bar stays empty instead of jumping
			// back to the 1 set above.
			var progressBarAnimation = new DoubleAnimation()
			{
				From = 1D,
				To = 0D,
				Duration = timeToClose.Value,
				FillBehavior = FillBehavior.Stop,
				EasingFunction = new QuadraticEase()
				{
					EasingMode = System.Windows.Media.Animation.EasingMode.EaseInOut
				},
			};

			progressBarAnimation.Completed += (object s, EventArgs e) =>
			{
				SetProgressBarValue(contentControl, 0D);
			};

			var storyboard = new Storyboard();
			storyboard.Children.Add(progressBarAnimation);
			Storyboard.SetTarget(storyboard, contentControl);
			Storyboard.SetTargetProperty(storyboard, new PropertyPath(ProgressBarValueProperty));

			SetProgressBarValueStoryboard(contentControl, storyboard);

			// SnapshotAndReplace replaces a storyboard still running on ProgressBarValue from an
			// earlier TimeToClose. The true argument makes the storyboard controllable, which the
			// later Pause, Resume and Remove calls need.
			contentControl.BeginStoryboard(storyboard, HandoffBehavior.SnapshotAndReplace, true);


			// A pause set before this storyboard existed takes effect now, because the pause
			// callback can only act on a stored storyboard.
			if (GetIsProgressBarPaused(contentControl))
			{
				GetProgressBarValueStoryboard(contentControl)?.Pause(contentControl);
			}
		}

		/// <summary>
		/// Fraction of the countdown left, from 1 (full) to 0 (empty); the default of 1 means a
		/// control without TimeToClose shows a full bar.
		/// </summary>
		public static readonly DependencyProperty ProgressBarValueProperty
			= DependencyProperty.RegisterAttached(
				name: "ProgressBarValue",
				propertyType: typeof(double),
				ownerType: typeof(NotificationExtensions),
				defaultMetadata: new FrameworkPropertyMetadata(defaultValue: 1D)
			 );

		public static void SetProgressBarValue(DependencyObject obj, double value)
			=> obj.SetValue(ProgressBarValueProperty, value);

		public static double GetProgressBarValue(DependencyObject obj)
			=> (double)obj.GetValue(ProgressBarValueProperty);

		/// <summary>
		/// Keeps the storyboard for each control, so later calls remove, pause or resume the one
		/// that was actually started on it.
		/// </summary>
		public static readonly DependencyProperty ProgressBarValueStoryboardProperty
			= DependencyProperty.RegisterAttached(
				name: "ProgressBarValueStoryboard",
				propertyType: typeof(Storyboard),
				ownerType: typeof(NotificationExtensions),
				defaultMetadata: new FrameworkPropertyMetadata(propertyChangedCallback: null));

		public static void SetProgressBarValueStoryboard(DependencyObject obj, Storyboard value)
			=> obj.SetValue(ProgressBarValueStoryboardProperty, value);

		public static Storyboard GetProgressBarValueStoryboard(DependencyObject obj)
			=> (Storyboard)obj.GetValue(ProgressBarValueStoryboardProperty);

		public static readonly DependencyProperty IsProgressBarPausedProperty
			= DependencyProperty.RegisterAttached(
				name: "IsProgressBarPaused",
				propertyType: typeof(bool),
				ownerType: typeof(NotificationExtensions),
				defaultMetadata: new FrameworkPropertyMetadata(
					defaultValue: false,
					propertyChangedCallback: IsProgressPausedChangedCallback
				)
			 );

		public static void SetIsProgressBarPaused(DependencyObject obj, bool value)
			=> obj.SetValue(IsProgressBarPausedProperty, value);

		public static bool GetIsProgressBarPaused(DependencyObject obj)
			=> (bool)obj.GetValue(IsProgressBarPausedProperty);

		/// <summary>
		/// With no stored storyboard both branches do nothing, but the flag is kept and applied
		/// when a countdown later starts.
		/// </summary>
		public static void IsProgressPausedChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is not ContentControl contentControl)
			{
				return;
			}

			if ((bool)e.NewValue)
			{
				GetProgressBarValueStoryboard(contentControl)?.Pause(contentControl);
			}
			else
			{
				GetProgressBarValueStoryboard(contentControl)?.Resume(contentControl);
			}
		}

		/// <summary>
		/// Like BannerCommand and CloseAfterAnimationCommand, this only stores a UICommand; nothing
		/// in this class runs it.
		/// </summary>
		public static readonly DependencyProperty RequestCloseCommandProperty
			= DependencyProperty.RegisterAttached(
				"RequestCloseCommand",
				typeof(UICommand),
				typeof(NotificationExtensions));

		public static void SetRequestCloseCommand(DependencyObject obj, UICommand value)
			=> obj.SetValue(RequestCloseCommandProperty, value);

		public static UICommand GetRequestCloseCommand(DependencyObject obj)
			=> (UICommand)obj.GetValue(RequestCloseCommandProperty);

		public static readonly DependencyProperty CloseAfterAnimationCommandProperty
			= DependencyProperty.RegisterAttached(
				"CloseAfterAnimationCommand",
				typeof(UICommand),
				typeof(NotificationExtensions));

		public static void SetCloseAfterAnimationCommand(DependencyObject obj, UICommand value)
		  => obj.SetValue(CloseAfterAnimationCommandProperty, value);

		public static UICommand GetCloseAfterAnimationCommand(DependencyObject obj)
			=> (UICommand)obj.GetValue(CloseAfterAnimationCommandProperty);

	}
}
