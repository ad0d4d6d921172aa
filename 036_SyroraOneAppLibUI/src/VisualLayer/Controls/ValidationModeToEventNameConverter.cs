using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
/// Converts <see cref="OneAppUserFormValidationMode"/> to the name of the
/// platform event used to refresh the validation layer.
/// </summary>
public sealed class ValidationModeToEventNameConverter : IValueConverter
{
    /// <summary>
    /// Gets the platform event name used by default.
    /// </summary>
    private const string TextChangedEventName = nameof(Entry.TextChanged);

    /// <summary>
    /// Gets the platform event name used when validation should occur on focus loss.
    /// </summary>
    private const string UnfocusedEventName = nameof(Entry.Unfocused);

    /// <summary>
    /// Gets the conversion table between validation modes and platform event names.
    /// </summary>
    private static readonly Dictionary<OneAppUserFormValidationMode, string> Mapping = new()
    {
        [OneAppUserFormValidationMode.Default] = TextChangedEventName,
        [OneAppUserFormValidationMode.OnFocusLose] = UnfocusedEventName,
    };

    /// <summary>
    /// Converts a validation mode to a platform event name.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">The target conversion type.</param>
    /// <param name="parameter">The optional converter parameter.</param>
    /// <param name="culture">The conversion culture.</param>
    /// <returns>The platform event name.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is OneAppUserFormValidationMode validationMode
            ? Mapping[validationMode]
            : TextChangedEventName;

    /// <summary>
    /// No reverse conversion is provided for this binding helper.
    /// </summary>
    /// <param name="value">The value to convert back.</param>
    /// <param name="targetType">The target conversion type.</param>
    /// <param name="parameter">The optional converter parameter.</param>
    /// <param name="culture">The conversion culture.</param>
    /// <returns>Never returns normally.</returns>
    /// <exception cref="NotSupportedException">This converter is one way only.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Bindings using this converter must be one way, since a two-way binding would raise this
        // exception when the target pushes a value back. Convert never writes to the source:
        // values that are not a validation mode fall back to the text-change event name. A mode
        // value missing from the table makes the dictionary indexer throw KeyNotFoundException, so
        // every new mode needs an entry there.
        throw new NotSupportedException("One way converter");
    }
}
