using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Syrora.MpHal.Ninjago.Protocol
{
    public static class CrcCalculator
    {
        /// <summary>
        /// CRC-8 class defined for lock purpose, to avoid crashes in case of multithreading.
        /// </summary>
        private static readonly Object CalcLock8 = new Object();

        /// <summary>
        /// CRC-16 class defined for lock purpose, to avoid crashes in case of multithreading.
        /// </summary>
        private static readonly Object CalcLock16 = new Object();    

        /// <summary>
        /// CRC-32 class defined for lock purpose, to avoid crashes in case of multithreading.
        /// </summary>
        private static readonly Object CalcLock32 = new Object();

        /// <summary>
        /// CRC-8 object defined in order to lower runtime
        /// </summary>
        /// 
        /// CRC-8: https://reveng.sourceforge.io/crc-catalogue/8.html
        /// Based on polynomial 0x8D, initial value 0xFF, with no reflection of the input or output,
        /// and no XOR on the output value, so the CRC is computed MSB first.
        private static readonly HashCalculator HashCalculator8 = new HashCalculator(8, 0xFF, 0x8D); //0x8D = ~0x72

        /// <summary>
        /// CRC-16 object defined in order to lower runtime
        /// </summary>
        /// 
        /// CRC-16: https://reveng.sourceforge.io/crc-catalogue/16.html
        /// Purpose: for detection of data transmission errors used in NinjaGo
        /// Based on widely used polynomial 0x1021, initial value 0x1D0F, and no XOR on output value,
        /// No reflection on neither input nor output results
        private static readonly HashCalculator HashCalculator16 = new HashCalculator(16, 0x1D0F, 0x1021);

        /// <summary>
        /// CRC-32 object defined in order to lower runtime
        /// </summary>
        /// 
        /// CRC-32: based on polynomial 0x04C11DB7, initial value FFFFFFFF, no XOR on output value,
        /// No reflection on neither input nor output results
        private static readonly HashCalculator HashCalculator32 = new HashCalculator(32, 0xFFFFFFFF, 0x04C11DB7);

        public static byte CalculateCrc8(byte[] data)
        {
            // ComputeHash keeps state in currentValue on a shared instance, so each width has its
            // own lock to keep concurrent calls from mixing.
            lock (CalcLock8)
            {
                var hash = HashCalculator8.ComputeHash(data);
                // CRC-8 fits in the low byte, which is first in the little-endian output.
                return hash[0];
            }
        }

        public static ushort CalculateCrc16(byte[] data)
        {
            lock (CalcLock16)
            {
                // ComputeHash resets currentValue to initialValue before hashing, so each call
                // starts from the configured initial value.
                var hash = HashCalculator16.ComputeHash(data);
                return BitConverter.ToUInt16(hash, 0);
            }
        }

        public static uint CalculateCrc32(byte[] data)
        {
            lock (CalcLock32)
            {
                var hash = HashCalculator32.ComputeHash(data);
                return BitConverter.ToUInt32(hash, 0);
            }
        }
    }

    /// <summary>
    /// Implements the <see cref="HashAlgorithm" />
    /// </summary>
    /// <remarks>
    /// See: https://reveng.sourceforge.io/crc-catalogue/
    /// </remarks>
    public class HashCalculator : HashAlgorithm
    {
        /// <summary>
        /// The mask
        /// </summary>
        private readonly UInt64 mask;

        /// <summary>
        /// The table
        /// </summary>
        private readonly UInt64[] table = new UInt64[256];

        /// <summary>
        /// The initial value
        /// </summary>
        private readonly UInt64 initialValue;

        /// <summary>
        /// The current value
        /// </summary>
        private UInt64 currentValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="HashCalculator"/> class.
        /// </summary>
        /// <param name="hashSize">Size of the hash.</param>
        /// <param name="initialValue">The initial value.</param>
        /// <param name="polynomial">The polynomial.</param>
        public HashCalculator(int hashSize, UInt64 initialValue, UInt64 polynomial)
        {
            this.initialValue = initialValue;
            currentValue = initialValue;
            // The mask keeps only the low hashSize bits; hashSize 16 gives 0xFFFF.
            mask = UInt64.MaxValue >> (64 - hashSize);
            HashSize = hashSize;
            for (UInt64 i = 0; i < (UInt64)table.Length; ++i)
            {
                UInt64 r = i;
                // For widths over 8 the table index is moved to the top byte of the register, so
                // the top bit can be tested at bit hashSize-1.
                if (hashSize > 8)
                {
                    r <<= (hashSize - 8);
                }

                UInt64 crcMask = 1UL << (hashSize - 1);
                // Eight shifts handle one input byte MSB first; when the top bit is set the
                // polynomial is XORed in.
                for (int j = 0; j < 8; ++j)
                {
                    if ((r & crcMask) != 0)
                    {
                        r = (r << 1) ^ polynomial;
                    }
                    else
                    {
                        r <<= 1;
                    }
                }

                // Bits shifted above the width are dropped here, so the table holds hashSize-bit
                // values.
                table[i] = r & mask;
            }
        }

        public override int HashSize { get; }

        /// <summary>
        /// When overridden in a derived class, routes data written to the object into the hash algorithm for computing the hash.
        /// </summary>
        /// <param name="array">The input to compute the hash code for.</param>
        /// <param name="ibStart">The offset into the byte array from which to begin using data.</param>
        /// <param name="cbSize">The number of bytes in the byte array to use as data.</param>
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            currentValue = ComputeCrc(currentValue, array, ibStart, cbSize);
        }

        /// <summary>
        /// When overridden in a derived class, finalizes the hash computation after the last data is processed by the cryptographic stream object.
        /// </summary>
        /// <returns>
        /// The computed hash code.
        /// </returns>
        protected override byte[] HashFinal()
        {
            // GetBytes is little-endian on usual platforms, so the low byte of the CRC comes
            // first; the caller's BitConverter reads it back the same way.
            return BitConverter.GetBytes(currentValue);
        }

        /// <summary>
        /// When overridden in a derived class, initializes an implementation of the <see cref="T:System.Security.Cryptography.HashAlgorithm" /> class.
        /// </summary>
        public override void Initialize()
        {
            currentValue = initialValue;
        }

        private UInt64 ComputeCrc(UInt64 init, byte[] data, int offset, int length)
        {
            UInt64 crc = init;
            // For width 8 the shift is 0, so the whole register takes part in the table index.
            int shift = HashSize - 8;
            shift = shift < 0 ? 0 : shift;
            for (int i = offset; i < (offset + length); ++i)
            {
                // Standard table step: top byte XOR data byte selects the entry, and the register
                // moves up by one byte.
                crc = (table[((crc >> shift) ^ data[i]) & 0xFF] ^ (crc << 8));
                crc &= mask;
            }

            return crc;
        }
    }
}
