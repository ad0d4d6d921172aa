using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

public static class SqliteConnectionExtensions
{
    /// <summary>
    /// Waits for and acquires an instance of <see cref="ISqliteConnectionProvider"/> and <see cref="SqliteConnection"/>
    /// and executes <paramref name="body"/> as a command.
    /// </summary>
    /// <param name="connectionProvider">Provider of the connection - the semaphore the connection is bound to is acquired for the duration of <paramref name="body"/>.</param>
    /// <param name="body">Action executed with a command created on the connection.</param>
    /// <param name="storageSemaphore">Gets awaited before connecting and released once <paramref name="body"/> has completed.</param>
    public static async Task RunCommandAsync(
        this ISqliteConnectionProvider connectionProvider,
        Action<SqliteCommand> body,
        IStorageSemaphore storageSemaphore
    )
    {
        // The finally block calls Release whether the steps inside succeeded or threw.
        try
        {
            // This waits for the shared semaphore before connecting, so only one command body runs
            // under it at a time.
            await storageSemaphore.WaitAsync();

            // The connection comes from the provider after the wait, inside the guarded section.
            SqliteConnection connection = await connectionProvider.ConnectAsync();

            // TaskScheduler.Default puts the synchronous body on the thread pool instead of the
            // caller's context. DenyChildAttach stops tasks started inside from attaching to this
            // one.
            await Task.Factory.StartNew(
                () => body(connection.CreateCommand()),
                CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler.Default
            );
        }
        finally
        {
            storageSemaphore.Release();
        }
    }

    /// <summary>
    /// Waits for and acquires an instance of <see cref="ISqliteConnectionProvider"/> and <see cref="SqliteConnection"/>
    /// and executes <paramref name="body"/> as a command and returns its result to the caller.
    /// </summary>
    /// <param name="connectionProvider">Provider of the connection - the semaphore the connection is bound to is acquired for the duration of <paramref name="body"/>.</param>
    /// <param name="body">Function executed with a command created on the connection.</param>
    /// <param name="storageSemaphore">Gets awaited before connecting and released once <paramref name="body"/> has completed.</param>
    /// <returns>Result of executing <paramref name="body"/>.</returns>
    public static async Task<TResult> RunCommandAsync<TResult>(
        this ISqliteConnectionProvider connectionProvider,
        Func<SqliteCommand, TResult> body,
        IStorageSemaphore storageSemaphore
    )
    {
        // Same order as the overload above: wait, connect, run on the pool, then release in
        // finally.
        try
        {
            await storageSemaphore.WaitAsync();

            SqliteConnection connection = await connectionProvider.ConnectAsync();

            // StartNew with a Func gives Task<TResult>, so one await yields the body's result.
            // Exceptions from body come back to the caller here.
            return await Task.Factory.StartNew(
                () => body(connection.CreateCommand()),
                CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler.Default
            );
        }
        finally
        {
            storageSemaphore.Release();
        }
    }
}
