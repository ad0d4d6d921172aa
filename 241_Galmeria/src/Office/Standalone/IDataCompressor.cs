namespace Galmeria.Office.Standalone
{
    /// <summary>
    /// Compression format enumerator.
    /// </summary>
    internal enum CompressionFormat
    {
        /// <summary>
        /// None.
        /// </summary>
        None,
      
        /// <summary>
        /// Deflate.
        /// </summary>
        Deflate,
      
        /// <summary>
        /// GZip.
        /// </summary>
        GZip
    }

    /// <summary>
    /// Compression method enumerator.
    /// </summary>
    internal enum CompressionMethod
    {
        /// <summary>
        /// None.
        /// </summary>
        None,
      
        /// <summary>
        /// Deflated.
        /// </summary>
        Deflated
    }
   
    /// <summary>
    /// Compression level enumerator.
    /// </summary>
    internal enum CompressionLevel
    {
        /// <summary>
        /// Unspecified.
        /// </summary>
        Unspecified
    }

    /// <summary>
    /// Data compressor interface.
    /// </summary>
    internal interface IDataCompressor
    {
        /// <summary>
        /// Gets software.
        /// </summary>
        string Software { get; }

        /// <summary>
        /// Gets version.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets module name.
        /// </summary>
        string ModuleName { get; }

        /// <summary>
        /// Gets compression format.
        /// </summary>
        CompressionFormat Format { get; }

        /// <summary>
        /// Gets compression method.
        /// </summary>
        CompressionMethod Method { get; }

        /// <summary>
        /// Gets compression level.
        /// </summary>
        CompressionLevel Level { get; }

        /// <summary>
        /// Compress.
        /// </summary>
        /// <param name="uncompressed">Given uncompressed string</param>
        /// <returns> compressed string</returns>
        string Compress(string uncompressed);
        
        /// <summary>
        /// Decompress.
        /// </summary>
        /// <param name="compressed">Given compressed string</param>
        /// <returns> uncompressed string</returns>
        string Decompress(string compressed);
    }
}
