/*
 * Interactive chip command (IsInteractiveCommand is true) for one PackageCategory, with Data as
 * string-keyed object values, which the data contract serializer can carry only for types it
 * knows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate
{
    [DataContract]
    public class GetCurrentDeviceDataUpdatePackageChipCommand : ChipCommand
    {
        public override string Name => nameof(GetCurrentDeviceDataUpdatePackageChipCommand);

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public PackageCategory PackageCategory { get; set; }

        [DataMember]
        public IReadOnlyDictionary<string, object> Data { get; set; }
    }
}
