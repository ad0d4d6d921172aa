using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// A package with an update to the target device. 
    /// </summary>
    [DataContract]
    public class DeviceUpdatePackage
    {
        /// <summary>
        /// Definition of the package. It defines the binary encoding
        /// of the <see cref="DataContract"/> properties.
        /// 
        /// <h4>Examples:</h4>
        /// <samp>EPD:1000:DFU:0000:SRBD:2000</samp>: This package contains an EEPROM Patch Disk (EPD) with version <samp>1000</samp>,
        /// a Device Firmware Update (DFU) with version <samp>0000</samp> and a Service Record Block Disk (SRBD) with version <samp>2000</samp>.
        /// 
        /// <samp>EPD</samp>: This package contains an EEPROM Patch Disk (EPD). The version is not defined.
        /// </summary>
        [DataMember]
        public string[] Info { get; set; }

        /// <summary>
        /// Manifest for the binary <see cref="Data"/>.
        /// </summary>
        [DataMember]
        public byte[] Manifest { get; set; }

        /// <summary>
        /// Update data in the format defined by the <see cref="Info"/>.
        /// </summary>
        [DataMember]
        public byte[] Data { get; set; }
    }
}
#pragma warning restore 1591
