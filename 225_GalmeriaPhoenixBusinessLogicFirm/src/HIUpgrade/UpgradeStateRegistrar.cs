/*
 * Registers started, ended and failed upgrade states with the cloud through the firmware upgrade
 * data engine chosen for the session, and keeps the register-request retry queue in step with the
 * outcome. RegisterUpdateState picks a path from the session's upgrade scope and waits
 * synchronously for the result. On Ok it removes the queue entry keyed by the update uid; on
 * failure it may enqueue a wireless retry. RetryRegisterUpdateState resends a queued request and
 * removes it only on success. All three dependencies are Lazy, so each is resolved the first time
 * a method uses it.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    [Export(typeof(IUpgradeStateRegistrar), IsSingleton = true)]
    internal class UpgradeStateRegistrar : IUpgradeStateRegistrar
    {
        private readonly Lazy<IRegisterRequestRetryQueue> requestRetryQueue;
        private readonly Lazy<IUpgradeServiceSelector> upgradeServiceSelector;
        private readonly Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeStateRegistrar" /> class.
        /// </summary>
        /// <param name="upgradeServiceSelector">The upgrade service selector. Used to figure out
        /// if HI is in wired or wireless mode.</param>
        /// <param name="hiUpgradeSessionStorage">Storage used to read from the hi upgrade session.</param>
        [ImportingConstructor]
        public UpgradeStateRegistrar(
            Lazy<IRegisterRequestRetryQueue> requestRetryQueue,
            Lazy<IUpgradeServiceSelector> upgradeServiceSelector,
            Lazy<IHiUpgradeSessionStorage> hiUpgradeSessionStorage)
        {
            this.requestRetryQueue = requestRetryQueue;
            this.upgradeServiceSelector = upgradeServiceSelector;
            this.hiUpgradeSessionStorage = hiUpgradeSessionStorage;
        }

                /// <summary>
                /// The session must exist, or InvalidOperationException is thrown before anything
                /// is posted.
                /// </summary>
                public Phoenix.RequestResult<string> RegisterUpdateState(
            string hiUpgradeSessionId,
            RegisterRequestType requestType,
            BusinessLogic.UpgradeSession.UpdatePackageIdentificationData upid,
            StrictSide side,
            bool registerRetry = true)
        {
            var session = this.hiUpgradeSessionStorage.Value.GetHiUpgradeSessionForRead(hiUpgradeSessionId);

            if (session == null)
            {
                throw new InvalidOperationException("Attempt to read non-existing upgrade session: " + hiUpgradeSessionId);
            }

            Task<Phoenix.RequestResult<string>> task;

            switch (session.Scope)
            {
                case Phoenix.BusinessLogic.FirmwareUpgrade.UpgradeScope.TwsHiHi:
                // The hearing instruments' own upgrades (the wireless upgrade's scopes) post as TwsHiHi does.
                case UpgradeScope.FirmwareUpgrade or UpgradeScope.PricePointChange or UpgradeScope.AllApps
                    or UpgradeScope.RecoveryOnly or UpgradeScope.SameFirmware or UpgradeScope.UpgradeAndPricePointChange:
                    task = PostRequest(requestType, hiUpgradeSessionId, upid);
                    break;
                case Phoenix.BusinessLogic.FirmwareUpgrade.UpgradeScope.TwsGateway:
                    // TwsGateway sessions post nothing and get a ready-made Ok result, so they
                    // also clear any retry entry for that update uid.
                    task = Task.FromResult(new RequestResult<string> { ResponseStatus = Phoenix.CloudResponseStatus.Ok });
                    break;
                default:
                    // Any scope not listed above ends in ArgumentException before a post is made.
                    throw new ArgumentException($"uknown UpgradeScope = {session.Scope} in {nameof(RegisterUpdateState)}");
            }

            // Result blocks the calling thread until the post finishes. A faulted task rethrows
            // here, wrapped in AggregateException.
            var requestResult = task.Result;

            if (requestResult.ResponseStatus == Phoenix.CloudResponseStatus.Ok)
            {
                this.requestRetryQueue.Value.Remove(upid.UpdateUid);
            }
            else if (registerRetry)
            {
                // A non-Ok result with registerRetry set queues the same request as a Wireless
                // entry. With registerRetry false, a failure is only returned to the caller.
                var retryRequest = new RegisterRequest
                {
                    IdentificationData = upid,
                    Side = side,
                    RequestType = requestType,
                    UpgradeCommunicationMode = UpgradeCommunicationMode.Wireless
                };

                requestRetryQueue.Value.Add(retryRequest);
            }

            return requestResult;
        }

                /// <summary>
                /// Resends without checking the session or its scope. An Ok result removes the
                /// queue entry by update uid; any other status changes nothing, so the entry stays
                /// queued.
                /// </summary>
                public void RetryRegisterUpdateState(
            RegisterRequestType requestType,
            string upgradeSessionId,
            BusinessLogic.UpgradeSession.UpdatePackageIdentificationData upid)
        {
            var requestResult = PostRequest(requestType, upgradeSessionId, upid);

            if (requestResult.Result.ResponseStatus == Phoenix.CloudResponseStatus.Ok)
            {
                this.requestRetryQueue.Value.Remove(upid.UpdateUid);
            }
        }

        /// <summary>
        /// Chooses the engine for the session id from the upgrade service selector, then maps the
        /// request type to the matching engine call. An unsupported type throws ArgumentException
        /// synchronously rather than returning a faulted task.
        /// </summary>
        private Task<Phoenix.RequestResult<string>> PostRequest(RegisterRequestType requestType, string upgradeSessionId, BusinessLogic.UpgradeSession.UpdatePackageIdentificationData upid)
        {
            Task<Phoenix.RequestResult<string>> task;
            var engine = upgradeServiceSelector.Value.GetFirmwareUpgradeDataEngine(upgradeSessionId);

            switch (requestType)
            {
                case RegisterRequestType.Started:
                    task = engine.RegisterUpdateStarted(upid);
                    break;
                case RegisterRequestType.Ended:
                    task = engine.RegisterUpdateEnded(upid);
                    break;
                case RegisterRequestType.Failed:
                    task = engine.RegisterUpdateFailed(upid);
                    break;
                default:
                    throw new ArgumentException("Unsupported request type.", nameof(requestType));
            }

            return task;
        }
    }
}
