/*
 * Shows an icon image inside a Border so it can sit on top of another element. The constructor
 * builds one TintedImage, keeps it in Icon and makes it the Border's content. Each bindable
 * property has a static change callback that checks the object and value types and then copies the
 * value onto that image: ForegroundColor becomes its tint, IconSource its source and IconMargin
 * its margin. A change to a value of another type, including null, is ignored, so setting
 * IconSource to null leaves the previous image in place.
 */
using System.Diagnostics.CodeAnalysis;
using Bindables.Maui;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// Represents a badge control that displays an icon or number indicator on top of another UI element.
/// It is best to use a Square aspect icon image asset to ensure ease of layouting. For example 512x512, 1024x1024 etc.
/// </summary>
[Open]
public partial class Badge : Border
{
    [BindableProperty(
        typeof(Color),
        OnPropertyChanged = nameof(OnForegroundColorPropertyChanged))]
    public static readonly BindableProperty
        ForegroundColorProperty;

    [BindableProperty(
        typeof(ImageSource),
        OnPropertyChanged = nameof(OnIconSourcePropertyChanged))]
    public static readonly BindableProperty
        IconSourceProperty;

    [BindableProperty(
        typeof(Thickness),
        OnPropertyChanged = nameof(OnIconMarginPropertyChanged))]
    public static readonly BindableProperty
        IconMarginProperty;

    private static void OnForegroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Badge badge && newValue is Color newForegroundColor)
            badge.OnForegroundColorChanged(newForegroundColor);
    }

    private static void OnIconSourcePropertyChanged(BindableObject bindable, object oldValue,
        object newValue)
    {
        if (bindable is Badge badge && newValue is ImageSource newImageSource)
            badge.OnIconSourceChanged(newImageSource);
    }

    private static void OnIconMarginPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is Badge badge && newValue is Thickness newIconMargin)
            badge.OnIconMarginChanged(newIconMargin);
    }

    public Badge()
    {
        // The image starts from the property values at construction time, and later changes arrive
        // only through the callbacks. Fill with AspectFit lets a square asset scale to the badge's
        // size without being cropped.
        var icon = new TintedImage
        {
            Source = IconSource,
            TintColor = ForegroundColor,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Aspect = Aspect.AspectFit
        };
        // Icon must be set here because the change handlers write to it directly.
        Icon = icon;
        Content = icon;
    }

    /// <summary>
    /// The badge's single content child, and the only target of the forwarded property values.
    /// </summary>
    private TintedImage Icon { get; }

    private void OnForegroundColorChanged(Color newForegroundColor)
    {
        Icon.TintColor = newForegroundColor;
    }

    private void OnIconSourceChanged(ImageSource newImageSource)
    {
        Icon.Source = newImageSource;
    }

    private void OnIconMarginChanged(Thickness newIconMargin)
    {
        Icon.Margin = newIconMargin;
    }
}
