/*
 * Computes a 16-byte MD5 digest in managed code, which ActivationCodeEncryption uses for its
 * three-character checksum. ComputeHash walks the input in 64-byte blocks and builds a padded copy
 * only for the tail blocks. It mixes each block through 64 steps into four state words and returns
 * those words as little-endian bytes.
 */
namespace Galmeria.Phoenix.Configuration.PortfolioConfiguration.FIPSCompatible
{
	internal static class MD5HashHelper
	{
		public static byte[] ComputeHash(byte[] buffer)
		{
			int[] SHIFT_AMTS = {
				7, 12, 17, 22,
				5,  9, 14, 20,
				4, 11, 16, 23,
				6, 10, 15, 21
			};

			uint[] TABLE_T = {
				0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee,
				0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
				0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be,
				0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
				0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa,
				0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
				0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed,
				0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
				0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c,
				0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
				0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05,
				0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
				0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039,
				0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
				0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1,
				0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391
			};

			// copy, append length in bits, and pad to the next multiple of 64
			int bufferBlocks = ((buffer.Length + 8) / 64) + 1;

			uint A = 0x67452301;
			uint B = 0xefcdab89;
			uint C = 0x98badcfe;
			uint D = 0x10325476;

			// The block count leaves room for the 0x80 marker and 8 length bytes, so 55 input
			// bytes give 1 block and 56 give 2.
			for (int i = 0; i < bufferBlocks; i++)
			{
				// Whole blocks are read in place from buffer at offset chunkIndex, so no copy is
				// made for them.
				byte[] chunk = buffer;
				int chunkIndex = i * 64;

				// if chunk has padding (and maybe length)
				if (chunkIndex + 64 > buffer.Length)
				{
					chunk = new byte[64];

					// copy what is left
					for (int j = chunkIndex; j < buffer.Length; j++)
					{
						chunk[j - chunkIndex] = buffer[j];
					}

					// padding
					if (chunkIndex <= buffer.Length)
					{
						// The marker byte goes right after the data. It is skipped when an earlier
						// block already held it: 56 bytes put it in block 0, leaving block 1 with
						// only the length.
						chunk[buffer.Length - chunkIndex] = 128;
					}

					// last chunk gets length
					if (i == (bufferBlocks - 1))
					{
						// Bit length, little-endian; bytes 60 to 63 stay zero.
						chunk[56] = (byte)(buffer.Length << 3);
						chunk[57] = (byte)(buffer.Length >> 5);
						chunk[58] = (byte)(buffer.Length >> 13);
						chunk[59] = (byte)(buffer.Length >> 21);
					}

					// The copy starts at 0, so word offsets must too.
					chunkIndex = 0;
				}

				uint a = A;
				uint b = B;
				uint c = C;
				uint d = D;

				for (uint j = 0; j < 64; j++)
				{
					uint f;
					int g;

					if (j < 16)
					{
						f = (b & c) | (~b & d);
						g = (int)j;
					}
					else if (j < 32)
					{
						f = (b & d) | (c & ~d);
						g = (int)(((5 * j) + 1) % 16);
					}
					else if (j < 48)
					{
						f = b ^ c ^ d;
						g = (int)(((3 * j) + 5) % 16);
					}
					else
					{
						f = c ^ (b | ~d);
						g = (int)((7 * j) % 16);
					}

					// Byte offset of message word g, read little-endian below.
					g = (g * 4) + chunkIndex;
					uint old_d = d;

					d = c;
					c = b;

					b = a + f + TABLE_T[j] + (uint)(
						chunk[g] +
						(chunk[g + 1] << 8) +
						(chunk[g + 2] << 16) +
						(chunk[g + 3] << 24));

					// Left-rotate; the index picks row j/16 and column j%4, so j=17 gives
					// SHIFT_AMTS[5]=9.
					b = (b << SHIFT_AMTS[((int)j & 3) | ((int)j >> 2 & ~3)]) | (b >> 32 - SHIFT_AMTS[((int)j & 3) | ((int)j >> 2 & ~3)]);
					b = b + c;
					a = old_d;
				}

				// uint sums wrap modulo 2^32 under C#'s default unchecked arithmetic.
				A = A + a;
				B = B + b;
				C = C + c;
				D = D + d;
			}

			return new[] {
					(byte)A, (byte)(A >> 8), (byte)(A >> 16), (byte)(A >> 24),
					(byte)B, (byte)(B >> 8), (byte)(B >> 16), (byte)(B >> 24),
					(byte)C, (byte)(C >> 8), (byte)(C >> 16), (byte)(C >> 24),
					(byte)D, (byte)(D >> 8), (byte)(D >> 16), (byte)(D >> 24)
				};
		}
	}
}
