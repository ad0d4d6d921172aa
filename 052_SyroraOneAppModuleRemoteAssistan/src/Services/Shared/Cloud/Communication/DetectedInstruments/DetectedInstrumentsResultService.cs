/*
 * Reports the detection state of the current session's hearing instruments to the cloud once.
 * Start builds an Rx chain in which the visit state decides whether to send an empty result or one
 * derived from the session state. The detected instruments service then sends that result.
 * GetLocalDetectionResult reduces the session state to a single LocalDetectionResult.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.ChannelCommunicationEvents.VisitStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.DetectedInstruments;

internal class DetectedInstrumentsResultService : IDetectedInstrumentsResultService
{
    private readonly IDetectedInstrumentsService _detectedInstrumentsService;

    private readonly ISessionStateTracker _halSessionStateTracker;
    private readonly IAppLogger<DetectedInstrumentsResultService> _logger;

    private readonly ICloudCommunicationTracker<VisitStatusEventData> _visitStatusTracker;

    public DetectedInstrumentsResultService(
        ICloudCommunicationTracker<VisitStatusEventData> visitStatusTracker,
        IDetectedInstrumentsService detectedInstrumentsService,
        ISessionStateTracker halSessionStateTracker,
        IAppLogger<DetectedInstrumentsResultService> logger
    )
    {
        _visitStatusTracker = visitStatusTracker;
        _detectedInstrumentsService = detectedInstrumentsService;
        _halSessionStateTracker = halSessionStateTracker;
        _logger = logger;
    }

    public void Start()
    {
        // The timer fires at once and then every three seconds. StartWith emits VisitNotStarted
        // before any tracker value, so the first value is false and the result comes from the
        // session state. FirstAsync then ends the chain and unsubscribes the timer, and errors are
        // only logged.
        Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(3))
            .Do(_ => _logger.LogOperationStarted("Starting detecting HI status.", nameof(Start)))
            .SelectMany(_ =>
                _visitStatusTracker.StartWith(new VisitNotStarted())
            )
            .Select(x => x.GetType() == typeof(VisitStarted))
            .DoAsync(visitStarted => _detectedInstrumentsService.SendLocalDetectionResultAsync(
                    visitStarted
                        ? LocalDetectionResult.Empty
                        : GetLocalDetectionResult(_halSessionStateTracker.CurrentState)
                )
            )
            .Do(_ => _logger.LogOperationEnded("HI status has been detected and sent to the server.", nameof(Start)))
            .FirstAsync()
            .Subscribe(
                _ => { },
                ex => _logger.LogOperationFailed("Sending HI status to the server failed.", ex, nameof(Start)));
    }

    private static LocalDetectionResult GetLocalDetectionResult(ISessionState sessionState)
    {
        // With no session state or no selected group nothing can be judged, so detection counts as
        // failed.
        if (sessionState?.SelectedHearingInstruments == null)
            return LocalDetectionResult.DetectionFailed;

        // Only both sides disconnected fails here; with one side disconnected, the group checks
        // below decide.
        if (sessionState.LeftConnectionStatus?.GetType() == typeof(DisconnectedStatus) &&
            sessionState.RightConnectionStatus?.GetType() == typeof(DisconnectedStatus))
            return LocalDetectionResult.DetectionFailed;

        var group = sessionState.SelectedHearingInstruments;

        // Order matters: any incomplete instrument reports IncompleteInstruments before
        // completeness is checked. A group that is neither incomplete nor complete fails.
        return
            group.AnyInstrumentIncomplete() ? LocalDetectionResult.IncompleteInstruments :
            group.IsGroupComplete() ? LocalDetectionResult.Successful :
            LocalDetectionResult.DetectionFailed;
    }
}
