/*
 * Receives cloud responses to retried "upgrade ended" and "upgrade failed" registrations for one
 * side. It forwards them to a per-response handler that decides whether to retry. Both register
 * callbacks share one path, which builds a new RegisterUpgradeEndedFailedHandler from the queue
 * id, update uid, side, retry queue and retry manager. It then calls the handler method that
 * matches the response status. The other data-provider callbacks are not part of this flow and
 * throw.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;

/// <summary>
/// Each instance serves a single side and retry queue id, both fixed at construction.
/// </summary>
internal class RetryRegisterUpgradeCallbacks : IFirmwareUpgradeDataProviderCallbacks, ILoggable
{
    private readonly string queueId;
    private StrictSide Side { get; }
    private IRegisterRequestRetryQueue RequestQueue { get; }

    private IRegisterRequestRetryManager RequestRetryManager { get; }

    public ILogging Logging { get; private set; }

    public RetryRegisterUpgradeCallbacks(string queueId, StrictSide side,
        IRegisterRequestRetryQueue requestQueue, ILogging logging, IRegisterRequestRetryManager requestRetryManager)
    {
        this.queueId = queueId;
        Side = side;
        Logging = logging;
        RequestQueue = requestQueue;
        RequestRetryManager = requestRetryManager;
    }

    /// <summary>
    /// Package, update-information and register-started responses are not handled by this object;
    /// receiving one throws InvalidOperationException.
    /// </summary>
    public void UpdatePackageRequestStatusChanged(CloudResponseStatus status, FirmwareUpdatePackage package)
    {
        throw new InvalidOperationException();
    }

    public void GetUpdateInformationRequestStatusChanged(CloudResponseStatus status, UpdatePackageIdentificationData identificationData)
    {
        throw new InvalidOperationException();
    }

    public void RegisterUpdateStartedRequestStatusChanged(CloudResponseStatus status, string updateUid)
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// Ended and failed responses are handled the same way, so both end up in the same handler.
    /// </summary>
    public void RegisterUpdateEndedRequestStatusChanged(CloudResponseStatus status, string updateUid)
    {
        RegisterUpdateFailedEndedRequestStatusChanged(status, updateUid);
    }

    public void RegisterUpdateFailedRequestStatusChanged(CloudResponseStatus status, string updateUid)
    {
        RegisterUpdateFailedEndedRequestStatusChanged(status, updateUid);
    }

    private void RegisterUpdateFailedEndedRequestStatusChanged(CloudResponseStatus status, string updateUid)
    {
        // A new handler is built for every response, so no handler state carries over between
        // retries.
        CloudResponseHandlerBase cloudResponseHandler = new RegisterUpgradeEndedFailedHandler(this.queueId, null,
            updateUid,
            Side, RequestQueue, this.Log().CreateLogging<RegisterUpgradeEndedFailedHandler>(), RequestRetryManager);

        HandleCloudResponse(status, cloudResponseHandler);
    }

    /// <summary>
    /// Maps each CloudResponseStatus to the matching handler method.
    /// </summary>
    private void HandleCloudResponse(CloudResponseStatus status, CloudResponseHandlerBase cloudResponseHandler)
    {
        switch (status)
        {
            case CloudResponseStatus.Latency:
                cloudResponseHandler.HandleLatency();
                break;

            case CloudResponseStatus.Successful:
                cloudResponseHandler.HandleSuccessful();
                break;

            case CloudResponseStatus.BadRequest:
                cloudResponseHandler.HandleBadRequest();
                break;

            case CloudResponseStatus.Failure:
                cloudResponseHandler.HandleFailure();
                break;

            case CloudResponseStatus.Timeout:
                cloudResponseHandler.HandleTimeout();
                break;

            case CloudResponseStatus.NotFound:
                cloudResponseHandler.HandleNotFound();
                break;

            case CloudResponseStatus.UnderMaintenance:
                cloudResponseHandler.HandleUnderMaintenance();
                break;

            case CloudResponseStatus.BadResponse:
                cloudResponseHandler.HandleBadResponse();
                break;

            // A status outside the listed values is only logged; no handler runs and nothing is
            // thrown.
            default:
                this.Log().Error("HIUpgradeManagerService: CloudResponseStatus is out of enum range");
                break;
        }
    }
}
