/*
 * Receives connection callbacks from the hardware layer and logs each one. For each medium
 * connection id it resolves the current session id, then hands the event to the action queue as a
 * priority action keyed by that session id. When the queued action runs, it checks again that the
 * medium connection still maps to the same session before forwarding to the wrapped callbacks.
 * Between PrepareForConnectFlow and ConnectFlowFinished a flag changes the routing. During that
 * window connection-state changes and flush communication states are dropped, while communication
 * errors and other communication states are parked. The parked events are queued when the flow
 * finishes.
 */
using System;
using System.Collections.Concurrent;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Queues incoming HAL connection callbacks to be handled via the ActionQueue off main thread
/// </summary>
[Export(typeof(ISupportsNewConnectFlow), typeof(QueueingHalConnectionCallbacks), IsSingleton = true)]
internal class QueueingHalConnectionCallbacks : IHIConnectionCallbacks, ISupportsNewConnectFlow, ILoggable
{
    /// <summary>
    /// Each entry is a closure that queues one event when invoked; entries are added only while
    /// ignoreConnectionStateChanges is true and are drained in arrival order by
    /// ConnectFlowFinished, and the concurrent queue lets adding and draining happen from different
    /// threads without a lock.
    /// </summary>
    private readonly ConcurrentQueue<Action> postponedCallbacks = new ConcurrentQueue<Action>();

    private readonly IActionQueue actionQueue;

    /// <summary>
    /// Receives each event only after it has passed through the action queue and the session
    /// re-check.
    /// </summary>
    private readonly IHIConnectionCallbacks callbacks;

    /// <summary>
    /// Consulted twice per event: once on arrival to pick the queue key, and again inside the
    /// queued action to confirm the mapping has not changed.
    /// </summary>
    private readonly IMediumConnectionStorage mediumConnectionStorage;

    /// <summary>
    /// Set by PrepareForConnectFlow and cleared by ConnectFlowFinished; while set, events are
    /// dropped or parked instead of being queued.
    /// </summary>
    private bool ignoreConnectionStateChanges;

    public ILogging? Logging { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="QueueingHalConnectionCallbacks"/> class.
    /// </summary>
    [ImportingConstructor]
    public QueueingHalConnectionCallbacks(
        IActionQueue actionQueue,
        IHIConnectionCallbacks callbacks,
        IMediumConnectionStorage mediumConnectionStorage,
        [Instance(IsOptional = true)] ILogging<QueueingHalConnectionCallbacks>? logging = null)
    {
        Logging = logging;
        this.actionQueue = actionQueue;
        this.callbacks = callbacks;
        this.mediumConnectionStorage = mediumConnectionStorage;
    }

    /// <inheritdoc />
    public void ConnectionStateChanged(string mediumConnectionId, string port, ConnectionState connectionState)
    {
        // Suppressed events are still logged, marked with this prefix, so the log shows what was
        // discarded.
        string ignoredLabel = ignoreConnectionStateChanges ? "[IGNORED] " : string.Empty;
        string message =
            $"{ignoredLabel}HAL callback: event->IConnectionCallbacks.{nameof(ConnectionStateChanged)}, mediumConnectionId->{mediumConnectionId}, port->{port}, connectionState->{connectionState}";

        this.Log().Info(message);

        // During a connect flow connection-state events are discarded outright, not postponed like
        // errors.
        if (ignoreConnectionStateChanges)
        {
            return;
        }

        // Events whose medium connection has no session id, or an empty one, are dropped here; the
        // lookup has already logged why.
        if (!TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? expectedFittingSessionId))
        {
            return;
        }

        // The session id seen on arrival is the queue key and is captured for the re-check; if the
        // medium has moved to another session by the time the action runs (queued for A, now
        // mapped to B), the event is discarded with a warning.
        actionQueue.QueuePriorityAction(expectedFittingSessionId, () =>
        {
            if (EnsureFittingSessionIdForMediumConnectionId(mediumConnectionId, expectedFittingSessionId))
            {
                callbacks.ConnectionStateChanged(mediumConnectionId, port, connectionState);
            }
        }, nameof(ConnectionStateChanged));
    }

    /// <inheritdoc />
    public void CommunicationError(
        string mediumConnectionId,
        string port,
        string errorId,
        string infoMessage,
        bool recoverable,
        AdditionalErrorInformation? additionalErrorInformation)
    {
        string message =
            $"HAL callback: event->IConnectionCallbacks.{nameof(CommunicationError)}, mediumConnectionId->{mediumConnectionId}, port->{port}, errorId->{errorId}, infoMessage->{infoMessage}, recoverable->{recoverable}";

        this.Log().Info(message);

        if (!TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? expectedFittingSessionId))
        {
            return;
        }

        // Wrapping the queuing in a local function lets the same work run now or be parked;
        // arguments and the session id resolved on arrival are captured, not looked up again when
        // parked work runs.
        void ConsumeEventInActionQueue()
        {
            actionQueue.QueuePriorityAction(expectedFittingSessionId, () =>
            {
                if (EnsureFittingSessionIdForMediumConnectionId(mediumConnectionId, expectedFittingSessionId))
                {
                    callbacks.CommunicationError(mediumConnectionId, port, errorId, infoMessage, recoverable, additionalErrorInformation);
                }
            }, nameof(CommunicationError));
        }

        // Errors that arrive during a connect flow are kept rather than dropped and reach the
        // action queue only when ConnectFlowFinished drains them.
        if (ignoreConnectionStateChanges)
        {
            postponedCallbacks.Enqueue(ConsumeEventInActionQueue);
        }
        else
        {
            ConsumeEventInActionQueue();
        }
    }

    /// <inheritdoc />
    public void CommunicationStatesChanged(string mediumConnectionId, string port, CommunicationStates communicationState)
    {
        string ignoredLabel = ignoreConnectionStateChanges ? "[IGNORED] " : string.Empty;
        string message =
            $"{ignoredLabel}HAL callback: event->IConnectionCallbacks.{nameof(CommunicationStatesChanged)}, mediumConnectionId->{mediumConnectionId}, port->{port}, communicationState->{communicationState}";

        this.Log().Info(message);

        if (!TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? expectedFittingSessionId))
        {
            return;
        }

        void ConsumeEventInActionQueue()
        {
            actionQueue.QueuePriorityAction(expectedFittingSessionId, () =>
            {
                if (EnsureFittingSessionIdForMediumConnectionId(mediumConnectionId, expectedFittingSessionId))
                {
                    callbacks.CommunicationStatesChanged(mediumConnectionId, port, communicationState);
                }
            }, nameof(CommunicationStatesChanged));
        }

        // During a connect flow, flush states are discarded and all others are parked; e.g. a
        // value with PairFlush set is dropped, while one with none of the four flush flags is
        // queued after the flow ends.
        if (ignoreConnectionStateChanges)
        {
            if (!IsFlushStatus(communicationState))
            {
                postponedCallbacks.Enqueue(ConsumeEventInActionQueue);
            }

            return;
        }

        // Outside a connect flow every communication state, flush states included, is queued at
        // once.
        ConsumeEventInActionQueue();
    }

    /// <inheritdoc />
    public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
    {
    }

    /// <inheritdoc />
    public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
    {
    }

    /// <summary>
    /// True when any one of the four flush flags is set in the value, even if other flags are
    /// combined with it.
    /// </summary>
    private static bool IsFlushStatus(CommunicationStates communicationState)
    {
        return communicationState.HasFlag(CommunicationStates.PairFlush)
               || communicationState.HasFlag(CommunicationStates.Flush1)
               || communicationState.HasFlag(CommunicationStates.Flush17)
               || communicationState.HasFlag(CommunicationStates.PairFlush17);
    }

    /// <inheritdoc />
    public void ProgramChanged(string mediumConnectionId, string port, string program)
    {
        string message =
            $"HAL callback: event->IConnectionCallbacks.{nameof(ProgramChanged)}, mediumConnectionId->{mediumConnectionId}, port->{port}, program->{program}";

        this.Log().Info(message);

        if (!TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? expectedFittingSessionId))
        {
            return;
        }

        // Program changes are never suppressed or parked by the connect-flow flag; they follow the
        // same queue-then-recheck path as the other events.
        actionQueue.QueuePriorityAction(expectedFittingSessionId, () =>
        {
            if (EnsureFittingSessionIdForMediumConnectionId(mediumConnectionId, expectedFittingSessionId))
            {
                callbacks.ProgramChanged(mediumConnectionId, port, program);
            }
        }, nameof(ProgramChanged));
    }

    /// <inheritdoc/>
    public void PrepareForConnectFlow()
    {
        this.Log().Debug("Connection started!");
        // From here until ConnectFlowFinished, incoming events are dropped or parked according to
        // their kind.
        ignoreConnectionStateChanges = true;
    }

    /// <inheritdoc/>
    public void ConnectFlowFinished()
    {
        this.Log().Debug("Connection finished!");

        // The flag is still set while this loop runs, so events arriving during the drain are
        // parked in the same queue and picked up by the loop if they are added before it ends;
        // each invocation only queues work, so forwarding happens later on the action queue.
        while (postponedCallbacks.TryDequeue(out Action? postponedCallback))
        {
            postponedCallback.Invoke();
        }

        // Cleared only after draining, so parked events reach the action queue before any new
        // event that is queued directly once the flag is false.
        ignoreConnectionStateChanges = false;
    }

    /// <summary>
    /// Returns true only when storage finds a mapping and the session id is neither null nor empty;
    /// on false the out value may be null or empty and must not be used.
    /// </summary>
    private bool TryFindSessionIdForMediumConnectionId(string mediumConnectionId, out string fittingSessionId)
    {
        if (!mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumConnectionId, out fittingSessionId)
            || string.IsNullOrEmpty(fittingSessionId))
        {
            this.Log().Info($"Unable to get non-empty FittingSessionId for MediumConnectionId '{mediumConnectionId}'");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs inside the queued action and rejects the event in three cases: no mapping, an empty
    /// session id, or a session id that differs by ordinal, case-sensitive comparison (expected
    /// "abc" against found "ABC" fails).
    /// </summary>
    private bool EnsureFittingSessionIdForMediumConnectionId(string mediumConnectionId, string expectedFittingSessionId)
    {
        if (!mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumConnectionId, out string? fittingSessionId))
        {
            this.Log().Info($"Unable to find FittingSessionId for MediumConnectionId '{mediumConnectionId}'");
            return false;
        }

        if (string.IsNullOrEmpty(fittingSessionId))
        {
            this.Log().Info($"Got empty FittingSessionId for MediumConnectionId '{mediumConnectionId}'");
            return false;
        }

        if (string.CompareOrdinal(expectedFittingSessionId, fittingSessionId) != 0)
        {
            this.Log().Warn($"For MediumConnectionId '{mediumConnectionId}', expected FittingSessionId '{expectedFittingSessionId}' but found '{fittingSessionId}'");
            return false;
        }

        return true;
    }
}
