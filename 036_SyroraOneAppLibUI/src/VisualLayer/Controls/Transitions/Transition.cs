/*
 * Base for alert bar transitions. Run either commits a subclass-built animation on the AlertBar
 * under the subclass's handle or applies the end state at once. Cancel aborts that same handle.
 * Shared helpers measure the current and target bar height, using a hidden ghost label for text,
 * and switch the right-hand area between icon, spinner, toggle and nothing.
 */
using Microsoft.Maui.Devices;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Microsoft.Maui.Graphics;
using Animation = Microsoft.Maui.Controls.Animation;
using AnimationExtensions = Microsoft.Maui.Controls.AnimationExtensions;
using VisualElement = Microsoft.Maui.Controls.VisualElement;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls.Transitions;

internal abstract class Transition
{
    /// <summary>
    /// Milliseconds that every committed animation lasts.
    /// </summary>
    private const uint AnimationDuration = 500;
    /// <summary>
    /// This fallback width is used while RightContainer has no laid-out width yet.
    /// </summary>
    private const double RightContainerWidthRequest = 56;
    /// <summary>
    /// Every computed bar height is capped at this value.
    /// </summary>
    private const double MaxAlertBarHeight = 100;

    /// <summary>
    /// Created on first measurement and reused. Its font settings are copied from AlertLabel only
    /// at that point.
    /// </summary>
    private Label? _ghostLabel;

    protected AlertBar AlertBar { get; }

    protected abstract string AnimationHandle { get; }

    protected Transition(AlertBar alertBar)
    {
        AlertBar = alertBar;
    }

    public virtual Task Run(AlertBarUiDescription? description, bool animated)
    {
        // A null description means a null state and empty text.
        AlertBarVisualState? state = description?.VisualState;
        var text = description?.Message ?? string.Empty;

        if (animated)
        {
            Animation? animation = CreateAnimation(state, text);
            // A null animation means there is nothing to animate, so AfterAnimationCompleted is
            // skipped and the call finishes immediately.
            if (animation is null)
            {
                return Task.CompletedTask;
            }

            var cts = new TaskCompletionSource();
            // The frame interval follows the main display, for example 17 ms at 60 Hz across the
            // 500 ms duration.
            animation.Commit(AlertBar, AnimationHandle, DeviceDisplay.Current.MainDisplayInfo.GetAnimationRate(), AnimationDuration,
                finished: (progress, cancelled) =>
                {
                    // The task completes even on cancel, so awaiting callers are never left
                    // hanging.
                    // Only animate state change for the last step (when animation finish completely, or when animation was cancelled but progress mostly finished)
                    if (cancelled && Math.Abs(progress - 1) >= 0.001)
                    {
                        cts.SetResult();
                        return;
                    }

                    AfterAnimationCompleted(state);
                    cts.SetResult();
                });

            return cts.Task;
        }
        else
        {
            // Applies the final state synchronously.
            RunWithoutAnimation(state, text);
            return Task.CompletedTask;
        }
    }

    public virtual void Cancel()
    {
        AnimationExtensions.AbortAnimation(AlertBar, AnimationHandle);
    }

    /// <summary>
    /// This hook runs only after a full or nearly full animation, and it does nothing by default.
    /// </summary>
    protected virtual void AfterAnimationCompleted(AlertBarVisualState? state) { }

    protected Animation CreateMoveContentBelowAnimation(double targetAlertHeight)
    {
        // Example: a target height of 60 with top and bottom margins of 8 animates to 76.
        var contentOffsetWithMarginOfAlert = targetAlertHeight + AlertBar.Margin.VerticalThickness;
        if (AlertBar.ContentBelow != null)
        {
            // This replaces ContentBelow's whole margin, so its left, right and bottom margins
            // become 0.
            return new Animation(d => { AlertBar.ContentBelow.Margin = new Thickness(0, d, 0, 0); },
                AlertBar.ContentBelow.Margin.Top, contentOffsetWithMarginOfAlert, Easing.SinOut);
        }
        else
        {
            // Without ContentBelow, the offset goes to the bar's CurrentOffset instead.
            return new Animation(d => { AlertBar.CurrentOffset = d; }, AlertBar.CurrentOffset, contentOffsetWithMarginOfAlert,
                Easing.SinOut);
        }
    }

    public abstract void RunWithoutAnimation(AlertBarVisualState? state, string text);

    protected abstract Animation? CreateAnimation(AlertBarVisualState? state, string text);

    // - Helpers
    // Actual alert bar height
    protected double GetCurrentAlertHeight(AlertBarVisualState? state)
    {
        // Uses the laid-out height, and measures the label's current text only when the bar has
        // not been laid out yet.
        return GetAlertBarHeight(state, AlertBar.AlertLabel.Text, false);
    }

    // Target alert bar height
    protected double GetTargetAlertHeight(AlertBarVisualState? state, string targetText)
    {
        return GetAlertBarHeight(state, targetText, true);
    }

    private double GetAlertBarHeight(AlertBarVisualState? state, string text, bool shouldMeasure = false)
    {
        // A height below 0 means no layout has happened.
        double height = AlertBar.Height;

        if (height < 0 || shouldMeasure)
        {
            double rightElementHeight = CalculateRightContentHeight(state);
            double labelHeight = CalculateLabelHeight(state, text) + AlertBar.AlertLabel.Margin.VerticalThickness;

            // Example: a label of 40 plus 8 margin and an icon of 32 give 48. A label of 120 gives
            // 128, which is capped to 100.
            height = Math.Max(rightElementHeight, labelHeight);
        }

        return Math.Min(MaxAlertBarHeight, height);
    }

    private double CalculateLabelHeight(AlertBarVisualState? state, string text)
    {
        var p = AlertBar.AlertLabel;
        _ghostLabel ??= new Label
        {
            FontAttributes = p.FontAttributes,
            FontFamily = p.FontFamily,
            FontSize = p.FontSize,
            TextDecorations = p.TextDecorations,
            TextTransform = p.TextTransform,
            Style = p.Style,
            LineHeight = p.LineHeight,
            LineBreakMode = p.LineBreakMode,
            Margin = p.Margin,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            IsVisible = false
        };

        _ghostLabel.Text = text;
        // The ghost label sits in the content grid only for the Measure call and is removed right
        // after.
        AlertBar.AlertContent.Add(_ghostLabel, 0, 0);

        double widthConstraint = CalculateLabelWidthConstraint(state);
        // An unlimited height lets wrapped text report its full multi-line height.
        double height = _ghostLabel.Measure(widthConstraint, double.PositiveInfinity).Height;
        AlertBar.AlertContent.Remove(_ghostLabel);

        return height;
    }

    private double CalculateLabelWidthConstraint(AlertBarVisualState? state)
    {
        // alert bar width
        double width = AlertBar.Width;
        if (width < 0)
        {
            // Before layout, this falls back to the parent's width minus the bar's margins. It
            // uses 0 when the parent is missing or is not a VisualElement.
            width = (AlertBar.Parent as VisualElement)?.Width - AlertBar.Margin.HorizontalThickness ?? 0;
        }
        // right container width
        double rightContainerWidth = AlertBar.RightContainer.Width > 0 ? AlertBar.RightContainer.Width : RightContainerWidthRequest;
        // Space for the right container is reserved for every state except NoIcon, including a
        // null state.
        double rightContainerFixedWidth = state is not NoIconAlertBarVisualState ? rightContainerWidth + AlertBar.RightContainer.Margin.HorizontalThickness : 0;

        // Example: 360 - (56 + 8) - 16 - 1 * 2 = 278.
        double widthConstraint = width
                                 - rightContainerFixedWidth
                                 - AlertBar.AlertLabel.Margin.HorizontalThickness
                                 - (AlertBar.StrokeThickness * 2);


        return widthConstraint;
    }

    /// <summary>
    /// NoIcon, null and other states add no right-side height.
    /// </summary>
    private double CalculateRightContentHeight(AlertBarVisualState? state) => state switch
    {
        IconAlertBarVisualState _ => GetHeightOfRightComponent(AlertBar.AlertIcon),
        LoadingAlertBarVisualState _ => GetHeightOfRightComponent(AlertBar.AlertSpinner),
        ToggleAlertBarVisualState _ => GetHeightOfRightComponent(AlertBar.AlertToggle),
        _ => 0
    };

    private double GetHeightOfRightComponent(View rightElement)
    {
        double height = rightElement.Height;

        if (height < 0)
        {
            double rightContainerWidth = AlertBar.RightContainer.Width > 0 ? AlertBar.RightContainer.Width : RightContainerWidthRequest;
            // An element that has not been laid out is measured against the container width plus
            // its horizontal margin.
            height = rightElement.Measure(
                rightContainerWidth + AlertBar.RightContainer.Margin.HorizontalThickness,
                double.PositiveInfinity
            ).Height;
        }
        return height + rightElement.Margin.VerticalThickness;
    }

    protected void ShowRightContent(AlertBarVisualState? state)
    {
        // NoIcon hides the container, while a null or unknown state changes nothing.
        Action<AlertBarVisualState?> changeContentAction = state switch
        {
            IconAlertBarVisualState _ => ShowIcon,
            LoadingAlertBarVisualState _ => ShowSpinner,
            ToggleAlertBarVisualState _ => ShowToggle,
            NoIconAlertBarVisualState _ => _ => HideRightContainer(),
            _ => _ => { }
        };

        changeContentAction(state);
    }

    private void ShowSpinner(AlertBarVisualState? state)
    {
        ShowRightContainer();
        AlertBar.AlertSpinner.SetAppTheme(TintedImage.TintColorProperty, state?.LightStrokeColor, state?.DarkStrokeColor);
        AlertBar.AlertSpinner.IsRunning = true;

        // Only one right-side element stays active: the toggle fades out, the icon image is
        // cleared and the icon stops taking input.
        AlertBar.AlertToggle.Opacity = 0;
        AlertBar.AlertIcon.Source = null;
        AlertBar.AlertIcon.InputTransparent = true;
    }

    private void ShowToggle(AlertBarVisualState? state)
    {
        ShowRightContainer();

        AlertBar.AlertSpinner.IsRunning = false;

        AlertBar.AlertToggle.Opacity = 1;
        AlertBar.AlertIcon.Source = null;
        AlertBar.AlertIcon.InputTransparent = true;

        // Runs after the container is shown, so the toggle is repositioned within its visible
        // column.
        AlertBar.AdjustTogglePosition();
    }

    private void ShowIcon(AlertBarVisualState? state)
    {
        // The switch only reaches this method with an icon state, so the cast always succeeds
        // there.
        if (state is not IconAlertBarVisualState iconState)
        {
            return;
        }
        ShowRightContainer();
        AlertBar.AlertIcon.SetAppTheme(TintedImage.TintColorProperty, iconState.LightStrokeColor, iconState.DarkStrokeColor);
        AlertBar.AlertIcon.SetAppThemeImage(iconState.IconSourceId);
        AlertBar.AlertIcon.InputTransparent = true;

        AlertBar.AlertSpinner.IsRunning = false;

        AlertBar.AlertToggle.Opacity = 0;
    }

    private void ShowRightContainer()
    {
        AlertBar.RightContainer.Opacity = 1;
        AlertBar.RightContainer.InputTransparent = false;
        // The shown container sits in column 1. Hiding moves it back to column 0 and makes it
        // invisible and input-transparent.
        Grid.SetColumn(AlertBar.RightContainer, 1);
    }

    private void HideRightContainer()
    {
        AlertBar.RightContainer.Opacity = 0;
        AlertBar.RightContainer.InputTransparent = true;
        Grid.SetColumn(AlertBar.RightContainer, 0);
    }
}
