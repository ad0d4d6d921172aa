/*
 * Shows the alert bar. The new state and text are applied at once, then the bar slides down from
 * above while fading in, and the content below moves down by the bar's target height.
 * RunWithoutAnimation jumps straight to the same end state. It pushes the content below through
 * its top margin when that content exists, and through CurrentOffset otherwise.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

internal sealed class EnterTransition : Transition
{
    public EnterTransition(AlertBar alertBar)
        : base(alertBar)
    {
    }

    protected override string AnimationHandle => "EnterTransition";

    protected override Animation CreateAnimation(AlertBarVisualState state, string? text)
    {
        SetVisualState(state, text);

        var targetHeight = GetTargetAlertHeight(state, text);

        // Only a hidden bar is moved off its place. A visible bar, for example one part-way
        // through an exit, animates from where it is now. With a target height of 48 and
        // TranslationY 0, the bar starts at -48 with opacity 0.
        if (!AlertBar.IsVisible)
        {
            AlertBar.Opacity = 0;
            AlertBar.IsVisible = true;
            // Adjust initial position to content that should be shown
            AlertBar.TranslationY -= targetHeight;
        }

        var animation = new Animation();
        // Start values are read here, after the adjustment above, so each child animation runs
        // from the current position and opacity to the resting values.
        var translateYAnimation = new Animation(
            v => AlertBar.TranslationY = v,
            AlertBar.TranslationY,
            0,
            easing: Easing.SinOut);

        var opacityAnimation = new Animation(
            v => AlertBar.Opacity = v,
            AlertBar.Opacity,
            1,
            easing: Easing.SinOut);

        animation.Add(0, 1, CreateMoveContentBelowAnimation(targetHeight));
        animation.Add(0, 1, translateYAnimation);
        animation.Add(0, 1, opacityAnimation);

        return animation;
    }

    public override void RunWithoutAnimation(AlertBarVisualState state, string? text)
    {
        SetVisualState(state, text);

        AlertBar.IsVisible = true;
        AlertBar.TranslationY = 0;
        AlertBar.Opacity = 1;

        var alertBarHeight = GetTargetAlertHeight(state, text);

        if (AlertBar.ContentBelow is not null)
        {
            AlertBar.ContentBelow.Margin = new Thickness(0, alertBarHeight, 0, 0);
        }
        else
        {
            AlertBar.CurrentOffset = alertBarHeight;
        }
    }

    private void SetVisualState(AlertBarVisualState state, string? text)
    {
        ShowRightContent(state);

        AlertBar.AlertLabel.Text = text;

        // SetAppTheme stores both the light and dark values, so a later theme switch picks the
        // matching colour without running the transition again.
        AlertBar.SetAppTheme(
            Border.StrokeProperty,
            new Microsoft.Maui.Controls.SolidColorBrush(state?.LightStrokeColor),
            new Microsoft.Maui.Controls.SolidColorBrush(state?.DarkStrokeColor)
        );

        AlertBar.SetAppTheme(
            VisualElement.BackgroundColorProperty,
            state?.LightBackgroundColor,
            state?.DarkBackgroundColor
        );
    }
}
