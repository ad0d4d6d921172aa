namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for upgrade data provider
    /// </summary>
    internal interface IUpgradeDataProvider
    {
        /// <summary>
        /// Asks the cloud for an available update package for one side; hipc is optional and
        /// defaults to null.
        /// </summary>
        void RequestAvailableUpdatePackage(string hiUpgradeSessionId, string detectId, StrictSide side, HipcConfiguration hipc = null);

        /// <summary>
        /// Takes an update uid and a port instead of a side.
        /// </summary>
        void GetUpdateInformation(string hiUpgradeSessionId, string detectId, string updateUid, string port);

        /// <summary>
        /// Registers that the upgrade started for one side.
        /// </summary>
        void RegisterUpgradeStarted(string hiUpgradeSessionId, string detectId, StrictSide side);

        /// <summary>
        /// Registers the end by port rather than by side, unlike started and failed.
        /// </summary>
        void RegisterUpgradeEnded(string hiUpgradeSessionId, string detectId, string port);

        /// <summary>
        /// Registers a failed upgrade for one side.
        /// </summary>
        void RegisterUpgradeFailed(string hiUpgradeSessionId, string detectId, StrictSide side);

        /// <summary>
        /// Retry of register upgrade ended.
        /// </summary>
        /// <param name="queueId">The queue id.</param>
        /// <param name="side">The side.</param>
        /// <param name="identificationData">UPID.</param>
        /// <param name="registerRequestRetryManager">The register request retry manager.</param>
        void RetryRegisterUpgradeEnded(string queueId, StrictSide side, UpgradeSession.UpdatePackageIdentificationData identificationData, IRegisterRequestRetryManager registerRequestRetryManager);

        /// <summary>
        /// Retry of register upgrade failed.
        /// </summary>
        /// <param name="queueId">The queue id.</param>
        /// <param name="side">The side.</param>
        /// <param name="identificationData">UPID.</param>
        /// <param name="registerRequestRetryManager">The register request retry manager.</param>
        void RetryRegisterUpgradeFailed(string queueId, StrictSide side, UpgradeSession.UpdatePackageIdentificationData identificationData, IRegisterRequestRetryManager registerRequestRetryManager);
    }
}
