/*
 * Chip command that pairs a device update package with a Guid update token; the package holds info
 * strings, a manifest and the update data bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate
{
    [DataContract]
    public class ApplyDeviceUpdatePackageChipCommand : ChipCommand
    {
        [DataMember]
        public Guid UpdateToken { get; set; }

        [DataMember]
        public DeviceUpdatePackage DeviceUpdatePackage { get; set; }

        public override string Name => "ApplyDeviceUpdatePackageChipCommand";
    }
}
#pragma warning restore 1591
