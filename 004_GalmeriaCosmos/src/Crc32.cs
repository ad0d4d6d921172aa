using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320, initial value and final XOR
    /// 0xFFFFFFFF) over firmware images and flash pages.
    /// </summary>
    public class Crc32
    {
        private static readonly UInt32[] table = BuildTable();

        private static UInt32[] BuildTable()
        {
            UInt32[] t = new UInt32[256];
            for (UInt32 i = 0; i < 256; i++)
            {
                UInt32 c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        public UInt32 Crc32_CheckSum(Byte[] data, UInt32 length)
        {
            UInt32 crc = 0xFFFFFFFF;
            for (UInt32 i = 0; i < length; i++)
                crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }

        /// <summary>
        /// The CRC-32 the CSR tools put in their images: the same polynomial processed most
        /// significant bit first (0x04C11DB7), initial value and final XOR 0xFFFFFFFF.
        /// </summary>
        public UInt32 Crc32_CheckSumCsrStyle(Byte[] data, UInt32 length)
        {
            UInt32 crc = 0xFFFFFFFF;
            for (UInt32 i = 0; i < length; i++)
            {
                crc ^= (UInt32)data[i] << 24;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
