namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate
{
    /// <summary>
    /// Class for handling DeviceUpdate command data.
    /// </summary>
    internal class DeviceUpdateCommandData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUpdateCommandData"/> class.
        /// </summary>
        /// <param name="updateToken">Update token.</param>
        /// <param name="serialNumber">Serial number.</param>
        public DeviceUpdateCommandData(Guid updateToken, string? serialNumber = null)
        {
            UpdateToken = updateToken;
            // Null when no serial number is passed, which the optional parameter allows.
            SerialNumber = serialNumber;
        }

        /// <summary>
        /// Gets update token.
        /// </summary>
        public Guid UpdateToken { get; }

        /// <summary>
        /// Gets serial number.
        /// </summary>
        public string? SerialNumber { get; }
    }
}
