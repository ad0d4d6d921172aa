/*
 * Contract for the platform layer that applies themes and reports the system theme.
 */
namespace Syrora.OneApp.Lib.UI.Core.AppThemes;

public interface IThemeUpdater
{
    void ApplyTheme(ThemeChoice themeChoice);
    bool IsThemeChangeSupported { get; }
    ThemeChoice GetSystemTheme();
}
