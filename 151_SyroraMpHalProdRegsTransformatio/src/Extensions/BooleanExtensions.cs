/*
 * Packs a bit sequence into bytes and counts how many bytes a sequence needs. Bits fill each byte
 * from the least significant bit upward, the same order ByteExtensions.ToBits uses to unpack them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ProdRegsTransformationEngine.Extensions
{
    internal static class BooleanExtensions
    {
        internal static byte[] ToByteArray(this IEnumerable<bool> bits)
        {
            ArgumentNullException.ThrowIfNull(bits, nameof(bits));

            var listBits = bits.ToList();
            var bitsCount = listBits.Count;

            var mod8 = bitsCount % 8;
            if (mod8 != 0)
            {
                // Rounds up to whole bytes, with the padding bits left false, e.g. 10 bits become
                // 16 and yield 2 bytes.
                bitsCount += (8 - mod8);
            }

            var buffer = new bool[bitsCount];
            listBits.CopyTo(buffer, 0);

            var result = new List<byte>();
            for (var startBit = 0; startBit < bitsCount; startBit += 8)
            {
                byte elem = 0;
                for (var bitIndex = 0; bitIndex < 8; bitIndex++)
                {
                    if (buffer[startBit + bitIndex])
                    {
                        // The i-th bit of each group of eight sets bit i of its byte, so the first
                        // bit lands in the lowest position.
                        elem |= (byte)(1 << bitIndex);
                    }
                }
                result.Add(elem);
            }
            return result.ToArray();
        }

        internal static int CalculateNumberOfBytesNeeded(this IEnumerable<bool> bits)
        {
            var bitLength = bits.Count();
            // This is a ceiling division by 8, e.g. 10 bits give 1 whole byte plus a remainder of
            // 2, so 2 bytes.
            var numBytes = bitLength >> 3;
            var remainder = bitLength & 7; // & 7 is superfast way to %8

            if (remainder != 0)
            {
                numBytes++;
            }
            return numBytes;
        }
    }
}
