/*
 * Represents one fitting service message and converts it to and from raw bytes. The first byte
 * packs the message type into its top 3 bits and the group into its low 5 bits. The second byte is
 * the opcode, and the rest is data. FromRaw checks that the length is at least 2 and that both
 * packed values are defined enum members. ToRaw writes the same layout back.
 */
using System;
using System.Linq;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
    /// <summary>
    /// Full-fledged Fitting Service message representation - Used by SPH message module
    /// </summary>
    /// <remarks>
    /// This class is materialized SPH version #8.0 functionality
    /// </remarks>    
    public class FittingMessage
    {
        public MessageType MessageType { get; set; }

        public Group Group { get; set; }

        public byte OpCode { get; set; }

        /// <summary>
        /// ToRaw reads Data.Length, so Data must be set before a message is serialized.
        /// </summary>
        public virtual byte[] Data { get; set; }

        public byte[] ToRaw()
        {
            var rawPacket = new byte[2 + Data.Length];

            // The type must fit in 3 bits and the group in 5 for FromRaw to recover them; for
            // example, type 2 and group 3 pack to 0x43.
            rawPacket[0] = (byte)(((byte)MessageType << 5) | (byte)Group);
            rawPacket[1] = OpCode;
            // An empty Data array produces just the two header bytes.
            if (Data.Length > 0)
            {
                Buffer.BlockCopy(Data, 0, rawPacket, 2, Data.Length);
            }

            return rawPacket;
        }

        /// <summary>
        /// Create FittingMessage from raw byte array
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        public static FittingMessage FromRaw(byte[] payload)
        {
            ArgumentNullException.ThrowIfNull(payload, nameof(payload));

            if (payload.Length < 2)
            {
                throw new ArgumentException("Mailformed payload. Should be at least 2 bytes", nameof(payload));
            }

            // Shifting out the low 5 bits leaves a type value from 0 to 7. A value with no
            // MessageType member throws before any message is built.
            var messageType = (int)payload[0] >> 5;
            if (!Enum.IsDefined(typeof(MessageType), messageType))
            {
                throw new InvalidOperationException("Undefined message type: " + messageType);
            }

            // Masking with 31 keeps only the low 5 bits, the group. It is checked against the
            // Group enum the same way as the type.
            var group = (int)payload[0] & 31;
            if (!Enum.IsDefined(typeof(Group), group))
            {
                throw new InvalidOperationException("Undefined message group: " + group);
            }

            // Data gets a new array holding the bytes after the header; a 2-byte payload yields an
            // empty array.
            return new FittingMessage() { MessageType = (MessageType)messageType, Group = (Group)group, OpCode = payload[1], Data = payload.Skip(2).ToArray() };
        }

        public override string ToString()
        {
            // The data bytes are listed as decimal numbers separated by commas.
            return $"Message: {this.MessageType}, Group: {this.Group}, Opcode: {this.OpCode}, Data: {string.Join(",", this.Data)}";
        }
    }
}
