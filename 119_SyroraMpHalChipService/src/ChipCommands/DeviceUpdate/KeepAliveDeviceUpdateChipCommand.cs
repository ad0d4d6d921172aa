/*
 * Device update keep-alive command reporting the running HiApplicationId, with the inherited
 * update token and serial number.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate
{
    [DataContract]
    public class KeepAliveDeviceUpdateChipCommand : DeviceUpdateChipCommandBase
    {
        [DataMember]
        public HiApplicationId RunningApplicationId { get; set; }

        public override string Name => nameof(KeepAliveDeviceUpdateChipCommand);
    }
}
