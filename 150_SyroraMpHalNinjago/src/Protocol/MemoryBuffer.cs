/*
 * Read-only cursor over a byte array that mirrors the reading side of ByteBuffer, decoding values
 * most significant byte first and advancing Position past each read. The array is wrapped, not
 * copied, so later changes to it are seen by reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Protocol
{
    public class MemoryBuffer
    {
        private readonly ReadOnlyMemory<byte> buffer;

        public int Position { get; set; }

        public MemoryBuffer(byte[] data)
        {
            buffer = data;
        }

        public byte GetByte()
        {
            // Slice throws ArgumentOutOfRangeException when a read runs past the end, and Position
            // is left unchanged in that case.
            var byteSpan = buffer.Slice(Position, 1);
            Position++;
            return byteSpan.Span[0];
        }

        public ushort GetUInt16()
        {
            var bytes = buffer.Slice(Position, 2).Span;
            Position += 2;
            return (ushort)((bytes[0] << 8) | bytes[1]);
        }

        public uint GetUInt24()
        {
            var bytes = buffer.Slice(Position, 3).Span;
            Position += 3;
            return (uint)((bytes[0] << 16) | (bytes[1] << 8) | bytes[2]);
        }

        public uint GetUInt32()
        {
            var bytes = buffer.Slice(Position, 4).Span;
            Position += 4;
            return (uint)((bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3]);
        }

        /// <summary>
        /// The returned span views the same array, so no bytes are copied.
        /// </summary>
        public ReadOnlySpan<byte> GetBytes(int maxBytes)
        {
            var byteSpan = buffer.Slice(Position, maxBytes);
            Position += maxBytes;
            return byteSpan.Span;
        }
        
        /// <summary>
        /// Reads from an absolute start and ignores Position; a range running past the end returns
        /// count zero bytes instead of throwing.
        /// </summary>
        public byte[] TakeSlice(int start, int count)
        {
            Memory<byte> returnValue = new byte[count];
            if (start + count > buffer.Length)
            {
                return new byte[count];
            }

            buffer.Slice(start, count).CopyTo(returnValue);
            return returnValue.ToArray();
        }
    }
}
