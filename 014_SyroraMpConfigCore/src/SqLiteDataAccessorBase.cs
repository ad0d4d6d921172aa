/*
 * Shared base for readers of SQLite configuration databases. An artifact id or package name is
 * turned into a database name. The connection for that database comes from the connection cache,
 * which calls the subclass's CreateConnection when needed. Each query then runs while holding that
 * connection's lock and inside its current transaction, if there is one. Stored documents are read
 * as encrypted gzip XML: decrypted first, then decompressed. The public existence checks report
 * false instead of throwing when the database cannot be opened.
 */
using System.Data;
using System.Xml.Linq;
using Microsoft.Data.Sqlite;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.Core;

public abstract class SqLiteDataAccessorBase : IConfigurationDataAccessor
{
    protected const string DataProviderExtension = ".sqlite3";

    protected readonly ILoggerFactory? loggerFactory;
    protected ILogger? logger;
    /// <summary>
    /// Created on first use; without a factory, the null factory gives a logger that writes
    /// nothing.
    /// </summary>
    protected ILogger Logger => logger ?? (logger = LoggerFactory.CreateLogger<SqLiteDataAccessorBase>());
    protected ILoggerFactory LoggerFactory => loggerFactory ?? NullLoggerFactory.Instance;
    
    protected IConfigurationDataAddressProvider ConfigurationDataAddressProvider { get; }
    protected IDecrypter Decrypter { get; }
    protected IConnectionCache ConnectionCache { get; }
    
    protected SqLiteDataAccessorBase(IConfigurationDataAddressProvider configurationDataAddressProvider, 
        IDecrypter decrypter, 
        IConnectionCache connectionCache,
        ILoggerFactory? loggerFactory)
    {
        ConfigurationDataAddressProvider = configurationDataAddressProvider;
        Decrypter = decrypter;
        ConnectionCache = connectionCache;
        this.loggerFactory = loggerFactory;
    }
    
    protected abstract IConnectionState? CreateConnection(string id);


    /// <summary>
    /// The listed exceptions become null, which callers report as false. Any other exception still
    /// propagates.
    /// </summary>
    private IConnectionState? GetOrAddCantThrow(string id)
    {
        try
        {
            return GetOrAdd(id);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException or ObjectDisposedException or FileNotFoundException)
        {
            // the data source doesn't exist so there is nothing to check for
            return null;
        }
    }

    protected IConnectionState? GetOrAdd(string id)
    {
        return ConnectionCache.GetOrAdd(id, CreateConnection);
    }
    
    
    public bool DocumentExists(string documentId, Version? version)
    {
        var connectionState = GetOrAddCantThrow(documentId);
        if (connectionState == null)
        {
            return false;
        }

        // The database is chosen from the full id, but the row is looked up by the package basket,
        // which is the DocumentId stored in that database.
        return DocumentExists(connectionState, documentId.SplitArtifactId().packageBasket, version);
    }

    protected static bool DocumentExists(IConnectionState connectionState, string relativeArtifactId, Version? version)
    {
        // Versions are compared as two-part text: Version 2.0.3 is sent as "2.0", so every 2.0.x
        // version matches the same row.
        return version != null
            ? ExecuteQuery(connectionState, DatabaseScripts.IdQueryWithVersion, ("@documentId", relativeArtifactId), ("@version", version.ToString(2)))
            : ExecuteQuery(connectionState, DatabaseScripts.IdQuery, ("@documentId", relativeArtifactId));
    }

    public bool PackageExists(string packageName, string? packageCategory, Version? version)
    {
        // GetDatabaseName("Hiid") gives "HearingSystemConfiguration", so a Hiid package is
        // searched for in that database.
        var connectionState = GetOrAddCantThrow(ArtifactIdentification.GetDatabaseName(packageName, packageCategory));
        if (connectionState == null)
        {
            return false;
        }

        return PackageExists(connectionState, packageName, version);
    }

    protected static bool PackageExists(IConnectionState connectionState, string packageName, Version? version)
    {
        return GetPackageId(connectionState, packageName, version) != null;
    }

    protected static long? GetPackageId(IConnectionState connectionState, string packageName, Version? version)
    {
        // "Version=@version" never matches null, so a null version looks for "Version is null".
        return version != null
            ? ExecuteScalar(connectionState, DatabaseScripts.PackageIdQuery, ("@packageName", packageName), ("@version", version.ToString(2)))
            : ExecuteScalar(connectionState, DatabaseScripts.PackageIdQueryWithoutVersion, ("@packageName", packageName));
    }

    protected XElement[] ExecuteXElementQuery(IConnectionState connectionState, string query, params (string name, object value)[] args)
    {
        // For each row, column 0 is streamed through the decrypter and then decompressed to XML;
        // no rows give an empty array.
        return ExecuteAnyQuery<XElement[]>(connectionState, query, (reader) =>
        {
            var res = new List<XElement>();
            while (reader.Read())
            {
                using var stream = reader.GetStream(0);
                var data = Decompress(Decrypter.Decrypt(stream));
                res.Add(data);
            }

            return res.ToArray();
        }, args);
    }

    protected static byte[]? ExecuteBinaryQuery(IConnectionState connectionState, string query, params (string name, object value)[] args)
    {
        return ExecuteAnyQuery<byte[]?>(connectionState, query, (reader) =>
        {
            var res = new List<byte[]>();
            while (reader.Read())
            {
                using var ms = new MemoryStream();
                using var stream = reader.GetStream(0);
                stream.CopyTo(ms);
                res.Add(ms.ToArray());
            }
            
            // No rows give null; more than one row makes SingleOrDefault throw
            // InvalidOperationException.
            return res.SingleOrDefault();
        }, args);
    }
    
    protected static bool ExecuteQuery(IConnectionState connectionState, string query, params (string name, object value)[] args)
    {
        return ExecuteAnyQuery<bool>(connectionState, query, (reader) =>
        {
            // True when the query returns at least one row; the row values are not read.
            return reader.HasRows;
        }, args);
    }

    protected static T ExecuteAnyQuery<T>(IConnectionState connectionState, string query, Func<SqliteDataReader ,T> readerFunction, params (string name, object value)[] args)
    {
        // The lock serializes commands on the connection, which the cache hands to every caller of
        // one database. Passing the current transaction is needed because Microsoft.Data.Sqlite
        // requires a command on a connection with a pending transaction to carry that transaction.
        lock (connectionState.ConnectionLock)
        {
            
            using var command = new SqliteCommand(query, connectionState.Connection as SqliteConnection, connectionState.Transaction as SqliteTransaction);
            foreach (var (name, value) in args)
            {
                command.Parameters.AddWithValue(name, value);    
            }
            using var reader = command.ExecuteReader();
            return readerFunction(reader);
        }
    }

    protected static long? ExecuteScalar(IConnectionState connectionState, string query, params (string name, object value)[] args)
    {
        lock (connectionState.ConnectionLock)
        {
            using var command = new SqliteCommand(query, connectionState.Connection as SqliteConnection, connectionState.Transaction as SqliteTransaction);
            foreach (var (name, value) in args)
            {
                command.Parameters.AddWithValue(name, value);    
            }
            // ExecuteScalar returns null when no row matches, which becomes a null package id.
            return (long?)command.ExecuteScalar();
        }
    }

    protected static bool ExecuteNonQuery(IConnectionState connectionState, string query, params (string name, object value)[] args)
    {
        lock (connectionState.ConnectionLock)
        {
            using var command = new SqliteCommand(query, connectionState.Connection as SqliteConnection, connectionState.Transaction as SqliteTransaction);
            foreach (var (name, value) in args)
            {
                command.Parameters.AddWithValue(name, value);    
            }
            // True only when exactly one row changed; an update that matches zero or two rows
            // returns false.
            return command.ExecuteNonQuery() == 1;   
        }
    }

    protected static XElement Decompress(Stream data)
    {
        // Create a decompression stream.
        using var stream = new System.IO.Compression.GZipStream(data, System.IO.Compression.CompressionMode.Decompress);
        // Load XML from stream.
        return XElement.Load(stream);
    }

    protected string GetDataSource(string databaseName)
    {
        // "PlatformConfiguration" maps to "PlatformConfiguration.sqlite3", and any other name,
        // such as "Foo", maps to "GenericModel.Foo.sqlite3", both inside the configuration data
        // folder.
        var fileName = databaseName switch
        {
            "PlatformConfiguration" or "HearingSystemConfiguration" or "FirmwareUpdates" => databaseName + DataProviderExtension,
            _ => "GenericModel." + databaseName + DataProviderExtension
        };

        return Path.Combine(ConfigurationDataAddressProvider.ConfigurationDataAddress, fileName);
    }

    protected void VerifyDataAddress()
    {
        // The address "memory" skips the folder check.
        if (ConfigurationDataAddressProvider.ConfigurationDataAddress != "memory" && !Directory.Exists(ConfigurationDataAddressProvider.ConfigurationDataAddress))
        {
            var ex = new ArgumentException("The configuration data folder '" + ConfigurationDataAddressProvider.ConfigurationDataAddress + "' does not exist.");
            Logger.LogError(ex.GetDetailedException());
            throw ex;
        }
    }

    protected static void CreateDatabase(SqliteConnection connection)
    {
        // All create scripts run in one transaction that is committed only after every table is
        // made. If one script throws, disposing the uncommitted transaction rolls back the others.
        using var transaction = connection.BeginTransaction();
        foreach (var script in DatabaseScripts.CreateDatabaseScript)
        {
            using var command = new SqliteCommand(script, connection, transaction);
            command.ExecuteNonQuery();
        }

        transaction.Commit();
    }
}
