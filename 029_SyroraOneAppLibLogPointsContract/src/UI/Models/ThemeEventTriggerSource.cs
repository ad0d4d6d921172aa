/*
 * Whether a theme event came from app start or a theme change.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models
{
    public enum ThemeEventTriggerSource
    {
        AppStart,
        ThemeChanged,
    }
}
