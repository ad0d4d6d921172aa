/*
 * Provides one shared PreferencePath instance per in-situ audiometry setting, built once when the
 * class initialises from the category and element constants of InSituAudiometryPreferenceProvider.
 * Because these paths use the same strings that the provider switches on, lookups through them
 * reach the provider's site-scoped branches. Context and Instance are not set.
 */
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.GenieViews.Preferences;

internal static class InSituAudiometryPreferencePaths
{
    public static PreferencePath ArrowKeyConfigPath { get; } = new()
    {
        Category = InSituAudiometryPreferenceProvider.InSituAudiometryCategory,
        Element = InSituAudiometryPreferenceProvider.ArrowKeyConfigurationElement,
    };

    public static PreferencePath HtlStartLevelPath { get; } = new()
    {
        Category = InSituAudiometryPreferenceProvider.InSituAudiometryCategory,
        Element = InSituAudiometryPreferenceProvider.HtlStartLevelElement,
    };

    public static PreferencePath AskForConnectPath { get; } = new()
    {
        Category = InSituAudiometryPreferenceProvider.InSituAudiometryCategory,
        Element = InSituAudiometryPreferenceProvider.AskForConnectElement,
    };

    public static PreferencePath StoreValueModePath { get; } = new()
    {
        Category = InSituAudiometryPreferenceProvider.InSituAudiometryCategory,
        Element = InSituAudiometryPreferenceProvider.StoreValueModeElement,
    };
}
