/*
 * Chip command for reading raw binary data: Offset and Length describe the span, and RawData holds
 * the bytes.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ReadRawBinaryChipCommand : ChipCommand
    {
        public override string Name => "ReadRawBinaryChipCommand";

        [DataMember]
        public int Offset { get; set; }

        [DataMember]
        public int Length { get; set; }

        /// <summary>
        /// A byte array that stays null until assigned.
        /// </summary>
        [DataMember]
        public byte[] RawData { get; set; }
    }
}
#pragma warning restore 1591
