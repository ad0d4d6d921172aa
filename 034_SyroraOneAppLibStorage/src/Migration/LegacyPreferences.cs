using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Syrora.OneApp.Lib.Storage.Migration;

/// <summary>
/// The preferences the legacy (Xamarin.Essentials) app kept, each feature in its own shared
/// preferences named after the package.
/// </summary>
internal static class LegacyPreferences
{
    public static string GetPrivatePreferencesSharedName(string feature) =>
        $"{AppInfo.PackageName}.xamarinessentials.{feature}";

    public static bool ContainsKey(string key, string sharedName) => Preferences.ContainsKey(key, sharedName);
}
