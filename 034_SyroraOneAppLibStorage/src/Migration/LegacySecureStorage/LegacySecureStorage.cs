/*
 * Reads values stored in the older secure-storage format. Each value sits Base64-encoded in a
 * named preferences store and is decrypted with an Android keystore, and the store and keystore
 * are both addressed by the same alias.
 */
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.Storage.Platforms.Android;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Syrora.OneApp.Lib.Storage.Migration.LegacySecureStorage;

/// <summary>
/// A legacy version of Xamarin.Essentials's SecureStorage class
/// </summary>
public static class LegacySecureStorage
{
    /// <summary>
    /// Used both as the preferences store name and as the keystore alias.
    /// </summary>
    internal static readonly string Alias = AppInfo.PackageName + ".xamarinessentials";

    public static Task<string> GetAsync(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            throw new ArgumentNullException(nameof(key));

        var result = string.Empty;
        var locker = new object();

        // A missing or empty entry skips decryption and yields an empty string. Malformed Base64
        // makes Convert.FromBase64String throw a FormatException.
        var encData = Preferences.Get(key, (string?)null, Alias);
        if (!string.IsNullOrEmpty(encData))
        {
            var data = Convert.FromBase64String(encData);

            lock (locker)
            {
                var akeystore = new AndroidKeyStore(Alias);
                // A null from decryption is also turned into an empty string, so callers never
                // receive null.
                result = akeystore.Decrypt(data) ?? string.Empty;
            }
        }
        // All the work above is synchronous, and the result is wrapped in an already completed
        // task.
        return Task.FromResult(result);
    }

    public static bool Remove(string key)
    {
        bool removed = false;
        Preferences.Remove(key, Alias);
        removed = true;
        return removed;
    }

    public static void RemoveAll()
    {
        // Clears every entry in the alias-named store, not just a single key.
        Preferences.Clear(Alias);
    }
}
