/*
 * One-way converter that returns a boolean telling whether the bound solution is the Follow3Rules
 * item.
 */
using System.Globalization;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Converters;

public sealed class TroubleshootingSolutionItemisationToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// A null value becomes a null nullable enum, so the pattern test returns false.
    /// </summary>
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => (TroubleshootingSolution?)value is TroubleshootingSolution.Follow3Rules;

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException("One way converter");
}
