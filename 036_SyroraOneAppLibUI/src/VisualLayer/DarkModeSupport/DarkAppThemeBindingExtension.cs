/*
 * Resolves theme-specific resource names by appending the light or dark suffix to a base
 * identifier. Each time ResourceId is set, the XAML extension stores that base as its default and
 * the suffixed names as its Light and Dark values. The static helpers do the same from code: they
 * read a string resource, build both suffixed names and register them as per-theme image sources.
 * The color helpers register two looked-up colors directly, with no suffix.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;

/// <summary>
/// ContentProperty lets the identifier be written as the element's content instead of as a named
/// attribute.
/// </summary>
[ContentProperty(nameof(ResourceId))]
public sealed class DarkAppThemeBindingExtension : AppThemeBindingExtension
{
    private string? _resourceId;

    public string? ResourceId
    {
        get => _resourceId;
        set
        {
            _resourceId = value;
            // Rebuilding on every assignment keeps Default, Light and Dark in step with the latest
            // identifier.
            SetSource();
        }
    }

    public static string GetLightString(string resourceId)
    {
        return $"{resourceId}{ResourceThemeSuffix.Light}";
    }

    public static string GetDarkString(string resourceId)
    {
        return $"{resourceId}{ResourceThemeSuffix.Dark}";
    }

    private void SetSource()
    {
        Default = _resourceId;

        if (_resourceId is null)
        {
            Light = null;
            Dark = null;
            return;
        }

        // For ResourceId "logo" this gives Light "logo_light" and Dark "logo_dark", while Default
        // keeps "logo"; a null identifier clears both theme values instead.
        Light = GetLightString(_resourceId);
        Dark = GetDarkString(_resourceId);
    }
}

public static class DarkThemeSupport
{
    public static void SetAppThemeImage(this Image imageElement, string resourceKey)
    {
        // The resource must hold the base name. Each image overload repeats these
        // lookup-and-suffix steps; only the target property differs.
        string resourceValue = Application.Current!.GetResource<string>(resourceKey);
        string lightThemeImage = DarkAppThemeBindingExtension.GetLightString(resourceValue);
        string darkThemeImage = DarkAppThemeBindingExtension.GetDarkString(resourceValue);

        // The casts turn each suffixed name into a FileImageSource, so the image used in each
        // theme is the file named by the resource value plus its suffix.
        imageElement.SetAppTheme(Image.SourceProperty, (FileImageSource)lightThemeImage, (FileImageSource)darkThemeImage);
    }

    public static void SetAppThemeImage(
        this Controls.IconButton imageElement,
        string resourceKey)
    {
        string resourceValue = Application.Current!.GetResource<string>(resourceKey);
        string lightThemeImage = DarkAppThemeBindingExtension.GetLightString(resourceValue);
        string darkThemeImage = DarkAppThemeBindingExtension.GetDarkString(resourceValue);

        imageElement.SetAppTheme(
            Controls.IconButton.SourceProperty,
            (FileImageSource)lightThemeImage,
            (FileImageSource)darkThemeImage);
    }

    public static void SetAppThemeImage(
        this Controls.Badge badgeElement,
        string resourceKey)
    {
        string resourceValue = Application.Current!.GetResource<string>(resourceKey);
        string lightThemeImage = DarkAppThemeBindingExtension.GetLightString(resourceValue);
        string darkThemeImage = DarkAppThemeBindingExtension.GetDarkString(resourceValue);

        badgeElement.SetAppTheme(
            Controls.Badge.IconSourceProperty,
            (FileImageSource)lightThemeImage,
            (FileImageSource)darkThemeImage);
    }

    public static void SetAppThemeBackgroundColor(this VisualElement visualElement, string lightResource,
        string darkResource)
    {
        // Colors get no suffix: the two keys are looked up as given and passed straight to
        // SetAppThemeColor.
        visualElement.SetAppThemeColor(
            VisualElement.BackgroundColorProperty,
            Application.Current!.GetResource<Color>(lightResource),
            Application.Current!.GetResource<Color>(darkResource));
    }

    public static void SetAppThemeTextColor(this Label visualElement, string lightResource, string darkResource)
    {
        visualElement.SetAppThemeColor(
            Label.TextColorProperty,
            Application.Current!.GetResource<Color>(lightResource),
            Application.Current!.GetResource<Color>(darkResource));
    }
}
