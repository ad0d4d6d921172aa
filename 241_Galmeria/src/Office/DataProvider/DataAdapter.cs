using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

// using Galmeria.Office.Properties;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Static class, that enables serialization, deserialization and compression/decompression in the tmessage, free fit and document format.
    /// </summary>
    public static class DataAdapter
    {
        // Strings used for creating a compression header
        private const string HeaderLegacyGenie7 = "<compression compression_version='100' compression_software='XCEED' compression_software_version='110' source_software='Genie' source_software_version='5. 0. 0.1' source_software_data_version='100' zip_size='{0}' />";
        /// <summary>
        /// Header version 200 marks BZip2 data.
        /// </summary>
        private const string HeaderLegacyGenieNet = "<compression compression_version='200' compression_software='XCEED' compression_software_version='110' source_software='G_Sharp' source_software_version='5. 0. 0.1' source_software_data_version='100' zip_size='{0}' />";
        /// <summary>
        /// Header version 300 is also BZip2, and Decompress treats every version of 200 or more as
        /// BZip2.
        /// </summary>
        private const string HeaderGenesis = "<compression compression_version='300' compression_software='XCEED' compression_software_version='510' source_software='Genesis' zip_size='{0}' />";

        #region Compress Methods

        /// <summary>
        /// Compresses the specified string, returns the hex representation
        /// in the selected compression format.
        /// </summary>
        /// <param name="textString"></param>
        /// <param name="compressionVersion"></param>
        /// <returns></returns>
        public static string Compress(string textString, CompressionVersion compressionVersion)
        {
            // Educated guess: only use for encodings NOT sporting a preamble. If reading, consider marking EncoderExceptionFallback.
            var encoder = Encoding.Unicode.GetEncoder();
            // Text is encoded as UTF-16 little-endian, which Decompress decodes back.
            var textBytes = Helper.EncodeStringToByteArray(textString, encoder);

            // Creating the library sets the license key.
            var compressionLibrary = new XceedManagedCompressionLibrary();
            // An unknown enum value leaves this null and fails at Length below.
            byte[] compressedBytes = null;

            var header = "";
            var tail = "<compressionend/>";

            switch (compressionVersion)
            {
                case CompressionVersion.V100:
                    header = HeaderLegacyGenie7;
                    // Version 100 uses the library's own format, matching the version < 200 branch
                    // in Decompress.
                    compressedBytes = compressionLibrary.StandardCompress(textBytes);
                    break;
                case CompressionVersion.V200:
                    header = HeaderLegacyGenieNet;
                    // Versions 200 and 300 produce the same bytes and differ only in the header.
                    compressedBytes = compressionLibrary.BZip2Compress(textBytes);
                    break;
                case CompressionVersion.V300:
                    header = HeaderGenesis;
                    compressedBytes = compressionLibrary.BZip2Compress(textBytes);
                    break;
                // With None, the raw ASCII bytes are written: not UTF-16 and not compressed.
                case CompressionVersion.None:
                    // No header and no tail are written if no compression is applied
                    header = "";
                    tail = "";
                    // Text outside ASCII is lost here, because SetAsciiString writes '?'.
                    var binBlock = new BinaryBlock(textString.Length);
                    binBlock.SetAsciiString(0, textString.Length, textString);
                    compressedBytes = binBlock.GetAllBytes();
                    break;
            }
            {
                // Create compression header
                header = string.Format(CultureInfo.InvariantCulture, header, compressedBytes.Length);

                // Resulting string builder
                var sb = new StringBuilder(header.Length + tail.Length + compressedBytes.Length);
                // The header and tail are written as hex text together with the payload, so the
                // whole result is a single hex string.
                sb.Append(Helper.AsciiStringToHexString(header));
                sb.Append(Helper.ConvertToHex(compressedBytes));
                sb.Append(Helper.AsciiStringToHexString(tail));

                return sb.ToString();
            }
        }

        #endregion Compress Methods

        #region Decompress Methods

        /// <summary>
        /// Decompress given hex string. The resulting string is decoded from UTF-16.
        /// </summary>
        /// <param name="compressedHex"></param>
        /// <returns></returns>
        public static string Decompress(string compressedHex)
        {
            // An odd trailing character is dropped before the hex is parsed.
            var binBlock = new BinaryBlock(compressedHex);
            return Decompress(binBlock);
        }

        /// <summary>
        /// Decompress given byte array. The resulting string is decoded from UTF-16.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string Decompress(byte[] data)
        {
            // Null data gives an empty block.
            var binBlock = new BinaryBlock(data);
            return Decompress(binBlock);
        }

        /// <summary>
        /// Decompress given BinaryBlock. The resulting string is decoded from UTF-16.
        /// </summary>
        /// <param name="compressedBinaryData"></param>
        /// <returns>String decoded from UTF-16</returns>
        public static string Decompress(BinaryBlock compressedBinaryData)
        {
            // get and decode header //
            var header = compressedBinaryData.DecodeToString();

            // Empty block?
            if (!header.StartsWith("<compression", StringComparison.Ordinal))
            {
                // Data without a header is returned as ASCII text with its zero bytes removed,
                // which matches the None format.
                return header.Replace("\0", ""); // Remove null characters
            }

            // get values from header //
            // Get length of compressed data
            var lengthRx = new Regex(@"zip_size=['""]?(\d+)");
            // zip_size gives the payload length in bytes, and this value is trusted as given.
            var lengthMatch = lengthRx.Match(header);
            if (!lengthMatch.Success)
            {
                throw new InvalidOperationException("Missing zip-size in private data header");
            }
            // A very large number makes int.Parse throw OverflowException.
            var length = int.Parse(lengthMatch.Groups[1].Value, CultureInfo.InvariantCulture);

            // find algorithm used for decompression
            var versionRx = new Regex(@"compression_version=['""]?(\d+)");
            // The version picks the algorithm, e.g. 100 means standard and 200 or 300 means BZip2.
            var versionMatch = versionRx.Match(header);
            if (!versionMatch.Success)
            {
                throw new InvalidOperationException("Missing compression-version in private data header");
            }

            var version = int.Parse(versionMatch.Groups[1].Value, CultureInfo.InvariantCulture);

            // The payload begins right after the first '>', which closes the self-closing header
            // tag.
            int offset = header.IndexOf(">", StringComparison.OrdinalIgnoreCase) + 1;

            // Get the part of the data that needs to be decompressed
            byte[] compressedBytes = compressedBinaryData.DecodeToByteArray(
                offset,
                length);

            // Decompress the data using the correct algorithm.. In case of an error just return the compressed bytes //
            byte[] decompressed;
            var compressionLibrary = new XceedManagedCompressionLibrary();

            // Only the standard and the BZip2 formats are supported for decompression.
            try
            {
                // Anything below 200 is decoded with the standard format.
                if (version < 200)
                {
                    decompressed = compressionLibrary.StandardDecompress(compressedBytes);
                }
                else
                {
                    decompressed = compressionLibrary.BZip2Decompress(compressedBytes);
                }
            }
            catch (FormatException)
            {
                // If decompression fails, the raw payload is decoded as UTF-16 instead of
                // throwing.
                decompressed = compressedBytes;
            }

            // The library never returns null, so this branch is not reached.
            if (decompressed == null)
            {
                return null;
            }

            // Convert from UTF-16.
            return Encoding.Unicode.GetString(decompressed);
        }

        #endregion Decompress Methods
    }
}
