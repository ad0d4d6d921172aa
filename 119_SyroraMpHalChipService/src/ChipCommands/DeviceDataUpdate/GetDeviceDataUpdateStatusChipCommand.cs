/*
 * Interactive chip command holding a Guid update token and a DeviceDataUpdateStatus; Name comes
 * from nameof, so it follows class renames.
 */
using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate
{
    [DataContract]
    public class GetDeviceDataUpdateStatusChipCommand : ChipCommand
    {

        public override string Name => nameof(GetDeviceDataUpdateStatusChipCommand);

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public Guid UpdateToken { get; set; }

        [DataMember]
        public DeviceDataUpdateStatus DeviceDataUpdateStatus { get; set; }
    }
}
