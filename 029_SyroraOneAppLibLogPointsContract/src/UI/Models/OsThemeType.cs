/*
 * OS theme value that LogThemeEvent pairs with the app's AppThemeType.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models;

public enum OsThemeType
{
    Dark,
    Light,
    Unknown,
}
