/*
 * Turns a OneAppUserFormValidationMode into the name of a control event, TextChanged or Unfocused,
 * for one-way bindings; ConvertBack throws.
 */
using System.Globalization;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

public class ValidationModeToEventNameConverter : IValueConverter
{
    private const string TextChangedEventName = "TextChanged";
    private const string UnfocusedEventName = "Unfocused";

    /// <summary>
    /// Any mode that can reach Convert must have an entry here, since the indexer lookup throws
    /// KeyNotFoundException for a missing key.
    /// </summary>
    private static Dictionary<OneAppUserFormValidationMode, string> _mapping = new()
    {
        [OneAppUserFormValidationMode.Default] = TextChangedEventName,
        [OneAppUserFormValidationMode.OnFocusLose] = UnfocusedEventName
    };

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        OneAppUserFormValidationMode mode;
               
        if (value is OneAppUserFormValidationMode validationMode)
        {
            mode = validationMode;
        }
        else
        {
            // Null or a value of another type falls back to TextChanged, the same name Default
            // maps to.
            return TextChangedEventName;
        }

        return _mapping[mode];
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException("One way converter");
    }
}
