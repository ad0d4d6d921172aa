using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    /// <summary>
    /// Identifies one device and the firmware package offered for it.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class UpdateInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string Token { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string PackageId { get; set; }

        /// <summary>
        /// Gets or sets the firmware version that is considered available.
        /// This will initially be the Phoenix believed device firmware version, but can be updated if an updated package is available on the cloud.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Version AvailableFirmwareVersion { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string DeviceInformation { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int SerialNumber { get; set; }
        
        /// <inheritdoc />
        public override string ToString()
        {
            // Prints only the serial number, so Token, PackageId and DeviceInformation never show
            // up in logs.
            return $"UpdateInfo: SerialNumber: {SerialNumber}";
        }

        /// <summary>
        /// Deep copies the component, thus ensuring that the returned instance shares nothing with the original instance.
        /// </summary>
        public UpdateInfo Copy()
        {
            // Strings are immutable and SerialNumber is a value type, so copying them shares
            // nothing that can change. AvailableFirmwareVersion is a Version instance assigned
            // here as it is, so both objects refer to the same instance.
            return new UpdateInfo
            {
                Token = this.Token,
                PackageId = this.PackageId,
                SerialNumber = this.SerialNumber,
                DeviceInformation = this.DeviceInformation,
                AvailableFirmwareVersion = this.AvailableFirmwareVersion,
            };
        }
    }
}
