/*
 * Stores a keep-alive on/off flag in app preferences and logs each change made through SetEnabled.
 * The Enabled getter reads the stored value on every access, so the preference store, not this
 * object, holds the state.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Module.HearingAids.Core.KeepAlive;

public sealed class KeepAliveManager : IKeepAliveManager
{
    private const string KeepAliveEnabledKey = "KeepAliveEnabled";

    private readonly IPreferencesWrapper _preferencesWrapper;
    private readonly IHearingAidsEventLogger _hearingAidsEventLogger;

    public KeepAliveManager(
        IPreferencesWrapper preferencesWrapper,
        IHearingAidsEventLogger hearingAidsEventLogger)
    {
        _preferencesWrapper = preferencesWrapper;
        _hearingAidsEventLogger = hearingAidsEventLogger;
    }

    public bool Enabled
    {
        // When nothing has been stored yet, keep-alive reports as enabled.
        get => _preferencesWrapper.Get(KeepAliveEnabledKey, defaultValue: true);
        // Private, so outside callers change the flag only through SetEnabled, which also logs the
        // change.
        private set => _preferencesWrapper.Set(KeepAliveEnabledKey, value);
    }

    public void SetEnabled(bool enabled)
    {
        Enabled = enabled;
        // Logged after storing, always attributed to the user's settings toggle.
        _hearingAidsEventLogger.LogKeepConnectionAliveStateEvent(enabled, KeepAliveTriggeredBy.DataCollectionSettings);
    }
}
