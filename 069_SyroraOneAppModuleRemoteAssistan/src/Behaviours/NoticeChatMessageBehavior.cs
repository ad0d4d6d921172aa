/*
 * Shows a chat notice each time its Text changes and hides it again five seconds later. On attach
 * the notice is made transparent and disabled, and when animating it is also pushed 15 units down.
 * Each Text change cancels running animations, enables the notice and slides and fades it into
 * view, then restarts a single timer on the injected scheduler. When that timer fires, the notice
 * slides and fades out, or just turns transparent without animation, and is disabled. Detaching
 * unhooks the handler, hides the notice and clears the reference, so a timer that fires afterwards
 * does nothing.
 */
using System;
using System.ComponentModel;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using ReactiveUI;
using ViewExtensions = Microsoft.Maui.Controls.ViewExtensions;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Behaviours;

public class NoticeChatMessageBehavior : Microsoft.Maui.Controls.Behavior<Notice>
{
    private Notice? _chatNotice;
    private const int YAnimationValue = 15;
    private const double DisplayedDuration = 5000;
    private readonly uint _animationDuration;
    private readonly bool _animate;
    private IObservable<long>? _displayedTimer;
    private IDisposable? _displayedTimerSubscription;
    private readonly IScheduler _displayedTimerScheduler;

    /// <summary>
    /// The animation duration is in milliseconds; with animate false, every show and hide sets
    /// Opacity directly and no translation is applied.
    /// </summary>
    internal NoticeChatMessageBehavior(IScheduler displayedTimerScheduler, uint animationDuration, bool animate = true)
    {
        _displayedTimerScheduler = displayedTimerScheduler;
        _animationDuration = animationDuration;
        _animate = animate;
    }

    /// <summary>
    /// Runs the timer on the ReactiveUI main-thread scheduler with 150 ms animations.
    /// </summary>
    public NoticeChatMessageBehavior() : this(RxApp.MainThreadScheduler, 150, true) // <--- Remember to add new constructor params here
    {
    }

    protected override void OnAttachedTo(Notice bindable)
    {
        _chatNotice = bindable;
        _chatNotice.Opacity = 0;

        if (_animate)
        {
            // The offset is added to the current TranslationY, but show and hide move to the
            // absolute values 0 and 15: a notice starting at 0 goes to 15 here, then to 0 when
            // shown and back to 15 when hidden.
            _chatNotice.TranslationY += YAnimationValue;
        }

        _chatNotice.IsEnabled = false;
        _chatNotice.PropertyChanged += OnChatNoticeOnPropertyChanged;
    }

    private void OnDisplayedTimerOnElapsed(long value)
    {
        if (_chatNotice is null)
        {
            return;
        }

        if (_animate)
        {
            _chatNotice.TranslateTo(0, YAnimationValue, _animationDuration, Easing.Linear);
            _chatNotice.FadeTo(0f, _animationDuration, Easing.Linear);
        }
        else
        {
            _chatNotice.Opacity = 0;
        }

        _chatNotice.IsEnabled = false;
    }

    private void OnChatNoticeOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(Notice.Text) || _chatNotice is null)
        {
            return;
        }


        // This stops a hide fade that is still running, so it does not fight the show animation
        // that follows.
        _chatNotice.CancelAnimations();
        _chatNotice.IsEnabled = true;

        if (_animate)
        {
            _chatNotice.TranslateTo(0, 0, _animationDuration, Easing.Linear);
            _chatNotice.FadeTo(1f, _animationDuration, Easing.Linear);
        }
        else
        {
            _chatNotice.Opacity = 1;
        }

        // Each text change cancels the earlier timer and starts another, so only the newest
        // message's timer hides the notice.
        _displayedTimerSubscription?.Dispose();
        // Emits once, 5000 ms after subscription, on the injected scheduler.
        _displayedTimer = Observable.Timer(TimeSpan.FromMilliseconds(DisplayedDuration), _displayedTimerScheduler);
        _displayedTimerSubscription = _displayedTimer.Subscribe(OnDisplayedTimerOnElapsed);
    }

    protected override void OnDetachingFrom(Notice bindable)
    {
        if (_chatNotice is null)
        {
            return;
        }

        _chatNotice.PropertyChanged -= OnChatNoticeOnPropertyChanged;
        _chatNotice.Opacity = 0;
        _chatNotice.IsEnabled = false;
        _chatNotice = null;
    }
}
