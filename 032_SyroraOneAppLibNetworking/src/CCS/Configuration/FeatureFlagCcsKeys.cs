/*
 * String constants naming feature flags. Each value is the exact key text to look up, so editing a
 * value changes which flag is read, while renaming a constant does not.
 */
namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

public static class FeatureFlagCcsKeys
{
    public const string SoundBoosterKey = "SoundBoosterEnabled";
    public const string MultipleTvaKey = "MultipleTvaEnabled";
    public const string NotificationsKey = "NotificationsEnabled";
    public const string ConsumerSupportKey = "ConsumerSupportEnabled";
    public const string ClearBluetoothCacheAndroid13EnabledKey = "ClearBluetoothCacheAndroid13Enabled";
    public const string WfuEnabledKey = "WfuEnabled";
    public const string AutomaticRedirectionToTroubleshootingEnabledKey = "AutomaticRedirectionToTroubleshootingEnabled";
    public const string AuracastKey = "AuracastEnabled";
}
