/*
 * Contract for applying a theme at runtime from outside the controller.
 */
namespace Syrora.OneApp.Lib.UI.Core.AppThemes;

public interface IRuntimeThemeRestorer
{
    void EnsureAppThemeApplied(ThemeChoice themeChoice);
}
