/*
 * Holds the suffixes appended to base resource identifiers for each app theme.
 */
namespace Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;

public static class ResourceThemeSuffix
{
    public static readonly string Light = "_light";
    public static readonly string Dark = "_dark";
}
