using System;
using System.Collections.Generic;
using System.IO;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Reader of native NOAH3 and Phoenix format
    /// </summary>
    public interface INativeFormatReader : IDisposable
    {
        /// <summary>
        /// Read specified stream.
        /// </summary>
        /// <param name="stream">Stream to read </param>
        /// <param name="clientDirectorySection">ClientDirectorySection read from the stream</param>
        /// <param name="userSection">UserSection read from the stream</param>
        /// <param name="errors">Errors gathered while reading </param>
        void Read(Stream stream, out IClientDirectorySection clientDirectorySection,
                  out IUserSection userSection, IList<INoahFileImportError> errors);

        /// <summary>
        /// Read specified stream.
        /// </summary>
        /// <param name="filePath">Path to file to read </param>
        /// <param name="clientDirectorySection">ClientDirectorySection read from the stream</param>
        /// <param name="userSection">UserSection read from the stream</param>
        /// <param name="errors">Errors gathered while reading </param>
        void Read(string filePath, out IClientDirectorySection clientDirectorySection,
                  out IUserSection userSection, IList<INoahFileImportError> errors);
    }
}
