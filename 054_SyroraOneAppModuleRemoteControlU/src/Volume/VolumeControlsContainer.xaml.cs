/*
 * Lays out two volume controls and their value labels, and switches them between one merged
 * control and a left/right split pair with animations. A change to IsSplit rebinds the left
 * control to the Left or Merged data and runs a composed animation. That animation hides the
 * controls' components, slides the two sides apart or together, and then shows the components
 * again. The public Show/Hide methods fade either the value labels or the whole container,
 * combined with the controls' own show/hide animations. Each family of animation runs under its
 * own handle, so starting one aborts only an earlier run of that same family.
 */
using Bindables.Maui;
using CommunityToolkit.Maui.Core.Extensions;
// using Syrora.OneApp.Extensions;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.UI.VisualLayer.Animations;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using Microsoft.Maui.Controls.Shapes;
using ReactiveUI;
using System.Windows.Input;

namespace Syrora.OneApp.Module.RemoteControl.UI.Volume;

/// <summary>
/// Custom control that holds values and visibility states of two volume controls.
/// </summary>
/// <remarks>
/// Inspite of being a <see cref="Grid"/>, it's a compound control that includes a grid inside, because generally XAML files referenced in DataTemplates used by
/// CollectionViews need Grid to be the root, it its not, the compiled bindings in the control/page source generator fails.
/// </remarks>
public partial class VolumeControlsContainer : Grid
{
    /// <summary>
    /// Durations are in milliseconds. The visibility duration is scaled by how far the current
    /// opacity is from its target, and the merge duration is scaled by how far the controls still
    /// have to slide.
    /// </summary>
    private const uint ComponentsVisibilityAnimationDuration = 300;
    private const uint MergeAnimationDuration = 200;
    /// <summary>
    /// Horizontal offset applied to each side in the split state: the left control and label move
    /// by minus this value, the right ones by plus this value.
    /// </summary>
    private const double UnmergedDistance = 56;
    /// <summary>
    /// Animation names passed to Commit and AbortAnimation. Because there are three separate
    /// handles, a split change, a component fade and a container fade can run at the same time
    /// without cancelling each other.
    /// </summary>
    private const string ComponentsVisibilityAnimationHandle = nameof(ComponentsVisibilityAnimationHandle);
    private const string VolumeControlsVisibilityAnimationHandle = nameof(VolumeControlsVisibilityAnimationHandle);
    private const string SplitAnimationHandle = nameof(SplitAnimationHandle);

    #region Properties

    /// <summary>
    /// Left Control bindable
    /// </summary>
    [BindableProperty(typeof(VolumeBindable), BindingMode = BindingMode.OneWay)]
    public static readonly BindableProperty LeftProperty;

    /// <summary>
    /// Right Control bindable
    /// </summary>
    [BindableProperty(typeof(VolumeBindable), BindingMode = BindingMode.OneWay)]
    public static readonly BindableProperty RightProperty;

    /// <summary>
    /// Merged Control bindable
    /// </summary>
    [BindableProperty(typeof(VolumeBindable), BindingMode = BindingMode.OneWay)]
    public static readonly BindableProperty MergedProperty;

    /// <summary>
    /// Volume source bindable
    /// </summary>
    [BindableProperty(typeof(VolumeSource), BindingMode = BindingMode.OneWay)]
    public static readonly BindableProperty VolumeSourceProperty;

    /// <summary>
    /// Split Requested Bindable
    /// </summary>
    [BindableProperty(typeof(bool), BindingMode = BindingMode.OneWay, OnPropertyChanged = nameof(OnIsSplitPropertyChanged))]
    public static readonly BindableProperty IsSplitProperty;

    /// <summary>
    /// Change volume command.
    /// </summary>
    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty VolumeChangeCommandProperty;

    /// <summary>
    /// Toggle mute command.
    /// </summary>
    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty MuteCommandProperty;

    /// <summary>
    /// Command to be executed when the control is disconnected.
    /// </summary>
    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty DisconnectedTapCommandProperty;

    #endregion

    #region Constructors

    public VolumeControlsContainer()
    {
        InitializeComponent();

        // Start in the merged layout with only the left control visible. This matches IsSplit's
        // default of false, so the first change to true takes the split path.
        SetVolumeControlsToMergedConfiguration();
        ShowSingleVolumeControl();
    }

    #endregion

    #region BindableProperty callback methods

    private static void OnIsSplitPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Only a bool new value triggers the animation. The returned task is not awaited here,
        // because the completion work is done inside the animation's finished callback.
        if (bindable is VolumeControlsContainer container && newValue is bool isSplitNewValue)
        {
            container.OnSplitRequestedChangedAsync(isSplitNewValue);
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Fades the value labels in and runs both controls' show animations together. Each child
    /// starts at 0 and ends at its own duration divided by the longest duration, so every part runs
    /// at its real speed inside one committed animation.
    /// </summary>
    public Task ShowComponents()
    {
        this.AbortAnimation(ComponentsVisibilityAnimationHandle);

        (Animation LeftVolumeAnimation, uint LeftAnimationDurationMs) leftMergeAnimation = VolumeControlLeft.CreateShowComponentsAnimation(IsSplit);

        (Animation RightVolumeAnimation, uint RightAnimationDurationMs) rightMergeAnimation = VolumeControlRight.CreateShowComponentsAnimation(IsSplit);

        Animation valueLabelsAnimation = CreateValueLabelsVisibilityAnimation(1, 0);

        // The label fade only covers the opacity still missing. For example, if the lower label
        // opacity is 0.4, the fade takes 300 × 0.6 = 180 ms. If the left control needs 250 ms, the
        // total is 250 ms and the labels occupy the range 0 to 0.72.
        uint valuesOpacityDurationMs = (uint)(ComponentsVisibilityAnimationDuration * (1 - Math.Min(LeftValueLabel.Opacity, RightValueLabel.Opacity)));
        uint componentsOpacityDurationMs = Math.Max(valuesOpacityDurationMs, Math.Max(leftMergeAnimation.LeftAnimationDurationMs, rightMergeAnimation.RightAnimationDurationMs));

        Animation showComponentsAnimation = new();

        // Children with zero duration are skipped. This also prevents dividing by a total of zero
        // when nothing needs to animate.
        if (leftMergeAnimation.LeftAnimationDurationMs > 0)
        {
            showComponentsAnimation.Add(0, (double)leftMergeAnimation.LeftAnimationDurationMs / componentsOpacityDurationMs, leftMergeAnimation.LeftVolumeAnimation);
        }

        if (rightMergeAnimation.RightAnimationDurationMs > 0)
        {
            showComponentsAnimation.Add(0, (double)rightMergeAnimation.RightAnimationDurationMs / componentsOpacityDurationMs, rightMergeAnimation.RightVolumeAnimation);
        }

        if (valuesOpacityDurationMs > 0)
        {
            showComponentsAnimation.Add(0, (double)valuesOpacityDurationMs / componentsOpacityDurationMs, valueLabelsAnimation);
        }

        TaskCompletionSource tcs = new();

        // The task completes from the finished callback, which runs whether the animation ends
        // normally or is aborted by a later call with the same handle.
        showComponentsAnimation.Commit(this, ComponentsVisibilityAnimationHandle,
                                       DeviceDisplay.MainDisplayInfo.GetAnimationRate(), componentsOpacityDurationMs, Easing.Linear, (_, _) => tcs.SetResult());

        return tcs.Task;
    }

    /// <summary>
    /// Mirror of ShowComponents. It fades the labels to opacity 0 while moving them 20 units down,
    /// alongside the controls' hide animations.
    /// </summary>
    public Task HideComponents()
    {
        this.AbortAnimation(ComponentsVisibilityAnimationHandle);

        (Animation LeftVolumeAnimation, uint LeftAnimationDurationMs) leftHideAnimation = VolumeControlLeft.CreateHideComponentsAnimation(IsSplit);

        (Animation RightVolumeAnimation, uint RightAnimationDurationMs) rightHideAnimation = VolumeControlRight.CreateHideComponentsAnimation(IsSplit);

        Animation valueLabelsAnimation = CreateValueLabelsVisibilityAnimation(0, 20);

        // The duration scales with the higher label opacity, so fully visible labels (opacity 1)
        // take the full 300 ms and already hidden labels take 0 ms and are skipped.
        uint valuesOpacityDurationMs = (uint)(ComponentsVisibilityAnimationDuration * Math.Max(LeftValueLabel.Opacity, RightValueLabel.Opacity));
        uint componentsOpacityDurationMs = Math.Max(valuesOpacityDurationMs, Math.Max(leftHideAnimation.LeftAnimationDurationMs, rightHideAnimation.RightAnimationDurationMs));

        Animation hideComponentsAnimation = new();

        if (leftHideAnimation.LeftAnimationDurationMs > 0)
        {
            hideComponentsAnimation.Add(0, (double)leftHideAnimation.LeftAnimationDurationMs / componentsOpacityDurationMs, leftHideAnimation.LeftVolumeAnimation);
        }

        if (rightHideAnimation.RightAnimationDurationMs > 0)
        {
            hideComponentsAnimation.Add(0, (double)rightHideAnimation.RightAnimationDurationMs / componentsOpacityDurationMs, rightHideAnimation.RightVolumeAnimation);
        }

        if (valuesOpacityDurationMs > 0)
        {
            hideComponentsAnimation.Add(0, (double)valuesOpacityDurationMs / componentsOpacityDurationMs, valueLabelsAnimation);
        }

        TaskCompletionSource tcs = new();

        hideComponentsAnimation.Commit(this, ComponentsVisibilityAnimationHandle,
                                       DeviceDisplay.MainDisplayInfo.GetAnimationRate(), componentsOpacityDurationMs, Easing.Linear, (_, _) => tcs.SetResult());

        return tcs.Task;
    }

    /// <summary>
    /// Like ShowComponents, but it fades the whole container's Opacity and brings the value labels
    /// back to their horizontal resting positions, under its own handle.
    /// </summary>
    public Task ShowVolumeControls()
    {
        this.AbortAnimation(VolumeControlsVisibilityAnimationHandle);

        (Animation LeftVolumeAnimation, uint LeftAnimationDurationMs) leftShowAnimation = VolumeControlLeft.CreateShowComponentsAnimation(IsSplit);

        (Animation RightVolumeAnimation, uint RightAnimationDurationMs) rightShowAnimation = VolumeControlRight.CreateShowComponentsAnimation(IsSplit);

        Animation showComponentsAnimation = CreateVolumeControlsVisibilityAnimation(1, 0);

        // For example, a container at opacity 0.5 takes 300 × 0.5 = 150 ms to reach full opacity,
        // unless a control's show animation is longer.
        uint overallOpacityDurationMs = (uint)(ComponentsVisibilityAnimationDuration * (1 - Opacity));
        uint controlsOpacityDurationMs = Math.Max(overallOpacityDurationMs, Math.Max(leftShowAnimation.LeftAnimationDurationMs, rightShowAnimation.RightAnimationDurationMs));

        Animation showControlsAnimation = new();

        if (leftShowAnimation.LeftAnimationDurationMs > 0)
        {
            showControlsAnimation.Add(0, (double)leftShowAnimation.LeftAnimationDurationMs / controlsOpacityDurationMs, leftShowAnimation.LeftVolumeAnimation);
        }

        if (rightShowAnimation.RightAnimationDurationMs > 0)
        {
            showControlsAnimation.Add(0, (double)rightShowAnimation.RightAnimationDurationMs / controlsOpacityDurationMs, rightShowAnimation.RightVolumeAnimation);
        }

        if (overallOpacityDurationMs > 0)
        {
            showControlsAnimation.Add(0, (double)overallOpacityDurationMs / controlsOpacityDurationMs, showComponentsAnimation);
        }

        TaskCompletionSource tcs = new();
        showControlsAnimation.Commit(this, VolumeControlsVisibilityAnimationHandle,
                                   DeviceDisplay.MainDisplayInfo.GetAnimationRate(), controlsOpacityDurationMs, Easing.Linear, (_, _) => tcs.SetResult());

        return tcs.Task;
    }

    /// <summary>
    /// Fades the whole container out and pushes the labels 20 units further outward, combined with
    /// both controls' hide animations, which are created with the extra true argument.
    /// </summary>
    public Task HideVolumeControls()
    {
        this.AbortAnimation(VolumeControlsVisibilityAnimationHandle);

        (Animation LeftVolumeAnimation, uint LeftAnimationDurationMs) leftHideAnimation = VolumeControlLeft.CreateHideComponentsAnimation(IsSplit, true);

        (Animation RightVolumeAnimation, uint RightAnimationDurationMs) rightHideAnimation = VolumeControlRight.CreateHideComponentsAnimation(IsSplit, true);

        Animation hideControlsAnimation = CreateVolumeControlsVisibilityAnimation(0, 20);

        uint overallOpacityDurationMs = (uint)(ComponentsVisibilityAnimationDuration * Opacity);
        uint controlOpacityDurationMs = Math.Max(overallOpacityDurationMs, Math.Max(leftHideAnimation.LeftAnimationDurationMs, rightHideAnimation.RightAnimationDurationMs));

        Animation hideComponentsAnimation = new();

        if (leftHideAnimation.LeftAnimationDurationMs > 0)
        {
            hideComponentsAnimation.Add(0, (double)leftHideAnimation.LeftAnimationDurationMs / controlOpacityDurationMs, leftHideAnimation.LeftVolumeAnimation);
        }

        if (rightHideAnimation.RightAnimationDurationMs > 0)
        {
            hideComponentsAnimation.Add(0, (double)rightHideAnimation.RightAnimationDurationMs / controlOpacityDurationMs, rightHideAnimation.RightVolumeAnimation);
        }

        if (overallOpacityDurationMs > 0)
        {
            hideComponentsAnimation.Add(0, (double)overallOpacityDurationMs / controlOpacityDurationMs, hideControlsAnimation);
        }

        TaskCompletionSource tcs = new();
        hideComponentsAnimation.Commit(this, VolumeControlsVisibilityAnimationHandle,
                                       DeviceDisplay.MainDisplayInfo.GetAnimationRate(), controlOpacityDurationMs, Easing.Linear, (_, _) => tcs.SetResult());

        return tcs.Task;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Runs the split or merge transition. The rebinding happens at the edge where the left control
    /// must already show, or still show, the split data: before the animation when splitting, and
    /// after it when merging.
    /// </summary>
    private Task OnSplitRequestedChangedAsync(bool isSplit)
    {
        // Aborting a running transition makes its finished callback run with cancelled set to
        // true, so it neither rebinds nor re-enables interactions. The new transition takes over
        // both of those jobs.
        this.AbortAnimation(SplitAnimationHandle);

        // Both controls ignore interactions for the whole transition and are only re-enabled in
        // the finished callback.
        VolumeControlLeft.IgnoreInteractions = true;
        VolumeControlRight.IgnoreInteractions = true;

        if (isSplit)
        {
            SetVolumeControlsToSplitConfiguration();
        }

        (Animation animation, uint durationMs) = CreateSplitChangeAnimation(isSplit);

        TaskCompletionSource tcs = new();
        animation.Commit(this, SplitAnimationHandle, DeviceDisplay.MainDisplayInfo.GetAnimationRate(), durationMs, Easing.Linear, (progress, cancelled) =>
        {
            // A cancelled run still counts as complete when its progress has reached 1 within
            // 0.001. The task completes in every case, so callers awaiting it are never left
            // waiting.
            if (!cancelled || (Math.Abs(progress - 1) < .001))
            {
                if (!isSplit)
                {
                    SetVolumeControlsToMergedConfiguration();
                }

                VolumeControlLeft.IgnoreInteractions = false;
                VolumeControlRight.IgnoreInteractions = false;
            }

            tcs.SetResult();
        });
        return tcs.Task;
    }

    /// <summary>
    /// Builds a three-phase animation: hide components, slide, then show components. Each phase
    /// gets a share of the total time proportional to its own duration. For example, with a 100 ms
    /// hide, a 200 ms slide and a 150 ms show, the total is 450 ms, the hide runs over 0 to 0.222,
    /// the slide over 0.222 to 0.667 and the show over 0.667 to 1.
    /// </summary>
    private (Animation VolumeControlsAnimation, uint VolumeControlsDurationMs) CreateSplitChangeAnimation(bool isSplit)
    {
        (Animation leftControlHideAnimation, uint leftControlHideDurationMs) = VolumeControlLeft.CreateHideComponentsAnimation(isSplit, true);
        (Animation rightControlHideAnimation, uint rightControlHideDurationMs) = VolumeControlRight.CreateHideComponentsAnimation(isSplit, true);
        if (isSplit)
        {
            // When splitting, the right control becomes visible only after the hide phase ends, so
            // it appears before the two sides slide apart.
            leftControlHideAnimation.Finished = ShowBothVolumeControls;
        }

        // The slide starts from the right control's current offset, so an interrupted transition
        // resumes without a jump. For example, splitting from 0 takes 200 × 56 / 56 = 200 ms, and
        // merging from 28 takes 200 × 28 / 56 = 100 ms.
        double currentTranslationX = VolumeControlRight.TranslationX;
        (Animation slideAnimation, uint slideDurationMs) = isSplit
            ? (new Animation(UpdateTranslation, currentTranslationX, UnmergedDistance, Easing.SinOut), (uint)((double)MergeAnimationDuration * (UnmergedDistance - currentTranslationX) / UnmergedDistance))
            : (new Animation(UpdateTranslation, currentTranslationX, 0, Easing.SinOut), (uint)((double)MergeAnimationDuration * currentTranslationX / UnmergedDistance));
        // When merging, the right control is hidden once the slide has brought it back on top of
        // the left one.
        if (!isSplit)
        {
            slideAnimation.Finished = ShowSingleVolumeControl;
        }

        (Animation leftControlShowAnimation, uint leftControlDurationMs) = VolumeControlLeft.CreateShowComponentsAnimation(isSplit);
        (Animation rightControlShowAnimation, uint rightControlDurationMs) = VolumeControlRight.CreateShowComponentsAnimation(isSplit);

        // The hide and show phases each last as long as the slower of the two controls.
        uint inContractionDurationMs = Math.Max(leftControlHideDurationMs, rightControlHideDurationMs);
        uint animationDurationMs = Math.Max(leftControlDurationMs, rightControlDurationMs);

        bool isInContractionAnimationPresent = inContractionDurationMs != 0;
        bool slideDistanceGreaterThanZero = slideDurationMs != 0;
        bool isInExpansionAnimationPresent = animationDurationMs != 0;

        uint totalDurationMs = (uint)((isInContractionAnimationPresent ? inContractionDurationMs : 0) +
                                 (slideDistanceGreaterThanZero ? slideDurationMs : 0) +
                                 (isInExpansionAnimationPresent ? animationDurationMs : 0));

        // The slide begins where the hide phase ends. inExpansionMultiplier marks where the slide
        // ends, which is also where the show phase begins. If a phase is absent, its start and end
        // fall together.
        double inContractionMultiplier = isInContractionAnimationPresent ? (double)inContractionDurationMs / totalDurationMs : 0;
        double slideMultiplier = inContractionMultiplier;
        double inExpansionMultiplier = slideDistanceGreaterThanZero ? slideMultiplier + (double)slideDurationMs / totalDurationMs : slideMultiplier;
        double inExpansionEnd = inExpansionMultiplier;

        Animation showVolumeControlsAnimation = new();

        if (isInContractionAnimationPresent)
        {
            showVolumeControlsAnimation.Add(0, inContractionMultiplier, leftControlHideAnimation);
            showVolumeControlsAnimation.Add(0, inContractionMultiplier, rightControlHideAnimation);
        }
        else if (isSplit)
        {
            // Without a hide phase, the Finished handler set on the left hide animation would
            // never run, so a near-instant callback at the start shows both controls instead.
            AddAnimationCallback(showVolumeControlsAnimation, 0, ShowBothVolumeControls);
        }

        if (slideDistanceGreaterThanZero)
        {
            showVolumeControlsAnimation.Add(slideMultiplier, inExpansionMultiplier, slideAnimation);
        }
        else if (!isSplit)
        {
            // Likewise, with no slide to carry ShowSingleVolumeControl, a callback at the slide
            // position hides the right control.
            AddAnimationCallback(showVolumeControlsAnimation, slideMultiplier, ShowSingleVolumeControl);
        }

        if (isInExpansionAnimationPresent)
        {
            // The show phase always runs to the end of the parent animation.
            showVolumeControlsAnimation.Add(inExpansionEnd, 1, leftControlShowAnimation);
            showVolumeControlsAnimation.Add(inExpansionEnd, 1, rightControlShowAnimation);
        }

        return new(showVolumeControlsAnimation, totalDurationMs);
    }

    private void ShowBothVolumeControls()
    {
        VolumeControlLeft.Show();
        VolumeControlRight.Show();
    }

    private void ShowSingleVolumeControl()
    {
        VolumeControlLeft.Show();
        VolumeControlRight.Hide();
    }

    /// <summary>
    /// Adds an empty child animation lasting 0.001 of the parent. Its Finished handler runs once
    /// the parent's progress passes that child's end, which turns a child animation into a timed
    /// callback at startTime.
    /// </summary>
    private static void AddAnimationCallback(Animation parentAnimation, double startTime, Action callback)
    {
        Animation animation = new();
        animation.Finished += callback;
        parentAnimation.Add(startTime, startTime + 0.001, animation);
    }

    /// <summary>
    /// Points the left control at the Merged data through the Root element and at the merged
    /// commands. The Side and Text values mark it as covering both sides.
    /// </summary>
    private void SetVolumeControlsToMergedConfiguration()
    {
        VolumeControlLeft.SetBinding(VolumeControl.IsMutedProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Merged) + '.' + nameof(Merged.IsMuted)
        });
        VolumeControlLeft.SetBinding(VolumeControl.MaximumProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Merged) + '.' + nameof(Merged.MaximumVolumeRange)
        });
        VolumeControlLeft.SetBinding(VolumeControl.MinimumProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Merged) + '.' + nameof(Merged.MinimumVolumeRange)
        });
        VolumeControlLeft.SetBinding(VolumeControl.StateProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Merged) + '.' + nameof(Merged.State)
        });
        VolumeControlLeft.SetBinding(VolumeControl.ValueProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Merged) + '.' + nameof(Merged.Volume)
        });
        // These command bindings take only a path with no Source, so they resolve against the left
        // control's binding context rather than Root.
        VolumeControlLeft.SetBinding(VolumeControl.MuteStateChangedCommandProperty, nameof(SoundControlViewModel.ChangeMuteMergedCommand));
        VolumeControlLeft.SetBinding(VolumeControl.VolumeStateChangedCommandProperty, nameof(SoundControlViewModel.ChangeVolumeMergedCommand));
        VolumeControlLeft.Side = Lib.InternalFramework.Side.All;
        VolumeControlLeft.Text = "";
    }

    /// <summary>
    /// Same bindings as the merged configuration, but pointing at the Left data and the per-side
    /// commands, with the left-side label text. The right control's bindings are not changed here.
    /// </summary>
    private void SetVolumeControlsToSplitConfiguration()
    {
        VolumeControlLeft.SetBinding(VolumeControl.IsMutedProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Left) + '.' + nameof(Left.IsMuted)
        });
        VolumeControlLeft.SetBinding(VolumeControl.MaximumProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Left) + '.' + nameof(Left.MaximumVolumeRange)
        });
        VolumeControlLeft.SetBinding(VolumeControl.MinimumProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Left) + '.' + nameof(Left.MinimumVolumeRange)
        });
        VolumeControlLeft.SetBinding(VolumeControl.StateProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Left) + '.' + nameof(Left.State)
        });
        VolumeControlLeft.SetBinding(VolumeControl.ValueProperty, new Binding()
        {
            Source = Root,
            Path = nameof(Left) + '.' + nameof(Left.Volume)
        });
        VolumeControlLeft.SetBinding(VolumeControl.MuteStateChangedCommandProperty, nameof(SoundControlViewModel.ChangeMuteCommand));
        VolumeControlLeft.SetBinding(VolumeControl.VolumeStateChangedCommandProperty, nameof(SoundControlViewModel.ChangeVolumeCommand));
        VolumeControlLeft.Side = Lib.InternalFramework.Side.Left;
        VolumeControlLeft.Text = Lib.UI.Translations.Strings.Common_LeftHearingAidMark;
    }

    /// <summary>
    /// Applies a mirrored horizontal offset. For example, v = 56 places the left control and label
    /// at -56 and the right ones at +56. v = 0 stacks them in the centre.
    /// </summary>
    private void UpdateTranslation(double v)
    {
        VolumeControlLeft.TranslationX = -v;
        LeftValueLabel.TranslationX = -v;
        VolumeControlRight.TranslationX = v;
        RightValueLabel.TranslationX = v;
    }

    /// <summary>
    /// v is the label offset beyond the current split position. The start value subtracts
    /// UnmergedDistance when split, so a split label resting at +56 starts at v = 0. Hiding to 20
    /// then moves the labels to -76 and +76. The container's Opacity runs concurrently over the
    /// full animation.
    /// </summary>
    private Animation CreateVolumeControlsVisibilityAnimation(double finalOpacity, double finalTranslation)
    {
        Animation animation = new();
        animation.WithConcurrent(v =>
        {
            LeftValueLabel.TranslationX = -v - (IsSplit ? UnmergedDistance : 0);
            RightValueLabel.TranslationX = v + (IsSplit ? UnmergedDistance : 0);
        }, RightValueLabel.TranslationX - (IsSplit ? UnmergedDistance : 0), finalTranslation, Easing.SinOut, 0, 1);
        animation.WithConcurrent(v => Opacity = v, Opacity, finalOpacity, Easing.SinOut, 0, 1);
        return animation;
    }

    /// <summary>
    /// Both labels share one vertical offset and one opacity. The start values come from the right
    /// label, which assumes both labels are in the same state.
    /// </summary>
    private Animation CreateValueLabelsVisibilityAnimation(double finalOpacity, double finalTranslation)
    {
        Animation animation = new();
        animation.WithConcurrent(v =>
        {
            LeftValueLabel.TranslationY = v;
            RightValueLabel.TranslationY = v;
        },
                                 RightValueLabel.TranslationY, finalTranslation, Easing.SinOut, 0, 1);
        animation.WithConcurrent(v =>
        {
            LeftValueLabel.Opacity = v;
            RightValueLabel.Opacity = v;
        },
                                 RightValueLabel.Opacity, finalOpacity, Easing.SinOut, 0, 1);
        return animation;
    }

    #endregion
}
