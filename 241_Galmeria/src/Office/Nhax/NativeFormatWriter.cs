using System;
using System.IO;

using Galmeria.Office.NhaFileCommon;

namespace Galmeria.Office.Nhax
{
    /// <summary>
    /// NativeFormatWriter writes the native format out to a data stream or file.
    /// Note that the implements a Dispose pattern and must be disposed in an
    /// using statement to ensure the underlying resources are freed.
    /// </summary>
    internal class NativeFormatWriter : INativeFormatWriter, IDisposable
    {
        /// <summary>
        /// Order of calls: BeginWriting, AppendClient any number of times, then EndWriting; the
        /// root header is rewritten last.
        /// </summary>
        private ClientDirectorySection clientDirectorySection;
        private bool saveInvoked;
        private Stream streamDestination;
        private long rootSectionOffset;
        private bool mustDisposeStream;
        private bool disposed;
        private readonly RootSection rootSection = new RootSection();
        private readonly UserSection userSection = new UserSection();

        /// <summary>
        /// Initializes the file and writes out the initial blobs.
        /// </summary>
        /// <param name="stream">The data stream.</param>
        public void BeginWriting(Stream stream)
        {
            if (saveInvoked)
            {
                throw new InvalidOperationException("Save() already invoked");
            }

            saveInvoked = true;
            streamDestination = stream;
            // Header offsets are absolute, so this start position is what EndWriting returns to.
            rootSectionOffset = stream.Position;

            // write root info
            // save initial position of the root block so we can come back 
            // later and safe it with proper offset values 
            rootSection.Serialize();
            // Writes a placeholder header with zero offsets; EndWriting overwrites it in place
            // with the same fixed size.
            rootSection.WriteInto(stream);

            // create directories
            clientDirectorySection = new ClientDirectorySection();
        }

        public void BeginWriting(string filePath)
        {
            if (streamDestination != null)
            {
                throw new InvalidOperationException("A write operation is already in progress.");
            }

            // This stream is owned here and closed in Dispose; a stream passed to the other
            // overload is not.
            streamDestination = new FileStream(filePath, FileMode.Create);
            mustDisposeStream = true;
            BeginWriting(streamDestination);
        }


        /// <summary>
        /// Appends a client to the file stream. This results in data blobs also begin written.
        /// Each call to AppendClient results in writes to the backing file.
        /// </summary>
        /// <param name="client">The client to append.</param>
        public void AppendClient(INoahClient client)
        {
            // Create client entries and new client object
            var clientDirectoryEntry = new ClientDirectoryEntry();
            var clientSec = (ClientSection)clientDirectoryEntry.ClientSection;
            clientSec.Client = client;

            // Add to client directory
            clientDirectoryEntry.ClientNo = client.ClientNo;
            clientDirectoryEntry.FirstName = client.FirstName;
            clientDirectoryEntry.LastName = client.LastName;
            clientDirectoryEntry.Birthday = client.Birthday;
            // Offsets are stored as int, so files over 2 GB would give wrong offsets.
            clientDirectoryEntry.ClientSectionOffset = (int)streamDestination.Length;
            clientDirectorySection.ClientDirectoryEntries.Add(clientDirectoryEntry);

            // Each client is appended at the current end of the stream, after all earlier blobs.
            streamDestination.Position = clientDirectoryEntry.ClientSectionOffset;

            clientSec.Serialize();
            clientSec.WriteInto(streamDestination);

            // release cache
            clientSec.ReleaseCache();
        }

        /// <summary>
        /// Finishes writing the file and writes out the remaining blobs.
        /// </summary>
        public void EndWriting()
        {
            // User and directory sections go after all clients because client offsets must be
            // known before the directory is serialized.
            rootSection.UserOffset = (int)streamDestination.Length;
            streamDestination.Position = rootSection.UserOffset;
            userSection.Serialize();
            userSection.WriteInto(streamDestination);

            rootSection.ClientDirectoryOffset = (int)streamDestination.Position;
            clientDirectorySection.Serialize();
            clientDirectorySection.WriteInto(streamDestination);

            // Now serialize header again, since it has wrong values
            streamDestination.Position = rootSectionOffset;
            // Serialize again because the offsets are only set now.
            rootSection.Serialize();
            rootSection.WriteInto(streamDestination);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            if (mustDisposeStream && streamDestination != null)
            {
                streamDestination.Dispose();
                streamDestination = null;
            }

            disposed = true;
        }
    }
}
