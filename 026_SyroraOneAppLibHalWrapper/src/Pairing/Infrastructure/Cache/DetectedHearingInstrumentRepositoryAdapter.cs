/*
 * Adapts a repository of JSON rows into a repository of DetectedHearingInstrumentStoreable. Writes
 * serialize the whole storeable, including both instruments, into a JsonStoreable keyed by the
 * storeable's Id, and reads deserialize the stored string back. The converter list matches the
 * migration worker's and adds HearingInstrumentConverter, which turns the interface-typed Left and
 * Right properties into DetectedHearingInstrument on read.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

public sealed class DetectedHearingInstrumentRepositoryAdapter : IRepository<DetectedHearingInstrumentStoreable>
{
    private readonly IRepository<JsonStoreable<DetectedHearingInstrumentStoreable>> _repository;
    private readonly JsonSerializerOptions _jsonSerializerOptions;

    public DetectedHearingInstrumentRepositoryAdapter(
        IRepository<JsonStoreable<DetectedHearingInstrumentStoreable>> repository)
    {
        _repository = repository;
        _jsonSerializerOptions = new JsonSerializerOptions
        {
            Converters =
            {
                new InternalFramework.Json.VersionSerializationConverter(),
                new IdentificationDataSerializationConverter(),
                new FirmwareDataSerializationConverter(),
                new RawHiidDataConverter(),
                new HiidObjectToTypeConverter(),
                new HearingInstrumentConverter()
            }
        };
    }


    public async Task<DetectedHearingInstrumentStoreable?> GetAsync(Guid id)
    {
        var jsonStoreable = await _repository.GetAsync(id);
        // A missing row gives null without any deserialization attempt.
        return jsonStoreable is null
            ? null
            : JsonSerializer.Deserialize<DetectedHearingInstrumentStoreable>(jsonStoreable.SerializedData,
                _jsonSerializerOptions);
    }

    public async Task<IEnumerable<DetectedHearingInstrumentStoreable>> GetAsync()
    {
        var storeables = await _repository.GetAsync();
        // Every stored row is deserialized with the same options before the sequence passes
        // through WithValue.
        return storeables.Select(data => JsonSerializer.Deserialize<DetectedHearingInstrumentStoreable>(data.SerializedData, _jsonSerializerOptions))
            .WithValue();
    }

    public async Task<DetectedHearingInstrumentStoreable?> InsertAsync(DetectedHearingInstrumentStoreable value)
    {
        var jsonString = JsonSerializer.Serialize(value, _jsonSerializerOptions);
        var result = await _repository.InsertAsync(new JsonStoreable<DetectedHearingInstrumentStoreable>(value.Id, jsonString));
        // On success this returns the caller's own object rather than a re-read copy; a null from
        // the inner repository becomes null here.
        return result is null ? null : value;
    }

    public async Task<DetectedHearingInstrumentStoreable?> PutAsync(DetectedHearingInstrumentStoreable value)
    {
        var jsonString = JsonSerializer.Serialize(value, _jsonSerializerOptions);
        var result = await _repository.PutAsync(new JsonStoreable<DetectedHearingInstrumentStoreable>(value.Id, jsonString));
        return result is null ? null : value;
    }

    /// <summary>
    /// Deletion involves no JSON, so it goes straight to the inner repository.
    /// </summary>
    public Task DeleteAsync(Guid id) => _repository.DeleteAsync(id);
}
