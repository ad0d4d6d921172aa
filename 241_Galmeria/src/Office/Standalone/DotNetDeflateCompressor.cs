/*
 * Deflate codec that produces Base64 text. Compress puts a four-byte length of the UTF-8 input in
 * front of the raw deflate bytes and encodes the whole as Base64. Decompress reverses those steps
 * and uses the length to limit how many bytes it inflates. Null or empty input gives an empty
 * string in both directions.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
namespace Galmeria.Office.Standalone
{
    internal class DotNetDeflateCompressor : CompressorBase
    {
        #region Constants
        /// <summary>
        /// Size of the leading length field, equal to the byte count BitConverter.GetBytes returns
        /// for an int.
        /// </summary>
        private const int LenghtFieldSize = 4;
        #endregion

        public DotNetDeflateCompressor()
        {
            this.Format = CompressionFormat.Deflate;
            this.Method = CompressionMethod.Deflated;
            this.Level = CompressionLevel.Unspecified;
        }
        /// <summary>
        /// Compress string using Deflate.
        /// </summary>
        /// <param name="uncompressed">string to compress</param>
        /// <returns>Base64-string, or empty string if the input is empty</returns>
        public override string Compress(string uncompressed)
        {
            if (string.IsNullOrEmpty(uncompressed))
            {
                return string.Empty;
            }
            byte[] inBuffer = Encoding.UTF8.GetBytes(uncompressed);
            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen true keeps ms usable after the DeflateStream is disposed. Disposing at
                // the end of this block writes the final deflate data, so ms is read only after
                // it.
                using (Stream s = new DeflateStream(ms, CompressionMode.Compress, true))
                {
                    s.Write(inBuffer, 0, inBuffer.Length);
                }
                ms.Position = 0;
                byte[] temp = new byte[ms.Length];
                ms.Read(temp, 0, temp.Length);
                // Layout: bytes 0 to 3 hold the uncompressed length, and the deflate bytes follow
                // from offset 4. The length counts UTF-8 bytes, not characters: "abc" gives 3, "é"
                // gives 2.
                byte[] outBuffer = new byte[temp.Length + LenghtFieldSize];
                Buffer.BlockCopy(temp, 0, outBuffer, LenghtFieldSize, temp.Length);

                byte[] lengthBuffer = BitConverter.GetBytes(inBuffer.Length);
                Buffer.BlockCopy(lengthBuffer, 0, outBuffer, 0, LenghtFieldSize);

                return Convert.ToBase64String(outBuffer);
            }
        }
        /// <summary>
        /// Decompress Base64-string using Deflate.
        /// </summary>
        /// <param name="compressed">Base64-string to decompress</param>
        /// <returns>Decompressed string, or empty string if the input is empty</returns>
        public override string Decompress(string compressed)
        {
            if (string.IsNullOrEmpty(compressed))
            {
                return string.Empty;
            }
            byte[] gzBuffer = Convert.FromBase64String(compressed);
            using (MemoryStream ms = new MemoryStream())
            {
                // Reads the prefix with BitConverter, the same way Compress wrote it.
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                if (msgLength < 0)
                {
                    throw new InvalidDataException("Invalid length field in compressed data.");
                }
                // Only the bytes after the prefix go to the inflater.
                ms.Write(gzBuffer, LenghtFieldSize, gzBuffer.Length - LenghtFieldSize);

                ms.Position = 0;
                int total = msgLength;
                using (MemoryStream output = new MemoryStream())
                {
                    byte[] chunk = new byte[81920];
                    using (DeflateStream stream = new DeflateStream(ms, CompressionMode.Decompress, true))
                    {
                        // Reads at most msgLength bytes, in chunks of up to 80 KiB. If the stream
                        // ends early the loop stops, and the shorter result is returned without
                        // error.
                        while (total > 0)
                        {
                            int count = stream.Read(chunk, 0, Math.Min(chunk.Length, total));
                            if (count == 0)
                            {
                                break;
                            }
                            output.Write(chunk, 0, count);
                            total -= count;
                        }
                    }
                    // GetBuffer returns the backing array, which can be longer than the written
                    // data, so the explicit length bound is needed.
                    return Encoding.UTF8.GetString(output.GetBuffer(), 0, (int)output.Length);
                }
            }
        }
    }
}
