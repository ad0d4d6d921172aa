/*
 * Wraps a CloudResponseHandlerBase so that each cloud callback is checked at once and then run
 * later on the action queue. Every callback method goes through EnsurePrerequisitesAndQueueAction.
 * That method calls Validate on the calling thread, then queues the wrapped handler's matching
 * method as a priority action, keyed by the session id. Validate throws InvalidOperationException
 * in three cases: the wrapped handler belongs to another session, the session no longer exists, or
 * the session's DetectId differs from this handler's detectId. When it throws, nothing is queued,
 * so callbacks from an earlier detection are rejected.
 */
using System;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal sealed class QueueingCloudResponseHandler : ICloudResponseHandler
{
    private readonly string hiUpgradeSessionId;
    private readonly IActionQueue actionQueue;
    private readonly CloudResponseHandlerBase cloudHandler;
    private readonly ILogging logger;
    private readonly IHiUpgradeSessionStorage upgradeSessionStorage;
    private readonly string detectId;

    public QueueingCloudResponseHandler(string hiUpgradeSessionId,
        string detectId, CloudResponseHandlerBase cloudHandler,
        IHiUpgradeSessionStorage upgradeSessionStorage,
        IActionQueue actionQueue, ILogging logger)
    {
        this.hiUpgradeSessionId = hiUpgradeSessionId;
        this.actionQueue = actionQueue;
        this.logger = logger;
        this.cloudHandler = cloudHandler;
        this.upgradeSessionStorage = upgradeSessionStorage;
        this.detectId = detectId;
    }

    public void HandleSuccessful()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleSuccessful(); });
    }

    public void HandleLatency()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleLatency(); });
    }

    public void HandleBadRequest()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleBadRequest(); });
    }

    public void HandleFailure()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleFailure(); });
    }

    public void HandleTimeout()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleTimeout(); });
    }

    public void HandleNotFound()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleNotFound(); });
    }

    public void HandleUnderMaintenance()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleUnderMaintenance(); });
    }

    public void HandleBadResponse()
    {
        EnsurePrerequisitesAndQueueAction(() => { cloudHandler.HandleBadResponse(); });
    }

    /// <summary>
    /// CallerMemberName fills callingMethod with the public method's name, so a timeout logs "HI
    /// Cloud: QueueingCloudResponseHandler handles HandleTimeout".
    /// </summary>
    private void EnsurePrerequisitesAndQueueAction(Action action, [CallerMemberName] string? callingMethod = null)
    {
        Validate();
        QueueAction("HI Cloud: QueueingCloudResponseHandler handles " + callingMethod, hiUpgradeSessionId, action);
    }

    private void QueueAction(string message, string context, Action action)
    {
        // The logger may be null, in which case only the queueing happens.
        logger?.Info(message);
        actionQueue.QueuePriorityAction(context, action);
    }

    /// <summary>
    /// The checks reflect the session when the callback arrives, not when the queued action later
    /// runs.
    /// </summary>
    private void Validate()
    {
        if (!hiUpgradeSessionId.Equals(cloudHandler.HiUpgradeSessionId))
        {
            throw new InvalidOperationException($"Queuing Handlers should handle Handlers with the same hiUpgradeSessionId");
        }
        var session = upgradeSessionStorage.GetHiUpgradeSessionForRead(hiUpgradeSessionId);
        if (session == null)
        {
            throw new InvalidOperationException($"Cloud callback validation failed: No session for {hiUpgradeSessionId}.");
        }

        // A session that was restarted with a new detect ID makes callbacks carrying the old ID
        // fail here.
        if (!session.DetectId.Equals(detectId))
        {
            throw new InvalidOperationException($"Cloud callback validation failed: detect ID mismatch: Session: {session.DetectId}, Callback: {detectId}.");
        }
    }
}
