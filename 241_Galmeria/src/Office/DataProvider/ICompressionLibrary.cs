namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// This is a set of symmetric compress and decompress pairs. Data must be decompressed with the
    /// method that matches the one used to compress it.
    /// </summary>
    public interface ICompressionLibrary
    {
        /// <summary>
        /// This compresses in zlib format. Only the matching ZLibDecompress reverses it.
        /// </summary>
        byte[] ZLibCompress(byte[] uncompressed);
        byte[] ZLibDecompress(byte[] compressed);

        byte[] BZip2Compress(byte[] uncompressed);
        byte[] BZip2Decompress(byte[] compressed);

        /// <summary>
        /// This compresses in gzip format. It is not interchangeable with the zlib pair.
        /// </summary>
        byte[] GZipCompress(byte[] uncompressed);
        byte[] GZipDecompress(byte[] compressed);

        byte[] Zip3Compress(byte[] uncompressed);
        byte[] Zip3Decompress(byte[] compressed);

        /// <summary>
        /// Compress the given buffer
        /// </summary>
        /// <param name="uncompressed">Buffer that is to be compressed</param>
        /// <returns>Compressed buffer</returns>
        byte[] StandardCompress(byte[] uncompressed);

        /// <summary>
        /// Decompress the given buffer
        /// </summary>
        /// <param name="compressed">Buffer that is to be decompressed</param>
        /// <returns>Uncompressed buffer</returns>
        byte[] StandardDecompress(byte[] compressed);
    }
}
