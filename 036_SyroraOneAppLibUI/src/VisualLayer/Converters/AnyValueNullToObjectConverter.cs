using System.Globalization;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

/// <summary>
/// A multi-binding to IfNullValue when any of the bound values is null, else to IfNotNullValue.
/// </summary>
public sealed class AnyValueNullToObjectConverter<TObject> : IMultiValueConverter
{
    public TObject? IfNullValue { get; set; }
    public TObject? IfNotNullValue { get; set; }

    public object? Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture) =>
        values is null || values.Any(value => value is null) ? IfNullValue : IfNotNullValue;

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException($"{GetType()} converts one way only.");
}
