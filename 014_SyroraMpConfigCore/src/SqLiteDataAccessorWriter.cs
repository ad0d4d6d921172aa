/*
 * Stores configuration artifacts in SQLite databases. Each database is a file or an in-memory
 * database. The writer handles XML documents, document collections, raw binaries and package
 * records, each time through the connection state that GetOrAdd returns for the artifact id. Each
 * write takes that connection's lock. Most then check whether the target row exists and run a
 * parameterized statement, so no other caller on the same lock can act between the check and the
 * write. Documents are gzip-compressed and passed through the decrypter's Encrypt before storage,
 * while binaries are stored as given. Packages need a running transaction from BeginTransaction,
 * then BeginPackage, then EndPackage or RollbackPackage; these map onto one named SQLite savepoint
 * inside that transaction. SaveToFile and SaveToFileAsync copy a live database into a file with
 * SQLite's online backup.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Registry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core
{
    public sealed class SqLiteDataAccessorWriter : SqLiteDataAccessorBase, IConfigurationDataAccessorWriter
    {
        /// <summary>
        /// BeginPackage, EndPackage and RollbackPackage share this single savepoint name, so only
        /// one package can be open on a connection at a time; BeginPackage enforces that through
        /// ActivePackageId.
        /// </summary>
        private const string savepointName = $"current";

        /// <summary>
        /// SaveToFileAsync looks up an async policy in this registry under the key
        /// "SqLiteDataAccessorWriter" and falls back to a no-op policy when none is registered.
        /// </summary>
        private readonly IPolicyRegistry<string> policyRegistry;

        public SqLiteDataAccessorWriter(IConfigurationDataAddressProvider configurationDataAddressProvider, IConnectionCache connectionCache, IDecrypter decrypter, IPolicyRegistry<string> policyRegistry, ILoggerFactory loggerFactory)
            : base(configurationDataAddressProvider, decrypter, connectionCache, loggerFactory)
        {
            this.policyRegistry = policyRegistry;
        }

        /// <summary>
        /// Opens the connection for the database named by the first part of the artifact id. A data
        /// source starting with "memory" always gets a fresh, empty in-memory database, so it
        /// always passes through CreateDatabase. An existing file is opened as it is. A missing
        /// file is created by Open and then given its tables. Only the filtered exception types are
        /// logged here before being rethrown; any other exception propagates without this log
        /// entry.
        /// </summary>
        protected override IConnectionState CreateConnection(string id)
        {
            // Declared before the try so the catch block can name the failing data source; it is
            // still empty if GetDataSource itself threw.
            var datasource = string.Empty;
            try
            {
                SqliteConnection? sqlConnection = null;
                datasource = GetDataSource(ArtifactIdentification.SplitArtifactId(id).Item1);

                VerifyDataAddress();

                if (datasource.StartsWith("memory"))
                {
                    sqlConnection = new SqliteConnection("Data Source=:memory:;Pooling=false;");
                }
                else
                {
                    // https://docs.microsoft.com/en-us/dotnet/standard/data/sqlite/connection-strings
                    // https://www.sqlite.org/uri.html#uriimpl
                    sqlConnection = new SqliteConnection($"Data Source=" + datasource + ";Pooling=false;");

                    // Only an existing file returns early; when the file is missing, control falls
                    // through to the creation path below using this same connection.
                    if (File.Exists(datasource))
                    {
                        sqlConnection.Open();
                        return new ConnectionState(sqlConnection);
                    }
                }

                Logger.LogDebug(() => $"{id}: Trying to create new database '{datasource}'.");

                // Opening in the default read-write-create mode creates a missing file, and
                // CreateDatabase then sets up the empty tables on it.
                sqlConnection.Open();
                CreateDatabase(sqlConnection);
                Logger.LogDebug(() => $"{id}: Successfully created empty database and tables");
                return new ConnectionState(sqlConnection);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException or ObjectDisposedException)
            {
                Logger.LogError(exception, $"An error occured while initializing the database '{datasource}'");
                throw;
            }
        }

        public bool UpdateDocument(string documentId, XElement document)
        {
            return UpdateDocument(documentId, null, document);
        }

        /// <summary>
        /// Overwrites the stored content of an existing document with the same id and version, and
        /// never inserts. Returns false when no such document exists or the update reports failure.
        /// Versions are stored as their first two components, so Version 1.2.7 matches the row
        /// stored for "1.2".
        /// </summary>
        public bool UpdateDocument(string documentId, Version? version, XElement document)
        {
            var connectionState = GetOrAdd(documentId);
            lock (connectionState.ConnectionLock)
            {
                var (databaseName, relativeArtifactId) = ArtifactIdentification.SplitArtifactId(documentId);

                if (!DocumentExists(connectionState, relativeArtifactId, version))
                {
                    return false;
                }

                // A null version needs its own statement because SQL "Version = NULL" never
                // matches a row; the null case compares with "is null" instead.
                var updateSql = version is not null
                    ? "update Documents set Document=@document where DocumentId=@documentId and version=@version"
                    : "update Documents set Document=@document where DocumentId=@documentId and Version is null";

                // Uses the same encoding as the XElement EncryptFunc overload: gzip-compressed
                // XML, then Encrypt.
                if (!ExecuteNonQuery(connectionState, updateSql, ("@documentId", relativeArtifactId), ("@version", (object?)version?.ToString(2) ?? DBNull.Value), ("@document", Decrypter.Encrypt(XmlCompression.Compress(document)))))
                {
                    return false;
                }

                Logger.LogDebug(() => $"{databaseName}: Updated document '{relativeArtifactId}', version '{version}'");

                return true;
            }
        }

        public bool InsertDocument(string documentId, Stream data)
        {
            return InsertDocument(documentId, null, data);
        }

        /// <summary>
        /// Reads the stream from its current position to its end, gzip-compresses and encrypts it,
        /// and stores it as a new document. Returns false and logs a warning when a document with
        /// the same id and version already exists or the insert fails.
        /// </summary>
        public bool InsertDocument(string documentId, Version? version, Stream data)
        {
            var connectionState = GetOrAdd(documentId);
            // Used only in log messages; for a null version it is null and interpolates as
            // nothing, so the message ends right after the quoted id.
            var versionString = version is not null ? $", version '{version}'" : null;
            var (databaseName, relativeArtifactId) = ArtifactIdentification.SplitArtifactId(documentId);

            if (DoInsertDocument(connectionState, relativeArtifactId, version, data, EncryptFunc))
            {
                Logger.LogDebug(() => $"{databaseName}: Inserted document '{relativeArtifactId}'{versionString}");
                return true;
            }
            else
            {
                Logger.LogWarning($"{databaseName}: Inserting document '{relativeArtifactId}'{versionString} failed");
            }
            return false;
        }

        public bool InsertDocument(string documentId, XElement document)
        {
            return InsertDocument(documentId, null, document);
        }

        /// <summary>
        /// Same flow as the Stream overload, but the XML is compressed through XmlCompression
        /// before encryption.
        /// </summary>
        public bool InsertDocument(string documentId, Version? version, XElement document)
        {
            var connectionState = GetOrAdd(documentId);
            var versionString = version is not null ? $", version '{version}'" : null;
            var (databaseName, relativeArtifactId) = ArtifactIdentification.SplitArtifactId(documentId);

            if (DoInsertDocument(connectionState, relativeArtifactId, version, document, EncryptFunc))
            {
                Logger.LogDebug(() => $"{databaseName}: Inserted document '{relativeArtifactId}'{versionString}");
                return true;
            }
            else
            {
                Logger.LogWarning($"{databaseName}: Inserting document '{relativeArtifactId}'{versionString} failed");
            }
            return false;
        }

        /// <summary>
        /// Serves both the public insert methods and DoInsertDocumentCollection; the encoding
        /// delegate lets one body handle both Stream and XElement inputs. The lock is the one
        /// DoInsertDocumentCollection already holds, and C# locks are re-entrant on the same
        /// thread, so calling from there does not deadlock. collectionId links a member row to its
        /// DocumentCollections row and is NULL for a standalone document.
        /// </summary>
        private static bool DoInsertDocument<T>(IConnectionState connectionState, string relativeArtifactId, Version? version, T document, Func<T, byte[]> encryptFunc, long? collectionId = null)
        {
            lock (connectionState.ConnectionLock)
            {
                if (DocumentExists(connectionState, relativeArtifactId, version))
                {
                    return false;
                }

                // pkg_id is taken from the connection's TransactionPkgId, or stored as NULL when
                // that is null.
                return ExecuteNonQuery(connectionState,
                    "insert into Documents (DocumentId, Version, Document, dc_id, pkg_id) values (@documentId, @version, @document, @dc_id, @pkg_id)",
                    ("@documentId", relativeArtifactId),
                    ("@version", (object?)version?.ToString(2) ?? DBNull.Value),
                    ("@document", encryptFunc(document)),
                    ("@dc_id", (object?)collectionId ?? DBNull.Value),
                    ("@pkg_id", (object?)connectionState.TransactionPkgId ?? DBNull.Value));
            }
        }

        public bool InsertDocumentCollection(string collectionId, IEnumerable<Stream> documents)
        {
            return InsertDocumentCollection(collectionId, null, documents);
        }

        /// <summary>
        /// Inserts a DocumentCollections row and then each stream as a member document; logs a
        /// warning and returns false when the collection already exists or any insert fails.
        /// </summary>
        public bool InsertDocumentCollection(string collectionId, Version? version, IEnumerable<Stream> documents)
        {
            var connectionState = GetOrAdd(collectionId);
            var versionString = version is not null ? $", version '{version}'" : null;
            var (databaseName, relativeArtifactId) = ArtifactIdentification.SplitArtifactId(collectionId);

            if (DoInsertDocumentCollection(connectionState, relativeArtifactId, version, documents, EncryptFunc))
            {
                Logger.LogDebug(() => $"{databaseName}: Inserted document collection '{relativeArtifactId}" + versionString);
            }
            else
            {
                Logger.LogWarning($"{databaseName}: Inserting document collection '{relativeArtifactId}{versionString} failed");
                return false;
            }
            return true;
        }

        public bool InsertDocumentCollection(string collectionId, IEnumerable<XElement> documents)
        {
            return InsertDocumentCollection(collectionId, null, documents);
        }

        public bool InsertDocumentCollection(string collectionId, Version? version, IEnumerable<XElement> documents)
        {
            var connectionState = GetOrAdd(collectionId);
            var versionString = version is not null ? $", version '{version}'" : null;
            var (databaseName, relativeArtifactId) = ArtifactIdentification.SplitArtifactId(collectionId);

            if (DoInsertDocumentCollection(connectionState, relativeArtifactId, version, documents, EncryptFunc))
            {
                Logger.LogDebug(() => $"{databaseName}: Inserted document collection '{relativeArtifactId}" + versionString);
                return true;
            }
            else
            {
                Logger.LogWarning($"{databaseName}: Inserting document collection '{relativeArtifactId}{versionString} failed");
            }
            return false;
        }

        /// <summary>
        /// Holds the lock across the whole sequence so that last_insert_rowid and every member
        /// insert refer to this collection's row. Members are named by the collection id plus a
        /// running index from 0: collection "c" with three documents stores "c.0", "c.1" and "c.2".
        /// Each member gets the collection's version and dc_id. An empty sequence leaves a
        /// collection row with no members and returns true. The loop returns false at the first
        /// member that fails.
        /// </summary>
        private static bool DoInsertDocumentCollection<T>(IConnectionState connectionState, string relativeCollectionId, Version? version, IEnumerable<T> documents, Func<T, byte[]> encryptFunc)
        {
            lock (connectionState.ConnectionLock)
            {
                if (DocumentCollectionExists(connectionState, relativeCollectionId, version))
                {
                    return false;
                }

                if (!ExecuteNonQuery(connectionState,
                    "insert into DocumentCollections (CollectionId, Version, pkg_id) values (@collectionId, @version, @pkg_id)",
                    ("@collectionId", relativeCollectionId),
                    ("@version", (object?)version?.ToString(2) ?? DBNull.Value),
                    ("@pkg_id", (object?)connectionState.TransactionPkgId ?? DBNull.Value)))
                {
                    return false;
                }

                // Must run right after the collection insert, on the same connection, because
                // last_insert_rowid reports the most recent insert made on that connection.
                var dcId = GetLastInsertedRow(connectionState);

                var skipped = 0;
                foreach (var document in documents)
                {
                    // skipped++ is a post-increment, so the first member gets index 0 and each
                    // later member the next number.
                    if (!DoInsertDocument(connectionState, $"{relativeCollectionId}.{skipped++}", version, document, encryptFunc, dcId))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public bool RemovePackage(string packageName, string packageCategory, Version version)
        {
            var connectionState = GetOrAdd(ArtifactIdentification.GetDatabaseName(packageName, packageCategory));

            lock (connectionState.ConnectionLock)
            {
                var packageId = GetPackageId(connectionState, packageName, version);
                if (packageId is null)
                {
                    return false;
                }

                foreach (var deline in DatabaseScripts.DeletePackageScripts)
                {
                    ExecuteNonQuery(connectionState, deline, ("@pkg_id", packageId));
                }

                return true;
            }
        }

        /// <summary>
        /// Each package has a name, version and package. The package and version pair must be uniqe.
        /// </summary>
        public bool BeginPackage(string packageName, string packageCategory, Version packageVersion)
        {
            var connectionState = GetOrAdd(ArtifactIdentification.GetDatabaseName(packageName, packageCategory));
            lock (connectionState.ConnectionLock)
            {
                // The transaction must come from BeginTransaction; the savepoint is set on it, so
                // the package's writes stay part of that outer transaction.
                var savepoint = (DbTransaction?)(connectionState.Transaction as SqliteTransaction);
                if (savepoint is null)
                {
                    throw new InvalidOperationException($"A package must be added from within a transaction. Make sure to call {nameof(BeginTransaction)} before calling {nameof(BeginPackage)}");
                }

                // BeginPackage sets ActivePackageId, and EndPackage, RollbackPackage or disposal
                // of the scope clears it, so a non-null value means a package is still open.
                if (connectionState.TransactionScope!.ActivePackageId.HasValue)
                {
                    throw new InvalidOperationException($"A package is already in the process of being added. Call {nameof(EndPackage)} or {nameof(RollbackPackage)} on the current package before starting to add a new one");
                }

                if (PackageExists(connectionState, packageName, packageVersion))
                {
                    throw new InvalidOperationException($"The package '{packageName}', version '{packageVersion}' already exists in the database");
                }

                // The savepoint is set before the Packages row is inserted, so RollbackPackage
                // undoes that row together with everything written for the package afterwards.
                savepoint.Save(savepointName);
                if (ExecuteNonQuery(connectionState,
                                "insert into Packages(PackageName, Version) values (@packageName, @version)",
                                ("@packageName", packageName),
                                ("@version", packageVersion?.ToString(2))))
                {
                    // The new Packages row id becomes the active package id, and
                    // TransactionScope.Commit refuses to commit while it is set.
                    connectionState.TransactionScope.ActivePackageId = GetLastInsertedRow(connectionState);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each package has a name, version and package. The package and version pair must be uniqe.
        /// </summary>
        public void EndPackage(string packageName, string packageCategory, Version packageVersion)
        {
            // Name, category and version only select the database; the package that is ended is
            // whichever one BeginPackage recorded on that connection.
            var connectionState = GetOrAdd(ArtifactIdentification.GetDatabaseName(packageName, packageCategory));
            lock (connectionState.ConnectionLock)
            {
                if (connectionState.Transaction is not SqliteTransaction savepoint
                    || connectionState.TransactionScope?.ActivePackageId is null)
                {
                    throw new InvalidOperationException($"A package is not currently being added. Invoke {nameof(BeginPackage)} to start doing so");
                }
                // Releasing the savepoint merges the package's changes into the outer transaction;
                // they become durable only when that transaction commits.
                savepoint.Release(savepointName);
                connectionState.TransactionScope!.ActivePackageId = null;
            }
        }

        /// <summary>
        /// Each package has a name, version and package. The package and version pair must be uniqe.
        /// </summary>
        public void RollbackPackage(string packageName, string packageCategory, Version packageVersion)
        {
            var connectionState = GetOrAdd(ArtifactIdentification.GetDatabaseName(packageName, packageCategory));
            lock (connectionState.ConnectionLock)
            {
                if (connectionState.Transaction is not SqliteTransaction savepoint
                    || connectionState.TransactionScope?.ActivePackageId is null)
                {
                    throw new InvalidOperationException($"A package is not currently being added. Invoke {nameof(BeginPackage)} to start doing so");
                }
                // Rolling back to the savepoint discards the Packages row and all artifacts
                // inserted since BeginPackage, while the outer transaction stays open for further
                // work.
                savepoint.Rollback(savepointName);
                connectionState.TransactionScope!.ActivePackageId = null;
            }
        }

        /// <summary>
        /// Throws when the connection already reports a transaction. The returned scope is finished
        /// through CommitTransaction or AbortTransaction, or by disposal, which rolls back a
        /// transaction that was never finished.
        /// </summary>
        public ITransactionScope BeginTransaction(string elementId)
        {
            var connectionState = GetOrAdd(elementId);
            lock (connectionState.ConnectionLock)
            {
                if (connectionState.Transaction is not null)
                {
                    throw new InvalidOperationException("A transaction is already in progress");
                }
                return new TransactionScope(connectionState);
            }
        }

        public void CommitTransaction(ITransactionScope transactionScope)
        {
            transactionScope.Commit();
        }

        public void AbortTransaction(ITransactionScope transactionScope)
        {
            transactionScope.Rollback();
        }

        /// <summary>
        /// Encoding for XML documents: gzip through XmlCompression first, then Encrypt. Reading a
        /// document back must undo both steps in reverse order.
        /// </summary>
        private byte[] EncryptFunc(XElement document)
        {
            return Decrypter.Encrypt(XmlCompression.Compress(document));
        }

        /// <summary>
        /// Encoding for stream documents: copies from the stream's current position to its end
        /// through gzip, then encrypts the compressed bytes.
        /// </summary>
        private byte[] EncryptFunc(Stream stream)
        {
            using var outputStream = new MemoryStream();
            // The inner using closes the GZipStream before ToArray runs, which writes the gzip
            // footer; reading the buffer inside the block would give incomplete data.
            using (var gzipStream = new GZipStream(outputStream, CompressionLevel.Fastest))
            {
                stream.CopyTo(gzipStream);
            }
            return Decrypter.Encrypt(outputStream.ToArray());
        }

        public bool InsertBinary(string binaryId, byte[] binary)
        {
            return InsertBinary(binaryId, null, binary);
        }

        /// <summary>
        /// Stores the bytes unmodified, with no compression or encryption, unlike documents.
        /// Returns false when a binary with the same id and two-component version already exists or
        /// the insert fails.
        /// </summary>
        public bool InsertBinary(string binaryId, Version? version, byte[] binary)
        {
            var connectionState = GetOrAdd(binaryId);
            lock (connectionState.ConnectionLock)
            {
                var (databaseName, relativeArtifactId) = ArtifactIdentification.SplitArtifactId(binaryId);

                if (BinaryExists(connectionState, relativeArtifactId, version))
                {
                    return false;
                }

                if (!ExecuteNonQuery(connectionState,
                    "insert into Binaries (BinaryId, Version, Binary, pkg_id) values (@binaryId, @version, @binary, @pkg_id)",
                    ("@binaryId", relativeArtifactId),
                    ("@version", (object?)version?.ToString(2) ?? DBNull.Value),
                    ("@binary", binary),
                    ("@pkg_id", (object?)connectionState.TransactionPkgId ?? DBNull.Value)))
                {
                    return false;
                }

                Logger.LogDebug(() => $"{databaseName}: Inserted binary '{relativeArtifactId}', version '{version}'");

                return true;
            }
        }

        /// <summary>
        /// The result of ExecuteQuery decides existence; as in UpdateDocument, a null version is
        /// matched with "is null".
        /// </summary>
        private static bool BinaryExists(IConnectionState connectionState, string relativeBinaryId, Version? version)
        {
            return version is not null
                ? ExecuteQuery(connectionState, "select bin_id from Binaries where BinaryId=@binaryId and Version=@version", ("@binaryId", relativeBinaryId), ("@version", version.ToString(2)))
                : ExecuteQuery(connectionState, "select bin_id from Binaries where BinaryId=@binaryId and Version is null", ("@binaryId", relativeBinaryId));
        }

        private static bool DocumentCollectionExists(IConnectionState connectionState, string relativeCollectionId, Version? version)
        {
            return version is not null
                ? ExecuteQuery(connectionState, "select pkg_id from DocumentCollections where CollectionId=@collectionId and Version=@version", ("@collectionId", relativeCollectionId), ("@version", version.ToString(2)))
                : ExecuteQuery(connectionState, "select pkg_id from DocumentCollections where CollectionId=@collectionId and Version is null", ("@collectionId", relativeCollectionId));
        }

        /// <summary>
        /// Throws ArgumentException when the scalar result comes back null.
        /// </summary>
        private static long GetLastInsertedRow(IConnectionState connectionState)
        {
            var ret = ExecuteScalar(connectionState, "select last_insert_rowid()");
            if (ret is null)
            {
                throw new ArgumentException($"The given connection for last inserted row returns null.", nameof(connectionState));
            }
            return ret.Value;
        }

        /// <summary>
        /// Copies the whole database into tempFilePath with SQLite's online backup, creating the
        /// file when it is missing. The source connection's lock is held during the copy, so no
        /// other locked write on that connection runs while it is in progress.
        /// </summary>
        public void SaveToFile(string databaseName, string tempFilePath)
        {
            var destinationConnectionStringBuilder = new SqliteConnectionStringBuilder()
            {
                DataSource = tempFilePath,
                Mode = SqliteOpenMode.ReadWriteCreate,
                Pooling = false,
            };

            using var destinationConnection = new SqliteConnection(destinationConnectionStringBuilder.ConnectionString);
            destinationConnection.Open();
            
            var connectionState = GetOrAdd(databaseName);
            var sourceConnection = connectionState.Connection as SqliteConnection;
            lock (connectionState.ConnectionLock)
            {
                sourceConnection!.BackupDatabase(destinationConnection);
            }
        }

        /// <summary>
        /// Runs the same backup as SaveToFile, then checks that the file exists and is not empty.
        /// On failure the file is deleted and the final exception is rethrown.
        /// </summary>
        public async Task SaveToFileAsync(string databaseName, string tempFilePath, CancellationToken cancellationToken = default)
        {
            var destinationConnectionStringBuilder = new SqliteConnectionStringBuilder()
                                                        {
                                                            DataSource = tempFilePath,
                                                            Mode = SqliteOpenMode.ReadWriteCreate,
                                                            Pooling = false,
                                                        };
            // The destination connection is disposed at the end of this block, so the existence
            // check below runs only after it is closed.
            using (var destinationConnection = new SqliteConnection(destinationConnectionStringBuilder.ConnectionString))
            {
                await destinationConnection.OpenAsync(cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                var connectionState = GetOrAdd(databaseName);
                var sourceConnection = connectionState.Connection as SqliteConnection;
                lock (connectionState.ConnectionLock)
                {
                    sourceConnection!.BackupDatabase(destinationConnection);
                }
            }

            // The registered policy becomes the outer wrapper around the retry below; with the
            // no-op fallback, only cancellation stops the retries.
            if (!policyRegistry.TryGet<AsyncPolicy>("SqLiteDataAccessorWriter", out var policy))
                policy = Policy.NoOpAsync();

            // Every IOException is retried with no delay and no limit, including the one the check
            // throws for a missing or empty file.
            var checkFutureSave = policy.WrapAsync(Policy.Handle<IOException>()
                                              .RetryForeverAsync());

            var checkExistence = await checkFutureSave.ExecuteAndCaptureAsync(async (c) =>
            {
                // Cancellation raises OperationCanceledException, which the retry does not handle,
                // so it ends the loop and is captured as a failure.
                c.ThrowIfCancellationRequested();
                if (File.Exists(tempFilePath) && new FileInfo(tempFilePath).Length > 0)
                {
                    return await Task.FromResult(true).ConfigureAwait(false);
                }
                else
                {
                    throw new IOException($"Saving {databaseName} to {tempFilePath} was not successful.");
                }
            }, cancellationToken, true).ConfigureAwait(false);

            // For example, when cancellation or an outer policy stops the retries, the incomplete
            // file is removed before the exception is rethrown.
            if (checkExistence.Outcome == OutcomeType.Failure)
            {
                File.Delete(tempFilePath);
                throw checkExistence.FinalException!;
            }

            Logger.LogDebug($"Saving {databaseName} to {tempFilePath} was successful.");
        }
    }
}
