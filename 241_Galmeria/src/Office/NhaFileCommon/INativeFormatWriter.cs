using System;
using System.IO;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Writer of native NOAH3 and Phoenix format
    /// </summary>
    public interface INativeFormatWriter : IDisposable
    {
        /// <summary>
        /// Begins writing.
        /// </summary>
        /// <param name="stream">Stream destination</param>
        void BeginWriting(Stream stream);

        /// <summary>
        /// Begins writing.
        /// </summary>
        /// <param name="filePath">NHA file to create/write to.</param>
        void BeginWriting(string filePath);
        
        /// <summary>
        /// Append client to stream.
        /// </summary>
        /// <param name="client">Individual client to append to stream</param>
        void AppendClient(INoahClient client);

        /// <summary>
        /// End writing.
        /// </summary>
        void EndWriting();
    }
}
