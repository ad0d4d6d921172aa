/*
 * Moves a background lifetime kept in app preferences under five separate keys into the repository
 * as one record under the id BackgroundLifeTimeLogger reads. Execute does nothing and reports
 * success when the lifetime key is 0 or absent. Otherwise it builds the record from the stored
 * values, using defaults for missing keys, puts it and removes all five keys.
 */
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Background;

internal sealed class BackgroundLifeTimeMigrationWorker : IMauiPreferenceMigrationWorker
{
    #region Construction

    public BackgroundLifeTimeMigrationWorker(IPreferencesWrapper preferencesWrapper,
        IRepository<BackgroundLifeTimeStoreable> repository)
    {
        _preferencesWrapper = preferencesWrapper;
        _repository = repository;
        _backgroundLifeTimeId = Guid.Parse("2215ca24-22eb-4828-8fc6-59c801894574");
    }

    #endregion Construction

    #region Implementation of IMigrationWorker

    public async Task<bool> Execute()
    {
        var backgroundEventLifeTimeKeyValue = _preferencesWrapper.Get(BackgroundEventLifeTimeKey, 0);
        // A zero lifetime means nothing to carry over, so the other keys are left untouched and
        // true is returned.
        if (backgroundEventLifeTimeKeyValue != 0)
        {
            var batteryLevelValue = _preferencesWrapper.Get(BackgroundEventBatterLevelKey, 0);
            var isLowPowerModeEnabled = _preferencesWrapper.Get(BackgroundEventIsLowPowerModeEnabledKey, false);
            var isBackgroundRefreshEnabled = _preferencesWrapper.Get(BackgroundEventIsBackgroundRefreshEnabledKey, false);
            var bucket = _preferencesWrapper.Get(BackgroundEventBucketKey, string.Empty);
            
            var backgroundLifeTimeStoreable = new BackgroundLifeTimeStoreable(_backgroundLifeTimeId,
                backgroundEventLifeTimeKeyValue,
                batteryLevelValue, 
                isLowPowerModeEnabled, 
                isBackgroundRefreshEnabled,
                bucket);
            
            // The five keys are removed after the put whatever it returns; the result only reports
            // whether the put gave back a non-null record.
            var result = await _repository.PutAsync(backgroundLifeTimeStoreable);
            
            _preferencesWrapper.RemoveKey(BackgroundEventLifeTimeKey);
            _preferencesWrapper.RemoveKey(BackgroundEventBatterLevelKey);
            _preferencesWrapper.RemoveKey(BackgroundEventIsLowPowerModeEnabledKey);
            _preferencesWrapper.RemoveKey(BackgroundEventIsBackgroundRefreshEnabledKey);
            _preferencesWrapper.RemoveKey(BackgroundEventBucketKey);
            return result is not null;
        }

        return true;
    }

    #endregion Implementation of IMigrationWorker

    #region Local Data

    /// <summary>
    /// Preference key names read by Execute; they must match the names the preference data was
    /// stored under.
    /// </summary>
    private const string BackgroundEventLifeTimeKey = "BackgroundEventLifeTimeKey";
    private const string BackgroundEventBatterLevelKey = "BackgroundEventBatterLevelKey";
    private const string BackgroundEventIsLowPowerModeEnabledKey = "BackgroundEventIsLowPowerModeEnabledKey";
    private const string BackgroundEventBucketKey = "BackgroundEventBucketKey";
    private const string BackgroundEventIsBackgroundRefreshEnabledKey = "BackgroundEventIsBackgroundRefreshEnabledKey";
    private IPreferencesWrapper _preferencesWrapper;
    private IRepository<BackgroundLifeTimeStoreable> _repository; 
    private readonly Guid _backgroundLifeTimeId;
    #endregion Local Data
}
