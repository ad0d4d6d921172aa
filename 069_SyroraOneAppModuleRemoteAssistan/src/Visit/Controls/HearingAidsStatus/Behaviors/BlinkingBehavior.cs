/*
 * Makes the attached view pulse its opacity while IsBlinking is true. Attaching builds a looping
 * fade animation, and both attaching and each IsBlinking change go through SetTheAnimation, which
 * either starts the animation under a fixed key or aborts it.
 */
using System.CodeDom.Compiler;
using Bindables.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Visit.Controls.HearingAidsStatus.Behaviors;

public partial class BlinkingBehavior : Behavior<View>
{
    private const int BlinkDurationTime = 1100;
    private const string AnimationKey = "BlinkingAnimation";

    private Animation _blinkingAnimation;
    private View _element;

    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnIsBlinkingPropertyChanged))]
    public static readonly BindableProperty IsBlinkingProperty;

    protected override void OnAttachedTo(View bindable)
    {
        _element = bindable;
        // Each cycle fades from 1.0 to 0.2 in its first half and back in its second half, so a
        // 1100 ms cycle spends 550 ms on each.
        Animation fadeInAnimation = new(p => _element!.Opacity = p, 0.2, 1.0, Easing.Linear);
        Animation fadeOutAnimation = new(p => _element!.Opacity = p, 1.0, 0.2, Easing.Linear);
        _blinkingAnimation = new();
        _blinkingAnimation.Add(0, 0.5, fadeOutAnimation);
        _blinkingAnimation.Add(0.5, 1.0, fadeInAnimation);

        SetTheAnimation();
    }

    private static void OnIsBlinkingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is BlinkingBehavior thisBlinker)
        {
            thisBlinker.SetTheAnimation();
        }
    }

    private void SetTheAnimation()
    {
        if (_element is null)
        {
            return;
        }

        if (IsBlinking)
        {
            TurnOnBlinkingAnimation();
        }
        else
        {
            TurnOffBlinkingAnimation();
        }
    }

    private void TurnOnBlinkingAnimation()
    {
        // The repeat callback returns true, so the animation loops until it is aborted by
        // AnimationKey.
        _blinkingAnimation?.Commit(
            _element!,
            AnimationKey,
            16,
            BlinkDurationTime,
            null,
            null,
            () => true);
    }

    private void TurnOffBlinkingAnimation()
    {
        if (_element is null)
        {
            return;
        }

        _element!.AbortAnimation(AnimationKey);
        // Aborting leaves the opacity where the cycle stopped, so it is reset here.
        _element.Opacity = 1;
    }
}
