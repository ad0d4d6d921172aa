/*
 * Reads configuration artifacts (single XML documents, document collections and binary blobs) out
 * of SQLite databases. Each public method passes its full artifact id to the inherited GetOrAdd to
 * get a connection state, and CreateConnection is the override that opens one. The id is then
 * split into a database name and a relative id, and only the relative part is bound as a query
 * parameter. Lookups without a version match rows whose Version is null, and versioned lookups
 * compare against the major.minor text of the Version. When nothing is found, the methods log an
 * ArgumentException and then throw it.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig.Core;

public sealed class SqLiteDataAccessorReader : SqLiteDataAccessorBase,
    IConfigurationDataAccessorReader
{
    /// <summary>
    /// The arguments are passed on in a different order, because the base constructor takes the
    /// decrypter before the connection cache. All of them may be null at this level.
    /// </summary>
    public SqLiteDataAccessorReader(
        IConfigurationDataAddressProvider? configurationDataAddressProvider,
        IConnectionCache? connectionCache, IDecrypter? decrypter, ILoggerFactory? loggerFactory)
        : base(configurationDataAddressProvider, decrypter, connectionCache, loggerFactory)
    {
    }

    /// <summary>
    /// Only the database-name part of the id decides the data source. The result wraps an already
    /// opened connection with pooling disabled.
    /// </summary>
    protected override IConnectionState? CreateConnection(string id)
    {
        var databaseName = ArtifactIdentification.SplitArtifactId(id).Item1;
        var dataSource = GetDataSource(databaseName);
        // This check runs before the try on purpose. FileNotFoundException is an IOException, so
        // inside the try it would also hit the catch filter and be logged a second time.
        if (!dataSource.StartsWith("memory") && !File.Exists(dataSource))
        {
            Logger.LogError($"{databaseName}: The database '{dataSource}' doesn't exist.");
            throw new FileNotFoundException($"{databaseName}: The database '{dataSource}' doesn't exist.");
        }

        try
        {
            SqliteConnection? sqliteConnection = null;

            // verifies that there is an address config value if not - exception is thrown
            VerifyDataAddress();

            // Whenever the datasource starts with "memory" we set the connection to an in memory sqlite database
            if (dataSource.StartsWith("memory"))
            {
                // Any data source whose text starts with "memory" maps to ":memory:". Without
                // pooling, each such connection opens its own empty private database, so nothing
                // is shared between ids.
                sqliteConnection =
                    new SqliteConnection("Data Source=:memory:;Pooling=false;");
            }
            else
            {
                sqliteConnection = new SqliteConnection("Data Source=" + dataSource + ";Pooling=false;");
            }

            // A corrupt or unreadable file fails here with a SqliteException. That is a
            // DbException, not one of the filtered types, so it propagates without the catch's log
            // entry.
            sqliteConnection.Open();
            return new ConnectionState(sqliteConnection);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException
                                       or NotSupportedException or ObjectDisposedException)
        {
            Logger.LogError($"An error occured while initializing the database '{dataSource}'", ex);
            // The bare rethrow keeps the original stack trace after logging.
            throw;
        }
    }

    /// <summary>
    ///     Retrieves the document by document id. (If it exists multiple times without additional a version parameter it will
    ///     crash.)
    /// </summary>
    public XElement RetrieveDocument(string documentId)
    {
        // The full id is used so that its database prefix selects the connection. The SQL below
        // only ever sees the relative part.
        var connectionState = GetOrAdd(documentId);

        var relativeDocumentId = ArtifactIdentification.SplitArtifactId(documentId).Item2;
        // "Version is null" restricts the match to unversioned rows, so versioned copies of the
        // same DocumentId never count here.
        var documents =
            ExecuteXElementQuery(
                connectionState,
                "select Document from Documents where DocumentId=@documentId and Version is null",
                ("@documentId", relativeDocumentId));

        // Exactly one row is required. For example, two unversioned rows with the same DocumentId
        // give a length of 2, which falls into the "> 1" case and throws instead of picking one.
        switch (documents.Length)
        {
            case 0:
                var exceptionNoResult =
                    new ArgumentException("No document was found for the provided document id '" +
                                          relativeDocumentId + "'");

                Logger.LogError(exceptionNoResult.GetDetailedException());
                throw exceptionNoResult;
            case> 1:
                var exceptionTooManyResults = new ArgumentException(
                    "More than one document was found for the provided document id '" + relativeDocumentId +
                    "'. Either you need to supply a version argument or the data is invalid");

                Logger.LogError(exceptionTooManyResults.GetDetailedException());
                throw exceptionTooManyResults;
        }

        Logger.LogDebug(() => documentId + ": Retrieved document '" + relativeDocumentId + "'");

        return documents.First();
    }

    /// <summary>
    ///     Retrieves the document by document id and version. (There can only be a single doc per doc id and version
    ///     combination. )
    /// </summary>
    public XElement RetrieveDocument(string documentId, Version version)
    {
        var connectionState = GetOrAdd(documentId);

        var relativeDocumentId = ArtifactIdentification.SplitArtifactId(documentId).Item2;
        // ToString(2) keeps only major and minor, so new Version(1, 2, 3, 4) becomes "1.2". Stored
        // Version values must be in that two-part form to match, and build and revision are
        // ignored.
        string relativeVersion = version.ToString(2);

        var documents = ExecuteXElementQuery(
            connectionState,
            "select Document from Documents where DocumentId=@documentId and Version=@version",
            ("@documentId", relativeDocumentId), ("@version", relativeVersion));

        // The same one-row rule applies to the combination of DocumentId and version.
        switch (documents.Length)
        {
            case 0:
                var exceptionNoResults =
                    new ArgumentException(
                        $"No document was found for the provided document id '{relativeDocumentId}' and version '{version}");

                Logger.LogError(exceptionNoResults.GetDetailedException());
                throw exceptionNoResults;
            case > 1:
                var exceptionTooManyResults = new ArgumentException(
                    "More than one document was found for the provided document id '" + relativeDocumentId +
                    "'. Either you need to supply a version argument or the data is invalid");

                Logger.LogError(exceptionTooManyResults.GetDetailedException());
                throw exceptionTooManyResults;
        }

        Logger.LogDebug(() =>
            $"{documentId}: Retrieved document '{relativeDocumentId}', version '{version}'");

        return documents.First();
    }

    /// <summary>
    ///     Retrieves a collection of documents by collection id.
    /// </summary>
    public XElement[] RetrieveDocumentCollection(string collectionId)
    {
        var connectionState = GetOrAdd(collectionId);

        var relativeCollectionId = ArtifactIdentification.SplitArtifactId(collectionId).Item2;
        // Documents reach a collection through the dc_id join. Only unversioned documents are
        // returned, and any number of them is accepted.
        var documents =
            ExecuteXElementQuery(
                connectionState,
                "select d.Document, d.DocumentId from Documents d join DocumentCollections dc on d.dc_id=dc.dc_id where dc.CollectionId=@collectionId and d.Version is null",
                ("@collectionId", relativeCollectionId));

        // Only an empty result is an error. A collection id that exists but has no unversioned
        // documents is reported the same way as an unknown one.
        if (documents.Length == 0)
        {
            var exceptionNoResults = new ArgumentException(
                "No document collection was found for the provided collection id '" + relativeCollectionId +
                "'");

            Logger.LogError(exceptionNoResults.GetDetailedException());
            throw exceptionNoResults;
        }

        Logger.LogDebug(() => collectionId + ": Retrieved document collection '" + relativeCollectionId + "'");

        return documents;
    }

    /// <summary>
    ///     Retrieves a collection of documents by collection id and version
    /// </summary>
    public XElement[] RetrieveDocumentCollection(string collectionId, Version version)
    {
        // As with single documents, the full id picks the connection, and the split below supplies
        // the database name that the debug log uses.
        var connectionState = GetOrAdd(collectionId);

        (string databaseName, string relativeArtifactId) = ArtifactIdentification.SplitArtifactId(collectionId);
        string relativeVersion = version.ToString(2);
        // The version filter applies to each document row, not to the collection. Documents whose
        // Version differs from the requested major.minor are left out of the result.
        var documents = ExecuteXElementQuery(
            connectionState,
            "select d.Document, d.DocumentId from Documents d join DocumentCollections dc on d.dc_id=dc.dc_id where dc.CollectionId=@collectionId and d.Version=@version",
            ("@collectionId", relativeArtifactId), ("@version", relativeVersion));

        if (documents.Length == 0)
        {
            var exceptionNoResults =
                new ArgumentException(
                    "No document collection was found for the provided collection id '" + relativeArtifactId +
                    "'");

            Logger.LogError(exceptionNoResults.GetDetailedException());
            throw exceptionNoResults;
        }

        Logger.LogDebug(() =>
            $"{databaseName}: Retrieved document collection '{relativeArtifactId}', version '{version}'");

        return documents;
    }

    /// <summary>
    /// Passing null selects the unversioned row, which matches what the other version-less lookups
    /// do.
    /// </summary>
    public byte[] RetrieveBinary(string binaryId)
    {
        return RetrieveBinary(binaryId, null);
    }

    public byte[] RetrieveBinary(string binaryId, Version? version)
    {
        var connectionState = GetOrAdd(binaryId);

        (string databaseName, string relativeArtifactId) = ArtifactIdentification.SplitArtifactId(binaryId);
        // A null version chooses the "Version is null" query, and otherwise the major.minor text
        // is bound, for example "2.0" for new Version(2, 0).
        var binary = version == null
            ? ExecuteBinaryQuery(connectionState,
                "select binary from Binaries where BinaryId=@binaryId and Version is null",
                ("@binaryId", relativeArtifactId))
            : ExecuteBinaryQuery(connectionState,
                "select binary from Binaries where BinaryId=@binaryId and Version=@version",
                ("@binaryId", relativeArtifactId), ("@version", version.ToString(2)));
        
        // A null from ExecuteBinaryQuery is treated as "no row". Unlike the document methods, the
        // error message carries the full binaryId, including its database part.
        if (binary == null)
        {
            var exceptionNoResults =
                new ArgumentException("No binaries were found for the provided binary id '" + binaryId + "'");

            Logger.LogError(exceptionNoResults.GetDetailedException());
            throw exceptionNoResults;
        }

        Logger.LogDebug(() => databaseName + ": Retrieved binary '" + relativeArtifactId + "'");

        return binary;
    }
}
