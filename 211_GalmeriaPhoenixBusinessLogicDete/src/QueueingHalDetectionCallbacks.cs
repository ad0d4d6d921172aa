/*
 * Receives detection callbacks from the hardware layer, logs each one and resolves the session id
 * for its medium connection id. It queues the event on the action queue under that session id.
 * When the action runs, it confirms the medium still maps to the same session before calling the
 * async-capable handler. Errors and detected instruments go through priority actions. Detection
 * state changes go through an async action that hands the queue's exclusivity context to the
 * handler. Nothing here is postponed or suppressed by a connect flow.
 */
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Created by direct construction with all dependencies passed in, unlike the exported
/// connection-callback queue.
/// </summary>
internal class QueueingHalDetectionCallbacks : IDetectionCallbacks
{
    /// <summary>
    /// Handler that receives each event after it has been queued and its session re-checked.
    /// </summary>
    private readonly IDetectionCallbacksWithAsyncSupport halDetectionCallbacks;

    private readonly IActionQueue actionQueue;

    /// <summary>
    /// Optional; every log call uses the null-conditional operator, so a null logger silences
    /// logging without failing.
    /// </summary>
    private readonly ILogging? logging;

    /// <summary>
    /// Looked up on arrival to choose the queue key and again when the action runs to confirm the
    /// mapping is unchanged.
    /// </summary>
    private readonly IMediumConnectionStorage mediumConnectionStorage;

    public QueueingHalDetectionCallbacks(
        IDetectionCallbacksWithAsyncSupport halDetectionCallbacks,
        IActionQueue actionQueue,
        ILogging? logging,
        IMediumConnectionStorage mediumConnectionStorage)
    {
        this.halDetectionCallbacks = halDetectionCallbacks;
        this.actionQueue = actionQueue;
        this.logging = logging;
        this.mediumConnectionStorage = mediumConnectionStorage;
    }

    /// <inheritdoc/>
    public void DetectError(string mediumConnectionId, string errorId, string infoMessage)
    {
        string message =
            $"HAL callback: event->{nameof(IDetectionCallbacks)}.{nameof(DetectError)}, mediumConnectionId->{mediumConnectionId}, errorId->{errorId}, infoMessage->{infoMessage}";

        logging?.Info(message);

        // Events for a medium with no session id, or an empty one, are dropped here after being
        // logged.
        if (!TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? expectedFittingSessionId))
        {
            return;
        }

        // The session id found on arrival is captured; if the medium maps to a different session
        // when the action runs, the error is discarded with a warning.
        actionQueue.QueuePriorityAction(expectedFittingSessionId, () =>
        {
            if (EnsureFittingSessionIdForMediumConnectionId(mediumConnectionId, expectedFittingSessionId))
            {
                halDetectionCallbacks.DetectError(mediumConnectionId, errorId, infoMessage);
            }
        }, nameof(DetectError));
    }

    /// <inheritdoc/>
    public void InstrumentDetected(string mediumConnectionId, DetectedInstrumentBase instrument)
    {
        // Only the medium connection id is logged; the instrument object is passed on but not
        // written to the log.
        string message =
            $"HAL callback: event->{nameof(IDetectionCallbacks)}.{nameof(InstrumentDetected)}, mediumConnectionId->{mediumConnectionId}";

        logging?.Info(message);

        if (!TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? expectedFittingSessionId))
        {
            return;
        }

        actionQueue.QueuePriorityAction(expectedFittingSessionId, () =>
        {
            if (EnsureFittingSessionIdForMediumConnectionId(mediumConnectionId, expectedFittingSessionId))
            {
                halDetectionCallbacks.InstrumentDetected(mediumConnectionId, instrument);
            }
        }, nameof(InstrumentDetected));
    }

    /// <inheritdoc/>
    public void DetectStateChanged(string mediumConnectionId, DetectionState detectState)
    {
        string message =
            $"HAL callback: event->{nameof(IDetectionCallbacks)}.{nameof(DetectStateChanged)}, mediumConnectionId->{mediumConnectionId}, detectState->{detectState}";

        logging?.Info(message);

        if (!TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? expectedFittingSessionId))
        {
            return;
        }

        // When the mapping has changed, a completed task is returned, so the queue sees the work
        // finish at once without the handler being called.
        Task ConsumeEvent(IQueueExclusivityContext context)
        {
            if (!EnsureFittingSessionIdForMediumConnectionId(mediumConnectionId, expectedFittingSessionId))
            {
                return Task.CompletedTask;
            }

            return halDetectionCallbacks.DetectionStatusChangedAsync(context, mediumConnectionId, detectState);
        }

        // Unlike the other two events, this one is queued as an async action whose delegate
        // receives an IQueueExclusivityContext from the queue and passes it on to
        // DetectionStatusChangedAsync.
        actionQueue.QueueYieldableAsyncAction(expectedFittingSessionId, ConsumeEvent, nameof(DetectStateChanged));
    }

    /// <summary>
    /// Returns true only for a found, non-empty session id; on false the out value may be null or
    /// empty.
    /// </summary>
    private bool TryFindSessionIdForMediumConnectionId(string mediumConnectionId, out string fittingSessionId)
    {
        if (!mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumConnectionId, out fittingSessionId)
            || string.IsNullOrEmpty(fittingSessionId))
        {
            logging?.Info($"Unable to get non-empty FittingSessionId for MediumConnectionId '{mediumConnectionId}'");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Rejects the event when the mapping is gone, is empty, or names a different session by
    /// case-sensitive ordinal comparison.
    /// </summary>
    private bool EnsureFittingSessionIdForMediumConnectionId(string mediumConnectionId, string expectedFittingSessionId)
    {
        if (!mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? fittingSessionId))
        {
            logging?.Info($"Unable to find FittingSessionId for MediumConnectionId '{mediumConnectionId}'");
            return false;
        }

        if (string.IsNullOrEmpty(fittingSessionId))
        {
            logging?.Info($"Got empty FittingSessionId for MediumConnectionId '{mediumConnectionId}'");
            return false;
        }

        if (string.CompareOrdinal(expectedFittingSessionId, fittingSessionId) != 0)
        {
            logging?.Warn($"For MediumConnectionId '{mediumConnectionId}', expected FittingSessionId '{expectedFittingSessionId}' but found '{fittingSessionId}'");
            return false;
        }

        return true;
    }
}
