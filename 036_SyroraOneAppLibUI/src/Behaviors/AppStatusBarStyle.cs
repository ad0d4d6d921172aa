namespace Syrora.OneApp.Lib.UI.Behaviors;

/// <summary>
/// Status bar looks a screen can request.
/// </summary>
public enum AppStatusBarStyle
{
    Default,
    DarkStatusBar,
    SplashScreen,
    // The page's own StatusBarColor/StatusBarStyle, as the behavior holds them (the splash and QR scan pages).
    Custom
}
