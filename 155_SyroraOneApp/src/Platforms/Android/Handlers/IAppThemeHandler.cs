using Android.Content.Res;

namespace Syrora.OneApp.Platforms.Android.Handlers;

/// <summary>
/// Handler that applies system-driven theme changes based on Android configuration.
/// </summary>
public interface IAppThemeHandler
{
    /// <summary>
    /// Applies theme changes from a new Android configuration (e.g. configuration change).
    /// </summary>
    /// <param name="newConfig">New configuration containing UI mode flags.</param>
    void ApplyThemeFromConfiguration(Configuration newConfig);
}
