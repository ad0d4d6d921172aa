/*
 * Base IDataCompressor that passes strings through unchanged and reports Format None, which makes
 * CompressionInfo.AssembleCompressedData return data without an envelope. Subclasses set the
 * protected properties in their constructors and override Compress and Decompress.
 */
using System;
namespace Galmeria.Office.Standalone
{
    internal class CompressorBase : IDataCompressor
    {
        #region Constructor
        public CompressorBase()
        {
            Software = "DotNet";
            // CompressionInfo writes this value into compression_software_version and "DotNet"
            // into compression_software.
            Version = "400";
            Format = CompressionFormat.None;
            Method = CompressionMethod.None;
            Level = CompressionLevel.Unspecified;
        }
        #endregion

        #region IDataCompressor Members
        public string Software { get; protected set; }
        public string Version { get; protected set; }
        public string ModuleName { get; protected set; }
        public CompressionFormat Format { get; protected set; }
        public CompressionMethod Method { get; protected set; }
        public CompressionLevel Level { get; protected set; }
        public virtual string Compress(string uncompressed)
        {
            return uncompressed;
        }
        public virtual string Decompress(string compressed)
        {
            return compressed;
        }
        #endregion
    }
}
