/*
 * Chip command that writes RawData at Offset; unlike the read command, it has no Length field,
 * only the byte array itself.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class WriteRawBinaryChipCommand : ChipCommand
    {
        public override string Name => "WriteRawBinaryChipCommand";

        [DataMember]
        public int Offset { get; set; }

        [DataMember]
        public byte[] RawData { get; set; }
    }
}
#pragma warning restore 1591
