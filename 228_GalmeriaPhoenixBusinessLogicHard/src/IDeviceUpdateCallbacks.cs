namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;

    /// <summary>
    /// The device update callbacks.
    /// </summary>
    public interface IDeviceUpdateCallbacks
    {
        /// <summary>
        /// This method will be called on the IDeviceUpdateCallbacks by the PhoenixService.DeviceUpdateCallbackManager singleton.
        /// </summary>
        /// <param name="mediumSessionId">The medium session id.</param>
        /// <param name="port">The port the instrument is connected to.</param>
        /// <param name="errorId">The unique ErrorCode for detected by PhoniexService.DeviceUpdateManager.</param>
        /// <param name="infoMessage">Info message, <seealso cref="UpdateError"/> .</param>
        void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage);

        /// <summary>
        /// This method will be called on the IDeviceUpdateCallbacks by the PhoenixService.DeviceUpdateCallbackManager singleton.
        /// </summary>
        /// <param name="mediumSessionId">The medium session id.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="status">The device construal state.</param>
        void UpdateStatusChanged(string mediumSessionId, string port, DeviceUpdateStatus status);

        /// <summary>
        /// This method will be called on the <see cref="IDeviceUpdateCallbacks"></see> by the PhoenixService.DeviceUpdateCallbackManager singleton.
        /// </summary>
        /// <param name="mediumSessionId">The medium session id.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="progress">Device construal progress information. <seealso cref="UpdateProgress"/></param>
        void UpdateProgressChanged(string mediumSessionId, string port, UpdateProgress progress);
    }
}
