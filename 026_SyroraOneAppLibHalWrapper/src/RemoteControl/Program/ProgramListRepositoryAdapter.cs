/*
 * Adapts a repository of JSON-wrapped records into a typed repository of cached program lists. On
 * reads it deserializes the stored JSON and on writes it serializes the value and wraps it with
 * the same Id. Custom category and presence converters are used in both directions, so stored data
 * and reads stay in the same format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program.Gatt;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

public sealed class ProgramListRepositoryAdapter(IRepository<JsonStoreable<CachedHearingAidProgramList>> repository)
    : IRepository<CachedHearingAidProgramList>
{
    /// <summary>
    /// One options instance holds both converters and is shared by every serialize and deserialize
    /// call in this adapter.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions = new()
    {
        Converters =
        {
            new ProgramCategorySerializationConverter(), new ProgramPresenceSerializationConverter()
        }
    };

    public async Task<CachedHearingAidProgramList?> GetAsync(Guid id)
    {
        var result = await repository.GetAsync(id);
        // A missing record yields null without trying to deserialize.
        return result == null ? null : JsonSerializer.Deserialize<CachedHearingAidProgramList>(result.SerializedData, _jsonSerializerOptions);
    }

    public async Task<IEnumerable<CachedHearingAidProgramList>> GetAsync()
    {
        var results = await repository.GetAsync();
        // Each stored record is deserialized independently, and the resulting sequence is passed
        // through WithValue before it is returned.
        return results.Select(data => JsonSerializer.Deserialize<CachedHearingAidProgramList>(data.SerializedData, _jsonSerializerOptions)).WithValue();
    }

    public async Task<CachedHearingAidProgramList?> InsertAsync(CachedHearingAidProgramList value)
    {
        var serializedValue = JsonSerializer.Serialize(value, _jsonSerializerOptions);
        var res = await repository.InsertAsync(new JsonStoreable<CachedHearingAidProgramList>(value.Id, serializedValue));
        // On success the caller's own value is returned rather than anything read back from
        // storage, while a null from the inner repository is passed through as null.
        return res == null ? null : value;
    }

    public async Task<CachedHearingAidProgramList?> PutAsync(CachedHearingAidProgramList value)
    {
        var serializedValue = JsonSerializer.Serialize(value, _jsonSerializerOptions);
        var res = await repository.PutAsync(new JsonStoreable<CachedHearingAidProgramList>(value.Id, serializedValue));
        return res == null ? null : value;
    }

    public Task DeleteAsync(Guid id)
    {
        // Deletion needs no serialization, so the inner repository's task is returned directly.
        return repository.DeleteAsync(id);
    }
}
