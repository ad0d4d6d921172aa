/*
 * Pushes the values of five bindable properties onto child elements declared in the matching XAML.
 * Text, formatted text and a format string go to one text element, an order number selects an
 * image, and an optional view fills an inner container. Each change callback ignores a new value
 * of the wrong type, so setting the first four to null keeps the previous text or image; only the
 * inner content treats null as clearing.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class NumberedBodyPoint : Grid
{
    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnTextPropertyChanged))]
    public static readonly BindableProperty TextProperty;

    [BindableProperty(typeof(FormattedString), OnPropertyChanged = nameof(OnFormattedTextPropertyChanged))]
    public static readonly BindableProperty FormattedTextProperty;

    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnFormatPropertyChanged))]
    public static readonly BindableProperty FormatProperty;

    /// <summary>
    /// The number is kept as a string because it only becomes part of an image name: "3" gives
    /// "display_stepper_3_SVG", which is handed with the image element to the theme helper.
    /// </summary>
    [BindableProperty(typeof(string), OnPropertyChanged = nameof(OnNumberPropertyChanged))]
    public static readonly BindableProperty OrderNumberProperty;

    [BindableProperty(typeof(View), OnPropertyChanged = nameof(OnInnerContentPropertyChanged))]
    public static readonly BindableProperty InnerContentProperty;

    #region PropertyChnagedHandlers

    static void OnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is NumberedBodyPoint numberedBodyPoint)
        {
            if ((newValue is string textValue))
            {
                numberedBodyPoint.textContent.Text = textValue;
            }
        }
    }

    static void OnFormattedTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is NumberedBodyPoint numberedBodyPoint)
        {
            if ((newValue is FormattedString textValue))
            {
                numberedBodyPoint.textContent.FormattedText = textValue;
            }
        }
    }

    static void OnFormatPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is NumberedBodyPoint numberedBodyPoint)
        {
            if ((newValue is string formatValue))
            {
                numberedBodyPoint.textContent.Format = formatValue;
            }
        }
    }

    static void OnNumberPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is NumberedBodyPoint numberedBodyPoint)
        {
            if ((newValue is string number))
            {
                DarkThemeSupport.SetAppThemeImage(numberedBodyPoint.number, $"display_stepper_{number}_SVG");
            }
        }
    }
    static void OnInnerContentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is NumberedBodyPoint numberedBodyPoint)
        {
            // Any non-view value, including null, falls through to the else branch.
            if ((newValue is View inner))
            {
                numberedBodyPoint.innerContent.Content = inner;
                // Visibility follows the content, so an empty container is hidden rather than
                // shown blank.
                numberedBodyPoint.innerContent.IsVisible = true;
            }
            else
            {
                numberedBodyPoint.innerContent.Content = null;
                numberedBodyPoint.innerContent.IsVisible = false;
            }
        }
    }
    #endregion

    public NumberedBodyPoint()
    {
        // Builds the named XAML children that every change callback writes into.
        InitializeComponent();
    }
}
