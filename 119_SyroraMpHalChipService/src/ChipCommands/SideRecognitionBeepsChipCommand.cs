/*
 * Control chip command with a single integer Volume; no range is checked here, so any int value is
 * accepted.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class SideRecognitionBeepsChipCommand : ChipCommand
    {
        public override string Name => "SideRecognitionBeepsChipCommand";

        public override bool IsControlCommand => true;

        [DataMember]
        public int Volume { get; set; }
    }
}
#pragma warning restore 1591
