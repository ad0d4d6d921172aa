using System.Globalization;
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Converters;

/// <summary>
/// A side to LeftObject or RightObject (both sides, an unknown side or no side to DefaultObject).
/// </summary>
public sealed class SideToObjectConverter : IValueConverter
{
    public object? LeftObject { get; set; }
    public object? RightObject { get; set; }
    public object? DefaultObject { get; set; }

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value switch
    {
        Side.Left => LeftObject,
        Side.Right => RightObject,
        _ => DefaultObject
    };

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException($"{GetType()} converts one way only.");
}
