/*
 * Appends the suffix for the requested theme, which is read on every call. Any theme other than
 * Light, including unspecified, gets the dark suffix.
 */
using Microsoft.Maui.ApplicationModel;

namespace Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;

public sealed class ThemeResourceIdentifierTransformer : IThemeResourceIdentifierTransformer
{
    public string TransformResourceId(string resourceId)
    {
        return AppInfo.RequestedTheme == AppTheme.Light
            ? $"{resourceId}{ResourceThemeSuffix.Light}"
            : $"{resourceId}{ResourceThemeSuffix.Dark}";
    }
}
