/*
 * Chip command that writes a Data byte array at an integer Offset along a Route, which is itself
 * given as a byte array.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class WriteNocChipCommand : ChipCommand
    {
        public override string Name => "WriteNocChipCommand";

        [DataMember]
        public byte[] Route { get; set; }

        [DataMember]
        public int Offset { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
#pragma warning restore 1591
