/*
 * Keeps one hearing-aid location per side in a repository, using a fixed GUID as the record Id for
 * each side so that reads and writes for a side always target the same Id. StoreLocation stamps
 * the record with the current UTC time and returns that stamp. GetStoredLocation returns null when
 * the repository has no record for the side.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

public sealed class FmhaLocalStorage : IFmhaLocalStorage
{
    private readonly IRepository<FmhaLocalStorageStoreable> _repository;
    private readonly IDateTimeProvider _dateTimeProvider;

    public FmhaLocalStorage(IRepository<FmhaLocalStorageStoreable> repository, IDateTimeProvider dateTimeProvider)
    {
        _repository = repository;
        _dateTimeProvider = dateTimeProvider;
    }

    /// <summary>
    /// Record Ids for the two sides; FmhaLocalStorageMigrationWorker uses the same two values, so
    /// records it migrates are found here.
    /// </summary>
    private Guid FmhaLocalStorageLeftId { get; } = Guid.Parse("9e3d3d46-9d89-4bdb-8eff-2a89ca0d80e3");
    private Guid FmhaLocalStorageRightId { get; } = Guid.Parse("8f73aa18-aea7-4b1c-9636-68b39972fce1");

    public async Task<DateTime> StoreLocation(Side side, Microsoft.Maui.Devices.Sensors.Location geolocation)
    {
        // The timestamp is taken once and both stored and returned, so the caller gets exactly the
        // value that was persisted.
        var timestamp = _dateTimeProvider.GetCurrentUtc();
        var storeable = new FmhaLocalStorageStoreable(GetStorageId(side), new FmhaLocationModel(geolocation, timestamp));
        await _repository.PutAsync(storeable);
        return timestamp;
    }

    public async Task<FmhaLocationModel?> GetStoredLocation(Side side)
    {
        var storeable = await _repository.GetAsync(GetStorageId(side));
        return storeable?.FmhaLocation;
    }

    /// <summary>
    /// Unknown and any undefined enum value throw, so neither a read nor a write reaches the
    /// repository without a concrete side.
    /// </summary>
    private Guid GetStorageId(Side side)
    {
        return side switch
        {
            Side.Left => FmhaLocalStorageLeftId,
            Side.Right => FmhaLocalStorageRightId,
            Side.Unknown => throw new ArgumentException("Side: cannot be Unknown"),
            _ => throw new ArgumentOutOfRangeException($"Side: {side} doesn't exist")
        };
    }
}
