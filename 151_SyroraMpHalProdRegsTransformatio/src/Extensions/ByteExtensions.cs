using System.Collections.Generic;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Extensions
{
    internal static class ByteExtensions
    {
        /// <summary>
        /// Custom made code to convert from byte to booleans in order, lowest byte first and lowest bits first
        /// </summary>
        internal static IEnumerable<bool> ToBits(this byte value)
        {
            var result = new bool[8];
            for (var i = 0; i < 8; i++)
            {
                // Bit i of the byte goes to index i, which mirrors the packing order of
                // BooleanExtensions.ToByteArray.
                result[i] = (value & (1 << i)) != 0;
            }

            return result;
        }

        /// <summary>
        /// Calculates the CRC16 check using Consultative Committee for Space Data Systems recommended factor; > x16  + x12   + x5 + 1 with initial all-ones pattern
        /// </summary>
        /// <param name="data">The data to calculate CRC16 check for.</param>
        /// <returns>The CRC16 checksum</returns>
        public static ushort GetCheckSum(this IEnumerable<byte> data)
        {
            // The register starts at 0xFFFF, but a null input returns 0, not the initial value.
            ushort ReturnCrc = 0xFFFF;
            if (data == null) return 0;

            foreach (byte item in data)
            {
                int temp = item & 0xFF;
                int bitMask;
                for (bitMask = 0x80; bitMask > 0; bitMask >>= 1)
                {
                    ushort Bit;
                    if ((ReturnCrc & 0x8000) != 0) Bit = 0x1021; else Bit = 0;
                    ReturnCrc <<= 1;
                    // Shifts each data bit in, most significant bit first, while applying the
                    // 0x1021 polynomial when the top bit falls out.
                    if ((temp & bitMask) != 0) ReturnCrc |= 1;
                    ReturnCrc ^= Bit;
                }
            }
            int k;
            // Sixteen extra zero-bit shifts flush the register, which gives the augmented form of
            // the CRC. Removing this loop changes every stored checksum.
            for (k = 16; k > 0; k--)
            {
                ushort Bit;
                if ((ReturnCrc & 0x8000) != 0) Bit = 0x1021; else Bit = 0;
                ReturnCrc = (ushort)((ReturnCrc << 1) ^ Bit);
            }
            return ReturnCrc;
        }

    }
}
