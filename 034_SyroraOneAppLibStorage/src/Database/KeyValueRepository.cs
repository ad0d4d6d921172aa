/*
 * Stores entities of type T as JSON rows in the single key_serialized_value table. Each row is
 * identified by the entity's Guid together with typeof(T).FullName, so different types can share a
 * Guid without colliding. Every operation passes a delegate that fills a SqliteCommand, plus the
 * shared IStorageSemaphore, to the connection provider's RunCommandAsync, and serialization goes
 * through KeySerializedValue. Reads return null for, or skip, rows whose JSON does not
 * deserialize, inserts report errors as null, and PutAsync picks insert or update by reading
 * first.
 */
using System.Data;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;

namespace Syrora.OneApp.Lib.Storage.Database;

public sealed class KeyValueRepository<T> : IRepository<T>
    where T : class, IStoreable
{
    private readonly ISqliteConnectionProvider _connectionProvider;
    private readonly IStorageSemaphore _semaphore;
    
    /// <summary>
    /// Must match the table created by KeyValueTableMigrationV1V0.
    /// </summary>
    private const string TableName = "key_serialized_value";
    private const string IdParameter = "$id";
    private const string TypeNameParameter = "$tn";
    private const string SerializedValueParameter = "$sv";

    public KeyValueRepository(ISqliteConnectionProvider connectionProvider, IStorageSemaphore semaphore)
    {
        _connectionProvider = connectionProvider;
        _semaphore = semaphore;
    }

    /// <summary>
    /// Returns null both when no row matches and when the stored JSON cannot be turned back into T.
    /// </summary>
    public Task<T?> GetAsync(Guid id)
    {
        return _connectionProvider.RunCommandAsync(command =>
        {
            // Filtering on both key and type name hides a row saved under another T with the same
            // Guid.
            var typeName = typeof(T).FullName;
            
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue(IdParameter, id);
            command.Parameters.AddWithValue(TypeNameParameter, typeName);
            command.CommandText = $"""
                                   SELECT serialized_value FROM {TableName} WHERE key = {IdParameter} AND type_name = {TypeNameParameter} LIMIT 1;
                                   """;
            
            using var reader = command.ExecuteReader();
            if (!reader.Read())
            {
                return null;
            }
            
            var serializedValue = reader.GetString("serialized_value");
            var keyValue = new KeySerializedValue<T>(id, serializedValue);
            return keyValue.GetValue();
        }, _semaphore);
    }

    /// <summary>
    /// Lists every row for T, leaving out rows whose JSON no longer deserializes instead of failing
    /// the whole call.
    /// </summary>
    public Task<IEnumerable<T>> GetAsync()
    {
        return _connectionProvider.RunCommandAsync<IEnumerable<T>>(command =>
        {
            var typeName = typeof(T).FullName;
            
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue(TypeNameParameter, typeName);
            command.CommandText = $"""
                                   SELECT key, serialized_value FROM {TableName} WHERE type_name = {TypeNameParameter};
                                   """;
            
            using var reader = command.ExecuteReader();

            var results = new List<T>();
            
            while (reader.Read())
            {
                var id = Guid.Parse(reader.GetString("key"));
                var serializedValue = reader.GetString("serialized_value");
                var keyValue = new KeySerializedValue<T>(id, serializedValue);
                var value = keyValue.GetValue();
                if (value is not null)
                {
                    results.Add(value);
                }
            }

            return results;
        }, _semaphore);
    }

    public Task<T?> InsertAsync(T value)
    {
        // Serialization uses the declared type T and runs before the command is handed over.
        // Because InsertAsync is not async, a serializer exception reaches the caller directly.
        var keySerializedValue = KeySerializedValue<T>.Create(value);
        
        return _connectionProvider.RunCommandAsync(command =>
        {
            var typeName = typeof(T).FullName;

            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue(IdParameter, keySerializedValue.Id);
            command.Parameters.AddWithValue(TypeNameParameter, typeName);
            command.Parameters.AddWithValue(SerializedValueParameter, keySerializedValue.SerializedValue);
            command.CommandText = $"""
                                   INSERT INTO {TableName} (key, type_name, serialized_value) VALUES ({IdParameter}, {TypeNameParameter}, {SerializedValueParameter});
                                   """;

            try
            {
                command.ExecuteNonQuery();
            }
            catch (SqliteException)
            {
                return null;
            }
            
            return value;
        }, _semaphore);
    }

    /// <summary>
    /// The update path runs only when GetAsync finds a readable value. Otherwise the call becomes
    /// InsertAsync, with its null-on-error rule.
    /// </summary>
    public async Task<T?> PutAsync(T value)
    {
        var existing = await GetAsync(value.Id);
        if (existing is null)
        {
            return await InsertAsync(value);
        }
        
        var keySerializedValue = KeySerializedValue<T>.Create(value);
        
        return await _connectionProvider.RunCommandAsync(command =>
        {
            var typeName = typeof(T).FullName;
            
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue(IdParameter, keySerializedValue.Id);
            command.Parameters.AddWithValue(TypeNameParameter, typeName);
            command.Parameters.AddWithValue(SerializedValueParameter, keySerializedValue.SerializedValue);
            command.CommandText = $"""
                                   UPDATE {TableName} SET serialized_value = {SerializedValueParameter} WHERE key = {IdParameter} AND type_name = {TypeNameParameter};
                                   """;
            command.ExecuteNonQuery();
            return value;
        }, _semaphore);
    }

    /// <summary>
    /// Deleting an id that has no matching row for T changes nothing and does not throw.
    /// </summary>
    public Task DeleteAsync(Guid id)
    {
        return _connectionProvider.RunCommandAsync(command =>
        {
            var typeName = typeof(T).FullName;
            
            command.CommandType = CommandType.Text;
            command.Parameters.AddWithValue(IdParameter, id);
            command.Parameters.AddWithValue(TypeNameParameter, typeName);
            command.CommandText = $"""
                                   DELETE FROM {TableName} WHERE key = {IdParameter} AND type_name = {TypeNameParameter};
                                   """;
            command.ExecuteNonQuery();
        }, _semaphore);
    }
}
