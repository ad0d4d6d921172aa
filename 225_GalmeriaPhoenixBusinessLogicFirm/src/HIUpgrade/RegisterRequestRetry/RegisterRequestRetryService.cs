/*
 * Replays every queued registration request, routing each one by its communication mode. Wireless
 * requests go to the state registrar's retry call with the upgrade session id. Wired requests go
 * to the data provider's retry call for Ended or Failed, with the queue id, the side and this
 * service. An unknown mode, or any other wired request type, throws and stops the loop.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.RegisterRequestRetry
{
    /// <summary>
    /// Exported as a single shared instance behind IRegisterRequestRetryManager.
    /// </summary>
    [Export(typeof(IRegisterRequestRetryManager), IsSingleton = true)]
    public class RegisterRequestRetryService : IRegisterRequestRetryManager
    {
        private readonly IRegisterRequestRetryQueue requestQueue;
        private readonly IUpgradeDataProvider upgradeDataProvider;
        private readonly IUpgradeStateRegistrar upgradeStateRegistrar;

        [ImportingConstructor]
        internal RegisterRequestRetryService(
            IRegisterRequestRetryQueue requestQueue,
            IUpgradeDataProvider upgradeDataProvider,
            IUpgradeStateRegistrar upgradeStateRegistrar)
        {
            this.requestQueue = requestQueue;
            this.upgradeDataProvider = upgradeDataProvider;
            this.upgradeStateRegistrar = upgradeStateRegistrar;
        }

        /// <summary>
        /// Retries all requests in the queue
        /// </summary>
        public void RetryAllRequests(string queueId, string upgradeSessionId)
        {
            // Requests are handled in the order the queue returns them, and this method does not
            // remove any of them from the queue.
            var requests = requestQueue.GetAllRequests();

            foreach (var request in requests)
            {
                // Only upgradeSessionId is used on this path; queueId and request.Side are used
                // only by the wired branch.
                if (request.UpgradeCommunicationMode == UpgradeCommunicationMode.Wireless)
                {
                    upgradeStateRegistrar.RetryRegisterUpdateState(
                        request.RequestType, upgradeSessionId, request.IdentificationData);
                }
                else if (request.UpgradeCommunicationMode == UpgradeCommunicationMode.Wired)
                {
                    // Wired requests can only be Ended or Failed; Started or any other type ends
                    // up in the default case.
                    switch (request.RequestType)
                    {
                        case RegisterRequestType.Ended:
                                upgradeDataProvider.RetryRegisterUpgradeEnded(
                                    queueId, request.Side, request.IdentificationData, this);
                            break;
                        case RegisterRequestType.Failed:
                            upgradeDataProvider.RetryRegisterUpgradeFailed(
                                queueId, request.Side, request.IdentificationData, this);
                            break;
                        default:
                            // Throwing here stops the loop, so requests already handled stay
                            // retried and the ones after this request are not attempted.
                            throw new InvalidOperationException($"Not supported request type (${request.RequestType}) for wired update.");
                    }
                }
                else
                {
                    throw new InvalidOperationException("Not defined upgrade mode.");
                }
            }
        }
    }
}
