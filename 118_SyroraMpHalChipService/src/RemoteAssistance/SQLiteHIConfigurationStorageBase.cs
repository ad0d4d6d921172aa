/*
 * Persists one configuration record per device serial number in a SQLite file named
 * configurations.sqlite3, under a documents path supplied by a derived class. A derived class must
 * call Initialize first. Initialize creates the folder, creates the Configurations table when the
 * table cannot be queried, and sets the flag that StoreConfiguration, TryGetConfiguration and
 * TryRemoveConfiguration check; they throw ChipServiceException while it is false. Each of these
 * three opens a fresh connection under connectionLock, runs one statement, and closes it through
 * CloseConnection, which also clears the connection pool. SQLite failures in them are logged and
 * reported as false rather than thrown.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection.Metadata;
using System.Text;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Microsoft.Data.Sqlite;
using Exception = System.Exception;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    /// <summary>
    /// Abstract class that holds shared logic for <see cref="WindowsConfigurationStorage"/> and <see cref="IosConfigurationStorage"/>
    /// </summary>
    public abstract class SQLiteHIConfigurationStorageBase : IHIConfigurationStorage
    {
        /// <summary>
        /// Set only by Initialize, after the table is found or created.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Read by CreateConnection, so it must be assigned before any connection is opened.
        /// </summary>
        private string documentsPath;

        /// <summary>
        /// Provides an instance of a logger object.
        /// </summary>
        protected ILogger Logger { get; set; }
        /// <summary>
        /// SerialNumber is the primary key, so the table holds at most one row per serial. A second
        /// store for the same serial replaces the first through INSERT OR REPLACE.
        /// </summary>
        private const string CreateConfigurationTableSql = @"CREATE TABLE Configurations (SerialNumber STRING PRIMARY KEY NOT NULL, RuntimeMemoryMapVersion STRING NOT NULL, Configuration STRING NOT NULL) WITHOUT ROWID";
        /// <summary>
        /// Serves only as a probe for the table: the query fails when the table is missing, and
        /// COUNT(*) returns one row even for an empty table.
        /// </summary>
        private const string CheckDatabaseQuery = "SELECT COUNT(*) FROM Configurations";
        private const string InsertConfigurationSql = "INSERT OR REPLACE INTO Configurations (SerialNumber, RuntimeMemoryMapVersion, Configuration) VALUES($serialNumber, $runtimeMemoryMapVersion, $configuration)";
        private const string GetConfigurationSql = "SELECT RuntimeMemoryMapVersion, Configuration FROM Configurations WHERE SerialNumber=$serialNumber";
        private const string DeleteConfiguration = "DELETE FROM CONFIGURATIONS";
        private const string DeleteEntryFromConfiguration = "DELETE FROM CONFIGURATIONS WHERE SerialNumber=$serialNumber";
        /// <summary>
        /// Serializes the open-run-close sequence of Initialize and the three public operations on
        /// this instance.
        /// </summary>
        private readonly object connectionLock = new();

        private SqliteConnection CreateConnection()
        {
            // Each call builds a new connection to the same file; the caller owns it and disposes
            // it.
            return new SqliteConnection($"Data Source={Path.Combine(documentsPath, "configurations.sqlite3")}");
        }

        /// <summary>
        /// Initialize storage at given documents path.
        /// </summary>
        /// <param name="documentsPath"></param>
        protected void Initialize(string documentsPath)
        {
            // Assigned before the lock because CreateConnection, called by DatabaseExists below,
            // builds its path from it.
            this.documentsPath = documentsPath;
            try
            {
                lock (connectionLock)
                {
                    // Creates any missing parent folders and does nothing when the folder already
                    // exists.
                    Directory.CreateDirectory(documentsPath);
                    // An existing table, even an empty one, skips creation, so records stored
                    // earlier survive a later Initialize.
                    if (DatabaseExists())
                    {
                        initialized = true;
                        return;
                    }

                    using var connection = CreateConnection();
                    connection.Open();
                    try
                    {
                        using var connectionCommand = connection.CreateCommand();
                        connectionCommand.CommandText = CreateConfigurationTableSql;
                        _ = connectionCommand.ExecuteReader(CommandBehavior.CloseConnection);
                        // Set only after CREATE TABLE ran without throwing; a SqliteException
                        // leaves the flag false.
                        initialized = true;
                    }
                    finally
                    {
                        CloseConnection(connection);
                    }
                }
            }
            catch (SqliteException ex)
            {
                var message = "Unable to create database to store configurations";
                Logger?.Error(message, ex, nameof(Initialize));
                // Only SqliteException is wrapped here; other exceptions, such as an IO failure
                // from CreateDirectory, reach the caller unwrapped.
                throw new ChipServiceException(ErrorId.NotSet, false, message, ex);
            }
        }

        /// <summary>
        /// Closes the connection and clears the pool for its connection string, so no pooled
        /// connection keeps the database file open between operations.
        /// </summary>
        private void CloseConnection(SqliteConnection connection)
        {
            connection.Close(); // Closing the connection does not disposes it automatically, for this propose is required to call `SqliteConnection.ClearPool`.
            SqliteConnection.ClearPool(connection);
        }

        /// <summary>
        /// Returns true when the probe query runs. Any exception, including the one for a missing
        /// table, yields false, which makes Initialize create the table.
        /// </summary>
        private bool DatabaseExists()
        {
            using var connection = CreateConnection();
            connection.Open();
            try
            {
                using var checkDatabaseCommand = connection.CreateCommand();
                checkDatabaseCommand.CommandText = CheckDatabaseQuery;
                var dataReader = checkDatabaseCommand.ExecuteReader();
                // Because COUNT(*) always yields a row when the query succeeds, this is true for
                // an empty table as well.
                return dataReader != null && dataReader.HasRows;
            }
            catch
            {
                return false;
            }
            finally
            {
                CloseConnection(connection);
            }
        }

        /// <inheritdoc />
        public bool StoreConfiguration(string serialNumber, HIConfigurationRecord configuration)
        {
            // Checks run in this order: initialization (throws), then null record, payload,
            // version and serial, each logged and returning false. A successful write returns
            // true. A SqliteException, an ArgumentException or any other exception is logged and
            // returns false, and the finally block logs the end in every case. Example: storing
            // serial "A1" twice keeps only the second record.
            Logger?.Debug(() => $"RemoteAssistance.SQLLiteConfigurationStorageBase.StoreConfiguration Started with thread id:{System.Threading.Tasks.TaskScheduler.Current.Id}", caller: nameof(StoreConfiguration));
            if (!initialized)
            {
                throw new ChipServiceException(ErrorId.NotSet, false, "Configuration storage is not initialized correctly");
            }

            if (configuration == null)
            {
                Logger?.Error($"Unable to store configuration for serial: {serialNumber}. {nameof(configuration)} cannot be null", nameof(StoreConfiguration));
                return false;
            }

            if (configuration.ConfigurationPayload == null)
            {
                Logger?.Error($"Unable to store configuration for serial: {serialNumber}. {nameof(configuration.ConfigurationPayload)} cannot be null", nameof(StoreConfiguration));
                return false;
            }

            if (configuration.RuntimeMemoryMapVersion == null)
            {
                Logger?.Error($"Unable to store configuration for serial: {serialNumber}. {nameof(configuration.RuntimeMemoryMapVersion)} cannot be null", nameof(StoreConfiguration));
                return false;
            }

            // Only null is rejected; an empty string is written as a key.
            if (serialNumber == null)
            {
                Logger?.Error("Unable to store configuration for empty serial number", nameof(StoreConfiguration));
                return false;
            }

            try
            {
                lock (connectionLock)
                {
                    using var connection = CreateConnection();
                    connection.Open();
                    try
                    {
                        using var insertCommand = connection.CreateCommand();
                        insertCommand.CommandText = InsertConfigurationSql;
                        insertCommand.Parameters.AddWithValue("$serialNumber", serialNumber);
                        insertCommand.Parameters.AddWithValue("$runtimeMemoryMapVersion", configuration.RuntimeMemoryMapVersion);
                        insertCommand.Parameters.AddWithValue("$configuration", configuration.ConfigurationPayload);
                        _ = insertCommand.ExecuteReader();

                        // CloseConnection in the finally block still runs before the caller
                        // receives true.
                        return true;
                    }
                    finally
                    {
                        CloseConnection(connection);
                    }
                }
            }
            catch (SqliteException sqlException)
            {
                Logger?.Error($"Unable to store configuration for serial: {serialNumber}", sqlException, nameof(StoreConfiguration));
                return false;
            }
            catch (ArgumentException argumentException)
            {
                Logger?.Error($"Unable to store configuration for serial: {serialNumber}. Invalid argument value", argumentException, nameof(StoreConfiguration));
                return false;
            }
            catch (Exception ex)
            {
                // Catches everything else, so past the initialization check this method reports
                // failure only as false.
                Logger?.Error("Unable to store configuration due to unexpected error", ex, nameof(StoreConfiguration));
                return false;
            }
            finally
            {
                Logger?.Debug(() => $"RemoteAssistance.SQLLiteConfigurationStorageBase.StoreConfiguration Ended with thread id:{System.Threading.Tasks.TaskScheduler.Current.Id}", caller: nameof(StoreConfiguration));
            }
        }

        /// <inheritdoc />
        public bool TryGetConfiguration(string serialNumber, out HIConfigurationRecord configuration)
        {
            // Looks up the serial and, when a row is found, builds a record from column 0
            // (version) and column 1 (payload) and returns true. When no row matches or a
            // SqliteException is logged, control falls through to the null result and false; other
            // exceptions propagate.
            if (!initialized)
            {
                throw new ChipServiceException(ErrorId.NotSet, false, "Configuration storage is not initialized correctly");
            }

            try
            {
                lock (connectionLock)
                {
                    using var connection = CreateConnection();
                    connection.Open();
                    try
                    {
                        using var readCommand = connection.CreateCommand();
                        readCommand.CommandText = GetConfigurationSql;
                        readCommand.Parameters.AddWithValue("$serialNumber", serialNumber);
                        using var dataReader = readCommand.ExecuteReader();
                        // The serial is the primary key, so at most one row can match and a single
                        // Read is enough.
                        if (dataReader.Read())
                        {
                            var runtimeMemoryMapVersion = dataReader.GetString(0);
                            var configurationPayLoad = dataReader.GetString(1);

                            configuration = new HIConfigurationRecord
                            {
                                RuntimeMemoryMapVersion = runtimeMemoryMapVersion,
                                ConfigurationPayload = configurationPayLoad
                            };
                            return true;
                        }
                    }
                    finally
                    {
                        // Runs both after a successful read and when no row matched.
                        CloseConnection(connection);
                    }
                }
            }
            catch (SqliteException sqlException)
            {
                Logger?.Warn($"Unable to get configuration for serial: {serialNumber}", sqlException, nameof(TryGetConfiguration));
            }

            // The out parameter must be assigned on every path that reaches here: no matching row
            // or a logged SqliteException.
            configuration = null;
            return false;
        }

        /// <inheritdoc />
        public bool TryRemoveConfiguration(string serialNumber)
        {
            // Deletes the row for the serial and returns true only if a row was removed. A missing
            // serial and a logged SqliteException both yield false.
            if (!initialized)
            {
                throw new ChipServiceException(ErrorId.NotSet, false, "Configuration storage is not initialized correctly");
            }

            try
            {
                lock (connectionLock)
                {
                    using var connection = CreateConnection();
                    connection.Open();
                    try
                    {
                        using var deleteCommand = connection.CreateCommand();
                        deleteCommand.CommandText = DeleteEntryFromConfiguration;
                        deleteCommand.Parameters.AddWithValue("$serialNumber", serialNumber);
                        var affectedRows = deleteCommand.ExecuteNonQuery();
                        // Example: removing an unknown serial affects 0 rows and returns false.
                        // The primary key limits the count to 1.
                        return affectedRows > 0;
                    }
                    finally
                    {
                        CloseConnection(connection);
                    }
                }
            }
            catch (SqliteException sqlException)
            {
                Logger?.Warn($"Unable to remove configuration for serial: {serialNumber}", sqlException, nameof(TryRemoveConfiguration));
            }

            return false;
        }


        /// <summary>
        /// Clears the entire database.
        /// </summary>
        protected void ClearDataBase()
        {
            // Deletes every row but keeps the table, so the initialized flag stays valid. It does
            // not check that flag; when the table is missing, the delete throws SqliteException to
            // the caller.
            using var connection = CreateConnection();
            connection.Open();
            try
            {
                using var deleteCommand = connection.CreateCommand();
                deleteCommand.CommandText = DeleteConfiguration;

                _ = deleteCommand.ExecuteNonQuery();
            }
            finally
            {
                CloseConnection(connection);
            }
        }
    }
}
