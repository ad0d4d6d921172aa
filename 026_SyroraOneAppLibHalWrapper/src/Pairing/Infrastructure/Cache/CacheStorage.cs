/*
 * Keeps the selected left/right instrument group in three tiers: an in-memory field, a JSON string
 * in app preferences under a fixed key, and a repository row under a fixed Guid. Saving writes the
 * preferences string and the field. Reading checks the field, then preferences, then the
 * repository; a row found in the repository is copied into preferences and then deleted. One
 * semaphore serializes save, read and clear, and the same serializer options are used for writing
 * and reading, so the stored string can be read back.
 */
using System.Text.Json;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Wrapper.HearingInstrument;
using Syrora.OneApp.Lib.InternalFramework.Json;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;

internal sealed class CacheStorage : ICacheStorage
{
    private readonly IPreferencesWrapper _preferencesWrapper;
    private readonly IRepository<DetectedHearingInstrumentStoreable> _repository;
    private readonly IAppLogger<CacheStorage> _logger;
    /// <summary>
    /// Single-slot semaphore shared by every public method. MigrateHiDataFromSqlToPreferences runs
    /// while it is held and must not take it again, because SemaphoreSlim is not reentrant.
    /// </summary>
    private readonly SemaphoreSlim _syncLock;
    private const string InstrumentsKey = "9a5245ee-e4b4-49c9-be5d-a4b6109976f4";
    private static readonly Guid InstrumentsGuid = new Guid("9294cd8c-af7e-474e-a406-a55b98db9261");

    private InstrumentsGroup _cachedInstrumentsGroup;
    private readonly JsonSerializerOptions _serializerOptions;

    public CacheStorage(IPreferencesWrapper preferencesWrapper,
        IRepository<DetectedHearingInstrumentStoreable> repository, IAppLogger<CacheStorage> logger)
    {
        _preferencesWrapper = preferencesWrapper;
        _repository = repository;
        _logger = logger;
        _syncLock = new SemaphoreSlim(1, 1);
        // Starts as a group with no instruments, so the HasAnyHi check in retrieval falls through
        // to the stores instead of dereferencing null.
        _cachedInstrumentsGroup = new InstrumentsGroup(null, null);
        _serializerOptions = new JsonSerializerOptions()
        {
            Converters =
            {
                new VersionSerializationConverter(),
                new IdentificationDataSerializationConverter(),
                new FirmwareDataSerializationConverter(),
                new RawHiidDataConverter(),
                new HiidObjectToTypeConverter(),
                new HearingInstrumentConverter()
            }
        };
    }

    public async Task SaveInstrumentGroupCacheAsync(InstrumentsGroup instrumentsGroup)
    {
        _logger.LogOperationStarted();
        await _syncLock.WaitAsync();
        try
        {
            // Serialization happens before any write, so if it throws, neither preferences nor the
            // in-memory group changes. LogOperationEnded sits after the finally block and is
            // skipped on that path.
            var preferencesString = JsonSerializer.Serialize(instrumentsGroup, _serializerOptions);
            _preferencesWrapper.Set(InstrumentsKey, preferencesString);
            _cachedInstrumentsGroup = instrumentsGroup;
        }
        finally
        {
            _syncLock.Release();
        }

        _logger.LogOperationEnded();
    }

    public async Task<InstrumentsGroup> RetrieveInstrumentGroupCacheAsync()
    {
        _logger.LogOperationStarted();
        await _syncLock.WaitAsync();
        try
        {
            // A group with no instrument counts as not cached, so an empty saved group still leads
            // to a read from the stores.
            if (_cachedInstrumentsGroup.HasAnyHi)
                return _cachedInstrumentsGroup;

            var preferencesHiData = _preferencesWrapper.Get(InstrumentsKey, string.Empty);
            if (!string.IsNullOrWhiteSpace(preferencesHiData))
            {
                // The deserialized group is returned without being stored in
                // _cachedInstrumentsGroup, so later calls parse preferences again until a save or
                // a migration sets the field.
                return RetrieveHiDataFromPreferences(preferencesHiData);
            }

            var sqlHiData = await _repository.GetAsync(InstrumentsGuid);
            if (sqlHiData != null)
            {
                // Migration sets _cachedInstrumentsGroup, so the value returned next is the
                // migrated group.
                await MigrateHiDataFromSqlToPreferences(sqlHiData);
                return _cachedInstrumentsGroup ?? new InstrumentsGroup(null, null);
            }

            return _cachedInstrumentsGroup;
        }
        finally
        {
            _syncLock.Release();
            _logger.LogOperationEnded();
        }
    }

    public async Task ClearCache()
    {
        _logger.LogOperationStarted();
        await _syncLock.WaitAsync();
        try
        {
            _preferencesWrapper.RemoveKey(InstrumentsKey);
            _cachedInstrumentsGroup = new InstrumentsGroup(null, null);
        }
        finally
        {
            _syncLock.Release();
        }

        _logger.LogOperationEnded();
    }

    private InstrumentsGroup RetrieveHiDataFromPreferences(string preferencesHiData)
        => JsonSerializer.Deserialize<InstrumentsGroup>(preferencesHiData, _serializerOptions) ??
           new InstrumentsGroup(null, null);

    private async Task MigrateHiDataFromSqlToPreferences(DetectedHearingInstrumentStoreable sqlHiData)
    {
        var instrumentsGroup = new InstrumentsGroup(left: sqlHiData.Left, right: sqlHiData.Right);
        var preferencesString = JsonSerializer.Serialize(instrumentsGroup, _serializerOptions);
        _preferencesWrapper.Set(InstrumentsKey, preferencesString);
        _cachedInstrumentsGroup = instrumentsGroup;
        // The repository row is deleted only after preferences and the field are written. If the
        // delete throws, the next read finds the preferences copy first and does not reach the
        // repository.
        await _repository.DeleteAsync(InstrumentsGuid);
    }
}
