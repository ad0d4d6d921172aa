/*
 * Hides the alert bar by sliding it up by its current height while fading it out and returning the
 * content below to zero offset. The bar is made invisible only after the animation completes, so
 * the slide and fade stay visible. RunWithoutAnimation sets the same hidden end state at once.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

internal sealed class ExitTransition : Transition
{
    public ExitTransition(AlertBar alertBar)
        : base(alertBar)
    {
    }

    protected override string AnimationHandle => "ExitTransition";

    protected override void AfterAnimationCompleted(AlertBarVisualState state)
    {
        AlertBar.IsVisible = false;
    }

    protected override Animation CreateAnimation(AlertBarVisualState state, string? text)
    {
        var animation = new Animation();
        // Example: a 48-high bar at TranslationY 0 and opacity 1 ends at TranslationY -48 and
        // opacity 0.
        var height = GetCurrentAlertHeight(state);

        var translateYAnimation = new Animation(
            v => AlertBar.TranslationY = v,
            AlertBar.TranslationY,
            -height,
            easing: Easing.SinOut);

        var opacityAnimation = new Animation(
            v => AlertBar.Opacity = v,
            AlertBar.Opacity,
            0,
            easing: Easing.SinOut);
        animation.Add(0, 1, CreateMoveContentBelowAnimation(0));
        animation.Add(0, 1, translateYAnimation);
        animation.Add(0, 1, opacityAnimation);

        return animation;
    }

    public override void RunWithoutAnimation(AlertBarVisualState state, string? text)
    {
        AlertBar.IsVisible = false;

        var alertBarHeight = GetCurrentAlertHeight(state);

        // The bar is placed above its own position by its height, which is the same end position
        // the animated exit reaches.
        AlertBar.TranslationY = -alertBarHeight;
        AlertBar.Opacity = 0;

        if (AlertBar.ContentBelow is not null)
        {
            AlertBar.ContentBelow.Margin = new Thickness(0);
        }
        else
        {
            AlertBar.CurrentOffset = 0;
        }
    }
}
