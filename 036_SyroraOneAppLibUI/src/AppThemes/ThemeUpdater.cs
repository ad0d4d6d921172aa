/*
 * Applies and reads the app theme on Android under MAUI: ApplyTheme sets UserAppTheme on the
 * ReactiveUI main-thread scheduler, GetSystemTheme reads the night mode from the Android app
 * context, and IsThemeChangeSupported reads a boolean app resource.
 */
using System.Reactive.Concurrency;
using Android.Content.Res;
using Syrora.OneApp.Lib.UI.Core.AppThemes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using ReactiveUI;
using AppTheme = Microsoft.Maui.ApplicationModel.AppTheme;

namespace Syrora.OneApp.Lib.UI.AppThemes;

internal sealed class ThemeUpdater : IThemeUpdater
{
    private const string DarkModeSupportKey = "IsDarkModeSupported";

    public void ApplyTheme(ThemeChoice themeChoice)
    {
        if (Application.Current is not {} app)
        {
            // With no current Application, the theme request is dropped.
            return;
        }

        // The assignment runs later on the main thread, so ApplyTheme can return before the theme
        // has changed.
        RxApp.MainThreadScheduler.Schedule(() =>
        {
            app.UserAppTheme = ToAppTheme(themeChoice);
        });
    }

    public bool IsThemeChangeSupported => Application.Current.GetResource<bool>(DarkModeSupportKey);

    public ThemeChoice GetSystemTheme()
    {
        Configuration? configuration = Platform.AppContext.Resources?.Configuration;
        if (configuration == null)
        {
            // System comes back only when no configuration is available.
            return ThemeChoice.System;
        }

        return configuration.ExtractAppTheme();
    }

    private static AppTheme ToAppTheme(ThemeChoice appTheme)
    {
        // System and any other value become Unspecified, which lets MAUI follow the device theme.
        AppTheme appTheme1 = appTheme switch
        {
            ThemeChoice.Dark => AppTheme.Dark,
            ThemeChoice.Light => AppTheme.Light,
            _ => AppTheme.Unspecified,
        };
        return appTheme1;
    }
}
