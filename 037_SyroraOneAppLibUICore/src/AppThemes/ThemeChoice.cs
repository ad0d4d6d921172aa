/*
 * Theme options, where Unspecified (the zero default) means following the system theme.
 */
namespace Syrora.OneApp.Lib.UI.Core.AppThemes;

public enum ThemeChoice
{
    Unspecified = 0,
    Light = 1,
    Dark = 2
}
