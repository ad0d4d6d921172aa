/*
 * Stores UtlSupportStoreable values in a repository of JsonStoreable records. Each value is
 * serialized whole to JSON and wrapped under its own Id, and reads deserialize the stored text
 * back. Delete is passed straight through. Both directions use one set of serializer options, so
 * Version values written here read back the same way.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.InternalFramework.Json;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

/// <summary>
/// Adapts the JsonStoreable repository for UtlSupportStoreable values.
/// </summary>
public sealed class UtlSupportRepositoryAdapter : IRepository<UtlSupportStoreable>
{
    private readonly IRepository<JsonStoreable<UtlSupportStoreable>> _repository;
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="repository">json repository</param>
    public UtlSupportRepositoryAdapter(IRepository<JsonStoreable<UtlSupportStoreable>> repository)
    {
        _repository = repository;
        // Uses the same Version converter as UtlSupportMigrationWorker, so migrated and newly
        // written entries share one JSON shape.
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            Converters = { new VersionSerializationConverter() }
        };
    }

    /// <inheritdoc/>
    public async Task<UtlSupportStoreable?> GetAsync(Guid id)
    {
        var jsonResult = await _repository.GetAsync(id);
        // A missing record yields null rather than an exception; otherwise the stored JSON text is
        // turned back into a value.
        return jsonResult == null ? null : JsonSerializer.Deserialize<UtlSupportStoreable>(jsonResult.SerializedData, _jsonSerializerOptions);
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<UtlSupportStoreable>> GetAsync()
    {
        var jsonResults = await _repository.GetAsync();
        // Every stored record is deserialized with the same options before the results are
        // returned.
        return jsonResults
            .Select(data => JsonSerializer.Deserialize<UtlSupportStoreable>(data.SerializedData, _jsonSerializerOptions))
            .WithValue();
    }

    /// <inheritdoc/>
    public async Task<UtlSupportStoreable?> InsertAsync(UtlSupportStoreable value)
    {
        var json = JsonSerializer.Serialize(value, _jsonSerializerOptions);
        var result = await _repository.InsertAsync(new JsonStoreable<UtlSupportStoreable>(value.Id, json));
        // Hands back the caller's own value, not a fresh parse of what was stored; null only when
        // the inner insert returned null.
        return result == null ? null : value;
    }

    /// <inheritdoc/>
    public async Task<UtlSupportStoreable?> PutAsync(UtlSupportStoreable value)
    {
        var json = JsonSerializer.Serialize(value, _jsonSerializerOptions);
        var result = await _repository.PutAsync(new JsonStoreable<UtlSupportStoreable>(value.Id, json));
        // Same pattern as InsertAsync: the caller's value, or null if the inner put returned null.
        return result == null ? null : value;
    }

    /// <inheritdoc/>
    public Task DeleteAsync(Guid id)
    {
        // Only the id is needed to delete, so no serialization is involved.
        return _repository.DeleteAsync(id);
    }
}
