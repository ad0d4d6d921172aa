using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HIConnection
{
    /// <summary>
    /// Represents a bonded device info.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class BondedDeviceInfo
    {
        /// <summary>
        /// Gets the device handle.
        /// </summary>
        /// <value>
        /// The device handle.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public int DeviceHandle { get; set; }

        /// <summary>
        /// Gets the mac address.
        /// </summary>
        /// <value>
        /// The mac address.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public byte[] MacAddress { get; set; }

        /// <summary>
        /// Gets the type of the bonded device.
        /// </summary>
        /// <value>
        /// The type of the bonded device.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public BondedDeviceType BondedDeviceType { get; set; }
    }
}
