/*
 * Drives the waiting room and visit screen. The first navigation starts the remote session and
 * initializes the hearing-aid indicators. The constructor's pipelines turn cloud visit-status and
 * professional-connection events, the video service's reconnect flag and the in-situ exam state
 * into popups that the visit flow shows or closes. IsVisitStarted is set true only by
 * OnVisitStarted and false only by CloseSession, and it gates the professional-connection popups,
 * the in-situ popups and the ended-visit log. CloseSession is the teardown that both ending paths
 * share; it clears the request flag so a later navigation opens a new session.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using Syrora.OneApp.Module.RemoteAssistance.Core.Models;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.HiIndicators;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.InSitu;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.AudiologistConnectionStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Notifications;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

/// <summary>
/// The waiting room and the visit itself: opens the remote session when first shown, follows the
/// visit status and the professional's connection, and switches the wearer's audio and video.
/// </summary>
public class VisitViewModel : OneAppViewModel, INavigationAware, IContainBackButton
{
    /// <summary>
    /// Sensor of the performance measurement that runs from opening the waiting room until the
    /// wearer's own video shows.
    /// </summary>
    public static readonly Guid SelfViewSensorId = new("5c0f6f0e-3b1d-4c53-9a57-2f1c9d3e8a41");

    private readonly IVisitFlow _visitFlow;
    private readonly IRemoteAssistanceSessionManager _sessionManager;
    private readonly IVonageService _vonageService;
    private readonly IHiIndicatorsManager _hiIndicatorsManager;
    private readonly IOngoingVisitNotificationManager _ongoingVisitNotificationManager;
    private readonly IRemoteAssistanceEventLogger _eventLogger;
    private readonly IInSituExamStateTracker _inSituExamStateTracker;
    /// <summary>
    /// Helpers behind the indicator and stream-id properties. Unlike the constructor's pipelines
    /// they are not added to Subscriptions, so Dispose releases them directly.
    /// </summary>
    private readonly ObservableAsPropertyHelper<HIStatusIndicatorMode> _leftIndicatorStatus;
    private readonly ObservableAsPropertyHelper<HIStatusIndicatorMode> _rightIndicatorStatus;
    private readonly ObservableAsPropertyHelper<string?> _hcpStreamId;

    /// <summary>
    /// The StartSession pipeline; it is null until the first navigation and again after
    /// CloseSession disposes it.
    /// </summary>
    private IDisposable? _sessionSubscription;
    /// <summary>
    /// Set by OnNavigatedTo and cleared only by CloseSession, so repeated navigations to this page
    /// start the session once per visit.
    /// </summary>
    private bool _isSessionRequested;

    public VisitViewModel(IVisitFlow visitFlow,
                          IRemoteAssistanceSessionManager sessionManager,
                          ICloudCommunicationTracker<VisitStatusEventData> visitStatusTracker,
                          ICloudCommunicationTracker<AudiologistConnectionEventData> connectionStatusTracker,
                          IVonageService vonageService,
                          IRemoteAssistanceAudioVideoTrackers audioVideoTrackers,
                          IHiIndicatorsManager hiIndicatorsManager,
                          IOngoingVisitNotificationManager ongoingVisitNotificationManager,
                          IRemoteAssistanceEventLogger eventLogger,
                          IInSituExamStateTracker inSituExamStateTracker)
    {
        _visitFlow = visitFlow;
        _sessionManager = sessionManager;
        _vonageService = vonageService;
        _hiIndicatorsManager = hiIndicatorsManager;
        _ongoingVisitNotificationManager = ongoingVisitNotificationManager;
        _eventLogger = eventLogger;
        _inSituExamStateTracker = inSituExamStateTracker;

        // The visit counts as started from the professional's "Started" status on; replayed so the
        // page sees it whenever it subscribes.
        VisitStartedStream = visitStatusTracker
                             .Select(status => status is VisitStarted)
                             .Where(started => started)
                             .StartWith(false)
                             .Replay(1)
                             .RefCount();

        HcpHasVideoStream = audioVideoTrackers.HcpHasVideoStream;
        HcpHasVideoStreamDisabled = audioVideoTrackers.HcpHasVideoStreamDisabled;

        // OnVisitStarted runs on the thread the tracker emits on; its IsVisitStarted check turns
        // any repeated Started event into a no-op.
        visitStatusTracker
            .OfType<VisitStarted>()
            .Subscribe(_ => OnVisitStarted())
            .DisposeWith(Subscriptions);

        // An ending by the professional is handled on the main thread. EndVisitAsync logs it as
        // HCP when the visit had started and calls GoNextAsync with false.
        visitStatusTracker
            .OfType<VisitEndedByHcp>()
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectMany(_ => Observable.FromAsync(() => EndVisitAsync(EndedBy.HCP)))
            .Subscribe()
            .DisposeWith(Subscriptions);

        // The professional's lost connection shows its popup while the visit runs; the popup closes
        // once the professional is back.
        connectionStatusTracker
            .Where(status => IsVisitStarted && status is AudiologistDisconnected or AudiologistReconnecting)
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectMany(_ => Observable.FromAsync(() => _visitFlow.ShowHcpLostConnectionAsync(IsInSituMode)))
            .Subscribe()
            .DisposeWith(Subscriptions);

        // Gated on IsVisitStarted like the disconnection pipeline, so a reconnect before the visit
        // starts closes nothing.
        connectionStatusTracker
            .OfType<AudiologistConnected>()
            .Where(_ => IsVisitStarted)
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectMany(_ => Observable.FromAsync(_visitFlow.ClosePopupAsync))
            .Subscribe()
            .DisposeWith(Subscriptions);

        // The wearer's own connection: while the video session reconnects the lost-connection popup
        // shows; it closes once the session is back.
        vonageService.IsReconnecting
            .DistinctUntilChanged()
            .SkipWhile(reconnecting => !reconnecting)
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectMany(reconnecting => Observable.FromAsync(() => reconnecting
                ? _visitFlow.ShowEuLostConnectionAsync(new EuOfflineParameter(IsVisitStarted, IsInSituMode))
                : _visitFlow.ClosePopupAsync()))
            .Subscribe()
            .DisposeWith(Subscriptions);

        // The professional's in-situ exam shows its popup while the visit runs (a hearing aid left
        // unsettled asks for a restart); the popup closes itself once the exam is idle.
        inSituExamStateTracker
            .Where(state => IsVisitStarted && state is InSituExamState.InExam or InSituExamState.Corrupted)
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectMany(state => Observable.FromAsync(() => _visitFlow.ShowInSituAsync(state == InSituExamState.Corrupted)))
            .Subscribe()
            .DisposeWith(Subscriptions);

        // ToPropertyEx feeds each manager stream into its Fody-generated read-only property, which
        // raises a change notification on each new value.
        _leftIndicatorStatus = hiIndicatorsManager.LeftStatus.ToPropertyEx(this, viewModel => viewModel.LeftIndicatorStatus);
        _rightIndicatorStatus = hiIndicatorsManager.RightStatus.ToPropertyEx(this, viewModel => viewModel.RightIndicatorStatus);
        _hcpStreamId = audioVideoTrackers.HcpStreamId.ToPropertyEx(this, viewModel => viewModel.HcpStreamId);

        // Each toggle negates the current bound value. With IsAudioOn true, a tap calls
        // SetAudio(false), which stops publishing audio, sets IsAudioOn false and logs Microphone
        // off.
        ToggleAudioCommand = ReactiveCommand.Create(() => SetAudio(!IsAudioOn));
        ToggleVideoCommand = ReactiveCommand.Create(() => SetVideo(!IsVideoOn));
        GoToChatCommand = ReactiveCommand.CreateFromTask(_visitFlow.GoToChatAsync);
        // The wearer's own ending logs EndedBy.EndUser and passes true to GoNextAsync.
        EndVisitCommand = ReactiveCommand.CreateFromTask(() => EndVisitAsync(EndedBy.EndUser));
        GoBackCommand = ReactiveCommand.CreateFromTask(_visitFlow.GoBackAsync);
    }

    public IObservable<bool> VisitStartedStream { get; }

    public IObservable<bool> HcpHasVideoStream { get; }

    public IObservable<bool> HcpHasVideoStreamDisabled { get; }

    /// <summary>
    /// True from the first VisitStarted event until CloseSession; read by the connection and
    /// in-situ filters and by EndVisitAsync.
    /// </summary>
    [Reactive] public bool IsVisitStarted { get; private set; }

    /// <summary>
    /// Audio and video start on and change only through the toggles; CloseSession does not reset
    /// them.
    /// </summary>
    [Reactive] public bool IsAudioOn { get; private set; } = true;

    [Reactive] public bool IsVideoOn { get; private set; } = true;

    [ObservableAsProperty] public HIStatusIndicatorMode LeftIndicatorStatus { get; }

    [ObservableAsProperty] public HIStatusIndicatorMode RightIndicatorStatus { get; }

    [ObservableAsProperty] public string? HcpStreamId { get; }

    /// <summary>
    /// A hearing aid of the visit is in the in-situ program (the exam state is not idle).
    /// </summary>
    private bool IsInSituMode => _inSituExamStateTracker.InSituState != InSituExamState.Idle;

    public ICommand ToggleAudioCommand { get; }

    public ICommand ToggleVideoCommand { get; }

    public ICommand GoToChatCommand { get; }

    public ICommand EndVisitCommand { get; }

    public ICommand GoBackCommand { get; }

    /// <summary>
    /// The first time the waiting room shows, the remote session is opened; a version the clinic
    /// cannot serve asks for an app update, any other failure ends the visit through the
    /// something-went-wrong popup.
    /// </summary>
    public void OnNavigatedTo()
    {
        // The session is already requested for this visit, so showing the page again restarts
        // nothing.
        if (_isSessionRequested)
        {
            return;
        }

        // Set before starting, so any later call returns above until CloseSession clears it.
        _isSessionRequested = true;
        // The indicators are initialized once per session here and disposed in CloseSession.
        _hiIndicatorsManager.Initialize();
        // Each StartSession result is matched on the main thread. Success does nothing,
        // MismatchHcpHasGreaterVersion opens the update-app popup, and any other error opens the
        // something-went-wrong popup with CloseSession handed to it.
        _sessionSubscription = _sessionManager
            .StartSession()
            .ObserveOn(RxApp.MainThreadScheduler)
            .SelectMany(result => Observable.FromAsync(() => result.Match(
                _ => System.Threading.Tasks.Task.CompletedTask,
                error => error == SessionError.MismatchHcpHasGreaterVersion
                    ? _visitFlow.ShowUpdateAppAsync()
                    : _visitFlow.ShowSomethingWentWrongAsync(CloseSession))))
            .Subscribe();
    }

    private void OnVisitStarted()
    {
        // Guards against a second Started event, so the started log and the ongoing-visit
        // notification happen once per session.
        if (IsVisitStarted)
        {
            return;
        }

        IsVisitStarted = true;
        _eventLogger.LogVisitStartedEvent();
        // WhenAnyValue emits the current IsAudioOn and then each change, so the notification
        // receives the microphone state and its later changes.
        _ongoingVisitNotificationManager.DisplayNotification(this.WhenAnyValue(viewModel => viewModel.IsAudioOn));
    }

    private void SetAudio(bool isOn)
    {
        // The video service is switched before the bound property and the log, so if the setter
        // throws, IsAudioOn and the log keep the old state.
        _vonageService.IsAudioPublishingEnabled = isOn;
        IsAudioOn = isOn;
        _eventLogger.LogVisitAudioVideoSwitchEvent(AudioVideoButton.Microphone, isOn);
    }

    private void SetVideo(bool isOn)
    {
        _vonageService.IsVideoPublishingEnabled = isOn;
        IsVideoOn = isOn;
        _eventLogger.LogVisitAudioVideoSwitchEvent(AudioVideoButton.Camera, isOn);
    }

    private async System.Threading.Tasks.Task EndVisitAsync(EndedBy endedBy)
    {
        // Only a started visit logs its end; leaving from the waiting room closes the session
        // without a log.
        if (IsVisitStarted)
        {
            _eventLogger.LogVisitEndedEvent(endedBy);
        }

        CloseSession();
        // True marks an ending by the wearer, false one by the professional.
        await _visitFlow.GoNextAsync(endedBy == EndedBy.EndUser);
    }

    /// <summary>
    /// Teardown shared by both ending paths: the notification, the indicators, the in-situ state,
    /// then the session pipeline. The flags reset last, so a later navigation opens a new session
    /// and the connection and in-situ filters stop passing events.
    /// </summary>
    private void CloseSession()
    {
        _ongoingVisitNotificationManager.RemoveNotification();
        _hiIndicatorsManager.Dispose();
        _inSituExamStateTracker.CleanAfterVisit();
        _sessionSubscription?.Dispose();
        _sessionSubscription = null;
        _isSessionRequested = false;
        IsVisitStarted = false;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // Releases what was not added to Subscriptions: the session pipeline and the three
            // property helpers.
            _sessionSubscription?.Dispose();
            _leftIndicatorStatus.Dispose();
            _rightIndicatorStatus.Dispose();
            _hcpStreamId.Dispose();
        }
    }
}
