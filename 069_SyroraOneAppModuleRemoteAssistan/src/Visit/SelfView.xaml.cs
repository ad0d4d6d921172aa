/*
 * Hosts the local participant's self view as a Grid whose bindable flags drive its look. The video
 * and mic flags share one handler that puts the dimmingBox element into one visual state, worked
 * out from both current values. The round-corner flag sets or clears a clip based on the view's
 * current size. The running flag switches the background between a theme color and transparent.
 * FadeMaskOut fades the videoMask element away.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Microsoft.Maui.Controls.Shapes;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit;

public sealed partial class SelfView : Grid
{
    /// <summary>
    /// Video and mic use the same change handler, so changing either one re-evaluates both flags
    /// together.
    /// </summary>
    public static readonly BindableProperty IsVideoOffProperty =
        BindableProperty.Create(nameof(IsVideoOff), typeof(bool), typeof(SelfView),
            propertyChanged: OnIsVideoAudioPropertyChanged);

    public static readonly BindableProperty IsMicOffProperty =
        BindableProperty.Create(nameof(IsMicOff), typeof(bool), typeof(SelfView),
            propertyChanged: OnIsVideoAudioPropertyChanged);

    /// <summary>
    /// No change callback is registered, so this property only stores its value for bindings.
    /// </summary>
    public static readonly BindableProperty IsOverlayDisplayableProperty =
        BindableProperty.Create(nameof(IsOverlayDisplayable), typeof(bool), typeof(SelfView));

    public static readonly BindableProperty IsRoundCornerCroppedProperty =
        BindableProperty.Create(nameof(IsRoundCornerCropped), typeof(bool), typeof(SelfView),
                                propertyChanged: OnIsRoundCornerCroppedPropertyChanged);

    /// <summary>
    /// OneWayToSource by default, so a value set on the view is pushed to the bound source instead
    /// of the other way round.
    /// </summary>
    public static readonly BindableProperty IsSelfVideoViewRunningProperty =
        BindableProperty.Create(nameof(IsSelfVideoViewRunning), typeof(bool), typeof(SelfView),
            defaultBindingMode: BindingMode.OneWayToSource, propertyChanged: OnIsSelfVideoViewRunningPropertyChanged);
    
    public SelfView()
    {
        InitializeComponent();
    }

    public bool IsVideoOff
    {
        get => (bool)GetValue(IsVideoOffProperty);
        set => SetValue(IsVideoOffProperty, value);
    }

    public bool IsMicOff
    {
        get => (bool)GetValue(IsMicOffProperty);
        set => SetValue(IsMicOffProperty, value);
    }

    public bool IsOverlayDisplayable
    {
        get => (bool)GetValue(IsOverlayDisplayableProperty);
        set => SetValue(IsOverlayDisplayableProperty, value);
    }

    public bool IsRoundCornerCropped
    {
        get => (bool)GetValue(IsRoundCornerCroppedProperty);
        set => SetValue(IsRoundCornerCroppedProperty, value);
    }

    public bool IsSelfVideoViewRunning
    {
        get => (bool)GetValue(IsSelfVideoViewRunningProperty);
        set => SetValue(IsSelfVideoViewRunningProperty, value);
    }

    private static void OnIsSelfVideoViewRunningPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not SelfView view)
            return;

        // Only a true value applies the light/dark theme color; false makes the view transparent.
        if (newValue is true)
            view.SetAppThemeBackgroundColor("Theme_01_Light_Color", "Theme_01_Dark_Color");
        else
            view.BackgroundColor = Colors.Transparent;
    }

    private static void OnIsVideoAudioPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not SelfView selfView)
            return;

        // Video off takes precedence: with both flags true the state is "VideoOff", and "AudioOff"
        // applies only while video is on.
        if (selfView is not null && selfView.IsVideoOff)
            VisualStateManager.GoToState(selfView.dimmingBox, "VideoOff");
        else if (selfView is not null && selfView.IsMicOff)
            VisualStateManager.GoToState(selfView.dimmingBox, "AudioOff");
        else
            VisualStateManager.GoToState(selfView.dimmingBox, "On");
    }

    private static void OnIsRoundCornerCroppedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is not SelfView selfView || newValue is not bool isRoundCornerCropped)
            return;

        // The 6-unit rounded rectangle uses Width and Height as they are when the flag changes and
        // is not rebuilt on resize.
        var clipFigure = isRoundCornerCropped
            ? new RoundRectangleGeometry(new CornerRadius(6), new Rect(0, 0, selfView.Width, selfView.Height))
            : null;

        selfView.Clip = clipFigure;
    }

    public void FadeMaskOut()
    {
        // Fades videoMask's opacity to 0 over 250 ms and returns without waiting for the animation
        // to finish.
        videoMask.FadeTo(0, 250);
    }
}
