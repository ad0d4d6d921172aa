using System;
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade
{
    /// <summary>
    /// A streaming device attached for a firmware upgrade, with the firmware it has and the one
    /// available for it.
    /// </summary>
    [DataContract]
    public class StreamingDevice
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public CosmosDeviceType DeviceType { get; set; }

        [DataMember]
        public string DeviceInformation { get; set; }

        [DataMember]
        public Version AvailableFirmwareVersion { get; set; }

        [DataMember]
        public ErrorCode Error { get; set; }

        [DataMember]
        public Version FirmwareVersion { get; set; }

        [DataMember]
        public bool IsInSafeMode { get; set; }

        [DataMember]
        public int OemId { get; set; }

        [DataMember]
        public string PackageId { get; set; }

        [DataMember]
        public int SerialNumber { get; set; }

        [DataMember]
        public string ReleaseNotes { get; set; }

        [DataMember]
        public string PackagePath { get; set; }

        /// <summary>
        /// The versions are cloned; the strings are shared, as they cannot change.
        /// </summary>
        public StreamingDevice Copy()
        {
            var copy = (StreamingDevice)MemberwiseClone();
            copy.AvailableFirmwareVersion = (Version)AvailableFirmwareVersion?.Clone();
            copy.FirmwareVersion = (Version)FirmwareVersion?.Clone();
            return copy;
        }
    }
}
