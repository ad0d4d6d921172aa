using System;
using System.IO;

using Xceed.Compression;
using Xceed.Compression.Formats;

// using Galmeria.Office.Properties;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// This class provides an implementation of the ICompressionLibrary interface.
    /// </summary>
    public class XceedManagedCompressionLibrary : ICompressionLibrary
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of XceedManagedCompressionLibrary.
        /// </summary>
        public XceedManagedCompressionLibrary()
        {
            // Initialize Xceed License
            Licenser.LicenseKey = "XCEED-LICENSE-KEY-PLACEHOLDER";
        }

        #endregion

        #region ICompressionLibrary Members

        /// <summary>
        /// This method compresses a byte array using the ZLib compression method.
        /// </summary>
        /// <param name="uncompressed">The byte array which should be compressed.</param>
        /// <returns>A byte array containg the compressed data.</returns>
        public byte[] ZLibCompress(byte[] uncompressed)
        {
            // The result is read only after the compressing stream is disposed, because disposal
            // flushes the final compressed block.
            using (var ms = new MemoryStream())
            {
                using (var zcs = new ZLibCompressedStream(ms, CompressionMethod.Deflated, CompressionLevel.Normal))
                {
                    // This throws on a null input array.
                    zcs.Write(uncompressed, 0, uncompressed.Length);
                }

                // ToArray still works after the inner stream closes the MemoryStream.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// This method decompresses a byte array using the ZLib compression method.
        /// </summary>
        /// <param name="compressed">The byte array which should be decompressed.</param>
        /// <returns>A byte array containg the decompressed data.</returns>
        public byte[] ZLibDecompress(byte[] compressed)
        {
            using (var ms = new MemoryStream(compressed))
            {
                using (var decompressed = new MemoryStream())
                {
                    // The 32 KB buffer only sets how much is read at a time; output of any size is
                    // collected in the MemoryStream.
                    var buffer = new byte[32768];
                    var bytesRead = 0;
                    using (var zcs = new ZLibCompressedStream(ms))
                    {
                        // A Read result of 0 marks the end of the decompressed data.
                        while ((bytesRead = zcs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            decompressed.Write(buffer, 0, bytesRead);
                        }
                    }

                    return decompressed.ToArray();
                }
            }
        }

        /// <summary>
        /// This method compresses a byte array using the BZip compression method.
        /// </summary>
        /// <param name="uncompressed">The byte array which should be compressed.</param>
        /// <returns>A byte array containg the compressed data.</returns>
        public byte[] BZip2Compress(byte[] uncompressed)
        {
            using (var ms = new MemoryStream())
            {
                // The compression level is passed when compressing with BZip2.
                using (var bz2cs = new CompressedStream(ms, CompressionMethod.BZip2, CompressionLevel.Normal))
                {
                    bz2cs.Write(uncompressed, 0, uncompressed.Length);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// This method decompresses a byte array using the BZip compression method.
        /// </summary>
        /// <param name="compressed">The byte array which should be decompressed.</param>
        /// <returns>A byte array containg the decompressed data.</returns>
        public byte[] BZip2Decompress(byte[] compressed)
        {
            try
            {
                using (var ms = new MemoryStream(compressed))
                {
                    using (var decompressed = new MemoryStream())
                    {
                        var buffer = new byte[32768];
                        var bytesRead = 0;
                        // The decompressing constructor is given the same method and level as
                        // BZip2Compress.
                        using (var bz2cs = new CompressedStream(ms, CompressionMethod.BZip2, CompressionLevel.Normal))
                        {
                            while ((bytesRead = bz2cs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                decompressed.Write(buffer, 0, bytesRead);
                            }
                        }

                        return decompressed.ToArray();
                    }
                }
            }
            catch (CompressionException cEx)
            {
                // Library errors are wrapped as FormatException so DataAdapter can catch a single
                // type.
                throw new FormatException("BZip2Decompress decompression error", cEx);
            }
        }

        /// <summary>
        /// This method compresses a byte array using the Zip compression method.
        /// </summary>
        /// <param name="uncompressed">The byte array which should be compressed.</param>
        /// <returns>A byte array containg the compressed data.</returns>
        public byte[] GZipCompress(byte[] uncompressed)
        {
            using (var ms = new MemoryStream())
            {
                // GZip uses the library's default method and level.
                using (var gZipCs = new GZipCompressedStream(ms))
                {
                    gZipCs.Write(uncompressed, 0, uncompressed.Length);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// This method decompresses a byte array using the GZip compression method.
        /// </summary>
        /// <param name="compressed">The byte array which should be decompressed.</param>
        /// <returns>A byte array containg the decompressed data.</returns>
        public byte[] GZipDecompress(byte[] compressed)
        {
            using (var ms = new MemoryStream(compressed))
            {
                using (var decompressed = new MemoryStream())
                {
                    var buffer = new byte[32768];
                    var bytesRead = 0;
                    using (var gZipCs = new GZipCompressedStream(ms))
                    {
                        while ((bytesRead = gZipCs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            decompressed.Write(buffer, 0, bytesRead);
                        }
                    }

                    return decompressed.ToArray();
                }
            }
        }

        /// <summary>
        /// Zip3 compression is not supported by this library.
        /// </summary>
        /// <param name="uncompressed">The byte array which should be compressed.</param>
        /// <returns>Never returns.</returns>
        public byte[] Zip3Compress(byte[] uncompressed)
        {            
            // Callers must choose another format; this method only throws.
            throw new NotSupportedException("Zip3 compression is not supported.");
        }

        /// <summary>
        /// Zip3 decompression is not supported by this library.
        /// </summary>
        /// <param name="compressed">The byte array which should be decompressed.</param>
        /// <returns>Never returns.</returns>
        public byte[] Zip3Decompress(byte[] compressed)
        {            
            throw new NotSupportedException("Zip3 decompression is not supported.");
        }

        /// <summary>
        /// This method compresses a byte array using the standard compression method.
        /// </summary>
        /// <param name="uncompressed">The byte array which should be compressed.</param>
        /// <returns>A byte array containg the compressed data.</returns>
        public byte[] StandardCompress(byte[] uncompressed)
        {
            using (var ms = new MemoryStream())
            {
                // This is the library's own format, which DataAdapter uses for compression version
                // 100.
                using (var stdCs = new XceedCompressedStream(ms))
                {
                    stdCs.Write(uncompressed, 0, uncompressed.Length);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// This method decompresses a byte array using the standard compression method.
        /// </summary>
        /// <param name="compressed">The byte array which should be decompressed.</param>
        /// <returns>A byte array containg the decompressed data.</returns>
        public byte[] StandardDecompress(byte[] compressed)
        {
            try
            {
                using (var ms = new MemoryStream(compressed))
                {
                    using (var decompressed = new MemoryStream())
                    {
                        var buffer = new byte[32768];
                        var bytesRead = 0;
                        // Failures here surface as FormatException, the same as BZip2Decompress.
                        using (var stdCs = new XceedCompressedStream(ms))
                        {
                            while ((bytesRead = stdCs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                decompressed.Write(buffer, 0, bytesRead);
                            }
                        }

                        return decompressed.ToArray();
                    }
                }
            }
            catch (CompressionException cEx)
            {
                throw new FormatException("Standard Decompress decompression error", cEx);
            }
        }

        #endregion
    }
}
