using System.Collections.Generic;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Common interface for Blobs and Sessions
    /// </summary>
    public interface INoahFileBlob
    {
        /// <summary>
        /// Gets the data buffer of the Blob.
        /// </summary>
        IReadOnlyList<byte> Data { get; }
    }
}
