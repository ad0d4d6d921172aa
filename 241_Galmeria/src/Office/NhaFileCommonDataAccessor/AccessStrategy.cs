/*
 * Gives a Noah file data accessor its file access, with one strategy created per accessor and
 * access mode. The strategy loads the client directory once on Initialize and maps each client id
 * to its directory entry. A client's details are loaded through the facade the first time the
 * client is read or written. Write and remove calls are refused in read-only mode, and cleanup
 * releases a client section's cached bytes. Save loads any pending clients, closes the reader and
 * rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Office.NhaFileCommon;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Office.NhaFileCommonDataAccessor
{
    [Export(typeof(IAccessStrategyFactory), IsSingleton = true)]
    public class AccessStrategyFactory : IAccessStrategyFactory
    {
        public IAccessStrategy Create(IAccessStrategyFacade dataAccessor, NoahFileAccessMode accessMode)
        {
            return new AccessStrategy(dataAccessor, accessMode);
        }
    }

    /// <summary>
    /// Opens a Noah file for the data accessor: the client directory is read on Initialize (a write-only file starts
    /// empty), a client's details are read from its client section when the client is first used, and Save writes every
    /// client into the file again through the native format writer.
    /// </summary>
    internal sealed class AccessStrategy : IAccessStrategy
    {
        private readonly IAccessStrategyFacade facade;
        private readonly NoahFileAccessMode accessMode;
        /// <summary>
        /// Directory entries by client id, held only for clients found in the file and not yet
        /// removed.
        /// </summary>
        private readonly Dictionary<IClientId, IClientDirectoryEntry> entries = new Dictionary<IClientId, IClientDirectoryEntry>();
        private INativeFormatReader reader;
        private string filePath;

        public AccessStrategy(IAccessStrategyFacade facade, NoahFileAccessMode accessMode)
        {
            this.facade = facade;
            this.accessMode = accessMode;
        }

        public void Initialize(NoahFileConnectionString noahFileConnectionString)
        {
            filePath = noahFileConnectionString.FilePath;
            // A write-only file is never read, so it has no entries and every client starts from
            // the facade's own details.
            if (accessMode == NoahFileAccessMode.SequentialWriteOnly)
            {
                return;
            }

            var errors = new List<INoahFileImportError>();
            reader = facade.NativeFormatReader;
            reader.Read(filePath, out IClientDirectorySection clientDirectorySection, out IUserSection _, errors);
            // A missing directory means the read failed. The collected errors become the exception
            // message, one error per line.
            if (clientDirectorySection == null)
            {
                throw new NoahFileException(string.Join(Environment.NewLine, errors.Select(error => error.ToString())));
            }

            foreach (IClientDirectoryEntry entry in clientDirectorySection.ClientDirectoryEntries)
            {
                ClientInformation client = facade.GetClientSummaryFromNoahFile(entry);
                // The id comes from the facade's summary of the entry, so a duplicate id replaces
                // the earlier entry.
                entries[client.ClientSummary.ClientId] = entry;
            }
        }

        public void PrepareRead(IClientId clientId)
        {
            // Details load only once. A client whose details are already set, or one not found in
            // the file, is skipped.
            if (facade.Clients.TryGetValue(clientId, out ClientInformation client) && client.Details == null
                && entries.TryGetValue(clientId, out IClientDirectoryEntry entry))
            {
                facade.InitializeClientDetailsFromNoahFile(clientId, entry);
            }
        }

        public void PrepareWrite(IClientId clientId)
        {
            if (accessMode == NoahFileAccessMode.ReadOnly)
            {
                throw new NoahFileException("The Noah file is opened read-only.");
            }

            if (!facade.Clients.ContainsKey(clientId))
            {
                // A client unknown to the facade gets empty details. PrepareRead below then finds
                // Details set and does not load from the file.
                facade.Clients[clientId] = new ClientInformation { Details = new ClientDetails() };
            }

            PrepareRead(clientId);
        }

        public void PrepareRemove(IClientId clientId)
        {
            if (accessMode == NoahFileAccessMode.ReadOnly)
            {
                throw new NoahFileException("The Noah file is opened read-only.");
            }

            // Only the file entry is dropped; the facade's client record is not touched here.
            entries.Remove(clientId);
        }

        public void PrepareCleanUp(IClientId clientId)
        {
            if (entries.TryGetValue(clientId, out IClientDirectoryEntry entry))
            {
                // Asks the client section to free its cached bytes, which can be read again from
                // its stream later.
                entry.ClientSection?.ReleaseCache();
            }
        }

        public void Save()
        {
            if (accessMode == NoahFileAccessMode.ReadOnly)
            {
                return;
            }

            // Every client is read before the file is closed and written again.
            foreach (IClientId clientId in facade.Clients.Keys.ToList())
            {
                // Details still unread would otherwise be missing from the rewrite, since their
                // sections live only in the file being replaced.
                PrepareRead(clientId);
            }

            // The reader is closed before writing because it may still hold the same file the
            // writer opens.
            reader?.Dispose();
            reader = null;

            using (INativeFormatWriter writer = facade.NativeFormatWriter)
            {
                writer.BeginWriting(filePath);
                // Only clients whose details hold client data are written. For example, a client
                // added by PrepareWrite whose ClientData was never set is left out.
                foreach (ClientInformation client in facade.Clients.Values.Where(client => client.Details?.ClientData != null))
                {
                    writer.AppendClient(facade.GetNoahClientFromOasDataProvider(client));
                }

                writer.EndWriting();
            }
        }

        public void Dispose()
        {
            // Dispose only closes the reader; changes are written only by Save.
            reader?.Dispose();
            reader = null;
        }
    }
}
