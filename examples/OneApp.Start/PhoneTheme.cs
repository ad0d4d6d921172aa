using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.Core.AppThemes;

namespace OneApp.Start;

/// <summary>
/// The phone's theme as the platform's theme updater gives it to the app (Android's is 036 ThemeUpdater, left out
/// with the platform code): the phone's theme read from MAUI's app info, the user's choice applied to the app.
/// </summary>
internal sealed class PhoneTheme : IThemeUpdater
{
    public bool IsThemeChangeSupported => Application.Current?.Resources.TryGetValue("IsDarkModeSupported", out var value) == true && value is true;

    public void ApplyTheme(ThemeChoice themeChoice)
    {
        if (Application.Current is not { } app)
            return;
        app.Dispatcher.Dispatch(() => app.UserAppTheme = themeChoice switch
        {
            ThemeChoice.Dark => AppTheme.Dark,
            ThemeChoice.Light => AppTheme.Light,
            _ => AppTheme.Unspecified,
        });
    }

    public ThemeChoice GetSystemTheme() => AppInfo.Current.RequestedTheme switch
    {
        AppTheme.Dark => ThemeChoice.Dark,
        AppTheme.Light => ThemeChoice.Light,
        _ => ThemeChoice.Unspecified,
    };
}
