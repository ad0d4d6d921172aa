/*
 * Growable byte list with a single cursor, used both to build messages and to read them back, with
 * every multi-byte value written and read most significant byte first. Position is shared by
 * writes and reads: adding bytes inserts them at Position and moves it past them, and each Get
 * method reads from Position and advances it, so a buffer that has just been written is rewound by
 * setting Position to 0 before reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Protocol
{
    public class ByteBuffer : ICollection<byte>
    {
        private readonly List<byte> buffer;

        /// <summary>
        /// Not range checked when set; a read at or beyond Count throws from the underlying list.
        /// </summary>
        public int Position { get; set; }

        public int Count => buffer.Count;

        public bool IsReadOnly { get; }

        public int Remaining => Count - Position;

        public ByteBuffer()
        {
            buffer = new List<byte>();
        }

        public ByteBuffer(int capacity)
        {
            buffer = new List<byte>(capacity);
        }

        public ByteBuffer(IEnumerable<byte> data)
        {
            buffer = new List<byte>(data);
        }

        public void AddByte(byte item)
        {
            AddBytes(new[] { item });
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for a value outside 0 to 255, such as 300,
        /// instead of truncating it.
        /// </summary>
        public void AddByte<T>(T data) where T : struct
        {
            AddBytes(new[] { Convert.ToByte(data) });
        }

        /// <summary>
        /// At the end the bytes are appended; anywhere else they are inserted before the byte at
        /// Position and later bytes shift right, so nothing is overwritten. For example, with 01 02
        /// 03 and Position 1, adding AA gives 01 AA 02 03 and Position 2.
        /// </summary>
        public void AddBytes(params byte[] bytes)
        {
            if (Position == buffer.Count)
            {
                buffer.AddRange(bytes);
            }
            else
            {
                buffer.InsertRange(Position, bytes);
            }

            Position += bytes.Length;
        }

        public void AddBytes(ICollection<byte> bytes)
        {
            if (Position == buffer.Count)
            {
                buffer.AddRange(bytes);
            }
            else
            {
                buffer.InsertRange(Position, bytes);
            }

            Position += bytes.Count;
        }

        /// <summary>
        /// A plain sequence has no count, so the number added is taken from how much the list grew,
        /// and the sequence is enumerated once.
        /// </summary>
        public void AddBytes(IEnumerable<byte> bytes)
        {
            var countBefore = buffer.Count;

            if (Position == buffer.Count)
            {
                buffer.AddRange(bytes);
            }
            else
            {
                buffer.InsertRange(Position, bytes);
            }

            Position += buffer.Count - countBefore;
        }

        public void AddUInt16(ushort data)
        {
            AddBytes(FromUInt16(data));
        }

        public void AddUInt16<T>(T data) where T : struct
        {
            AddUInt16(Convert.ToUInt16(data));
        }

        /// <summary>
        /// Keeps only the low three bytes: 0x01020304 is written as 02 03 04.
        /// </summary>
        public void AddUInt24(uint data)
        {
            AddBytes((byte)(data >> 16), (byte)(data >> 8), (byte)data);
        }

        public void AddUInt24<T>(T data) where T : struct
        {
            AddUInt24(Convert.ToUInt32(data));
        }

        public void AddUInt32(uint data)
        {
            AddBytes((byte)(data >> 24), (byte)(data >> 16), (byte)(data >> 8), (byte)data);
        }

        public void AddUInt32<T>(T data) where T : struct
        {
            AddUInt32(Convert.ToUInt32(data));
        }

        public byte GetByte()
        {
            return buffer[Position++];
        }

        public ushort GetUInt16()
        {
            // Reads big-endian: bytes 12 34 give 0x1234.
            var data = (ushort)((buffer[Position] << 8) | buffer[Position + 1]);
            Position += 2;
            return data;
        }

        public uint GetUInt24()
        {
            var data = (uint)((buffer[Position] << 16) | (buffer[Position + 1] << 8) | buffer[Position + 2]);
            Position += 3;
            return data;
        }

        public uint GetUInt32()
        {
            var data = (uint)((buffer[Position] << 24) | (buffer[Position + 1] << 16) | (buffer[Position + 2] << 8) | buffer[Position + 3]);
            Position += 4;
            return data;
        }

        /// <summary>
        /// Unlike GetBytes, succeeds only when all maxBytes are available, and otherwise leaves
        /// Position unchanged.
        /// </summary>
        public bool TryGetBytes(int maxBytes, out byte[]? bytes)
        {
            if (Remaining >= maxBytes)
            {
                bytes = GetBytes(maxBytes);
                return true;
            }

            bytes = null;
            return false;
        }

        /// <summary>
        /// Returns fewer bytes when fewer remain, down to an empty array at the end, rather than
        /// throwing for a count that is too large.
        /// </summary>
        public byte[] GetBytes(int maxBytes)
        {
            var remaining = Remaining;
            var count = remaining > maxBytes
                ? maxBytes
                : remaining;

            var result = new byte[count];
            buffer.CopyTo(Position, result, 0, count);
            Position += count;
            return result;
        }

        /// <summary>
        /// Reads by absolute index and leaves Position unchanged.
        /// </summary>
        public IList<byte> GetRange(int index, int count)
        {
            var data = buffer.GetRange(index, count);
            return data;
        }

        /// <summary>
        /// Returns all remaining bytes and increases position.
        /// </summary>
        public byte[] GetRemainingBytes()
        {
            var remaining = Remaining;
            var result = new byte[remaining];
            buffer.CopyTo(Position, result, 0, remaining);
            Position += remaining;
            return result;
        }

        public ByteBuffer GetByteBuffer(int numberOfBytes)
        {
            return new ByteBuffer(GetBytes(numberOfBytes));
        }

        public void Clear()
        {
            buffer.Clear();
            Position = 0;
        }

        public override string ToString()
        {
            return string.Join(" ", buffer.Select(b => $"{b:X2} "));
        }

        #region ICollection<byte>

        public void Add(byte item)
        {
            AddBytes(item);
        }

        public IEnumerator<byte> GetEnumerator()
        {
            return buffer.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Contains(byte item)
        {
            return buffer.Contains(item);
        }

        public void CopyTo(byte[] array, int arrayIndex)
        {
            buffer.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first occurrence anywhere in the list; Position moves back only when it
        /// would otherwise lie past the end.
        /// </summary>
        public bool Remove(byte item)
        {
            var result = buffer.Remove(item);
            if (result && Position > Count)
            {
                Position--;
            }

            return result;
        }

        #endregion

        public static byte[] FromUInt16(ushort data) => new[] { (byte)(data >> 8), (byte)data };

        /// <summary>
        /// Four bytes: the year as a big-endian 16-bit value, then the month and the day as one
        /// byte each.
        /// </summary>
        public static byte[] FromDate(DateTime date)
        {
            ushort value = (ushort)date.Year;
            return new[] { (byte)(value >> 8), (byte)value, (byte)date.Month, (byte)date.Day };
        }
    }
}
