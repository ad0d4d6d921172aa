/*
 * Passes REM system events on to an inner IRemSystemCallback, but only through the action queue of
 * the fitting session that owns the REM connection. Every event method uses one pattern.
 * TryGetFittingSessionId maps the REM session id to a fitting session id through the connection
 * storage. On success, the event is wrapped in a lambda and queued as a priority action under that
 * id. On failure, a warning is logged and the event is dropped. All three dependencies are Lazy,
 * so none is resolved before an event arrives.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;

/// <summary>
/// Temporary wrapper to return FittingRealEarMeasurementManagerCallback 
/// We can use transitory wrapper that will obtain appropriate fittingSession at the moment 
/// to make calling synchronous - RemSystemCallback (interface IRemSystemCallback) is a structure that re-translates incoming events 
/// to an interface without relation to a particilar fitting session
/// On the right way some "ConnectedTreads" could should be used 
/// </summary>
internal class RemSystemCallbackWrapper : IRemSystemCallback, ILoggable
{
    /// <summary>
    /// Exposed for ILoggable; the constructor stores null here when no logging instance is passed.
    /// </summary>
    public ILogging Logging { get; private set; }

    /// <summary>
    /// Receives the forwarded events; its Value is read only inside the queued lambdas, so it is
    /// first resolved when a queued action runs.
    /// </summary>
    private readonly Lazy<IRemSystemCallback> callback;
    /// <summary>
    /// Orders delivery per fitting session; each event method reads it only after a successful id
    /// lookup.
    /// </summary>
    private readonly Lazy<IActionQueue> actionQueue;
    /// <summary>
    /// Maps REM connection ids to fitting session ids; it is resolved on the first event through
    /// TryGetFittingSessionId.
    /// </summary>
    private readonly Lazy<IRemConnectionStorage> remConnectionStorage;

    /// <summary>
    /// Returns false when the storage has no fitting session for the REM session id; callers then
    /// skip the event entirely instead of queuing it.
    /// </summary>
    private bool TryGetFittingSessionId(string remSessionId, out string fittingSessionId)
    {
        if (!remConnectionStorage.Value.TryFindSessionIdForRemConnectionId(remSessionId, out fittingSessionId))
        {
            // This warning is the only trace of a dropped event, so it names the REM session id
            // that could not be matched.
            this.Log().Warn("Unable to get non-empty FittingSessionId for RemSessionId '" + remSessionId + "'");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only stores the dependencies; no Lazy value is evaluated here, so they need not be
    /// resolvable at construction time.
    /// </summary>
    public RemSystemCallbackWrapper(Lazy<IRemSystemCallback> callback, Lazy<IActionQueue> actionQueue, Lazy<IRemConnectionStorage> remConnectionStorage, ILogging? logging = null)
    {
        this.callback = callback;
        this.actionQueue = actionQueue;
        this.remConnectionStorage = remConnectionStorage;
        this.Logging = logging;
    }

    /// <summary>
    /// The lambda captures remSessionId and remActivityState, so the inner callback gets the same
    /// values even though the call is handed to the queue instead of being made here. nameof
    /// supplies the method name as the action's label.
    /// </summary>
    public void RemActivityStatusChanged(string remSessionId, RemActivityState remActivityState)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.RemActivityStatusChanged(remSessionId, remActivityState); },
                nameof(this.RemActivityStatusChanged));
        }
    }

    public void RemSystemStatusChanged(string remSessionId, RemSystemState remSystemState)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.RemSystemStatusChanged(remSessionId, remSystemState); },
                nameof(this.RemSystemStatusChanged));
        }
    }

    public void RemSessionOpened(string remSessionId)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.RemSessionOpened(remSessionId); },
                nameof(this.RemSessionOpened));
        }
    }

    /// <summary>
    /// Errors take the same priority path as status events, so an error for an unmapped REM session
    /// is also dropped with only a warning.
    /// </summary>
    public void ErrorOccurred(string remSessionId, RemErrorDescriptor remErrorDescriptor)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.ErrorOccurred(remSessionId, remErrorDescriptor); },
                nameof(this.ErrorOccurred));
        }
    }

    /// <summary>
    /// isSuccess is passed through unchanged; this wrapper does not react to a failed store itself.
    /// </summary>
    public void StoreDataCompleted(string remSessionId, bool isSuccess)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.StoreDataCompleted(remSessionId, isSuccess); },
                nameof(this.StoreDataCompleted));
        }
    }

    public void RemSystemCapabilityStatusChanged(string remSessionId, RemCapability capability, RemCapabilityValue newValue)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.RemSystemCapabilityStatusChanged(remSessionId, capability, newValue); },
                nameof(this.RemSystemCapabilityStatusChanged));
        }
    }

    public void PrescriptionDataRequested(string remSessionId)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.PrescriptionDataRequested(remSessionId); },
                nameof(this.PrescriptionDataRequested));
        }
    }

    public void TargetRequested(string remSessionId, RequestTargetInfo targetInfo)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.TargetRequested(remSessionId, targetInfo); },
                nameof(this.TargetRequested));
        }
    }

    public void ProbeGuideClosed(string remSessionId)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.ProbeGuideClosed(remSessionId); },
                nameof(this.ProbeGuideClosed));
        }
    }

    public void ProbeGuideStaleData(string remSessionId)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.ProbeGuideStaleData(remSessionId); },
                nameof(this.ProbeGuideStaleData));
        }
    }

    /// <summary>
    /// side is nullable and is forwarded as it is, including null, with no check here.
    /// </summary>
    public void ProbeGuideStatus(string remSessionId, StrictSide? side, ProbeGuideStatus status)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.ProbeGuideStatus(remSessionId, side, status); },
                nameof(this.ProbeGuideStatus));
        }
    }

    /// <summary>
    /// Same lookup-then-queue pattern as the other events; distance and isPlacementCorrect reach
    /// the inner ProbeGuideValue unchanged.
    /// </summary>
    public void ProbeGuideValue(string remSessionId, double distance, bool isPlacementCorrect)
    {
        if (this.TryGetFittingSessionId(remSessionId, out var fittingSessionId))
        {
            actionQueue.Value.QueuePriorityAction(
                fittingSessionId,
                () => { callback.Value.ProbeGuideValue(remSessionId, distance, isPlacementCorrect); },
                nameof(this.ProbeGuideValue));
        }
    }
}
