/*
 * Tells whether the app has ever launched under the older version-tracking scheme by checking for
 * its stored keys in a private preferences store.
 */
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.Storage.Contracts.Migration.Version;
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.Storage.Migration.Version;

/// <summary>
/// A legacy version of Xamarin.Essentials's VersionTracking class
/// </summary>
public sealed class LegacyVersionTracking : ILegacyVersionTracking
{
    /// <summary>
    /// Counts as a first launch when either the versions key or the builds key is missing, so both
    /// must be present for an existing install.
    /// </summary>
    public bool IsFirstLaunchEver =>
        !LegacyPreferences.ContainsKey(VersionsKey, _sharedName) || !LegacyPreferences.ContainsKey(BuildsKey, _sharedName);

    /// <summary>
    /// Resolved once per instance, while the property above checks the preferences again on every
    /// read.
    /// </summary>
    private readonly string _sharedName = LegacyPreferences.GetPrivatePreferencesSharedName("versiontracking");

    private const string VersionsKey = "VersionTracking.Versions";
    private const string BuildsKey = "VersionTracking.Builds";
}
