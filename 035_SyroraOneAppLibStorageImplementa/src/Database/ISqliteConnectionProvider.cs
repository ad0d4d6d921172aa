/*
 * Hands out SQLite connections asynchronously and is disposable, so its owner controls cleanup.
 */
using Microsoft.Data.Sqlite;

namespace Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

public interface ISqliteConnectionProvider : IDisposable
{
    Task<SqliteConnection> ConnectAsync();
}
