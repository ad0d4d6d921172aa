using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for registering upgrade states
    /// </summary>
    internal interface IUpgradeStateRegistrar
    {
        /// <summary>
        /// Register up update states.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <param name="requestType">Type of the request.</param>
        /// <param name="upid">The upid.</param>
        /// <param name="side">The side.</param>
        /// <param name="registerRetry">if set to <c>true</c> [register retry].</param>
        RequestResult<string> RegisterUpdateState(
            string hiUpgradeSessionId,
            RegisterRequestType requestType,
            UpdatePackageIdentificationData upid,
            StrictSide side,
            bool registerRetry = true);

        /// <summary>
        /// Retry of register update state.
        /// </summary>
        /// <param name="requestType">Type of the request.</param>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="upid">The UPID.</param>
        void RetryRegisterUpdateState(RegisterRequestType requestType, string upgradeSessionId, UpdatePackageIdentificationData upid);
    }
}
