/*
 * Implements a vertical volume slider that holds an integer Value between Minimum and Maximum plus
 * a mute flag. Step commands, a mute command and vertical pan gestures on the background all
 * change these properties. Each property change goes through OnPropertyChanged, which animates the
 * bar height to match, recolors the bar or switches touch handling, and bound commands tell the
 * host about volume and mute changes. A performance sensor is opened for each change and finished
 * when the bar animation ends. In the Disconnected state, pressing shrinks and recolors the slider
 * and a tap invokes DisconnectedTapCommand; show and hide animations are built here and returned
 * for a caller to run.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Bindables.Maui;
using CommunityToolkit.Maui.Core;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework;
// using Syrora.OneApp.Lib.UI.Extensions.FontAttributes;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
// using Syrora.OneApp.Lib.UI.VisualLayer.Controls.ToolControl;
using Syrora.OneApp.Lib.UI.VisualLayer.Extensions;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

public sealed partial class VolumeControl
{
    /// <summary>
    /// Named handles let a new animation abort the running one with the same name before it starts.
    /// </summary>
    private const string HeightAnimationHandle = "HeightAnimationHandle";
    private const string DisconnectedStateAnimationHandle = "DisconnectedStateAnimationHandle";

    /// <summary>
    /// Moving the bar across its full height takes this long; shorter moves take a proportional
    /// share, but never less than the minimum below.
    /// </summary>
    private const uint FullSliderAnimationDuration = 500; //ms
    private const uint SliderMinimumAnimationDuration = 100; //ms

    /// <summary>
    /// Hiding moves the buttons 16 units, fades them to opacity 0 and scales the bar to 0; showing
    /// starts from these same values.
    /// </summary>
    private const uint ComponentsVisibilityAnimationDuration = 200; //ms
    private const double ComponentsVisibilityAnimationFinalTranslation = 16;
    private const double ComponentsVisibilityAnimationFinalOpacity = 0;
    private const double ComponentsVisibilityAnimationFinalScale = 0;

    /// <summary>
    /// A press while Disconnected shrinks the slider's height by 24 units over 350 ms.
    /// </summary>
    private const uint DisconnectedTapAnimationDuration = 350; //ms
    private const double DisconnectedTapAnimationHeightDifference = 24;
    private const string VolumeChangeSensorName = "UX.RemoteControl.VolumeControl.VolumeChange";

    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Each new measurement disposes the previous sensor first, so at most one stays open; the bar
    /// height animation finishes it.
    /// </summary>
    private IPerformanceSensor? _sensor;

    /// <summary>
    /// Two-way binding, so values set here by commands or pans flow back to the binding source.
    /// </summary>
    [BindableProperty(typeof(int), BindingMode = BindingMode.TwoWay)]
    public static readonly BindableProperty ValueProperty;

    [BindableProperty(typeof(bool), BindingMode = BindingMode.TwoWay)]
    public static readonly BindableProperty IsMutedProperty;

    [BindableProperty(typeof(Side))]
    public static readonly BindableProperty SideProperty;

    [BindableProperty(typeof(int))]
    public static readonly BindableProperty MinimumProperty;

    [BindableProperty(typeof(int))]
    public static readonly BindableProperty MaximumProperty;

    [BindableProperty(typeof(VolumeControlState))]
    public static readonly BindableProperty StateProperty;

    [BindableProperty(typeof(Color))]
    public static readonly BindableProperty BarValueColorProperty;

    [BindableProperty(typeof(string))]
    public static readonly BindableProperty TextProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty VolumeStateChangedCommandProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty MuteStateChangedCommandProperty;

    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty DisconnectedTapCommandProperty;

    [BindableProperty(typeof(Color))]
    public static readonly BindableProperty SideLabelColorProperty;

    [BindableProperty(typeof(Color))]
    public static readonly BindableProperty SideLabelAlternativeColorProperty;

    /// <summary>
    /// _startHeight is the bar height when a pan begins; _panGesture stays true during the pan so
    /// UpdateBarHeight does not fight the finger.
    /// </summary>
    private double _startHeight;
    private bool _panGesture;

    public VolumeControl(IPerformanceMeasurementService performanceMeasurementService)
    {
        // All four commands are disabled while IgnoreInteractions is true, which Hide sets.
        IObservable<bool> canExecute = this.WhenAnyValue(x => x.IgnoreInteractions)
            .Select(p => !p);

        _performanceMeasurementService = performanceMeasurementService;

        VolumeUpCommand = ReactiveCommand.Create(OnVolumeUpCommandExecuted, canExecute);
        VolumeDownCommand = ReactiveCommand.Create(OnVolumeDownCommandExecuted, canExecute);
        MuteCommand = ReactiveCommand.Create(ExecuteMute, canExecute);
        // A long press has the same effect as the mute command.
        LongPressCommand = ReactiveCommand.Create(ExecuteMute, canExecute);

        InitializeComponent();
        // Applies touch handling for the initial State, because OnPropertyChanged only reacts to
        // later changes.
        UpdateTouchBehavior();
    }

    /// <summary>
    /// The parameterless constructor gets the measurement service from the application's service
    /// container.
    /// </summary>
    public VolumeControl() : this(Application.Current.ResolveService<IPerformanceMeasurementService>())
    {
    }

    [Reactive] public bool IgnoreInteractions { get; set; } = false;
    public ICommand VolumeUpCommand { get; }
    public ICommand VolumeDownCommand { get; }

    public ICommand MuteCommand { get; }

    public ICommand LongPressCommand { get; }

    /// <summary>
    /// Show and Hide change only opacity and interactivity, so the control keeps its place in the
    /// layout.
    /// </summary>
    public void Show()
    {
        IgnoreInteractions = false;
        Opacity = 1;
    }

    public void Hide()
    {
        IgnoreInteractions = true;
        Opacity = 0;
    }

    /// <summary>
    /// Value is left as it is, so unmuting redraws the bar at the earlier level.
    /// </summary>
    private void ExecuteMute()
    {
        IsMuted = !IsMuted;
        MuteStateChangedCommand?.Execute(null);
    }

    /// <summary>
    /// At Minimum, stepping down mutes instead; Value stays at Minimum and only the mute command is
    /// raised.
    /// </summary>
    private void OnVolumeDownCommandExecuted()
    {
        if (Value > Minimum)
        {
            Value--;
            ExecuteVolumeChanged();
        }
        else
        {
            IsMuted = true;
            MuteStateChangedCommand?.Execute(null);
        }
    }

    /// <summary>
    /// While muted, stepping up unmutes at Minimum rather than at the earlier Value and reports
    /// both changes; at Maximum an unmuted step up does nothing.
    /// </summary>
    private void OnVolumeUpCommandExecuted()
    {
        if (IsMuted)
        {
            Value = Minimum;
            IsMuted = false;
            ExecuteVolumeChanged();
            MuteStateChangedCommand?.Execute(null);
        }
        else
        {
            if (Value < Maximum)
            {
                Value++;
                ExecuteVolumeChanged();
            }
        }
    }

    /// <summary>
    /// Height is handled with IsMuted because the bar's size in pixels depends on it; both open a
    /// mute-on or mute-off sensor before redrawing.
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case (nameof(IsMuted)):
            case (nameof(Height)):
                _sensor?.Dispose();
                _sensor =
                    _performanceMeasurementService.ContinueMeasurement(IsMuted
                            ? "UX.RemoteControl.Toolbox.Mute.On"
                            : "UX.RemoteControl.Toolbox.Mute.Off");
                UpdateBarHeight();
                return;
            case (nameof(Maximum)):
            case (nameof(Minimum)):
            case (nameof(Value)):
                UpdateBarHeight();
                return;
            case (nameof(BarValueColor)):
                UpdateBarColor();
                return;
            case (nameof(State)):
                UpdateTouchBehavior();
                break;
        }
    }

    /// <summary>
    /// In Disconnected, touch handling is turned on so presses animate. On leaving that state, any
    /// press animation is aborted; if touch handling was on, it is turned off, and a slider left
    /// shrunk is released back to full scale and its regular color.
    /// </summary>
    private void UpdateTouchBehavior()
    {
        if (State == VolumeControlState.Disconnected)
        {
            TouchBehavior.IsEnabled = true;
            return;
        }

        this.AbortAnimation(DisconnectedStateAnimationHandle);

        if (!TouchBehavior.IsEnabled)
        {
            return;
        }

        TouchBehavior.IsEnabled = false;

        //Check if there is an ongoing tap animation
        if (Math.Abs(ValueSlider.ScaleY - 1) > 0.001)
        {
            //Dispose to untap
            DisconnectedTapAnimationDispose();
        }
    }

    private void UpdateBarColor()
    {
        ValueSlider.BarColor = BarValueColor ?? Colors.Transparent;
    }

    /// <summary>
    /// Skipped before layout (Height 0) and during a pan, where the gesture sets the bar height
    /// directly; the end of the pan calls this again.
    /// </summary>
    private void UpdateBarHeight()
    {
        if (Height <= 0 || _panGesture)
        {
            return;
        }

        // Minimum maps to one step, not to zero. Example: Minimum 0, Maximum 9, Value 4, Height
        // 200 gives deltaMax 10 and deltaValue 5, so 0.5 × 200 = 100. A muted control draws height
        // 0.
        double height = 0;
        if (!IsMuted)
        {
            var deltaMax = Math.Abs((double)(Maximum - Minimum)) + 1;
            var deltaValue = Value - Minimum + (double)1;
            var percentage = deltaValue / deltaMax;
            height = Height * percentage;
            height = Math.Round(height, 0);
        }

        var from = ValueSlider.BarHeight;
        var animationRate = DeviceDisplay.Current.MainDisplayInfo.GetAnimationRate();
        // Duration follows the distance: moving 100 of 200 units takes 250 ms, and a move of under
        // 20 units uses the 100 ms floor.
        var animationDuration = Math.Max(SliderMinimumAnimationDuration,
            Convert.ToUInt32(Math.Abs(height - from) / Height * FullSliderAnimationDuration));
        var animation = new Animation(v => ValueSlider.BarHeight = v, from, height);
        // Aborting first stops two height animations from writing BarHeight at the same time.
        ValueSlider.AbortAnimation(HeightAnimationHandle);
        _sensor?.RecordStep("Volume slider animation started");
        animation.Commit(ValueSlider, HeightAnimationHandle,
            rate: animationRate,
            length: animationDuration,
            easing: Easing.SinOut,
            finished: (_, _) =>
            {
                // The callback reads _sensor when the animation ends, so it finishes whichever
                // sensor is current at that moment.
                ValueSlider.BarHeight = height;
                _sensor?.Finish();
            });
    }

    /// <summary>
    /// Pans work only in Ready. Started stops the height animation and records the start height,
    /// Running maps the finger to a value, and Completed or Canceled snap the bar to that value.
    /// </summary>
    private void OnBackgroundContentPanGestureUpdated(object sender, PanUpdatedEventArgs e)
    {
        if (State != VolumeControlState.Ready)
        {
            return;
        }

        switch (e.StatusType)
        {
            case GestureStatus.Started:
                _panGesture = true;
                ValueSlider.AbortAnimation(HeightAnimationHandle);
                _startHeight = ValueSlider.BarHeight;
                break;
            case GestureStatus.Running:
            {
                // TotalY is negative when dragging upward, so dragging up raises the bar; the bar
                // never grows past the control's height.
                var height = Math.Min(Height, _startHeight - e.TotalY);
                ValueSlider.BarHeight = height;
                var (newValue, newIsMuted) = CalculateNewVolume();
                // Commands are raised only when the derived mute state or value actually changes,
                // not on every movement.
                if (IsMuted != newIsMuted)
                {
                    IsMuted = newIsMuted;
                    MuteStateChangedCommand?.Execute(null);
                }

                if (Value != newValue)
                {
                    Value = newValue;
                    ExecuteVolumeChanged();
                }

                break;
            }
            case GestureStatus.Completed:
            case GestureStatus.Canceled:
                _panGesture = false;
                UpdateBarHeight();
                break;
        }
    }

    /// <summary>
    /// Reverses the UpdateBarHeight mapping. Example: Minimum 0, Maximum 9, Height 200, bar 100
    /// gives 0.5 × 10 = 5, then 5 + 0 − 1 = 4. A bar of 50 gives 0.25 × 10 = 2.5, which
    /// Convert.ToInt32 rounds to even as 2, so the value is 1. A bar of 20 gives 1 − 1 = 0. A value
    /// below Minimum means mute at Minimum.
    /// </summary>
    private (int newValue, bool newIsMuted) CalculateNewVolume()
    {
        var percentage = ValueSlider.BarHeight / Height;
        var deltaMax = Math.Abs((double)(Maximum - Minimum)) + 1;
        var value = percentage * deltaMax;
        var newValue = Convert.ToInt32(value) + Minimum - 1;
        var newIsMuted = false;
        if (newValue < Minimum)
        {
            newValue = Minimum;
            newIsMuted = true;
        }

        return new ValueTuple<int, bool>(newValue, newIsMuted);
    }

    /// <summary>
    /// Starts a fresh volume-change sensor, replacing the current one, then tells the host.
    /// </summary>
    private void ExecuteVolumeChanged()
    {
        _sensor?.Dispose();
        _sensor = _performanceMeasurementService.StartMeasurement(VolumeChangeSensorName);
        VolumeStateChangedCommand?.Execute(null);
    }

    /// <summary>
    /// Starts from the current values, so it can interrupt a show midway. Its length scales with
    /// the translation left: buttons already 8 of 16 units out get 100 ms. The caller commits the
    /// returned animation.
    /// </summary>
    public (Animation animation, uint lenght) CreateHideComponentsAnimation(bool isSideLabelVisible,
        bool isDisappearingAnimation = false)
    {
        var startScale = ValueSlider.BarScale;
        var startTranslation = TopButton.TranslationY;
        var startOpacity = TopButton.Opacity;
        var length = (uint)(ComponentsVisibilityAnimationDuration *
                            ((ComponentsVisibilityAnimationFinalTranslation - Math.Abs(startTranslation)) /
                             ComponentsVisibilityAnimationFinalTranslation));
        var animation = CreateComponentsVisibilityAnimation(
            startOpacity,
            ComponentsVisibilityAnimationFinalOpacity,
            startTranslation,
            ComponentsVisibilityAnimationFinalTranslation,
            startScale,
            ComponentsVisibilityAnimationFinalScale,
            isSideLabelVisible,
            isDisappearingAnimation
        );

        return (animation, length);
    }

    /// <summary>
    /// Always starts from the fully hidden values, ends at opacity 1, translation 0 and scale 1,
    /// and runs for the full 200 ms.
    /// </summary>
    public (Animation animation, uint lenght) CreateShowComponentsAnimation(bool isSideLabelVisible,
        bool isDisappearingAnimation = false)
    {
        var length = ComponentsVisibilityAnimationDuration;
        var animation = CreateComponentsVisibilityAnimation(
            ComponentsVisibilityAnimationFinalOpacity,
            1,
            ComponentsVisibilityAnimationFinalTranslation,
            ComponentsVisibilityAnimationFinalOpacity,
            ComponentsVisibilityAnimationFinalScale,
            1,
            isSideLabelVisible,
            isDisappearingAnimation
        );

        return (animation, length);
    }

    /// <summary>
    /// Builds three concurrent parts: bar scale, button translation and opacity. The top and bottom
    /// buttons move in opposite directions.
    /// </summary>
    private Animation CreateComponentsVisibilityAnimation(double startOpacity, double finalOpacity,
        double startTranslation, double finalTranslation, double startScale, double finalScale,
        bool isSideLabelVisible, bool isDisappearingAnimation)
    {
        var animation = new Animation();
        animation.WithConcurrent(v =>
            {
                ValueSlider.BarScale = v;
            },
            startScale,
            finalScale,
            easing: Easing.SinOut
        );
        animation.WithConcurrent(v =>
            {
                TopButton.TranslationY = v;
                BottomButton.TranslationY = -v;
                // Equivalent to isSideLabelVisible != isDisappearingAnimation; the label then
                // moves outward toward its own Side.
                if ((!isSideLabelVisible && isDisappearingAnimation) ||
                    (isSideLabelVisible && !isDisappearingAnimation))
                {
                    SideLabel.TranslationX = Side == Side.Left ? -v : v;
                }
            },
            startTranslation,
            finalTranslation,
            easing: Easing.SinOut
        );
        animation.WithConcurrent(v =>
            {
                TopButton.Opacity = v;
                BottomButton.Opacity = v;
                if ((!isSideLabelVisible && isDisappearingAnimation) ||
                    (isSideLabelVisible && !isDisappearingAnimation))
                {
                    SideLabel.Opacity = v;
                }
            },
            startOpacity,
            finalOpacity,
            easing: Easing.SinOut
        );

        return animation;
    }

    /// <summary>
    /// theme is true for the dark theme. Each run starts from the current ScaleY, so a release can
    /// interrupt a press smoothly.
    /// </summary>
    private void RunDisconnectedTapAnimation(TouchInteractionStatus status)
    {
        var theme = Application.Current?.RequestedTheme == AppTheme.Dark;
        var regularLightColor = Application.Current.GetResource<Color>("Theme_05_Light_Color");
        var regularDarkColor = Application.Current.GetResource<Color>("Theme_05_Dark_Color");
        var animatedLightColor = Application.Current.GetResource<Color>("Secondary_02_Light_Color");
        var animatedDarkColor = Application.Current.GetResource<Color>("Secondary_02_Dark_Color");
        var animationRate = DeviceDisplay.Current.MainDisplayInfo.GetAnimationRate();

        this.AbortAnimation(DisconnectedStateAnimationHandle);
        if (status == TouchInteractionStatus.Started)
        {
            // Example: a slider 240 high shrinks to (240 − 24) / 240 = 0.9.
            var scaleTo = (ValueSlider.Height - DisconnectedTapAnimationHeightDifference) / ValueSlider.Height;
            var pressedAnimation = CreateDisconnectedTapAnimation((ValueSlider.ScaleY, scaleTo),
                theme ? regularDarkColor : regularLightColor, theme ? animatedDarkColor : animatedLightColor);
            pressedAnimation.Commit(this, DisconnectedStateAnimationHandle, animationRate,
                DisconnectedTapAnimationDuration, null, (_, _) =>
                {
                    // Setting a theme-bound color when the animation ends lets the bar follow
                    // later theme switches, which the mixed animation color would not.
                    ValueSlider.SetAppThemeColor(VolumeSlider.BarBackgroundColorProperty, animatedLightColor,
                        animatedDarkColor);
                });
        }
        else
        {
            this.AbortAnimation(DisconnectedStateAnimationHandle);
            var releasedAnimation = CreateDisconnectedTapAnimation((ValueSlider.ScaleY, 1),
                theme ? animatedDarkColor : animatedLightColor, theme ? regularDarkColor : regularLightColor);
            releasedAnimation.Commit(this, DisconnectedStateAnimationHandle, animationRate,
                DisconnectedTapAnimationDuration, null, (_, _) =>
                {
                    ValueSlider.SetAppThemeColor(VolumeSlider.BarBackgroundColorProperty, regularLightColor,
                        regularDarkColor);
                });
        }
    }

    /// <summary>
    /// Scale and color each span the whole animation and run together; the color is mixed from one
    /// to the other as the animation runs.
    /// </summary>
    private Animation CreateDisconnectedTapAnimation((double, double) scale, Color from, Color to)
    {
        var scaleAnimation = new Animation().WithConcurrent(
            v => ValueSlider.ScaleY = v,
            scale.Item1,
            scale.Item2, easing: Easing.SinOut
        );

        var colorAnimation = new Animation().WithConcurrent(
            d =>
            {
                var color = from.MixWith(to, d);
                ValueSlider.BarBackgroundColor = color;
            },
            0,
            1, easing: Easing.SinOut
        );

        var animation = new Animation();
        animation.Add(0, 1, scaleAnimation);
        animation.Add(0, 1, colorAnimation);

        return animation;
    }

    private void DisconnectedTapAnimationDispose()
    {
        RunDisconnectedTapAnimation(TouchInteractionStatus.Completed);
    }

    /// <summary>
    /// A tap has an effect only while Disconnected.
    /// </summary>
    private void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
        if (State == VolumeControlState.Disconnected)
        {
            DisconnectedTapCommand?.Execute(null);
        }
    }

    /// <summary>
    /// Every status change from the touch behavior, which is enabled only while Disconnected,
    /// drives the press and release animation.
    /// </summary>
    private void TouchBehavior_OnInteractionStatusChanged(object sender,
        TouchInteractionStatusChangedEventArgs e)
    {
        RunDisconnectedTapAnimation(e.TouchInteractionStatus);
    }
}
