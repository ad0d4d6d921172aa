using System.Data;
using System.Reflection;
using DryIoc;
using Microsoft.Data.Sqlite;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.Database;

public sealed class DatabaseInitializer
{
    private const string VersionsTable = "_versions";

    private readonly IEnumerable<ITableSetDescription<IStoreable>> _tableSetDescriptions;
    private readonly IEnumerable<IMigration<IStoreable>> _migrations;
    private readonly IAppLogger<DatabaseInitializer> _logger;
    /// <summary>
    /// Maps a table-set name to its recorded version. Reads that find a row and every write fill
    /// it, and GetTableVersion trusts only non-null entries.
    /// </summary>
    private readonly IDictionary<string, Version?> _tableVersionCache = new Dictionary<string, Version?>();
    /// <summary>
    /// With a count of one, concurrent Initialize calls run one after another. A caller that
    /// arrives after a successful pass sees _fullyInitialized and returns at once.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1);
    /// <summary>
    /// Set only after every set, retried ones included, has migrated. If a retry throws, it stays
    /// false and the next Initialize repeats the whole pass.
    /// </summary>
    private bool _fullyInitialized;

    public DatabaseInitializer(
        IEnumerable<ITableSetDescription<IStoreable>> tableSetDescriptions,
        IEnumerable<IMigration<IStoreable>> migrations,
        IAppLogger<DatabaseInitializer> logger)
    {
        _tableSetDescriptions = tableSetDescriptions;
        _migrations = migrations;
        _logger = logger;
    }
    
    public async Task Initialize(SqliteConnection connection)
    {
        await _semaphore.WaitAsync();
        try
        {
            if (_fullyInitialized)
            {
                return;
            }
            
            connection.Open();
            await EnsureVersionsTableExists(connection);

            var failedTableSets = new List<ITableSetDescription<IStoreable>>();

            foreach (var tableSetDescription in _tableSetDescriptions)
            {
                try
                {
                    await MigrateTableSet(connection, tableSetDescription);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex,
                        "Failed to migrate table set [{TableSetName}]", new object[] { tableSetDescription.TableSetName });
                    failedTableSets.Add(tableSetDescription);
                }
            }

            foreach (var tableSetDescription in failedTableSets)
            {
                _logger.Warning("Trying to recreate table set [{TableSetName}]", new object[] { tableSetDescription.TableSetName });
                tableSetDescription.UtilizedTableNames.ForEach(tableName => DropTable(connection, tableName));
                SetTableVersion(connection, tableSetDescription.TableSetName, new Version(0, 0, 0, 0));
                await MigrateTableSet(connection, tableSetDescription);
            }
            
            _fullyInitialized = true;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private async Task MigrateTableSet(SqliteConnection connection, ITableSetDescription<IStoreable> tableSetDescription)
    {
        var tableType = GetDescriptionType(tableSetDescription);
        var existingVersion = GetTableVersion(connection, tableSetDescription.TableSetName);
        var existingVersionNotNull = existingVersion ?? new Version(0, 0, 0, 0);

        var migrations = _migrations.Where(x => GetMigrationType(x) == tableType).ToList();
        var maxMigrationVersion = migrations.Max(x => x.TargetVersion);
        
        if (maxMigrationVersion >= existingVersionNotNull)
        {
            await migrations
                .Where(x => x.TargetVersion > existingVersionNotNull)
                .OrderBy(x => x.TargetVersion)
                .ForEachAsync(async x =>
                {
                    _logger.Information("Starting migration {TargetVersion} for {TableSetName}",
                        new object[] { x.TargetVersion, tableSetDescription.TableSetName });

                    // Each migration and its version row share one transaction. If MigrateAsync or
                    // the version write throws, disposal without Commit rolls both back, and the
                    // recorded version stays at the last completed step.
                    await using var transaction = connection.BeginTransaction();
                    
                    await x.MigrateAsync(connection);
                    SetTableVersion(connection, tableSetDescription.TableSetName, x.TargetVersion);
                    
                    transaction.Commit();
                });
        }
        else
        {
            _logger.Warning("Detected downgrade of table set {TableSetName}", new object[] { tableSetDescription.TableSetName });
            tableSetDescription.UtilizedTableNames.ForEach(tableName => DropTable(connection, tableName));

            await migrations
                .OrderBy(x => x.TargetVersion)
                .ForEachAsync(async x =>
                {
                    await using var transaction = connection.BeginTransaction();
                    
                    await x.MigrateAsync(connection);
                    SetTableVersion(connection, tableSetDescription.TableSetName, x.TargetVersion);

                    transaction.Commit();
                });
        }
    }

    /// <summary>
    /// Runs the statement on the default thread-pool scheduler. IF NOT EXISTS leaves an existing
    /// versions table untouched.
    /// </summary>
    private static Task EnsureVersionsTableExists(SqliteConnection connection)
    {
        return Task.Factory.StartNew(() =>
        {
            var command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = $"""
                                  CREATE TABLE IF NOT EXISTS {VersionsTable} (table_name TEXT PRIMARY KEY, version TEXT );
                                  """;
            command.ExecuteNonQuery();
        }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
    }

    private static void DropTable(SqliteConnection connection, string tableName)
    {
        var command = connection.CreateCommand();
        command.CommandType = CommandType.Text;
        command.CommandText = $"""
                               DROP TABLE IF EXISTS {tableName}
                               """;
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the generic argument of the first implemented interface assignable to
    /// ITableSetDescription&lt;IStoreable&gt;; for KeyValueTableSetDescription that is
    /// KeySerializedValue&lt;IStoreable&gt;. Single throws unless that interface has exactly one
    /// type argument.
    /// </summary>
    private static Type GetDescriptionType(ITableSetDescription<IStoreable> tableInitializer)
    {
        return tableInitializer
            .GetType()
            .GetTypeInfo()
            .ImplementedInterfaces
            .First(x => x.IsAssignableTo<ITableSetDescription<IStoreable>>())
            .GenericTypeArguments
            .Single();
    }

    /// <summary>
    /// Mirrors GetDescriptionType for migrations, so a migration applies to a table set exactly
    /// when both yield the same Type.
    /// </summary>
    private static Type GetMigrationType(IMigration<IStoreable> migration)
    {
        return migration
            .GetType()
            .GetTypeInfo()
            .ImplementedInterfaces
            .First(x => x.IsAssignableTo<IMigration<IStoreable>>())
            .GenericTypeArguments
            .Single();
    }

    /// <summary>
    /// Returns null when no row exists for the name. Misses are not cached, so the next call
    /// queries again.
    /// </summary>
    private Version? GetTableVersion(SqliteConnection connection, string tableName)
    {
        _tableVersionCache.TryGetValue(tableName, out var version);
        if (version is not null)
        {
            return version;
        }
        
        var command = connection.CreateCommand();
        command.CommandType = CommandType.Text;
        command.Parameters.AddWithValue("$name", tableName);
        command.CommandText = $"""
                               SELECT table_name, version FROM {VersionsTable} WHERE table_name = $name LIMIT 1;
                               """;

        using var reader = command.ExecuteReader();
        if (!reader.Read())
        {
            return null;
        }

        var versionString = reader.GetString("version");
        // Version.Parse throws on text it cannot parse.
        var tableVersion = versionString is not null ? Version.Parse(versionString) : null;
        _tableVersionCache[tableName] = tableVersion;
        return tableVersion;
    }

    /// <summary>
    /// Writes only when the value differs from the known one, using INSERT when no row was found
    /// and UPDATE otherwise. It then caches the new value so later reads skip the query.
    /// </summary>
    private void SetTableVersion(SqliteConnection connection, string tableName, Version version)
    {
        var knownVersion = GetTableVersion(connection, tableName);
        if (knownVersion == version)
        {
            return;
        }

        var commandText = knownVersion is null
            ? $"""
               INSERT INTO {VersionsTable} (table_name, version) VALUES ($name, $version);
               """
            : $"""
               UPDATE {VersionsTable} SET version = $version WHERE table_name = $name;
               """;
        
        var command = connection.CreateCommand();
        command.CommandType = CommandType.Text;
        command.Parameters.AddWithValue("$name", tableName);
        command.Parameters.AddWithValue("$version", version.ToString());
        command.CommandText = commandText;
        command.ExecuteNonQuery();
        _tableVersionCache[tableName] = version;
    }
}
