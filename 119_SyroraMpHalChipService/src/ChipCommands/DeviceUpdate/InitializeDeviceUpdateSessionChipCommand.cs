/*
 * Device update session setup command naming the application to update and the one to boot;
 * CanBootHi is false when unset.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate
{
    [DataContract]
    public class InitializeDeviceUpdateSessionChipCommand : DeviceUpdateChipCommandBase
    {
        [DataMember]
        public HiApplicationId UpdateApplicationId { get; set; }

        [DataMember]
        public HiApplicationId BootApplicationId { get; set; }

        [DataMember]
        public bool CanBootHi { get; set; }

        public override string Name => nameof(InitializeDeviceUpdateSessionChipCommand);
    }
}
