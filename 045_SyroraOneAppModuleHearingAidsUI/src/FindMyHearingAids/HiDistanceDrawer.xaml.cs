/*
 * A drawer that collapses and expands its content by animating the content's HeightRequest
 * whenever IsExpanded changes, for example when the header is tapped. While an animation runs,
 * _isAnimating is set, and the shadow updates for the two scroll views are skipped. The expanded
 * height is measured once and then reused. Only a FindMyHearingAidsViewModel or null is accepted
 * as the binding context.
 */
using System.Diagnostics.CodeAnalysis;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

[SuppressMessage("Maintainability", "CA1515:Consider making public types internal")]
public partial class HiDistanceDrawer : Border
{
    private const string ShowAnimationName = "ShowAnimationName";
    private const uint ShowAnimationLength = 100;
    private const bool DefaultIsExpanded = false;

    /// <summary>
    /// Set for the length of each height animation and cleared in its finished callback, so that
    /// UpdateShadowVisibility does not read sizes that are still changing.
    /// </summary>
    private volatile bool _isAnimating = false;

    /// <summary>
    /// Null until the first expansion measures the content; after that the cached value is used for
    /// every later expansion.
    /// </summary>
    private double? ContentHeight { get; set; }

    [BindableProperty(typeof(bool), DefaultValueField = nameof(DefaultIsExpanded), OnPropertyChanged = nameof(IsExpandedChanged))]
    public static readonly BindableProperty IsExpandedProperty;

    public HiDistanceDrawer()
    {
        InitializeComponent();
    }

    private static void IsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is HiDistanceDrawer hiDistanceDrawer && newValue is bool boolValue)
        {
            // False runs AnimateShowDrawer, which shrinks the content to height 0, and true runs
            // AnimateHideDrawer, which grows it to the measured height.
            if (boolValue == false)
            {
                AnimateShowDrawer(hiDistanceDrawer);
            }
            else if (boolValue == true)
            {
                AnimateHideDrawer(hiDistanceDrawer);
            }
        }
    }

    private static void AnimateShowDrawer(HiDistanceDrawer drawer)
    {
        // Cancelling any running animation first stops two animations from writing HeightRequest
        // at once; starting from the current Height lets a collapse continue smoothly from partway
        // through an expansion.
        drawer.DrawerContent.CancelAnimations();
        drawer._isAnimating = true;
        new Animation(
            v => drawer.DrawerContent.HeightRequest = v,
            drawer.DrawerContent.Height,
            0,
            easing: Easing.Linear)
            .Commit(drawer.DrawerContent, ShowAnimationName, DeviceDisplay.MainDisplayInfo.GetAnimationRate(), ShowAnimationLength, finished: (_, _) =>
            {
                drawer._isAnimating = false;
            });
    }

    private static void AnimateHideDrawer(HiDistanceDrawer drawer)
    {
        drawer.DrawerContent.CancelAnimations();
        // The content is measured at the container's width with unbounded height to get its full
        // natural height; ??= means this measurement happens only once.
        drawer.ContentHeight ??= drawer.DrawerContent.Measure(drawer.Container.Width, double.PositiveInfinity).Height;
        // Setting the height to 0 first makes the expansion always start from fully collapsed.
        drawer.DrawerContent.HeightRequest = 0;
        drawer._isAnimating = true;
        new Animation(
            v => drawer.DrawerContent.HeightRequest = v,
            0,
            drawer.ContentHeight.Value,
            easing: Easing.Linear)
            .Commit(drawer.DrawerContent, ShowAnimationName, DeviceDisplay.MainDisplayInfo.GetAnimationRate(), ShowAnimationLength, finished: (_, _) =>
            {
                drawer._isAnimating = false;
            });
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // A null context is allowed, so the control can be detached; any other view model type
        // throws.
        if (BindingContext is not null and not FindMyHearingAidsViewModel)
        {
            throw new NotSupportedException("This control is only supposed to be used within FindMyHearingAidsView");
        }
    }

    private void ChangeDrawerState(object sender, EventArgs e)
    {
        IsExpanded = !IsExpanded;
    }

    private void LeftScroll_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ScrollLeft.ContentSize) || e.PropertyName == nameof(ScrollLeft.ScrollY))
        {
            UpdateShadowVisibility(ScrollLeft, ShadowLeft);
        }
    }

    private void RightScroll_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ScrollRight.ContentSize) || e.PropertyName == nameof(ScrollRight.ScrollY))
        {
            UpdateShadowVisibility(ScrollRight, ShadowRight);
        }
    }

    // Updates shadow visibility based on scroll position and content size.
    // Hides the shadow when the content fits and fades it out as the bottom of the scroll view is approached.
    // Skips updates while animating or if the scroll view or shadow has invalid dimensions.
    private void UpdateShadowVisibility(ScrollView scroll, VisualElement shadow)
    {
        // A zero or negative size means layout has not finished yet, so the opacity is left
        // unchanged.
        if (_isAnimating || scroll.Height <= 0 || scroll.ContentSize.Height <= 0 || shadow.Height <= 0)
        {
            return;
        }

        var notFittingContentHeight = scroll.ContentSize.Height - scroll.Height;
        // Content that overflows by 1 unit or less counts as fitting, so the shadow is hidden.
        shadow.Opacity = notFittingContentHeight > 1 ? CalculateProportionalOpacity(notFittingContentHeight, scroll.ScrollY, shadow.Height) : 0;
    }

    private double CalculateProportionalOpacity(double notFittingContentHeight, double scrollPosition, double shadowHeight)
    {
        // Calculate how much content remains to be scrolled
        var remainingToScroll = notFittingContentHeight - scrollPosition;

        // Normalize against shadow height
        return Math.Clamp(remainingToScroll / shadowHeight, 0, 1);
    }

    private void HeaderTapped(object sender, EventArgs e)
    {
        // Tapping the header behaves the same as the drawer's own toggle handler.
        ChangeDrawerState(sender, e);
    }
}
