/*
 * When the cloud accepts the report of a failed upgrade end, the update uid is removed from the
 * retry queue. If a retry manager was injected, all pending requests are then retried. Only
 * HandleSuccessful is overridden; every other reply is left to CloudResponseHandlerBase.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal class RegisterUpgradeEndedFailedHandler : CloudResponseHandlerBase
{
    private readonly IRegisterRequestRetryQueue requestQueue;
    private readonly IRegisterRequestRetryManager registerRequestRetryManager;

    private string updateUid;
    /// <summary>
    /// Stripped of double quotes the same way as in RegisterUpdateStartedResponseHandler, so the
    /// key removed from the queue has no quotes.
    /// </summary>
    private string UpdateUid
    {
        get => updateUid ?? Guid.Empty.ToString();
        set
        {
            var refined = value?.Replace("\"", "");
            updateUid = refined;
        }
    }

    public RegisterUpgradeEndedFailedHandler(string hiSessionId, string detectId, string updateUid, StrictSide side, 
        IRegisterRequestRetryQueue requestQueue, ILogging logging, IRegisterRequestRetryManager requestRetryManager = null) 
        : base(hiSessionId, detectId, side, logging)
    {
        this.requestQueue = requestQueue;
        this.registerRequestRetryManager = requestRetryManager;
        UpdateUid = updateUid;
    }

    public override void HandleSuccessful()
    {
        requestQueue.Remove(UpdateUid);
        // The retry manager is an optional constructor argument defaulting to null, in which case
        // only the removal happens.
        registerRequestRetryManager?.RetryAllRequests(HiUpgradeSessionId, HiUpgradeSessionId);
    }
}
