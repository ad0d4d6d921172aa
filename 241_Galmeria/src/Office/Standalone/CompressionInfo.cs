/*
 * Wraps a payload string in a text envelope and unwraps it again: a `<compression .../>` header
 * whose attributes give the version, software, software version, optional source module, format
 * and payload length, then the payload, then `<compressionend/>`. The string constructor parses
 * such an envelope and takes input without the header as plain Data. ToString writes an envelope
 * from the current properties. AssembleCompressedData fills an instance from an IDataCompressor's
 * metadata and returns ToString's text; it puts the given data in as it is and does not call
 * Compress itself.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
namespace Galmeria.Office.Standalone
{
    internal class CompressionInfo
    {
        #region Regular Expressions
        /// <summary>
        /// Each pattern accepts the attribute value after a single quote, a double quote or no
        /// quote, and captures only what follows; a closing quote is not required.
        /// </summary>
        private static readonly Regex RegexSize = new Regex(@"zip_size=['""]?(\d+)");
        private static readonly Regex RegexVersion = new Regex(@"compression_version=['""]?(\d+)");
        /// <summary>
        /// For this and the next three patterns, \w+ stops at the first character that is not a
        /// letter, digit or underscore, so a value written as "4.0" is read back as "4".
        /// </summary>
        private static readonly Regex RegexSoftware = new Regex(@"compression_software=['""]?(\w+)");
        private static readonly Regex RegexSoftwareVersion = new Regex(@"compression_software_version=['""]?(\w+)");
        private static readonly Regex RegexSourceSoftware = new Regex(@"source_software=['""]?(\w+)");
        private static readonly Regex RegexFormat = new Regex(@"format=['""]?(\w+)");
        #endregion
        #region Constants
        /// <summary>
        /// The default compression version.
        /// </summary>
        private const int DefaultCompressionVersion = 300;
        /// <summary>
        /// The trailing space lets this text fill slot {3} of HeaderFormatter just before
        /// "format=". When ModuleName is empty the slot is empty and no extra space appears.
        /// </summary>
        private const string ModuleNameFormatter = "source_software='{0}' ";
        private const string HeaderFormatter = "<compression compression_version='{0}' compression_software='{1}' compression_software_version='{2}' {3}format='{4}' zip_size='{5}' />";
        private const string HeaderStart = "<compression ";
        /// <summary>
        /// The header's end is taken from the first "/&gt;" in the string, which lies in the header
        /// because the header comes first.
        /// </summary>
        private const string HeaderEnd = @"/>";
        private const string FooterTag = "<compressionend/>";
        #endregion
        #region Properties
        public int CompressionVersion { get; set; }
        public string Software { get; set; }
        public string SoftwareVersion { get; set; }
        public string ModuleName { get; set; }
        public CompressionFormat Format { get; set; }
        public int Size { get; set; }
        public string Data { get; set; }
        #endregion
        #region Constructor
        /// <summary>
        /// Sets the defaults used for input without a header. AssembleCompressedData also starts
        /// from these defaults through its object initializer before it applies the compressor's
        /// values.
        /// </summary>
        private CompressionInfo()
        {
            CompressionVersion = DefaultCompressionVersion;
            Software = string.Empty;
            SoftwareVersion = string.Empty;
            ModuleName = string.Empty;
            Format = CompressionFormat.None;
            Size = 0;
            Data = string.Empty;
        }
        public CompressionInfo(string compressedData)
            : this()
        {
            // Ordinal comparison makes the check exact and independent of culture.
            if (!compressedData.StartsWith(HeaderStart, StringComparison.Ordinal))
            {
                // Not compressed
                Data = compressedData;
                return;
            }
            // Check footer
            if (!compressedData.EndsWith(FooterTag, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Missing {0} tag at the end of the compressed data.",
                      FooterTag));
            }
            // Example: for a 120-character header ending in "/>", IndexOf gives 118, so the
            // payload starts at index 120.
            int endIndexOfHeader = compressedData.IndexOf(HeaderEnd, StringComparison.Ordinal) + HeaderEnd.Length;

            string header = compressedData.Substring(0, endIndexOfHeader);
            int startIndexOfFooter = compressedData.IndexOf(FooterTag, StringComparison.Ordinal);
            // The footer is cut first, at the first "<compressionend/>" found, and then the header
            // is dropped, so Data is the text strictly between them.
            this.Data = compressedData.Remove(startIndexOfFooter);
            this.Data = this.Data.Substring(endIndexOfHeader);
            Match matchVersion = RegexVersion.Match(header);
            if (!matchVersion.Success)
            {
                throw new InvalidOperationException("Missing compression-version in compressed data header.");
            }
            CompressionVersion = int.Parse(matchVersion.Groups[1].Value, CultureInfo.InvariantCulture);
            Match matchSoftware = RegexSoftware.Match(header);
            if (!matchSoftware.Success)
            {
                throw new InvalidOperationException("Missing compression-software in compressed data header.");
            }
            Software = matchSoftware.Groups[1].Value;
            Match matchSoftwareVersion = RegexSoftwareVersion.Match(header);
            if (!matchSoftwareVersion.Success)
            {
                throw new InvalidOperationException("Missing compression-software-version in compressed data header.");
            }
            SoftwareVersion = matchSoftwareVersion.Groups[1].Value;
            // source_software is the one optional attribute; when it is absent, ModuleName keeps
            // its empty default.
            Match matchModuleName = RegexSourceSoftware.Match(header);
            if (matchModuleName.Success)
            {
                ModuleName = matchModuleName.Groups[1].Value;
            }
            Match matchFormat = RegexFormat.Match(header);
            if (!matchFormat.Success)
            {
                throw new InvalidOperationException("Missing compression-format in compressed data header.");
            }
            // Enum.Parse here is case-sensitive and expects a member name, which is the form
            // ToString writes for Format.
            Format = (CompressionFormat) Enum.Parse(typeof(CompressionFormat), matchFormat.Groups[1].Value);
            Match matchSize = RegexSize.Match(header);
            if (!matchSize.Success)
            {
                throw new InvalidOperationException("Missing zip-size in compressed data header.");
            }
            Size = int.Parse(matchSize.Groups[1].Value, CultureInfo.InvariantCulture);
            // zip_size counts characters of the payload string, not decoded bytes. Any mismatch
            // rejects the whole input.
            if (Size != Data.Length)
            {
                throw new InvalidOperationException("Zip-size and size of compression data is not the same.");
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// zip_size is written from Data.Length and not from the Size property, so the
        /// constructor's length check holds for this output whatever Size contains.
        /// </summary>
        public override string ToString()
        {
            string moduleName = string.Empty;
            if (!string.IsNullOrEmpty(ModuleName))
            {
                moduleName = string.Format(CultureInfo.InvariantCulture, ModuleNameFormatter, ModuleName);
            }
            return string.Format(CultureInfo.InvariantCulture, HeaderFormatter,
                    CompressionVersion, Software, SoftwareVersion, moduleName, Format, Data.Length) +
                    Data + FooterTag;
        }
        #endregion
        #region Static Methods
        public static string AssembleCompressedData(IDataCompressor dataCompressor, string data)
        {
            // Null or empty data, and a compressor whose Format is None, return the input with no
            // envelope. The constructor then reads that text back as plain Data.
            if (string.IsNullOrEmpty(data) || dataCompressor.Format == CompressionFormat.None)
            {
                return data;
            }
            CompressionInfo compressionInfo = new CompressionInfo
                   {
                       Software = dataCompressor.Software,
                       SoftwareVersion = dataCompressor.Version,
                       ModuleName = dataCompressor.ModuleName,
                       Format = dataCompressor.Format,
                       Data = data,
                       Size = data.Length
                   };
            return compressionInfo.ToString();
        }
        #endregion
    }
}
