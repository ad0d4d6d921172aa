/*
 * Contract for choosing an app theme, reporting whether that is supported, and publishing the
 * selected theme.
 */
namespace Syrora.OneApp.Lib.UI.Core.AppThemes;

public interface IThemeSelectionController
{
    bool IsThemeSelectionSupported { get; }
    IObservable<ThemeChoice> SelectedThemeObservable { get; }
    void SetTheme(ThemeChoice theme);
    void Initialize();
}
