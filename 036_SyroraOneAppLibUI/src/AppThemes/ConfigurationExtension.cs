/*
 * Maps the night-mode bits of an Android Configuration to a light or dark ThemeChoice.
 */
using Android.Content.Res;
using Syrora.OneApp.Lib.UI.Core.AppThemes;

namespace Syrora.OneApp.Lib.UI.AppThemes;

public static class ConfigurationExtension
{
    public static ThemeChoice ExtractAppTheme(this Configuration configuration)
    {
        // A null configuration makes this null, which falls to the default Light, as does
        // NightUndefined, so System is never returned.
        UiMode? currentNightMode = (configuration?.UiMode) & Android.Content.Res.UiMode.NightMask;
        ThemeChoice appTheme = currentNightMode switch
        {
            Android.Content.Res.UiMode.NightYes => ThemeChoice.Dark,
            Android.Content.Res.UiMode.NightNo => ThemeChoice.Light,
            _ => ThemeChoice.Light,
        };
        return appTheme;
    }
}
