/*
 * Watches Android audio focus during a Vonage remote visit and pauses or resumes the visit's audio
 * and video when focus changes. The constructor builds one voice-communication focus request with
 * this object as its listener. StartListen turns on handling and asks for focus. On a grant, the
 * saved publish settings are restored. A transient loss saves the current settings, mutes
 * everything and sends an on-hold chat message. A full loss or refused request also holds the
 * visit, then hands work to the audio focus request service five seconds later.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Runtime;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;
using Application = Android.App.Application;
using Task = System.Threading.Tasks.Task;
using TaskScheduler = System.Threading.Tasks.TaskScheduler;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Android;

internal class AudioVideoFocusWatchdog : Java.Lang.Object, IAudioFocusManager, IAudioVideoInterruptionService, AudioManager.IOnAudioFocusChangeListener
{
    /// <summary>
    /// Seconds to wait after a refused focus request before calling EnqueueWork.
    /// </summary>
    private const int DelayBeforeHangInSeconds = 5;
    private readonly IAppLogger<AudioVideoFocusWatchdog> _logger;
    private readonly IVonageService _vonageService;
    private readonly ITextChatMessenger _textChatMessenger;
    private readonly IVonageOnHoldState _vonageOnHoldState;
    private IAudioFocusRequestService _audioFocusRequestService;
    private readonly ILocalizer _localizer;
    private readonly AudioManager? _audioManager;
    private readonly AudioFocusRequestClass? _focusRequest;
    /// <summary>
    /// Gates OnAudioFocusChange, so callbacks that arrive before StartListen or after StopListen
    /// are ignored.
    /// </summary>
    private bool IsListening { get; set; }
    /// <summary>
    /// Keeps RequestFocus and StopListen from interleaving; RequestFocus takes _audioFocusLocker
    /// inside this lock through ContinueRemoteVisit.
    /// </summary>
    private readonly object _audioManagerLocker = new();
    /// <summary>
    /// Keeps the save-then-mute sequence in HoldVisit and the restore sequence in
    /// ContinueRemoteVisit from mixing.
    /// </summary>
    private readonly object _audioFocusLocker = new();

    public AudioVideoFocusWatchdog(
        IAppLogger<AudioVideoFocusWatchdog> logger,
        IVonageService vonageService,
        ITextChatMessenger textChatMessenger,
        IVonageOnHoldState vonageOnHoldState,
        ILocalizer localizer,
        IAudioFocusRequestService audioFocusRequestService)
    {
        _logger = logger;
        _vonageService = vonageService;
        _textChatMessenger = textChatMessenger;
        _vonageOnHoldState = vonageOnHoldState;
        _localizer = localizer;
        // May be null; the null-conditional calls below then make RequestFocus return false and
        // StopListen abandon nothing.
        _audioManager = (AudioManager?)Application.Context.GetSystemService(Context.AudioService);
        _audioFocusRequestService = audioFocusRequestService;

        AudioAttributes? audioAttributes = new AudioAttributes.Builder()
            .SetUsage(AudioUsageKind.VoiceCommunication)?
            .SetContentType(AudioContentType.Speech)?
            .Build();

        // Returning here leaves _focusRequest null, so every RequestFocus returns false and
        // StartListen holds the visit.
        if (audioAttributes is null)
        {
            _logger.Warning("Cannot  create request for audio focus. Audio/Video focus watchdog is not properly initialized.");
            return;
        }

        // With delayed gain accepted, Android may answer Delayed, which RequestFocus treats as
        // failure; the later Gain arrives through OnAudioFocusChange. Pausing when ducked makes
        // the system report LossTransientCanDuck instead of lowering volume itself, and that case
        // holds the visit.
        _focusRequest = new AudioFocusRequestClass.Builder(AudioFocus.Gain)!
            .SetAudioAttributes(audioAttributes)!
            .SetOnAudioFocusChangeListener(this)!
            .SetAcceptsDelayedFocusGain(true)!
            .SetWillPauseWhenDucked(true)!
            .Build();
    }

    public bool RequestFocus()
    {
        lock (_audioManagerLocker)
        {
            if (_focusRequest is null)
            {
                _logger.Warning("Cannot request for audio focus. Focus request is not created.");
                return false;
            }

            _logger.LogOperationStarted("Request for audio focus has been started");

            AudioFocusRequest? requestResult = _audioManager?.RequestAudioFocus(_focusRequest);

            // Only Granted succeeds; Failed, Delayed or a null result from a missing AudioManager
            // all return false.
            if (requestResult == AudioFocusRequest.Granted)
            {
                ContinueRemoteVisit();
                _logger.LogOperationSucceeded($"Request for AudioFocus success: {requestResult}");
                return true;
            }

            _logger.LogOperationFailed($"Request for AudioFocus fail: {requestResult}");
            return false;
        }
    }

    public void OnAudioFocusChange([GeneratedEnum] AudioFocus focusChange)
    {
        _logger.Debug($"AudioFocus Changed to: {focusChange} on thread with id: {TaskScheduler.Current.Id}");
        if (IsListening)
        {
            switch (focusChange)
            {
                // Transient losses only hold the visit and wait for a later Gain callback to
                // restore it.
                case AudioFocus.LossTransientCanDuck:
                case AudioFocus.LossTransient:
                    HoldVisit();
                    break;

                // A full loss is handled like a refused start: ask again, and if refused, hold and
                // schedule the service work.
                case AudioFocus.Loss:
                case AudioFocus.None:
                    RegainFocusOrStartService();
                    break;

                case AudioFocus.Gain:
                case AudioFocus.GainTransient:
                case AudioFocus.GainTransientMayDuck:
                case AudioFocus.GainTransientExclusive:
                    ContinueRemoteVisit();
                    break;
            }
        }
    }

    /// <summary>
    /// Restores the values HoldVisit saved; a null from a Pop leaves that setting as it is.
    /// </summary>
    private void ContinueRemoteVisit()
    {
        lock (_audioFocusLocker)
        {
            if (IsAppInForeground())
            {
                // We want publisher to run as soon as possible. When app's state is "foreground" android framework will start publishing video immediately.
                bool? videoPublished = _vonageOnHoldState.PopVideoPublished();
                if (videoPublished.HasValue)
                {
                    _vonageService.IsVideoPublishingEnabled = videoPublished.Value;
                }
            }

            // When app's state is "background" android framework will ignore publishing request.
            // In case of accepted onHold (audio or video mute) then pusher must end run after view model is attached (when app's state will be changed).
            if (!IsAppInForeground())
            {
                // In the background the saved video value is left in the on-hold state and only a
                // refresh marker is pushed.
                _vonageOnHoldState.PushRefreshPending(Unit.Default);
            }

            bool? audioPublished = _vonageOnHoldState.PopAudioPublished();
            if (audioPublished.HasValue)
            {
                _vonageService.IsAudioPublishingEnabled = audioPublished.Value;
                // Subscription follows the same saved audio value as publishing.
                _vonageService.IsAudioSubscriptionEnabled = audioPublished.Value; // Reminder: Subscriptions will be mute/unmute without need to unsubscribe/subscribe.
            }
        }
    }

    private void HoldVisit()
    {
        lock (_audioFocusLocker)
        {
            // Saving must come before muting; pushing afterwards would store false and the visit
            // would stay muted on restore.
            _vonageOnHoldState.PushAudioPublished(_vonageService.IsAudioPublishingEnabled);
            _vonageOnHoldState.PushVideoPublished(_vonageService.IsVideoPublishingEnabled);
            _vonageService.IsVideoPublishingEnabled = false;
            _vonageService.IsAudioPublishingEnabled = false;
            _vonageService.IsAudioSubscriptionEnabled = false; // Reminder: Subscriptions will be mute/unmute without need to unsubscribe/subscribe.
            // Sends the chat message on every hold, including each refused regain attempt.
            NotifyHcp();
        }
    }

    private void NotifyHcp()
    {
        _textChatMessenger.SendMessage(_localizer.GetString("RemoteAssistance_ChatMessages_OnHold"));
        _logger.Debug("Warning about being on hold send to HCP");
    }

    public void StartListen()
    {
        // Set before requesting focus so a callback fired during the request is not ignored.
        IsListening = true;
        RegainFocusOrStartService();
    }

    private void RegainFocusOrStartService()
    {
        // When fail we presume that phone call active, and we are waiting for system interruption
        if (!RequestFocus())
        {
            // Runs outside _audioManagerLocker, which RequestFocus has already released.
            HoldVisit();
            // Not awaited: the method returns at once, and EnqueueWork runs on the thread pool
            // after the delay even if focus was granted in the meantime.
            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(DelayBeforeHangInSeconds));
                _audioFocusRequestService.EnqueueWork();
            });
        }
    }

    /// <summary>
    /// A second call returns early; saved on-hold settings are not restored here.
    /// </summary>
    public void StopListen()
    {
        lock (_audioManagerLocker)
        {
            if (!IsListening)
            {
                return;
            }

            IsListening = false;

            if (_focusRequest is not null)
            {
                _audioManager?.AbandonAudioFocusRequest(_focusRequest);
            }
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            StopListen();
        }
    }

    private bool IsAppInForeground()
    {
        var appProcessInfo = new ActivityManager.RunningAppProcessInfo();
        ActivityManager.GetMyMemoryState(appProcessInfo);
        // Visible counts too, so an app shown behind a dialog still restores video.
        return appProcessInfo.Importance == Importance.Foreground || appProcessInfo.Importance == Importance.Visible;
    }
}
