/*
 * A reusable MAUI title control built on Grid, exposing bindable properties for the text, its
 * style, two accent offsets and the accent's visibility. The values are stored through the
 * bindable-property system, so markup and bindings can set or observe them.
 */
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class OneAppTitle : Grid
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(OneAppTitle), string.Empty);
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// The default style is read from application resources once, when the static fields initialize
    /// on first use of the type, so Application.Current must already exist by then.
    /// </summary>
    public static readonly BindableProperty TitleStyleProperty = BindableProperty.Create(nameof(TitleStyle), typeof(Style), typeof(OneAppTitle), Application.Current!.GetResource<Style>("Text_Large_Title"));
    public Style TitleStyle
    {
        get => (Style)GetValue(TitleStyleProperty);
        set => SetValue(TitleStyleProperty, value);
    }

    public static readonly BindableProperty AccentTopOffsetProperty =
        BindableProperty.Create(nameof(AccentTopOffset), typeof(double), typeof(OneAppTitle), 0.055);
    public double AccentTopOffset
    {
        get => (double)GetValue(AccentTopOffsetProperty);
        set => SetValue(AccentTopOffsetProperty, value);
    }

    public static readonly BindableProperty AccentBottomOffsetProperty =
        BindableProperty.Create(nameof(AccentBottomOffset), typeof(double), typeof(OneAppTitle), 0.055);
    public double AccentBottomOffset
    {
        get => (double)GetValue(AccentBottomOffsetProperty);
        set => SetValue(AccentBottomOffsetProperty, value);
    }

    /// <summary>
    /// Like the style, this default comes from a resource keyed by the property's name.
    /// </summary>
    public static readonly BindableProperty IsTitleAccentVisibleProperty =
        BindableProperty.Create(nameof(IsTitleAccentVisible), typeof(bool), typeof(OneAppTitle), Application.Current!.GetResource<bool>(nameof(IsTitleAccentVisible)));
    public bool IsTitleAccentVisible
    {
        get => (bool)GetValue(IsTitleAccentVisibleProperty);
        set => SetValue(IsTitleAccentVisibleProperty, value);
    }

    public OneAppTitle()
    {
        // Builds the children declared in the paired XAML file.
        InitializeComponent();
    }
}
