/*
 * Writes an appSettings key into the running program's config file and reloads that section so
 * later reads see the new value.
 */
using System.Configuration;

namespace Phoenix.Foundation.Tests;

/// <summary>The application's appSettings, written the way the installed program's config file holds them.</summary>
internal static class AppSettings
{
    internal static void Set(string key, string value)
    {
        var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        // Removing the key first leaves it holding only the new value.
        configuration.AppSettings.Settings.Remove(key);
        configuration.AppSettings.Settings.Add(key, value);
        configuration.Save(ConfigurationSaveMode.Modified);
        // Without the refresh, ConfigurationManager.AppSettings would go on returning the
        // previously loaded section.
        ConfigurationManager.RefreshSection("appSettings");
    }
}

/// <summary>
/// Tests that rewrite the shared config file join this collection so they never run in parallel.
/// </summary>
[CollectionDefinition("AppSettings", DisableParallelization = true)]
public class AppSettingsCollection
{
}
