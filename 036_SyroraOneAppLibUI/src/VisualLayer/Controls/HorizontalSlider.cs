/*
 * Draws a horizontal slider on a GraphicsView and turns touches into a double between Minimum and
 * Maximum. Two values are kept: the private _visualValue drives drawing and animation, and the
 * bindable Value is written from it after drags, instant moves or finished animations. A touch
 * start turns off scrolling in an enclosing ManageableScrollView and animates the thumb toward the
 * finger. A drag moves the thumb directly, and end or cancel restores scrolling and may snap to a
 * tick. Outside changes to Value animate the thumb unless it is pressed, and each change to Value
 * schedules a debounced ValueChangedCommand.
 */
using Microsoft.Maui.Devices;
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.Extensions;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class HorizontalSlider : GraphicsView {
	/// <summary>
	/// Commit, AbortAnimation and AnimationIsRunning all use this name, so they act on the same
	/// single thumb animation.
	/// </summary>
	private const string ThumbAnimationHandler = "ThumbAnimationHandler";
	/// <summary>
	/// Milliseconds for a move across the whole range; shorter moves get a proportional share.
	/// </summary>
	private const uint FullMoveAnimationDuration = 250;

	/// <summary>
	/// Two-way, so writes made while dragging reach the binding source, and source changes come
	/// back through OnValueChanged.
	/// </summary>
	[BindableProperty(typeof(double), DefaultValueField = nameof(ValueDefault), BindingMode = BindingMode.TwoWay, OnPropertyChanged = nameof(OnValueChanged))]
	public static readonly BindableProperty ValueProperty;

	[BindableProperty(typeof(double), DefaultValueField = nameof(MinimumDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty MinimumProperty;

	[BindableProperty(typeof(double), DefaultValueField = nameof(MaximumDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty MaximumProperty;

	[BindableProperty(typeof(bool), DefaultValueField = nameof(IsSnapToTickEnabledDefault))]
	public static readonly BindableProperty IsSnapToTickEnabledProperty;

	/// <summary>
	/// Step used by Snap; a value of zero or less is treated as 1.
	/// </summary>
	[BindableProperty(typeof(double), DefaultValueField = nameof(TickDefault))]
	public static readonly BindableProperty TickProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(LeftTrackColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty LeftTrackColorProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(RightTrackColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty RightTrackColorProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(PressedLeftTrackColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty PressedLeftTrackColorProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(PressedRightTrackColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty PressedRightTrackColorProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(ThumbColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty ThumbColorProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(PressedThumbColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty PressedThumbColorProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(ThumbBorderColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty ThumbBorderColorProperty;

	[BindableProperty(typeof(Color), DefaultValueField = nameof(HaloColorDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty HaloColorProperty;

	[BindableProperty(typeof(float), DefaultValueField = nameof(ThumbRadiusDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty ThumbRadiusProperty;

	[BindableProperty(typeof(float), DefaultValueField = nameof(HaloRadiusDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty HaloRadiusProperty;

	[BindableProperty(typeof(float), DefaultValueField = nameof(ThumbBorderThicknessDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty ThumbBorderThicknessProperty;

	[BindableProperty(typeof(float), DefaultValueField = nameof(LeftTrackThicknessDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty LeftTrackThicknessProperty;

	[BindableProperty(typeof(float), DefaultValueField = nameof(RightTrackThicknessDefault), OnPropertyChanged = nameof(InvalidateDrawing))]
	public static readonly BindableProperty RightTrackThicknessProperty;

	[BindableProperty(typeof(System.Windows.Input.ICommand))]
	public static readonly BindableProperty ValueChangedCommandProperty;

	[BindableProperty(typeof(object))]
	public static readonly BindableProperty ValueChangedCommandParameterProperty;

	/// <summary>
	/// Holds the delay of the pending command call, so a newer change can cancel it; it is replaced
	/// on each change.
	/// </summary>
	private CancellationTokenSource? _debounceTokenSource;
	/// <summary>
	/// Measures time since the current 200 ms throttle window began.
	/// </summary>
	private readonly Stopwatch _debounceStopwatch = new();

	/// <summary>
	/// Scroll state saved at touch start, so the end of the touch restores it rather than forcing
	/// scrolling on.
	/// </summary>
	private bool _initialScrollState;
	private bool _isPressed;
	/// <summary>
	/// Position that is drawn; during an animation it runs ahead of Value.
	/// </summary>
	private double _visualValue;

	/// <summary>
	/// Used as both the frame interval of the animation and the shortest duration worth animating.
	/// </summary>
	private uint AnimationRate => DisplayInfoExtensions.GetAnimationRate(DeviceDisplay.MainDisplayInfo);

	public HorizontalSlider() {
		Drawable = new HorizontalSliderDrawable(this);
		StartInteraction += OnStartInteraction;
		DragInteraction += OnDragInteraction;
		EndInteraction += OnEndInteraction;
		CancelInteraction += OnEndInteraction;
		// Seeds the drawn position, since OnValueChanged does not run for the default value.
		_visualValue = Value;
	}

	/// <summary>
	/// While pressed, Value is being written by the drag itself, so animating here would fight the
	/// finger.
	/// </summary>
	private static void OnValueChanged(BindableObject bindable, object oldValue, object newValue) {
		if (bindable is HorizontalSlider slider && newValue is double value) {
			if (slider._isPressed is false) {
				slider.AnimateThumbPositionTo(value);
			}
		}
	}

	private void OnStartInteraction(object? s, TouchEventArgs e) {
		DisableScroll();
		SetPressed(true);
		// Only the first touch point is used.
		var target = CalculateTarget(e.Touches[0]);
		AnimateThumbPositionTo(target);
	}

	private void OnDragInteraction(object? s, TouchEventArgs e) {
		var target = CalculateTarget(e.Touches[0]);
		SetThumbPosition(target);
	}

	private void OnEndInteraction(object? s, EventArgs e) {
		RevertScrollState();
		SetPressed(false);
		// If an animation is still running, its completion callback does the snapping, so it is
		// done here only when idle.
		if (this.AnimationIsRunning(ThumbAnimationHandler) is false) {
			SnapIfEnabled();
		}
	}

	private void SetThumbPosition(double target) {
		// Stops any tap animation so the drag takes over at once.
		AbortAnimation();
		SetVisualValue(target);
		SetValue(target);
	}

	private void AnimateThumbPositionTo(double target) {
		AbortAnimation();
		// A zero range would make the fraction below divide by zero.
		if (Math.Abs(Maximum - Minimum) < double.Epsilon) {
			return;
		}
		// Example: range 0 to 10, drawn at 2, target 7 gives fraction 0.5 and a duration of 125
		// ms.
		var fraction = Math.Abs(target - _visualValue) / (Maximum - Minimum);
		var fullSlideRequiredAnimationDuration = (uint)(fraction * FullMoveAnimationDuration);
		// A move shorter than one frame is applied at once instead of being animated.
		if (fullSlideRequiredAnimationDuration < AnimationRate) {
			SetVisualValue(target);
			SnapIfEnabled();
			SetValue(target);
			return;
		}
		var animation = new Animation(SetVisualValue, _visualValue, target);
		// A canceled animation was replaced by another move, so it leaves Value alone; StartSnap
		// then ends its chain because the value already sits on a tick.
		animation.Commit(this, ThumbAnimationHandler, AnimationRate, fullSlideRequiredAnimationDuration, Easing.Linear, (_, canceled) => {
			if (canceled is false) {
				SetValue(_visualValue);
				SnapIfEnabled();
			}
		});
	}

	private double CalculateTarget(PointF touchPoint) {
		// Insets match the track ends in Draw, so the thumb lands under the finger. Example: width
		// 200 and halo 26 give offset 27 and width 146; touch x 100 maps to 73/146, the middle of
		// the range.
		var offset = HaloRadius + 1;
		var actualWidth = (float)(Width - 2 * offset);
		var x = Math.Clamp(touchPoint.X - offset, 0, actualWidth);
		var target = Minimum + (x / actualWidth) * (Maximum - Minimum);
		return target;
	}

	private void SetValue(double target) {
		// Rounds to a multiple of Tick whether or not snapping is enabled, and skips an unchanged
		// value so the command is not sent again.
		var value = Snap(target);
		if (Math.Abs(Value - value) < double.Epsilon) {
			return;
		}
		Value = value;

		SendValueChangeRequest().FireAndForget(null, null);
	}

	private async Task SendValueChangeRequest() {
		// Debounce logic
		// If component is rendered for the first time the stopwatch will not have started 
		if(_debounceStopwatch.IsRunning == false) {
			_debounceStopwatch.Start();
		}

		// Throttle the call if that happened within the throttle time frame
		try {
			if (_debounceStopwatch.ElapsedMilliseconds > 200) {
				_debounceStopwatch.Restart();
			} else {
				_debounceTokenSource?.Cancel();
			}

			// Exceptions from Cancel or Dispose of the old source are swallowed by the catch
			// below.
			_debounceTokenSource?.Dispose();
		} catch {
			// Nothing to do
		}
		_debounceTokenSource = new CancellationTokenSource();
		try {
			// Cancellation makes Task.Delay throw, the empty catch absorbs it, and the command is
			// skipped.
			await Task.Delay(TimeSpan.FromMilliseconds(80), _debounceTokenSource.Token);
			ValueChangedCommand.SafeExecute(ValueChangedCommandParameter);
		} catch {
		}
	}

	/// <summary>
	/// Also serves as the per-frame callback of the animation; each real change triggers a redraw.
	/// </summary>
	private void SetVisualValue(double target) {
		if (Math.Abs(_visualValue - target) < double.Epsilon) {
			return;
		}
		_visualValue = target;
		Invalidate();
	}

	/// <summary>
	/// Draw picks pressed colors and shows the halo from this flag.
	/// </summary>
	private void SetPressed(bool isPressed) {
		_isPressed = isPressed;
		Invalidate();
	}

	private void SnapIfEnabled() {
		if (IsSnapToTickEnabled) {
			StartSnap();
		}
	}

	private void StartSnap() {
		// Animates the drawn thumb to the nearest tick; a thumb already on a tick ends the chain.
		var snapValue = Snap(_visualValue);
		if (Math.Abs(snapValue - _visualValue) < double.Epsilon) {
			return;
		}
		AnimateThumbPositionTo(snapValue);
	}

	private double Snap(double value) {
		var tick = Tick > 0 ? Tick : 1;
		// Math.Round rounds halves to even. Example: Tick 0.25 and value 0.6 give 2.4, rounded to
		// 2, so 0.5.
		return Math.Round(value / tick) * tick;
	}

	private void AbortAnimation() {
		this.AbortAnimation(ThumbAnimationHandler);
	}

	private static void InvalidateDrawing(BindableObject bindable, object oldValue, object newValue) {
		if (bindable is HorizontalSlider slider) {
			slider.Invalidate();
		}
	}

	private void DisableScroll() {
		// Looks up the nearest ancestor of that type on each call; with none, scrolling is left as
		// it is.
		var scroll = this.FindParentOfType<ManageableScrollView>();
		if (scroll is not null) {
			_initialScrollState = scroll.IsScrollEnabled;
			scroll.IsScrollEnabled = false;
		}
	}

	private void RevertScrollState() {
		var scroll = this.FindParentOfType<ManageableScrollView>();
		if (scroll is not null) {
			scroll.IsScrollEnabled = _initialScrollState;
		}
	}

	/// <summary>
	/// Reads the owner's private state and maps _visualValue onto the track the same way
	/// CalculateTarget maps touches back. Later strokes cover earlier ones, so the order is track,
	/// halo, thumb, then border.
	/// </summary>
	private sealed class HorizontalSliderDrawable(HorizontalSlider owner) : IDrawable {
		public void Draw(ICanvas canvas, RectF dirtyRect) {
			var touchTargetRadius = owner.HaloRadius;
			var centerRadius = touchTargetRadius + 1;
			var start = centerRadius;
			var end = dirtyRect.Width - centerRadius;
			var y = dirtyRect.Center.Y;

			var fraction = (owner._visualValue - owner.Minimum) / (owner.Maximum - owner.Minimum);
			var x = start + (float)fraction * (end - start);

			var leftTrackColor = owner._isPressed ? owner.PressedLeftTrackColor : owner.LeftTrackColor;
			var rightTrackColor = owner._isPressed ? owner.PressedRightTrackColor : owner.RightTrackColor;

			canvas.StrokeLineCap = LineCap.Round;

			// Right track
			canvas.StrokeSize = owner.RightTrackThickness;
			canvas.StrokeColor = rightTrackColor;
			canvas.DrawLine(x, y, end, y);

			// Left track
			canvas.StrokeSize = owner.LeftTrackThickness;
			canvas.StrokeColor = leftTrackColor;
			canvas.DrawLine(start, y, x, y);

			// Halo
			if (owner._isPressed) {
				canvas.FillColor = owner.HaloColor;
				canvas.FillCircle(x, y, touchTargetRadius);
			}

			// Thumb
			canvas.FillColor = owner._isPressed ? owner.PressedThumbColor : owner.ThumbColor;
			canvas.FillCircle(x, y, owner.ThumbRadius);

			// Thumb border
			canvas.StrokeColor = owner.ThumbBorderColor;
			canvas.StrokeSize = owner.ThumbBorderThickness;
			canvas.DrawCircle(x, y, owner.ThumbRadius);
		}
	}

	/// <summary>
	/// Defaults are picked up by the BindableProperty attributes through DefaultValueField.
	/// </summary>
	private static readonly Color LeftTrackColorDefault = Colors.DodgerBlue;
	private static readonly Color RightTrackColorDefault = Colors.LightGray;
	private static readonly Color PressedLeftTrackColorDefault = Colors.Teal;
	private static readonly Color PressedRightTrackColorDefault = Colors.LightSkyBlue;
	private static readonly Color ThumbColorDefault = Colors.DodgerBlue;
	private static readonly Color PressedThumbColorDefault = Colors.Teal;
	private static readonly Color ThumbBorderColorDefault = Colors.White;
	/// <summary>
	/// The halo defaults to the thumb color at a quarter opacity.
	/// </summary>
	private static readonly Color HaloColorDefault = ThumbColorDefault.WithAlpha(0.25f);

	private const double ValueDefault = 0;
	private const double MinimumDefault = 0;
	private const double MaximumDefault = 1;
	private const bool IsSnapToTickEnabledDefault = false;
	private const double TickDefault = 1;
	private const float ThumbRadiusDefault = 14F;
	/// <summary>
	/// HaloRadius also sets the inset of the track ends for both drawing and touch mapping.
	/// </summary>
	private const float HaloRadiusDefault = 26F;
	private const float ThumbBorderThicknessDefault = 4F;
	private const float LeftTrackThicknessDefault = 12F;
	private const float RightTrackThicknessDefault = 8F;
}
