using Microsoft.Maui.Controls;
using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// A bullet point: a bullet in the first column and the text (bold parts as BoldFormattedLabel
/// formats them) beside it, as the learn-more and troubleshooting pages list their points.
/// </summary>
public sealed partial class BulletBody : Grid
{
    private readonly BoldFormattedLabel _textContent;

    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnTextPropertyChanged))]
    public static readonly BindableProperty TextProperty;

    /// <summary>The text as a format (bold parts marked), as BoldFormattedLabel reads it; the same as Text.</summary>
    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnTextPropertyChanged))]
    public static readonly BindableProperty FormatProperty;

    [BindableProperty(typeof(Style), OnPropertyChanged = nameof(OnFormatStylePropertyChanged))]
    public static readonly BindableProperty FormatStyleProperty;

    public BulletBody()
    {
        ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star));
        ColumnSpacing = 10;

        var bullet = new Label { Text = "\u2022", VerticalOptions = LayoutOptions.Start };
        _textContent = new BoldFormattedLabel { VerticalOptions = LayoutOptions.Start };
        if (Application.Current?.Resources is { } resources)
        {
            if (resources.TryGetValue("Text_Paragraph", out var textStyle) && textStyle is Style paragraph)
            {
                bullet.Style = paragraph;
                _textContent.Style = paragraph;
            }

            if (resources.TryGetValue("Text_Bold_Body", out var boldStyle) && boldStyle is Style bold)
            {
                _textContent.FormatStyle = bold;
            }
        }

        Children.Add(bullet);
        Children.Add(_textContent);
        SetColumn((BindableObject)_textContent, 1);
    }

    static void OnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is BulletBody bulletBody && newValue is string text)
        {
            bulletBody._textContent.Format = text;
        }
    }

    static void OnFormatStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is BulletBody bulletBody && newValue is Style style)
        {
            bulletBody._textContent.FormatStyle = style;
        }
    }
}
