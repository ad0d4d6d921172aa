/*
 * Turns an XElement into gzip-compressed bytes and back, closing the compression stream before
 * reading the buffer so that the gzip data is complete.
 */
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core
{
    public static class XmlCompression
    {
        public static byte[] Compress(XElement data)
        {
            using var outputStream = new MemoryStream();
            using (var gzipStream = new GZipStream(outputStream, CompressionLevel.Fastest))
            {
                data.Save(gzipStream);
            }
            return outputStream.ToArray();
        }

        public static XElement Decompress(byte[] data)
        {
            // Expects gzip data such as Compress produces; other input fails while the stream is
            // read.
            using var inputStream = new MemoryStream(data);
            using var gzipStream = new GZipStream(inputStream, CompressionMode.Decompress);
            return XElement.Load(gzipStream);
        }
    }
}
