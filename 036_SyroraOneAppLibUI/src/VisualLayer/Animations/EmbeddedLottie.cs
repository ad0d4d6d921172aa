/*
 * A XAML markup extension that turns one animation name into a light and a dark Lottie source, and
 * the app-theme binding base picks between them. Each Source assignment rebuilds both sources.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using SkiaSharp.Extended.UI.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Animations;

[ContentProperty(nameof(EmbeddedLottie.Source))]
public sealed class EmbeddedLottie : AppThemeBindingExtension
{
    private string? _source;

    public string? Source
    {
        get => _source;
        set
        {
            _source = value;
            SetSource();
        }
    }

    private static string GetLightString(string resourceId) => GetResourceName(resourceId);

    private void SetSource()
    {
        // Setting null keeps whatever Light and Dark sources were set before.
        if (_source == null)
        {
            return;
        }
        Light = SKLottieImageSource.FromFile(GetLightString(_source));
        Dark = SKLottieImageSource.FromFile(GetDarkString(_source));
    }

    /// <summary>
    /// The dark suffix goes before the extension, so "loader" maps to "Animations/loader" plus the
    /// suffix plus ".json".
    /// </summary>
    private static string GetDarkString(string resourceId) => GetResourceName(resourceId + ResourceThemeSuffix.Dark);

    private static string GetResourceName(string source) => $"Animations/{source}.json";
}
