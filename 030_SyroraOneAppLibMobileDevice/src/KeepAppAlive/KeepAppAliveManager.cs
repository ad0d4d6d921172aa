/*
 * Stores whether keeping the app alive is enabled in app preferences and logs each change as a
 * hearing-aids event. Reads go straight to preferences, so the value persists across instances and
 * restarts.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.MobileDevice.Contracts.KeepAppAlive;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Lib.MobileDevice.KeepAppAlive;

public sealed class KeepAppAliveManager : IKeepAppAliveManager
{
    private const string KeepAliveEnabledKey = "KeepAliveEnabled";

    private readonly IPreferencesWrapper _preferences;
    private readonly IHearingAidsEventLogger _hearingAidsEventLogger;

    public KeepAppAliveManager(IPreferencesWrapper preferencesWrapper,
        IHearingAidsEventLogger hearingAidsEventLogger)
    {
        _preferences = preferencesWrapper;
        _hearingAidsEventLogger = hearingAidsEventLogger;
    }

    public bool Enabled
    {
        // A missing key reads as true, so the feature counts as enabled until it is explicitly
        // turned off.
        get => _preferences.Get(KeepAliveEnabledKey, true);
        private set => _preferences.Set(KeepAliveEnabledKey, value);
    }

    /// <summary>
    /// The value is written before the event is logged. Both steps run even when the new value
    /// matches the stored one, and the trigger is always recorded as data collection settings.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        Enabled = enabled;
        
        _hearingAidsEventLogger.LogKeepConnectionAliveStateEvent(
            enabled, KeepAliveTriggeredBy.DataCollectionSettings);
    }
}
