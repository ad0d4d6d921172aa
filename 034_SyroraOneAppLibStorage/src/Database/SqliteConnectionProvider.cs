/*
 * Opens and caches the app's single encrypted SQLite connection. Start runs an Rx pipeline once,
 * before app start: it sets up the native provider, opens the connection with a password kept in
 * secure storage, runs DatabaseInitializer, and then completes a TaskCompletionSource.
 * ConnectAsync awaits that source, so callers wait until initialization has either succeeded or
 * failed for good. If initialization fails, the database file is deleted and the whole sequence is
 * tried again.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Cryptography;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.IO;
using Syrora.OneApp.Lib.Storage.Contracts.SecureStorage;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Microsoft.Data.Sqlite;
using Path = System.IO.Path;

namespace Syrora.OneApp.Lib.Storage.Database;

public sealed class SqliteConnectionProvider :
    ISqliteConnectionProvider,
    IAppStartService
{
    /// <summary>
    /// Holds the pipeline subscription. The ??= in Start makes repeated Start calls subscribe only
    /// once.
    /// </summary>
    private IDisposable? _initialization;

    private readonly DatabaseInitializer _databaseInitializer;
    private readonly IAppDirectorySource _directorySource;
    private readonly ISecureStorageWrapper _secureStorageWrapper;
    private readonly IFileEditor _fileEditor;
    private readonly IAppLogger<SqliteConnectionProvider> _logger;

    private const string DatabaseFileName = "oneapp.sqlite";
    /// <summary>
    /// Secure storage key under which the base64 database password is saved.
    /// </summary>
    private const string PasswordKey = "oneapp_sqlite_pk";

    /// <summary>
    /// Completed by the initialization pipeline, with a result on success or an exception after the
    /// retries run out.
    /// </summary>
    private readonly TaskCompletionSource<Unit> _initializationTaskCompletionSource;

    public SqliteConnectionProvider(
        DatabaseInitializer databaseInitializer,
        IAppDirectorySource directorySource,
        ISecureStorageWrapper secureStorageWrapper,
        IFileEditor fileEditor,
        IAppLogger<SqliteConnectionProvider> logger)
    {
        _databaseInitializer = databaseInitializer;
        _directorySource = directorySource;
        _secureStorageWrapper = secureStorageWrapper;
        _fileEditor = fileEditor;
        _logger = logger;
        _initializationTaskCompletionSource = new TaskCompletionSource<Unit>();
    }

    public InitializationOrder Order => InitializationOrder.BeforeAppStart;

    /// <summary>
    /// The one cached connection. CreateConnection reopens and returns it instead of building
    /// another.
    /// </summary>
    private SqliteConnection? Connection { get; set; }

    public void Start()
    {
        _initialization ??= SubscribeDbInitialization();
    }

    public void Dispose()
    {
        _initialization?.Dispose();
        Connection?.Dispose();
    }

    public async Task<SqliteConnection> ConnectAsync()
    {
        // Until Start's pipeline finishes, every caller waits here. After a failed initialization,
        // every call rethrows the stored exception.
        await _initializationTaskCompletionSource.Task;
        return await CreateConnection();
    }

    private IDisposable SubscribeDbInitialization()
    {
        // The inner Retry(3) retries provider setup and connection opening, for three attempts in
        // all. The outer Retry(3) restarts everything, including the initializer. For example, if
        // Initialize fails three times, the connection is closed and the file deleted each time,
        // and the third error goes to SetException.
        return Observable.Return(Unit.Default)
            .Do(_ => _logger.LogOperationStarted())
            .Do(_ => SetProvider())
            .SelectAsync(_ => CreateConnection())
            .Retry(3)
            .DoAsync(_databaseInitializer.Initialize)
            .Do(
                _ =>
                {
                    _initializationTaskCompletionSource.SetResult(Unit.Default);
                    _logger.LogOperationEnded();
                },
                ex =>
                {
                    Connection?.Close();
                    _logger.Error(ex, "Database initialization failed, dropping database and retrying", nameof(SubscribeDbInitialization));
                    RemoveDatabaseFile();
                })
            .Retry(3)
            .Subscribe(
                _ => { },
                ex => _initializationTaskCompletionSource.SetException(ex)
            );
    }

    private async Task<SqliteConnection> CreateConnection()
    {
        if (Connection != null)
        {
            Connection.Open();
            return Connection;
        }

        // ReadWriteCreate creates the file when it is missing. This is what lets a retry recreate
        // a database that was deleted in the error handler.
        var connectionStringBuilder = new SqliteConnectionStringBuilder
        {
            DataSource = DatabasePath,
            Mode = SqliteOpenMode.ReadWriteCreate,
            Password = await GetOrGeneratePassword(),
            Cache = SqliteCacheMode.Default
        };

        var connection = new SqliteConnection(connectionStringBuilder.ConnectionString);

        try
        {
            connection.Open();
        }
        catch (SqliteException ex)
        {
            _logger.Error(ex, "Failed to open database connection", nameof(CreateConnection));
            throw;
        }

        // The connection is cached only after Open succeeds, so a failed open leaves Connection
        // null and the next attempt builds a new one.
        Connection = connection;
        return connection;
    }
    
    [return: SecureReturn]
    private async Task<string> GetOrGeneratePassword()
    {
        if (await GetPassword() is { } savedPassword)
            return savedPassword;

        // Without a saved password, any existing file cannot be opened with a new key, so it is
        // deleted and a fresh encrypted database is created.
        RemoveDatabaseFile();
        _logger.Debug("No encryption key found, generating new one", nameof(GetOrGeneratePassword));

        var newPassword = await GeneratePassword();
        return newPassword;
    }

    [return: SecureReturn]
    private async Task<string?> GetPassword()
    {
        if (await _secureStorageWrapper.GetValueAsync(PasswordKey) is not { } password)
            return null;

        _logger.Debug("Database encryption key retrieved from secure storage", nameof(GetPassword));
        return password;
    }

    [return: SecureReturn]
    private async Task<string> GeneratePassword()
    {
        // AES is used here only as a source of random key bytes. The default 256-bit key gives 32
        // bytes, which becomes a 44-character base64 password.
        var key = Aes.Create();
        var bytes = key.Key;
        var password = Convert.ToBase64String(bytes);

        // The password is saved before it is returned, so later connections and app runs open the
        // same database with the same key.
        await _secureStorageWrapper.SetValueAsync(PasswordKey, password);

        return password;
    }

    private void SetProvider()
    {
        try
        {
            // Registers the bundled SQLite provider and freezes it against replacement. If this
            // throws, the warning is logged and the provider already set is used.
            SQLitePCL.Batteries_V2.Init();
            SQLitePCL.raw.FreezeProvider(true);
        }
        catch (Exception e)
        {
            _logger.Warning(e, "Manual provider set failed. Using pre-exising");
        }
    }

    private void RemoveDatabaseFile() => _fileEditor.DeleteFileFromPath(DatabasePath);

    private string DatabasePath => Path.Join(_directorySource.AppDataDirectory, DatabaseFileName);
}
