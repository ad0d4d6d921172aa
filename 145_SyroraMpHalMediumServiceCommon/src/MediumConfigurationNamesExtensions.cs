/*
 * Classifies a medium name as wireless when it exactly equals one of six configuration names;
 * string equality is ordinal and case-sensitive, so "android" or null gives false.
 */
namespace Syrora.MpHal.MediumService.Common
{
    public static class MediumConfigurationNamesExtensions
    {
        public static bool ToIsWireless(this string mediumName)
            => mediumName == MediumConfigurationNames.NoahLinkWireless ||
                mediumName == MediumConfigurationNames.NoahLinkWirelessEmulator ||
                mediumName == MediumConfigurationNames.AndroidBleEmulatorMedium ||
                mediumName == MediumConfigurationNames.AndroidMedium ||
                mediumName == MediumConfigurationNames.iOSBleEmulatorMedium ||
                mediumName == MediumConfigurationNames.iOSMedium;
    }
}
