namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for handling the response from cloud.
    /// </summary>
    internal interface ICloudResponseHandler
    {
        /// <summary>
        /// Request handled successufully.
        /// </summary>
        void HandleSuccessful();

        /// <summary>
        /// Request handled unsuccessfully because of latency.
        /// </summary>
        void HandleLatency();

        /// <summary>
        /// Request handled unsuccessfully because of bad request data.
        /// </summary>
        void HandleBadRequest();

        /// <summary>
        /// Request handled unsuccessfully.
        /// </summary>
        void HandleFailure();

        /// <summary>
        /// Request handled unsuccessfully because of timeout.
        /// </summary>
        void HandleTimeout();

        /// <summary>
        /// Request could not successfully find the requested resource.
        /// </summary>
        void HandleNotFound();

        /// <summary>
        /// Cloud is under maintenance.
        /// </summary>
        void HandleUnderMaintenance();

        /// <summary>
        /// Cloud returned a bad response.
        /// </summary>
        void HandleBadResponse();
    }
}
