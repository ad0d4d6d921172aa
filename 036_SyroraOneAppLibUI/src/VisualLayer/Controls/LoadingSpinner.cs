using Bindables.Maui;

using CommunityToolkit.Maui.Core.Extensions;

using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Platform;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls
{
	/// <summary>
	/// Represents a loading spinner that, when <see cref="IsRunning"/> is true, will do a continuous animation to let the user know an operation is happening.
	/// </summary>
	/// <remarks>
	/// The spinner will inherit the size of the containing control, based on current layout.
	/// For example, a spinner in a set size frame or grid will inherit that size.
	/// The rotation animation will adhere to the current device animation rate.
	/// </remarks>
	public sealed partial class LoadingSpinner : TintedImage
	{
		/// <summary>
		/// Milliseconds per full turn; used as the default for RotationCycleDuration.
		/// </summary>
		private const uint DefaultRotationCycle = 500;

		private Animation _rotationAnimation;

		/// <summary>
		/// Initializes a new instance of the <see cref="LoadingSpinner"/>.
		/// </summary>
		public LoadingSpinner()
		{
			// Hidden until IsRunning becomes true.
			IsVisible = false;

			DarkThemeSupport.SetAppThemeImage(this, "icon_spinner_SVG");

			// One animation from 0 to 360 degrees, created once and reused on every start.
			_rotationAnimation = new(v => Rotation = v, 0, 360, Easing.Linear);
		}

		/// <summary>
		/// Callback for the bindable property <see cref="IsRunning"/>.
		/// </summary>
		private static void OnIsRunningPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// Runs for both true and false; StartRotation reads IsRunning to decide whether to
			// start or stop.
			if (bindable is LoadingSpinner spinner && newValue is bool v)
			{
				spinner.StartRotation();
			}
		}

		/// <summary>
		/// Decides based on <see cref="IsRunning"/> if the rotation animation should be started or stopped.
		/// </summary>
		private void StartRotation()
		{
			if (IsRunning)
			{
				// Centres the pivot so the image turns in place instead of swinging around its
				// top-left corner.
				AnchorX = 0.5;
				AnchorY = 0.5;
				IsVisible = true;

				uint rate = DeviceDisplay.MainDisplayInfo.GetAnimationRate();
				// Repeats until the spinner is switched off, because the repeat callback always
				// returns true; the finish callback resets Rotation to 0 so each cycle restarts
				// from the same angle. The rate comes from the device display, so frame timing
				// follows the device.
				_rotationAnimation.Commit(this, nameof(_rotationAnimation), rate, RotationCycleDuration, Easing.Linear, (v, _) => Rotation = 0, () => true);
			}
			else
			{
				// Uses the same animation name as Commit; a different name would leave the
				// rotation running after it is hidden.
				this.AbortAnimation(nameof(_rotationAnimation));
				IsVisible = false;
			}
		}

		#region Properties

		/// <summary>
		/// Bindable property for whether the <see cref="LoadingSpinner"/> is running.
		/// </summary>
		[BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnIsRunningPropertyChanged))]
		public static readonly BindableProperty IsRunningProperty;

		/// <summary>
		/// Bindable property for the duration before the spinner has made a full rotation.
		/// </summary>
		[BindableProperty(typeof(uint), DefaultValueField = nameof(DefaultRotationCycle))]
		public static readonly BindableProperty RotationCycleDurationProperty;

		#endregion

	}
}
