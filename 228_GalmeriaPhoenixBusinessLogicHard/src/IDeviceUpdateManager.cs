namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;

    /// <summary>
    /// Device update manager
    /// </summary>
    public interface IDeviceUpdateManager
    {
        /// <summary>
        /// Start Update Session
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="token">token</param>
        /// <param name="serialNumber">serial nummber</param>
        /// <param name="callbacks">The facade callback.</param>
        /// <returns>Task completing when the device update session has been established.</returns>
        Task BeginUpdateSessionAsync(string mediumSessionId, string port, Guid token, string serialNumber, IDeviceUpdateCallbacks callbacks);

        /// <summary>
        /// Apply device update
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="token">token</param>
        /// <param name="updatePackage">combined update package</param>
        /// <returns>Task completing when the device update has finished.</returns>
        Task ApplyUpdateAsync(string mediumSessionId, string port, Guid token, CombinedUpdatePackage updatePackage);

        /// <summary>
        /// End Update Session
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="token">token</param>
        /// <param name="keepSopiSession">Keep sopi session</param>
        /// <returns>Task completing when the device update session has ended.</returns>
        Task EndUpdateSessionAsync(string mediumSessionId, string port, Guid token, bool keepSopiSession);
    }
}
