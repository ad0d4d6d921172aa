namespace Syrora.MpHal.HIConnectionManager
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for the bonding service client.
    /// </summary>
    public interface IBondingServiceClient
    {
        /// <summary>
        /// Deletes a bonded streaming device.
        /// </summary>
        /// <param name="sessionId">Session id.</param>
        /// <param name="port">Port.</param>
        /// <param name="deviceHandle">Device handle.</param>
        /// <returns>Task.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the session Id is not existing.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the port is not existing.</exception>
        Task RemoveBondedStreamingDeviceAsync(string sessionId, string port, int deviceHandle);

        /// <summary>
        /// Retrieves the bonded streaming devices.
        /// </summary>
        /// <param name="sessionId">Session id.</param>
        /// <param name="port">Port.</param>
        /// <returns>Collection of bonded devices.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the session Id is not existing.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the port is not existing.</exception>
        Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(string sessionId, string port);

        /// <summary>
        /// Subscribes to the bonding service client.
        /// </summary>
        /// <param name="sessionId">Session id.</param>
        /// <param name="port">Port.</param>
        /// <param name="callbacks">Callback functions to receive events.</param>
        /// <returns>Task.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the session Id is not existing.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the port is not existing.</exception>
        Task SubscribeAsync(string sessionId, string port, IBondingServiceChipCallbacks callbacks);

        /// <summary>
        /// Unsubscribes from the bonding service client.
        /// </summary>
        /// <param name="sessionId">Session id.</param>
        /// <param name="port">Port.</param>
        /// <returns>Task.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the session Id is not existing.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the port is not existing.</exception>
        Task UnsubscribeAsync(string sessionId, string port);
    }
}
