/*
 * Changes a visible alert bar from one state and text to another in a single animation. The
 * height, the background and stroke colours, and the offset of the content below all move to the
 * new state, while the label and right-side content dim, swap and brighten again. Colours are
 * animated as fixed values for the current theme, and the light/dark pairs are applied again when
 * the animation completes. If the bar is still partly above its place or partly transparent, for
 * example after an interrupted enter, the animation also brings it to rest.
 */
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

internal sealed class MorphTransition : Transition
{
    public MorphTransition(AlertBar alertBar)
        : base(alertBar)
    {
    }

    protected override string AnimationHandle => "MorphTransition";

    protected override Animation CreateAnimation(AlertBarVisualState state, string? text)
    {
        var compositeAnimation = new Animation();

        // Both heights are read before anything changes, so the height animation runs from the old
        // state's size to the size the new text needs.
        var startHeight = GetCurrentAlertHeight(state);
        var endHeight = GetTargetAlertHeight(state, text);

        var backgroundColorAnimation = AlertBar.CreateBackgroundColorAnimation(GetTargetBackgroundColor(state));
        var borderColorAnimation = AlertBar.CreateStrokeColorAnimation(GetTargetStrokeColor(state));

        // Dims the content to 0.4 instead of hiding it, over the first 40% of the run. Its
        // finished callback swaps in the new text and right-side content while the content is at
        // its dimmest.
        var fadeOutContentAnimation = new Animation(
            d =>
            {
                AlertBar.AlertLabel.Opacity = d;
                AlertBar.RightContainer.Opacity = d;
            },
            start: 1,
            end: 0.4,
            easing: Easing.SinOut,
            finished: () =>
            {
                AlertBar.AlertLabel.Text = text;
                ShowRightContent(state);
            });

        var fadeInContentAnimation = new Animation(
            d =>
            {
                AlertBar.AlertLabel.Opacity = d;
                AlertBar.RightContainer.Opacity = d;
            },
            start: 0.4,
            end: 1,
            easing: Easing.SinOut);

        // The position and width are captured once. Each tick lays the bar out at that origin and
        // width with only the height interpolated, for example from 48 to 72.
        var startBounds = AlertBar.Bounds;

        Rect CurrentStateBounds(double height) =>
            new(startBounds.X, startBounds.Y, startBounds.Width, height);

        var heightAnimation = new Animation(
            v =>
            {
                AlertBar.Layout(CurrentStateBounds(v));
            },
            startHeight, endHeight,
            easing: Easing.SinOut);

        compositeAnimation.Add(0, 1, CreateMoveContentBelowAnimation(endHeight));
        compositeAnimation.Add(0, 0.4, fadeOutContentAnimation);
        // Between 40% and 60% the content stays at 0.4, then it brightens back to 1 over the last
        // 40%.
        compositeAnimation.Add(0.6, 1, fadeInContentAnimation);
        compositeAnimation.Add(0, 1, backgroundColorAnimation);
        compositeAnimation.Add(0, 1, borderColorAnimation);
        compositeAnimation.Add(0, 1, heightAnimation);

        // These two animations are added only when needed, so a bar already at rest gets no extra
        // child animations.
        if (AlertBar.TranslationY < 0)
        {
            var translateYAnimation = new Animation(
                v => AlertBar.TranslationY = v,
                AlertBar.TranslationY,
                0,
                easing: Easing.SinOut);
            compositeAnimation.Add(0, 1, translateYAnimation);
        }
        if (AlertBar.Opacity < 1)
        {
            var opacityAnimation = new Animation(
                v => AlertBar.Opacity = v,
                AlertBar.Opacity,
                1,
                easing: Easing.SinOut);

            compositeAnimation.Add(0, 1, opacityAnimation);
        }

        return compositeAnimation;
    }

    public override void RunWithoutAnimation(AlertBarVisualState state, string? text)
    {
        ShowRightContent(state);

        AlertBar.AlertLabel.Text = text;
        AlertBar.IsVisible = true;
        AlertBar.TranslationY = 0;
        AlertBar.Opacity = 1;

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

        var alertBarHeight = GetTargetAlertHeight(state, text);

        var bounds = AlertBar.Bounds;

        AlertBar.Layout(new Rect(bounds.X, bounds.Y, bounds.Width, alertBarHeight));

        if (AlertBar.ContentBelow is not null)
        {
            AlertBar.ContentBelow.Margin = new Thickness(0, alertBarHeight, 0, 0);
        }
        else
        {
            // Without content below, the offset also adds the bar's top and bottom margins. A
            // 48-high bar with a margin of 8 above and 8 below gives an offset of 64.
            AlertBar.CurrentOffset = alertBarHeight + AlertBar.Margin.VerticalThickness;
        }
    }

    protected override void AfterAnimationCompleted(AlertBarVisualState state)
    {
        // The colour animations assigned fixed colours during the run, so the light/dark pairs are
        // set again here to keep following later theme changes.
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

        base.AfterAnimationCompleted(state);
    }

    private static Color GetTargetBackgroundColor(AlertBarVisualState state)
    {
        // Any theme other than Light, including the case where Application.Current is null, picks
        // the dark colour. A missing colour becomes Transparent, so the colour animation still has
        // a target.
        var color = Application.Current?.RequestedTheme == AppTheme.Light
            ? state?.LightBackgroundColor
            : state?.DarkBackgroundColor;

        return color ?? Colors.Transparent;
    }

    private static Color GetTargetStrokeColor(AlertBarVisualState state)
    {
        var color = Application.Current?.RequestedTheme == AppTheme.Light
            ? state?.LightStrokeColor
            : state?.DarkStrokeColor;

        return color ?? Colors.Transparent;
    }
}
