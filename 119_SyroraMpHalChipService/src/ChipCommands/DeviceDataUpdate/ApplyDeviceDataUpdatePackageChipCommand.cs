/*
 * Serializable chip command carrying a DeviceUpdatePackage, its PackageCategory and a Guid update
 * token; Name comes from nameof, so renaming the class changes the command name.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate
{
    [DataContract]
    public class ApplyDeviceDataUpdatePackageChipCommand : ChipCommand
    {
        [DataMember]
        public Guid UpdateToken { get; set; }

        [DataMember]
        public DeviceUpdatePackage DeviceUpdatePackage { get; set; }

        [DataMember]
        public PackageCategory PackageCategory { get; set; }

        public override string Name => nameof(ApplyDeviceDataUpdatePackageChipCommand);
    }
}
