/*
 * Styles the Android status and navigation bars of the current activity's window. UpdateBars sets
 * both bar colors at once and queues the icon appearance on the main thread. The appearance either
 * forces light status icons over a translucent, edge-to-edge status bar, or restores opaque bars
 * whose icon shade follows IsUsingDarkMode. Each branch uses the WindowInsetsController on API 30
 * and above, and older flags or the compat controller below that. GetStatusBarHeight reads the
 * system status bar dimension in device-independent units.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.View;
using Syrora.OneApp.Lib.UI.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;
using Window = Android.Views.Window;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page.SystemBars;

public static class SystemBars
{
    public static void UpdateBars(Color statusBarColor, AppStatusBarStyle style)
    {
        if (Platform.CurrentActivity?.Window is not {} currentWindow)
            return;

        // The result is discarded, so UpdateBars returns before the appearance is applied, and the
        // colors set below can land first.
        _ = MainThread.InvokeOnMainThreadAsync(() => SetAppearance(currentWindow, style));
        Android.Graphics.Color colorToSet = statusBarColor.ToPlatform();
        currentWindow.SetNavigationBarColor(colorToSet);
        CommunityToolkit.Maui.Core.Platform.StatusBar.SetColor(statusBarColor);
    }

    private static void SetAppearance(Window currentWindow, AppStatusBarStyle style)
    {
        bool isDarkModeOn = IsUsingDarkMode();
        
        if (style == AppStatusBarStyle.DarkStatusBar)
        {
            SetDarkStatusBar(currentWindow, isDarkModeOn);
            return;
        }

        SetDefaultSystemBars(currentWindow, isDarkModeOn);
    }

    private static void SetDarkStatusBar(Window currentWindow, bool isDarkMode)
    {
        if (OperatingSystem.IsAndroidVersionAtLeast(30))
        {
            currentWindow.DecorView.WindowInsetsController?.SetSystemBarsAppearance(
                0,
                (int)WindowInsetsControllerAppearance.LightStatusBars);
            // Clearing only the LightStatusBars bit gives light status icons; not fitting system
            // windows lets content draw under the status bar.
            currentWindow.SetDecorFitsSystemWindows(false);
        }
        else
        {
#pragma warning disable CA1422
            WindowInsetsControllerCompat windowInsetsController =
                WindowCompat.GetInsetsController(currentWindow, currentWindow.DecorView);
#pragma warning restore CA1422

            windowInsetsController.AppearanceLightStatusBars = false;
            // isDarkMode is read only on this pre-30 path, where navigation icons turn dark when
            // the dark theme is not in effect.
            windowInsetsController.AppearanceLightNavigationBars = !isDarkMode;
        }

        currentWindow.SetFlags(WindowManagerFlags.TranslucentStatus, WindowManagerFlags.TranslucentStatus);
    }

    private static void SetDefaultSystemBars(Window currentWindow, bool isDarkMode)
    {
        currentWindow.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
        // Clearing TranslucentStatus undoes what SetDarkStatusBar sets, so switching back to the
        // default style restores an opaque status bar.
        currentWindow.ClearFlags(WindowManagerFlags.TranslucentStatus);

        if (OperatingSystem.IsAndroidVersionAtLeast(30))
        {
            currentWindow.SetDecorFitsSystemWindows(true);
            const int lightFlag = (int)WindowInsetsControllerAppearance.LightStatusBars;
            const int lightNavigationFlag = (int)WindowInsetsControllerAppearance.LightNavigationBars;

            int lightStatusBar = isDarkMode ? 0 : lightFlag;
            int lightNavigationBar = isDarkMode ? 0 : lightNavigationFlag;
            
            // Each call changes only the bit named by its mask. With isDarkMode false both light
            // bits are set, giving dark icons; with isDarkMode true both are cleared.
            currentWindow.DecorView.WindowInsetsController?.SetSystemBarsAppearance(lightStatusBar, lightFlag);
            currentWindow.DecorView.WindowInsetsController?.SetSystemBarsAppearance(lightNavigationBar, lightNavigationFlag);
        }
        else
        {
            // Assigning SystemUiFlags replaces all flags at once, so Visible clears both light
            // bits in dark mode.
            currentWindow.DecorView.SystemUiFlags = isDarkMode 
                ? SystemUiFlags.Visible
#pragma warning disable
                : (SystemUiFlags.LightStatusBar | SystemUiFlags.LightNavigationBar);
#pragma warning restore
        }
    }

    public static int GetStatusBarHeight()
    {
        Resources? r = Platform.CurrentActivity?.Resources;
        int? resourceId = r?.GetIdentifier("status_bar_height", "dimen", "android");
        float? density = r?.DisplayMetrics?.Density;

        if (resourceId is > 0 and var id && density.HasValue && r is not null)
        {
            int dp = r.GetDimensionPixelSize(id);
            // GetDimensionPixelSize returns pixels, and dividing by density then truncating gives
            // units: 72 pixels at density 2.75 gives 26. The method returns 0 when there is no
            // activity, no such resource or no density.
            return (int)(dp / density.Value);
        }

        return 0;
    }

    public static bool IsUsingDarkMode()
    {
        bool useLightStatusBar = Application.Current.GetResource<bool>("UseLightContent");
        bool isDarkModeSupported = Application.Current.GetResource<bool>("IsDarkModeSupported");
        bool isSystemSetToDarkMode = Application.Current?.RequestedTheme == AppTheme.Dark;

        bool isDarkModeUsed = isDarkModeSupported && isSystemSetToDarkMode;

        // The dark theme counts only when IsDarkModeSupported is true and the system requests
        // Dark, and it then inverts UseLightContent. With support on, a dark system and
        // UseLightContent false, the result is true; with support off, the result is
        // UseLightContent itself.
        return isDarkModeUsed ? !useLightStatusBar : useLightStatusBar;
    }
}
