namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Device data update manager callbacks cleaner
    /// </summary>
    public interface IDeviceDataUpdateManagerCallbacksCleaner
    {
        /// <summary>
        /// Unregisters all callbacks associated with clientSessionId
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        void UnregisterCallbacks(string mediumSessionId);
    }
}
