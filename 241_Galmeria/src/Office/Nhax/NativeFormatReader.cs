/*
 * Reads an NHAX file or stream in one pass. The root section is parsed first, and its recorded
 * offsets position the stream before the client directory and user sections are built and
 * deserialized. Failures are not thrown to the caller but added to the supplied error list. An
 * instance accepts only one Read call and keeps the stream until Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.Nhax
{
    /// <summary>
    /// Reads the native format data and creates objects for NHAX data.
    /// </summary>
    internal class NativeFormatReader : INativeFormatReader, IDisposable
    {
        private bool readInvoked;
        private Stream mainStream;
        private FileStream fileStream;

        public void Read(string filePath, out IClientDirectorySection clientDirectorySection, out IUserSection userSection, IList<INoahFileImportError> errors)
        {
            // The file stream is kept in a field so Dispose can close it, because this overload
            // never closes it itself.
            fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            IClientDirectorySection clientDirectorySectionOut = null;
            IUserSection userSectionOut = null;

            Read(fileStream, out clientDirectorySectionOut, out userSectionOut, errors);

            clientDirectorySection = clientDirectorySectionOut;
            userSection = userSectionOut;
        }

        public void Read(Stream stream, out IClientDirectorySection clientDirectorySection,
            out IUserSection userSection, IList<INoahFileImportError> errors)
        {
            var localClientDirectorySection = default(ClientDirectorySection);
            var localUserSection = default(UserSection);

            try
            {
                // A second call lands in the catch below, so it shows up as an error entry rather
                // than as a thrown exception.
                if (readInvoked)
                {
                    throw new InvalidOperationException("Read() has already been invoked");
                }

                readInvoked = true;

                mainStream = stream;

                // read root info
                var rootSec = new RootSection(mainStream);
                rootSec.Deserialize(errors);

                // create client directory iterator. the iterator overloads
                // intializes the structure.
                mainStream.Position = rootSec.ClientDirectoryOffset;
                localClientDirectorySection = new ClientDirectorySection(mainStream);
                localClientDirectorySection.Deserialize(errors);


                // create user list iterator
                mainStream.Position = rootSec.UserOffset;
                localUserSection = new UserSection(mainStream);
                localUserSection.Deserialize(errors);
            }
            catch (System.Exception ex)
            {
                // Sections that were never reached stay null in the out parameters. A section
                // whose Deserialize threw is still returned in whatever state it was left.
                errors.Add(new NoahFileImportError($"Import failed: {ex.Message}"));
            }

            clientDirectorySection = localClientDirectorySection;
            userSection = localUserSection;
        }

        public void Dispose()
        {
            // mainStream is the stream given to Read, so Dispose closes it even when the caller
            // supplied that stream.
            mainStream?.Dispose();
            mainStream = null;
            fileStream?.Dispose();
            fileStream = null;
        }
    }
}
