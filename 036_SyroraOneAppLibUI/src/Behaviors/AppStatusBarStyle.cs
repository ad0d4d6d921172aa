namespace Syrora.OneApp.Lib.UI.Behaviors;

/// <summary>
/// Status bar looks a screen can request.
/// </summary>
public enum AppStatusBarStyle
{
    Default,
    DarkStatusBar,
    SplashScreen
}
