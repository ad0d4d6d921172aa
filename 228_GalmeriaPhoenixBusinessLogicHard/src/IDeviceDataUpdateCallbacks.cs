namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Callbacks, update statuses
    /// </summary>
    public interface IDeviceDataUpdateCallbacks
    {
        /// <summary>
        /// This method will be called on the client when the device data update facade encounters a fatal error conditions.
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="errorId">The error id.</param>
        /// <param name="infoMessage">Detailed information about the error.</param>
        void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage);

        /// <summary>
        /// This method will be called on the client when the status of the device data update facade changes session state.
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The connection port.</param>
        /// <param name="status">The new status.</param>
        void UpdateStatusChanged(string mediumSessionId, string port, DeviceDataUpdateStatus status);
    }
}
