/*
 * A growable byte list with one cursor, used both to build and to parse binary records whose
 * multi-byte integers are big-endian, most significant byte first. Every write inserts at
 * Position, or appends when Position is at the end, and then moves Position past the written
 * bytes. Every read takes bytes from Position and moves it forward. Because writes and reads share
 * that one cursor, a buffer that was just filled must have Position set back before it is parsed.
 * The data constructor starts at 0, so it can be parsed at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Syrora.MpHal.MediumService.Common
{
    /// <summary>
    /// Add from ICollection goes through AddBytes, so collection-style adds also insert at the
    /// cursor rather than always appending.
    /// </summary>
    public class ByteBuffer : ICollection<byte>
    {
        private readonly List<byte> buffer;

        /// <summary>
        /// Index of the next read or insert; the setter does not check it against Count.
        /// </summary>
        public int Position { get; set; }

        public int Count => buffer.Count;

        public bool IsReadOnly { get; }

        /// <summary>
        /// Count 10 with Position 4 gives 6. The result is negative if Position has been set past
        /// Count.
        /// </summary>
        public int Remaining => Count - Position;

        public ByteBuffer()
        {
            buffer = new List<byte>();
        }

        public ByteBuffer(int capacity)
        {
            buffer = new List<byte>(capacity);
        }

        /// <summary>
        /// Position starts at 0, so the copied data can be read from its first byte.
        /// </summary>
        public ByteBuffer(IEnumerable<byte> data)
        {
            buffer = new List<byte>(data);
        }

        public void AddByte(byte item)
        {
            AddBytes(new[] { item });
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for values outside 0 to 255, for example an int
        /// of 300.
        /// </summary>
        public void AddByte<T>(T data) where T : struct
        {
            AddBytes(new[] { System.Convert.ToByte(data) });
        }

        /// <summary>
        /// Buffer [1,2,3] at Position 1 with AddBytes(9,8) becomes [1,9,8,2,3] with Position 3, so
        /// the next write lands after the inserted bytes.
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

        public void AddBytes(IEnumerable<byte> bytes)
        {
            // A plain IEnumerable may not expose its length, so the number added is taken as the
            // Count difference before and after the insert.
            var dataToAdd = buffer.Count;
            if (Position == buffer.Count)
            {
                buffer.AddRange(bytes);
            }
            else
            {
                buffer.InsertRange(Position, bytes);
            }
            Position += buffer.Count - dataToAdd;
        }

        public void AddUInt16(ushort data)
        {
            AddBytes(FromUInt16(data));
        }

        public void AddUInt16<T>(T data) where T : struct
        {
            AddUInt16(System.Convert.ToUInt16(data));
        }

        /// <summary>
        /// Only the low three bytes are written and the top byte is dropped, so 0x12345678 is
        /// written as 34 56 78.
        /// </summary>
        public void AddUInt24(uint data)
        {
            AddBytes(
                (byte)(data >> 16),
                (byte)(data >> 8),
                (byte)(data));
        }

        public void AddUInt24<T>(T data) where T : struct
        {
            AddUInt24(System.Convert.ToUInt32(data));
        }

        public void AddUInt32(uint data)
        {
            AddBytes(
                (byte)(data >> 24),
                (byte)(data >> 16),
                (byte)(data >> 8),
                (byte)(data));
        }

        public void AddUInt32<T>(T data) where T : struct
        {
            AddUInt32(System.Convert.ToUInt32(data));
        }

        public byte GetByte()
        {
            return buffer[Position++];
        }

        public ushort GetUInt16()
        {
            // Bytes 0x01 0x02 give 0x0102 = 258. When too few bytes remain, the List indexer
            // throws ArgumentOutOfRangeException.
            return (ushort)(
                (buffer[Position++] << 8) |
                buffer[Position++]);
        }

        public uint GetUInt24()
        {
            return (uint)
                (buffer[Position++] << 16 |
                 buffer[Position++] << 8 |
                 buffer[Position++]);
        }

        public uint GetUInt32()
        {
            return (uint)(
                buffer[Position++] << 24 |
                buffer[Position++] << 16 |
                buffer[Position++] << 8 |
                buffer[Position++]);
        }

        /// <summary>
        /// All or nothing: when fewer than maxBytes remain it returns false with a null array and
        /// leaves Position where it was. A maxBytes of 0 succeeds with an empty array.
        /// </summary>
        public bool TryGetBytes(int maxBytes, out byte[] bytes)
        {
            if (Remaining >= maxBytes)
            {
                bytes = GetBytes(maxBytes);
                return true;
            }
            else
            {
                bytes = null;
                return false;
            }
        }

        public byte[] GetBytes(int maxBytes)
        {
            var remaining = Remaining;
            // Clamps to what is left, so with 3 remaining and maxBytes 5 the call returns 3 bytes
            // and Position ends at Count.
            var numBytes = (remaining > maxBytes)
                ? maxBytes
                : remaining;
            var result = new byte[numBytes];
            buffer.CopyTo(Position, result, 0, numBytes);
            Position += numBytes;

            return result;
        }

        /// <summary>
        /// Index is absolute, and Position is neither used nor moved.
        /// </summary>
        public IList<byte> GetRange(int index, int count)
        {
            return buffer.GetRange(index, count);
        }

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
            // The bytes are consumed from this buffer, and the new buffer starts at Position 0,
            // ready to parse.
            return new ByteBuffer(GetBytes(numberOfBytes));
        }

        public void Clear()
        {
            buffer.Clear();
            Position = 0;
        }

        public override string ToString()
        {
            // Each byte is formatted with a trailing space and then joined with another space, so
            // [0x0A,0xFF] gives "0A  FF ".
            return string.Join(" ", buffer.Select(b => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:X2} ", b)));
        }

        #region ICollection
        public void Add(byte item)
        {
            AddBytes(item);
        }

        public IEnumerator<byte> GetEnumerator()
        {
            return buffer.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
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

        public bool Remove(byte item)
        {
            // List.Remove removes the first matching byte anywhere in the list. Position is
            // lowered only when it would exceed the new Count, so a cursor at the end stays at the
            // end: Count 5 and Position 5 become 4 and 4.
            var didRemove = buffer.Remove(item);
            if (didRemove && Position > Count)
            {
                Position--;
            }
            return didRemove;
        }
        #endregion

        #region Statics

        public static byte[] FromUInt16(ushort data)
        {
            return new[] { (byte)(data >> 8), (byte)(data) };
        }

        /// <summary>
        /// Four bytes: the year as two big-endian bytes, then one byte each for month and day. The
        /// time of day is dropped.
        /// </summary>
        public static byte[] FromDate(System.DateTime date)
        {
            var year = (ushort)date.Year;
            return new[] { (byte)(year >> 8), (byte)(year), (byte)date.Month, (byte)date.Day };
        }

        #endregion
    }
}
