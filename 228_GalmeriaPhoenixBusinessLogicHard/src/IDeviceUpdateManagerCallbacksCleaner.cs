namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Device update manager callbacks cleaner
    /// </summary>
    public interface IDeviceUpdateManagerCallbacksCleaner
    {
        /// <summary>
        /// Cleans up the specified callback.
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The connection port.</param>
        void CleanupCallback(string mediumSessionId, string port);
    }
}
