/*
 * Tracks app launches. Start saves the first run date in preferences once and then starts MAUI
 * version tracking. The properties report first-launch state from the MAUI tracker and the legacy
 * tracker. FirstEverLaunchDate stays at its default value until Start has run.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Migration.Version;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.Storage;

public sealed class VersionTrackingWrapper(
    ILegacyVersionTracking legacyVersionTracking,
    IPreferencesWrapper preferencesWrapper,
    IDateTimeProvider dateTimeProvider) : IVersionTrackingWrapper, IAppStartService
{
    private static readonly string FirstAppRunDateKey = "FirstAppRunDateKey";

    public void Start()
    {
        // DateTime.MaxValue marks a date that was never saved, so the first Start stores the
        // current UTC time and later starts reuse that date.
        var firstAppRunDate = preferencesWrapper.Get(FirstAppRunDateKey, DateTime.MaxValue);
        if (firstAppRunDate == DateTime.MaxValue)
        {
            firstAppRunDate = dateTimeProvider.GetCurrentUtc();
            preferencesWrapper.Set(FirstAppRunDateKey, firstAppRunDate);
        }

        FirstEverLaunchDate = firstAppRunDate;
        VersionTracking.Track();
    }

    /// <summary>
    /// This is true only when both the MAUI tracker and the legacy tracker see a first launch, so a
    /// launch the legacy tracker has already recorded does not count as first.
    /// </summary>
    public bool IsFirstEverLaunch => VersionTracking.IsFirstLaunchEver && legacyVersionTracking.IsFirstLaunchEver;
    public bool IsFirstEverLaunchForCurrentVersion => VersionTracking.IsFirstLaunchForCurrentVersion;
    public DateTime FirstEverLaunchDate { get; private set; }

    public void Dispose()
    {
    }
}
