/*
 * Reads the emulator settings once, at construction, from the application's appSettings and falls
 * back to defaults.
 */
using System;
using System.Configuration;
using System.Globalization;
using ConfigurationManager = System.Configuration.ConfigurationManager;

namespace Syrora.MpHal.MediumService.Windows;

/// <summary>
/// Emulator settings from the application settings: "EmulatorsInstalled" (true/false, default
/// false) and "MaxTimeToDetectEmulatorMediumMs" (default 3000 ms).
/// </summary>
public sealed class EmulatorConfiguration : IEmulatorConfiguration
{
    private const int DefaultMaxTimeToDetectEmulatorMediumMs = 3000;

    public EmulatorConfiguration()
    {
        // Only text that bool.TryParse accepts as true, in any letter case, turns emulators on; a
        // missing or unparsable value gives false.
        HasEmulatorsInstalled = bool.TryParse(ReadSetting("EmulatorsInstalled"), out var installed) && installed;
        // Only a positive integer is used, so "1500" gives 1.5 s, while "0", "-5", "abc" or a
        // missing key all give 3000 ms.
        MaxTimeToDetectEmulatorMedium = TimeSpan.FromMilliseconds(
            int.TryParse(ReadSetting("MaxTimeToDetectEmulatorMediumMs"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var ms) && ms > 0
                ? ms
                : DefaultMaxTimeToDetectEmulatorMediumMs);
    }

    public bool HasEmulatorsInstalled { get; }

    public TimeSpan MaxTimeToDetectEmulatorMedium { get; }

    private static string ReadSetting(string name)
    {
        try
        {
            // A key that is not present returns null, which the callers treat as "use the
            // default".
            return ConfigurationManager.AppSettings[name];
        }
        catch (ConfigurationErrorsException)
        {
            // A broken configuration file falls back to the defaults instead of failing
            // construction.
            return null;
        }
    }
}
