/*
 * Device update command naming the HiApplicationId to boot; update token and serial number come
 * from DeviceUpdateChipCommandBase.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate
{
    [DataContract]
    public class BootIntoApplicationChipCommand : DeviceUpdateChipCommandBase
    {
        [DataMember]
        public HiApplicationId BootApplicationId { get; set; }

        public override string Name => nameof(BootIntoApplicationChipCommand);
    }
}
