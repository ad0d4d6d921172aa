/*
 * GZip codec that produces Base64 text. Compress writes a standard gzip stream of the UTF-8 bytes
 * and encodes it as Base64. Decompress decodes the text and inflates up to the size recorded in
 * the gzip trailer. Unlike the deflate codec it adds no prefix of its own. Null or empty input
 * gives an empty string.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
namespace Galmeria.Office.Standalone
{
    internal class DotNetGzipCompressor : CompressorBase
    {
        public DotNetGzipCompressor()
        {
            this.Format = CompressionFormat.GZip;
            this.Method = CompressionMethod.Deflated;
            this.Level = CompressionLevel.Unspecified;
        }

        /// <summary>
        /// Compress string using GZIP.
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
                // As in the deflate codec, the stream is disposed at the end of this block, which
                // writes the gzip trailer before ms is read.
                using (Stream s = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    s.Write(inBuffer, 0, inBuffer.Length);
                }
                ms.Position = 0;
                byte[] outBuffer = new byte[ms.Length];
                ms.Read(outBuffer, 0, outBuffer.Length);

                return Convert.ToBase64String(outBuffer);
            }
        }
        /// <summary>
        /// Decompress Base64-string using GZIP.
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
                // A gzip stream ends with a four-byte field holding the uncompressed size modulo
                // 2^32, and this reads it with BitConverter. Example: for "abc" the field bytes
                // are 03 00 00 00, which gives 3.
                int msgLength = BitConverter.ToInt32(gzBuffer, gzBuffer.Length - sizeof(Int32));
                if (msgLength < 0)
                {
                    throw new InvalidDataException("Invalid length field in compressed data.");
                }
                // The whole buffer goes to GZipStream, header and trailer included, because it
                // parses them itself.
                ms.Write(gzBuffer, 0, gzBuffer.Length);

                ms.Position = 0;
                int total = msgLength;
                using (MemoryStream output = new MemoryStream())
                {
                    byte[] chunk = new byte[81920];
                    using (GZipStream stream = new GZipStream(ms, CompressionMode.Decompress, true))
                    {
                        // Same bounded chunk loop as the deflate codec. It ends at the trailer's
                        // size or when the stream runs out.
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
                    // The length bound is needed because GetBuffer may return spare capacity
                    // beyond the data.
                    return Encoding.UTF8.GetString(output.GetBuffer(), 0, (int)output.Length);
                }
            }
        }
    }
}
