/*
 * Declares the bindable properties of a hearing-aid info view, each generated from its
 * Bindables.Maui attribute, and mirrors the view's animation and image when FlipHorizontally
 * changes. The change handler sets the same rotation on both AnimationView and ImageView, so they
 * always face the same way.
 */
using System.Diagnostics.CodeAnalysis;
using Bindables.Maui;
using CommunityToolkit.Maui.Converters;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;
using Syrora.OneApp.Module.HearingAids.UI.HearingAids.BatteryIndicator;
using Syrora.OneApp.Module.HearingAids.UI.HearingAids.Converters;
using Microsoft.Maui.Controls;
using SkiaSharp.Extended.UI.Controls;

namespace Syrora.OneApp.Module.HearingAids.UI.HearingAids;

public sealed partial class HearingAidsInfoView
{
    [BindableProperty(typeof(string))]
    public static readonly BindableProperty HiSideTextProperty;

    [BindableProperty(typeof(HearingAidBindable))]
    public static readonly BindableProperty HearingAidProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty BatteryTimeSupportedProperty;

    /// <summary>
    /// Only this property has a change callback; the other three are plain values for bindings.
    /// </summary>
    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnFlipHorizontallyPropertyChanged))]
    public static readonly BindableProperty FlipHorizontallyProperty;

    public HearingAidsInfoView()
    {
        InitializeComponent();
    }

    private static void OnFlipHorizontallyPropertyChanged(
        BindableObject bindable,
        object oldValue,
        object newValue)
    {
        // The pattern checks skip the update when the new value is not a bool, such as null.
        if (bindable is HearingAidsInfoView hearingAidsInfoView && newValue is bool isFlipped)
        {
            // Rotating 180 degrees around the Y axis mirrors both views left to right, and setting
            // it back to 0 restores them, so switching the flag off undoes the flip.
            var rotationY = isFlipped ? 180 : 0;
            hearingAidsInfoView.AnimationView.RotationY = rotationY;
            hearingAidsInfoView.ImageView.RotationY = rotationY;
        }
    }
}
