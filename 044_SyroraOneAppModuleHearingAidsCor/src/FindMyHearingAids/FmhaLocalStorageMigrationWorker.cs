/*
 * Moves hearing-aid locations from per-side preference keys into the repository. For each side it
 * reads longitude and latitude, and only when both are clearly non-zero does it also read accuracy
 * and timestamp. It then writes a record under the same side Id FmhaLocalStorage uses and deletes
 * the four preference keys. A side with no stored coordinates counts as already migrated, and
 * Execute reports success only if neither side's write returned null.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids;

internal sealed class FmhaLocalStorageMigrationWorker : IMauiPreferenceMigrationWorker
{
    private readonly IPreferencesWrapper _preferencesWrapper;
    private readonly IRepository<FmhaLocalStorageStoreable> _repository;
    private readonly IDateTimeProvider _dateTimeProvider;

    public FmhaLocalStorageMigrationWorker(IPreferencesWrapper preferencesWrapper,
        IRepository<FmhaLocalStorageStoreable> repository,
        IDateTimeProvider dateTimeProvider)
    {
        _preferencesWrapper = preferencesWrapper;
        _repository = repository;
        _dateTimeProvider = dateTimeProvider;
    }

    private string HaLocationKeyLongitudeKey(Side side)
    {
        return HaLocationKey(side) + "longitude";
    }

    private string HaLocationKeyLatitudeKey(Side side)
    {
        return HaLocationKey(side) + "latitude";
    }

    private string HaLocationKeyAccuracyKey(Side side)
    {
        return HaLocationKey(side) + "accuracy";
    }

    /// <summary>
    /// Builds the key prefix from the enum name. For example, Side.Left gives
    /// "FmhaLocalStoragelocationLeft", so its longitude key is
    /// "FmhaLocalStoragelocationLeftlongitude" and its timestamp key is
    /// "FmhaLocalStoragetimestampLeft".
    /// </summary>
    private string HaLocationKey(Side side)
    {
        return "FmhaLocalStorage" + "location" + side;
    }

    private string HiTimestampKey(Side side)
    {
        return "FmhaLocalStorage" + "timestamp" + side;
    }

    private Guid _fmhaLocalStorageLeftId { get; } = Guid.Parse("9e3d3d46-9d89-4bdb-8eff-2a89ca0d80e3");
    private Guid _fmhaLocalStorageRightId { get; } = Guid.Parse("8f73aa18-aea7-4b1c-9636-68b39972fce1");

    /// <summary>
    /// A missing key reads back as the 0d default, so a coordinate within 0.000001 of zero on
    /// either axis is treated as having no stored location.
    /// </summary>
    private const float Tolerance = 0.000001f;

    public async Task<bool> Execute()
    {
        // Both sides are awaited before the results are combined, so Right is still migrated when
        // Left returns false; an exception during Left ends Execute before Right runs.
        var migratedLeft = await MigrateSideAsync(Side.Left);
        var migratedRight = await MigrateSideAsync(Side.Right);

        return migratedLeft && migratedRight;
    }

    private async Task<bool> MigrateSideAsync(Side side)
    {
        var longitude = _preferencesWrapper.Get(HaLocationKeyLongitudeKey(side), 0d);
        var latitude = _preferencesWrapper.Get(HaLocationKeyLatitudeKey(side), 0d);

        if (Math.Abs(longitude) > Tolerance && Math.Abs(latitude) > Tolerance)
        {
            var accuracy = _preferencesWrapper.Get(HaLocationKeyAccuracyKey(side), 0d);
            // Falls back to the current UTC time when no timestamp was saved, so the migrated
            // record still carries a Timestamp.
            var timestamp = _preferencesWrapper.Get(HiTimestampKey(side), _dateTimeProvider.GetCurrentUtc());
            var location = new FmhaLocationModel(new Microsoft.Maui.Devices.Sensors.Location(latitude, longitude)
            {
                Accuracy = accuracy
            }, timestamp);

            var storeable = new FmhaLocalStorageStoreable(GetStorageId(side), location);
            var result = await _repository.PutAsync(storeable);

            // The keys are removed only after PutAsync has completed, so an exception thrown by
            // the write leaves them in place.
            _preferencesWrapper.RemoveKey(HaLocationKeyLongitudeKey(side));
            _preferencesWrapper.RemoveKey(HaLocationKeyLatitudeKey(side));
            _preferencesWrapper.RemoveKey(HaLocationKeyAccuracyKey(side));
            _preferencesWrapper.RemoveKey(HiTimestampKey(side));
            // A null result from PutAsync is the failure signal for this side.
            return result != null;
        }

        return true;
    }

    private Guid GetStorageId(Side side)
    {
        return side switch
        {
            Side.Left => _fmhaLocalStorageLeftId,
            Side.Right => _fmhaLocalStorageRightId,
            Side.Unknown => throw new ArgumentException("Side: cannot be Unknown"),
            _ => throw new ArgumentOutOfRangeException($"Side: {side} doesn't exist")
        };
    }
}
