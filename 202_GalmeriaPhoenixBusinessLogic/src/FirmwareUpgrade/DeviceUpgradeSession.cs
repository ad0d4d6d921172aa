using System;
using System.Linq;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// Session state for a device upgrade; it is copied through Copy so callers do not share the
    /// stored arrays or the updating device.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    [SessionDataContract]
    public class DeviceUpgradeSession
    {
        /// <summary>
        /// Gets or sets the id of this upgrade session.
        /// <para>
        /// This Id will be of the form "DeviceUpgradeSession_&lt;Guid&gt;" and is for informational/debugging purposes only.
        /// </para>
        /// </summary>
        /// <value>
        /// The session binding identifier.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string DeviceUpgradeSessionId { get; set; }

        /// <summary>
        /// Gets or sets the devices attached to the computer. 
        /// </summary>
        /// <value>
        /// The attached devices.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public StreamingDevice[] AttachedDevices { get; set; }

        /// <summary>
        /// Gets or sets the updating device.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public UpdateInfo UpdatingDevice { get; set; }

        /// <summary>
        /// Deep copies the component, thus ensuring that the returned instance shares nothing with the original instance.
        /// </summary>
        public DeviceUpgradeSession Copy()
        {
            // A null AttachedDevices or UpdatingDevice stays null in the copy; a new array is
            // built so that changing it does not affect the original.
            var copy = new DeviceUpgradeSession
            {
                DeviceUpgradeSessionId = this.DeviceUpgradeSessionId,
                AttachedDevices = this.AttachedDevices?.Select(x => x.Copy()).ToArray(),
                UpdatingDevice = this.UpdatingDevice?.Copy(),
            };

            return copy;
        }
    }
}
