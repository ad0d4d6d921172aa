/*
 * Converts between full Guids and 16-bit UUIDs built on the Bluetooth base UUID, and encodes
 * either form as bytes. Every method relies on Guid.ToByteArray storing the first three fields
 * little-endian.
 */
using System;
using System.Linq;

namespace Galmeria.Cosmos
{
    public static class UuidUtils
    {
        private static readonly Guid baseUuid = new Guid("00000000-0000-1000-8000-00805F9B34FB");
        private static readonly byte[] baseUuidAsBytes = baseUuid.ToByteArray();
        private static readonly byte[] baseUuidFieldDAsBytes = new byte[8];

        static UuidUtils()
        {
            Array.Copy(baseUuidAsBytes, 8, baseUuidFieldDAsBytes, 0, 8);
        }

        /// <summary>
        /// Clearing bytes 0 and 1 removes the 16-bit value, so 0000180F-0000-1000-8000-00805F9B34FB
        /// matches the base and returns true.
        /// </summary>
        public static bool IsShortUuid(Guid uuid)
        {
            byte[] bytes = uuid.ToByteArray();
            bytes[0] = 0;
            bytes[1] = 0;
            return bytes.SequenceEqual(baseUuidAsBytes);
        }

        /// <summary>
        /// Reads the low 16 bits of the first field without checking IsShortUuid.
        /// </summary>
        public static ushort GetShortUuid( Guid uuid )
        {
            return BitConverter.ToUInt16(uuid.ToByteArray(), 0);
        }

        public static Guid ConvertShortIdToUuid(ushort shortId)
        {
            return new Guid(shortId, 0, 0x1000, baseUuidFieldDAsBytes);
        }

        public static byte[] UuidToBytes(object uuid)
        {
            if (uuid is UInt16)
            {
                return BitConverter.GetBytes((UInt16)uuid);
            }
            else if (uuid is Guid)
            {
                // The three partial reversals put the fields in canonical big-endian order. The
                // full reversal then gives the whole value least significant byte first, so the
                // base UUID becomes FB 34 9B 5F 80 00 00 80 00 10 00 00 00 00 00 00.
                byte[] s = ((Guid)uuid).ToByteArray();
                Array.Reverse(s, 0, 4);
                Array.Reverse(s, 4, 2);
                Array.Reverse(s, 6, 2);
                Array.Reverse(s);
                return s;
            }
            else
            {
                throw new ArgumentException("UUID must be a UInt16 or Guid");
            }
        }
    }
}
