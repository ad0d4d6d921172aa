/*
 * Keeps the pairing session id in app preferences, with a repository record as a fallback that the
 * migration worker fills from legacy storage. Reading the id from the repository moves it into
 * preferences and deletes the record, so later reads use preferences. Both classes tie the value
 * to one identifier: it serves as the preference key and, parsed, as the record Guid.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure;

public sealed class PairingSessionStorage : IPairingSessionStorage
{
    private readonly IPreferencesWrapper _preferencesWrapper;
    private readonly IRepository<PairingSessionStorageStoreable> _repository;

    /// <summary>
    /// This must stay equal to the worker's record Guid, or migrated ids are never found.
    /// </summary>
    private const string PairingSessionKey = "ee490cf9-0a8c-49d3-93b8-18d1bf1d23a4";

    public PairingSessionStorage(IPreferencesWrapper preferencesWrapper,
        IRepository<PairingSessionStorageStoreable> repository)
    {
        _preferencesWrapper = preferencesWrapper;
        _repository = repository;
    }
    /// <summary>
    /// Each call makes a new id and overwrites the stored one, without touching the repository.
    /// </summary>
    public string GeneratePairingSessionId()
    {
        var id = Guid.NewGuid().ToString();
        _preferencesWrapper.Set(PairingSessionKey, id);
        return id;
    }

    public async Task<string> GetPairingSessionId()
    {
        var cachedSession = _preferencesWrapper.Get(PairingSessionKey, string.Empty);
        // Whitespace-only values count as absent and fall through to the repository.
        if (!string.IsNullOrWhiteSpace(cachedSession))
        {
            return cachedSession;
        }

        var pairingSession = await _repository.GetAsync(new Guid(PairingSessionKey));
        var pairingSessionFromSql = pairingSession?.PairingSessionId;
        if (string.IsNullOrWhiteSpace(pairingSessionFromSql))
        {
            return string.Empty;
        }

        // Preferences are written before the delete, so if the delete throws, the id is still
        // served from preferences on the next read.
        _preferencesWrapper.Set(PairingSessionKey, pairingSessionFromSql);
        await _repository.DeleteAsync(new Guid(PairingSessionKey));
        return pairingSessionFromSql;
    }

    /// <summary>
    /// Only the preference is removed, so a repository record still present would be returned again
    /// by the next read.
    /// </summary>
    public void Clear()
    {
        _preferencesWrapper.RemoveKey(PairingSessionKey);
    }
}

internal sealed class PairingSessionStorageMigrationWorker : IMigrationWorker
{
    private readonly ILegacyDataManager _dataManager;
    private readonly IRepository<PairingSessionStorageStoreable> _repository;

    private readonly Guid _pairingSessionStorageId = new Guid("ee490cf9-0a8c-49d3-93b8-18d1bf1d23a4");
    private const string LegacyKey = "PairingSessionId";

    public PairingSessionStorageMigrationWorker(ILegacyDataManager dataManager,
        IRepository<PairingSessionStorageStoreable> repository)
    {
        _dataManager = dataManager;
        _repository = repository;
    }
    public async Task<bool> Execute()
    {
        var legacyValue = await _dataManager.ReadFromLegacyStorage(LegacyKey);
        if (!string.IsNullOrWhiteSpace(legacyValue))
        {
            // The legacy value is a JSON string, so deserializing strips its quotes: "\"abc\""
            // becomes abc.
            var pairingSessionStorageStoreable = new PairingSessionStorageStoreable(_pairingSessionStorageId, System.Text.Json.JsonSerializer.Deserialize<string>(legacyValue)!);
            var doExist = await _repository.PutAsync(pairingSessionStorageStoreable);
            // Reports success when the put returned a record, and a missing legacy value also
            // counts as success.
            return doExist != null;
        }
        return true;
    }
}

public sealed class PairingSessionStorageStoreable:IStoreable
{
    [JsonConstructor]
    public PairingSessionStorageStoreable(Guid id, string pairingSessionId)
    {
        Id = id;
        PairingSessionId = pairingSessionId;
    }

    public Guid Id { get; }
    public string PairingSessionId { get; }

}
