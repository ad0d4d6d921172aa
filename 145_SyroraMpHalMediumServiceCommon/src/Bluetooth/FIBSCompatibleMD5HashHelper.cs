/*
 * Computes a 16-byte digest with the MD5 round structure as written here. The input is processed
 * in 64-byte blocks through four rounds of 16 steps, driven by the shift and per-step constant
 * tables. The blocks that reach past the end of the input are built as padded copies, and the last
 * of them carries the bit length. The four state words are added up across blocks and returned low
 * byte first. Padding and length are written only as this code writes them, so any change here
 * changes every digest that devices compare against.
 */
namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
    /// <summary>
    /// MD5 implementation that is compatible with the latest MD5 implementation found on FIBS.
    /// 
    /// Please be aware: This implementation is not fully according to MD5 standard. It is has known issues where certain values can not be hashed correctly without 
    /// modifying the input data.
    /// 
    /// For obvious reasons this is an unwanted implementation and it should not be used without investigating if we can move to a different and more proper solution.
    /// </summary>
    public static class FIBSCompatibleMD5HashHelper
    {
        public static byte[] ComputeHash(byte[] buffer)
        {
            // Sixteen shift amounts, four per round. A step uses the four entries that belong to
            // its round.
            byte[] shiftAmounts =
            {
                7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21
            };
            // One constant per step k, in order, so this table must keep exactly 64 entries.
            uint[] roundConstants = new[]
            {
                3614090360u, 3905402710u, 606105819u, 3250441966u, 4118548399u, 1200080426u, 2821735955u, 4249261313u, 1770035416u, 2336552879u, 4294925233u, 2304563134u,
                1804603682u, 4254626195u, 2792965006u, 1236535329u, 4129170786u, 3225465664u, 643717713u, 3921069994u, 3593408605u, 38016083u, 3634488961u, 3889429448u,
                568446438u, 3275163606u, 4107603335u, 1163531501u, 2850285829u, 4243563512u, 1735328473u, 2368359562u, 4294588738u, 2272392833u, 1839030562u, 4259657740u,
                2763975236u, 1272893353u, 4139469664u, 3200236656u, 681279174u, 3936430074u, 3572445317u, 76029189u, 3654602809u, 3873151461u, 530742520u, 3299628645u,
                4096336452u, 1126891415u, 2878612391u, 4237533241u, 1700485571u, 2399980690u, 4293915773u, 2240044497u, 1873313359u, 4264355552u, 2734768916u, 1309151649u,
                4149444226u, 3174756917u, 718787259u, 3951481745u
            };
            // The count leaves room for the padding byte and the length: a 0-byte or 55-byte input
            // gives 1 block, and a 56-byte or 64-byte input gives 2.
            int blockCount = (buffer.Length + 8) / 64 + 1;
            uint hashA = 1732584193u;
            uint hashB = 4023233417u;
            uint hashC = 2562383102u;
            uint hashD = 271733878u;
            for (int blockIndex = 0; blockIndex < blockCount; blockIndex++)
            {
                byte[] block = buffer;
                int offset = blockIndex * 64;
                // A full 64 bytes still left in the input are read from the input itself at
                // offset. Otherwise the remaining bytes are copied into a zeroed 64-byte block and
                // offset is reset to 0 to index it.
                if (offset + 64 > buffer.Length)
                {
                    block = new byte[64];
                    for (int j = offset; j < buffer.Length; j++)
                    {
                        block[j - offset] = buffer[j];
                    }

                    // The 128 marker goes right after the last input byte, but only in a block
                    // where the input actually ends. With 56 input bytes, block 0 gets the marker
                    // at index 56. Block 1 starts at offset 64, which is past the input, so it
                    // gets only zeros and the length.
                    if (offset <= buffer.Length)
                    {
                        block[buffer.Length - offset] = 128;
                    }

                    if (blockIndex == blockCount - 1)
                    {
                        // Bytes 56 to 59 hold the low 32 bits of the input length in bits, low
                        // byte first. Shifting right by 5 equals the bit length shifted right by
                        // 8. Bytes 60 to 63 stay zero.
                        block[56] = (byte)(buffer.Length << 3);
                        block[57] = (byte)(buffer.Length >> 5);
                        block[58] = (byte)(buffer.Length >> 13);
                        block[59] = (byte)(buffer.Length >> 21);
                    }

                    offset = 0;
                }

                uint a = hashA;
                uint b = hashB;
                uint c = hashC;
                uint d = hashD;
                uint f;
                // The 64 steps run as four rounds of 16, and each round mixes b, c and d with its
                // own function.
                for (int k = 0; k < 64; k++)
                {
                    int wordIndex;
                    if (k < 16)
                    {
                        f = (b & c) | (~b & d);
                        wordIndex = k;
                    }
                    else if (k < 32)
                    {
                        f = (b & d) | (c & ~d);
                        // After the mask below, this becomes (5k+1) mod 16. Round three uses
                        // (3k+5) mod 16 and round four uses 7k mod 16.
                        wordIndex = 5 * k + 1;
                    }
                    else if (k < 48)
                    {
                        f = b ^ c ^ d;
                        wordIndex = 3 * k + 5;
                    }
                    else
                    {
                        f = c ^ (b | ~d);
                        wordIndex = 7 * k;
                    }

                    // Turns the word number into a byte index within the current block. For
                    // example, k = 17 selects word (85+1)&15 = 6, which is byte offset 24.
                    wordIndex = ((wordIndex & 15) * 4) + offset;
                    uint temp = d;
                    d = c;
                    c = b;
                    // Reads four bytes as a little-endian 32-bit word and adds it to a, the round
                    // function and the step constant. Any overflow wraps, because uint arithmetic
                    // here is unchecked.
                    b = a + f + roundConstants[k] +
                           (block[wordIndex] + ((uint) block[wordIndex + 1] << 8) + ((uint) block[wordIndex + 2] << 16) + ((uint)block[wordIndex + 3] << 24));
                    // Rotates left. The index (k&3)|((k>>2)&-4) picks the round's group of four
                    // entries; for k = 17 it is 1|4 = 5, so the shift is 9.
                    b = (b << shiftAmounts[(k & 3) | ((k >> 2) & -4)]) | (b >> (32 - shiftAmounts[(k & 3) | ((k >> 2) & -4)]));
                    b += c;
                    a = temp;
                }

                // Each block's result is added onto the running state, which the next block starts
                // from.
                hashA += a;
                hashB += b;
                hashC += c;
                hashD += d;
            }

            // Writes hashA through hashD in order, each low byte first, giving 16 bytes.
            return new[]
            {
                (byte)hashA, (byte)(hashA >> 8), (byte)(hashA >> 16), (byte)(hashA >> 24), (byte)hashB, (byte)(hashB >> 8), (byte)(hashB >> 16), (byte)(hashB >> 24), (byte)hashC, (byte)(hashC >> 8),
                (byte)(hashC >> 16), (byte)(hashC >> 24), (byte)hashD, (byte)(hashD >> 8), (byte)(hashD >> 16), (byte)(hashD >> 24)
            };
        }
    }
}
