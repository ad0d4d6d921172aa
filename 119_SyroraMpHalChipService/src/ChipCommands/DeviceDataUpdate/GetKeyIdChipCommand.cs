/*
 * Interactive chip command whose only data member is the integer KeyId; Name follows the class
 * name.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate
{
    [DataContract]
    public class GetKeyIdChipCommand : ChipCommand
    {

        public override string Name => nameof(GetKeyIdChipCommand);

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public int KeyId { get; set; }
    }
}
