/*
 * Keeps the user's theme choice in preferences, applies it through IThemeUpdater and publishes
 * each change on a replaying observable. Initialize reads the stored value at startup and
 * reapplies it unless it is Unspecified. SetTheme applies, saves and publishes a new choice.
 * EnsureAppThemeApplied applies a runtime theme only while no choice is stored. Every public
 * member does nothing when the updater reports theme changes as unsupported.
 */
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Lib.UI.Core.AppThemes;

public sealed class ThemeSelectionController : IThemeSelectionController, IRuntimeThemeRestorer
{
    private IThemeUpdater themeUpdater;
    private IPreferencesWrapper preferencesWrapper;
    private IDeviceInfo deviceInfo;
    private IAppLogger<ThemeSelectionController> appLogger;
    
    private const string AppThemeKey = "AppTheme_Key";

    /// <summary>
    /// Replays every theme published so far to each new subscriber, so late subscribers still see
    /// the current choice.
    /// </summary>
    private readonly ReplaySubject<ThemeChoice> _themeSubject;
    /// <summary>
    /// Starts as Unspecified (0), so a first SetTheme(Unspecified) is ignored as unchanged.
    /// </summary>
    private ThemeChoice _currentTheme;

    public ThemeSelectionController(
        IThemeUpdater themeUpdater,
        IPreferencesWrapper preferencesWrapper,
        IDeviceInfo deviceInfo,
        IAppLogger<ThemeSelectionController> appLogger)
    {
        this.themeUpdater = themeUpdater;
        this.preferencesWrapper = preferencesWrapper;
        this.deviceInfo = deviceInfo;
        this.appLogger = appLogger;

        _themeSubject = new ReplaySubject<ThemeChoice>();
    }

    public IObservable<ThemeChoice> SelectedThemeObservable => _themeSubject;
    public bool IsThemeSelectionSupported => themeUpdater.IsThemeChangeSupported;

    public void Initialize()
    {
        if (!IsThemeSelectionSupported) return;

        var appTheme = ReadTheme();

        appLogger.Debug("App theme is {AppTheme}", appTheme);

        if (appTheme == ThemeChoice.Unspecified)
        {
            // if theme is not specified run with system theme
            return;
        }

        // Goes through SetTheme so the stored theme is also published; applying writes the same
        // value back to preferences.
        SetTheme(appTheme);

        appLogger.Debug("Applied {AppTheme} on startup", appTheme);
    }

    public void SetTheme(ThemeChoice theme)
    {
        if (!IsThemeSelectionSupported) return;

        // A repeated choice is dropped before it is applied, saved or published.
        if (_currentTheme == theme) return;
        _currentTheme = theme;
        
        // The returned task is not awaited, so on the iOS Unspecified path the subject emits while
        // the 100 ms delay is still pending, and the remaining steps run afterwards.
        ApplyTheme(theme);
        _themeSubject.OnNext(theme);
    }

    public void EnsureAppThemeApplied(ThemeChoice themeChoice)
    {
        if (!IsThemeSelectionSupported) return;

        var storedAppTheme = ReadTheme();
        // A stored Light or Dark choice wins; the runtime theme is applied only while no choice is
        // stored, and it is neither saved nor published.
        if (storedAppTheme != ThemeChoice.Unspecified)
        {
            return;
        }
        
        themeUpdater.ApplyTheme(themeChoice);
        appLogger.Debug("Applied {AppTheme} on runtime", themeChoice);
    }

    private async Task ApplyTheme(ThemeChoice theme)
    {
        if (theme == ThemeChoice.Unspecified)
        {
            // case where user is selecting theme Unspecified means using System Theme

            if (deviceInfo.GetPlatform() == Platform.Ios)
            {
                // Applies the opposite of the system theme, waits 100 ms, then applies the system
                // theme, so the updater receives two changes in a row.
                SetThemeToOppositeOfSystem();
                await Task.Delay(TimeSpan.FromMilliseconds(100));
                EnsureSystemThemeApplied();
            }
            else if (deviceInfo.GetPlatform() == Platform.Android)
            {
                EnsureSystemThemeApplied();
            }
        }

        // Reached for every choice, including Unspecified after the platform steps; saving
        // Unspecified makes Initialize skip applying at the next start.
        themeUpdater.ApplyTheme(theme);
        SaveTheme(theme);

        appLogger.Debug("Changed app theme to {NewTheme}", theme);
    }

    private void SetThemeToOppositeOfSystem()
    {
        var systemTheme = themeUpdater.GetSystemTheme();
        // When the system theme can't be read, nothing is applied here and the caller's remaining
        // steps still run.
        if (systemTheme == ThemeChoice.Unspecified)
        {
            appLogger.Debug("Can't get system theme");
            return;
        }
        // Example: a Dark system gives Light, and a Light system gives Dark.
        var oppositeTheme = systemTheme == ThemeChoice.Dark ? ThemeChoice.Light : ThemeChoice.Dark;
        themeUpdater.ApplyTheme(oppositeTheme);
        appLogger.Debug("Applied theme opposite of system theme {AppTheme} at runtime", oppositeTheme);
    }

    private void EnsureSystemThemeApplied()
    {
        var systemTheme = themeUpdater.GetSystemTheme();
        if (systemTheme == ThemeChoice.Unspecified)
        {
            appLogger.Debug("Can't get system theme");
            return;
        }
        themeUpdater.ApplyTheme(systemTheme);
        appLogger.Debug("Applied system theme {AppTheme} on runtime", systemTheme);
    }

    private ThemeChoice ReadTheme()
    {
        // The theme is stored as an int; a missing key reads as 0, which is Unspecified.
        return(ThemeChoice)preferencesWrapper
            .Get(AppThemeKey, defaultValue: (int)ThemeChoice.Unspecified);
    }
    
    private void SaveTheme(ThemeChoice theme)
    {
        preferencesWrapper.Set(AppThemeKey, (int)theme);
    }
}
