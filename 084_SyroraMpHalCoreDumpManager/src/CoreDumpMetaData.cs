using System;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
namespace Syrora.MpHal.CoreDumpManager
{
    /// <summary>
    /// Datatype to contain metadata extracted from core dump, if it is present
    /// </summary>
    public class CoreDumpMetaData
    {
        /// <summary>
        /// Format version of core dump meta data
        /// </summary>
        public Version FormatVersion { get; set; }

        /// <summary>
        /// GMU of the device, the core dump is from
        /// </summary>
        public uint GenericModelUid { get; set; }

        /// <summary>
        /// Platform config of the device, the core dump is from
        /// </summary>
        public uint HardwarePlatformConfiguration { get; set; }

        /// <summary>
        /// Application type of the device the coredump is extracted from
        /// </summary>
        public ApplicationType ApplicationType { get; set; }

        /// <summary>
        /// Package type from Metax
        /// </summary>
        public PackageType PackageUid { get; set; }

        /// <summary>
        /// The release package the device was running when the coredump was generated
        /// </summary>
        public Version ReleasePackageVersion { get; set; }

        /// <summary>
        /// The configuration package checksum
        /// </summary>
        public uint ConfigurationPackageChecksum { get; set; }

        /// <summary>
        /// The checksum of the ES platform used by the device
        /// </summary>
        public uint ESPlatformChecksum { get; set; }

        /// <summary>
        /// The firmware checksum of the device running
        /// </summary>
        public uint FirmwareChecksum { get; set; }

        /// <summary>
        /// The length of the core dump data
        /// </summary>
        public uint EncodedCoreDumpDataLength { get; set; }

        /// <summary>
        /// The CRC of the header - used for integrity checks
        /// </summary>
        public uint HeaderCRC { get; set; }

        /// <summary>
        /// The length of the header
        /// </summary>
        public byte HeaderLength { get; set; }
    }
}
