/*
 * App theme setting, logged alongside the OS theme by LogThemeEvent.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models;

public enum AppThemeType
{
    Dark,
    Light,
    Default,
}
