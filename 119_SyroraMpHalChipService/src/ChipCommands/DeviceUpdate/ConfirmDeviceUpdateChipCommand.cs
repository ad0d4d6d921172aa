/*
 * Device update command naming the HiApplicationId being updated, plus the inherited update token
 * and serial number.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate
{
    [DataContract]
    public class ConfirmDeviceUpdateChipCommand : DeviceUpdateChipCommandBase
    {
        [DataMember]
        public HiApplicationId UpdateApplicationId { get; set; }

        public override string Name => nameof(ConfirmDeviceUpdateChipCommand);
    }
}
